/*
 * Trash kinds; TOTAL is 2, the count of the real kinds listed before it.
 */
namespace Game.Session.Entities.Config
{
    public enum TrashType
    {
        Trash,
        Recycling,
        TOTAL,
        ProductWaste = Trash,   // name some callers use for Trash
    }
}
