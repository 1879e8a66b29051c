/*
 * One utility a closet or meter provides: the utility and how much of it.
 */
using Game.Session.Board;
using Game.Systems.Values;

namespace Game.Session.Entities.Config
{
    public class UtilityProvidedPair
    {
        public RangeType type;
        public SmartValueConfig amount = new SmartValueConfig();

        public float ComputeProvides(Entity e)
        {
            return amount != null ? amount.Evaluate(e) : 0f;
        }
    }
}
