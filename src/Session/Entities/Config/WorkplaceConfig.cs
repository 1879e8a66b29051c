/*
 * Workplace settings: the person templates of its workers, how many work there, and its hours.
 */
using System.Collections.Generic;

namespace Game.Session.Entities.Config
{
    public class WorkplaceConfig : BaseConfig
    {
        public List<string> workertemplates;
        public int workers;
        public DailyInterval workhours;

        public int GetWorkerCount() { return workertemplates != null && workertemplates.Count > 0 ? workers : 0; }
    }
}
