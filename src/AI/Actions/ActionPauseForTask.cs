/*
 * Holds the agent in place for the length of its current task, measured in sim seconds. That
 * length is halved when a matching upgrade is active, and the action ends with success once the
 * game clock passes the end time.
 */
using Game.Session.Entities;
using Game.Session.Sim;
using MideTra.AI;

namespace Game.AI.Actions
{
    public class ActionPauseForTask : GameAction
    {
        private float _startTime = 0;
        private float _endTime = 0;

        public ActionPauseForTask()
        {
        }

        public override GameAction Clone()
        {
            return new ActionPauseForTask();
        }

        internal override void OnStarted()
        {
            base.OnStarted();
            var peep = context.agent.components.peep;
            var task = peep.GetTaskUnsafe();
            // Without a task there is nothing to time, so the action fails instead of pausing.
            if (task == null) {
                Logger.Warning($"Can't finish missing task for {context.agent.GetUniqueName()}");
                Stop(false);
                return;
            }
            float duration = task.durationsec;
            var uman = Game.ctx.sim.consultants;
            bool buildingBonus = task.isCategoryBuilding && uman.IsUpgradeActive("cons-c-4");
            bool serviceBonus = task.isCategoryService && uman.IsUpgradeActive("cons-c-5");
            // A building task with upgrade cons-c-4 active, or a service task with cons-c-5
            // active, halves the wait, so a durationsec of 120 becomes 60.
            if (buildingBonus || serviceBonus) {
                duration /= 2;
            }
            _startTime = Game.ctx.clock.elapsedSimSeconds;
            _endTime = _startTime + duration;
        }

        internal override void OnUpdate()
        {
            base.OnUpdate();
            float time = Game.ctx.clock.elapsedSimSeconds;
            if (time >= _endTime) {
                Stop(true);
            }
        }
    }
}
