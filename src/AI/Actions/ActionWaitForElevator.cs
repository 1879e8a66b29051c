/*
 * Waits at the elevator under the agent until it opens, failing after a timeout or if the elevator
 * becomes unusable. OnStarted finds the elevator and asks it to open. OnUpdate then checks, in
 * order, the timeout, the elevator's validity, breakage on entry, and finally whether it is open.
 */
using Game.Session.Entities;
using Game.Session.Entities.Data;
using Game.Session.Sim;
using MideTra.AI;
using UnityEngine;

namespace Game.AI.Actions
{
    public class ActionWaitForElevator : GameAction
    {
        /// <summary>
        /// This is 0.8 game hours, converted to sim seconds in OnStarted.
        /// </summary>
        public const float ACTION_TIMEOUT_HOURS = 0.8f;

        private float _startTime = 0;
        private float _timeoutTime = 0;
        private Entity _elevator = null;
        private bool _complained = false;

        public bool entry = false; // entry vs exit

        public ActionWaitForElevator()
        {
        }

        public ActionWaitForElevator(bool entry)
        {
            this.entry = entry;
        }

        public override GameAction Clone()
        {
            return new ActionWaitForElevator
            {
                entry = entry
            };
        }

        internal override void OnStarted()
        {
            base.OnStarted();
            _startTime = Game.ctx.clock.elapsedSimSeconds;
            _timeoutTime = _startTime + ACTION_TIMEOUT_HOURS * GameClock.SIM_SECONDS_PER_CALENDAR_HOUR;
            var pos = agent.components.placement.GetGridPosition();
            _elevator = Game.ctx.board.grid.FindEntityOrNull(pos);
            // Anything under the agent that lacks a path component is not treated as an elevator,
            // so the action fails.
            if (_elevator == null || _elevator.components.path == null) {
                Stop(false);
                return;
            }

            _elevator.components.path.RequestOpen();
        }

        internal override void OnUpdate()
        {
            base.OnUpdate();
            var time = Game.ctx.clock.elapsedSimSeconds;
            if (time >= _timeoutTime) {
                Stop(false);
                return;
            }

            if (_elevator == null || _elevator.data.path == null || !_elevator.enabled || !_elevator.initialized) {
                Stop(false);
                return;
            }

            var ignoresBreakage = agent.components.peep.DoesIgnoreBreakage();
            // Only entry waits react to breakage. The first update that sees a broken elevator
            // interrupts the script with the shared complaint sequence. Because _complained is
            // then set, a later update that still sees it broken ends with success without waiting
            // for it to open.
            if (entry && _elevator.data.placement.broken && !ignoresBreakage) {
                if (!_complained) {
                    var gamescript = Script as GameScript;
                    gamescript.InterruptWithActions(ActionCheckBrokenPathElement.MakeComplaintActions());
                    _complained = true;
                    return;
                }

                Stop(true);
                return;
            }

            // An open elevator ends the wait with success; otherwise the action keeps polling
            // until the timeout.
            if (_elevator.data.path.open) {
                Stop(true);
                return;
            }
        }
    }
}
