/*
 * An event space: ready for an event, active while one runs, dirty after it until prepared again.
 * Dirty spaces show their closed layout. Removing one with a booked performer asks first.
 */
using System;
using Game.Session.Assets;
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;

namespace Game.Session.Entities.Components
{
    public class EventSpaceComponent : BaseComponent
    {
        public enum State
        {
            Ready,
            Active,
            Dirty,
        }

        public EventSpaceConfig config { get { return _baseConfig as EventSpaceConfig; } }
        public EventSpaceData data { get { return _entity.data.eventspace; } }

        public override void OnAfterEntityAdded(bool loaded)
        {
            base.OnAfterEntityAdded(loaded);
            // Refreshing here lets a space whose stored state is Dirty, such as one loaded in that
            // state, show its closed layout from the start.
            ForceRefresh();
        }

        public State GetCurrentState() { return data.state; }

        public void SetCurrentState(State state)
        {
            data.state = state;
            // Changing state through this method keeps the sprite in step; writing data.state
            // directly would leave the old layout shown.
            ForceRefresh();
        }

        public void ForceRefresh()
        {
            if (_entity.components.sprite == null) { return; }
            // Ready and Active both show the open layout.
            _entity.components.sprite.ReplaceLayoutType(data.state == State.Dirty ? LayoutType.Closed : LayoutType.Open);
        }

        public void InterceptRemove(Action OkCallback)
        {
            var rec = Game.ctx.sim.eventspaces.FindRecordForEventSpace(_entity);
            if (rec != null)
            {
                // In this branch OkCallback runs only inside the popup's confirm lambda, after the
                // booked performer is cancelled.
                UI.Popups.OkCancelPopup.Show(Services.Loc.Get("ui.info.specialevents.performer", "name", rec.name),
                                             () => { Game.ctx.sim.eventspaces.CancelPerformer(rec); OkCallback.Invoke(); });
            }
            else { OkCallback.Invoke(); }
        }
    }
}
