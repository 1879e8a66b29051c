/*
 * Tracks at most one active golden age at a time: the active option id, its start and end in sim
 * seconds, the price last paid and how often each option was started. All of this lives in a
 * serializable data object that Save and Load round-trip. StartGoldenAge charges Buzz tokens and
 * sets the end time, and DoMinuteUpdate clears the age once the clock reaches that end. Prices
 * rise with each purchase, since each one is based on the previous price. Initialize subscribes to
 * the player's token changes and Release removes that subscription, so the two calls must be
 * paired.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Services;
using Game.Services.Settings;
using Game.UI.Session.GoldenAge;
using Game.UI.Session.HUD;
using Game.Util;
using Assets.Code.Music;
using Game.Systems.Events;

namespace Game.Session.Sim {
  
  [Serializable]
  public class GoldenAgeManagerData {
    
    /// <summary>How much did the active/last one cost</summary>
    public float lastcost = 0;
    
    /// <summary>null if nothing is active</summary>
    public string activeid = null;
    /// <summary>
    /// Start and end are absolute values of GameClock.elapsedSimSeconds, and both are reset to zero
    /// when the age finishes.
    /// </summary>
    public float starttime = 0;
    public float endtime = 0;
    /// <summary>keeps track of the number of times each option has been activated</summary>
    public Dictionary<string, int> totals = new Dictionary<string, int>();
    
  }
  public class GoldenAgeManager : SubManager<SimManager>, ISaveLoadProvider {

    // data
    
    private GoldenAgeManagerData _data = new GoldenAgeManagerData();
    SimManager _manager;
    GoldenAgeSettings _settings;

    // Initialization
    public void Initialize(SimManager manager) {
      _manager = manager;
      // This handler keeps the golden-age status and hint in step with the Buzz balance, and
      // Release must remove it.
      _manager.player.OnTokenChange.Add(OnTokenChange);
      _settings = Game.serv.globals.settings.currencies.buzz;
    }
    
    public void Release() {
      _settings = null;
      // The handler is removed before _manager is cleared, because removal reaches the player
      // through _manager.
      _manager.player.OnTokenChange.Remove(OnTokenChange);
      _manager = null;
    }
    
    // UPDATE
    
    internal void DoMinuteUpdate() {
      
      if (_data.activeid == null) 
        return;
      
      var simsec = Game.ctx.clock.elapsedSimSeconds;
      
      // finishing the current age
      if (simsec >= _data.endtime) {
        // The test uses >=, so an age ends on the first minute update at or after endtime rather
        // than at the exact second.
        FinishCurrentAge();
      }
      
    }
    
    public GoldenAgeStatus GetStatus() {
      // Active takes precedence over Available, and Available is judged only against the price
      // computed with no option.
      if (IsAnyAgeActive()) return GoldenAgeStatus.Active;
      if (CanPayForAny())   return GoldenAgeStatus.Available;
      return GoldenAgeStatus.None;
    }

    public bool IsAgeActive(string id) {
      return id == _data.activeid;
    }
    
    public bool IsAnyAgeActive() {
      return _data.activeid != null;
    }
    
    /// Returns null if nothing is active
    public string GetActiveAgeIdOrNull() {
      return _data.activeid;
    }

    /// Null when nothing is active.
    public GoldenAgeOption GetActiveAgeOrNull() {
      return IsAnyAgeActive() ? _settings.FindOptionById(_data.activeid) : null;
    }

    /// Cost of the cheapest age.
    public int GetCheapestAgeCost() {
      return GetAgeCost(null);
    }

    /// Cost of a given option, null for cheapest.
    public int GetAgeCost(GoldenAgeOption option) {
      // With no earlier purchase (lastcost 0), the price is firstcost; otherwise it is lastcost
      // times costmultiplier. For example, lastcost 100 and a multiplier of 1.5 give 150, and an
      // option multiplier of 2 raises that to 300 before RoundCost. A null option uses a factor of
      // 1.
      float cost = _data.lastcost <= 0
        ? _settings.firstcost.Evaluate()
        : _data.lastcost * _settings.costmultiplier.Evaluate();
      float finalcost = cost * (option != null ? option.costmultiplier.Evaluate() : 1);
      return _settings.RoundCost(finalcost);
    }

    public int GetNextAgeDurationInGameHours() {
      // The result is truncated to whole hours, so 2.5 days gives 60.
      return (int)(_settings.lengthindays.Evaluate()*24);
    }
    
    public bool CanPayForAny() {
      return CanPay(null);
    }

    public bool CanPay(GoldenAgeOption option) {
      var buzz = _manager.player.GetTokens(TokenType.Buzz);
      return buzz >= GetAgeCost(option);
    }

    public bool IsValidAgeId(string id) {
      return _settings.FindOptionById(id) != null;
    }
    
    /// Zero when nothing is active.
    public float SimSecondsLeftUntilEndOfAge() {
      if (_data.activeid == null) return 0;
      // This can be negative when endtime has passed but no minute update has cleared the age yet.
      var simsecleft = _data.endtime - Game.ctx.clock.elapsedSimSeconds;
      return simsecleft;
    }

    public int GetTotalActivations(string id) {
      return _data.totals.FindOrDefault(id);
    }

    // UI
    
    public string ExplainCurrentGoldenAgeStatus() {
      var stat = GetStatus();
      if (stat == GoldenAgeStatus.Active) {
        var id = GetActiveAgeIdOrNull();
        if (id != null) {
          var opt = _settings.FindOptionById(id);
          return Loc.Get("ui.clock.mo.buzz.act", "name", Loc.Get(opt.locname), "desc", Loc.Get(opt.locdesc));
        }
      }
      
      var buzz = Game.ctx.sim.player.GetTokens(TokenType.Buzz);
      var cost = GetCheapestAgeCost();
      return Loc.Get(buzz >= cost ? "ui.clock.mo.buzz.yes" : "ui.clock.mo.buzz.no", "x", buzz, "y", cost);
    }

    public void ShowPopup() {
      Game.serv.dialogs.AddPopup<GoldenAgePopup>();
    }

    // EVENTS
    
    public void StartGoldenAge(GoldenAgeOption opt) {
      var starttime = Game.ctx.clock.elapsedSimSeconds;
      var lengthindays = Game.serv.globals.settings.currencies.buzz.lengthindays.Evaluate();
      // Days are converted at 1440 sim seconds each, so a 2-day age started at 1000 ends at 3880.
      var endtime = starttime + lengthindays * GameClock.SIM_SECONDS_PER_CALENDAR_DAY;
      // The cost must be read before lastcost is overwritten below, because GetAgeCost derives the
      // price from the previous one.
      var cost = GetAgeCost(opt);
      
      // updating the data
      _data.activeid = opt.id;
      _data.starttime = starttime;
      _data.endtime = endtime;
      _data.lastcost = cost;
      _data.totals.Increment(opt.id);

      // charging them for the new age
      Game.ctx.sim.player.IncrementTokens(TokenType.Buzz, -cost);
      
      Game.serv.audio.PlayUISFX(UIEffectType.MediaCampaignStarted);

      // This runs after totals is incremented, so the counts include the age just started.
      TryLogAchievements(opt.id);
    }

    private void TryLogAchievements(string optid) {
      
      // The total number of activations
      int totalnumber = _data.totals.Values.Sum();
      // The display category name of the option list
      var option = _settings.FindOptionListByOptionId(optid);
      string oplocname = option.locname;
      // The number of unique activated options in the list
      int uniquenumber = option.list.Select(opt => _data.totals.FindOrDefault(opt.id)).Count(i => i > 0);
      // True if every option in the list has been activated
      bool hasall = uniquenumber == option.list.Count;
      
      Game.serv.achievements.OnAfterGoldenAgeStarted(optid, oplocname, hasall, totalnumber);
    }

    private void FinishCurrentAge() {
      _data.activeid = null;
      // lastcost is kept so that the next purchase escalates from it.
      _data.starttime = _data.endtime = 0;
      NotifyAboutStatus();
    }

    // AGE
    
    void OnTokenChange(TokenType type, int previous, int current) {
      if (type != TokenType.Buzz) return;

      NotifyAboutStatus();
      
      var cost = GetCheapestAgeCost();
      // This is true only when the balance rises from below the cheapest price to at or above it.
      // With a cost of 50, a change from 40 to 55 shows the hint, but a change from 60 to 70 does
      // not.
      var wouldcost = previous < cost && !(current < cost);
      if (wouldcost && !Game.ctx.scenario.unlimited)
        Game.ctx.hud.onetimehints.MaybeShowHintLoc("ui.goldenage.hint");
    }

    void NotifyAboutStatus() {
      Game.ctx.events.Send(GameEventType.GoldenAgeChanged);
    }
    
    // Save/Load ---------------------------------------------------------------
    
    public Hashtable Save() {
      return new Hashtable {
        { "data", Game.serv.serializer.Serialize(_data, false) },
      };
    }

    public void Load(Hashtable data) {
      // A missing key leaves the current data unchanged.
      if (data.ContainsKey("data")) {
        SaveLoadUtils.DeserializeSingleKey<GoldenAgeManagerData>(data, "data", result => {
          _data = result;
        }); 
      }
    }
  }
}
