/*
 * The support staff's job board: tasks (construction, repair, renovation, trash, tenants' service
 * requests) wait until a worker whose person type handles that kind takes one; the worker's script
 * does the work and then completes the task, which finishes the job on its target. Also prices and
 * starts renovations (single, bulk, automatic daily), and answers which services are on site.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Services;
using Game.Session.Entities;
using Game.Session.Entities.Config;
using Game.Systems.Events;

namespace Game.Session.Sim
{
    public class SupportTaskManagerData
    {
        /// <summary>
        /// tasks holds both waiting and assigned tasks. Completed, timed-out and orphaned tasks are
        /// removed, not flagged.
        /// </summary>
        public List<SupportTask> tasks = new List<SupportTask>();
        /// <summary>
        /// Ids grow by one per added task and are saved with the data, so numbering carries on
        /// after a load.
        /// </summary>
        public int nextid = 1;
        public bool autorenovate;
        public SupportTaskHistory today = new SupportTaskHistory();
        public SupportTaskHistory yesterday = new SupportTaskHistory();
    }

    public class SupportTaskManager : SubManager<SimManager>, ISaveLoadProvider
    {
        public enum RenovationTargetType
        {
            Offices,
            Restaurants,
            Retail,
            Apartments,
            HotelRooms,
            All,
        }

        // share of a unit's build cost a renovation costs
        public static readonly float RENOVATION_COST_FRACTION = 0.25f;
        // services asked for and not taken within this many hours time out
        public static readonly float SERVICE_TIMEOUT_HOURS = 24f;

        public SupportTaskManagerData data { get; private set; }

        private SimManager _manager;

        public void Initialize(SimManager manager)
        {
            _manager = manager;
            data = new SupportTaskManagerData();
            // The listener drops tasks whose target the player destroys. Release removes the same
            // handler.
            Game.ctx.events.AddListener(GameEventType.EntityAfterDestroyedByPlayer, OnEntityDestroyed);
        }

        public void Release()
        {
            Game.ctx.events.RemoveListener(GameEventType.EntityAfterDestroyedByPlayer, OnEntityDestroyed);
            data = null;
            _manager = null;
        }

        #region queries

        private SupportTask FindTask(SupportTaskType type, int targetid)
        {
            foreach (var task in data.tasks)
            {
                // This returns the first match. AddNewTask does not stop duplicates, so only
                // AddTaskIfNotStarted keeps one task per kind and target.
                if (task.type == type && task.targetid == targetid)
                    return task;
            }
            return null;
        }

        public SupportTask GetAssignedTaskUnsafe(int workerid)
        {
            // workerid 0 marks a waiting task, so it is turned away here instead of matching the
            // first waiting task in the list.
            if (workerid == 0)
                return null;
            foreach (var task in data.tasks)
            {
                if (task.workerid == workerid)
                    return task;
            }
            return null;
        }

        public bool HasAssignedTask(int workerid) { return GetAssignedTaskUnsafe(workerid) != null; }

        public bool DoesTaskExist(SupportTaskType type, int targetid) { return FindTask(type, targetid) != null; }

        /// <summary>
        /// A task is only in the list while waiting or assigned, so existing already means one or
        /// the other.
        /// </summary>
        public bool IsTargetTaskAssignedOrWaiting(SupportTaskType type, int targetid) { return DoesTaskExist(type, targetid); }

        public bool IsTargetTaskWaiting(SupportTaskType type, int targetid)
        {
            var task = FindTask(type, targetid);
            return task != null && !task.isAssigned;
        }

        public bool IsTargetTaskAssigned(SupportTaskType type, int targetid)
        {
            var task = FindTask(type, targetid);
            return task != null && task.isAssigned;
        }

        public bool IsAnyTaskWaiting(List<SupportTaskType> types)
        {
            foreach (var task in data.tasks)
            {
                if (!task.isAssigned && types.Contains(task.type))
                    return true;
            }
            return false;
        }

        #endregion

        #region tasks

        public SupportTask AddNewTask(SupportTaskType type, int targetid, float hours)
        {
            // assigned stays 0 until a worker takes the task, which makes never-taken tasks sort
            // first in AssignWaitingTask.
            var task = new SupportTask {
                id = data.nextid++,
                type = type,
                targetid = targetid,
                hours = hours,
                added = Game.ctx.clock.elapsedSimSeconds,
            };
            data.tasks.Add(task);
            // Added is counted when the task is created, whether it later completes, times out or
            // is dropped.
            data.today.Increment(SupportTaskHistory.TaskStatus.Added, type);
            return task;
        }

        public void AddTaskIfNotStarted(SupportTaskType type, int targetid, float hours)
        {
            if (!DoesTaskExist(type, targetid))
                AddNewTask(type, targetid, hours);
        }

        // Gives the worker the oldest waiting task of a kind it handles, those handed back last after the others
        public bool AssignWaitingTask(List<SupportTaskType> types, int workerid)
        {
            // A worker that already holds a task keeps it, and true is returned without taking
            // another.
            if (HasAssignedTask(workerid))
                return true;
            SupportTask best = null;
            foreach (var task in data.tasks)
            {
                // A handed-back task keeps its nonzero assigned time, so it loses to a fresh task
                // with assigned 0. For example, a task added at 50 and never taken beats one added
                // at 10 that was taken at 300 and handed back. Ties on assigned go to the earlier
                // added.
                if (!task.isAssigned && types.Contains(task.type) && (best == null || task.assigned < best.assigned ||
                    (task.assigned == best.assigned && task.added < best.added)))
                    best = task;
            }
            if (best == null)
                return false;
            best.workerid = workerid;
            best.assigned = Game.ctx.clock.elapsedSimSeconds;
            return true;
        }

        // The worker stopped before finishing: the task waits for someone else
        public void UnassignTask(int workerid)
        {
            var task = GetAssignedTaskUnsafe(workerid);
            // Only workerid is cleared. The assigned time stays so the task sorts behind
            // never-taken ones.
            if (task != null)
                task.workerid = 0;
        }

        // The worker finished the work: the job is done on its target
        public void CompleteAssignedTask(int workerid)
        {
            var task = GetAssignedTaskUnsafe(workerid);
            if (task == null)
                return;
            // The task is removed and counted as completed before FinishJob, so it counts even if
            // its target has since disappeared.
            data.tasks.Remove(task);
            data.today.Increment(SupportTaskHistory.TaskStatus.Completed, task.type);
            FinishJob(task);
        }

        private void FinishJob(SupportTask task)
        {
            var target = Game.ctx.entityman.Find(task.targetid);
            if (target == null)
                return;
            switch (task.type)
            {
                case SupportTaskType.TaskBuild:
                case SupportTaskType.TaskBuildWall:
                    if (target.components.placement != null)
                        target.components.placement.FinishBuilding();
                    break;
                case SupportTaskType.TaskRepair:
                    if (target.components.placement != null)
                        target.components.placement.Unbreak();
                    break;
                case SupportTaskType.TaskRenovate:
                    if (target.components.unit != null)
                        target.components.unit.SetGrime(0f);
                    break;
                case SupportTaskType.TaskRemove:
                case SupportTaskType.TaskTrashCollect:
                case SupportTaskType.TaskTrashDestroy:
                    // Removal and trash jobs end by destroying the target entity itself.
                    Game.ctx.board.DestroyEntity(target, false, null);
                    break;
                case SupportTaskType.ServiceHotelHousekeeping:
                    _manager.hotel.SetRoomClean(target);
                    break;
            }
        }

        internal void DoMinuteUpdate()
        {
            float now = Game.ctx.clock.elapsedSimSeconds;
            float timeout = SERVICE_TIMEOUT_HOURS * GameClock.SIM_SECONDS_PER_CALENDAR_HOUR;
            // The loop runs backwards so RemoveAt does not shift unvisited tasks past the index.
            for (int i = data.tasks.Count - 1; i >= 0; i--)
            {
                var task = data.tasks[i];
                // A task whose target no longer exists is dropped without any history count.
                if (!Game.ctx.entityman.ContainsEntityWithId(task.targetid))
                {
                    data.tasks.RemoveAt(i);
                }
                else if (!task.isAssigned && task.isCategoryService && now - task.added > timeout)
                {
                    // Only waiting service tasks time out, counted as TimedOut. Other kinds, and
                    // any task a worker holds, wait regardless of age.
                    data.tasks.RemoveAt(i);
                    data.today.Increment(SupportTaskHistory.TaskStatus.TimedOut, task.type);
                }
                else if (task.isAssigned && !Game.ctx.entityman.ContainsEntityWithId(task.workerid))
                {
                    // If the worker is gone, the task goes back to waiting and keeps its assigned
                    // time.
                    task.workerid = 0;
                }
            }
        }

        internal void DoDailyUpdate()
        {
            // The histories swap, and yesterday's old object is cleared and reused as today, so
            // counts from two days ago are discarded.
            var old = data.yesterday;
            data.yesterday = data.today;
            old.Clear();
            data.today = old;

            if (data.autorenovate)
            {
                var eids = new List<int>();
                Money cost;
                CountNeedingRenovation(RenovationTargetType.All, out cost, ref eids);
                // Automatic renovation starts only when the total cost of every unit found can be
                // spent. Each unit is still checked for cost again in StartRenovate.
                if (eids.Count > 0 && _manager.player.CanSpend(cost))
                    StartRenovate(RenovationTargetType.All, eids);
            }
        }

        private void OnEntityDestroyed(GameEvent gev)
        {
            // Every task on the destroyed target is removed, including assigned ones. Its worker
            // then gets null from GetAssignedTaskUnsafe.
            data.tasks.RemoveAll(task => task.targetid == gev.eid);
        }

        #endregion

        #region renovation

        public void SetAutoRenovate(bool value)
        {
            data.autorenovate = value;
        }

        public Money GetRenovationCost(Entity e)
        {
            if (e == null || e.components.unit == null)
                return Money.zero;
            Money build = e.components.unit.GetBuildCost();
            // The cost is negative so it can go straight to DoAdd, and Abs makes the sign of the
            // build cost irrelevant. For example, a build cost of 400 gives -100.
            return (Money)(-Math.Abs((int)build) * RENOVATION_COST_FRACTION);
        }

        public bool StartRenovate(Entity e)
        {
            // A unit can have only one renovation task at a time.
            if (e == null || DoesTaskExist(SupportTaskType.TaskRenovate, e.id))
                return false;
            Money cost = GetRenovationCost(e);
            if (!_manager.player.CanSpend(cost))
                return false;
            // The player pays when the task is added, not when the work completes.
            _manager.player.DoAdd(cost, Reason.Renovations, e);
            // The work takes the placement's repairhours, or 1 hour when the template has no
            // placement.
            AddNewTask(SupportTaskType.TaskRenovate, e.id, e.config.placement != null ? e.config.placement.repairhours : 1f);
            Game.serv.achievements.OnAfterRenovateStarted(false);
            return true;
        }

        public void StartRenovate(RenovationTargetType type, List<int> eids)
        {
            // Each id is checked on its own. Ids not found, already scheduled or unaffordable are
            // skipped, and the achievement call below runs once even if none started.
            foreach (int eid in eids)
                StartRenovate(Game.ctx.entityman.Find(eid));
            Game.serv.achievements.OnAfterRenovateStarted(type == RenovationTargetType.All);
        }

        // Units of that kind grimy enough to renovate and not already scheduled, with their total cost
        public void CountNeedingRenovation(RenovationTargetType type, out Money cost, ref List<int> eids)
        {
            cost = Money.zero;
            // ref lets a null list be replaced by a new one. Clearing means a reused list never
            // keeps old ids.
            if (eids == null)
                eids = new List<int>();
            eids.Clear();
            foreach (var e in Game.ctx.entityman.GetCachedUnitEntitiesUnsafe().Values)
            {
                if (!e.enabled || e.data.unit == null || !e.data.unit.isGrimeEnoughToRenovate)
                    continue;
                if (!MatchesRenovationTarget(e.config, type) || DoesTaskExist(SupportTaskType.TaskRenovate, e.id))
                    continue;
                eids.Add(e.id);
                // The total is a sum of negative costs, the same sign StartRenovate charges.
                cost += GetRenovationCost(e);
            }
        }

        private static bool MatchesRenovationTarget(EntityTemplate config, RenovationTargetType type)
        {
            switch (type)
            {
                case RenovationTargetType.Offices: return config.office != null;
                case RenovationTargetType.Restaurants: return config.service != null && config.service.servicetype == ScoringType.Restaurant;
                case RenovationTargetType.Retail: return config.service != null && config.service.servicetype == ScoringType.Retail;
                case RenovationTargetType.Apartments: return config.residence != null;
                case RenovationTargetType.HotelRooms: return config.hotelroom != null;
                // All matches any unit whose grime is enabled.
                default: return config.unit != null && config.unit.grimeenabled;
            }
        }

        #endregion

        #region services

        public List<ServiceRequestConfig> GetNeededServices(EntityTemplate template)
        {
            if (template == null)
                return null;
            // Hotel rooms take their needed services from the hotel manager, not the unit
            // template.
            if (template.hotelroom != null)
                return _manager.hotel.GetNeededServices(template);
            return template.unit != null ? template.unit.services : null;
        }

        // The service kind the workers of this unit handle (None when it provides none)
        public SupportTaskType FindSingleSupportTaskProvidedByService(EntityTemplate template)
        {
            if (template == null || template.workplace == null || template.workplace.workertemplates == null)
                return SupportTaskType.None;
            // The first service kind found, in worker template order, wins. Missing templates and
            // workers with no task types are skipped.
            foreach (var name in template.workplace.workertemplates)
            {
                var worker = Game.ctx.entityman.FindTemplate(name);
                if (worker == null || worker.peep == null || worker.peep.tasktypes == null)
                    continue;
                foreach (var type in worker.peep.tasktypes)
                {
                    if (SupportTaskUtil.IsService(type))
                        return type;
                }
            }
            return SupportTaskType.None;
        }

        public List<string> FindSupportTaskProviderTemplates(SupportTaskType type, List<string> results)
        {
            // The caller's list is cleared and then returned filled, so it can be reused across
            // calls.
            results.Clear();
            foreach (var template in Game.ctx.entityman.GetAllTemplates())
            {
                if (template.unit != null && FindSingleSupportTaskProvidedByService(template) == type)
                    results.Add(template.template);
            }
            return results;
        }

        public List<Entity> FindSupportTaskProviderEntities(SupportTaskType type, List<Entity> results)
        {
            results.Clear();
            foreach (var e in Game.ctx.entityman.GetCachedUnitEntitiesUnsafe().Values)
            {
                if (e.enabled && FindSingleSupportTaskProvidedByService(e.config) == type)
                    results.Add(e);
            }
            return results;
        }

        // At least one built unit on site provides that service
        public bool IsServiceUnitAvailable(SupportTaskType type)
        {
            foreach (var e in Game.ctx.entityman.GetCachedUnitEntitiesUnsafe().Values)
            {
                if (e.enabled && !IsUnbuilt(e) && FindSingleSupportTaskProvidedByService(e.config) == type)
                    return true;
            }
            return false;
        }

        // Some unit has had a request of that kind time out
        public bool IsServiceNeededAndTimedOut(SupportTaskType type, bool withWorkingCheck, bool withRelevanceCheck, int feedbackTraitType)
        {
            foreach (var e in Game.ctx.entityman.GetCachedUnitEntitiesUnsafe().Values)
            {
                if (e.data.unit == null || !e.data.unit.timedout.Contains(type))
                    continue;
                // With the working check on, disabled or unbuilt units are ignored.
                if (withWorkingCheck && (!e.enabled || IsUnbuilt(e)))
                    continue;
                if (withRelevanceCheck)
                {
                    // With the relevance check on, a timed-out kind counts only if the unit still
                    // needs that service.
                    var needed = GetNeededServices(e.config);
                    if (needed == null || !needed.Exists(req => req.tasktype == type))
                        continue;
                }
                return true;
            }
            return false;
        }

        // Units on site that provide some service other than construction
        public int GetServiceCountExceptBuilding()
        {
            int count = 0;
            foreach (var e in Game.ctx.entityman.GetCachedUnitEntitiesUnsafe().Values)
            {
                // This counts units, not kinds, so two units of the same service add 2.
                if (e.enabled && !IsUnbuilt(e) && FindSingleSupportTaskProvidedByService(e.config) != SupportTaskType.None)
                    count++;
            }
            return count;
        }

        private static bool IsUnbuilt(Entity e)
        {
            // Entities without a placement component count as built.
            return e.components.placement != null && e.components.placement.NeedsToBeBuilt();
        }

        #endregion

        public Hashtable Save()
        {
            // The whole data object, including task list, counters and both histories, is saved
            // under the single key "data".
            return new Hashtable { { "data", Game.serv.serializer.Serialize(data, false) } };
        }

        public void Load(Hashtable table)
        {
            SaveLoadUtils.DeserializeSingleKey<SupportTaskManagerData>(table, "data", d => { data = d; });
        }
    }
}
