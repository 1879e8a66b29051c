/*
 * Ways a removal can be carried out, from plain deletion and eviction to several special cases.
 */
namespace Game.Session.Entities.Config
{
    public enum RemoveType
    {
        Delete,
        Rubble,
        Evict,
        SpecialEvents,
        SpecialHotelRooms,
        SpecialFrontDesk,
        DecoEvictOrDelete,
    }
}
