/*
 * Queues the agent at a service unit and waits for the unit to report back. OnStarted plays a
 * random animation from the list, then registers the agent on the service's waiting list with a 10
 * sim-second timeout and WaitFinishedCallback. The callback normally ends the action, while
 * OnUpdate fails it only if the target has vanished after that time.
 */
using System.Collections.Generic;
using Game.Session.Entities;
using Game.Session.Entities.Config;
using Game.Session.Sim;
using MideTra.AI;
using MideTra.Math;

namespace Game.AI.Actions
{
    public class ActionWaitInLine : GameAction
    {
        public static readonly int timeoutSimSeconds = 10;

        public List<PeepAnim> animations;

        private float _startTime = 0;
        private float _endTime = 0;

        public ActionWaitInLine()
        {
        }

        public override GameAction Clone()
        {
            // The clone shares the same animations list.
            return new ActionWaitInLine {
                animations = animations
            };
        }

        internal override void OnStarted()
        {
            base.OnStarted();
            var anim = context.agent.data.ident.rng.PickElement(animations);
            context.agent.components.peep.PlayAnimation(anim, true);
            var target = Game.ctx.entityman.Find(context.targetid);
            if (target == null || target.components.service == null) {
                Stop(false);
                return;
            }

            var added = target.components.service.AddToWaiting(context.agent, timeoutSimSeconds, WaitFinishedCallback);
            // If the service does not accept the agent, the action fails at once.
            if (!added) {
                Stop(false);
                return;
            }

            _startTime = Game.ctx.clock.elapsedSimSeconds;
            _endTime = _startTime + timeoutSimSeconds;
        }

        private void WaitFinishedCallback(bool timedout)
        {
            // Acts only while the action is still active. A timeout ends it in failure, and any
            // other finish ends it in success.
            if (IsActive) {
                Stop(!timedout);
            }
        }

        internal override void OnUpdate()
        {
            base.OnUpdate();
            if (context == null) {
                Logger.Warning("Lost context!");
                Stop(false);
                return;
            }

            var time = Game.ctx.clock.elapsedSimSeconds;

            // Past the local end time, the action keeps waiting for the callback unless the target
            // or its service component is gone.
            if (time >= _endTime) {
                var target = Game.ctx.entityman.Find(context.targetid);
                if (target == null || target.components.service == null) {
                    Stop(false);
                }
            }
        }
    }
}
