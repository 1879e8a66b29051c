using System;
using System.Collections;
using System.Collections.Generic;
using Game.Services;
using Game.Util;
using MideTra.Util;
using UnityEngine;
using Game.Services.Settings;
using Game.Session.Quests;
using Game.UI.Session.GoldenAge;
using Assets.Code.Music;
using Game.Systems.Events;

namespace Game.Session.Sim {
  public class GameClock : BaseManager, ISaveLoadProvider {
    // data

    public float speedMultiplier { get; private set; }
    public float deltaTimeSim { get; private set; }
    public static float deltaTimeReal { get { return Time.deltaTime; } }
    public float elapsedSimSeconds { get { return _data.seconds; } }
    public float elapsedCalDays { get { return _data.seconds / SIM_SECONDS_PER_CALENDAR_DAY; } }
    public float elapsedCalHours { get { return _data.seconds / SIM_SECONDS_PER_CALENDAR_HOUR; } }
    public float elapsedCalMinutes { get { return _data.seconds / SIM_SECONDS_PER_CALENDAR_MINUTE; } }
    public int currentDayNumber { get { return (int)Math.Floor(elapsedCalDays); } }
    public int currentHourOfDay { get { return (int)Math.Floor(MathUtil.Modulus(elapsedCalHours, 24)); } } // 0 .. 23
    public int currentMinuteOfHour { get { return (int)Math.Floor(MathUtil.Modulus(elapsedCalMinutes, 60)); } } // 0 .. 59
    public float currentHourOfDayF { get { return elapsedCalHours % 24; } } // range [0..24]
    public Listeners<float, float> onClockTick { get; private set; }
    public Listeners onDayChange { get; private set; }
    public Listeners onHourChange { get; private set; }
    public Listeners onRealTick { get; private set; }
    public Listeners<bool> onPaused { get; private set; }

    List<object> _pausers;
    List<DailyAlarm> _dailyAlarms;
    int _currentDailyAlarm;

    private GameClockState _data;

    public readonly static float SIM_SECONDS_PER_CALENDAR_DAY = 1440;
    public readonly static float SIM_SECONDS_PER_CALENDAR_HOUR = SIM_SECONDS_PER_CALENDAR_DAY / 24;
    public readonly static float SIM_SECONDS_PER_CALENDAR_MINUTE = SIM_SECONDS_PER_CALENDAR_HOUR / 60;
    public readonly static object UI_PAUSE_SENTINEL = new object();

    public override List<Type> GetManagerDependencies() {
      return new List<Type>();
    }

    public override void Initialize(SessionContext ctx) {
      base.Initialize(ctx);

      _pausers = new List<object>();
      _dailyAlarms = new List<DailyAlarm>();
      _currentDailyAlarm = 0;
      _dirtyFlag = false;

      onClockTick = new Listeners<float, float>();
      onDayChange = new Listeners();
      onHourChange = new Listeners();
      onRealTick = new Listeners();
      onPaused = new Listeners<bool>();

      speedMultiplier = 1;
      _data.seconds = Game.serv.globals.settings.economy.startingHour * SIM_SECONDS_PER_CALENDAR_HOUR;
    }

    public override void Release() {
      onPaused.Clear();
      onDayChange.Clear();
      onClockTick.Clear();
      onRealTick.Clear();

      onPaused = null;
      onHourChange = onDayChange = null;
      onClockTick = null;
      onRealTick = null;
      _pausers.Clear();
      _dailyAlarms.Clear();
      _currentDailyAlarm = 0;

      base.Release();
    }

    public override void Update() {
      onRealTick.Invoke();
      if (paused) {
        deltaTimeSim = 0;
      } else {
        // we advance our axiom of time in calendar seconds
        deltaTimeSim = Time.deltaTime * speedMultiplier;
        float oldseconds = _data.seconds;
        _data.seconds += deltaTimeSim;
        // clock ticks
        onClockTick.Invoke(oldseconds, _data.seconds);
        // hours
        int hoursdiff = MathUtil.CountIntervals(oldseconds, _data.seconds, SIM_SECONDS_PER_CALENDAR_HOUR);
        for (int i = 0; i < hoursdiff; ++i) {
          onHourChange.Invoke();
        }
        // days
        int daydiff = MathUtil.CountIntervals(oldseconds, _data.seconds, SIM_SECONDS_PER_CALENDAR_DAY);
        for (int i = 0; i < daydiff; ++i) {
          onDayChange.Invoke();
        }
        AlarmUpdate(daydiff > 0);
      }
    }

    public bool IsPausedBy(object pauser) {
      return _pausers.Contains(pauser);
    }

    public void Pause(object pauser) {
      bool wasPaused = this.paused;
      if (!_pausers.Contains(pauser)) {
        _pausers.Add(pauser);
      }
      if (wasPaused != this.paused && this.paused) {
        onPaused.Invoke(true);
      }
    }

    /// <returns>If we actually unpaused.</returns>
    public bool Unpause(object pauser) {
      bool wasPaused = this.paused;
      bool removed = _pausers.Remove(pauser);

      if (wasPaused != this.paused && !this.paused) {
        onPaused.Invoke(false);
      }
      return removed;
    }

    public bool paused { get { return _pausers.Count > 0; } }

    public bool isPausedByUI {
      get { return IsPausedBy(UI_PAUSE_SENTINEL); }
    }

    /// This pauses the game if not paused.
    public void ToggleSpeedPaused() { ToggleSpeedPaused(false); }

    public void ToggleSpeedPaused(bool resetSpeed) {
      if (resetSpeed) {
        speedMultiplier = 1;
      }
      if (IsPausedBy(UI_PAUSE_SENTINEL)) {
        Unpause(UI_PAUSE_SENTINEL);
        Game.serv.audio.PlayUISFX(speedMultiplier > 1 ? UIEffectType.SpeedHigh : UIEffectType.SpeedNormal);
      }
      else {
        Pause(UI_PAUSE_SENTINEL);
        Game.serv.audio.PlayUISFX(UIEffectType.SpeedPause);
      }
    }

    public void SetSpeedNormal() {
      speedMultiplier = 1;
      Unpause(UI_PAUSE_SENTINEL);
      Game.serv.audio.PlayUISFX(UIEffectType.SpeedNormal);
    }

    /// This will help to unpause the game...
    public void SetSpeedFast() {
      Game.ctx.clock.speedMultiplier = 10;
      Game.ctx.clock.Unpause(GameClock.UI_PAUSE_SENTINEL);
      Game.serv.audio.PlayUISFX(UIEffectType.SpeedHigh);
    }

    public void SetSpeedDebug() {
      Game.ctx.clock.speedMultiplier = 80;
      Game.ctx.clock.Unpause(GameClock.UI_PAUSE_SENTINEL);
      //
      Game.serv.audio.PlayUISFX(UIEffectType.SpeedHigh);
    }

    /// <summary>
    /// Checks if the actual second has changed
    /// using the sim. Useful for syncing to time
    /// in game. Offset useful if staggering
    /// updates for performance.
    /// eg:
    ///   DidSimSecondChangeOnLastFrame(10) vs DidSimSecondChangeOnLastFrame(0)
    /// Accepts fractions/negative offsets as well, convenient for smooth interpolations.
    /// </summary>
    public bool DidSimSecondChangeOnLastFrame(float offset) {
      int i = (int)(elapsedSimSeconds - offset);
      int j = (int)(elapsedSimSeconds - offset - deltaTimeSim);
      return i != j;
    }

    /// <summary>Returns true if the game minute changed in the last frame.</summary>
    public bool DidMinuteChangeOnLastFrame(float offset = 0f) {
      float minutes = elapsedSimSeconds - offset * SIM_SECONDS_PER_CALENDAR_MINUTE;
      float lastmin = minutes - deltaTimeSim;
      int i = (int)Math.Floor(minutes / SIM_SECONDS_PER_CALENDAR_MINUTE);
      int j = (int)Math.Floor(lastmin / SIM_SECONDS_PER_CALENDAR_MINUTE);
      return i != j;
    }

    /// <summary>Returns true if the game hour changed in the last frame.</summary>
    /// <remarks>For a more compact usage when a precise mark is needed, see <see cref="DidLastFrameCrossHourOfDay"/></remarks>
    public bool DidHourChangeOnLastFrame(float offset) {
      float hours = elapsedSimSeconds - offset * SIM_SECONDS_PER_CALENDAR_HOUR;
      float lasthour = hours - deltaTimeSim;
      int i = (int)Math.Floor(hours / SIM_SECONDS_PER_CALENDAR_HOUR);
      int j = (int)Math.Floor(lasthour / SIM_SECONDS_PER_CALENDAR_HOUR);
      return i != j;
    }

    /// <summary>Returns true if the game day changed in the last frame.</summary>
    public bool DidDayChangeOnLastFrame() {
      float seconds = elapsedSimSeconds;
      float lastsec = seconds - deltaTimeSim;
      int i = (int)Math.Floor(seconds / SIM_SECONDS_PER_CALENDAR_DAY);
      int j = (int)Math.Floor(lastsec / SIM_SECONDS_PER_CALENDAR_DAY);
      return i != j;
    }

    /// <summary>
    /// Determines whether the last frame crossed a <paramref name="hourOfDay"/> or has reached it.
    /// The hour can span midnight, i.e. 22-02 evaluates true if the last frame crossed either 22, 2 or both
    /// </summary>
    /// <remarks>Uses unrestricted time, meaning <see cref="currentHourOfDay"/> returns a single clock cycle of 0 to 23 hours</remarks>
    public bool DidLastFrameCrossHourOfDay(float hourOfDay) {
      float dhour = deltaTimeSim / SIM_SECONDS_PER_CALENDAR_HOUR;
      float normalEndHour = elapsedCalHours % 24;
      float normalStartHour = (elapsedCalHours - dhour) % 24;
      return deltaTimeSim != 0  && MathUtil.InsideDailyInterval(hourOfDay, normalStartHour, normalEndHour);
    }

    /// <summary>
    /// Calculates the hour of the day by restricting simseconds to the daily range (i.e. modulo 24)
    /// Use instead of currentHourOfDayF in case the hours needs to remain fixed every day.
    /// </summary>
    public static float FindHourOfDayF(float simseconds) {
      float hours = simseconds / SIM_SECONDS_PER_CALENDAR_HOUR;
      return MathUtil.Modulus(hours, 24);
    }

    /// <summary>
    /// Calculates the minute of the hour by restricting simseconds to the hourly range.
    /// Use instead of currentMinuteOfDayF in case the minutes needs to remain fixed every hour.
    /// </summary>
    public static float FindMinuteOfHourF(float simseconds) {
      float minutes = simseconds / SIM_SECONDS_PER_CALENDAR_MINUTE;
      return MathUtil.Modulus(minutes, 60);
    }

    /// <summary>
    /// A callback that will be invoked at a specific daily hour.
    /// This alarm is recurring daily.
    /// </summary>
    public AlarmId ScheduleDailyAlarm(float hour, Action callback) {
      AlarmId id = AlarmId.Generate();
      _dailyAlarms.Add(new DailyAlarm { hour = hour, callback = callback, id = id });
      _dirtyFlag = true;
      return id;
    }

    public AlarmId ScheduleHourlyAlarm(float hourOffset, Action callback) {
      return ScheduleHourlyAlarmRange(hourOffset, 23 + hourOffset, callback);
    }

    public AlarmId ScheduleHourlyAlarmRange(float from, float to, Action callback) {
      return ScheduleAlarmRepeatingRange(from, to, 1, callback);
    }

    public AlarmId ScheduleAlarmRepeating(float period, float hourOffset, Action callback) {
      return ScheduleAlarmRepeatingRange(hourOffset, 23.999f, period, callback);
    }

    public AlarmId ScheduleAlarmRepeatingRange(float from, float to, float period, Action callback) {
      AlarmId id = AlarmId.Generate();
      float end = to < from ? to + 24 : to;
      for (float hour = from; hour <= end; hour += period) {
        _dailyAlarms.Add(new DailyAlarm { hour = hour % 24, callback = callback, id = id });
      }
      _dirtyFlag = true;
      return id;
    }

    private static AlarmCompare _alarmCompare = new AlarmCompare();
    private bool _dirtyFlag;

    private class AlarmCompare : IComparer<DailyAlarm> {
      public int Compare(DailyAlarm lhs, DailyAlarm rhs) {
        float x = lhs.hour;
        float y = rhs.hour;
        return x < y ? -1 : x > y ? 1 : 0;
      }
    }

    public void UnscheduleDailyAlarm(ref AlarmId id) {
      for (int i = 0; i < _dailyAlarms.Count; ++i) {
        if (_dailyAlarms[i].id == id) {
          ListUtil.SwapRemoveAt(_dailyAlarms, i);
          --i;
        }
      }
      _currentDailyAlarm = Math.Min(_currentDailyAlarm, _dailyAlarms.Count); // Clamp the _current in case it ran off the end of the list due to removals
      _dirtyFlag = true;
      id = AlarmId.nullAlarm;
    }

    private void AlarmUpdate(bool crossedMidnight) {
      // If the dirty flag is set, we need to sort the alarm array
      if (_dirtyFlag) {
        _dirtyFlag = false;
        _dailyAlarms.Sort(_alarmCompare);
        // We need to make sure '_current' points at the last alarm that 'hour' meets or exceeds
        while (_dailyAlarms.Count > 0 && _currentDailyAlarm > 0 && _dailyAlarms[_currentDailyAlarm - 1].hour > currentHourOfDayF)
          --_currentDailyAlarm;
        while (_currentDailyAlarm < _dailyAlarms.Count && _dailyAlarms[_currentDailyAlarm].hour < currentHourOfDayF)
          ++_currentDailyAlarm;
      }

      if (crossedMidnight) {
        while (_currentDailyAlarm < _dailyAlarms.Count) {
          _dailyAlarms[_currentDailyAlarm].callback();
          ++_currentDailyAlarm;
        }
        _currentDailyAlarm = 0;
      }

      // Dispatch the alarms starting at the current active alarm
      while (_dailyAlarms.Count > 0 && _currentDailyAlarm < _dailyAlarms.Count && _dailyAlarms[_currentDailyAlarm].hour < currentHourOfDayF) {
        _dailyAlarms[_currentDailyAlarm].callback();
        ++_currentDailyAlarm;
      }
    }

    // Save/Load ---------------------------------------------------------------


    public Hashtable Save() {
      Hashtable data = Game.serv.serializer.Serialize(_data, false) as Hashtable;
      return data;
    }

    public void Load(Hashtable data) {
      object o = Game.serv.serializer.Deserialize(data, typeof(GameClockState));
      if (o is GameClockState) {
        _data = (GameClockState)o;
      }
    }

    struct DailyAlarm {
      public float hour;
      public Action callback;
      public AlarmId id;
      public override string ToString() { return "DailyAlarm { hour: " + hour + ", id: " + id + " }"; }
    }
  }
  public struct AlarmId : IEquatable<AlarmId> {
    public bool isNull { get { return id == 0; } }

    public override bool Equals(object obj) { return obj is AlarmId && id == ((AlarmId)obj).id; }
    public bool Equals(AlarmId rhs) { return id == rhs.id; }
    public override int GetHashCode() { return id.GetHashCode(); }
    public override string ToString() { return "AlarmId { id: " + id + " }"; }

    public static AlarmId Generate() {
      ++_id_generator;
      return new AlarmId { id = _id_generator };
    }

    public static bool operator ==(AlarmId lhs, AlarmId rhs) { return lhs.id == rhs.id; }
    public static bool operator !=(AlarmId lhs, AlarmId rhs) { return lhs.id != rhs.id; }

    // data

    public readonly static AlarmId nullAlarm = new AlarmId { id = 0 };
    private static int _id_generator = 0;
    private int id;
  }
}
