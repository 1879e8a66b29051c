/*
 * A unit with a tenant (office, shop, restaurant, apartment, hotel room, closet, deco...): its
 * rent and operating costs, utility needs and claims, satisfaction and move-out, grime, service
 * requests and eviction.
 */
using System;
using System.Collections.Generic;
using Game.Services;
using Game.Session.Board;
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;
using Game.Session.Sim;
using Game.Systems.Values;

namespace Game.Session.Entities.Components
{
    /// <summary>
    /// Update drives the unit from the sim clock: satisfaction and service requests each hour, and
    /// grime, trash and the move-out roll each day. Both stop while the entity is disabled or still
    /// needs building.
    /// </summary>
    public class UnitComponent : BaseComponent
    {
        public UnitConfig config { get { return _baseConfig as UnitConfig; } }
        public UnitData data { get { return _entity.data.unit; } }

        public override void OnAfterEntityAdded(bool loaded)
        {
            base.OnAfterEntityAdded(loaded);
            // Reasons are reset only when the list is empty, so reasons already present are kept.
            if (data.satreasons.Count == 0) { data.ClearSatReasons(); }
            // Only new units stamp the move-in day here and loaded ones keep theirs;
            // SaveStatsOnMoveIn stamps it again when a tenant moves in.
            if (!loaded) { data.moveinday = Game.ctx.clock.currentDayNumber; }
            // Brings the sprite in line with stored grime.
            RefreshGrimeVisuals();
        }

        public void Update()
        {
            if (_entity == null || !_entity.initialized || !_entity.enabled) { return; }
            // A missing placement component counts as built.
            if (_entity.components.placement != null && _entity.components.placement.NeedsToBeBuilt()) { return; }

            // Satisfaction moves toward its goal, and requests are checked, once per sim hour.
            if (Game.ctx.clock.DidHourChangeOnLastFrame(0))
            {
                data.satvalue.Update();
                UpdateServiceRequests();
            }
            if (Game.ctx.clock.DidDayChangeOnLastFrame())
            {
                DoDailyUpdate();
            }
        }

        private void DoDailyUpdate()
        {
            if (config.grimeenabled && config.grimeperday > 0f)
            {
                // SetGrime clamps, so 0.9 plus 0.2 per day gives 1.
                SetGrime(data.grime + config.grimeperday);
            }
            // Both lists restart each day, so trashfailed reflects only today's deliveries;
            // timedout refills during the hourly request checks.
            data.timedout.Clear();
            data.trashfailed.Clear();
            if (config.trashproduced != null)
            {
                foreach (var trash in config.trashproduced)
                {
                    // NoUnitsAvailable and AllUnitsFull both count as failures. A partial fit also
                    // counts as failed, though the part that fit stays in the collector.
                    bool failed = CollectorComponent.Deliver(trash.item, trash.perday) != TrashTransferResult.Ok;
                    SetTrashResult(trash.item, failed);
                }
            }

            // unhappy tenants may leave
            if (IsInDangerOfMovingOut() && !Game.serv.globals.settings.cheats.forcehappy)
            {
                // A missing dailyprob means no risk. A prob of 0.05 gives a 5% chance each day,
                // drawn from the entity's own rng.
                float prob = config.moveout.dailyprob != null ? config.moveout.dailyprob.Evaluate(_entity) : 0f;
                if (prob > 0f && _entity.data.ident.rng.GenerateFloat() < prob)
                {
                    Game.ctx.sim.moveins.MoveOutAndReplaceWithTrash(_entity, MoveOutType.LeftUnhappy);
                }
            }
        }

        #region names and costs

        public string GetInstanceOrCategoryName()
        {
            // A named instance wins; otherwise the config's localized name or category is used.
            return (data.instance != null && data.instance.name != null) ? data.instance.name : config.GetLocalizedNameOrCategory();
        }

        public void PopulateFromRecipe(UnitInstanceData recipe)
        {
            // A new UnitInstanceData holds only the recipe's template and name, rather than the
            // recipe object itself.
            data.instance = new UnitInstanceData { template = recipe.template, name = recipe.name };
        }

        public Money GetBuildCost()
        {
            return new Money(config.buildcost != null ? config.buildcost.Evaluate(_entity) : 0f);
        }

        // daily operating costs, as a (negative) delta
        public Money GetOperatingExpenses()
        {
            return new Money(config.opx != null ? config.opx.Evaluate(_entity) : 0f);
        }

        #endregion
        #region rent

        // what a tenant would pay here today
        public Money GetRentFairMarketRate()
        {
            if (config.rent == null) { return new Money(0f); }
            // Evaluated from the unit's grid position and its entity config.
            return new Money(config.rent.Evaluate(_entity.components.placement.GetGridPosition(), _entity.config));
        }

        // rent agreed when the tenant moved in
        public Money GetRentContractualBase()
        {
            return new Money(data.rentbase);
        }

        // agreed rent times the unit's and the player's rent settings
        public Money GetRentContractualActuallyPaid()
        {
            // The result is rounded to a whole amount. For example, rentbase 100 × rentmod 1.25 ×
            // multiplier 0.9 = 112.5, which Math.Round turns into 112 because halves go to the
            // even number.
            return new Money((float)Math.Round(data.rentbase * data.rentmod * Game.ctx.sim.economy.FindRentMultiplierForEntity(_entity)));
        }

        public void SetRentMultiplier(float mult)
        {
            data.rentmod = mult;
        }

        public void SaveStatsOnMoveIn()
        {
            data.moveinday = Game.ctx.clock.currentDayNumber;
            // Today's fair rate, truncated to int, becomes the fixed contract base. Setting
            // rentmod back to 1 drops any earlier setting.
            data.rentbase = (int)GetRentFairMarketRate();
            data.rentmod = 1f;
            // Immediate, so satisfaction jumps straight to its goal at move-in.
            UpdateSatisfaction(true);
        }

        #endregion
        #region satisfaction

        public void UpdateSatisfaction(bool immediate = true)
        {
            // Reasons are rebuilt from scratch on each call by the modifier callback below.
            data.ClearSatReasons();
            float goal = 1f;
            if (config.satisfaction != null)
            {
                // The callback runs per modifier, and only modifiers implementing
                // ISatisfactionModifier add a reason with their delta.
                goal = config.satisfaction.Evaluate(_entity, (mod, delta) => {
                    var sm = mod as ISatisfactionModifier;
                    if (sm != null) { data.AddSatReason(sm.GetReason(), delta); }
                });
            }
            if (Game.serv.globals.settings.cheats.forcehappy) { goal = 1f; }
            // The goal is clamped to 0..1, so 1.3 becomes 1 and -0.2 becomes 0.
            goal = Math.Max(0f, Math.Min(1f, goal));

            // Non-immediate calls set only the goal and leave satvalue to move toward it.
            if (immediate) { data.satvalue.SetGoalAndCurrent(goal); }
            else { data.satvalue.SetGoal(goal); }
        }

        public bool IsInDangerOfMovingOut()
        {
            // With no threshold configured the unit is never in danger, so the daily move-out roll
            // never runs.
            if (config.moveout.threshold == null) { return false; }
            return data.satvalue.current < config.moveout.threshold.Evaluate(_entity);
        }

        public void GetFailedRequirementsStrings(Entity e, List<string> reasons, string prefix)
        {
            // This checks e's placement requirements at e's cell, not this component's entity;
            // only failures whose explanation is visible are added.
            var reqs = e.config.placement != null ? e.config.placement.reqs : null;
            if (reqs == null) { return; }
            GridPos root = e.components.placement.GetGridPosition();
            GridCell cell = Game.ctx.board.grid.FindGridCellOrNull(root);
            foreach (var req in reqs)
            {
                if (!req.CanPlace(e.config, cell, root))
                {
                    var rx = req.Explain();
                    if (rx.visible) { reasons.Add(prefix + rx.text); }
                }
            }
        }

        #endregion
        #region grime

        public void SetGrime(float grime)
        {
            data.grime = Math.Max(0f, Math.Min(1f, grime));
            RefreshGrimeVisuals();
        }

        private void RefreshGrimeVisuals()
        {
            if (_entity.components.sprite != null)
            {
                // Passes half of GRIME_REPAIR_THRESHOLD along with the clamped grime.
                _entity.components.sprite.SetGrimeAlphaFromGrime(data.grime, UnitConfig.GRIME_REPAIR_THRESHOLD * 0.5f);
            }
        }

        #endregion
        #region utilities

        public float GetUtilityNeeded(RangeType type)
        {
            if (config.needutilities == null) { return 0f; }
            int idx = config.needutilities.IndexOfUtilityValuePair(type);
            return idx >= 0 ? config.needutilities[idx].value : 0f;
        }

        public float GetUtilityClaimed(RangeType type)
        {
            int idx = data.claimed.IndexOfUtilityValuePair(type);
            return idx >= 0 ? data.claimed[idx].value : 0f;
        }

        public void SetUtilityClaimed(RangeType type, float amount)
        {
            int idx = data.claimed.IndexOfUtilityValuePair(type);
            var pair = new UtilityValuePair { type = type, value = amount };
            // The pair is replaced in place if the type already has one, else appended, so each
            // type appears once.
            if (idx >= 0) { data.claimed[idx] = pair; } else { data.claimed.Add(pair); }
        }

        public void ResetClaimedUtilities()
        {
            data.claimed.Clear();
        }

        public bool HasNeededUtility(RangeType type)
        {
            float need = GetUtilityNeeded(type);
            // A type with no need always passes. For example, need 4 with 3 claimed fails.
            return need <= 0f || GetUtilityClaimed(type) >= need;
        }

        public bool AreAllUtilityNeedsSatisfied()
        {
            if (config.needutilities == null) { return true; }
            foreach (var need in config.needutilities)
            {
                if (!HasNeededUtility(need.type)) { return false; }
            }
            return true;
        }

        public void ForEachUtilityNotSatisfied(Action<RangeType> proc)
        {
            if (config.needutilities == null) { return; }
            foreach (var need in config.needutilities)
            {
                if (!HasNeededUtility(need.type)) { proc(need.type); }
            }
        }

        // some cell of the footprint lies on an active pipe of that utility
        public bool IsConnectedToUtilities(RangeType type)
        {
            bool connected = false;
            _entity.components.placement.ForEachFootprintPosition(pos => {
                // After the first hit, DoesHaveActivePipe isn't called again, though the remaining
                // cells are still visited.
                connected = connected || Game.ctx.sim.infra.DoesHaveActivePipe(type, pos);
            });
            return connected;
        }

        #endregion
        #region service requests and trash

        private void UpdateServiceRequests()
        {
            if (config.services == null) { return; }
            var support = Game.ctx.sim.support;
            float now = Game.ctx.clock.elapsedSimSeconds;
            float hour = Game.ctx.clock.currentHourOfDayF;

            // drop requests that were served, time out those left waiting too long
            for (int i = data.requests.Count - 1; i >= 0; i--)
            {
                var req = data.requests[i];
                var cfg = FindServiceConfig(req.type);
                // A request whose task is neither assigned nor waiting is dropped without counting
                // as timed out.
                if (!support.IsTargetTaskAssignedOrWaiting(req.type, _entity.id))
                {
                    data.requests.RemoveAt(i);
                }
                else if (cfg.HasValue && support.IsTargetTaskWaiting(req.type, _entity.id) &&
                         now - req.requested > cfg.Value.timeouthours * GameClock.SIM_SECONDS_PER_CALENDAR_HOUR)
                {
                    data.requests.RemoveAt(i);
                    // Each type is recorded once.
                    if (!data.timedout.Contains(req.type)) { data.timedout.Add(req.type); }
                }
            }

            // maybe ask for new ones
            foreach (var cfg in config.services)
            {
                // A service asks only inside its spawn hours, during business hours if flagged,
                // when no task is pending, and on a roll below probability (0.25 gives one chance
                // in four per hour).
                if (!cfg.taskspawnhours.InsideInterval(hour)) { continue; }
                if (cfg.businesshoursonly && _entity.components.workplace != null && !_entity.components.workplace.IsDuringBusinessHoursNow()) { continue; }
                if (support.IsTargetTaskAssignedOrWaiting(cfg.tasktype, _entity.id)) { continue; }
                if (_entity.data.ident.rng.GenerateFloat() >= cfg.probability) { continue; }

                support.AddNewTask(cfg.tasktype, _entity.id, cfg.workhours);
                // The timestamp is what the timeout check above measures from.
                data.requests.Add(new ServiceRequestData { type = cfg.tasktype, requested = now });
            }
        }

        /// <summary>
        /// Returns a nullable result so "no matching config" can be told apart from a found struct.
        /// </summary>
        private ServiceRequestConfig? FindServiceConfig(SupportTaskType type)
        {
            if (config.services != null)
            {
                foreach (var cfg in config.services) { if (cfg.tasktype == type) { return cfg; } }
            }
            return null;
        }

        public void FindTimedOutRequests(ref HashSet<SupportTaskType> results)
        {
            foreach (var type in data.timedout) { results.Add(type); }
        }

        public void ForceExpireAllServiceRequestsOfType(SupportTaskType type)
        {
            // Only this unit's records change here; the support tasks themselves are left
            // untouched.
            data.requests.RemoveAll(r => r.type == type);
            if (!data.timedout.Contains(type)) { data.timedout.Add(type); }
        }

        public bool DidTrashResultFail(TrashType type)
        {
            return data.trashfailed.Contains(type);
        }

        public void SetTrashResult(TrashType type, bool failed)
        {
            // Keeps each type at most once; success removes it.
            if (failed && !data.trashfailed.Contains(type)) { data.trashfailed.Add(type); }
            if (!failed) { data.trashfailed.Remove(type); }
        }

        #endregion
        #region eviction

        // the player evicts the tenant: pay the fee, take the prestige penalty, move out
        public void StartEviction()
        {
            Money fee = GetEvictionFee();
            // The fee is already negative, so adding it charges the player; a zero fee adds
            // nothing.
            if (fee != 0) { Game.ctx.sim.player.DoAdd(fee, Reason.OtherOneTimeExpense, _entity); }
            Game.ctx.sim.moveins.MoveOutAndReplaceWithTrash(_entity, MoveOutType.Evicted);
        }

        // as a (negative) delta
        public Money GetEvictionFee()
        {
            float fee = config.eviction.basefee != null ? config.eviction.basefee.Evaluate(_entity) : 0f;
            if (config.eviction.rentpercent != null)
            {
                // Paid rent is truncated to int. For example, basefee 50 plus rentpercent 0.5 ×
                // rent 120 gives 110, returned as -110.
                fee += config.eviction.rentpercent.Evaluate(_entity) * (int)GetRentContractualActuallyPaid();
            }
            return new Money(-fee);
        }

        #endregion
    }
}
