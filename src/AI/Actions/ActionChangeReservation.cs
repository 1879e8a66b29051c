/*
 * Shared base for actions that claim or release a reservation anchor on a target unit. Subclasses
 * supply the target and the claim's length and sleep flag, and OnStarted applies the chosen action
 * in one step.
 */
using Game.Session.Entities;

namespace Game.AI.Actions
{
    public abstract class ActionChangeReservation : GameAction
    {
        public enum Action
        {
            Set,
            Clear
        }

        public Action action;

        protected ActionChangeReservation()
        {
        }

        protected abstract bool getSleep { get; }
        protected abstract float getHours { get; }

        protected abstract Entity FindTarget();

        internal override void OnStarted()
        {
            var unit = FindTarget();
            var agent = context.agent;
            // A missing target, or one without a reservations component, is skipped without any
            // claim or release, but the action still ends with success below.
            if (unit != null && unit.components.reservations != null) {
                if (action == Action.Set) {
                    unit.components.reservations.TryClaimAnchor(agent, getHours, getSleep);
                }
                else {
                    unit.components.reservations.UnclaimAnchor(agent);
                }
            }

            Stop(true);
        }
    }
}
