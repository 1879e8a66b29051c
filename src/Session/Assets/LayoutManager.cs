/*
 * Chooses which layout art an entity shows for each building state and tracks which states are
 * currently active. LayoutStack keeps one flag per LayoutType and remembers the highest active one
 * as top. Activate and Deactivate return whether top changed, which tells the caller to swap the
 * art. LayoutManager looks up layout names first in the built-in layouts from the global settings
 * service, then in per-mod tables. When a state has no art of its own, it falls back along a chain
 * that ends at the open layout.
 */
using System;
using System.Collections.Generic;
using Game.Services;
using Game.Services.Settings;
using Game.Session.Board;
using Game.Util;
using Game.Entities.Config;
using Game.Session.Entities.Config;

namespace Game.Session.Assets
{
    class LayoutStack
    {
        /// <summary>
        /// The active array is indexed by (int)LayoutType, and the open layout starts out active.
        /// </summary>
        public const int LAYOUT_COUNT = 6;
        public LayoutType top = LayoutType.None;
        // layouts not currently active should not be in the stack
        // open layout is only active when everything else is inactive (basically, open layout is the fallback)
        public bool[] active = new bool[LAYOUT_COUNT] { false, true, false, false, false, false };
        // Activate needs to handle construction layout being activated (as no other layouts should be deactivated in that case)
        public bool Activate(LayoutType layout)
        {
            // Ranking follows the enum's numeric order. Activating a layout at or below top only
            // sets its flag and returns false, because the displayed layout does not change.
            active[(int)layout] = true;
            if (layout > top)
            {
                top = layout;
                return true;
            }
            return false;
        }
        // Deactivate needs to handle construction and open layouts being deactivated (as no other layout should show up in those cases)
        // It's the Game's job to guarantee that construction layout is deactivated before any other layouts are activated
        // (Similarly for open layout: activate other layouts first, then deactivate open)
        // Also, it's LayoutManager's responsibility to initialize with open layout (activating it is a null op here otherwise)
        public bool Deactivate(LayoutType layout)
        {
            // The flag is cleared even if it was already clear. Top is recomputed only when the
            // removed layout is at or above top, and the return value tells whether the shown
            // layout changed.
            active[(int)layout] = false;
            // the common case is we're deactivating an inactive layout, which can't influence top
            if (layout >= top)
            {
                var oldtop = top;
                // could actually optimize this with two values to find if one of at least two layouts are active
                top = FindNewTop();
                return oldtop != top;
            }
            return false;
        }
        public bool DeactivateAll()
        {
            if (top != LayoutType.None)
            {
                // The loop stops before the open layout's index, so the open layout keeps its flag while top
                // becomes None, and a later FindNewTop can fall back to open. When top is already
                // None, no flags are touched and the method returns false.
                for (int i = LAYOUT_COUNT - 1; i > (int)LayoutType.Open; i--) // except open layout
                {
                    active[i] = false;
                }
                top = LayoutType.None;
                return true;
            }
            return false;
        }
        private LayoutType FindNewTop()
        {
            // Scans from the highest index down, so the highest-ranked active layout wins. It
            // returns None only when every flag, including open, is clear.
            for (int i = LAYOUT_COUNT - 1; i >= 0; i--)
            {
                if (active[i])
                {
                    // what if i == LayoutType.Construction and openlayout is active?
                    // NOT POSSIBLE, but, can I guarantee it?
                    return (LayoutType)i;
                }
            }
            return LayoutType.None;
        }
    }
    public class LayoutManager : BaseManager
    {
        #region Config
        Dictionary<string, LayoutDefinition> _builtins;
        /// <summary>
        /// Holds per-mod layout tables keyed by mod id and then by layout name. The dictionary is
        /// created empty in Initialize and is consulted only after the built-in layouts.
        /// </summary>
        Dictionary<string, Dictionary<string, LayoutDefinition>> _modlayouts;
        public override List<Type> GetManagerDependencies()
        {
            return new List<Type>() { typeof(MaterialManager) };
        }
        #endregion
        #region BASE API
        public override void Initialize(SessionContext ctx)
        {
            base.Initialize(ctx);
            _builtins = Game.serv.globals.layouts.layouts;
            _modlayouts = new Dictionary<string, Dictionary<string, LayoutDefinition>>();
        }
        public override void Release()
        {
            DictionaryUtil.Clear(_modlayouts);
            _modlayouts = null;
            _builtins = null;
            base.Release();
        }
        #endregion
        #region PUBLIC API
        /// <summary>
        /// A built-in layout wins over a mod layout with the same name. Mod tables are searched
        /// only for templates whose ident has a mod id; for other templates, a name that is not
        /// built in gives null.
        /// </summary>
        LayoutDefinition GetLayoutDefinition(string name, EntityTemplate config)
        {
            var layout = _builtins.FindOrNull(name);
            if (layout != null)
            {
                return layout;
            }
            var modid = config.ident.modid;
            if (modid != null)
            {
                var modlayouts = _modlayouts.FindOrNull(modid);
                if (modlayouts != null)
                {
                    layout = modlayouts.FindOrNull(name);
                }
            }
            return layout;
        }
        public List<AnimationEntry> GetLayoutPieces(string name, LayoutType type, EntityTemplate config)
        {
            var layout = GetLayoutDefinition(name, config);
            if (layout == null)
            {
                return null;
            }
            // A missing open layout is only logged. The switch below still runs and returns null
            // for states that fall back to open.
            if (layout.open == null)
            {
                Logger.Error("Missing open layout definition for " + name);
            }
            switch (type)
            {
                case LayoutType.None: return null;
                case LayoutType.Open: return layout.open;
                case LayoutType.Closed: return (layout.closed ?? layout.open);
                case LayoutType.Construction: return (layout.construction ?? layout.open);
                // Broken falls back twice, first to the closed art and then to the open art. For
                // example, a layout with only open and closed lists shows the closed art when
                // broken.
                case LayoutType.Broken: return (layout.broken ?? layout.closed ?? layout.open);
                case LayoutType.Movein: return (layout.movein ?? layout.open);
                default:
                    Logger.Warning("Unexpected layout type: " + type);
                    return layout.open;
            }
        }
        /// <summary>
        /// Returns null for a null name instead of looking it up. Any other name that is not found
        /// also yields null.
        /// </summary>
        public LayoutDefinition GetLayoutsUnsafeOrNull(string layoutName, EntityTemplate config)
        {
            return layoutName != null ? GetLayoutDefinition(layoutName, config) : null;
        }
        #endregion PUBLIC API
    }
}
