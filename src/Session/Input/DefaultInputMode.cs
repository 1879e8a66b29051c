/*
 * The session's default input mode: dragging pans the camera, the wheel zooms, and a tap picks
 * the person or unit under the pointer and opens its info dialog (an empty spot deselects).
 */
using Game.Session.Board;
using Game.Session.Entities;
using Game.Systems.Events;
using UnityEngine;

namespace Game.Session.Input
{
    public class DefaultInputMode : BaseInputMode
    {
        public bool gizmos { get; private set; }

        public DefaultInputMode(bool enableGizmos = false)
        {
            gizmos = enableGizmos;
        }

        public static bool IsDefaultActive
        {
            get { return Game.serv.input.Peek() is DefaultInputMode; }
        }

        // Replaces whatever mode is on top with the default one
        public static void Start(bool enableGizmos = false)
        {
            Game.serv.input.Replace(new DefaultInputMode(enableGizmos));
        }

        public override void OnHandlerActivated()
        {
            base.OnHandlerActivated();
            ctx.events.Send(GameEventType.DefaultModeAfterStarted);
        }

        protected override void DoDragMove(Vector2 scrpos, Vector2 lastpos)
        {
            base.DoDragMove(scrpos, lastpos);
            OnPan(scrpos - lastpos, false);
        }

        protected override void DoMouseUp(Vector2 scrpos, bool wasDragging)
        {
            base.DoMouseUp(scrpos, wasDragging);
            if (!wasDragging)
                Pick(scrpos);
        }

        private void Pick(Vector2 scrpos)
        {
            WorldPos worldpos = serv.camera.ScreenToWorldPos(scrpos);
            Entity e = ctx.board.grid.PickEntityUnderCursor(worldpos);
            var hud = ctx.hud;
            if (e == null)
            {
                ctx.board.DoDeselectAll();
                hud.unitinfo.Hide();
                hud.peepinfo.Hide();
                return;
            }

            ctx.board.DoSelect(e);
            if (e.components.peep != null)
            {
                hud.unitinfo.Hide();
                hud.peepinfo.Show(e);
            }
            else if (e.components.emptyspace != null)
            {
                hud.unitinfo.Hide();
                hud.addialog.Show(e);
            }
            else if (e.components.unit != null)
            {
                hud.peepinfo.Hide();
                hud.unitinfo.Show(e);
            }
        }

        // Escape/right click closes the top dialog
        public override bool OnCancel()
        {
            ctx.hud.OnCancel();
            return true;
        }
    }
}
