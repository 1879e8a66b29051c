/*
 * Lists the kinds of tenant an empty space can hold, with None first.
 */
namespace Game.Session.Entities.Config
{
    public enum EmptySpaceType
    {
        None,
        Office,
        Residential,
        Restaurant,
        Retail,
        HotelRoom
    }
}
