/*
 * Runs a simulated person. When its script queue is empty, it picks new scripts from its named
 * schedule, and on clock hour and day changes it updates happiness and expires memory. It keeps
 * the peep's favourite provider for each task and keeps each provider's regulars count in step.
 * Through an event listener registered at creation and removed before destruction, it drops
 * favourites that point at entities the player destroys. An optional cart entity follows the
 * peep's animation and position. The remaining members are lookups over the peep's data: palette,
 * animation names, workplace, home, anchors, support tasks and a cached peep type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game;
using Game.Session;
using Game.UI.Session;
using Game.Components;
using Game.Systems;
using Game.Systems.Events;
using Game.Services.Settings;
using Game.Services;
using Game.Session.Sim;
using Game.Session.Assets;
using Game.Session.Entities.Components;
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;
using Game.Session.Board;
using Game.AI;
using MideTra.Math;
using MideTra.AI;
using Game.AI.Actions;
using Game.Entities.Config;

namespace Game.Session.Entities.Components {

    public class PeepComponent : BaseComponent {

        // debugging
        public string DebugCurrentScript = string.Empty;
        public bool ShowDebug = false;
        /// <summary>
        /// Cached result of DetermineType. NotYetComputed means it still has to be worked out, and
        /// it stays that way when DetermineType fails, so the next call tries again.
        /// </summary>
        PeepType _type;

        /// <summary>
        /// Applied once per day to the happiness goal: a goal of 100 becomes 70, then 49.
        /// </summary>
        public readonly float DAILY_HAPPINESS_MULTIPLIER = 0.7f;

        /// <summary>
        /// Scratch lists shared by every peep instance; each user clears them after use, so they
        /// must never hold data across calls.
        /// </summary>
        private static List<string> tmp_tasks = new List<string>();
        private static List<GameScript> tmp_scripts = new List<GameScript>();
        private static List<ScheduleOneshot> tmp_oneshots = new List<ScheduleOneshot>();

        /// <summary>
        /// Separate follower entity created from config.cart; this peep owns it and destroys it in
        /// ReleaseCart.
        /// </summary>
        Entity _cart;

        // Animations supported by peeps
        public static readonly List<List<string>> PeepAnimMap = new List<List<string>> {
            new List<string> { // M
                "default-m", "stand-r-m", "stand-l-m",
                "walk-r-m", "walk-l-m", "eat-m", "work-r-m", "work-l-m", "work-f-m",
                "unhappy-m", "warning-m", "dotask-m", "shop-m",
                "work-b-m", "stairs-r-m", "stairs-l-m", "deliver-r-m", "deliver-l-m",
                "deliver-stairs-r-m", "deliver-stairs-l-m", "escalator-r-m", "escalator-l-m","deliver-b-m",
                string.Empty
            },
            new List<string> { // F
                "default-f", "stand-r-f", "stand-l-f",
                "walk-r-f", "walk-l-f", "eat-f", "work-r-f", "work-l-f", "work-f-f",
                "unhappy-f", "warning-f","dotask-f","shop-f",
                "work-b-f", "stairs-r-f", "stairs-l-f", "deliver-r-f", "deliver-l-f",
                "deliver-stairs-r-f", "deliver-stairs-l-f","escalator-r-f", "escalator-l-f", "deliver-b-f"
            },
        };

        public PeepConfig config { get { return _baseConfig as PeepConfig; } }
        public PeepData data { get { return _entity.data.peep; } }

        public override void OnAfterCreated(Entity entity, BaseConfig config) {
            base.OnAfterCreated(entity, config);
            // Paired with the RemoveListener in OnBeforeDestroyed; without that pairing the
            // listener would stay registered after the component is gone.
            Game.ctx.events.AddListener(GameEventType.EntityAfterDestroyedByPlayer, OnEntityDeleted);
        }

        public override void OnAfterEntityAdded(bool loaded) {
            base.OnAfterEntityAdded(loaded);

            // A fresh peep starts its decision clock now; a loaded peep keeps its saved lastdec,
            // so the oneshot window resumes from the saved time.
            if (!loaded) {
                // only do on create, not when loading state from a save
                ResetLastDecisionTime();
            }

            // The cart lives as long as the peep stays on the board and is released in
            // OnBeforeEntityRemoved.
            if (config.hasCart) {
                InitializeCart();
            }

            // Make sure we update the renderer to match our data state
            RefreshSpritePalette(false);
        }

        public override void OnBeforeEntityRemoved(bool shutdown) {

            // On shutdown, favourites and support assignments are left as stored; the cart is
            // released in both cases.
            if (!shutdown) {
                // remove all favorites they're tracking, so we don't overflow the sim file
                // with abandoned entries
                data.faves.CopyTasksInto(tmp_tasks);
                // Task names were copied out first because RemoveCurrentFavorite edits faves; each
                // removal also takes one regular off the provider.
                for (int i = 0, cnt = tmp_tasks.Count; i < cnt; i++) {
                    RemoveCurrentFavorite(tmp_tasks[i]);
                }
                tmp_tasks.Clear();

                // if they still have an assigned support task, we need to remove it
                if (Game.ctx.sim.support.HasAssignedTask(_entity.id)) {
                    // Leaves no assigned support task pointing at a peep that is being removed.
                    Game.ctx.sim.support.UnassignTask(_entity.id);
                }
            }

            if (_cart != null) {
                ReleaseCart();
            }
            base.OnBeforeEntityRemoved(shutdown);
        }

        public override void OnBeforeDestroyed() {
            Game.ctx.events.RemoveListener(GameEventType.EntityAfterDestroyedByPlayer, OnEntityDeleted);
            base.OnBeforeDestroyed();
        }

        public void OnNavigationFail(GridCell target, GridPosF targetpos) {

            // where?
            var flyoutpos = target != null ? ((GridPosF)target.pos).Add(0.5f, 0.3f) : targetpos;

            // is it bad?
            bool badpath = target == null || target.hasFloor || Game.settings.isEditor;
            // The player is told only when there was no target cell, the target cell has a floor,
            // or the game runs in the editor; a target cell without a floor produces no message.
            if (badpath) {

                // flyout message
                string loctag = isUsingCart ? "ui.pathfail.cart" : "ui.pathfail";
                // The flyout sits at the target cell offset by (0.5, 0.3), so cell (4, 2) shows it
                // at (4.5, 2.3), or at targetpos when there is no cell.
                Game.ctx.hud.flyouts.MakeSimpleTextFlyout(flyoutpos, Loc.Get(loctag), Color.white, 3.0f, 10.0f);

                // show hint
                OneTimeHintUtil.ShowHint("hints.peep.pathing", flyoutpos);
            }

            // Whatever the message outcome, a peep found in mid-air is dropped to the ground row.
            if (IsFloating()) {
                ResetFloaterToTheGround();
            }

        }

        public bool IsFloating() {

            // find my cell
            var me = Game.ctx.board.grid.FindGridCellOrNull(_entity);
            // Row 0 counts as ground even without a floor; any higher row without a floor is
            // floating, and a peep with no cell is not.
            return me != null && me.pos.y != 0 &&
                !me.hasFloor;
        }

        public void ResetFloaterToTheGround() {
            var pos = _entity.data.placement.gridpos;
            // Keeps the column and moves to row 0; the running script is then aborted so Update
            // can pick a new schedule entry once no script is running.
            pos.y = 0;
            _entity.components.placement.MoveGrid(pos);
            _entity.components.script.Abort(false);
        }

        // CART HANDLING

        void InitializeCart() {
            _cart = Game.ctx.entityman.CreateByName(config.cart, 0);
        }

        void ReleaseCart() {
            Game.ctx.entityman.DestroyEntity(_cart, true);
            _cart = null;
        }

        public bool isUsingCart { get; private set; }
        public void SetUsingCart(bool showCart) {
            // The cart animation is re-synced only when the passed value equals the previous one;
            // a change just stores the new flag.
            var unchanged = showCart == isUsingCart;
            isUsingCart = showCart;
            if (unchanged) {
                UpdateCartAnimation();
            }
        }

        public void SetPeepAndCartVisibility(VisibilityConstraint constraint, bool visible) {
            _entity.components.sprite.SetVisibility(constraint, visible);
            if (_cart != null) {
                _cart.components.sprite.SetVisibility(constraint, visible);
            }
        }

        // called only when the animation is changed
        void UpdateCartAnimation() {
            if (_cart == null) {
                return;
            }
            var anim = _entity.components.sprite.GetAnimation();
            var target = _cart.config.sprite;
            // The cart reuses the peep's animation name; if its sprite config lacks that name, the
            // cart is hidden through the FollowerSprite constraint rather than left on an old
            // animation.
            var supports = target.HasAnimationEntryNamed(anim);
            var cartrenderer = _cart.components.sprite;
            if (supports) {
                cartrenderer.SetVisibility(VisibilityConstraint.FollowerSprite, true);
                cartrenderer.SetAnimation(anim, false, null);
            }
            else {
                cartrenderer.SetVisibility(VisibilityConstraint.FollowerSprite, false);
            }
        }

        // called when the animation moves
        void UpdateCartPosition() {
            if (_cart == null) {
                return;
            }
            var pos = _entity.components.sprite.GetAnimationPosition();
            var cartrenderer = _cart.components.sprite;
            // Moves the cart to the peep's current animation position so both sprites stay
            // together.
            cartrenderer.MoveAnimation(pos);
        }

        // REGULAR AND LOVABLE PROVIDERS

        public int FindCurrentFavoriteForTask(string task) {
            // Returns the provider entity id stored for the task; the rest of this class treats 0
            // as no favourite.
            return entity.data.peep.faves.Get(task);
        }

        // called from session when checkin dialog is closed to record a regular
        public void TryAddAsFavoriteIfAppropriate(string task, Entity entity) {
            // get existing Id
            var oldeid = data.faves.Get(task);
            // Choosing the current favourite again returns early, so the provider's regulars count
            // is not raised twice.
            if (oldeid == entity.id) return;   // no change

            // does the chosen provider support one of this pawn's tags?
            if (IsAPossibleFavoriteForThisPeep(entity, task)) {
                // remove regular from old provider
                RemoveCurrentFavorite(task);

                // The old provider loses one regular before the new one gains one, so counts stay
                // balanced when the peep switches.
                data.faves.Set(task, entity.id);

                // trigger entity refresh
                if (entity.components.service != null) {
                    entity.components.service.UpdateRegulars(+1);
                }
            }
        }

        public void TryRemoveSpecificFavorite(string task, int expected) {
            int curr = data.faves.Get(task);
            // Removes only if the stored favourite is still the exact id the caller expected, so a
            // favourite changed in between is left alone.
            if (curr == 0 || curr != expected) return;  // no match -- don't remove
            RemoveCurrentFavorite(task);
        }

        public void RemoveCurrentFavorite(string task) {
            // find existing
            int eid = data.faves.Get(task);
            if (eid != 0) {
                // if entity still exists, decrement its regulars counter
                Entity existing = Game.ctx.entityman.Find(eid);
                // If the provider no longer exists, only the entry is dropped and no count is
                // touched.
                if (existing != null) {
                    if (existing.components.service != null) {
                        existing.components.service.UpdateRegulars(-1);
                    }
                }

                // remove from our regular tracking
                data.faves.Remove(task);
            }
        }

        /// <summary>
        /// Runs for every entity the player destroys; every task whose favourite is that id is
        /// removed at once, with no regulars update because the provider is gone.
        /// </summary>
        private void OnEntityDeleted(GameEvent gev) {
            var deletedid = gev.eid;
            // An event without an entity id is ignored.
            if (deletedid == 0) {
                return;
            }
            data.faves.CopyTasksWithId(tmp_tasks, deletedid);
            data.faves.RemoveAll(tmp_tasks);
            tmp_tasks.Clear();
        }

        // is this a place they might frequent?
        private bool IsAPossibleFavoriteForThisPeep(Entity unit, string task) {
            // A candidate needs unit tags, and the peep needs a workplace or a home. The
            // workplace's favrestaurants are checked first, and the home's only when the workplace
            // gives no match. Either list must share at least one tag with the candidate:
            // favrestaurants {A} against candidate tags {A, B} matches.
            if (unit == null || unit.config.unit == null) return false;

            var tags = unit.config.unit.tags;
            if (tags == null) return false;

            // verify this peep has a home/job somewhere
            Entity workplace = FindWorkplace();
            Entity apartment = FindApartment();
            if (workplace == null && apartment == null) {
                return false;
            }

            var isMatch = false;

            if (!isMatch) {
                var wp = FindWorkplace();
                if (wp != null) {
                    var wftags = wp.config.unit.favrestaurants;
                    isMatch = wftags != null && wftags.ContainsAtLeastOneOf(tags);
                }
            }

            if (!isMatch) {
                var house = FindApartment();
                if (house != null) {
                    var hftags = house.config.unit.favrestaurants;
                    isMatch = hftags != null && hftags.ContainsAtLeastOneOf(tags);
                }
            }

            return isMatch;
        }

        // RENDERING

        private void RandomizeColorPalette() {
            var ranges = entity.config.sprite.colors;
            if (ranges == null) {
                // skin, hair, eye, and clothes
                Logger.Warning("Entity missing color palette: " + entity.GetUniqueName());
                return;
            }
            var rng = _entity.data.ident.rng;
            data.palette[0] = (byte)rng.Generate(ranges.r);
            // Channel 0 scales channel 1: pct = 0.5 + p0/255*0.5 runs from 0.5 to 1.0, so
            // palette[0] = 0 turns a green roll of 200 into 100, while 255 keeps it at 200.
            var pct = 0.5f + (float)data.palette[0] / 255.0f * 0.5f;
            data.palette[1] = (byte)Math.Floor(rng.Generate(ranges.g) * pct);
            data.palette[2] = (byte)rng.Generate(ranges.b);

            var section = ranges.section;
            var gender = entity.data.peep.gender == Gender.F ? 0 : 1;
            // The last entry combines palette section and gender; F adds 0 and any other gender
            // adds 1, so section 3 for a male peep gives 240 + 6 + 1 = 247.
            data.palette[3] = (byte)(240 + section * 2 + gender);

        }
        /// <summary>
        /// With randomize false, the stored palette is pushed unchanged, which is how an added or
        /// loaded peep keeps its colours.
        /// </summary>
        public void RefreshSpritePalette(bool randomize = false) {
            if (randomize) RandomizeColorPalette();
            entity.components.sprite.SetColorPaletteIndices(data.palette);
        }

        // simtick communication

        public void Update() {
            // Does nothing until the entity is initialized.
            if (_entity == null || !_entity.initialized) {
                return;
            }

            // A new decision is made only when no script is running, so the schedule is consulted
            // once each time the queue runs dry.
            if (!_entity.components.script.IsScriptRunning) {
                PickFromSchedule();
                DebugPrintState();
            }

            // Hourly and daily work run once, on the frame the clock crosses the boundary.
            if (Game.ctx.clock.DidHourChangeOnLastFrame(0)) {
                DoHourlyUpdate();
                DoHourlyMemoryExpiration();
            }

            if (Game.ctx.clock.DidDayChangeOnLastFrame()) {
                DoDailyUpdate();
            }
        }

        private void DoHourlyUpdate() {
            _entity.data.peep.happiness.Update();
        }

        private void DoDailyUpdate() {
            // step 2, daily happiness adjustment for next day. Delaying this allows us to determine actual satisfaction
            _entity.data.peep.happiness.SetGoal(_entity.data.peep.happiness.goal * DAILY_HAPPINESS_MULTIPLIER);
        }

        // Ticks

        private void PickFromSchedule() {

            // find
            var peepname = config.schedule;
            // A missing schedule still reaches MakeDecision as null, which queues a full-day
            // pause.
            var sched = peepname == null ? null : ScheduleManager.settings.FindSchedule(peepname);

            // failed? warn
            if (config.schedule == null) {
                Logger.Warning("Missing schedule for: " + _entity.GetUniqueName());
            }
            else if (sched == null) {
                Logger.Warning("Missing schedule named " + config.schedule + " for peep " + _entity.GetUniqueName());
            }

            // get last time pick happened, and wrap to interrank range
            var entitylasthour = _entity.data.peep.lastdec / GameClock.SIM_SECONDS_PER_CALENDAR_HOUR % 24f;
            // lastdec is in sim seconds; dividing by seconds per calendar hour and wrapping at 24
            // gives the hour of day of the last decision, so 30 hours' worth of seconds becomes
            // 6.0.
            MakeDecision(sched, entitylasthour);

            // mark time of this selection
            ResetLastDecisionTime();
        }

        private void ResetLastDecisionTime() {
            _entity.data.peep.lastdec = Game.ctx.clock.elapsedSimSeconds;
        }

        /// <summary>
        /// The three sources are tried in order with short-circuiting: lifetime entries, then
        /// oneshots due since the last decision, then the block for the current hour. The first
        /// source that reports success supplies all the scripts.
        /// </summary>
        private void MakeDecision(ScheduleDefinition def, float lasthour) {
            // reset
            tmp_scripts.Clear();

            // lifetime
            bool didadd =
                def != null &&
                (MakeLifetimeScript(def, tmp_scripts) ||
                 MakeOneshotDecision(def, lasthour, tmp_scripts) ||
                 MakeBlockDecision(def, lasthour, tmp_scripts));

            // handle case where def was found, but no empty
            if (!didadd || tmp_scripts.Count == 0) {
                // A source can report success yet add no scripts, so both cases fall back to a
                // pause: half a game hour when a schedule exists and a whole game day without one,
                // after which Update tries again.
                tmp_scripts.Clear();
                if (def != null) {
                    Logger.Warning("Failed to create any script for " + _entity.GetUniqueName() +
                            " def " + def.name + " between " + lasthour + " to " + Game.ctx.clock.currentHourOfDayF);
                    tmp_scripts.Add(new GameScript(new List<MideTra.AI.Action> { new ActionPause { gamehours = 0.5f } }));
                }
                else {
                    tmp_scripts.Add(new GameScript(new List<MideTra.AI.Action> { new ActionPause { gamehours = 24.0f } }));
                }
            }

            // add all scripts we found to the queue
            for (int i = 0, cnt = tmp_scripts.Count; i < cnt; i++) {
                // Scripts are queued in the order the sources produced them.
                _entity.components.script.AddScript(tmp_scripts[i]);
            }
            tmp_scripts.Clear();
        }

        /// <summary>
        /// Lifetime entries go through the same per-entry probability roll as oneshots.
        /// </summary>
        private bool MakeLifetimeScript(ScheduleDefinition def, List<GameScript> scripts) {
            // is a lifetime script defined?
            if (def.lifetime == null) {
                return false;
            }

            // lifetime script is ours only if age is within bounds
            return FilterOneShots(def.lifetime, scripts, "LIFETIME");
        }

        private bool MakeOneshotDecision(ScheduleDefinition def, float lasthour, List<GameScript> scripts) {
            // current hour
            var currhour = Game.ctx.clock.currentHourOfDayF;
            // Both values are fractional hours of day, so this stage is skipped only when the hour
            // of day has not moved since the last pick.
            if (currhour == lasthour) return false; // nothing can ever change before the next hour!

            // check for any "oneshot" tasks that supercede normal tasks.
            tmp_oneshots.Clear();
            // Collects oneshots falling between the last decision hour and now; a false result
            // ends this stage so MakeBlockDecision runs next.
            bool foundoneshots = def.FindAllOneshots(lasthour, currhour, tmp_oneshots);
            if (!foundoneshots) {
                // stop now, we can't possibly have tasks to add
                return false;
            }

            // we have oneshots; now filter them by date and dice roll
            var found = FilterOneShots(tmp_oneshots, scripts, "ONESHOT");

            // reset
            tmp_oneshots.Clear();

            // anything?
            return found;
        }

        private bool FilterOneShots(List<ScheduleOneshot> sources, List<GameScript> destination, string debugname) {
            var numadded = 0;
            var rng = _entity.data.ident.rng;
            foreach (var oneshot in sources) {
                // dice roll
                if (rng.GenerateFloat() < oneshot.prob) {
                    Game.ctx.schedule.CreateScriptsInto(_entity, oneshot.tasks, destination);
                    ++numadded;
                }
            }
            // True when at least one entry passed, even if CreateScriptsInto added nothing;
            // MakeDecision's empty check covers that case.
            return numadded > 0;
        }

        private bool MakeBlockDecision(ScheduleDefinition def, float lasthour, List<GameScript> scripts) {
            var currhour = Game.ctx.clock.currentHourOfDayF;
            // The block covering the current hour is the last source; a gap in the schedule logs
            // an error and ends in the half-hour pause.
            var block = def.FindBlock(currhour);
            if (block == null) {
                Logger.Error("Can't find a default action block at time " + currhour + " for " + _entity.GetUniqueName());
                return false;
            }
            Game.ctx.schedule.CreateScriptsInto(_entity, block.Value.tasks, scripts);
            return true;
        }

        // MEMORY

        void DoHourlyMemoryExpiration() {
            // Runs hourly, passing the current sim time as the reference for expiry.
            _entity.data.peep.memory.ExpireMemory(Game.ctx.clock.elapsedSimSeconds, null);
        }

        // DEBUGGING

        private void DebugPrintState() {
            if (!ShowDebug) {
                return;
            }

            if (entity.components.script.IsScriptRunning) {
                // DebugPrintState runs right after a pick, so this normally shows the head of the
                // scripts just queued.
                DebugCurrentScript = entity.components.script.queue.Head.Name;
            }
            else {
                DebugCurrentScript = "(none)";
            }
        }

        // ANIMATIONS
        static readonly List<SupportTaskType> _notask = new List<SupportTaskType> { SupportTaskType.None };

        public static string FindAnimation(Gender gender, PeepAnim anim) {
            string defaultanim = "default-m";
            // An unspecified gender uses the M row; a gender or animation index past the table
            // logs a warning and falls back to "default-m".
            if (gender == Gender.U) {
                gender = Gender.M;
            }

            // find list of animation names for this gender
            // (appears gender id is 0 start not 1)
            int idx = (int)gender;
            if (idx >= PeepAnimMap.Count) {
                Logger.Warning("Missing animations for gender: " + gender);
                return defaultanim;
            }
            var names = PeepAnimMap[idx];

            // find anim name
            idx = (int)anim;
            if (idx >= names.Count) {
                Logger.Warning("Invalid animation name: " + anim);
                return defaultanim;
            }
            return names[idx];
        }

        // return true if the animation is defined for this unit
        public bool PlayAnimation(PeepAnim anim, bool forcerestart = false, bool randomizeFrameOnRestart = false) {
            var name = FindAnimation(data.gender, anim);
            // SetAnimation's result gates both the frame randomizing and the cart sync, so the
            // cart changes only when the peep's animation actually played.
            var didplay = _entity.components.sprite.SetAnimation(name, forcerestart, null);
            if (didplay && randomizeFrameOnRestart) {
                _entity.components.sprite.RandomizeFrame(_entity.data.ident.rng);
            }
            if (didplay) {
                UpdateCartAnimation();
            }
            return didplay;
        }

        // called when animation changes
        internal void UpdateWalkingPosition(WorldPos pos, PeepAnim anim) {
            // The peep moves first, then the cart follows to the same animation position.
            _entity.components.placement.MoveWorld(pos);
            UpdateCartPosition();
            // No forced restart is requested; whenever SetAnimation reports that it played, the
            // frame is randomized with the peep's generator.
            PlayAnimation(anim, false, true);
        }

        // WORK

        public Entity FindWorkplace() {
            return data.HasWorkHere ? Game.ctx.entityman.Find(data.workid) : null;
        }

        public bool CanPerformDeliveries() {
            var work = FindWorkplace();
            // A peep with no resolvable workplace, or a workplace without a unit component, may
            // deliver; otherwise the workplace must be enabled and have every utility need met.
            if (work == null || work.components.unit == null) return true; // not employed?!
            return work.enabled && work.components.unit.AreAllUtilityNeedsSatisfied();
        }

        // HOME

        public Entity FindApartment() {
            return data.HasHomeHere ? Game.ctx.entityman.Find(data.homeid) : null;
        }

        public AnchorWorkstationDef? FindWorkstation() {
            var work = FindWorkplace();
            if (work == null || work.config.workplace == null) return null;  // no workplace

            // find seat id
            var seat = data.workstation;
            var ws = work.data.workplace;
            // The seat index must fall inside both the workplace's worker list and the active
            // layout's workstation list; seat 2 with three workers but two workstations returns
            // null.
            if (seat >= ws.workers.Count || seat < 0) return null; // none or invalid

            // find layout by state
            var layout = LayoutUtils.FindUnitActiveLayout(work);
            if (layout == null || layout.workstations == null) return null;

            if (seat >= layout.workstations.Count) return null; // invalid
            return layout.workstations[seat];
        }

        public Entity FindSpawner() {
            return Game.ctx.entityman.Find(data.spawnerid);
        }

        public GridPosF? FindSpawnerPos() {
            var spawner = FindSpawner();
            if (spawner == null) return null; // not found

            // NOTE - this is a chancy mechanism to be using, as what happens if we move the
            // spawner?
            return spawner.components.spawner.GetSpawnPoint();
        }

        public void ForceHomeForHotelGuest(int newhomeid) {
            data.homeid = newhomeid;
        }

        public int TryPayForHotelRoom(Entity room) {
            int guestrate = data.hotelguestrate;
            if (guestrate > 0) {
                // Money is credited, and the payment day stamped, only for a positive rate; the
                // rate is returned either way.
                Game.ctx.sim.player.DoAdd((Money)guestrate, Reason.HotelRevenues, room);
                data.hotellastpaiddate = Game.ctx.clock.currentDayNumber;
            }
            return guestrate;
        }

        /// <summary>
        /// Task types are tried in list order, and for each one the anchors in layout order; the
        /// first match wins, so earlier task types take priority.
        /// </summary>
        AnchorServiceDef? FindServiceAnchor(Entity target, List<SupportTaskType> tasktypes) {
            if (tasktypes == null) return null;

            var ld = LayoutUtils.FindUnitActiveLayout(target);
            if (ld == null || ld.serviceanchors == null || ld.serviceanchors.Count == 0) {
                return null; // never
            }
            for (int i = 0, cnt = tasktypes.Count; i < cnt; i++) {
                var tasktype = tasktypes[i];
                for (int k = 0, kc = ld.serviceanchors.Count; k < kc; k++) {
                    var anchor = ld.serviceanchors[k];
                    if (anchor.tasktype == tasktype) {
                        return anchor;
                    }
                }
            }
            return null;
        }

        // called when service anchor seeking -- starting or during move
        public WorldPos? FindServiceAnchor(Entity unit) {
            // When none of the peep's task types match, this falls back to anchors tagged None;
            // the position inside the anchor is randomized with the peep's generator.
            var def = FindServiceAnchor(unit, _entity.config.peep.tasktypes);
            if (def == null) {
                def = FindServiceAnchor(unit, _notask);
            }
            if (def != null) {
                return def.Value.GetPos(_entity.data.ident.rng);
            }
            return null;
        }

        // called when service anchor seeking -- starting or during move
        public WorldPos? FindVisitorAnchor(Entity unit, IRandom rng) {

            // The caller's generator both chooses the anchor and places the position inside it.
            var ld = LayoutUtils.FindUnitActiveLayout(unit);
            if (ld == null || ld.visitoranchors == null || ld.visitoranchors.Count == 0) {
                return null;
            }

            // which are eligible for this peep? for now, just pick a random element.
            var list = ld.visitoranchors;
            var def = rng.PickElement(list);
            return def.GetPos(rng);
        }

        public WorldPos? FindReservedAnchor(Entity unit, bool sleep) {
            // no reservation component?
            if (unit.components.reservations == null) {
                return null;
            }

            // find reservation for this person
            AnchorReservedDef? rd = unit.components.reservations.FindClaimedAnchorOrNull(_entity);
            // Only an anchor already claimed by this peep counts; its position is taken without
            // randomizing.
            if (rd != null) {
                var def = rd.Value;
                return def.GetPos(null); // for now, don't randomize
            }
            return null;
        }

        // CHECKOUT SUPPORT

        public bool IsUnclaimedTaskAvailable() {
            List<SupportTaskType> tasks = config.tasktypes;
            // Peeps whose config has no task types get false before the support system is
            // consulted.
            return tasks != null && Game.ctx.sim.support.IsAnyTaskWaiting(tasks);
        }

        public bool HasTask() {
            List<SupportTaskType> tasks = config.tasktypes;
            return tasks != null && Game.ctx.sim.support.HasAssignedTask(entity.id);
        }

        public SupportTask GetTaskUnsafe() {
            // XXX don't call directly from gameplay, as this will trash the board cache
            return Game.ctx.sim.support.GetAssignedTaskUnsafe(entity.id);
        }

        // OTHER UTILITY

        public bool DoesIgnoreBreakage() {
            var type = FindPeepType();
            return type == PeepType.Builder || type == PeepType.Repair;
        }

        public PeepType FindPeepType() {
            // DetermineType runs on first use, and its result is kept even if home or work ids
            // change later; only a NotYetComputed result is retried.
            if (_type == PeepType.NotYetComputed)
                _type = DetermineType();
            return _type;
        }

        PeepType DetermineType() {
            // is this person a visitor?
            if (data.visitid == 0 && data.homeid == 0 && data.workid == 0) {
                // With no visit, home or work link the peep cannot be classified; returning
                // NotYetComputed leaves the cache empty.
                Logger.Error("Unknown type for npc " + _entity.GetUniqueName());
                return PeepType.NotYetComputed;
            }

            // hotel guest?
            if (config.hotelguest == PeepConfig.HotelGuestType.Business) {
                // Checks run in priority order: hotel guest config, then visit id, then home id,
                // then workplace, so a peep with both a home and a job counts as Resident.
                return PeepType.HotelGuestBusiness;
            }
            if (config.hotelguest == PeepConfig.HotelGuestType.Tourist) {
                return PeepType.HotelGuestTourist;
            }

            // is this person a visitor?
            if (data.visitid != 0) {
                return PeepType.Visitor;
            }


            // is this person a resident?
            if (data.homeid != 0) {
                return PeepType.Resident;
            }

            // ok, we'll need to find the work they're from
            Entity work = Game.ctx.entityman.Find(data.workid);
            if (work == null) {
                Logger.Warning("Unexpected missing workplace workid " + data.workid + " for npc " + _entity.GetUniqueName());
                // A workid that no longer resolves gives OtherWorker.
                return PeepType.OtherWorker;
            }

            // is this person a builder or a repair worker?
            string template = work.config.template;
            // Builders and repair workers are recognized by the workplace template, base or
            // expanded; these two types are the ones DoesIgnoreBreakage exempts.
            if (template == "support-construction" ||
                template == "support-construction-expanded") {
                return PeepType.Builder;
            }
            if (template == "support-maintenance" ||
                template == "support-maintenance-expanded") {
                return PeepType.Repair;
            }

            if (work.config.office != null) {
                return PeepType.OfficeWorker;
            }

            // Only restaurant services give ServiceWorker; other services fall through to
            // OtherWorker.
            if (work.config.service != null && work.config.service.servicetype == ScoringType.Restaurant) {
                return PeepType.ServiceWorker;
            }

            return PeepType.OtherWorker;
        }

    } // end class
} // end namespace
