/*
 * Outcome of moving trash into units: success, all units full, or no units available.
 */
namespace Game.Session.Entities.Config
{
    public enum TrashTransferResult
    {
        Ok,
        AllUnitsFull,
        NoUnitsAvailable,
    }
}
