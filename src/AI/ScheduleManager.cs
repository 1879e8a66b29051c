/*
 * Turns schedule task names into runnable GameScript instances for peeps. A static table maps each
 * task name to a generator function. CreateTaskScript looks the generator up and calls it with a
 * TaskContext, and CreateScriptsInto does the same for a whole list. Each generator picks a script
 * name from the peep's location, its home, work or visit ids, and simulation services. It then
 * calls MakeScriptInstance, which builds a script from a named definition, optionally bound to a
 * point-of-interest id. Restaurant and retail searches make a weighted random pick over tagged
 * units, using two shared static scratch lists that are emptied after every pick. A failed search
 * is stored as a timed memory, so the same search is skipped until that memory expires.
 */
using Game.CameraUtil;
using Game.Systems;
using System.Collections.Generic;
using UnityEngine;
using Game.Session;
using Game.Services.Settings;
using Game.Session.Entities;
using Game.Session.Entities.Components;
using Game.Session.Entities.Data;
using Game.Services;
using Game.Session.Entities.Config;
using Game.Session.Sim;
using Game.Session.Board;
using MideTra.Math;
using Game.Util;
using MideTra.AI;

namespace Game.AI {
    public class ScheduleManager : BaseManager {

        /// <summary>
        /// Carries the peep and the task name to every generator. The task name is also handed on
        /// to each created script, and GetRestaurantScript uses it to choose between script kinds.
        /// </summary>
        private struct TaskContext {
            public Entity entity;
            public string taskname;
            public static TaskContext Make(Entity entity, string taskname) {
                return new TaskContext() {
                    entity = entity,
                    taskname = taskname
                };
            }
        }
        /// <summary>
        /// FindTargetHelper fills exactly one of these two fields. Callers check target for null
        /// and, when it is null, return onfail unchanged.
        /// </summary>
        private struct FindTargetResult {
            public Entity target;
            public GameScript onfail;
        }

        /// <summary>
        /// Several task names share one generator. All the restaurant tasks go through
        /// GetRestaurantScript on ctx.taskname, so a new restaurant task added here also needs a
        /// case there. Without one it logs an error and falls back to the takeaway script.
        /// </summary>
        private static readonly Dictionary<string, System.Func<TaskContext, GameScript>> s_gens = new Dictionary<string, System.Func<TaskContext, GameScript>> {
            { "go-sleep-at-home", GoSleepAtHome },
            { "go-putter-at-home", GoPutterAtHome },
            { "go-work-at-workstation", GoWorkAtWorkstation },
            { "go-work-tasks", GoWorkTasks },
            { "go-putter-at-hotel-room", GoPutterAtHotelRoom },
            { "go-prep-eventspace", GoPrepEventSpace },
            { "go-perform-or-putter", GoPerformOrPutterInHotelRoom },
            { "go-get-coffee", GoToRestaurant },
            { "go-get-breakfast", GoToRestaurant },
            { "go-get-lunch", GoToRestaurant },
            { "go-get-dinner", GoToRestaurant },
            { "go-get-drink", GoToRestaurant },
            { "go-visit-retail", GoVisitRetail },
            { "go-visit-casino", GoVisitCasino },
            { "go-visit-casino-afterevent", GoVisitCasinoAfterEvent },
            { "go-visit-restaurant-afterevent", GoToRestaurantAfterEvent },
            { "go-visit-retail-afterevent", GoVisitRetailAfterEvent },
            { "go-visit-pub-afterevent", GoToRestaurantAfterEvent },
            { "go-try-hotel-checkin", GoHotelCheckIn },
            { "go-try-hotel-checkout", GoHotelCheckOut },
            { "go-attend-event", GoAttendEvent },
            { "go-continue-event", GoContinueEvent },
            { "go-end-event", GoEndEvent },
            { "go-get-vending", GoGetVending },
            { "go-visit-target", GoVisitTarget },
            { "go-visit-civic", GoVisitCivic },
            { "go-end-visit", GoEndVisit },
            { "go-stay-offsite", GoStayOffsite },
            { "go-run-errand-1h", GoStayOffsite1H },
            { "go-run-errand-2h", GoStayOffsite2H },
        };

        /// <summary>
        /// These two lists are parallel and indexed together. UpdateScores appends to them and
        /// FindUsingFavorites reads them and then clears them. Being static, they must be empty
        /// whenever UpdateScores starts, because its duplicate check reads tmp_entities.
        /// </summary>
        private static List<Entity> tmp_entities = new List<Entity>();
        private static List<float> tmp_weights = new List<float>();

        public bool debug = false;

        public ScheduleManager() { }

        public override List<System.Type> GetManagerDependencies() {
            return new List<System.Type> {
                typeof(GameClock),
                typeof(EntityManager),
                typeof(BoardManager)
            };
        }

        /// <summary>
        /// Read through the global services on every access. It supplies script definitions and
        /// per-task defaults.
        /// </summary>
        public static ScheduleSettings settings => Game.serv.globals.settings.schedules;

        public override void Initialize(SessionContext ctx) {
            base.Initialize(ctx);
        }

        public override void Release() {
            base.Release();
        }

        /// <summary>
        /// Scripts are appended in task order onto whatever output already holds. A task whose
        /// generator returns null is logged and skipped, so output can grow by fewer entries than
        /// there are tasks. This happens for an unknown task or a missing script definition.
        /// </summary>
        public void CreateScriptsInto(Entity peep, List<string> tasks, List<GameScript> output) {
            for (int i=0, iEnd=tasks.Count; i<iEnd; i++) {
                GameScript script = CreateTaskScript(peep, tasks[i]);
                if (script == null) {
                    Logger.Warning("Null task script: " + tasks[i]);
                } else {
                    output.Add(script);
                }
            }
        }

        public GameScript CreateTaskScript(Entity peep, string task) {
            // An unknown task name gives a null generator, which is logged as an error and
            // returned as a null script.
            System.Func<TaskContext, GameScript> fn = s_gens.FindOrNull(task);
            if (fn == null) {
                Logger.Error("Missing implementation for task: " + task);
                return null;
            }

            TaskContext ctx = TaskContext.Make(peep, task);
            GameScript script = fn(ctx);
            return script;
        }

        static List<Action> MakeActionList() {
            return new List<Action>();
        }

        /// <summary>
        /// A poi of 0 means the script has no point of interest. The actions come from CloneActions
        /// applied to the definition's list, rather than being scriptdef.actions itself.
        /// </summary>
        public static GameScript MakeScriptInstance(string name, string task, int poi = 0) {

            ScriptDefinition scriptdef = settings.FindScriptDefinition(name);
            if (scriptdef == null) {
                Logger.Error("Can't find script named: " + name);
                return null;
            }

            List<Action> actions = GameActionUtil.CloneActions(scriptdef.actions);
            GameScriptContext context = GameScriptContext.Make(poi);
            GameScript script = new GameScript(name, task, actions, context);
            return script;
        }

        private static bool InBuilding(Entity entity) {
            // A peep whose sprite is hidden counts as out of the building without any grid lookup.
            // Otherwise it must stand on a grid cell that has a floor.
            if (!entity.components.sprite.IsVisible) {
                return false;
            }
            var cell = Game.ctx.board.grid.FindGridCellOrNull(entity);
            return cell != null && cell.hasFloor;
        }

        public static bool IsVisitor(Entity entity) {
            // An entity without a peep component is never treated as a visitor.
            return entity.components.peep != null && entity.components.peep.FindPeepType() == PeepType.Visitor;
        }

        private static bool AtUnit(Entity entity, int unitid) {
            // True only when the entity's grid cell belongs to the given unit id. Being off the
            // grid gives false.
            var cell = Game.ctx.board.grid.FindGridCellOrNull(entity);
            return cell != null && cell.unitId == unitid;
        }

        /// Sleep at home, or exit and sleep offsite

        static GameScript GoSleepAtHome(TaskContext ctx) {
            // With no home here, the peep heads offsite through GoOffsite. Otherwise it walks
            // home, or runs the rest script if it is already in the home unit.
            Entity peep = ctx.entity;
            PeepData peepdata = peep.data.peep;
            if (!peepdata.HasHomeHere) {
                return GoOffsite(ctx, "script-exit-and-sleep-offsite", "script-pause-offsite");
            }
            return GoToUnit(ctx, peepdata.homeid, "script-go-home-onsite", "script-rest-at-home");
        }

        static GameScript GoPutterAtHome(TaskContext ctx) {
            // Uses the same offsite fallback as sleeping. With a home here, the putter script is
            // chosen regardless of where the peep stands.
            Entity peep = ctx.entity;
            PeepData peepdata = peep.data.peep;
            if (!peepdata.HasHomeHere) {
                return GoOffsite(ctx, "script-exit-and-sleep-offsite", "script-pause-offsite");
            }
            return MakeScriptInstance("script-putter-at-home", ctx.taskname);
        }

        static GameScript GoPutterAtHotelRoom(TaskContext ctx) {
            // A peep with no home here ends its visit instead. The performer and attendee
            // generators also fall back to this method.
            PeepData peepdata = ctx.entity.data.peep;
            if (!peepdata.HasHomeHere) {
                return MakeScriptInstance("script-go-end-visit", ctx.taskname);
            }
            return MakeScriptInstance("script-putter-at-hotel-room", ctx.taskname);
        }

        /// Work at home or offsite

        static GameScript GoWorkAtWorkstation(TaskContext ctx) {
            // With no workplace here, the peep goes or stays offsite. Otherwise it walks to the
            // work unit, or starts working if it is already standing in it.
            Entity peep = ctx.entity;
            PeepData peepdata = peep.data.peep;
            if (!peepdata.HasWorkHere) {
                return GoOffsite(ctx, "script-exit-and-work-offsite", "script-pause-offsite");
            }
            return GoToUnit(ctx, peepdata.workid, "script-go-to-workstation-onsite", "script-do-work-at-workstation");
        }

        static GameScript GoWorkTasks(TaskContext ctx) {
            // Falls back to plain workstation work when the peep has no work here, its type has no
            // task types, or it is outside the building.
            Entity peep = ctx.entity;
            PeepData peepdata = peep.data.peep;
            if (!peepdata.HasWorkHere) {
                return GoWorkAtWorkstation(ctx);
            }
            var tasktypes = peep.config.peep.tasktypes;
            if (tasktypes == null) {
                Logger.Error("This peep type doesn't support any tasks, shouldn't be in their schedule: " + peep.GetUniqueName());
                return GoWorkAtWorkstation(ctx);
            }
            if (!InBuilding(ctx.entity)) {
                return GoWorkAtWorkstation(ctx);
            }
            // Thanks to ||, AssignWaitingTask runs only when no task is assigned yet. It may then
            // assign one of the waiting tasks whose type is in tasktypes.
            bool hasTask = Game.ctx.sim.support.HasAssignedTask(peep.id) ||
                Game.ctx.sim.support.AssignWaitingTask(tasktypes, peep.id);
            if (hasTask) {
                return MakeScriptInstance("script-do-task-at-location", ctx.taskname);
            } else {
                // With no task available, the peep still heads for its workstation. The walk uses
                // the service-walker script, while the stay script is the same as for normal work.
                return GoToUnit(ctx, peepdata.workid, "script-go-to-workstation-servicewalker", "script-do-work-at-workstation");
            }
        }

        /// Go offsite

        static GameScript GoStayOffsite(TaskContext ctx) {
            // All three offsite tasks share the pause script when the peep is already out, and
            // differ only in the exit script.
            return GoOffsite(ctx, "script-exit-and-stay-offsite", "script-pause-offsite");
        }

        static GameScript GoStayOffsite1H(TaskContext ctx) {
            return GoOffsite(ctx, "script-exit-offsite-for-1h", "script-pause-offsite");
        }

        static GameScript GoStayOffsite2H(TaskContext ctx) {
            return GoOffsite(ctx, "script-exit-offsite-for-2h", "script-pause-offsite");
        }

        /// <summary>
        /// Maps a task to the kind of restaurant. For example, "go-get-lunch" gives the sit-down
        /// script and "go-get-coffee" gives takeaway. An unmapped name is logged and treated as
        /// takeaway.
        /// </summary>
        static string GetRestaurantScript(string task) {
            switch (task) {
                case "go-get-coffee":
                case "go-get-breakfast":
                    return "script-go-to-takeaway-restaurant";
                case "go-get-lunch":
                case "go-get-dinner":
                case "go-get-drink":
                case "go-visit-restaurant-afterevent":
                case "go-visit-pub-afterevent":
                    return "script-go-to-sit-down-restaurant";
                default:
                    Logger.Error("Don't know which restaurant script to use with task name "+task);
                    return "script-go-to-takeaway-restaurant";
            }
        }

        static GameScript GoToRestaurant(TaskContext ctx) {
            // Regular meal tasks report a failed search with a visible fail script, while the
            // after-event variant below fails quietly.
            return GoToRestaurantHelper(ctx, "fail-find-restaurant");
        }

        static GameScript GoToRestaurantAfterEvent(TaskContext ctx) {
            return GoToRestaurantHelper(ctx, "fail-quietly");
        }

        static GameScript GoToRestaurantHelper(TaskContext ctx, string failscript) {
            // The chosen unit's id becomes the script's point of interest.
            var result = FindTargetHelper(ctx, failscript);
            if (result.target == null) {
                return result.onfail;
            }
            var poi = result.target.id;
            var restscript = GetRestaurantScript(ctx.taskname);
            return MakeScriptInstance(restscript, ctx.taskname, poi);
        }

        static FindTargetResult FindTargetHelper(TaskContext ctx, string failscript) {
            Entity entity = ctx.entity;
            // Peeps outside the building pause offsite, but visitors may still search from
            // outside.
            if (!InBuilding(entity) && !IsVisitor(entity)) {
                return new FindTargetResult {
                    onfail = MakeScriptInstance("script-pause-offsite", ctx.taskname)
                };
            }
            var memoryName = ctx.taskname;
            // A remembered failure for this task skips the search entirely and makes the peep wait
            // onsite.
            var memoryValue = HasMemory(entity, memoryName, true);
            if (memoryValue) {
                return new FindTargetResult {
                    onfail = MakeScriptInstance("script-pause-onsite", ctx.taskname)
                };
            }
            // Only units open for business right now can win, because closed ones get zero weight.
            var unit = FindUsingFavorites(entity, ctx.taskname, onlyopen:true);
            if (unit == null) {
                // This is measured in calendar hours. SetMemory turns it into an expiry time, now
                // + 3 × SIM_SECONDS_PER_CALENDAR_HOUR, and until then the check above
                // short-circuits.
                var memleng = 3f;
                SetMemory(entity, memoryName, true, memleng);
                return new FindTargetResult {
                    onfail = MakeScriptInstance(failscript, ctx.taskname)
                };
            }
            return new FindTargetResult {
                target = unit
            };
        }

        static GameScript GoVisitRetail(TaskContext ctx) {
            PeepData data = ctx.entity.data.peep;
            // A preset nonzero visitid is used directly. Only a visitid of 0 triggers a favorites
            // search, which fails quietly.
            int poi = data.visitid;
            if (poi == 0) {
                FindTargetResult result = FindTargetHelper(ctx, "fail-quietly");
                if (result.target == null) {
                    return result.onfail;
                }
                poi = result.target.id;
            }
            return MakeScriptInstance("script-go-visit-retail", ctx.taskname, poi);
        }

        static GameScript GoGetVending(TaskContext ctx) {
            // No building check and no failure memory apply here. A vending machine is whatever
            // FindVendingMachine returns for this peep.
            Entity vend = Game.ctx.sim.biz.FindVendingMachine(ctx.entity);
            int poi = vend == null ? 0 : vend.id;
            if (poi != 0) {
                return MakeScriptInstance("script-go-to-vending", ctx.taskname, poi);
            }
            return MakeScriptInstance("fail-go-to-vending", ctx.taskname);
        }

        static GameScript GoHotelCheckIn(TaskContext ctx) {
            return GoHotelHelper(ctx, "script-go-hotel-checkin");
        }

        static GameScript GoHotelCheckOut(TaskContext ctx) {
            return GoHotelHelper(ctx, "script-go-hotel-maybe-checkout");
        }

        static GameScript GoHotelHelper(TaskContext ctx, string defaultScript) {
            // Check-in and checkout both target the front desk. Without a front desk the generic
            // point-of-interest fail script runs.
            Entity frontdesk = Game.ctx.sim.hotel.GetFrontDeskOrNull();
            int poi = frontdesk == null ? 0 : frontdesk.id;
            if (poi != 0) {
                return MakeScriptInstance(defaultScript, ctx.taskname, poi);
            }
            return MakeScriptInstance("fail-go-poi", ctx.taskname);
        }

        static GameScript GoVisitCasinoAfterEvent(TaskContext ctx) {
            return GoVisitPOIAfterEvent(ctx, "script-go-visit-casino");
        }

        static GameScript GoVisitRetailAfterEvent(TaskContext ctx) {
            return GoVisitPOIAfterEvent(ctx, "script-go-visit-retail");
        }

        static GameScript GoVisitPOIAfterEvent(TaskContext ctx, string script) {
            // Shares the restaurant search path, including the location and memory checks, but the
            // search result feeds the given visit script.
            FindTargetResult result = FindTargetHelper(ctx, "fail-quietly");
            if (result.target == null) {
                return result.onfail;
            }
            return MakeScriptInstance(script, ctx.taskname, result.target.id);
        }

        static GameScript GoPrepEventSpace(TaskContext ctx) {
            // A result of 0 means no prep space is assigned. The fallback then uses workid without
            // checking HasWorkHere.
            int spaceid = Game.ctx.sim.eventspaces.FindAssignedPrepSpaceForWorker(ctx.entity);
            if (spaceid != 0) {
                return MakeScriptInstance("script-go-prep-eventspace", ctx.taskname, spaceid);
            } else {
                var peepdata = ctx.entity.data.peep;
                return GoToUnit(ctx, peepdata.workid, "script-go-to-workstation-onsite", "script-do-work-at-workstation");
            }
        }

        static GameScript GoPerformOrPutterInHotelRoom(TaskContext ctx) {
            // A result of 0 means no event space was found, and the performer putters in the hotel
            // room instead.
            int spaceid = Game.ctx.sim.eventspaces.FindEventSpaceForPerformer(ctx.entity, true);
            if (spaceid != 0) {
                return MakeScriptInstance("script-go-perform-at-eventspace", ctx.taskname, spaceid);
            } else {
                return GoPutterAtHotelRoom(ctx);
            }
        }

        static GameScript GoAttendEvent(TaskContext ctx) {
            int spaceid = Game.ctx.sim.eventspaces.FindEventSpaceForAttendee(ctx.entity);
            if (spaceid != 0) {
                //outside event space, attending event
                return MakeScriptInstance("script-go-attend-event", ctx.taskname, spaceid);
            } else {
                //inside own hotel room
                return GoPutterAtHotelRoom(ctx);
            }
        }

        static GameScript GoContinueEvent(TaskContext ctx) {
            return MakeScriptInstance("script-go-continue-event", ctx.taskname);
        }

        static GameScript GoEndEvent(TaskContext ctx) {
            return MakeScriptInstance("script-go-end-event", ctx.taskname);
        }

        static GameScript GoVisitTarget(TaskContext ctx) {
            return GoVisitTargetHelper(ctx, "script-go-visit-target");
        }

        static GameScript GoVisitCivic(TaskContext ctx) {
            return GoVisitTargetHelper(ctx, "script-go-visit-civic");
        }

        static GameScript GoVisitCasino(TaskContext ctx) {
            return GoVisitTargetHelper(ctx, "script-go-visit-casino");
        }

        static GameScript GoVisitTargetHelper(TaskContext ctx, string visitscript) {
            // Unlike GoVisitRetail, this never searches. A visitid of 0 fails quietly, and an id
            // whose entity no longer exists runs the point-of-interest fail script.
            Entity peep = ctx.entity;
            int poiid = peep.data.peep.visitid;
            if (poiid == 0) {
                return MakeScriptInstance("fail-quietly", ctx.taskname);
            }
            Entity poi = Game.ctx.entityman.Find(poiid);
            if (poi == null) {
                return MakeScriptInstance("fail-go-poi", ctx.taskname);
            }
            int poiId = poi.id;
            return MakeScriptInstance(visitscript, ctx.taskname, poiId);
        }

        static GameScript GoEndVisit(TaskContext ctx) {
            return MakeScriptInstance("script-go-end-visit", ctx.taskname);
        }

        static GameScript GoOffsite(TaskContext ctx, string gooffsite, string stayoffsite) {
            Entity entity = ctx.entity;
            // Picks the exit script while the peep is in the building, and the stay-offsite script
            // once it is already out.
            string script = InBuilding(entity) ? gooffsite : stayoffsite;
            return MakeScriptInstance(script, ctx.taskname);
        }

        static GameScript GoToUnit(TaskContext ctx, int unitid, string goscript, string stayscript) {
            Entity entity = ctx.entity;
            // Running the stay script instead of the go script depends only on the grid cell's
            // unit id matching unitid.
            bool atUnit = AtUnit(entity, unitid);
            string scriptToRun = atUnit ? stayscript : goscript;
            return MakeScriptInstance(scriptToRun, ctx.taskname);
        }

        private static void SetMemory(Entity entity, string memory, bool value, float hours) {
            // Converts calendar hours into simulation seconds and stores an absolute expiry time.
            // For example, 3 hours expires at elapsedSimSeconds + 3 ×
            // SIM_SECONDS_PER_CALENDAR_HOUR.
            float secs = hours * GameClock.SIM_SECONDS_PER_CALENDAR_HOUR;
            float end = Game.ctx.clock.elapsedSimSeconds + secs;
            entity.data.peep.memory.AddMemory(end, memory, value);
        }

        private static bool HasMemory(Entity entity, string memory, bool expected) {
            return entity.data.peep.memory.HasMemory(memory, expected);
        }

        public static Entity FindUsingFavorites(Entity peep, string task, bool onlyopen) {
            // A task with no defaults or no tags logs a warning and yields null, so no unit can be
            // found for it.
            TaskDefault defaults = settings.FindTaskDefaults(task);
            if (defaults?.tags == null) {
                Logger.Warning("Missing tags for task " + task + " - it can never be satisfied!");
                return null;
            }
            // The peep's current favorite for this task receives favorite votes during scoring.
            int favid = peep.components.peep.FindCurrentFavoriteForTask(task);
            bool anyResults = UpdateScores(peep, defaults.tags, favid, onlyopen);
            // Only runs a pick when the total weight is above zero. If every candidate scored
            // zero, for example because all are closed, the result is null.
            Entity pick = anyResults ? peep.data.ident.rng.PickElement(tmp_entities, tmp_weights, false) : null;
            // The lists are cleared whether or not a pick happened, which leaves them empty for
            // the next call.
            tmp_entities.Clear();
            tmp_weights.Clear();
            return pick;
        }

        static bool UpdateScores(Entity peep, TagList tasktags, int favid, bool onlyopen) {
            // Collects each candidate unit once across all task tags, skipping units that have no
            // unit config, no matching tag, or unmet utility needs. It returns true only when the
            // summed votes are above zero.
            PeepFavConfig fav = peep.config.peep.favs;
            float sum = 0;
            for (int i=0, iEnd = tasktags.Count; i<iEnd; i++) {
                string tag = tasktags[i];
                HashSet<Entity> units = Game.ctx.entityman.GetCachedUnitsByTagUnsafe(tag);
                if (units == null) {
                    continue;
                }
                foreach (Entity unit in units) {
                    // A unit listed under several of the task's tags is scored only for its first
                    // tag.
                    if (tmp_entities.Contains(unit)) {
                        continue;
                    }
                    // Past this check defaultFound is true, so a unit that is neither favorite nor
                    // new gets defaultvotes.
                    bool defaultFound = unit.config.unit != null;
                    if (!defaultFound) {
                        continue;
                    }
                    TagList tags = unit.config.unit.tags;
                    if (tags == null || !tags.ContainsAtLeastOneOf(tasktags)) {
                        continue;
                    }
                    var utils = unit.components.unit;
                    if (!utils.AreAllUtilityNeedsSatisfied()) {
                        continue;
                    }
                    bool isFavorite = unit.id == favid;
                    // A unit younger than newageindays days counts as new. The favorite check
                    // takes precedence, so a new favorite still receives favvotes.
                    bool isNew = unit.data.unit.GetUnitAgeInDays() < fav.newageindays;
                    float votes = isFavorite ? fav.favvotes : (isNew ? fav.newvotes : (defaultFound ? fav.defaultvotes : 0));
                    // Closed or still-unbuilt workplaces stay in the lists but with weight 0, so
                    // they add nothing to sum and cannot be picked.
                    if (onlyopen && unit.components.workplace != null) {
                        if (!unit.components.workplace.IsDuringBusinessHoursNow() || unit.components.placement.NeedsToBeBuilt()) {
                            votes = 0;
                        }
                    }
                    tmp_weights.Add(votes);
                    tmp_entities.Add(unit);
                    sum += votes;
                }
            }
            bool any = sum > 0;
            return any;
        }

    }
}
