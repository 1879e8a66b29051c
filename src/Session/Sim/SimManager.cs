/*
 * The simulation manager: owns the sub-managers (player, economy, businesses, hotels, ...),
 * initializes and releases them in order, drives their minute, hourly and daily updates from the
 * game clock, and saves/loads the ones that keep data under their member names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Services;
using Game.Session.Entities;
using Game.Session.Board;
using Game.Systems.Events;

namespace Game.Session.Sim
{
    public class SimManager : BaseManager, ISaveLoadProvider, ISaveLoadObserver
    {
        // Sub-managers, in initialization order (release runs in reverse).
        public BusinessManager biz;
        public Player player;
        public EconomyManager economy;
        public GoldenAgeManager goldenage;
        public ConsultantManager consultants;
        public PrestigeManager prestige;
        public InfrastructureManager infra;
        public PeepManager peeps;
        public SpawnerManager spawners;
        public SupportTaskManager support;
        public ApartmentManager apts;
        public MoveInsManager moveins;
        public HotelManager hotel;
        public EventSpaceManager eventspaces;

        /// <summary>
        /// These stay -1 only until ResetCounters sets them from the clock. After that, Update
        /// fires only for boundaries crossed after Initialize or a load, not for time already
        /// elapsed.
        /// </summary>
        private int _lastMinute = -1;
        private int _lastHour = -1;
        private int _lastDay = -1;

        public SimManager()
        {
        }

        public override List<Type> GetManagerDependencies()
        {
            return new List<Type> { typeof(GameClock), typeof(EventBus), typeof(EntityManager), typeof(BoardManager) };
        }

        public override void Initialize(SessionContext ctx)
        {
            base.Initialize(ctx);

            biz = new BusinessManager();
            player = new Player();
            economy = new EconomyManager();
            goldenage = new GoldenAgeManager();
            consultants = new ConsultantManager();
            prestige = new PrestigeManager();
            var inframan = new InfrastructureManager();   // sim.infra stays null while it starts (its display checks)
            peeps = new PeepManager();
            spawners = new SpawnerManager();
            support = new SupportTaskManager();
            apts = new ApartmentManager();
            moveins = new MoveInsManager();
            hotel = new HotelManager();
            eventspaces = new EventSpaceManager();

            // Every sub-manager is built before any is initialized, so during Initialize every sim
            // member except infra is already non-null. Later ones may still be uninitialized,
            // though.
            biz.Initialize(this);
            player.Initialize(this);
            economy.Initialize(this);
            goldenage.Initialize(this);
            consultants.Initialize(this);
            prestige.Initialize(this);
            inframan.Initialize(this);
            // infra is set right after its own Initialize, so peeps and every manager after it can
            // already rely on it.
            infra = inframan;
            peeps.Initialize(this);
            spawners.Initialize(this);
            support.Initialize(this);
            apts.Initialize(this);
            moveins.Initialize(this);
            hotel.Initialize(this);
            eventspaces.Initialize(this);

            // This matches the counters to the clock's current time. Without it, the first Update
            // would see -1 differ from the clock and fire a daily, hourly and minute update at
            // once.
            ResetCounters();
        }

        public override void Release()
        {
            // Release runs in exactly the reverse order of Initialize, so each manager is torn
            // down before the ones initialized ahead of it.
            eventspaces.Release();
            hotel.Release();
            moveins.Release();
            apts.Release();
            support.Release();
            spawners.Release();
            peeps.Release();
            infra.Release();
            prestige.Release();
            consultants.Release();
            goldenage.Release();
            economy.Release();
            player.Release();
            biz.Release();

            // The base is released last, after all sub-managers, since it was initialized first.
            base.Release();
        }

        private void ResetCounters()
        {
            var clock = Game.ctx.clock;
            _lastMinute = (int)Math.Floor(clock.elapsedCalMinutes);
            _lastHour = (int)Math.Floor(clock.elapsedCalHours);
            _lastDay = clock.currentDayNumber;
        }

        public override void Update()
        {
            base.Update();

            var clock = Game.ctx.clock;
            // While paused, no update runs and the counters keep their values.
            if (clock.paused)
                return;

            int minute = (int)Math.Floor(clock.elapsedCalMinutes);
            int hour = (int)Math.Floor(clock.elapsedCalHours);
            int day = clock.currentDayNumber;

            // at high speed several minutes can pass in one frame; each is run once
            if (day != _lastDay)
            {
                // Boundaries are checked only for inequality, so a frame jumping from minute 100
                // to 103 runs DoMinuteUpdate once, not three times. When a frame crosses midnight,
                // the daily update runs first, then the hourly, then the minute update.
                _lastDay = day;
                DoDailyUpdate();
            }
            if (hour != _lastHour)
            {
                _lastHour = hour;
                DoHourlyUpdate();
            }
            if (minute != _lastMinute)
            {
                _lastMinute = minute;
                DoMinuteUpdate();
            }
        }

        private void DoMinuteUpdate()
        {
            // This fixed order is the order in which sub-managers see each minute.
            infra.DoMinuteUpdate();
            goldenage.DoMinuteUpdate();
            support.DoMinuteUpdate();
            spawners.DoMinuteUpdate();
            hotel.DoMinuteUpdate();
            eventspaces.DoMinuteUpdate();
        }

        private void DoHourlyUpdate()
        {
            economy.DoHourlyUpdate();
            // Prestige recomputes its population and unit shares here, after the economy update in
            // the same hour.
            prestige.DoHourlyUpdate();
            apts.DoHourlyUpdate();
            spawners.DoHourlyUpdate();
            moveins.DoHourlyUpdate();
            eventspaces.DoHourlyUpdate();
        }

        private void DoDailyUpdate()
        {
            // Prestige penalty decay runs first. On a frame that also crosses an hour, the hourly
            // prestige recompute then follows in the same frame.
            prestige.DoDailyUpdate();
            support.DoDailyUpdate();
            spawners.DoDailyUpdate();
            hotel.DoDailyUpdate();
        }

        // Save/Load ---------------------------------------------------------------

        public Hashtable Save()
        {
            return SaveLoadUtils.SaveMembersByName(this);
        }

        public void Load(Hashtable data)
        {
            SaveLoadUtils.LoadMembersByName(this, data);
            // The counters are reset after loading so the restored clock time does not look like a
            // crossed boundary and trigger updates.
            ResetCounters();
        }

        public void OnBeforeSave()
        {
            // OnBeforeSave is forwarded to each member that ForEachOfType finds implementing
            // ISaveLoadObserver.
            SaveLoadUtils.ForEachOfType<ISaveLoadObserver>(this, (member, observer) => observer.OnBeforeSave());
        }

        public void OnAfterLoad()
        {
            SaveLoadUtils.ForEachOfType<ISaveLoadObserver>(this, (member, observer) => observer.OnAfterLoad());
            // The counters are reset again after observers run, in case loading moved the clock.
            ResetCounters();
        }
    }
}
