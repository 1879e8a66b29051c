using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MideTra.Util;
using Game.Util;
using Game.Services;
using Game.UI.Popups;
using Game.UI.Session.Scenarios;
using Game.Systems.Events;
using Game.Session.Entities;
using Game.Session.Entities.Components;
using static Logger;

namespace Game.Session.Quests {

	// The medal managers only loads in scenarios if they have medal data
	// The scenario service keeps track of awarded medals across scenarios
	public class MedalManager : BaseManager, ISaveLoadObserver, ISaveLoadProvider {
	
		// Boolean that indicates if the medal checks are running
		// This is true only if the current scenario contains medals
		// and the manager is also loaded
		public bool IsTracking { get; private set; }
		
		// Sub-news that fires whenever some medal becomes unlocked for the
		// current player, during this game session. The news listeners received
		// the medal definition for the unlocked medal, and are triggered right
		// after the goals tracking medal becomes completed
		public Listeners<MedalDefinition> onMedalAchievedInSession;

		// List of all currently active medals and goal tracking thresholds
		private MedalData _data = new MedalData();
		
		// List of medal ids that needs auditing
		private List<string> _tocheck = new List<string>(); // for update loop

		// constructors ................................

		public MedalManager() {
		
		}
		
		public override List<Type> GetManagerDependencies() {
			return new List<Type> { typeof(Sim.SimManager), typeof(GoalTracker) };
		}

		// interface ...................................

		public override void Initialize(SessionContext ctx) {
			base.Initialize(ctx);
			IsTracking = Game.serv.scenarios.CurrentScenarioHasMedals();
			onMedalAchievedInSession = new Listeners<MedalDefinition>();
			if (IsTracking) {
				Game.ctx.events.AddListener(GameEventType.GoalProgress, OnGoalProgress);
				Game.ctx.events.AddListener(GameEventType.GameStartedWithoutLoading, OnSessionStart);
				Game.ctx.events.AddListener(GameEventType.GameStartedFinishedLoading, OnSessionStart);
			}
		}

		public override void Release() {
			if (IsTracking) {
				// Remove all cloned goal instances
				foreach (var kv in _data.active) {
					UnregisterGoals(kv.Value);
				}
				// Remove event tracking
				Game.ctx.events.RemoveListener(GameEventType.GameStartedFinishedLoading, OnSessionStart);
				Game.ctx.events.RemoveListener(GameEventType.GameStartedWithoutLoading, OnSessionStart);
				Game.ctx.events.RemoveListener(GameEventType.GoalProgress, OnGoalProgress);
			}
            onMedalAchievedInSession = null;
            IsTracking = false;
            base.Release();
		}

		// query .......................................

		public MedalDefinition GetCurrentScenarioMedalDefinition(string medalid) {
			var sserv = Game.serv.scenarios;
			return sserv.GetMedalDefinition(sserv.GetCurrentScenarioIdOrNull(), medalid);
		}
		
		public MedalDefinition GetCurrentScenarioMedalDefinition(int level) {
			var sserv = Game.serv.scenarios;
			return sserv.GetMedalDefinition(sserv.GetCurrentScenarioIdOrNull(), level);
		}
		
		public bool IsMedalActiveInScenario(string medalid) {
			return _data.active.ContainsKey(medalid);
		}

		public bool IsMedalCompletedInScenario(string medalid) {
			return _data.completed.ContainsKey(medalid);
		}

		public MedalActiveRecord FindActiveUnsafe(string medalid) {
			// Mostly used when queuing the updates
			// These updates happen right after some goal is completed
			return _data.active.FindOrNull(medalid);
		}

		// update ......................................

		// Adds a medal to the stage, with a forced restart flag,
		// used at the beginning of each new scenario session
		public void StartTracking(MedalDefinition medal, bool forceRestart) {
			var medalid = medal.id;
			if (forceRestart) {
				TryUnregister(medalid); // forces restart
			}
			var medalrec = new MedalActiveRecord(medalid);
			RegisterGoals(medal, medalrec);
			_data.active.Add(medalid, medalrec);
			if (!_tocheck.Contains(medalid)) {
				_tocheck.Add(medalid);
			}
		}

		public void RegisterMedalComplete(string medalid) {
			var def = GetCurrentScenarioMedalDefinition(medalid);
			if (def == null) {
				Error("Unknown medal: " + medalid);
				return;
			}
			var active = _data.active.FindOrNull(medalid);
			if (active == null) {
				Warning("Completing medal that wasn't active: " + medalid);
				return;
			}
			_data.active.Remove(medalid);
			UnregisterGoals(active);
			var completed = new MedalCompletedRecord(active, Game.ctx.clock.elapsedSimSeconds);
			_data.completed.Add(medalid, completed);
			onMedalAchievedInSession.Invoke(def);
			Game.serv.scenarios.SetGlobalMedalAchieved(def);
			ShowMedalsPopup(def.level);
		}

		public void ShowMedalsPopup(int highlightedLevel = -1) {
			Game.serv.dialogs.AddPopup(new MedalsPopup(highlightedLevel));
			Game.serv.achievements.OnAfterGoldMedalAchieved(GetGlobalAchievedGoldMedalCount());
		}

		// monitoring handlers .........................

		private void OnFirstSessionStart(GameEvent gev) {
			// this medals are restarted on fresh session
			// empty here to not restart when loading an existing session
		}

		private void OnSessionStart(GameEvent gev) {
			// start medals on restarted or fresh sessions
			if (Game.serv.scenarios.sessionType != ScenarioService.Type.ContinuedFromFile) {
				var list = Game.serv.scenarios.GetCurrentScenarioMedalDefinitions();
				foreach (var def in list) {
					StartTracking(def, true);
				}
			}
		}

		// Returns the amount of gold medals achieved in all scenarios, for achievement purposes
		private int GetGlobalAchievedGoldMedalCount() {
			return Game.serv.scenarios.GetAllGlobalMedalAchievedUnsafe().Keys.Select(id => FindMedalByIdInAllScenarios(id)).Where(def => def != null && def.level == 2).Count();
		}

		// polling infrastructure ......................

		public override void Update() {
			base.Update();
			for (int a = 0, b = _tocheck.Count; a < b; a++) {
				var medalid = _tocheck[a];
				var active = FindActiveUnsafe(medalid);
				if (active != null && AreAllGoalsCompleted(active)) {
					RegisterMedalComplete(medalid);
				}
			}
			_tocheck.Clear();
		}

		public bool AreAllGoalsCompleted(MedalActiveRecord rec) {
			foreach (var goalid in rec.goalids) {
				var goal = ctx.goal.FindGoalOrNull(goalid);
				if (goal == null || !goal.state.completed) {
					return false;
				}
			}
			return true;
		}

		public MedalDefinition FindMedalForGoalId(string goalid) {
			var sv = Game.serv.scenarios;
			var scendef = sv.GetCurrentScenarioDefinition();
			return scendef.medals.FirstOrDefault(medal => medal.goals.Any(goal => goal.id == goalid));
		}

		public MedalDefinition FindMedalByIdInAllScenarios(string medalid) {
			var list = Game.serv.scenarios.settings.scenarios;
			for (int a = 0, b = list.Count; a < b; a++) {
				var def = list[a];
				var medal = def.medals.FirstOrDefault(m => m.id == medalid);
				if (medal != null) {
					return medal;
				}
			}
			return null;
		}

		private void RegisterGoals(MedalDefinition def, MedalActiveRecord medalrec) {
			var tracker = Game.ctx.goal;
			foreach (var goal in def.goals) {
				var instance = tracker.CloneAndRegisterGoal(goal);
				medalrec.goalids.Add(instance.id);
			}
		}

		private void UnregisterGoals(MedalActiveRecord medalrec) {
			foreach (var goalid in medalrec.goalids) {
				Game.ctx.goal.UnregisterClonedGoal(goalid);
			}
		}

		private void TryUnregister(string medalid) {
			if (_data.active.ContainsKey(medalid)) {
				UnregisterGoals(_data.active[medalid]);
				_data.active.Remove(medalid);
			}
			if (_data.completed.ContainsKey(medalid)) {
				_data.completed.Remove(medalid);
			}
		}

		// event handlers ..............................
		public void OnGoalProgress(GameEvent gev) {
			var medal = FindMedalForGoalId(gev.context); // the goal is switched to complete before this
			if (medal == null) {
				return;
			}
			if (!_tocheck.Contains(medal.id)) {
				_tocheck.Add(medal.id);
			}
		}

		// save / load .................................
		public Hashtable Save() {
			return new Hashtable {
				{ "data", Game.serv.serializer.Serialize(_data, false) }
			};
		}

		public void Load(Hashtable data) {
			SaveLoadUtils.DeserializeSingleKey<MedalData>(data, "data", (d) => {
				_data = d;
			});
		}
		
		public void OnBeforeSave() { }

		public void OnAfterLoad() {
			// when loading a scenario
			foreach (var kv in _data.active) {
				_tocheck.Add(kv.Key);
			}
		}

	}

}
