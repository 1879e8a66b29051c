/*
 * Shows one notification icon above an entity: the highest-numbered type among those currently
 * added. Added types are bits in a 41-bit mask, and Refresh rebuilds the icon only when the top
 * bit changes. ShowOrHide destroys any old icon and spawns the prefab at the footprint center, at
 * the depth of its def's layer. Update pulses the icon's scale when its def asks for it.
 */
using System;
using UnityEngine;

using Bitmask = MideTra.Planner.Bitmask;

using Game.Entities.Config;
using Game.Session.Board;
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;
using Game.Services.Settings;
using Game.Session.Sim;

namespace Game.Session.Entities.Components
{
    public class NotifComponent : BaseComponent
    {
        public const string NOTIF_PREFAB = "Unit Notif";

        public NotifComponent() {}

        public NotifConfig config { get { return _baseConfig as NotifConfig; } }

        public override void OnAfterEntityAdded(bool loaded)
        {
            base.OnAfterEntityAdded(loaded);
            _state.go = null;
            _state.def = null;
            _topnotif = NotifType.None;
            _showing = new Bitmask(41);
            // The None bit always stays set, so the top index falls back to None when no other
            // type is added.
            _showing.Set((ushort)NotifType.None, true);
        }

        public override void OnBeforeEntityRemoved(bool shutdown)
        {
            if (_state.go != null) { RemoveAll(); }
            _showing = null;
            base.OnBeforeEntityRemoved(shutdown);
        }

        public bool IsShowing { get { return (_state.go != null); } }

        public void Toggle(NotifType type, bool add)
        {
            // Inhibited types are ignored by Toggle and Add; Remove clears a bit without that
            // check.
            if (config.IsInhibited(type)) { return; }
            bool isadded = IsAdded(type);
            if (add && !isadded) { Add(type); }
            if (!add && isadded) { Remove(type); }
        }

        public void Add(NotifType type)
        {
            if (config.IsInhibited(type)) { return; }
            _showing.Set((ushort)type, true);
            Refresh();
        }

        public bool IsAdded(NotifType type) { return _showing.Get((ushort)type); }

        public void Remove(NotifType type)
        {
            _showing.Set((ushort)type, false);
            Refresh();
        }

        /// <summary>
        /// RemoveAll sets the None bit again, so Refresh resolves to None and hides the icon.
        /// </summary>
        public void RemoveAll() { _showing.ClearAll(); _showing.Set((ushort)NotifType.None, true); Refresh(); }

        private void Refresh()
        {
           
            int top = _showing.FindMSBIndex(true);
            // An index outside 0 to 40 is treated as None, after logging a warning.
            if (top < 0 || top >= 41)
            {
                top = (int)NotifType.None;
                Logger.Warning("Failed to find notif for " + _entity.GetUniqueName());
            }
            var intype = (NotifType)top;
            // An unchanged top type keeps the existing icon object.
            if (intype != _topnotif) { ShowOrHide(intype); }
        }

        private void ShowOrHide(NotifType newtop)
        {
            // The old icon is always torn down first, even when a new type replaces it.
            if (_state.go != null) { Destroy(_state.go); _state.go = null; _state.def = null; _topnotif = NotifType.None; }
            if (newtop != NotifType.None)
            {
                GridPosF endpos; _entity.components.placement.GetFootprintCenter(out endpos);
                WorldPos wpos = Game.ctx.board.grid.GridPosFToWorldPos(endpos);
                _state.def = Game.serv.globals.settings.notifs.Find(newtop);
                _state.go = MakePrefab(newtop);
                float depth = AnimationEntry.FindDepth(_state.def.layer);
                _state.go.transform.position = new Vector3(wpos.x, wpos.y, depth);
                // With worldPositionStays set, the computed world position survives reparenting.
                _state.go.transform.SetParent(this.gameObject.transform, true);

                _topnotif = newtop;
            }
        }

        private GameObject MakePrefab(NotifType type)
        {
            UnityEngine.Object item = Resources.Load(NOTIF_PREFAB);
            GameObject ret = Instantiate(item) as GameObject;
            NotifSpriteMapping mapping = ret.GetComponent<NotifSpriteMapping>();
            SpriteRenderer srender = ret.GetComponentInChildren<SpriteRenderer>();
            srender.sprite = mapping.FindSprite(type);
            return ret;
        }
        
        void Update()
        {
            if (_state.def == null || !_state.def.pulse) { return; }   //early return if we're not showing a notif/pulsing
            // Time only accumulates while the game clock is running, so the pulse freezes while
            // paused.
            if (!Game.ctx.clock.paused) _dt += Time.deltaTime;
            double offs = _dt * Math.PI / _state.def.speed;
            double sinv = Math.Sin(offs);
            double clamped = (sinv + 1) / 2;
            // The scale swings between 1 and def.size with a period of 2 × speed seconds. For
            // example, with speed 1 and size 1.5, _dt = 0.5 gives a scale of 1.5 and _dt = 1.5
            // gives 1.0.
            float size = (float)(1.0 + (_state.def.size - 1f) * clamped);
            _state.go.transform.localScale = new Vector3(size, size, 1);
        }

        float _dt;
        NotifState _state;
        NotifType _topnotif;

        Bitmask _showing;
    }
}
