/*
 * Script step run by a support worker after doing the work of its task (ActionPauseForTask):
 * completes the worker's assigned task, which finishes the job on the task's target.
 */
namespace Game.AI.Actions
{
    public class ActionCompleteTask : GameAction
    {
        public ActionCompleteTask()
        {
        }

        public override GameAction Clone()
        {
            return new ActionCompleteTask();
        }

        internal override void OnStarted()
        {
            base.OnStarted();
            var agent = context.agent;
            bool had = Game.ctx.sim.support.HasAssignedTask(agent.id);
            Game.ctx.sim.support.CompleteAssignedTask(agent.id);
            Stop(had);
        }
    }
}
