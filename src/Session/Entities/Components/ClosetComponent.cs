/*
 * A utility closet or meter: which utilities it provides, its daily cost, and drawing it in front
 * of the pipes while its utility's pipes are shown.
 */
using System.Text;
using Game.Entities.Config;
using Game.Services;
using Game.Session.Board;
using Game.Session.Entities.Config;
using Game.Session.Sim;
using Game.Util;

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
            return new Money(config.opx.Evaluate(_entity));
        }

        // what a closet or meter of this template provides, one line per utility; null if nothing
        public static string GetMeterDescription(EntityTemplate template)
        {
            var cfg = template.closet;
            if (cfg == null || cfg.provides == null || cfg.provides.Count == 0) { return null; }
            var sb = new StringBuilder(Loc.Get("ui.unitinfo.utilprod"));
            foreach (var p in cfg.provides)
            {
                float amt = p.amount != null ? p.amount.EvaluateGameStateOnly() : 0f;
                sb.AppendLine();
                sb.Append(Loc.Get("ui.unitinfo.iconentry", "icon", Loc.UtilityIcon(p.type), "name", Loc.UtilityName(p.type), "amt", amt.FormatAsIntOrWithPrecision()));
            }
            return sb.ToString();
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
