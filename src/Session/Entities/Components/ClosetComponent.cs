/*
 * A utility closet or meter: which utilities it provides, its daily cost, and drawing it in front
 * of the pipes while its utility's pipes are shown.
 */
using Game.Entities.Config;
using Game.Session.Board;
using Game.Session.Entities.Config;
using Game.Session.Sim;

namespace Game.Session.Entities.Components
{
    public class ClosetComponent : BaseComponent
    {
        public ClosetConfig config { get { return _baseConfig as ClosetConfig; } }

        public bool ProvidesUtilityOfType(RangeType type)
        {
            return config.Provides(type);
        }

        // daily utility cost, as a (negative) delta; nothing while under construction
        public Money GetUtilitiesOpx()
        {
            if (config.opx == null || _entity.components.placement.NeedsToBeBuilt()) { return new Money(0f); }
            return new Money(-config.opx.Evaluate(_entity));
        }

        public void PushToFront(bool front)
        {
            var sprite = _entity.components.sprite;
            if (sprite == null) { return; }
            if (front) { sprite.SetLayerOverride(AnimationLayer.FrontCloset); }
            else { sprite.ClearLayerOverride(); }
        }

        public void OnAfterClosetPlaced()
        {
            PushToFront(false);
        }
    }
}
