/*
 * Selection categories, from None, Floor and Unit to specific kinds such as offices, NPCs, hotel
 * rooms and casinos. Values are implicit, so inserting a member renumbers every member after it.
 */
namespace Game.Session.Entities.Config
{
    public enum SelectionMode
    {
        None,
        Floor,
        Unit,
        Office,
        Service,
        Restaurant,
        NPC,
        Entertainment,
        Infrastructure,
        Support,
        Trash,
        Residence,
        EmptySpace,
        Closet,
        Civic,
        Retail,
        Consultant,
        Deco,
        Spawner,
        Vending,
        Custodian,
        HotelFrontDesk,
        HotelRoom,
        EventSpace,
        Casino
    }
}
