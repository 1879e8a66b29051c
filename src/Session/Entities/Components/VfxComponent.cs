/*
 * Visual effects shown over an entity (smoke and sparks when broken, build dust): one prefab per
 * effect kind, made on Show and destroyed on HideAll.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Entities.Config;
using Game.Session.Board;
using Game.Session.Entities.Config;

namespace Game.Session.Entities.Components
{
    public class VfxComponent : BaseComponent
    {
        /// <summary>
        /// Holds one live instance per effect kind. Show skips kinds already held, and HideAll
        /// destroys and empties it, which turns IsShowing false.
        /// </summary>
        private Dictionary<VfxType, GameObject> _shown = new Dictionary<VfxType, GameObject>();

        public VfxConfig config { get { return _baseConfig as VfxConfig; } }

        public bool IsShowing { get { return _shown.Count > 0; } }

        public override void OnBeforeEntityRemoved(bool shutdown)
        {
            // Destroys every shown effect before the base removal steps run.
            HideAll();
            base.OnBeforeEntityRemoved(shutdown);
        }

        public void Show(VfxType type)
        {
            // None and kinds already shown are ignored, so repeated calls never stack duplicates.
            if (type == VfxType.None || _shown.ContainsKey(type)) { return; }
            var prefab = Game.serv.resources.GetOrLoadGlobalResource("Vfx " + type);
            var go = Instantiate(prefab) as GameObject;
            // A failed load or cast leaves the map unchanged, so a later Show of the same kind
            // tries again.
            if (go == null) { return; }
            GridPosF center = _entity.components.placement.GetFootprintCenter(false);
            WorldPos wpos = Game.ctx.board.grid.GridPosFToWorldPos(center);
            // Parenting keeps the world position. The next line then moves it to the footprint
            // centre at foreground depth.
            go.transform.SetParent(this.transform, true);
            go.transform.position = new Vector3(wpos.x, wpos.y, AnimationEntry.FindDepth(AnimationLayer.Foreground));
            _shown[type] = go;
        }

        public void HideAll()
        {
            // The null check skips objects that Unity has already destroyed elsewhere.
            foreach (var go in _shown.Values) { if (go != null) { Destroy(go); } }
            _shown.Clear();
        }
    }
}
