/*
 * Runs the hotel's booked performances: it generates candidate performers each day, books them
 * into event spaces, reserves hotel rooms for them, calls attendees shortly before each event, and
 * sends attendees home and cancels records once an event or offer expires. Event spaces move
 * through Ready, Active and Dirty states, and a dirty space gets a prep order that an idle prep
 * service works off until the space is Ready again. The hourly update expires performers, finishes
 * prep orders and then hands freed services new work, while the minute update drains the attendee
 * queues a few peeps at a time. All persistent state lives in one data object that is saved and
 * loaded whole; the id caches of spaces, prep services and marquees are rebuilt from the entity
 * manager on game start and whenever the player creates or deletes entities.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Music;
using MideTra.Math;
using MideTra.Util;
using Game.AI;
using Game.Session.Entities;
using Game.Session.Entities.Components;
using Game.Services;
using Game.Services.Settings;
using Game.Systems.Events;
using Game.UI.Session.HUD;
using Game.Util;
using UnityEngine;

namespace Game.Session.Sim
{
    public class EventSpaceManager : SubManager<SimManager>, ISaveLoadProvider, ISaveLoadObserver
    {

        /// <summary>
        /// Serializable state of the manager: performer records, their appearance history, the prep
        /// order queues and the attendee call and release queues; Load replaces this whole object.
        /// </summary>
        public class EventSpaceManagerData
        {
            /// <summary>
            /// Last event id handed out; GenerateNewEventId advances it modulo 10000.
            /// </summary>
            public int eventcounter;

            /// <summary>
            /// Prep orders waiting for a free service, taken first-in first-out from index 0.
            /// </summary>
            public List<PendingPrepOrder> preppending = new List<PendingPrepOrder>();
            public List<CurrentPrepOrder> prepcurrent = new List<CurrentPrepOrder>();

            public List<PerformerRecord> performers = new List<PerformerRecord>();

            /// <summary>
            /// Peep ids still to be sent to their event, drained at most three per minute.
            /// </summary>
            public List<int> attstartqueue = new List<int>();
            /// <summary>
            /// Peep ids still to be sent away from a finished or cancelled event, drained at most
            /// three per minute.
            /// </summary>
            public List<int> attendqueue = new List<int>();

            /// <summary>
            /// Count of activated events per performer definition id, incremented each time a space
            /// goes Active.
            /// </summary>
            public Dictionary<string, int> performerhistory = new Dictionary<string, int>();

            public bool IsEventSpacePending(int eid) => preppending.Any(order => order.eventspaceid == eid);
            public bool IsEventSpaceWorkedOn(int eid) => prepcurrent.Any(order => order.eventspaceid == eid);

            /// <summary>
            /// Because the order is a struct, FirstOrDefault yields a default order when nothing
            /// matches, so this returns 0 for a space with no running prep.
            /// </summary>
            public float FindEventSpaceWorkedOnEndTime(int eid) => prepcurrent.FirstOrDefault(order => order.eventspaceid == eid).endtime;

            public bool IsServiceWorking(int sid) => prepcurrent.Any(order => order.serviceid == sid);

            public PerformerRecord FindPerformer(int eventid) => performers.Find(rec => rec.eventid == eventid);

            /// <summary>
            /// Returns 0 for a performer id that has never performed.
            /// </summary>
            public int FindPerformerCount(string performerid) => performerhistory.FindOrDefault(performerid, 0);

            /// <summary>
            /// Removes by reference, not by value, so a different record with equal fields is never
            /// removed in its place.
            /// </summary>
            public void RemoveRecord(PerformerRecord rec)
            {
                int i = FindPerformerRecordIndex(rec);
                performers.RemoveAt(i);
            }

            private int FindPerformerRecordIndex(PerformerRecord rec)
            {
                for (int i = 0, n = performers.Count; i < n; i++)
                {
                    if (performers[i] == rec) return i;
                }
                return -1;
            }
        }

        // -- Internal data structures -- //

        [Serializable]
        public struct PendingPrepOrder
        {
            /// <summary>
            /// Entity id of the dirty event space that needs preparing.
            /// </summary>
            public int eventspaceid;
            /// <summary>
            /// Calendar hours of work, copied from the space's config setupworkhours when the order
            /// is made.
            /// </summary>
            public float hours;

            public static PendingPrepOrder Make(Entity e) => new PendingPrepOrder()
            {
                eventspaceid = e.id,
                hours = e.config.eventspace.setupworkhours
            };
        }

        [Serializable]
        public struct CurrentPrepOrder
        {
            /// <summary>
            /// The space being prepared; the pair of space and service ids is checked against the
            /// live caches before the order can finish.
            /// </summary>
            public int eventspaceid;
            public int serviceid;
            public float starttime;
            public float endtime;

            /// <summary>
            /// Converts the pending hours to sim seconds from the given start; for example 2 setup
            /// hours starting at now = 1000 end at 1000 + 2 × SIM_SECONDS_PER_CALENDAR_HOUR.
            /// </summary>
            public static CurrentPrepOrder Make(PendingPrepOrder pending, int sid, float now) => new CurrentPrepOrder()
            {
                eventspaceid = pending.eventspaceid,
                serviceid = sid,
                starttime = now,
                endtime = now + pending.hours * GameClock.SIM_SECONDS_PER_CALENDAR_HOUR
            };
        }

        // -- Consts -- //

        private const string SCRIPT_ATTEND_EVENT = "go-attend-event";
        /// <summary>
        /// Task script names handed to the schedule to move attendees into, through and out of an
        /// event.
        /// </summary>
        private const string SCRIPT_CONTINUE_EVENT = "go-continue-event";
        private const string SCRIPT_LEAVE_EVENT = "go-end-event";

        /// <summary>
        /// Hour of day at which the daily alarm rebuilds marquee text, so the days-left count stays
        /// current.
        /// </summary>
        private const float MARQUEE_REFRESH_HOUR = 0.11f;
        /// <summary>
        /// Attendees are called when an event is less than this many calendar hours away.
        /// </summary>
        private static readonly float ATTENDEE_GATHER_TIME_HOURS = 0.5f;

        // -- Save-Load components -- //

        public EventSpaceManagerData data = new EventSpaceManagerData();

        // -- Static collections -- //

        public Listeners<PerformerRecord, bool> OnPerformanceChange;

        /// <summary>
        /// Handle of the daily marquee alarm; Release passes it by ref to unschedule it.
        /// </summary>
        private AlarmId _dailyRefresh;

        // -- Scratch -- //

        private List<int> _allEventSpaces = new List<int>(16);
        /// <summary>
        /// Id caches rebuilt by RefreshCaches; they hold only enabled entities at the time of the
        /// last rebuild.
        /// </summary>
        private List<int> _allPrepServices = new List<int>(16);
        /// <summary>
        /// Kept sorted by id so each marquee keeps showing the same slot of the booked performer
        /// list between refreshes.
        /// </summary>
        private List<int> _marquees = new List<int>(8);

        /// <summary>
        /// Shared scratch lists, cleared before each use, so updates allocate nothing.
        /// </summary>
        private static List<PerformerRecord> tmp_done = new List<PerformerRecord>(16);
        private static List<int> tmp_ids = new List<int>(16);

        // -- Lifecycle -- //

        public void Initialize(SimManager manager)
        {
            // Alarms
            _dailyRefresh = Game.ctx.clock.ScheduleDailyAlarm(MARQUEE_REFRESH_HOUR, RefreshMarquees);

            // Event Listeners
            Game.ctx.events.AddListener(GameEventType.EntityConstructionFinish, OnConstructionFinish);
            // Create and delete events trigger cache rebuilds, and both game start events rebuild
            // every cache and force-refresh each space.
            Game.ctx.events.AddListener(GameEventType.EntityAfterCreatedByPlayer, OnAfterEntityCreated);
            Game.ctx.events.AddListener(GameEventType.EntityAfterDestroyedByPlayer, OnAfterEntityDeleted);
            Game.ctx.events.AddListener(GameEventType.GameStartedFinishedLoading, OnGameStarted);
            Game.ctx.events.AddListener(GameEventType.GameStartedWithoutLoading, OnGameStarted);

            // Static collections
            OnPerformanceChange = new Listeners<PerformerRecord, bool>();
        }

        /// <summary>
        /// Undoes Initialize: clears performance listeners, drops the event subscriptions and
        /// caches, and cancels the daily alarm.
        /// </summary>
        public void Release()
        {
            OnPerformanceChange.Clear();

            Game.ctx.events.RemoveListener(GameEventType.EntityConstructionFinish, OnConstructionFinish);
            Game.ctx.events.RemoveListener(GameEventType.EntityAfterCreatedByPlayer, OnAfterEntityCreated);
            Game.ctx.events.RemoveListener(GameEventType.EntityAfterDestroyedByPlayer, OnAfterEntityDeleted);
            Game.ctx.events.RemoveListener(GameEventType.GameStartedFinishedLoading, OnGameStarted);
            Game.ctx.events.RemoveListener(GameEventType.GameStartedWithoutLoading, OnGameStarted);

            _allEventSpaces.Clear();
            _allPrepServices.Clear();
            _marquees.Clear();

            Game.ctx.clock.UnscheduleDailyAlarm(ref _dailyRefresh);
        }

        /// <summary>
        /// All randomness here comes from the player's named "eventspaces" stream.
        /// </summary>
        private IRandom GetRng() => Game.ctx.sim.player.GetRng("eventspaces");

        // -- Update -- //

        internal void DoHourlyUpdate()
        {
            // Order matters: expiring performers can dirty spaces and queue prep, finished prep
            // frees services, and only then are idle services given the remaining pending orders.
            RefreshPerformers();
            RefreshPrepOrders();
            TryAssignIdleServices();
        }

        internal void DoMinuteUpdate()
        {
            // Attendee calling and releasing run every minute so the queues drain at up to three
            // peeps per minute each.
            ProcessAttendees();
        }

        /// <summary>
        /// Returns the live cache list itself; callers that modify it change this manager's state.
        /// </summary>
        public List<int> GetAllEventSpacesUnsafe() => _allEventSpaces;


        // -- Caches & Events -- //

        private void OnConstructionFinish(GameEvent gev)
        {
            // A finished event space becomes Ready to take bookings; units tagged "casino" record
            // their stats when construction finishes.
            Entity e = Game.ctx.entityman.Find(gev.eid);

            // Alert event space
            if (e != null && e.config.eventspace != null)
            {
                e.components.eventspace.SetCurrentState(EventSpaceComponent.State.Ready);
            }

            // Casino additions
            if (e != null && e.config.unit != null && e.config.unit.tags != null && e.config.unit.tags.Contains("casino"))
            {
                e.components.unit.SaveStatsOnMoveIn();
            }
        }

        /// <summary>
        /// Only the caches whose kind matches the new entity are rebuilt.
        /// </summary>
        private void OnAfterEntityCreated(GameEvent gev)
        {
            Entity e = Game.ctx.entityman.Find(gev.eid);
            if (e == null) return;

            bool needToAddEventSpace = e.components.eventspace != null;
            bool needToAddPrepService = IsPrepService(e);
            bool needToAddMarquee = e.components.marquee != null;

            RefreshCaches(needToAddEventSpace, needToAddPrepService, needToAddMarquee);
        }

        /// <summary>
        /// The entity is already gone, so cache membership of its id decides which caches to
        /// rebuild; a deleted event space also triggers the marquee rebuild.
        /// </summary>
        private void OnAfterEntityDeleted(GameEvent gev)
        {
            bool needToRemoveEventSpace = _allEventSpaces.Contains(gev.eid);
            bool needToRemovePrepService = _allPrepServices.Contains(gev.eid);
            bool needToRemoveMarquee = _marquees.Contains(gev.eid) || needToRemoveEventSpace; // Just in case 

            RefreshCaches(needToRemoveEventSpace, needToRemovePrepService, needToRemoveMarquee);
        }

        /// <summary>
        /// Caches are not saved, so they are rebuilt from entities here before spaces are
        /// refreshed.
        /// </summary>
        private void OnGameStarted(GameEvent gev)
        {
            // Refresh all the caches on game load
            RefreshCaches(true, true, true);

            // Make sure all spaces are re-checked
            RefreshEventSpaces();

            if (Game.serv.tutorial.IsAnyRunning)
            {
                // While a tutorial runs, every performer record gets a new name and category from
                // the event-space stream.
                IRandom rng = GetRng();
                data.performers.ForEach(rec => rec.ResetNameAndCategory(rng));
            }
        }

        /// <summary>
        /// Prep services are recognised solely by their config template name.
        /// </summary>
        internal static bool IsPrepService(Entity entity)
        {
            return entity.config.template == "service-hotel-eventprep";
        }

        /// <summary>
        /// Each flag rebuilds one cache from scratch over all cached unit entities, keeping only
        /// enabled ones; rebuilding the marquee cache also sorts it and redraws every marquee.
        /// </summary>
        private void RefreshCaches(bool eventspaces, bool prepservices, bool marquee)
        {
            if (eventspaces)
            {
                _allEventSpaces.Clear();
                _allEventSpaces.AddRange( Game.ctx.entityman.GetCachedUnitEntitiesUnsafe().Values.Where(e => { return e.enabled && e.components.eventspace != null; }).Select(e => e.id));
            }

            if (prepservices)
            {
                _allPrepServices.Clear();
                _allPrepServices.AddRange( Game.ctx.entityman.GetCachedUnitEntitiesUnsafe().Values.Where(e => { return e.enabled && IsPrepService(e); }).Select(e => e.id));
            }

            if (marquee)
            {
                _marquees.Clear();
                _marquees.AddRange(Game.ctx.entityman.GetCachedUnitEntitiesUnsafe().Values.Where(e => { return e.enabled && e.components.marquee != null; }).Select(e => e.id));

                _marquees.Sort();
                RefreshMarquees();
            }
        }

        // -- Events & Performance Logic -- //

        private void RefreshMarquees()
        {
            // Fills marquees in id order with booked performers in the current sort order: marquee
            // 0 shows booked record 0, and so on; marquees beyond the number of booked records are
            // reset and left off.
            EntityManager entman = Game.ctx.entityman;

            List<PerformerRecord> records = Game.ctx.sim.eventspaces.data.performers.Where(p => p.isBooked).ToList(); // Should already be sorted in the correct order
            if (records == null)
            {
                foreach (int mid in _marquees)
                {
                    Entity marqueeent = entman.Find(mid);
                    marqueeent.components.marquee.Reset();
                }
                return;
            }

            // For example, with 3 marquees and 1 booked performer, the first marquee shows that
            // performer and the other two are only reset.
            int avail = records.Count;
            for (int i = 0, n = _marquees.Count; i < n; i++)
            {
                MarqueeComponent comp = entman.Find(_marquees[i]).components.marquee;
                comp.Reset();
                if (i < avail)
                {
                    PerformerRecord rec = records[i];
                    comp.SetText(GetMarqueeText(rec));
                    comp.SetState(true);
                }
            }
        }

        /// <summary>
        /// Builds text like the performer's uppercased name, start time and days remaining.
        /// </summary>
        private string GetMarqueeText(PerformerRecord rec)
        {
            var perfdef = rec.def;

            // Should just read '8 AM' or something like that
            string timestr = Loc.TimeFromHourOfDay(perfdef.eventstarthour % 24f);
            // The start hour is wrapped into one day, so 26 reads as 2; days left are clamped at 0
            // once the event day has arrived.
            int daysleft = Math.Max(0, rec.eventday - Game.ctx.clock.currentDayNumber);
            return Loc.GetPluralized("ui.performertime.marquee", daysleft, "name", rec.name.ToUpper(), "time", timestr);
        }

        /// <summary>
        /// Called when a performer peep reports in; if its booked space is Ready the event starts,
        /// while an already Active space needs nothing and any other state only logs a warning.
        /// </summary>
        internal void OnNotifiedByPerformer(Entity peep)
        {
            PerformerRecord rec = FindRecordForPerformer(peep);
            Entity eventroom = (rec != null) ? Game.ctx.entityman.Find(rec.eventroom) : null;
            if (eventroom == null) return;

            EventSpaceComponent.State state = eventroom.components.eventspace.GetCurrentState();
            if (state == EventSpaceComponent.State.Active)
            {
                return; // Nothing to do
            }
            else if (state == EventSpaceComponent.State.Ready)
            {
                MakeEventSpaceActive(eventroom);
                Game.serv.audio.PlayUISFX(UIEffectType.EventStartingNow);
                Game.serv.achievements.OnAfterEventStarted(eventroom);
                RefreshMarquees();
            }
            else
            {
                Logger.Warning("Tried to start an event in an invalid space state: " + state);
            }
        }

        /// <summary>
        /// Counts the appearance in the performer history and notifies listeners with true before
        /// switching the space to Active.
        /// </summary>
        public void MakeEventSpaceActive(Entity eventspace)
        {
            if (eventspace == null || eventspace.components.eventspace == null) return;

            // Increment a count in the performer history
            PerformerRecord rec = FindRecordForEventSpace(eventspace);
            if (rec != null)
            {
                string key = rec.def.id;
                data.performerhistory.Increment(key);
                OnPerformanceChange.Invoke(rec, true);
            }

            // Update state
            eventspace.components.eventspace.SetCurrentState(EventSpaceComponent.State.Active);
        }

        /** Only to be called when the event space is done being used */
        public void MakeEventSpaceDirty(Entity eventspace)
        {
            // Notifies listeners with false, marks the space Dirty and queues its prep order, then
            // immediately tries to hand the order to an idle prep service.
            if (eventspace == null || eventspace.components.eventspace == null) return;

            PerformerRecord rec = FindRecordForEventSpace(eventspace);
            if (rec != null)
            {
                OnPerformanceChange.Invoke(rec, false);
            }

            // Update state
            eventspace.components.eventspace.SetCurrentState(EventSpaceComponent.State.Dirty);
            data.preppending.Add(PendingPrepOrder.Make(eventspace));
            TryAssignIdleServices();
        }

        /// <summary>
        /// Returns the space to Ready after prep; no booking is made here.
        /// </summary>
        private void MakeEventSpaceReady(Entity eventspace)
        {
            if (eventspace == null || eventspace.components.eventspace == null) return;

            // Update state
            // If there's another event in the queue it will get reserved momentarily
            eventspace.components.eventspace.SetCurrentState(EventSpaceComponent.State.Ready);
        }

        /// <summary>
        /// Linear searches over the performer records; each returns the first match or null.
        /// </summary>
        public PerformerRecord FindRecordForEventSpace(Entity eventroom)
        {
            for (int i = 0, n = data.performers.Count; i < n; i++)
            {
                if (data.performers[i].eventroom == eventroom.id) return data.performers[i];
            }
            return null;
        }

        public PerformerRecord FindRecordForPerformer(Entity peep)
        {
            for (int i = 0, n = data.performers.Count; i < n; i++)
            {
                if (data.performers[i].peepid == peep.id) return data.performers[i];
            }
            return null;
        }

        public PerformerRecord FindRecordForPerformerHotelRoom(Entity room)
        {
            for (int i = 0, n = data.performers.Count; i < n; i++)
            {
                PerformerRecord performer = data.performers[i];
                if (performer.roomid == room.id)
                    return performer;
            }
            return null;
        }

        /// <summary>
        /// With checktime, the performer's space is returned only from 0.55 calendar hours before
        /// the start (0.5 × 1.1) until the end, so for a start at 20:00 the window opens at 19:27;
        /// outside it, or with no record, the result is 0.
        /// </summary>
        public int FindEventSpaceForPerformer(Entity peep, bool checktime)
        {
            float offset = ATTENDEE_GATHER_TIME_HOURS * GameClock.SIM_SECONDS_PER_CALENDAR_HOUR * -1.1f;
            for (int i = 0, n = data.performers.Count; i < n; i++)
            {
                PerformerRecord performer = data.performers[i];
                if (performer.peepid != peep.id) continue;

                bool eventactive = checktime ? IsEventActiveNow(performer, offset) : true;
                return eventactive ? performer.eventroom : 0;
            }
            return 0;
        }

        /// <summary>
        /// Matches the attendee's event id to a record and returns its room, or 0 if no record
        /// carries that id.
        /// </summary>
        public int FindEventSpaceForAttendee(Entity peep)
        {
            int eid = peep.data.peep.eventstate.eventid;
            for (int i = 0, n = data.performers.Count; i < n; i++)
            {
                PerformerRecord performer = data.performers[i];
                if (performer.eventid != eid) continue;

                return performer.eventroom;
            }
            return 0;
        }

        /// <summary>
        /// Shifts only the start by the offset, so a negative offset opens the half-open window
        /// [from + offset, to) earlier.
        /// </summary>
        public bool IsEventActiveNow(PerformerRecord record, float startoffset)
        {
            float now = Game.ctx.clock.elapsedSimSeconds;
            FloatRange eventtimes = record.eventtimes;
            eventtimes.from += startoffset;
            return eventtimes.from <= now && now < eventtimes.to;
        }

        /// <summary>
        /// Runs the daily generation and room reservations, then returns the records booked for
        /// today.
        /// </summary>
        public IEnumerable<PerformerRecord> DailyUpdatePerformersAndFindEvents()
        {
            DailyUpdatePerformersAndReservations();
            return data.performers.Where(rec => rec.isBooked && rec.eventday == Game.ctx.clock.currentDayNumber);
        }

        /// <summary>
        /// Generation runs before reservations, so room reservations only look at performers
        /// already booked for today.
        /// </summary>
        private void DailyUpdatePerformersAndReservations()
        {
            GenerateNewPerformers();
            MakePerformerReservations();
        }

        /// <summary>
        /// Charges the booking right away, then fixes the event day and time window and re-sorts
        /// records so the marquees list them in order.
        /// </summary>
        internal void BookPerformerAndAssignToRoom(PerformerRecord record, Entity room, bool forcetomorrow = false)
        {
            // Assign cost immediately
            Game.ctx.sim.player.DoAdd((Money)record.cashcost, Reason.EventBookingExpense);
            if (record.def.tokencosts != null)
            {
                foreach (var tokencost in record.def.tokencosts)
                {
                    Game.ctx.sim.player.IncrementTokens(tokencost.token, tokencost.GetCostRounded());
                }
            }

            // Turn days into seconds
            int eventday = Game.ctx.clock.currentDayNumber + (forcetomorrow ? 1 : record.def.daysinadvance);
            float starttime = eventday * GameClock.SIM_SECONDS_PER_CALENDAR_DAY + record.def.eventstarthour * GameClock.SIM_SECONDS_PER_CALENDAR_HOUR;
            float duration = record.def.eventlengthhours * GameClock.SIM_SECONDS_PER_CALENDAR_HOUR;

            // Make reservation to room
            record.state = PerformerRecord.State.Booked;
            record.eventroom = room.id;
            record.eventday = eventday;
            record.eventtimes = new FloatRange { from = starttime, to = starttime + duration };

            // Sort records to show in marquee easier
            SortPerformers();
            RefreshMarquees();
        }
        #region Public API

        /// <summary>
        /// A room counts only if it is enabled, has an event space and is fully built; it is ready
        /// to assign only when no record points at it and its space is Ready.
        /// </summary>
        public void GetRoomAssignmentState(Entity room, out bool isAssigned, out bool isReadyToAssign)
        {
            bool isEnabled = room.enabled && room.components.eventspace != null && !room.components.placement.NeedsToBeBuilt();
            isAssigned = isEnabled && FindRecordForEventSpace(room) != null;
            isReadyToAssign = isEnabled && !isAssigned && room.components.eventspace.GetCurrentState() == EventSpaceComponent.State.Ready;
        }

        public bool IsEventSpaceReadyToAssign(Entity room)
        {
            bool isAssigned, isReadyToAssign;
            GetRoomAssignmentState(room, out isAssigned, out isReadyToAssign);
            return isReadyToAssign;
        }
        #endregion

        // Debug
        internal void DebugBookAllEventSpaces()
        {
            // Generates at least three extra performers per definition, then books one per Ready,
            // unbooked event space for the next day.
            GenerateNewPerformers(3);

            foreach (int eid in _allEventSpaces)
            {
                Entity r = Game.ctx.entityman.Find(eid);
                if (r == null)
                {
                    continue;
                }
                if (r.components.eventspace.GetCurrentState() != EventSpaceComponent.State.Ready)
                {
                    continue;
                }
                if (FindRecordForEventSpace(r) != null)
                {
                    continue;
                }
                PerformerRecord available = DebugFindPerformer(r);
                if (available == null)
                {
                    continue;
                }

                BookPerformerAndAssignToRoom(available, r, true);
                // Stretches the booked event by 12 calendar hours past its normal end.
                available.eventtimes.to += 12 * GameClock.SIM_SECONDS_PER_CALENDAR_HOUR;
            }

            RefreshMarquees();
        }

        /// <summary>
        /// Searches from the newest record back for one whose definition allows this room's
        /// template.
        /// </summary>
        private PerformerRecord DebugFindPerformer(Entity room)
        {
            string key = room.config.template;
            for (int i = data.performers.Count - 1; i >= 0; i--)
            {
                if (data.performers[i].def.eventspaces.Contains(key))
                    return data.performers[i];
            }
            return null;
        }

        // -------------------------------------
        // Generating / sorting / filtering / cancelling performers
        // -------------------------------------

        private void SortPerformers() => data.performers.Sort(PerformerRecord.SortByBookedThenCashCost);

        /// <summary>
        /// Expired records are gathered first because CancelPerformer removes them from
        /// data.performers, which would break the foreach over that list.
        /// </summary>
        private void RefreshPerformers()
        {
            tmp_done.Clear();

            float now = Game.ctx.clock.elapsedSimSeconds;
            foreach (PerformerRecord rd in data.performers)
            {
                // A waiting offer expires at waitexpiration, and a booked event expires at the end
                // of its time window.
                bool waitover = rd.isWaiting && now >= rd.waitexpiration,
                    eventover = rd.isBooked && now >= rd.eventtimes.to;
                if (waitover || eventover)
                {
                    tmp_done.Add(rd);
                }
            }
            if (tmp_done.Count > 0)
            {
                // Cancel all expired performers
                while (tmp_done.Count > 0)
                {
                    // Remove from the record list used to populate advertisers UI
                    PerformerRecord rd = tmp_done.RemoveLast();

                    // Cancel appearance
                    CancelPerformer(rd);
                }

                // Notify the UI that the list has changed
                SortPerformers();
                RefreshMarquees();
            }
        }

        /// <summary>
        /// Only a booking whose attendees were already called counts as booked here: its attendees
        /// are queued to leave, and if its space is Active the space is dirtied before the record
        /// is removed.
        /// </summary>
        public void CancelPerformer(PerformerRecord rec)
        {
            Entity room = Game.ctx.entityman.Find(rec.eventroom);
            bool wasbooked = rec.isBooked && rec.attendeesnotified; // We don't want to dirty the spaces that aren't yet  active but by a performer
            bool wasactive = wasbooked && room != null && room.components.eventspace.GetCurrentState() == EventSpaceComponent.State.Active;

            if (wasbooked)
            {
                // We need to remove all attendees for these performers
                QueueUpReleaseAttendees(rec.eventid);
            }
            if (wasactive)
            {
                // This runs before RemoveRecord because MakeEventSpaceDirty looks the record up by
                // space to notify listeners.
                DirtySpaceAfterEvent(rec);
                Game.serv.audio.PlayUISFX(UIEffectType.EventReminder);
            }

            data.RemoveRecord(rec);

            // Kick out of status
            if (wasbooked)
            {
                // The performer peep is interrupted only after its record is gone.
                Game.ctx.sim.peeps.InterruptPeep(rec.peepid);
            }

            RefreshMarquees();
        }

        /// <summary>
        /// Dirties the space only when it is Active; otherwise it warns and leaves the space as it
        /// is.
        /// </summary>
        private void DirtySpaceAfterEvent(PerformerRecord rec)
        {
            Entity eventroom = Game.ctx.entityman.Find(rec.eventroom);
            if (eventroom == null) return;

            EventSpaceComponent.State state = eventroom.components.eventspace.GetCurrentState();
            if (state != EventSpaceComponent.State.Active)
            {
                Logger.Warning("Unexpected event space state on finish: " + state);
                return;
            }

            MakeEventSpaceDirty(eventroom);
        }

        // -------------------------------------
        // Event spaces
        // -------------------------------------

        private void RefreshEventSpaces()
        {
            // Forces every cached event space to re-evaluate, used after the caches are rebuilt on
            // game start.
            foreach (int eid in _allEventSpaces)
            {
                Entity e = Game.ctx.entityman.Find(eid);
                if (e != null && e.components.eventspace != null)
                {
                    e.components.eventspace.ForceRefresh();
                }
            }
        }

        // -------------------------------------
        // Generating / Match-filtering
        // -------------------------------------

        private void GenerateNewPerformers(int debugmin = 0)
        {
            var performers = Game.serv.globals.settings.hotels.eventperformers;
            for (int i = 0, n = performers.Count; i < n; i++)
            {
                PerformerDef def = performers[i];

                float needed = def.dailyrefill.Evaluate() + debugmin;
                while (needed >= 1f)
                {
                    needed -= 1f;
                    GenerateNewPerformer(def);
                }
                if (needed > 0f)
                {
                    // Chance to generate
                    float chance = GetRng().GenerateFloat();
                    if (chance < needed)
                    {
                        GenerateNewPerformer(def);
                    }
                }
            }

            // Sort after generating
            SortPerformers();
        }

        /// <summary>
        /// Picks a performer type from the definition, assigns a fresh event id and appends the new
        /// record unsorted; callers sort afterwards.
        /// </summary>
        private void GenerateNewPerformer(PerformerDef def)
        {
            IRandom rng = GetRng();
            var type = rng.PickElement(def.performers);

            int eventid = GenerateNewEventId();
            var recd = PerformerRecord.Generate(eventid, def, type, rng);
            data.performers.Add(recd);
        }

        private int GenerateNewEventId()
        {
            // Wraps after 9999 back to 0, so ids repeat over long sessions.
            data.eventcounter = (data.eventcounter + 1) % 10000;
            return data.eventcounter;
        }

        /// <summary>
        /// Iterates backwards because a failed room reservation cancels the record and removes it
        /// from the list.
        /// </summary>
        private void MakePerformerReservations()
        {
            int cday = Game.ctx.clock.currentDayNumber;
            for (int i = data.performers.Count - 1; i >= 0; i--)
            {
                PerformerRecord performer = data.performers[i];
                if (performer.isBooked && performer.eventday == cday)
                {
                    TryAssignRoomReservation(performer);
                }
            }
        }

        /// <summary>
        /// Reserves a hotel room for a performer whose event is today; with no room the performer
        /// is announced on the ticker and cancelled, and a room outside the preferred templates
        /// gets its own ticker notice.
        /// </summary>
        private void TryAssignRoomReservation(PerformerRecord performer)
        {
            FindPerformerHotelRoom(performer.def, out Entity reservedroom, out bool preferred);
            string pronoun = performer.name;

            // Couldn't reserve for performer!
            if (reservedroom == null)
            {

                string missingkey = (performer.gender == global::Game.Session.Entities.Data.Gender.M) ? "ui.performerticker.roommissing.m" : "ui.performerticker.roommissing.f";
                Game.ctx.hud.tickers.Add(new TickerEntryText(Loc.Get(missingkey, "name", pronoun), 30f));
                CancelPerformer(performer);
                return;
            }

            // Any guest reservation on the room is handed over to the performer before the room id
            // is stored on the record.
            Game.ctx.sim.hotel.ReassignReservationToPerformer(performer, reservedroom);
            performer.roomid = reservedroom.id;
            if (!preferred)
            {
                string unprefkey = (performer.gender == global::Game.Session.Entities.Data.Gender.M) ? "ui.performerticker.roomnotideal.m" : "ui.performerticker.roomnotideal.f";
                Game.ctx.hud.tickers.Add(new TickerEntryText(Loc.Get(unprefkey, "name", pronoun), 30f));
            }
        }

        /** Not external api */
        public static void FindPerformerHotelRoom(PerformerDef performer, out Entity room, out bool preferred)
        {
            preferred = true;
            var types = performer.roomtemplates;
            for (int i = 0, n = types.Count; i < n; i++)
            {
                room = FindPerformerRoomByTemplate(types[i]);
                if (room != null) return;
            }

            preferred = false;
            room = FindPerformerRoomByTemplate();
        }

        private static Entity FindPerformerRoomByTemplate(string template = null)
        {
            // A null template means any hotel room; a null room set yields null.
            var roomset = template != null ?
                Game.ctx.entityman.GetCachedEntitiesByTemplateUnsafe(template) :
                Game.ctx.entityman.GetCachedUnitsByTagUnsafe("hotel-room");
            return roomset?.Where(IsAvailableForPerformer).FirstOrDefault();
        }

        /// <summary>
        /// A room is available when it has no reservation, or when its reservation belongs to a
        /// non-performer guest; rooms without a reservation entry, or held by another performer,
        /// are skipped.
        /// </summary>
        private static bool IsAvailableForPerformer(Entity room)
        {
            HotelManager.ReservationEntry entry = Game.ctx.sim.hotel.GetRoomReservationUnsafe(room);
            if (entry == null) return false;
            if (!entry.hasReservation) return true;

            // Check if the booking is a 'guest'. We cannot interface with performer bookings this way.
            HotelGuestDef booking = entry.FindGuestDef();
            return booking != null && !booking.performer;
        }

        // -------------------------------------
        // Event hour playback
        // -------------------------------------

        private void ProcessAttendees()
        {
            // Calls attendees once per booked event today when fewer than 0.5 calendar hours
            // remain before its start, or when the start has already passed; attendeesnotified
            // stops repeat calls.
            int today = Game.ctx.clock.currentDayNumber;
            for (int i = 0, n = data.performers.Count; i < n; i++)
            {
                PerformerRecord rec = data.performers[i];
                if (!rec.isBooked || rec.eventday != today || rec.attendeesnotified)
                {
                    continue;
                }

                float towait = rec.eventtimes.from - Game.ctx.clock.elapsedSimSeconds;
                float eventoffset = ATTENDEE_GATHER_TIME_HOURS * GameClock.SIM_SECONDS_PER_CALENDAR_HOUR;
                if (towait < eventoffset)
                {
                    ProcessAttendeesForUpcomingEvent(rec);
                }
            }

            // Queued peeps are handled even on minutes when no event is due.
            if (data.attstartqueue.Count > 0)
            {
                ProcessCallingAttendees();
            }
            if (data.attendqueue.Count > 0)
            {
                ProcessReleasingAttendees();
            }
        }

        /// <summary>
        /// Aborts the performer's current scripts, queues peeps that already carry this event id,
        /// and spawns visitors for the rest; with 20 attendees and 6 queued, 14 visitors are
        /// requested.
        /// </summary>
        private void ProcessAttendeesForUpcomingEvent(PerformerRecord rec)
        {
            // First go and abort whatever the performer is doing
            Entity perfpeep = Game.ctx.entityman.Find(rec.peepid);
            if (perfpeep != null)
            {
                perfpeep.components.script.Abort(true);
            }

            // Notify Current Hotel Attendees or Generate Visitor
            int hotelspawns = QueueUpNotifyHotelAttendees(rec);
            int visitorspawns = rec.eventattendees - hotelspawns;
            if (visitorspawns > 0)
            {
                GenerateVisitorAttendees(rec, visitorspawns);
            }
        }

        /// <summary>
        /// Stops at the first refused spawn, so fewer visitors than requested can arrive.
        /// </summary>
        private void GenerateVisitorAttendees(PerformerRecord rec, int count)
        {
            IRandom rng = GetRng();
            for (int a = 0; a < count; a++)
            {
                string template = rng.PickElement(rec.def.visitors);
                VisitorSpawnRequest req = new VisitorSpawnRequest(rec.eventroom, template, rec.eventid);
                bool spawned = Game.ctx.sim.spawners.RequestVisitor(req);
                if (!spawned)
                {
                    break; // No vacancy
                }
            }
        }

        /// <summary>
        /// Finds every peep whose event state carries this event id.
        /// </summary>
        private IEnumerable<int> FindEventAttendees(int eventid) => Game.ctx.entityman.GetCachedPeepEntitiesUnsafe().Where(e => e.data.peep.eventstate.eventid == eventid).Select(e => e.id);

        /// <summary>
        /// Marks the record as notified and returns how many peeps were queued by this call,
        /// measured as the growth of the queue.
        /// </summary>
        private int QueueUpNotifyHotelAttendees(PerformerRecord rec)
        {
            rec.attendeesnotified = true;
            int prestart = data.attstartqueue.Count;
            data.attstartqueue.AddRange(FindEventAttendees(rec.eventid));
            return data.attstartqueue.Count - prestart;
        }

        private void QueueUpReleaseAttendees(int eventid)
        {
            data.attendqueue.AddRange(FindEventAttendees(eventid));
        }

        /// <summary>
        /// Takes up to three random peeps per call, swap-removing them from the queue; each live
        /// peep drops its scripts and gets the attend script followed by the continue script, while
        /// missing ids are dropped.
        /// </summary>
        private void ProcessCallingAttendees()
        {
            List<int> queue = data.attstartqueue;
            IRandom rng = GetRng();
            for (int i = 3, n = 0; n < i && queue.Count > 0; n++)
            {
                int pick = rng.Generate(0, queue.Count);
                int peepid = queue.SwapRemoveAt(pick);
                Entity e = Game.ctx.entityman.Find(peepid);
                if (e != null)
                {
                    e.components.script.Abort(true);
                    e.components.script.AddScript(Game.ctx.schedule.CreateTaskScript(e, SCRIPT_ATTEND_EVENT));
                    e.components.script.AddScript(Game.ctx.schedule.CreateTaskScript(e, SCRIPT_CONTINUE_EVENT));
                }
            }
        }

        /// <summary>
        /// Takes up to three random peeps per call; peeps that ScheduleManager.IsVisitor reports
        /// only stop their current script, and others abort and get the leave script.
        /// </summary>
        private void ProcessReleasingAttendees()
        {
            List<int> queue = data.attendqueue;
            IRandom rng = GetRng();
            for (int i = 3, n = 0; n < i && queue.Count > 0; n++)
            {
                int pick = rng.Generate(0, queue.Count);
                int peepid = queue.SwapRemoveAt(pick);
                Entity e = Game.ctx.entityman.Find(peepid);
                if (e != null)
                {
                    bool eventguest = ScheduleManager.IsVisitor(e);
                    if (eventguest)
                    {
                        e.components.script.queue.StopCurrentScript(true, null);
                    }
                    else
                    {
                        e.components.script.Abort(true);
                        e.components.script.AddScript(Game.ctx.schedule.CreateTaskScript(e, SCRIPT_LEAVE_EVENT));
                    }
                }
            }
        }

        // -------------------------------------
        // Load/Save
        // -------------------------------------

        private void ProcessPerformersAndAttendeesAfterLoading()
        {
            // First pass - abort current activity for assigned performers
            for (int i = 0, n = data.performers.Count; i < n; i++)
            {
                // Booked performers with a peep drop whatever scripts were restored with them.
                PerformerRecord perf = data.performers[i];
                if (perf.isBooked && perf.peepid != 0)
                {
                    Entity peep = Game.ctx.entityman.Find(perf.peepid);
                    if (peep != null)
                    {
                        peep.components.script.Abort(true);
                    }
                }
            }

            // Second pass - abort current activity for attendees & push event script
            IEnumerable<Entity> attendees = Game.ctx.entityman.GetCachedPeepEntitiesUnsafe().Where(e => e.data.peep.eventstate.atevent);
            foreach (Entity attendee in attendees)
            {
                attendee.components.script.Abort(true);
                attendee.components.script.AddScript(Game.ctx.schedule.CreateTaskScript(attendee, SCRIPT_CONTINUE_EVENT));
            }

            RefreshMarquees();
        }

        /// <summary>
        /// Looks up the prep space by the worker's workplace id; 0 means no running order.
        /// </summary>
        public int FindAssignedPrepSpaceForWorker(Entity peep)
        {
            int sid = peep.data.peep.workid;
            return FindAssignedPrepSpaceForService(sid);
        }

        public int FindAssignedPrepSpaceForService(int serviceid)
        {
            // FirstOrDefault over ints gives 0 when the service has no running order.
            return data.prepcurrent.Where(order => order.serviceid == serviceid).Select(order => order.eventspaceid).FirstOrDefault();
        }

        #region Event Prep Management
        /// <summary>
        /// Gives pending orders, oldest first, to randomly shuffled idle services, one order per
        /// service, until either side runs out.
        /// </summary>
        private void TryAssignIdleServices()
        {
            if (data.preppending.Count == 0 || _allPrepServices.Count == 0)
            {
                return;
            }

            // Find free services
            tmp_ids.Clear();
            // A service with a running order is never given a second one.
            tmp_ids.AddRange(_allPrepServices.Where(sid => !data.IsServiceWorking(sid)));
            if (tmp_ids.Count == 0)
            {
                return;
            }
            GetRng().Shuffle(tmp_ids);

            // Assign pending preparation
            while (tmp_ids.Count > 0 && data.preppending.Count > 0)
            {
                // After the shuffle, taking from the end picks a random free service.
                int sid = tmp_ids.RemoveLast();
                PendingPrepOrder order = data.preppending[0];
                data.preppending.RemoveAt(0);
                data.prepcurrent.Add(CurrentPrepOrder.Make(order, sid, Game.ctx.clock.elapsedSimSeconds));
            }
            tmp_ids.Clear();
        }

        /// <summary>
        /// Iterates backwards so finished orders can be removed by index; the space is set Ready
        /// even when the order ends only because its space or service vanished from the caches.
        /// </summary>
        private void RefreshPrepOrders()
        {
            for (int i = data.prepcurrent.Count - 1; i >= 0; i--)
            {
                CurrentPrepOrder current = data.prepcurrent[i];
                if (ShouldPrepBeFinished(current))
                {
                    MakeEventSpaceReady(Game.ctx.entityman.Find(current.eventspaceid));
                    data.prepcurrent.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// An order whose space or service has left the caches finishes at once, so a removed prep
        /// service never keeps a space stuck in prep.
        /// </summary>
        private bool ShouldPrepBeFinished(CurrentPrepOrder current)
        {
            // Catch some issues where the equipment is removed or the worker is removed
            // We should clean up the list instead of leaving a stuck event space
            bool good = _allEventSpaces.Contains(current.eventspaceid) && _allPrepServices.Contains(current.serviceid);
            if (!good)
            {
                // Bail
                return true;
            }

            // Check for timings - Only finish if it is the ready time and the service is within its business hours
            if (current.endtime > Game.ctx.clock.elapsedSimSeconds)
            {
                return false;
            }

            Entity svc = Game.ctx.entityman.Find(current.serviceid);
            if (!svc.components.workplace.IsDuringBusinessHoursNow())
            {
                return false;
            }
            return true;
        }
        #endregion

        #region Save/Load

        /// <summary>
        /// The whole data object is serialized under the single key "data".
        /// </summary>
        public Hashtable Save()
        {
            return new Hashtable
            {
                { "data", Game.serv.serializer.Serialize(data) }
            };
        }

        /// <summary>
        /// Replaces the data object wholesale with the deserialized one; caches are not restored
        /// here.
        /// </summary>
        public void Load(Hashtable data)
        {
            data.DeserializeSingleKey<EventSpaceManagerData>("data", d =>
            {
                this.data = d;
            });
        }

        public void OnBeforeSave()
        {
            
        }

        public void OnAfterLoad()
        {
            // Restarts performer and attendee scripts and redraws marquees from the loaded
            // records.
            ProcessPerformersAndAttendeesAfterLoading();
        }
        #endregion
    }
}
