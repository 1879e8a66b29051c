/*
 * Saved state of a trash collector: how much it holds.
 */
namespace Game.Session.Entities.Data
{
    public class CollectorData
    {
        public float amount;
    }
}
