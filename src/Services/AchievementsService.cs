/*
 * Checks player progress against configured achievement definitions and unlocks each one once. The
 * first qualifying session event loads which achievements the platform already reports as
 * unlocked, and groups the definitions from settings by type. Each OnAfter… hook takes only its
 * type's list, skips ids already granted, compares a live game value or a hook argument with the
 * definition's value, subid, tags or templates, and calls Grant. Grant records the id locally,
 * unlocks it on the platform and logs it to stats. Every hook does nothing while a tutorial is
 * running or the scenario is unlimited; the mods hook is the only one that ignores the mods flag.
 */
using System.Collections.Generic;
using Game.Session;
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Entities.Components;
using Game.Session.Entities.Config;
using Game.Session.Sim;
using Game.Services.Screens;
using Game.Services.Settings;
using Game.Systems;
using Game.Util;
using UnityEngine;

namespace Game.Services
{
    public class AchievementsService : MideTra.Services.IService
    {
        /// <summary>
        /// Bit set of reasons for pausing tracking; any set bit makes IsDisabled true, and flags
        /// combine with |, so a tutorial in an unlimited scenario has value 5.
        /// </summary>
        [System.Flags]
        enum DisabledFlags
        {
            None = 0,
            DueToTutorial = 1 << 0,
            DueToMods = 1 << 1,
            DueToUnlimitedMode = 1 << 2,
        }

        /// <summary>
        /// Counts Starting and ContextManagersReleaseCompleted events; definitions and granted ids
        /// are loaded only while this equals 1.
        /// </summary>
        int _refreshCount;
        /// <summary>
        /// Ids already unlocked, seeded from the platform and extended by Grant, so no achievement
        /// is sent twice in a run.
        /// </summary>
        HashSet<string> _granted;
        /// <summary>
        /// Definitions keyed by type through a custom comparer; each list keeps the order of the
        /// settings list.
        /// </summary>
        Dictionary<AchievementType, List<AchievementDefinition>> _achdefs;
        DisabledFlags _disabled;

        public AchievementsService() { }

        /// <summary>
        /// Must run before any hook, because the hooks use these collections and the session
        /// subscription below is what fills them.
        /// </summary>
        public void Initialize()
        {
            _granted = new HashSet<string>();
            _achdefs = new Dictionary<AchievementType, List<AchievementDefinition>>(new AchievementTypeEqualityComparer());
            _refreshCount = 0;

            Game.serv.screens.OnSessionEvent.Add(OnSessionChange);
        }

        /// <summary>
        /// Unsubscribes first so no session callback runs while the collections are being torn
        /// down; Initialize must run again before the service is used.
        /// </summary>
        public void Release()
        {
            Game.serv.screens.OnSessionEvent.Remove(OnSessionChange);

            DictionaryUtil.Clear(_achdefs);
            _granted = null;
        }

        /// <summary>
        /// True once at least one definition has been loaded; stays false if settings list no
        /// achievements.
        /// </summary>
        public bool IsReady => _achdefs.Count > 0;
        public bool IsDisabled => _disabled != DisabledFlags.None;

        /// <summary>
        /// The load block below sits outside the event filter, so it runs on every session event
        /// while the count is still 1. For example, the first Starting event sets the count to 1
        /// and loads, other event kinds then reload the same data, and the second qualifying event
        /// raises the count to 2 and stops reloading.
        /// </summary>
        void OnSessionChange(GameScreenService.SessionEvent evt)
        {
            if (evt == GameScreenService.SessionEvent.Starting ||
                evt == GameScreenService.SessionEvent.ContextManagersReleaseCompleted)
            {
                _refreshCount++;

                // Flags are rebuilt from scratch, so a tutorial that has ended stops blocking at
                // the next qualifying event.
                _disabled = DisabledFlags.None;
                if (Game.serv.tutorial.IsAnyRunning)
                {
                    _disabled |= DisabledFlags.DueToTutorial;
                }

                if (Game.ctx.scenario.unlimited)
                {
                    _disabled |= DisabledFlags.DueToUnlimitedMode;
                }
            }

            if (_refreshCount == 1)
            {
                CacheGrantedAchievements();

                // cache achievement definitions if we haven't yet
                DictionaryUtil.Clear(_achdefs);
                var srcachdefs = Game.serv.globals.settings.platform.achievements;
                for (int i = 0, imax = srcachdefs.Count; i < imax; ++i)
                {
                    AchievementDefinition def = srcachdefs[i];
                    DictionaryUtil.Add(_achdefs, def.type, def);
                }
            }
        }

        /// <summary>
        /// Asks the platform about every configured achievement and marks already unlocked ones as
        /// granted, so they are never set or logged again.
        /// </summary>
        void CacheGrantedAchievements()
        {
            var settings = Game.serv.globals.settings.platform.achievements;
            var platform = Game.serv.platform;
            foreach (var def in settings)
            {
                if (platform.handler.GetAchievement(def))
                {
                    _granted.Add(def.id);
                }
            }
        }

        /// <summary>
        /// Shared empty list returned for types with no definitions, so callers loop zero times
        /// instead of checking for null; it must never be added to.
        /// </summary>
        static readonly List<AchievementDefinition> MISSING = new List<AchievementDefinition>();
        List<AchievementDefinition> GetAchievementDefinitions(AchievementType type)
        {
            List<AchievementDefinition> list;
            return _achdefs.TryGetValue(type, out list) ? list : MISSING;
        }

        /// <summary>
        /// Runs after the daily money update and checks only the Daily subs listed here; other
        /// Daily subs fall through with isgranted false.
        /// </summary>
        public void OnAfterDailyMoneyUpdate()
        {
            if (IsDisabled)
            {
                return;
            }

            // reused values
            var revs = Game.ctx.sim.player.history.yesterday.SumRevs();
            var exps = Game.ctx.sim.player.history.yesterday.SumExps();
            // Plain sum of yesterday's revenue and expense totals; for example 1000 and -400 give
            // 600.
            var profit = revs + exps;
            var pop = Game.ctx.board.peeppos.GetCountLocals();
            var cash = Game.ctx.sim.player.cash;
            var prestige = Game.ctx.sim.prestige.GetPrestigeCurrent();
            var dailystats = Game.ctx.sim.biz.GetDailyUnitStats();
            var infra = Game.ctx.sim.infra.stats;
            var defs = GetAchievementDefinitions(AchievementType.Daily);

            for (int i = 0, imax = defs.Count; i < imax; ++i)
            {
                AchievementDefinition def = defs[i];
                if (WasGranted(def))
                {
                    continue;
                }

                // Starts false so a sub with no case here never grants.
                bool isgranted = false;

                switch (def.sub)
                {
                    case AchievementDefinition.Sub.DailyRevs:
                        // Money thresholds cast def.value to Money before comparing, while count
                        // thresholds compare def.value directly.
                        isgranted = revs >= (Money)def.value;
                        break;
                    case AchievementDefinition.Sub.DailyProfit:
                        isgranted = profit >= (Money)def.value;
                        break;

                    case AchievementDefinition.Sub.DailyCash:
                        isgranted = cash >= (Money)def.value;
                        break;
                    case AchievementDefinition.Sub.DailyPop:
                        isgranted = pop >= def.value;
                        break;
                    case AchievementDefinition.Sub.DailyOfficePop:
                        isgranted = Game.ctx.board.peeppos.GetCountByType(PeepType.OfficeWorker) >= def.value;
                        break;
                    case AchievementDefinition.Sub.DailyApartmentPop:
                        isgranted = Game.ctx.board.peeppos.GetCountByType(PeepType.Resident) >= def.value;
                        break;

                    case AchievementDefinition.Sub.DailyPrestige:
                        isgranted = prestige >= def.value;
                        break;

                    case AchievementDefinition.Sub.DailyVisitors:
                        isgranted = Game.ctx.sim.spawners.CountSpawnedVisitors(true) >= def.value;
                        break;

                    case AchievementDefinition.Sub.DailyUtilPower:
                        isgranted = infra.GetClaimed(RangeType.UtilPower) >= def.value;
                        break;
                    case AchievementDefinition.Sub.DailyUtilPhone:
                        isgranted = infra.GetClaimed(RangeType.UtilPhone) >= def.value;
                        break;
                    case AchievementDefinition.Sub.DailyUtilCable:
                        isgranted = infra.GetClaimed(RangeType.UtilCable) >= def.value;
                        break;
                    case AchievementDefinition.Sub.DailyUtilWater:
                        isgranted = infra.GetClaimed(RangeType.UtilWater) >= def.value;
                        break;
                    case AchievementDefinition.Sub.DailyUtilGas:
                        isgranted = infra.GetClaimed(RangeType.UtilGas) >= def.value;
                        break;
                    case AchievementDefinition.Sub.DailyUtilHVAC:
                        isgranted = infra.GetClaimed(RangeType.UtilHVAC) >= def.value;
                        break;

                    case AchievementDefinition.Sub.DailyTrashOverflow:
                        // Ignores def.value; it grants as soon as any full room built from the
                        // definition's templates exists.
                        isgranted = CollectorComponent.DoesFullRoomExist(def.templates);
                        break;

                    case AchievementDefinition.Sub.DailyUnitsOld:
                        // Compares the age of the oldest unit with the threshold, not an average;
                        // one unit of age 100 meets a threshold of 100.
                        isgranted = dailystats.oldestUnitAge >= def.value;
                        break;
                    case AchievementDefinition.Sub.DailyUnitsHappy:
                        isgranted = dailystats.countHappy >= def.value;
                        break;
                    case AchievementDefinition.Sub.DailyUnitsVeryHappy:
                        isgranted = dailystats.countVeryHappy >= def.value;
                        break;

                    case AchievementDefinition.Sub.DailyMoveoutAge:
                        isgranted = Game.ctx.sim.moveins.stats.GetDaysSinceLastMoveOut() >= def.value;
                        break;

                    case AchievementDefinition.Sub.DailyProfitableRestaurants:
                        isgranted = Game.ctx.sim.biz.GetProfitableServiceCount(ScoringType.Restaurant) >= def.value;
                        break;
                    case AchievementDefinition.Sub.DailyProfitableStores:
                        isgranted = Game.ctx.sim.biz.GetProfitableServiceCount(ScoringType.Retail) >= def.value;
                        break;

                    case AchievementDefinition.Sub.DailyHotelRevenues:
                        // Compares only yesterday's hotel revenue with the threshold, not a
                        // running total.
                        isgranted = Game.ctx.sim.player.history.yesterday.SumByReason(Reason.HotelRevenues) >= (Money)def.value;
                        break;
                }

                if (isgranted)
                {
                    Grant(def);
                }
            }
        }

        /// <summary>
        /// Runs after the daily service update over the same Daily list; only DailyServiceSuccess
        /// is checked here, so daily money subs cannot be granted from this hook.
        /// </summary>
        public void OnAfterDailyServiceUpdate()
        {
            if (IsDisabled)
            {
                return;
            }

            // reused values
            var defs = GetAchievementDefinitions(AchievementType.Daily);

            for (int i = 0, imax = defs.Count; i < imax; ++i)
            {
                AchievementDefinition def = defs[i];
                if (WasGranted(def))
                {
                    continue;
                }

                bool isgranted = false;

                switch (def.sub)
                {
                    case AchievementDefinition.Sub.DailyServiceSuccess:
                        isgranted = Game.ctx.sim.support.GetServiceCountExceptBuilding() >= def.value;
                        break;
                }

                if (isgranted)
                {
                    Grant(def);
                }
            }
        }

        /// <summary>
        /// Called after move-in scores change for entity eid. Rating achievements compare the score
        /// named by subid with the threshold, while the count achievements need the entity itself.
        /// </summary>
        public void OnAfterMoveInScoresUpdate(int eid)
        {
            if (IsDisabled)
            {
                return;
            }

            // reused values
            var score = Game.ctx.sim.biz.score;

            // grant score achievements
            var defs = GetAchievementDefinitions(AchievementType.Ratings);
            for (int i = 0, imax = defs.Count; i < imax; i++)
            {
                var def = defs[i];
                if (!WasGranted(def) &&
                    score.GetScore(def.subid) >= def.value)
                {
                    Grant(def);
                }
            }

            // cache entity instance
            var ent = Game.ctx.entityman.Find(eid);

            // grant count template achievements
            defs = GetAchievementDefinitions(AchievementType.CountEachTemplate);
            for (int i = 0, imax = defs.Count; i < imax; ++i)
            {
                var def = defs[i];
                if (!WasGranted(def) && ent != null && CountByTemplate(def, ent))
                {
                    Grant(def);
                }
            }

            // grant count tagged achievements
            var etags = ent != null && ent.config.unit != null ? ent.config.unit.tags : null;
            defs = GetAchievementDefinitions(AchievementType.CountTagged);
            for (int i = 0, imax = defs.Count; i < imax; ++i)
            {
                var def = defs[i];
                if (!WasGranted(def) && etags != null && CountTagged(def, etags))
                {
                    Grant(def);
                }
            }
        }

        /// <summary>
        /// Checks floor stats on every change: the highest floor reached and the number of floor
        /// tiles, each against def.value.
        /// </summary>
        public void OnAfterFloorStatsChange()
        {
            if (IsDisabled)
            {
                return;
            }

            // reused values
            var stats = Game.ctx.board.space.stats;
            var defs = GetAchievementDefinitions(AchievementType.BoardStats);

            for (int i = 0, imax = defs.Count; i < imax; ++i)
            {
                bool isgranted = false;
                AchievementDefinition def = defs[i];

                if (WasGranted(def))
                {
                    continue;
                }

                switch (def.sub)
                {
                    case AchievementDefinition.Sub.BoardStatsFloors:
                        isgranted = stats.maxFloor >= def.value;
                        break;
                    case AchievementDefinition.Sub.BoardStatsTiles:
                        isgranted = stats.floorTiles >= def.value;
                        break;

                    default:
                        break;
                }

                if (isgranted)
                {
                    Grant(def);
                }
            }
        }

        /// <summary>
        /// A total-campaigns achievement grants when allCategoriesTotal reaches the threshold. A
        /// per-category one needs categoryId to equal subid and allRunInCategory to be true.
        /// </summary>
        public void OnAfterGoldenAgeStarted(string optid, string categoryId, bool allRunInCategory, int allCategoriesTotal)
        {
            if (IsDisabled)
            {
                return;
            }

            var defs = GetAchievementDefinitions(AchievementType.Buzz);

            for (int i = 0, imax = defs.Count; i < imax; ++i)
            {
                bool isgranted = false;
                AchievementDefinition def = defs[i];

                if (WasGranted(def))
                {
                    continue;
                }

                switch (def.sub)
                {
                    case AchievementDefinition.Sub.BuzzTotalCampaigns:
                        isgranted = allCategoriesTotal >= def.value;
                        break;
                    case AchievementDefinition.Sub.BuzzCampaign:
                        isgranted = categoryId == def.subid && allRunInCategory;
                        break;
                }

                if (isgranted)
                {
                    Grant(def);
                }
            }
        }

        /// <summary>
        /// Grants every Contracts definition whose subid equals the completed contract id; matching
        /// is by exact string comparison.
        /// </summary>
        public void OnAfterContractCompleted(string id)
        {
            if (IsDisabled)
            {
                return;
            }

            var defs = GetAchievementDefinitions(AchievementType.Contracts);

            for (int i = 0, imax = defs.Count; i < imax; ++i)
            {
                AchievementDefinition def = defs[i];
                if (!WasGranted(def) && def.subid == id)
                {
                    Grant(def);
                }
            }
        }

        /// <summary>
        /// medalCount is compared with each threshold, so a count of 5 grants thresholds 1 through
        /// 5 in one call.
        /// </summary>
        public void OnAfterGoldMedalAchieved(int medalCount)
        {
            if (IsDisabled)
            {
                return;
            }

            var defs = GetAchievementDefinitions(AchievementType.GoldMedals);

            for (int i = 0, imax = defs.Count; i < imax; ++i)
            {
                AchievementDefinition def = defs[i];
                if (!WasGranted(def) && medalCount >= def.value)
                {
                    Grant(def);
                }
            }
        }

        /// <summary>
        /// Any repayment grants every LoanRepaid definition at once; the loan itself is not
        /// inspected.
        /// </summary>
        public void OnAfterSomeLoanRepaid()
        {
            if (IsDisabled)
            {
                return;
            }

            var defs = GetAchievementDefinitions(AchievementType.Loans);

            for (int i = 0, imax = defs.Count; i < imax; ++i)
            {
                AchievementDefinition def = defs[i];
                if (!WasGranted(def) && def.sub == AchievementDefinition.Sub.LoanRepaid)
                {
                    Grant(def);
                }
            }
        }

        /// <summary>
        /// Any upgrade grants the any-upgrade achievement; a specific one needs its subid to equal
        /// the upgraded id.
        /// </summary>
        public void OnAfterConsulantUpgrade(string id)
        {
            if (IsDisabled)
            {
                return;
            }

            var defs = GetAchievementDefinitions(AchievementType.Consultants);

            for (int i = 0, imax = defs.Count; i < imax; ++i)
            {
                bool isgranted = false;
                AchievementDefinition def = defs[i];

                if (WasGranted(def))
                {
                    continue;
                }

                switch (def.sub)
                {
                    case AchievementDefinition.Sub.ConsultantUpgradeAny:
                        isgranted = true;
                        break;

                    case AchievementDefinition.Sub.ConsultantUpgrade:
                        isgranted = def.subid == id;
                        break;
                }

                if (isgranted)
                {
                    Grant(def);
                }
            }
        }

        /// <summary>
        /// Starting any renovation grants RenovateAny; RenovateAll also needs renovateAll to be
        /// true.
        /// </summary>
        public void OnAfterRenovateStarted(bool renovateAll)
        {
            if (IsDisabled)
            {
                return;
            }

            var defs = GetAchievementDefinitions(AchievementType.Renovate);

            for (int i = 0, imax = defs.Count; i < imax; ++i)
            {
                bool isgranted = false;
                AchievementDefinition def = defs[i];

                if (WasGranted(def))
                {
                    continue;
                }

                switch (def.sub)
                {
                    case AchievementDefinition.Sub.RenovateAny:
                        isgranted = true;
                        break;
                    case AchievementDefinition.Sub.RenovateAll:
                        isgranted = renovateAll;
                        break;
                }

                if (isgranted)
                {
                    Grant(def);
                }
            }
        }

        /// <summary>
        /// Masks out DueToMods before testing, so tutorial or unlimited mode still block. With only
        /// DueToMods set the result is 0 and the checks run.
        /// </summary>
        public void OnAfterModAction(bool hasany, bool enabledany)
        {
            var blocked = (_disabled & ~DisabledFlags.DueToMods) != 0;
            if (blocked)
            {
                return;
            }

            var defs = GetAchievementDefinitions(AchievementType.Mods);

            for (int i = 0, imax = defs.Count; i < imax; ++i)
            {
                bool isgranted = false;
                AchievementDefinition def = defs[i];

                if (WasGranted(def))
                {
                    continue;
                }

                switch (def.sub)
                {
                    case AchievementDefinition.Sub.ModDownload:
                        // Having any mod grants the download achievement; enabling any grants the
                        // use achievement.
                        isgranted = hasany;
                        break;
                    case AchievementDefinition.Sub.ModUse:
                        isgranted = enabledany;
                        break;
                }

                if (isgranted)
                {
                    Grant(def);
                }
            }
        }

        /// <summary>
        /// Each special hook maps to exactly one definition of its type.
        /// </summary>
        public void OnAfterWallpaperStarted()
        {
            AwardSingleton(AchievementType.SpecialWallpaper);
        }

        public void OnAfterAdaSeenAll()
        {
            AwardSingleton(AchievementType.SpecialAda);
        }

        /// <summary>
        /// IsReady is checked first so that a main menu shown before any definitions are loaded
        /// neither grants nor logs a warning from an empty lookup.
        /// </summary>
        public void OnMainMenuShowing()
        {
            if (IsReady && !IsDisabled && Game.serv.tutorial.AreAllAvailableTutorialsCompleted())
            {
                AwardSingleton(AchievementType.SpecialTutorials);
            }
        }

        /// <summary>
        /// Grants only when exactly one definition exists for the type. Zero or several log a
        /// warning and grant nothing, so a misconfigured type shows in the log instead of granting
        /// the wrong entry.
        /// </summary>
        void AwardSingleton(AchievementType type)
        {
            if (IsDisabled)
            {
                return;
            }

            var defs = GetAchievementDefinitions(type);
            int defcount = defs?.Count ?? -1;
            if (defcount == 1)
            {
                AchievementDefinition def = defs[0];
                if (!WasGranted(def))
                {
                    Grant(def);
                }
            }
            else
            {
                Logger.Warning($"Unexpected number of achievements for type {type} got {defcount}");
            }
        }

        /// <summary>
        /// Grants each HotelCheckin definition that shares at least one tag with the checked-in
        /// room's unit tags; the room must have a unit config.
        /// </summary>
        public void OnAfterCheckin(Entity room)
        {
            if (IsDisabled)
            {
                return;
            }

            var defs = GetAchievementDefinitions(AchievementType.HotelCheckin);
            for (int i = 0, imax = defs.Count; i < imax; ++i)
            {
                AchievementDefinition def = defs[i];
                if (!WasGranted(def))
                {
                    bool isgranted = def.tags.ContainsAtLeastOneOf(room.config.unit.tags);
                    if (isgranted)
                    {
                        Grant(def);
                    }
                }
            }
        }

        /// <summary>
        /// Checks the total count of overall hotel ratings against the threshold after each
        /// checkout.
        /// </summary>
        public void OnAfterCheckout()
        {
            if (IsDisabled)
            {
                return;
            }

            var defs = GetAchievementDefinitions(AchievementType.HotelCheckout);
            for (int i = 0, imax = defs.Count; i < imax; ++i)
            {
                bool isgranted = false;
                AchievementDefinition def = defs[i];
                if (!WasGranted(def))
                {
                    switch (def.sub)
                    {
                        case AchievementDefinition.Sub.HotelReviews:
                            isgranted = Game.ctx.sim.hotel.data.allratings.overall.total >= def.value;
                            break;
                    }

                    if (isgranted)
                    {
                        Grant(def);
                    }
                }
            }
        }

        /// <summary>
        /// Same tag match as check-in, applied to the room where the event started.
        /// </summary>
        public void OnAfterEventStarted(Entity room)
        {
            if (IsDisabled)
            {
                return;
            }

            var defs = GetAchievementDefinitions(AchievementType.HotelEvent);
            for (int i = 0, imax = defs.Count; i < imax; ++i)
            {
                AchievementDefinition def = defs[i];
                if (!WasGranted(def))
                {
                    bool isgranted = def.tags.ContainsAtLeastOneOf(room.config.unit.tags);
                    if (isgranted)
                    {
                        Grant(def);
                    }
                }
            }
        }

        /// <summary>
        /// A null definition counts as not granted.
        /// </summary>
        bool WasGranted(AchievementDefinition def)
        {
            return def != null && _granted.Contains(def.id);
        }
        
        /// <summary>
        /// Callers check WasGranted first; the id is added locally before the platform call so
        /// later checks in the same pass skip it.
        /// </summary>
        void Grant(AchievementDefinition def)
        {
            _granted.Add(def.id);
            Game.serv.platform.handler.SetAchievement(def);
            Game.serv.stats.LogAchievement(def.id);
        }

        /// <summary>
        /// The entity that triggered the check must use one of the listed templates. Then every
        /// listed template must have at least def.value cached entities. For example, with
        /// templates A and B and value 3, counts of 5 and 2 fail because of B.
        /// </summary>
        bool CountByTemplate(AchievementDefinition def, Entity entity)
        {
            if (entity == null || entity.config == null || !def.templates.Contains(entity.config.template))
            {
                return false;
            }

            for (int i = 0, imax = def.templates.Count; i < imax; ++i)
            {
                string template = def.templates[i];
                HashSet<Entity> entities = Game.ctx.entityman.GetCachedEntitiesByTemplateUnsafe(template);
                if (entities == null || entities.Count < def.value)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The unit must carry at least one of the definition's tags. Then the cached unit counts
        /// for each tag are added up, so a unit carrying two listed tags counts twice. For example,
        /// tags x with 2 units and y with 3 give 5, which meets a value of 5.
        /// </summary>
        bool CountTagged(AchievementDefinition def, TagList etags)
        {
            if (etags == null || !etags.ContainsAtLeastOneOf(def.tags))
            {
                return false;
            }

            int countByTags = 0;
            for (int i = 0, imax = def.tags.Count; i < imax; ++i)
            {
                string tag = def.tags[i];
                HashSet<Entity> units = Game.ctx.entityman.GetCachedUnitsByTagUnsafe(tag);
                if (units != null)
                {
                    countByTags += units.Count;
                }
            }

            if (countByTags >= def.value)
            {
                return true;
            }

            return false;
        }
    }
}
