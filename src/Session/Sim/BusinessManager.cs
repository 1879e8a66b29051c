/*
 * Runs the tower's daily money and satisfaction passes and keeps the tower-wide rating scores.
 * Initialize subscribes to clock ticks and entity and game-start events and schedules two daily
 * alarms; Release undoes all of it, so the two must be called as a pair. The money alarm books
 * rent, operating expenses, loans and utilities to the player between the BeforeDailyRevUpdate and
 * AfterDailyRevUpdate listener calls. The satisfaction alarm recomputes rating scores from tagged
 * unit counts and then every unit's satisfaction. Player-driven creation and destruction refresh
 * scores at once and flag the dock tracker when a dock is involved; only the score is saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Music;
using Game.Services;
using Game.Services.Settings;
using Game.Session;
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Entities.Components;
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;
using Game.Systems.Events;
using Game.Session.Sim;
using Game.Systems;
using Game.UI.Popups;
using Game.Util;
using MideTra.Math;
using MideTra.Util;
using UnityEngine;

namespace Game.Session.Sim
{
	public class BusinessManager : SubManager<SimManager>, ISaveLoadProvider
	{
		public TowerScore score;
		
		/// <summary>
		/// Snapshot built by GetDailyUnitStats over all cached units; the age is in whole days,
		/// rounded down.
		/// </summary>
		public struct DailyUnitStats
		{
			public int oldestUnitAge;
			public int countHappy;
			public int countVeryHappy;
		}
		
		// more or less rate relative to mood update - less often is more performant
		private const float MONEY_UPDATE_HOUR = 0.01f;
		private const float SATISFACTION_UPDATE_HOUR = 1f;
		
		/// <summary>
		/// Fired around each daily money pass, so subscribers see the player's cash before and
		/// after the day's bookings.
		/// </summary>
		public Listeners BeforeDailyRevUpdate;
		public Listeners AfterDailyRevUpdate;
		public Listeners OnTowerScoresUpdated;
		
		public DockTracker docks;

		private AlarmId _moneyAlarm;
		private AlarmId _satAlarm;
		
		/// <summary>
		/// Day number of the last money pass, or -1 if none has run this session. It is not saved,
		/// so the double-charge guard starts fresh after a load.
		/// </summary>
		private int _lastMoneyUpdateDay = -1;
		
		public BusinessManager() {}

		/// <summary>
		/// Listeners and the dock tracker are created before the handlers are registered, because
		/// OnClockTick uses docks and the score updates invoke OnTowerScoresUpdated.
		/// </summary>
		public void Initialize(SimManager sim)
		{
			score = new TowerScore();
			
			docks = new DockTracker();
			docks.Initialize();
			
			BeforeDailyRevUpdate = new Listeners();
			AfterDailyRevUpdate = new Listeners();
			OnTowerScoresUpdated = new Listeners();

			Game.ctx.clock.onClockTick.Add(OnClockTick);

			Game.ctx.events.AddListener(GameEventType.EntityAfterCreatedByPlayer, OnAfterCreated);
			Game.ctx.events.AddListener(GameEventType.EntityBeforeDestroyedByPlayer, OnBeforeDestroyed);
			Game.ctx.events.AddListener(GameEventType.EntityAfterDestroyedByPlayer, OnAfterDestroyed);
			Game.ctx.events.AddListener(GameEventType.EntityConstructionFinish, OnConstructionFinish);
			Game.ctx.events.AddListener(GameEventType.GameStartedWithoutLoading, OnFinishedWithoutLoading);
			Game.ctx.events.AddListener(GameEventType.GameStartedFinishedLoading, OnFinishedLoading);
			Game.ctx.events.AddListener(GameEventType.GoldenAgeChanged, OnGoldenAgeChanged);
			
			_moneyAlarm = Game.ctx.clock.ScheduleDailyAlarm(MONEY_UPDATE_HOUR, DoDailyMoneyUpdate);
			_satAlarm = Game.ctx.clock.ScheduleDailyAlarm(SATISFACTION_UPDATE_HOUR, DoDailySatisfactionUpdate);
		}

		/// <summary>
		/// Alarms, event listeners and the tick hook are removed before docks and score are set to
		/// null, because those handlers use both.
		/// </summary>
		public void Release()
		{
			Game.ctx.clock.UnscheduleDailyAlarm(ref _moneyAlarm);
			Game.ctx.clock.UnscheduleDailyAlarm(ref _satAlarm);
			
			Game.ctx.events.RemoveListener(GameEventType.GoldenAgeChanged, OnGoldenAgeChanged);
			Game.ctx.events.RemoveListener(GameEventType.GameStartedFinishedLoading, OnFinishedLoading);
			Game.ctx.events.RemoveListener(GameEventType.GameStartedWithoutLoading, OnFinishedWithoutLoading);
			Game.ctx.events.RemoveListener(GameEventType.EntityConstructionFinish, OnConstructionFinish);
			Game.ctx.events.RemoveListener(GameEventType.EntityAfterCreatedByPlayer, OnAfterCreated);
			Game.ctx.events.RemoveListener(GameEventType.EntityBeforeDestroyedByPlayer, OnBeforeDestroyed);
			Game.ctx.events.RemoveListener(GameEventType.EntityAfterDestroyedByPlayer, OnAfterDestroyed);

			Game.ctx.clock.onClockTick.Remove(OnClockTick);

			OnTowerScoresUpdated.Clear();
			AfterDailyRevUpdate.Clear();
			BeforeDailyRevUpdate.Clear();

			docks.Release();
			docks = null;

			score = null;
		}

		private void OnFinishedWithoutLoading(GameEvent gev)
		{
			MaybeProcessUnlimitedMode(true);
		}
		
		/// <summary>
		/// The loaded path also re-rolls tutorial names and flags docks for a refresh; the
		/// fresh-start path only tops up unlimited mode.
		/// </summary>
		private void OnFinishedLoading(GameEvent gev)
		{
			MaybeProcessUnlimitedMode(true);
			RandomizeNamesInTutorial();
			docks.MarkDirty();
		}

		private void OnGoldenAgeChanged(GameEvent gev)
		{
			// need to update everyone's happiness because the effective happiness threshold changed
			UpdateAllUnitsSatisfaction();
		}

		/// <summary>
		/// Runs only in a tutorial or a scenario started from a file. The RNG seed is a hash of the
		/// scenario seed mixed with a fixed constant, so the same scenario always gets the same
		/// names. Units without unit data or an instance are skipped.
		/// </summary>
		private void RandomizeNamesInTutorial()
		{
			bool istutorial = Game.serv.tutorial.IsAnyRunning;
			bool casfile = Game.serv.scenarios.sessionType == ScenarioService.Type.StartedFromFile;
			if (istutorial || casfile)
			{
				var seed = IdentityComponent.Hash(Game.ctx.scenario.rngseed ^ 0xFFFF);
				IRandom rng = new Xorshift();
				rng.Init(seed);
				foreach (var e in Game.ctx.entityman.GetCachedUnitEntitiesUnsafe().Values)
				{
					if (e.data.unit != null && e.data.unit.instance != null)
					{
						e.data.unit.instance.ForceRandomizeName(e.config.unit, rng);
					}
				}
			}
		}

		private void OnClockTick(float previous, float current)
		{
			docks.Update();
		}

		/// <summary>
		/// The unlimited-mode top-up runs after every charge, so an unlimited scenario is refilled
		/// after the day's costs rather than before them.
		/// </summary>
		private void DoDailyMoneyUpdate()
		{
			// safety code - protect against double-charging in case of clock issues
			var day = Game.ctx.clock.currentDayNumber;
			if (day == _lastMoneyUpdateDay)
			{
				Logger.Warning("Double spend detected and skipped");
				return;
			}
			_lastMoneyUpdateDay = day;
			
			BeforeDailyRevUpdate.Invoke();
			
			CalculateAllUnitRevsAndOpx();
			CalculateAllLoans();
			CalculateUtilitiesOpx();
			MaybeProcessUnlimitedMode(false);
			
			AfterDailyRevUpdate.Invoke();
			Game.serv.achievements.OnAfterDailyMoneyUpdate();
		}
		
		private void DoDailySatisfactionUpdate()
		{
			// note: this is also updated on entity create/destroy to do a responsive "popin/out" effect
			UpdateTowerScoreGoals();
			
			// update all unit happiness and revenue
			UpdateAllUnitsSatisfaction();
		}

		/// <summary>
		/// Only creation passes onmovein, so achievements hear about the new entity's id once its
		/// scores have been recomputed.
		/// </summary>
		private void OnAfterCreated(GameEvent gev)
		{
			UpdateTowerScoreGoals(true, gev.eid);
			MaybeScheduleRefreshIfThisWasADock(gev);
		}

		/// <summary>
		/// The dock check runs before destruction, while Find can still resolve the entity's
		/// config.
		/// </summary>
		private void OnBeforeDestroyed(GameEvent gev)
		{
			MaybeScheduleRefreshIfThisWasADock(gev);
		}

		private void OnAfterDestroyed(GameEvent gev)
		{
			// note: this is also updated on entity create/destroy to do a responsive "popin/out" effect
			UpdateTowerScoreGoals();
		}
		
		private void OnConstructionFinish(GameEvent gev)
		{
			MaybeScheduleRefreshIfThisWasADock(gev);
		}

		/// <summary>
		/// Unknown ids and entities without dock config are ignored, and the tracker is only
		/// flagged dirty here. The actual refresh is left to docks.Update on the clock tick.
		/// </summary>
		private void MaybeScheduleRefreshIfThisWasADock(GameEvent gev)
		{
			var e = Game.ctx.entityman.Find(gev.eid);
			if ((e != null) && (e.config.dock != null))
			{
				docks.MarkDirty();
			}
		}
		
		/// <summary>
		/// Static scratch list reused by FindVendingMachine to avoid a new allocation per search.
		/// It is cleared after each use, so calls must not overlap.
		/// </summary>
		private static List<Entity> tmp_vending = new List<Entity>();

		/// <summary>
		/// Tops each resource up to the cheat amount and never lowers it. For example, cash 300
		/// with a cheat value of 1000 adds 700, while cash 1500 adds nothing. Prestige, buzz and
		/// favor deltas are truncated to int.
		/// </summary>
		private void MaybeProcessUnlimitedMode(bool startup)
		{
			if (!Game.ctx.scenario.unlimited)
			{
				return;
			}

			var player = Game.ctx.sim.player;
			var unlcheat = Game.serv.globals.settings.cheats.unlimited;

			Money curCash = player.cash;
			Money deltaCash = unlcheat.cash - curCash;
			if (deltaCash > 0)
			{
				player.DoAddBatch(deltaCash,  Reason.OtherOneTimeRevenue, 0);
			}
			
			int curPrestige = (int)Game.ctx.sim.prestige.GetPrestigeCurrent();
			int deltaPrestige = (int)(unlcheat.prestige - curPrestige);
			if (deltaPrestige > 0)
			{
				Game.ctx.sim.prestige.ApplyPrestigeGrant(deltaPrestige);
			}
			
			int curBuzz = player.GetTokens(TokenType.Buzz);
			int deltaBuzz = (int)(unlcheat.buzz - curBuzz);
			if (deltaBuzz > 0)
			{
				player.IncrementTokens(TokenType.Buzz, deltaBuzz);
			}
			
			int curFavors = player.GetTokens(TokenType.Favors);
			int deltaFavors = (int)(unlcheat.influence - curFavors);
			if (deltaFavors > 0)
			{
				player.IncrementTokens(TokenType.Favors, deltaFavors);
			}
		}

		/// <summary>
		/// Each tag with a positive configured weight adds weight × (ln(unitcount) + 1). For
		/// example, weight 2 with 1 unit adds 2, and with 10 units adds 2 × (2.303 + 1) ≈ 6.6, so
		/// growth slows as counts rise. Tags with no weight, or no cached set, add nothing, and a
		/// tag listed twice counts twice.
		/// </summary>
		private float ScoreEntitiesWithTags(TagList tags)
		{
			Dictionary<string, float> tagscores = Game.serv.globals.settings.tags.all;
			EntityManager entityman = Game.ctx.entityman;
			float total = 0f;
			for (int i = 0, count = tags.Count; i < count; i++)
			{
				string tag = tags[i];
				float tagscore = tagscores.FindOrDefault(tag, 0f);
				if (tagscore > 0f)
				{
					HashSet<Entity> units = entityman.GetCachedUnitsByTagUnsafe(tags[i]);
					if (units != null)
					{
						float unitcount = units.Count;
						total += tagscore * (Mathf.Log(unitcount) + 1f);
					}
				}
			}
			return total;
		}

		// Upon cached entity count change, to update the satisfaction score of all units
		private void UpdateTowerScoreGoals(bool onmovein = false, int eid = 0)
		{
			// Each rating definition overwrites its entry in score.scores by id before the
			// listeners are told.
			foreach (var def in Game.serv.globals.settings.economy.ratings)
			{
				float score = ScoreEntitiesWithTags(def.tags);
				this.score.scores[def.id] = score;
			}
			OnTowerScoresUpdated.Invoke();

			if (onmovein)
			{
				Game.serv.achievements.OnAfterMoveInScoresUpdate(eid);
			}
		}
		
		private void UpdateAllUnitsSatisfaction()
		{
			foreach (var unit in Game.ctx.entityman.GetCachedUnitEntitiesUnsafe().Values)
			{
				unit.components.unit.UpdateSatisfaction(false);
			}
		}
		
		/// <summary>
		/// Only units whose placement no longer needs building pay rent or operating expenses, and
		/// zero amounts are not booked. Service income logs are rotated for every unit with a
		/// service component, built or not.
		/// </summary>
		private void CalculateAllUnitRevsAndOpx()
		{
			var player = Game.ctx.sim.player;
			foreach (var entity in Game.ctx.entityman.GetCachedUnitEntitiesUnsafe().Values)
			{
				var built = !entity.components.placement.NeedsToBeBuilt();
				if (built)
				{
					var contracted = entity.components.unit.GetRentContractualActuallyPaid();
					var opx = entity.components.unit.GetOperatingExpenses();
					if (contracted != 0)
					{
						player.DoAddBatch(contracted, Reason.RentIncome, entity.id);
					}
					if (opx != 0)
					{
						player.DoAddBatch(opx, Reason.OtherOpx, entity.id);
					}
				}
				if (entity.components.service != null)
				{
					entity.components.service.RotateIncomeLogs();
				}
			}
		}

		/// <summary>
		/// Loan bookkeeping is done by the economy; this only posts the combined result as one
		/// player entry when it is non-zero.
		/// </summary>
		private void CalculateAllLoans()
		{
			var payments = Game.ctx.sim.economy.PerformAllLoanPayments();
			if (payments != 0)
			{
				Game.ctx.sim.player.DoAdd(payments, Reason.LoanPayments);
			}
		}
		
		/// <summary>
		/// Sums utility expenses over units with a closet component and posts them as one entry,
		/// even when the total is zero.
		/// </summary>
		private void CalculateUtilitiesOpx()
		{
			var totalUtils = new Money();
			foreach (var entity in Game.ctx.entityman.GetCachedUnitEntitiesUnsafe())
			{
				if (entity.Value.components.closet != null)
				{
					totalUtils += entity.Value.components.closet.GetUtilitiesOpx();
				}
			}
			Game.ctx.sim.player.DoAdd(totalUtils, Reason.Utilities);
		}

		/// <summary>
		/// The peep's grid row selects the floor. Without a grid position there is no result, and
		/// only entities on that floor with vending config are considered.
		/// </summary>
		public Entity FindVendingMachine(Entity peep)
		{
			var pos = peep.components.placement.GetGridPosition(true);
			if (pos == null) return null;

			Entity match = null;
			Game.ctx.board.grid.CollectFloorEntities(pos.Value.y, e => e.config.vending != null, tmp_vending);
			match = FindVendingMatch(tmp_vending, peep, pos.Value);
			tmp_vending.Clear();
			return match;
		}
		
		/// <summary>
		/// Candidates are shuffled with the peep's own RNG, and the first one within its own
		/// maxdistance of the peep's column wins, so the nearest machine is not preferred. For
		/// example, a peep at x=10 skips a machine at x=14 with maxdistance 3.
		/// </summary>
		private Entity FindVendingMatch(List<Entity> vending, Entity peep, GridPos pos)
		{
			// shuffle for the sake of randomness and mutating any one to allow multiple vending machines close by
			peep.data.ident.rng.Shuffle(vending);
			for (int j = 0; j < vending.Count; j++)
			{
				var vender = vending[j];
				var dist = System.Math.Abs(pos.x-vender.components.placement.GetGridPosition().x);
				var maxdist = vender.config.vending.maxdistance.Evaluate();
				if (dist > maxdist)
				{
					continue;
				}
				return vender;
			}
			return null;
		}

		/// <summary>
		/// A unit is counted in each bucket whose threshold its current satisfaction meets.
		/// </summary>
		public DailyUnitStats GetDailyUnitStats()
		{
			var stats = new DailyUnitStats();
			var entities = Game.ctx.entityman.GetCachedUnitEntitiesUnsafe().Values;
			foreach (var e in entities)
			{
				var happiness = e.data.unit.satvalue.current;
				if (happiness >= PeepConstants.HappinessOk)
				{
					stats.countHappy++;
				}
				if (happiness >= PeepConstants.HappinessGood)
				{
					stats.countVeryHappy++;
				}
				
				int age = (int)Math.Floor(e.data.unit.GetUnitAgeInDays());
				if (age > stats.oldestUnitAge)
				{
					stats.oldestUnitAge = age;
				}
			}

			return stats;
		}

		/// <summary>
		/// Break-even services count as profitable, because the test is a fraction of 0 or more.
		/// </summary>
		public int GetProfitableServiceCount(ScoringType type)
		{
			int total =
				Game.ctx.entityman.GetCachedUnitEntitiesUnsafe().Values
					.Where(e => e != null && e.config.service != null && e.config.service.servicetype == type &&
								e.components.service.CalculateProfitabilityFraction() >= 0f)
					.Count();

			return total;
		}
		
		public Hashtable Save()
		{
			Hashtable data = new Hashtable();

			data["score"] = Game.serv.serializer.Serialize(score, false);

			return data;
		}

		/// <summary>
		/// The loaded score replaces the whole current score object through the callback.
		/// </summary>
		public void Load(Hashtable data)
		{
			SaveLoadUtils.DeserializeSingleKey<TowerScore>(data, "score", delegate(TowerScore score)
			{
				this.score = score;
			});
		}
	}
}
