/*
 * Saved state of a workplace: its workers.
 */
using System.Collections.Generic;
using Game.Session.Sim;

namespace Game.Session.Entities.Data
{
    public class WorkplaceData
    {
        public List<WorkerInstance> workers = new List<WorkerInstance>();
    }
}
