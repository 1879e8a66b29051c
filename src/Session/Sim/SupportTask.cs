/*
 * One job for the support staff: build, repair, renovate, haul trash, or a service a tenant asked
 * for, on a target entity, taking a number of work hours once a worker reaches it.
 */
namespace Game.Session.Sim
{
    public class SupportTask
    {
        public int id;
        public SupportTaskType type;
        public int targetid;
        public float hours;
        public float added;         // sim seconds when the task was asked for
        public int workerid;        // 0 while waiting
        public float assigned;      // sim seconds when a worker took it

        public bool isAssigned { get { return workerid != 0; } }
        public float durationsec { get { return hours * GameClock.SIM_SECONDS_PER_CALENDAR_HOUR; } }

        public bool isCategoryBuilding
        {
            get
            {
                return type == SupportTaskType.TaskBuild || type == SupportTaskType.TaskBuildWall ||
                       type == SupportTaskType.TaskRepair || type == SupportTaskType.TaskRemove ||
                       type == SupportTaskType.TaskRenovate;
            }
        }

        public bool isCategoryService { get { return SupportTaskUtil.IsService(type); } }
    }
}
