/*
 * Runs the hotel simulation. It keeps one reservation entry per hotel-room entity and a list of
 * front desks. It matches rooms to waiting guest groups, spawns guests at check-in, charges and
 * dirties rooms daily, and rates each stay at checkout. Player build and destroy events keep the
 * entries and desks in step with the world. A daily alarm clears finished stays, refills the guest
 * waitlists and marks entries for matching, which then runs a few entries per minute update until
 * none are pending. Persistent state lives in HotelManagerData, saved as one serialized value and
 * reconciled with live entities in OnAfterLoad.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MideTra;
using MideTra.AI;
using MideTra.Math;
using MideTra.Util;
using MideTra.Utils;
using Game;
using Game.AI.Actions;
using Game.Session.Entities;
using Game.Services.Settings;
using Game.Session.Entities.Data;
using Game.Session.Entities.Components;
using Game.Session.Entities.Config;
using Game.Systems.Events;
using Game.UI.Popups;
using Game.UI.Session;
using Game.Util;

namespace Game.Session.Sim
{
   /// <summary>
   /// Initialize must run before any event, alarm or update reaches this class, because it creates
   /// the listener sets, summaries, desk list and goal tracker those paths use. Release undoes the
   /// registrations and drops those references.
   /// </summary>
   public class HotelManager : SubManager<SimManager>, global::Game.Services.ISaveLoadObserver, global::Game.Services.ISaveLoadProvider
   {
      public static readonly FloatRange ROOM_MULTIPLIER_RANGE = new FloatRange {from=0f,to=2f};

      // reusable to avoid allocation frenzy per day, not threadsafe at all but
      // none of this is written for multithreaded assumptions (and can have
      // player-event-race-safety as a side effect sometimes maybe)
      private static List<ReservationEntry> tmp_pending = new List<ReservationEntry>(16);
      
      // comparer to not allocate garbage per frame
      readonly static ResScoringComparer ResScoringComparerInstance = default;
      /// <summary>
      /// Shared scratch buffer for ProcessPendingReservation; it is cleared at the start of each
      /// call, so its contents only matter during that call.
      /// </summary>
      static List<ResScoring> tmp_scores = new List<ResScoring>(32);

      /// <summary>
      /// Name of the task script queued on every spawned guest after its staggered pause.
      /// </summary>
      const string CHECK_IN_SCRIPT_NAME = "go-try-hotel-checkin";
      /// <summary>
      /// Hour passed to ScheduleDailyAlarm; OnDailyReservationsCallback fires once each day at this
      /// time.
      /// </summary>
      const float RESERVATION_UPDATE_HOUR = 0.2f;
      /// <summary>
      /// Caps how many pending entries one ProcessPendingReservations call handles. For example, 12
      /// pending rooms are matched over three minute updates (5, 5, 2), and a fourth update finds
      /// none and publishes the summaries.
      /// </summary>
      const int ROOM_ENTRIES_PER_FRAME = 5;

      public HotelManagerData data = new HotelManagerData();

      public HotelSettings settings { get; private set; }

      /// <summary>
      /// Live front desk entities, added and removed by the player entity events and rebuilt from
      /// all unit entities in OnAfterLoad; GetFrontDeskOrNull picks from it at random.
      /// </summary>
      List<Entity> _frontdesks;
      /// <summary>
      /// Handle of the daily reservation alarm, passed by ref to UnscheduleDailyAlarm in Release.
      /// </summary>
      AlarmId _dailyResTimer;
      /// <summary>
      /// Last day number the reservation callback handled; starting at -1 lets the first day
      /// through, and the check stops a second run on the same day.
      /// </summary>
      int _lastResDay = -1;
      /// <summary>
      /// Set by the daily callback and cleared only when a minute update finds no pending entry
      /// left.
      /// </summary>
      bool _entriesPendingUpdate = false;
      /// <summary>
      /// Per room-def-id counts, plus one extra entry under the key "TOTAL", rebuilt whole by
      /// UpdateReservationSummaries.
      /// </summary>
      Dictionary<string,HotelReservationSummary> _summaries;
      /// <summary>
      /// Scratch list of peep ids to kill when a room is removed; it is drained to empty each time.
      /// </summary>
      List<int> tmp_residents = new List<int>();

      public HotelGoalTracker goals;

      public Listeners OnRoomCountChanged;
      public Listeners OnRatingsChanged;
      public Listeners OnReservationsChanged;
      public Listeners OnReservationLoadingFinished;

      public void Initialize(SimManager manager)
      {
         settings = Game.serv.globals.settings.hotels;
         _summaries = new Dictionary<string, HotelReservationSummary>();
         _frontdesks = new List<Entity>(); // fill after load
         goals = new HotelGoalTracker();
         goals.Initialize(this);


         OnRatingsChanged = new Listeners();
         OnReservationsChanged = new Listeners();
         OnReservationLoadingFinished = new Listeners();
         OnRoomCountChanged = new Listeners();

         Game.ctx.events.AddListener(GameEventType.EntityAfterCreatedByPlayer, OnEntityAdded);
         Game.ctx.events.AddListener(GameEventType.EntityBeforeDestroyedByPlayer, OnBeforeEntityRemoved);
         // The alarm callback itself ignores repeat calls within a day, so the daily work happens
         // at most once per day number.
         _dailyResTimer = Game.ctx.clock.ScheduleDailyAlarm(RESERVATION_UPDATE_HOUR, OnDailyReservationsCallback);
      }

      public void Release()
      {
         Game.ctx.clock.UnscheduleDailyAlarm(ref _dailyResTimer);
         Game.ctx.events.RemoveListener(GameEventType.EntityAfterCreatedByPlayer, OnEntityAdded);
         Game.ctx.events.RemoveListener(GameEventType.EntityBeforeDestroyedByPlayer, OnBeforeEntityRemoved);

         // The ids are copied into a list before any peep is killed, so the kills never run while
         // the query is still enumerating the cached peep collection.
         List<int> ids = Game.ctx.entityman.GetCachedPeepEntitiesUnsafe()
            .Where(e => e.config.peep.isHotelGuest)
            .Select(e => e.id)
            .ToList();
         ids.ForEach(Game.ctx.sim.peeps.KillPeepAtShutdown);

         _frontdesks = null;
         OnRoomCountChanged.Clear();
         OnReservationLoadingFinished.Clear();
         OnRatingsChanged.Clear();
         OnReservationsChanged.Clear();
         goals.Release();
         goals = null;

         _summaries.Clear();
         settings = null;
      }

      /// <summary>
      /// Rotates today's ratings, thought logs and revenues into yesterday's slots. This is
      /// separate from the reservation alarm, which handles stays and waitlists.
      /// </summary>
      internal void DoDailyUpdate ()
      {
         data.allratings.RotateThoughtLogsAndRatings();
         data.dailyrevs.RotateDaily();
      }

      /// <summary>
      /// While matching is flagged, each call handles one batch of pending entries. Only the call
      /// that finds nothing left rebuilds the summaries and clears the flag, so listeners hear
      /// once, after all matching is done.
      /// </summary>
      internal void DoMinuteUpdate ()
      {
         goals.DoMinuteUpdate();

         if (_entriesPendingUpdate)
         {
            bool changed = ProcessPendingReservations();
            if (!changed)
            {
               UpdateReservationSummaries();
            }
            _entriesPendingUpdate = changed;
         }
      }

      /// <summary>
      /// Sums the current computed rate of each reserved room, not what guests actually paid. For
      /// example, reserved rooms rated 100 and 150 give 250. A room whose def cannot be found adds
      /// 0, because ComputeRoomRate returns 0 for null.
      /// </summary>
      void UpdateExpectedDailyRevenue()
      {
         data.dailyrevs.todayexpected = 0;
         for(int i = 0, icount = data.entries.Count; i < icount; ++i)
         {
            var entry = data.entries[i];
            if(entry.hasReservation)
            {
               var roomdef = entry.FindRoomDef();
               int expected = (int)ComputeRoomRate(roomdef);
               data.dailyrevs.todayexpected += expected;
            }
         }
      }

      /// <summary>
      /// HotelReservationSummary is a struct, so the copy taken from the dictionary is changed and
      /// then written back below; without that write the counts would be lost. For example, three
      /// "suite" entries with one reserved give suite 1/3, and TOTAL adds up every def.
      /// </summary>
      void UpdateReservationSummaries()
      {
         _summaries.Clear();
         var total = new HotelReservationSummary { roomdefid="TOTAL" };
         for(int i = 0, icount = data.entries.Count; i < icount; ++i)
         {
            var entry = data.entries[i];
            if (!_summaries.TryGetValue(entry.roomdefid, out var summary))
            {
               summary = new HotelReservationSummary { roomdefid=entry.roomdefid };
            }
            summary.roomstotal++;
            total.roomstotal++;
            if(entry.hasReservation)
            {
               summary.roomsreserved++;
               total.roomsreserved++;
            }
            _summaries[entry.roomdefid] = summary;
         }
         _summaries[total.roomdefid] = total;


         UpdateExpectedDailyRevenue();
         OnReservationsChanged.Invoke();
      }


      /// <summary>
      /// Returns the live dictionary, not a copy; it is cleared and refilled on each rebuild, so
      /// held references see the contents change.
      /// </summary>
      public Dictionary<string,HotelReservationSummary> GetReservationSummariesUnsafe()
      {
         return _summaries;
      }

      /// <summary>
      /// Random stream named "hotels" from the player, used for desk picks, stay lengths and
      /// waitlist refills.
      /// </summary>
      IRandom GetRng() => Game.ctx.sim.player.GetRng("hotels");

      /// <summary>
      /// A unit counts as a front desk when its tags contain "hotel-front-desk"; a null entity,
      /// unit config or tag list makes it false.
      /// </summary>
      static bool IsEntityAFrontDesk(Entity e) =>
         e != null &&
         e.config.unit != null &&
         e.config.unit.tags != null &&
         e.config.unit.tags.Contains("hotel-front-desk");

      /// <summary>
      /// One entity can be both a desk and a room; both branches then run, and OnRoomCountChanged
      /// is raised once.
      /// </summary>
      void OnEntityAdded (GameEvent gev)
      {
         var e = Game.ctx.entityman.Find(gev.eid);
         bool changed = false;
         
         if (IsEntityAFrontDesk(e))
         {
            _frontdesks.Add(e);
            changed = true;
         }
         if(e.config.hotelroom != null)
         {
            data.AddEntryForRoom(e);
            changed = true;
         }
         if(changed) OnRoomCountChanged.Invoke();
      }

      /// <summary>
      /// Removing the last desk also cancels every stay through OnAllDesksRemoved. Removing a room
      /// kills its resident peeps, empties its guest list and drops its entry before listeners are
      /// told.
      /// </summary>
      void OnBeforeEntityRemoved (GameEvent gev)
      {
         var e = Game.ctx.entityman.Find(gev.eid);
         bool changed = false;
         if (IsEntityAFrontDesk(e))
         {
            _frontdesks.Remove(e);
            if (_frontdesks.Count == 0) OnAllDesksRemoved();
            changed = true;
         }
         if(e.config.hotelroom != null)
         {
            // results in all guests being killed
            tmp_residents.AddRange(Game.ctx.entityman.GetCachedPeepEntitiesUnsafe()
               .Where(ee => ee.data.peep.hotelroomid == gev.eid)
               .Select(ee => ee.id));
            while (tmp_residents.Count > 0) Game.ctx.sim.peeps.KillAndRemovePeep(tmp_residents.RemoveLast());
            var entry = data.FindEntryForRoom(e);
            if (entry.guestids.Count > 0) entry.guestids.Clear();

            data.RemoveEntryForRoom(e.id);
            changed = true;
         }
         if(changed) OnRoomCountChanged.Invoke();
      }

      /// <summary>
      /// Clearing with clearing:true resets lastcheckoutday to -1 and empties every guestids list.
      /// That is why the GuestTryCheckOut calls below succeed: the lookup no longer finds the guest
      /// listed in any entry. Each guest's script is aborted first, and checkout records no
      /// thoughts.
      /// </summary>
      void OnAllDesksRemoved ()
      {
         foreach (var entry in data.entries) entry.ClearReservation(clearing:true);

         // evict everyone
         var ents = Game.ctx.entityman.GetCachedPeepEntitiesUnsafe()
            .Where(ee => ee.data.peep.hotelroomid != 0)
            .ToList();
         while (ents.Count > 0)
         {
            var ee = ents.RemoveLast();
            ee.components.script.Abort(true);
            GuestTryCheckOut(ee, false);
         }


         // cancel all booked events
         var performers = Game.ctx.sim.eventspaces.data.performers.Where(per => per.isBooked).ToList();
         foreach (var per in performers) Game.ctx.sim.eventspaces.CancelPerformer(per);

         // Every entry is now Pending, so the summaries show zero reservations until the next
         // daily matching.
         UpdateReservationSummaries();
      }

      public Entity GetFrontDeskOrNull ()
      {
         // Returns null when no desk exists; otherwise any desk with equal chance from the
         // "hotels" stream.
         return _frontdesks == null || _frontdesks.Count == 0 ? null : GetRng().PickElement(_frontdesks);
      }

      public bool HasAnyFrontDesk => _frontdesks != null && _frontdesks.Count > 0;

      /// <summary>
      /// Asks for confirmation only when exactly one desk remains, since removing it triggers
      /// OnAllDesksRemoved. With zero or several desks the callback runs at once.
      /// </summary>
      public void InterceptRemoveFrontDesk (System.Action OkCallback)
      {
         bool check = _frontdesks != null && _frontdesks.Count == 1;
         if (check)
         {
            var text = Services.Loc.Get("ui.hotelrooms.frontdeskwarning");
            OkCancelPopup.Show(text, OkCallback);
         }
         else
         {
            OkCallback();
         }
      }

      public bool IsRoomDirty(Entity room) => room.components.hotelroom.isDirty;

      /// <summary>
      /// Marks the room dirty and queues a housekeeping task for this room, with its duration taken
      /// from the room config's cleanhours.
      /// </summary>
      public void SetRoomDirty(Entity room)
      {
         room.components.hotelroom.SetDirty(true);
         float time = room.config.hotelroom.cleanhours.Evaluate();

         Game.ctx.sim.support.AddTaskIfNotStarted(SupportTaskType.ServiceHotelHousekeeping, room.id, time);
      }

      public void SetRoomClean(Entity room)
      {
         room.components.hotelroom.SetDirty(false);
      }


      public List<ServiceRequestConfig> GetNeededServices(EntityTemplate config)
      {
         var res = settings.FindRoomDefByTemplate(config.template);
         return res.needservices;
      }

      /// <summary>
      /// Spawns guests only when a desk exists and the entry has a reservation with no guests
      /// spawned yet. Because spawning fills guestids, a reservation can spawn its guests only
      /// once.
      /// </summary>
      public void ProcessCheckInTime (Entity room)
      {
         var entry = data.FindEntryForRoom(room);
         bool okay = _frontdesks != null && _frontdesks.Count > 0;
         okay = okay && entry != null && entry.isReadyForSpawning;
         if(!okay)
         {
            return;
         }

         var roomdef = entry.FindRoomDef();
         var guestdef = entry.FindGuestDef();
         int roomRate = (int)ComputeRoomRate(roomdef);
         // tospawn is decremented before each spawn, so with 3 guests the pauses are 6, 3 and 0.
         // The last guest spawned, when tospawn reaches 0, is the only one given the room rate;
         // the others get 0.
         while(entry.tospawn > 0)
         {
            entry.tospawn--;
            string template = room.data.ident.rng.PickElement(guestdef.npctemplates);
            var peep = Game.ctx.sim.peeps.SpawnHotelGuest(template, GetFrontDeskOrNull().id);
            entry.guestids.Add(peep.id);
            if (!peep.config.peep.isHotelGuest)
               Logger.Warning("Spawned non-hotelguest peep for hotel room check in! room = " + room.GetUniqueName() + ", peep template = " + peep.config.template);

            peep.data.peep.hotelroomid = room.id;
            peep.data.peep.hotelguestid = entry.guestdefid;
            peep.data.peep.eventstate = new PeepData.EventState { eventid = entry.eventid, atevent = false };
            bool charging = entry.tospawn == 0;
            peep.data.peep.hotelguestrate = charging ? roomRate : 0;

            // A performer guest takes the name and gender from its performer record, and the
            // record stores this peep's id.
            if(guestdef.performer)
            {
               var per = Game.ctx.sim.eventspaces.FindRecordForPerformerHotelRoom(room);
               if(per != null)
               {
                  per.peepid = peep.id;
                  peep.data.peep.name = per.name;
                  peep.data.peep.gender = per.gender;
               }
            }

            peep.components.script.AddScript(new List<Action>{
               new ActionPause(entry.tospawn*3)
            });
            peep.components.script.AddScript(Game.ctx.schedule.CreateTaskScript(peep, CHECK_IN_SCRIPT_NAME));
         }
      }

      /// <summary>
      /// Returns null when the guest's room id is 0, the entity is gone, or the entity is no longer
      /// a hotel room.
      /// </summary>
      public Entity FindGuestHotelRoom(Entity guest)
      {
         int roomid = guest.data.peep.hotelroomid;
         var ee = Game.ctx.entityman.Find(roomid);
         return ee != null && ee.config.hotelroom != null ? ee : null;
      }
      /// <summary>
      /// Makes the guest's room its home, shows the first-guest hint and, for performers, the VIP
      /// hint, then informs achievements. Returns null without any of this when the room cannot be
      /// found.
      /// </summary>
      public Entity GuestCheckIn(Entity peep)
      {
         var room = FindGuestHotelRoom(peep);
         if(room == null)
         {
            return null;
         }
         peep.components.peep.ForceHomeForHotelGuest(room.id);

         OneTimeHintUtil.ShowHint("hints.hotels.firstguest");
         var performer = Game.ctx.sim.eventspaces.FindRecordForPerformer(peep);
         if(performer != null) OneTimeHintUtil.ShowHint("hints.hotels.firstvip");

         Game.serv.achievements.OnAfterCheckin(room);

         return room;
      }

      /// <summary>
      /// True once every guest of the reservation has been spawned (tospawn is 0), whether or not
      /// they have reached the room.
      /// </summary>
      public bool DoesHaveGuestsCheckedIn(Entity room)
      {
         var entry = data.FindEntryForRoom(room);
         return entry.isFinishedSpawningGuests;
      }

      /// <summary>
      /// Only a primary guest pays and dirties the room, so a group is charged once per day.
      /// </summary>
      public void GuestDailyPayAndDirtyRoom(Entity peep)
      {
         var room = FindGuestHotelRoom(peep);
         if(room == null)
         {
            return;
         }
         if(!peep.data.peep.IsPrimaryHotelRoomGuest)
         {
            return;
         }
         PayForRoom(room, peep);
         SetRoomDirty(room);
      }

      /// <summary>
      /// Checkout is refused while the guest is still listed in its room entry's guestids. Those
      /// ids are emptied when the reservation is cleared. When checkout is allowed, the guest's
      /// hotel home is always reset to 0; thoughts and achievements are recorded only for a primary
      /// guest when recordThoughts is true.
      /// </summary>
      public bool GuestTryCheckOut(Entity peep, bool recordThoughts = true)
      {
         bool okay = data.FindReservationAssignedToGuest(peep) == null;
         if(okay)
         {
            peep.components.peep.ForceHomeForHotelGuest(0);
            if(peep.data.peep.IsPrimaryHotelRoomGuest && recordThoughts)
            {
               var room = FindGuestHotelRoom(peep);
               if(room != null)
               {
                  RecordGuestThoughtsAtCheckout(room, peep);
                  Game.serv.achievements.OnAfterCheckout();
               }
            }
         }
         return okay;
      }

      public Money ComputeRoomRate(string roomtemplate)
      {
         var roomdef = settings.FindRoomDefByTemplate(roomtemplate);
         return ComputeRoomRate(roomdef);
      }

      /// <summary>
      /// Rate is the evaluated daily rate times the per-def multiplier (default 1) times the global
      /// multiplier, rounded. For example, 80 × 1.5 × 1.1 = 132. A null def gives 0.
      /// </summary>
      public Money ComputeRoomRate(HotelRoomDef roomdef)
      {
         if(roomdef == null)
         {
            return (Money)0;
         }
         float baserate = roomdef.dailyrate.Evaluate();
         float multcost = data.GetRoomCostMultiplier(roomdef);
         float total = baserate * multcost * data.globalroommultiplier;
         var money = (Money)(float)System.Math.Round(total);  // round in case of gui shenanigans
         return money;
      }

      /// <summary>
      /// Books the amount the peep actually paid, and only when it is positive, into today's
      /// revenue for the room's def.
      /// </summary>
      void PayForRoom(Entity room, Entity peep)
      {
         var cost = (Money)peep.components.peep.TryPayForHotelRoom(room);
         if(cost > (Money)0)
         {
            var roomdef = settings.FindRoomDefByTemplate(room.config.template);
            if(roomdef != null)
            {
               data.dailyrevs.AddRevsToday(roomdef, cost);
            }
         }
      }

      /// <summary>
      /// Clearing completed stays comes before refilling the waitlists, so rooms freed today return
      /// to Pending and are matched against today's fresh groups.
      /// </summary>
      void OnDailyReservationsCallback()
      {
         int cday = Game.ctx.clock.currentDayNumber;
         if(cday <= _lastResDay)
         {
            return;
         }
         _lastResDay = cday;

         _entriesPendingUpdate = true;

         DailyClearCompletedReservations();
         DailyRefillGuestPools();
      }

      void DailyClearCompletedReservations()
      {
         data.ClearCompletedReservations(Game.ctx.clock.currentDayNumber);
      }

      /// <summary>
      /// Replaces the room's reservation with a stay for exactly one guest of the performer's guest
      /// def, with no event id, starting today and lasting a random number of days, then notifies
      /// the room component.
      /// </summary>
      internal void ReassignReservationToPerformer(PerformerRecord performer, Entity room)
      {
         var entry = data.FindEntryForRoom(room);
         var guestdef = performer.guestdef;
         int staydays = guestdef.GetRandomStayDays(GetRng());
         int tospawn = 1;
         int eventid = 0;

         entry.ClearReservation();
         entry.SetReservation(guestdef, tospawn, eventid, staydays, Game.ctx.clock.currentDayNumber);
         room.components.hotelroom.OnReservationChanged();
      }

      /// <summary>
      /// Rebuilds every waitlist from scratch each day. Each pool gets a random head count between
      /// its evaluated refillmin and refillmax, split into groups. Event attendees are then spread
      /// over the performer's pools, and every list is sorted so matching sees event groups and
      /// larger groups first.
      /// </summary>
      void DailyRefillGuestPools()
      {
         var rng = GetRng();

         // clear out previous waitlist
         foreach(var kvp in data.waitlist)
         {
            kvp.Value.Clear();
         }
         
         // fill out the wait list
         foreach (var guestdef in settings.guestpools)
         {
            var refillCountRange = new RandomRangeF(
               guestdef.refillmin.Evaluate(),
               guestdef.refillmax.Evaluate());
            // The random float is rounded, so a range of 2 to 5 can yield any whole count from 2
            // to 5.
            int count = (int)System.Math.Round(rng.Generate(refillCountRange));
            PopulateGuestPool(guestdef, count, 0, rng);
         }

         // also populate events (paid)
         IEnumerable<PerformerRecord> bookings = Game.ctx.sim.eventspaces.DailyUpdatePerformersAndFindEvents();
         foreach (var booking in bookings)
         {
            var performer = booking.def;
            var count = booking.GetPeepRangeEffective();
            booking.eventattendees = rng.Generate(count);

            int poolscount = performer.guestpools.Count;
            // Attendees are divided across pools and rounded up, so 10 attendees over 3 pools add
            // 4 to each, 12 in all. With no pools nothing is added.
            int centerCount = poolscount == 0 ? 0 : (int) System.Math.Ceiling((float)booking.eventattendees/(float)poolscount);
            foreach(var poolid in booking.def.guestpools)
            {
               var guestdef = settings.FindGuestDefById(poolid);
               PopulateGuestPool(guestdef, centerCount, booking.eventid, rng);
            }
         }

         // sort pools by event, then by group size, larger groups first
         foreach (var kvp in data.waitlist)
         {
            var waitcandidates = kvp.Value;
            waitcandidates.Sort(CountSorterDescending);
         }
      }

      /// <summary>
      /// One waiting group: its head count and the event it attends, where NOEVENT (0) means none.
      /// </summary>
      public struct HotelRoomCandidate
      {
         public const int NOEVENT = 0;
         public int count;
         public int eventid;
      }
      /// <summary>
      /// Sorts by event id, highest first, then by count, largest first. For example, {e0,c2},
      /// {e5,c1}, {e5,c3} become {e5,c3}, {e5,c1}, {e0,c2}. FindIndexOfLessOrEquals takes the first
      /// fit, so event groups are placed before plain ones.
      /// </summary>
      private static readonly System.Comparison<HotelRoomCandidate> CountSorterDescending = (a, b) => {
         // descending event id
         int csort = System.Math.Sign(b.eventid - a.eventid);
         if(csort != 0) return csort;

         // descending count, larger first per event to put as many people in same rooms
         int csortt = System.Math.Sign(b.count - a.count);
         return csortt;
      };

      /// <summary>
      /// Splits count into groups whose random size is clamped to between 1 and the remaining
      /// count. For example, 5 with draws of 3 and then 4 gives groups 3 and 2. A count of 0 or
      /// less adds nothing, but the sublist is still created.
      /// </summary>
      public void PopulateGuestPool(HotelGuestDef guestdef, int count, int eventid, IRandom rng)
      {
         var candi = data.waitlist.FindOrMakeSubList(guestdef.id);

         // pull candidate groups and counts, noting event id if we're populating an event
         while (count > 0)
         {
            int totalgroupsize = guestdef.GetRandomGuestCount(rng).Clamp(1, count);
            count -= totalgroupsize;

            candi.Add(new HotelRoomCandidate { count=totalgroupsize, eventid=eventid });
         }
      }

      /// <summary>
      /// Takes the first pending entries in list order, which is sorted by base price descending,
      /// so dearer rooms are matched first. Every processed entry leaves Pending, so each call
      /// moves on to the next batch; false means none were left.
      /// </summary>
      private bool ProcessPendingReservations ()
      {
         tmp_pending.Clear();
         tmp_pending.AddRange(data.entries.Where(e => e.status == ReservationEntry.Status.Pending).Take(ROOM_ENTRIES_PER_FRAME));
         if (tmp_pending.Count == 0) return false;

         tmp_pending.ForEach(ProcessPendingReservation);
         tmp_pending.Clear();
         return true;
      }

      /// <summary>
      /// The entry is marked GuestsNotFound before any check. A missing room or one with unmet
      /// utilities therefore stays unmatched until the next daily clear puts it back to Pending.
      /// </summary>
      void ProcessPendingReservation (ReservationEntry entry)
      {
         var guestPools = settings.guestpools;

         // evaluate all pools against a room and pick the best
         tmp_scores.Clear();
         entry.SetReservationNotFound();
         
         var room = entry.FindRoomEntity();
         if(room == null || room.config.hotelroom == null)
         {
            Logger.Warning($"Unexpectedly processing reservation for missing room id {entry.roomid}");
            return;
         }
         if (!room.components.unit.AreAllUtilityNeedsSatisfied())
         {
            return;
         }

         var roomDef = room.components.hotelroom.roomdef;
         float roomrate = roomDef.dailyrate.Evaluate();
         for(int i = 0, icount = guestPools.Count; i < icount; ++i)
         {
            var guestDef = guestPools[i];
            float score = ScoreRoom(room, roomrate, guestDef);
            tmp_scores.Add(new ResScoring { def = guestDef, score = score });
         }
         // The comparer sorts by score ascending, so RemoveLast below yields the best pool first.
         tmp_scores.Sort(ResScoringComparerInstance);

         // descending
         while (tmp_scores.Count > 0)
         {
            var best = tmp_scores.RemoveLast();
            // ScoreRoom gives -1 when a pool is empty or cannot afford the room, and 0 when no tag
            // matches; both are skipped.
            if(best.score <= 0f)
            {
               continue; // score zero means pool doesn't fit into this room, or guest doesn't contact this hotel
            }
            var candGroups = data.waitlist.FindOrNull(best.def.id);
            if (candGroups == null)
            {
               continue;
            }

            // Takes the first group in waitlist order that fits the room's maxguestcount. If none
            // fits, the next-best pool is tried, and if no pool fits the entry stays
            // GuestsNotFound.
            int foundIdx = FindIndexOfLessOrEquals(candGroups, roomDef.maxguestcount);
            if (foundIdx >= 0)
            {
               var candidate = candGroups[foundIdx];
               int tospawn = candidate.count;
               int eventid = candidate.eventid;
               candGroups.RemoveAt(foundIdx);
               int staydays = best.def.GetRandomStayDays(GetRng());

               // The matched group is removed from the waitlist, so no other room can take it the
               // same day.
               entry.SetReservation(best.def, tospawn, eventid, staydays, Game.ctx.clock.currentDayNumber);
               room.components.hotelroom.OnReservationChanged();
               break;
            }
         }
      }

      int FindIndexOfLessOrEquals (List<HotelRoomCandidate> groups, int maxgroupsize)
      {
         // naive search first hit
         for(int i = 0, icount = groups.Count; i < icount; ++i)
         {
            if(groups[i].count <= maxgroupsize)
            {
               return i;
            }
         }
         return -1;
      }

      /// <summary>
      /// Sums the pool's scores for each of its tags found on the room, halving a positive sum when
      /// the room is dirty. For example, "view" 2 and "balcony" 4 both present give 6, or 3 when
      /// dirty. Affordability compares against the def's evaluated rate, not the multiplied price.
      /// </summary>
      float ScoreRoom (Entity room, float dailyrate, HotelGuestDef guestdef)
      {
         var waitlist = data.waitlist.FindOrNull(guestdef.id);
         if(waitlist == null || waitlist.Count == 0)
         {
            return -1; // no one to arrive
         }
         float max = guestdef.maxspend.Evaluate();
         if(max < dailyrate)
         {
            return -1; // peeps can't pay
         }

         // pre-prescribed room scores, can be downvoted if dirty
         float score = 0;
         var roomtags = room.config.unit.tags;
         var kvps = guestdef.roomscores;
         foreach(var kvp in kvps)
         {
            if (roomtags.Contains(kvp.Key)) score += kvp.Value;
         }
         if(score > 0 && room.components.hotelroom.isDirty)
         {
            score /= 2f; // take half, it's no big deal and can be fixed easily, but the peeps still notice
         }
         return score;
      }

      public ReservationEntry GetRoomReservationUnsafe(Entity room)
      {
         return data.FindEntryForRoom(room);
      }

      /// <summary>
      /// Builds one Room per entry and one Category per configured room type. Types with no built
      /// rooms keep zero counts. A room counts as occupied while its checkout day is after today.
      /// </summary>
      public HotelStats GenerateAllStats()
      {
         var stats = new HotelStats();
         int today = Game.ctx.clock.currentDayNumber;

         stats.allrooms = data.entries.Select(res => {
            var ent = res.FindRoomEntity();
            return new HotelStats.Room {
               entity = ent,
               def = settings.FindRoomDefByTemplate(ent.config.template),
               dirty = IsRoomDirty(ent),
               occupied = res.IsReservedOnDay(today)
            };
            }).ToList();

         var groupedbydef = stats.allrooms.GroupBy(room => room.def)
            .ToDictionary(group => group.Key.id, group => group.ToList());
         stats.allcategories = settings.roomtypes.ToDictionary(
            def => def,
            def =>
            {
               var list = groupedbydef.FindOrNull(def.id);
               var cat = new HotelStats.Category { def = def };
               if (list != null)
               {
                  cat.total = list.Count();
                  cat.occupiedcount = list.Where(room => room.occupied).Count();
                  cat.dirtycount = list.Where(room => room.dirty).Count();
               }
               return cat;
            });

         return stats;
      }

      /// <summary>
      /// Keeps each distinct thought once per room entry, only from the primary guest, ignoring
      /// Noop, GoingHome and GoingToWork. A thought repeated during a stay therefore counts once in
      /// the rating.
      /// </summary>
      public void OnHotelGuestLoggedThought (Entity peep, PeepThought thought, float valence)
      {
         if (peep.data.peep == null) return;
         if (!peep.data.peep.IsPrimaryHotelRoomGuest) return;
         if (thought == PeepThought.Noop || thought == PeepThought.GoingHome || thought == PeepThought.GoingToWork) return;

         var room = FindGuestHotelRoom(peep);
         if (room == null) return;

         var entry = data.FindEntryForRoom(room);
         if (entry == null)
            return;

         if (!entry.guestthoughts.Contains(thought))
            entry.guestthoughts.Add(thought);
      }

      /// <summary>
      /// The heatmap and unfilled-request reactions run before scoring. The entry's thought list is
      /// cleared afterwards, so the next stay starts empty.
      /// </summary>
      void RecordGuestThoughtsAtCheckout(Entity room, Entity peep)
      {
         var roomentry = data.FindEntryForRoom(room);
         if (roomentry == null)
         {
            return;
         }

         ReactToHeatmaps(room, peep);
         ReactToUnfilledRequests(room, peep);
         ScoreGuestThoughtsAndRateRoom(roomentry.guestthoughts, room, peep);

         roomentry.guestthoughts.Clear();
      }

      /// <summary>
      /// Stay score is the sum of the configured thought scores. For example, thoughts scored 2 and
      /// -3 give -1, which shows the bad-review hint and counts as a negative stay. A total of
      /// exactly 0 logs HotelOkay so the room still shows an entry.
      /// </summary>
      void ScoreGuestThoughtsAndRateRoom (List<PeepThought> guestthoughts, Entity room, Entity peep)
      {
         float score = 0f;
         for (int tcount = guestthoughts.Count, ti = 0; ti < tcount; ++ti)
         {
            var pt = guestthoughts[ti];
            float ptscore = settings.FindThoughtScore(pt);
            score += ptscore;
            data.allratings.AddThoughtToday(room, peep, pt, ptscore);
         }

         if (score == 0f)
            data.allratings.AddThoughtToday(room, peep, PeepThought.HotelOkay, 0f);

         if(score < 0f) OneTimeHintUtil.ShowHint("hints.hotels.firstbadreview");
         data.allratings.AddScoreToday(score);
         OnRatingsChanged.Invoke();
      }

      /// <summary>
      /// Evaluates each heatmap thought of the guest's pool against the room and peep; nothing
      /// happens when the guest has no pool id or the pool defines none.
      /// </summary>
      void ReactToHeatmaps(Entity room, Entity peep)
      {
         if (peep.data.peep.hotelguestid == null) return;
         var def = settings.FindGuestDefById(peep.data.peep.hotelguestid);
         if (def != null && def.heatmapthoughts != null)
         foreach (var hmt in def.heatmapthoughts)
         {
            hmt.Evaluate(room, peep);
         }
      }

      // used by ReactToUnfilledRequests
      private static readonly SupportTaskType[] SPECIAL_SUPPORT_TYPES = new [] {
            SupportTaskType.ServiceHotelLuggage, SupportTaskType.ServiceHotelRoomService, SupportTaskType.ServiceHotelSpa
         };

      /// <summary>
      /// Index-aligned with SPECIAL_SUPPORT_TYPES: thought i is logged when service type i went
      /// unanswered.
      /// </summary>
      private static readonly PeepThought[] SPECIAL_SUPPORT_TYPES_THOUGHTS = new[] {
            PeepThought.HotelFailedServiceHotelLuggage,
            PeepThought.HotelFailedServiceHotelRoomService,
            PeepThought.HotelFailedServiceHotelSpa
         };

      private static readonly float FAIL_VALENCE = -0.2f;

      /// <summary>
      /// For each special service, a request still waiting for this room with nobody assigned is
      /// force-expired, and the guest logs the matching failed-service thought with a valence of
      /// -0.2.
      /// </summary>
      void ReactToUnfilledRequests(Entity room, Entity peep)
      {
         var supporttaskman = Game.ctx.sim.support;
         for(int i = 0; i < SPECIAL_SUPPORT_TYPES.Length; ++i)
         {
            var stype = SPECIAL_SUPPORT_TYPES[i];
            bool req = supporttaskman.IsTargetTaskWaiting(stype, room.id);
            if(req)
            {
               bool assigned = supporttaskman.IsTargetTaskAssigned(stype, room.id);
               if(!assigned)
               {
                  room.components.unit.ForceExpireAllServiceRequestsOfType(stype);
                  ActionLogThought.AddThought(peep, SPECIAL_SUPPORT_TYPES_THOUGHTS[i], FAIL_VALENCE);
               }
            }
         }
      }

      #region save load
      /// <summary>
      /// The whole HotelManagerData is stored under the single key "data"; the desk list and
      /// summaries are rebuilt rather than saved.
      /// </summary>
      public Hashtable Save()
      {
         return new Hashtable { { "data", Game.serv.serializer.Serialize(data, false) } };
      }

      /// <summary>
      /// Only replaces data; its room-id cache and the links to live entities are rebuilt later in
      /// OnAfterLoad.
      /// </summary>
      public void Load(Hashtable data)
      {
         Services.SaveLoadUtils.DeserializeSingleKey<HotelManagerData>(data, "data", d => this.data = d);
      }

      public void OnBeforeSave()
      {
      }

      /// <summary>
      /// Rebuilds data's caches, the desk list and the entries from the live world, then publishes
      /// them. Room ids are copied first because RemoveEntryForRoom changes and re-sorts entries
      /// during the loop.
      /// </summary>
      public void OnAfterLoad()
      {
         data.OnAfterLoad();
         _frontdesks = Game.ctx.entityman.GetCachedUnitEntitiesUnsafe().Values.Where(IsEntityAFrontDesk).ToList();

         // drop entries whose rooms no longer exist
         var roomids = data.entries.Select(e => e.roomid).ToList();
         foreach (int roomid in roomids)
         {
            var room = Game.ctx.entityman.Find(roomid);
            if (room == null || room.config.hotelroom == null)
            {
               data.RemoveEntryForRoom(roomid);
            }
         }

         // add entries for rooms that don't have one yet
         var missing = new List<Entity>();
         var rooms = Game.ctx.entityman.GetCachedUnitEntitiesUnsafe().Values.Where(e => e.config.hotelroom != null);
         foreach (var room in rooms)
         {
            if (!data.HasEntryForRoom(room)) missing.Add(room);
         }
         foreach (var room in missing)
         {
            data.AddEntryForRoom(room);
         }

         UpdateExpectedDailyRevenue();
         OnReservationLoadingFinished.Invoke();
         OnRoomCountChanged.Invoke();
      }

      /// <summary>
      /// Share of positive stays; for example, 3 of 4 gives 0.75, and 0 stays give 0.
      /// </summary>
      public struct Rating
      {
         public int positive; public int total;
         public float percent => total==0?0:(float)positive/(float)total;
      }

      /// <summary>
      /// Reservation state for one room. A room moves from Pending to GuestsAssigned or
      /// GuestsNotFound during matching, and ClearReservation returns it to Pending.
      /// </summary>
      [System.Diagnostics.DebuggerDisplay("ReservationEntry: {roomid} / {roomdefid} / {status}")]
      public class ReservationEntry
      {
         public enum Status { Pending, GuestsAssigned, GuestsNotFound }

         public int roomid; // query at will (may have been removed) - use cached static room data, otherwise
         public Status status;
         
         public float baseprice; // cached baseprice
         public string roomdefid; // cached roomdef id when sorting

         // reservation details
         public string guestdefid;
         public int tospawn;
         public int eventid;
         public int checkinday;
         public int checkoutday;
         public int lastcheckoutday;

         // arrived
         public List<int> guestids = new List<int>();
         public List<PeepThought> guestthoughts = new List<PeepThought>();

         public bool hasReservation => status == Status.GuestsAssigned;
         /// <summary>
         /// True only before the first guest spawns, since spawning adds to guestids.
         /// </summary>
         public bool isReadyForSpawning => status == Status.GuestsAssigned && guestids.Count == 0;
         public bool isFinishedSpawningGuests => status == Status.GuestsAssigned && tospawn == 0;

         /// <summary>
         /// The checkout day is exclusive. For example, check-in on day 10 for 3 days gives
         /// checkoutday 13, so the room is reserved on days 10 to 12 and cleared by the day-13
         /// callback.
         /// </summary>
         public bool IsReservedOnDay (int today)
         {
            return hasReservation && checkoutday > today;
         }

         public int GetReservationDaysLeft(int today)
         {
            return hasReservation ? System.Math.Max(checkoutday - today, 0) : 0;
         }

         public bool IsCheckInOnDay (int today)
         {
            return checkinday == today;
         }

         /// <summary>
         /// With clearing false, lastcheckoutday keeps the previous stay's checkout day; with
         /// clearing true it becomes -1.
         /// </summary>
         public void ClearReservation (bool clearing = false)
         {
            status = Status.Pending;
            guestdefid = null;
            tospawn = 0;
            eventid = 0;
            guestids.Clear();

            checkinday = 0;
            checkoutday = 0;

            if (clearing)
            {
               lastcheckoutday = -1;
            }
         }

         /// <summary>
         /// Resets the reservation fields first, so no data from a former stay survives an
         /// unmatched day.
         /// </summary>
         public void SetReservationNotFound()
         {
            ClearReservation();
            status = Status.GuestsNotFound;
         }

         /// <summary>
         /// lastcheckoutday is copied from the new checkoutday, so it survives a later
         /// ClearReservation(false).
         /// </summary>
         public void SetReservation (HotelGuestDef guestdef, int gueststospawn, int eventid, int staydays, int today)
         {
            status = Status.GuestsAssigned;

            guestdefid = guestdef.id;
            tospawn = gueststospawn;
            this.eventid = eventid;
            checkinday = today;
            checkoutday = today + staydays;
            lastcheckoutday = checkoutday;
         }

         public Entity FindRoomEntity()
         {
            return Game.ctx.entityman.Find(roomid);
         }

         public HotelRoomDef FindRoomDef()
         {
            var room = FindRoomEntity();
            return room == null ? null : Game.serv.globals.settings.hotels.FindRoomDefByTemplate(room.config.template);
         }

         public HotelGuestDef FindGuestDef()
         {
            return guestdefid == null ? null : Game.serv.globals.settings.hotels.FindGuestDefById(guestdefid);
         }

         /// <summary>
         /// Caches the base price and def id used for sorting and summaries; both keep their old
         /// values when the room entity is gone.
         /// </summary>
         internal void RefreshRoomEntryCachedDatas()
         {
            var room = FindRoomEntity();
            if(room != null)
            {
               this.baseprice = room.components.hotelroom.roomdef.dailyrate.value;
               var roomdef = Game.serv.globals.settings.hotels.FindRoomDefByTemplate(room.config.template);
               this.roomdefid = roomdef == null ? null : roomdef.id;
            }
         }

         /// <summary>
         /// Orders entries by cached base price, highest first.
         /// </summary>
         public static int SortByPriceDescending (ReservationEntry x, ReservationEntry y) => System.Math.Sign(y.baseprice - x.baseprice);

         public static bool Matcher(int id, ReservationEntry entry)
         {
            return id == entry.roomid;
         }
      }

      /// <summary>
      /// Pooled per-room thought record; Reset returns it to blank for reuse. GetSourceId hashes
      /// the name, or gives 0 when the name is null.
      /// </summary>
      public class RoomThoughts : IObjectPoolElement
      {
         public string name;
         public int roomid;
         public float score;
         public List<PeepThought> ths = new List<PeepThought>();

         public void Reset()
         {
            name = null;
            roomid = 0;
            score = 0f;
            ths.Clear();
         }

         public uint GetSourceId()
         {
            return (uint) (name?.GetStableHashCode() ?? 0);
         }
      }

      /// <summary>
      /// Rating tallies and per-room thought logs for today and yesterday; the thought records come
      /// from one static pool shared by all instances.
      /// </summary>
      public class AllRatings
      {
         private static readonly ObjectPool<RoomThoughts> s_roomThoughtsPool = new ObjectPool<RoomThoughts>();

         static AllRatings()
         {
            s_roomThoughtsPool.Initialize();
         }

         public Rating yesterday, today, recent, overall;
         public List<RoomThoughts> rtsyesterday = new List<RoomThoughts>(); // room thought: "room id: {list of thoughts}"
         public List<RoomThoughts> rtstoday = new List<RoomThoughts>();

         /// <summary>
         /// Searches today's list for the room id; otherwise takes a pooled record, fills it and
         /// appends it to the given list.
         /// </summary>
         private RoomThoughts FindOrAddRoomThoughts(List<RoomThoughts> list, int roomid, string name)
         {
            for (int i = 0, icount = rtstoday.Count; i < icount; ++i)
            {
               var rts = rtstoday[i];
               if (rts.roomid == roomid) return rts;
            }
            var newrts = s_roomThoughtsPool.Allocate();
            newrts.roomid = roomid;
            newrts.name = name;
            list.Add(newrts);
            return newrts;
         }

         /// <summary>
         /// Empties the list from the end, returning each record to the pool.
         /// </summary>
         private static void ClearThoughtList(List<RoomThoughts> list)
         {
            while (list.Count > 0)
            {
               var rts = list.RemoveLast();
               s_roomThoughtsPool.Free(rts);
            }
         }

         public void AddThoughtToday(Entity room, Entity peep, PeepThought thought, float score)
         {
            var rt = FindOrAddRoomThoughts(rtstoday, room.id, peep.data.peep.name);
            rt.ths.Add(thought);
            rt.score += score;
         }

         public static bool WasPeepSatisfiedWithStay(float score) { return score >= 0f; }

         /// <summary>
         /// Counts the stay in today and overall, as positive when the score is 0 or more, then
         /// refreshes recent.
         /// </summary>
         public void AddScoreToday(float score)
         {
            overall.total++;
            today.total++;
            if (WasPeepSatisfiedWithStay(score))
            {
               overall.positive++;
               today.positive++;
            }
            RefreshRecentRatings();
         }

         /// <summary>
         /// Swaps the two lists, so the records of the day before yesterday are returned to the
         /// pool and that list is reused as today's.
         /// </summary>
         public void RotateThoughtLogsAndRatings()
         {
            var rt = this.rtsyesterday;
            this.rtsyesterday = this.rtstoday;
            this.rtstoday = rt;
            ClearThoughtList(this.rtstoday);

            this.yesterday = this.today;
            this.today = new Rating();

            RefreshRecentRatings();
         }

         /// <summary>
         /// Recent is a two-day window. For example, today 2/3 and yesterday 5/6 give 7/9.
         /// </summary>
         private void RefreshRecentRatings()
         {
            this.recent.positive = this.today.positive + this.yesterday.positive;
            this.recent.total = this.today.total + this.yesterday.total;
         }
      }

      /// <summary>
      /// Revenue per room def id in whole money units; todayexpected is rebuilt from current
      /// reservations.
      /// </summary>
      public class DailyRevs
      {
         public int todayexpected;
         public Dictionary<string, int> yesterday = new Dictionary<string, int>();
         public Dictionary<string, int> today = new Dictionary<string, int>();
         /// <summary>
         /// Swaps the two dictionaries and clears the older one, which becomes today.
         /// </summary>
         public void RotateDaily() {
            var todaytmp = yesterday;
            yesterday = today;
            today = todaytmp;
            today.Clear();
         }
         public void AddRevsToday(HotelRoomDef def, Money amount) => today.Increment(def.id, (int)amount);
         public Money GetYesterdaysRevs(HotelRoomDef def) => new Money(yesterday.FindOrDefault(def.id));
      }

      private struct ResScoring
      {
         public HotelGuestDef def;
         public float score;
      }

      /// <summary>
      /// Ascending by score; ProcessPendingReservation takes from the end to get the highest.
      /// </summary>
      private struct ResScoringComparer : IComparer<ResScoring>
      {
         public int Compare (ResScoring x, ResScoring y) => System.Math.Sign(x.score - y.score);
      }

      /// <summary>
      /// Saved hotel state. _entriescache maps room id to entry and must match entries; every add
      /// and remove updates both, and OnAfterLoad rebuilds it.
      /// </summary>
      public class HotelManagerData
      {
         public Dictionary<string, List<HotelRoomCandidate>> waitlist = new Dictionary<string, List<HotelRoomCandidate>>();
         public Dictionary<string, List<HotelRoomCandidate>> eventlist = new Dictionary<string, List<HotelRoomCandidate>>();
         public List<ReservationEntry> entries = new List<ReservationEntry>();
         public Dictionary<string, float> roomcostmultipliers = new Dictionary<string, float>();

         public float globalroommultiplier = 1f;

         public AllRatings allratings = new AllRatings();
         public DailyRevs dailyrevs = new DailyRevs();

         Dictionary<int, ReservationEntry> _entriescache = new Dictionary<int, ReservationEntry>(); 

         public bool HasEntryForRoom (Entity room) => FindEntryForRoom(room) != null;
         public ReservationEntry FindEntryForRoom (Entity room) => FindEntryForRoomId(room.id);
         public ReservationEntry FindEntryForRoomId (int roomid) => _entriescache.FindOrNull(roomid);

         /// <summary>
         /// Removes every entry for the room id. Swap removal breaks the price order, so the list
         /// is re-sorted.
         /// </summary>
         public void RemoveEntryForRoom(int roomid)
         {
            _entriescache.Remove(roomid);
            for(int i = entries.Count-1; i >= 0; i--)
            {
               if(entries[i].roomid == roomid)
               {
                  entries.SwapRemoveAt(i);
               }
            }
            entries.Sort(ReservationEntry.SortByPriceDescending);
         }

         /// <summary>
         /// Caches the entry's price and def before sorting, so the new room lands in price order.
         /// </summary>
         public void AddEntryForRoom(Entity room)
         {
            var newentry = new ReservationEntry { roomid = room.id };
            newentry.RefreshRoomEntryCachedDatas();
            _entriescache[room.id] = newentry;
            entries.Add(newentry);
            entries.Sort(ReservationEntry.SortByPriceDescending);
         }

         /// <summary>
         /// Every entry not reserved past today goes back to Pending, including GuestsNotFound and
         /// unreserved rooms, so all of them are matched again.
         /// </summary>
         public void ClearCompletedReservations (int today)
         {
            for(int i = 0, icount = entries.Count; i < icount; ++i)
            {
               var entry = entries[i];
               if (!entry.IsReservedOnDay(today))
               {
                  entry.ClearReservation();
               }
            }
         }

         /// <summary>
         /// Room types without a stored multiplier count as 1.
         /// </summary>
         public float GetRoomCostMultiplier (HotelRoomDef def)
         {
            return roomcostmultipliers.FindOrDefault(def.id, 1f);
         }

         public void SetRoomCostMultiplier (HotelRoomDef def, float value)
         {
            roomcostmultipliers[def.id] = value;
         }

         /// <summary>
         /// Returns the guest's room entry only while that entry still lists the guest's id.
         /// </summary>
         public ReservationEntry FindReservationAssignedToGuest (Entity guest)
         {
            var room = FindEntryForRoomId(guest.data.peep.hotelroomid);
            bool found = room.guestids.Contains(guest.id);
            return found ? room : null;
         }

         /// <summary>
         /// Entries must hold unique room ids, since Dictionary.Add throws on a repeated key. Room
         /// types without a multiplier are added at 1.
         /// </summary>
         internal void OnAfterLoad()
         {
            entries.ForEach(e => e.RefreshRoomEntryCachedDatas());
            entries.Sort(ReservationEntry.SortByPriceDescending);

            _entriescache.Clear();
            entries.ForEach(e => _entriescache.Add(e.roomid, e));

            foreach(var room in Game.serv.globals.settings.hotels.roomtypes)
            {
               if (!roomcostmultipliers.ContainsKey(room.id))
                  roomcostmultipliers.Add(room.id, 1f);
            }
         }
      }

      /// <summary>
      /// Occupancy is reserved over total, so 2 of 5 gives 0.4, and 0 with no rooms. ID_TOTALS
      /// equals the key used for the total row.
      /// </summary>
      [System.Diagnostics.DebuggerDisplay("HotelResSummary: {roomdefid} : {roomsreserved} / {roomstotal}")]
      public struct HotelReservationSummary
      {
         public const string ID_TOTALS = "TOTAL";

         public string roomdefid;
         public int roomstotal;
         public int roomsreserved;
         public float occupancyrate => roomstotal == 0 ? 0 : ((float)roomsreserved/(float)roomstotal);
      }

      /// <summary>
      /// Snapshot from GenerateAllStats. cleanrate is 1 minus dirtyrate, so a category with no
      /// rooms reports 1.
      /// </summary>
      public class HotelStats
      {
         public struct Room
         {
            public Entity entity;
            public HotelRoomDef def;
            public bool occupied;
            public bool dirty;
         }

         public struct Category
         {
            public HotelRoomDef def;
            public int total;
            public int occupiedcount;
            public int dirtycount;
            public int cleancount => total - dirtycount;
            public float occupiedrate => total <= 0 ? 0f : (float)occupiedcount/(float)total;
            public float dirtyrate => total <= 0 ? 0f : (float)dirtycount/(float)total;
            public float cleanrate => 1f - dirtyrate;
         }

         public List<Room> allrooms;
         public Dictionary<HotelRoomDef, Category> allcategories;
         public float hotelrating = 0.75f;

         /// <summary>
         /// Totals add up the categories, so rooms whose def is missing from settings.roomtypes are
         /// not counted.
         /// </summary>
         public int GetTotalOccupied() { return allcategories.Values.Sum(c => c.occupiedcount); }
         public int GetTotalClean() { return allcategories.Values.Sum(c => c.cleancount); }
         public int GetTotalRooms() { return allcategories.Values.Sum(c => c.total); }
      }
      #endregion save load
   }
}
