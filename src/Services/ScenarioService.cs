/*
 * Scenarios and their medals. Starts a scenario from its file (a save in StreamingAssets, named
 * by the definition's filename) or from scratch (a new game with the scenario's starting values),
 * remembers how the current session was started (sessionType, decided when its managers start)
 * and, once the session is up, tells listeners that a scenario game started or was loaded.
 * Medals won are kept across games in the player's progress file.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Screens;
using Game.Services.Screens;
using Game.Services.Settings;
using Game.Session;
using Game.Systems;
using Game.Util;
using MideTra.Util;

namespace Game.Services
{
	public class ScenarioService : MideTra.Services.IService
	{
		public enum Type
		{
			NewGame,			// a sandbox game made in the new game menu
			StartedFromScratch,	// a scenario begun on an empty lot with its starting values
			StartedFromFile,	// a scenario begun from its file
			ContinuedFromFile	// any saved game loaded (scenario, sandbox or tutorial)
		}

		public Type sessionType { get; private set; }

		/// <summary>
		/// Invoked when a scenario session has finished starting, with how it was started.
		/// </summary>
		public Listeners<Type, ScenarioDefinition> OnScenarioGameStartedOrLoaded { get; private set; }

		public ScenarioSettings settings
		{
			get { return Game.serv.globals.settings.scenarios; }
		}

		private Type? _pending;

		public void Initialize()
		{
			OnScenarioGameStartedOrLoaded = new Listeners<Type, ScenarioDefinition>();
			sessionType = Type.NewGame;
			_pending = null;
			Game.serv.screens.OnSessionEvent.Add(OnSessionEvent);
		}

		public void Release()
		{
			Game.serv.screens.OnSessionEvent.Remove(OnSessionEvent);
			OnScenarioGameStartedOrLoaded.Clear();
		}

		private void OnSessionEvent(GameScreenService.SessionEvent evt)
		{
			switch (evt)
			{
				case GameScreenService.SessionEvent.ContextManagersInitStarting:
					sessionType = _pending ?? (Game.ctx.loading ? Type.ContinuedFromFile : Type.NewGame);
					_pending = null;
					break;
				case GameScreenService.SessionEvent.ContextManagersInitCompleted:
					var def = GetCurrentScenarioDefinition();
					if (def != null)
					{
						OnScenarioGameStartedOrLoaded.Invoke(sessionType, def);
					}
					break;
			}
		}

		// definitions .............................

		public ScenarioDefinition GetScenarioDefinition(string scenarioid)
		{
			return scenarioid == null ? null : settings.FindScenario(scenarioid);
		}

		public string GetCurrentScenarioIdOrNull()
		{
			return (Game.ctx != null && Game.ctx.scenario != null) ? Game.ctx.scenario.scenarioid : null;
		}

		public ScenarioDefinition GetCurrentScenarioDefinition()
		{
			return GetScenarioDefinition(GetCurrentScenarioIdOrNull());
		}

		public bool DoesCurrentScenarioMatchTags(TagList tags)
		{
			var def = GetCurrentScenarioDefinition();
			if (def == null || tags == null)
			{
				return false;
			}
			return new TagList(def.tags).ContainsAtLeastOneOf(tags);
		}

		// medals ..................................

		public List<MedalDefinition> GetMedalDefinitions(string scenarioid)
		{
			var def = GetScenarioDefinition(scenarioid);
			return def != null ? def.medals : null;
		}

		public List<MedalDefinition> GetCurrentScenarioMedalDefinitions()
		{
			return GetMedalDefinitions(GetCurrentScenarioIdOrNull()) ?? new List<MedalDefinition>();
		}

		public bool CurrentScenarioHasMedals()
		{
			var medals = GetMedalDefinitions(GetCurrentScenarioIdOrNull());
			return medals != null && medals.Count > 0;
		}

		public MedalDefinition GetMedalDefinition(string scenarioid, string medalid)
		{
			var medals = GetMedalDefinitions(scenarioid);
			return medals != null ? medals.Find(m => m.id == medalid) : null;
		}

		public MedalDefinition GetMedalDefinition(string scenarioid, int level)
		{
			var medals = GetMedalDefinitions(scenarioid);
			return medals != null ? medals.Find(m => m.level == level) : null;
		}

		public bool GetGlobalMedalAchieved(MedalDefinition def)
		{
			return DictionaryUtil.FindOrDefault(Game.serv.saveload.player.progress.medals, def.id, false);
		}

		public void SetGlobalMedalAchieved(MedalDefinition def)
		{
			Game.serv.saveload.player.progress.medals[def.id] = true;
			Game.serv.saveload.player.SaveProgress();
		}

		/// <summary>
		/// The player's medal records themselves (medal id to won), not a copy.
		/// </summary>
		public Dictionary<string, bool> GetAllGlobalMedalAchievedUnsafe()
		{
			return Game.serv.saveload.player.progress.medals;
		}

		public void ClearAllGlobalMedalAchieved()
		{
			Game.serv.saveload.player.progress.medals.Clear();
			Game.serv.saveload.player.SaveProgress();
		}

		/// <summary>
		/// Cheat: completes the first medal still being tracked in this session.
		/// </summary>
		public void DebugGrantNextMedal()
		{
			if (Game.ctx == null || Game.ctx.medals == null)
			{
				return;
			}
			foreach (var def in GetCurrentScenarioMedalDefinitions())
			{
				if (Game.ctx.medals.IsMedalActiveInScenario(def.id))
				{
					Game.ctx.medals.RegisterMedalComplete(def.id);
					return;
				}
			}
		}

		// starting ................................

		/// <summary>
		/// The id of a scenario's own save, the same every time, so its game can be continued.
		/// </summary>
		public string GenerateScenarioAutosaveID(string scenarioid)
		{
			return Game.serv.saveload.NormalizeSaveID("scenario-" + scenarioid);
		}

		public void StartScenarioFromFile(string scenarioid)
		{
			var def = GetScenarioDefinition(scenarioid);
			if (def == null)
			{
				Logger.Warning("Unknown scenario: " + scenarioid);
				return;
			}
			SteamingAssetsUtil.LoadAndParseSION(def.filename, data =>
			{
				var scenario = (data != null) ? data["scenario"] as Hashtable : null;
				if (scenario == null)
				{
					Logger.Error("Scenario file has no scenario entry: " + def.filename);
					return;
				}
				// the file's session belongs to this scenario, whatever the file says
				scenario["scenarioid"] = def.id;
				_pending = Type.StartedFromFile;
				Game.serv.screens.Push(new GSLoadGame(data));
			});
		}

		public void StartScenarioFromScratch(string scenarioid)
		{
			var def = GetScenarioDefinition(scenarioid);
			if (def == null)
			{
				Logger.Warning("Unknown scenario: " + scenarioid);
				return;
			}
			var boards = Game.serv.globals.settings.newgame.boards;
			var board = boards.Find(b => b.defaultChoice) ?? boards[0];
			uint seed = (uint)UnityEngine.Random.Range(1, int.MaxValue);
			var config = ScenarioConfig.MakeForScenario(def, board.def, Loc.Get(def.locname), seed);
			_pending = Type.StartedFromScratch;
			Game.serv.screens.Push(new GSStartSession(config));
		}
	}
}
