/*
 * A workplace: once built, it hires its workers one by one (spawning them as people), and lets
 * them go when it leaves the board.
 */
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;
using Game.Session.Sim;

namespace Game.Session.Entities.Components
{
    public class WorkplaceComponent : ThrottledComponent
    {
        public WorkplaceConfig config { get { return _baseConfig as WorkplaceConfig; } }
        public WorkplaceData data { get { return _entity.data.workplace; } }

        public override void OnBeforeEntityRemoved(bool shutdown)
        {
            FireAllWorkers(shutdown);
            base.OnBeforeEntityRemoved(shutdown);
        }

        protected override void UpdateThrottled(float dt)
        {
            // Disabled entities, and ones still waiting to be built, hire nobody.
            if (!_entity.enabled) { return; }
            if (_entity.components.placement != null && _entity.components.placement.NeedsToBeBuilt()) { return; }

            // Hires at most one worker per throttled update. The new worker's index is the current
            // count: with 2 of 4 hired, the spawn gets index 2.
            if (data.workers.Count < config.GetWorkerCount())
            {
                int index = data.workers.Count;
                Entity peep = Game.ctx.sim.peeps.SpawnWorker(_entity, index);
                // A failed spawn adds nothing, so the same index is tried again on a later update.
                if (peep != null)
                {
                    data.workers.Add(new WorkerInstance { id = peep.id, workid = _entity.id });
                }
            }
        }

        public bool IsDuringBusinessHoursNow()
        {
            // Uses the fractional hour of day, so with hours of 22 to 6 an hour of 23.5 counts as
            // inside.
            return config.workhours.InsideInterval(Game.ctx.clock.currentHourOfDayF);
        }

        public void FireAllWorkers(bool shutdown)
        {
            foreach (var worker in data.workers)
            {
                // At shutdown each peep is only killed. Otherwise each is killed and also removed.
                if (shutdown) { Game.ctx.sim.peeps.KillPeepAtShutdown(worker.id); }
                else { Game.ctx.sim.peeps.KillAndRemovePeep(worker.id); }
            }
            // Clearing after the loop keeps the list unchanged while it is enumerated. If the
            // entity stays on the board, the next enabled update starts hiring again from index 0.
            data.workers.Clear();
        }
    }
}
