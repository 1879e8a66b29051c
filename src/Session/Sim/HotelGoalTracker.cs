/*
 * Turns the hotel goal definitions from settings into cloned goals registered with the goal
 * system. They are registered on a new game, and re-cloned after loading only if they were already
 * registered, in both cases only when hotels are enabled. Progress events collect completed hotel
 * goals into a pending list. Each minute update drains that list, posting a ticker, applying
 * prestige and unregistering the goal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Services;
using Game.Session.Quests;
using Game.Systems.Events;
using Game.Services.Settings;
using Game.UI.Session.HUD;
using Game.Util;

namespace Game.Session.Sim {
    
  public class HotelGoalTracker {
    
    public HotelManager mgr { get; private set; }
    internal HotelSettings settings { get { return Game.serv.globals.settings.hotels; } }
    
    List<BaseGoal> _toFinish;

    public void Initialize(HotelManager mgr) {
      this.mgr = mgr;
      Game.ctx.events.AddListener(GameEventType.GoalProgress, OnGoalProgress);
      Game.ctx.events.AddListener(GameEventType.GameStartedWithoutLoading, OnNewGame);
      Game.ctx.events.AddListener(GameEventType.GameStartedFinishedLoading, OnLoadedGame);
      _toFinish = new List<BaseGoal>();
    }
    
    public void Release() {
      
      _toFinish.Clear();
      
      // Only goals still registered are unregistered, since completed ones were already removed by
      // DoMinuteUpdate.
      foreach (var def in settings.goaldefs) {
        if (Game.ctx.goal.HasRegisteredGoal(def.goal.id))
          Game.ctx.goal.UnregisterClonedGoal(def.goal.id);
      }
      
      Game.ctx.events.RemoveListener(GameEventType.GoalProgress, OnGoalProgress);
      Game.ctx.events.RemoveListener(GameEventType.GameStartedWithoutLoading, OnNewGame);
      Game.ctx.events.RemoveListener(GameEventType.GameStartedFinishedLoading, OnLoadedGame);
      mgr = null;
      
    }

    internal void OnNewGame(GameEvent gev) {
      if (!Game.settings.isEPHotelsEnabled())
        return;
      foreach (var def in settings.goaldefs)
        Game.ctx.goal.CloneAndRegisterGoal(def.goal);
    }

    internal void OnLoadedGame(GameEvent gev) {
      if (!Game.settings.isEPHotelsEnabled())
        return;

      // create goals from already progressed goalids
      var goals = settings.goaldefs.Where(def => Game.ctx.goal.HasRegisteredGoal(def.goal.id)).ToList();
      foreach (var def in goals) {
        Game.ctx.goal.UnregisterClonedGoal(def.goal.id); // unregister cloned goal, to clear GoalProgressEventType.Updated
        Game.ctx.goal.CloneAndRegisterGoal(def.goal); // re-register cloned goal, to use new goal config
      }
    }
    
    public void OnGoalProgress(GameEvent gev) {
      // Events for goals that are not hotel goals are ignored.
      var def = settings.FindHotelGoalDef(gev.context);
      if (def == null) return;
      var goal = Game.ctx.goal.FindGoalOrNull(gev.context);
      if (goal == null) return;
      // The Contains check keeps repeated progress events from queueing the same goal twice before
      // the next minute update.
      if (goal.state.completed && !_toFinish.Contains(goal))
        _toFinish.Add(goal);
    }
    
    internal void DoMinuteUpdate() {

      while (_toFinish.Count > 0) {
        
        // Goals are taken from the end, so they are processed in reverse order of completion.
        var goal = _toFinish.RemoveLast();
        
        var def = settings.FindHotelGoalDef(goal.id);
        
        string tickerstr = Loc.Get(def.ticker, "goal", goal.goal, "prestige", def.prestige);

        Game.ctx.hud.tickers.Add(new TickerEntryText(
          TickerEntryText.ICON_PRESTIGE, tickerstr, null, 20
        ));

        // Each completed goal grants its definition's prestige once, because it is unregistered
        // right after.
        Game.ctx.sim.prestige.ApplyPrestigeHotelChange(def.prestige);
        
        Game.ctx.goal.UnregisterClonedGoal(goal.id); // clear the goal, else it will re-add prestige/watched notification
      }
        
    }
    
  }
}
