/*
 * Runs one game session: Initialize fills this object's manager members and lists them, and
 * StartInitializeManagers then queues ordered steps on the sequencer. Those steps initialize each
 * manager, load each saved member that has data, notify load observers, and finally mark the
 * session ready and close the loading popup. SessionInitStatus is shared by these steps and drives
 * the popup's percentage. Update runs only once initialization has finished, and Release tears the
 * managers down in reverse order. Saving gathers member data plus the serialized scenario, and
 * autosave briefly pauses the clock, saves with a screenshot, and then resumes or returns to the
 * main menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MideTra.Serializer;
using Game.AI;
using Game.Screens;
using Game.Services;
using Game.Services.Filesystem;
using Game.Services.Screens;
using Game.Session.Assets;
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Quests;
using Game.Session.Sim;
using Game.Systems.Events;
using Game.UI.Popups;
using Game.UI.Session;
using Game.UI.Session.HUD;
using Game.Util;

namespace Game.Session
{
    /// Holder of initialization status. Sequencer initializes this.
    public class SessionInitStatus
    {
        // Are we resuming a game from a save?
        public bool loading = false;
        /// <summary>
        /// target is how many steps the current phase expects, and sofar is how many have
        /// completed.
        /// </summary>
        public int target = 0;
        public int sofar = 0;

        // normalized progress done so far
        public float progress { get { return target == 0 ? 1 : (float)sofar / (float)target; } }
        /// <summary>
        /// Starts a new phase with a zeroed count; for example, with target 12 and three Advance
        /// calls, progress is 0.25, while target 0 reports 1.
        /// </summary>
        public void Reset(bool loading, int target)
        {
            this.loading = loading;
            this.target = target;
            this.sofar = 0;
        }
        public void Advance()
        {
            sofar++;
        }
        public string GetStatus()
        {
            // The loading flag only picks which localized text wraps the percentage.
            string locKey = (loading ? "hud.loadingfile" : "hud.loading");
            return Loc.Get(locKey, "percent", Loc.Percentage(progress));
        }
    }

    // Holder of session-related initialization.
    // Session in the game context represets a single 'game' that will be saved and loaded.
    public class SessionContext
    {
        /// <summary>
        /// Set in Initialize and read when the session finishes starting, to choose which
        /// game-started event to send.
        /// </summary>
        public bool loading { get; private set; }

        // Config loaded from scenario data or savegame data
        public ScenarioConfig scenario;

        // Context-dependent systems.
        public EventBus events;
        public GameClock clock;
        public MaterialManager materials;
        public LayoutManager layouts;
        public EntityManager entityman;
        public BoardManager board;
        public ScheduleManager schedule;
        public GoalTracker goal;
        public SimManager sim;
        public QuestManager quest;
        public MedalManager medals;
        public BackdropManager backdrop;
        public HUDManager hud;
        public StartupLevelGenerator levelgen;
        public KeyboardShortcutManager debug;
        public SfxManager sfx;

        /// <summary>
        /// Reset once for the manager phase and again for the data-load phase, so the popup counts
        /// from zero in each phase.
        /// </summary>
        SessionInitStatus _initStatus = new SessionInitStatus();

        /// <summary>
        /// Fixes the order of initialization and updates, and the reverse order of release; it is
        /// null before Initialize and after Release.
        /// </summary>
        List<BaseManager> _all = null;
        bool _initializationFinished = false;

        /// <summary>
        /// A scenario without an id is treated as sandbox, for stats logging.
        /// </summary>
        public bool IsSandboxSession { get { return scenario.scenarioid == null; } }

        public SessionContext()
        {
        }

        // Sets up context, creating all manager instances
        public void Initialize(ScenarioConfig scenario, bool loading)
        {
            this.scenario = scenario;
            this.loading = loading;
            _initializationFinished = false;

            _initStatus.Reset(false, 0);

            // Populates this object's BaseManager-typed members, then collects them into _all in
            // the order the reflection helper returns.
            TypeUtils.MakeMemberInstances<BaseManager>(this);

            _all = TypeUtils.GetMemberInstances<BaseManager>(this);
        }

        // Actually initializes the instance. Sequences up load functions.
        public void StartInitializeManagers(SaveFile savefile, Action onCompletion)
        {
            // Hidden again in FinishedInitializingAndLoadingManagers, or in Release if the session
            // ends first.
            LoadingPopup.MakeAndShow();

            Game.serv.screens.OnSessionChange(GameScreenService.SessionEvent.ContextManagersInitStarting);

            Game.serv.sequencer.Add(() =>
            {
                // Queued rather than run now, so the reset happens in sequence right before the
                // manager steps it counts.
                _initStatus.Reset(false, _all.Count);
            });

            foreach(var mgr in _all)
            {
                SequenceManagerInit(mgr);
            }

            if(savefile != null)
            {
                // Which providers to load is decided now, while the loads themselves run later in
                // the sequence.
                var providers = GetSaveLoadProviders(savefile.data);
                Game.serv.sequencer.Add(() =>
                {
                    _initStatus.Reset(true, providers.Count);
                });

                foreach(var pair in providers)
                {
                    SequenceDataLoad(pair.i1, pair.i2, savefile.data);
                }

                Game.serv.sequencer.Add(() =>
                {
                        // Queued after every provider's load, so observers see fully restored
                        // state.
                        SaveLoadUtils.ForEachOfType<ISaveLoadObserver>(this, (member, provider) =>
                        {
                        provider.OnAfterLoad();
                    });
                });
            }

            Game.serv.sequencer.Add(() =>
            {
                // The last queued step; onCompletion runs only after the session is marked
                // initialized.
                Game.ctx.FinishedInitializingAndLoadingManagers();
                onCompletion();
            });
        }

        /// <summary>
        /// Pairs each ISaveLoadProvider member with its current value, skipping members whose name
        /// is not a key in the save data, so those keep only their Initialize state.
        /// </summary>
        List<global::Game.Util.Tuple<System.Reflection.MemberInfo, ISaveLoadProvider>> GetSaveLoadProviders(Hashtable data)
        {
            var list = new List<global::Game.Util.Tuple<System.Reflection.MemberInfo, ISaveLoadProvider>> ();

            var members = TypeUtils.GetMembersByType<ISaveLoadProvider>(this);
            foreach(var member in members)
            {
                if (data.ContainsKey(member.Name))
                {
                    ISaveLoadProvider provider = TypeUtils.GetValue(member, this) as ISaveLoadProvider;
                    list.Add(global::Game.Util.Tuple<System.Reflection.MemberInfo, ISaveLoadProvider>.Make(member, provider));
                }
            }

            return list;
        }

        void SequenceManagerInit(BaseManager mgr)
        {
            // Each manager gets its own step, so the popup can update between managers.
            Game.serv.sequencer.Add(() =>
            {
                mgr.Initialize(this);
                UpdateProgress();
            });
        }

        void SequenceDataLoad(System.Reflection.MemberInfo member, ISaveLoadProvider provider, Hashtable data)
        {
            Game.serv.sequencer.Add(() =>
                {
                    // Save data is keyed by member name, the same key GetSaveLoadProviders
                    // checked.
                    Hashtable memberData = data[member.Name] as Hashtable;
                    provider.Load(memberData);
                    UpdateProgress();
                });
        }

        void UpdateProgress()
        {
            _initStatus.Advance();

            // Progress is still counted when no popup exists.
            if(LoadingPopup.instance != null)
                LoadingPopup.instance.UpdateProgress(_initStatus.progress, _initStatus.GetStatus());
        }

        public void FinishedInitializingAndLoadingManagers()
        {
            // Setting this flag is what lets Update start driving the managers.
            _initializationFinished = true;

            if (loading)
                Game.ctx.events.SendImmediate(GameEventType.GameStartedFinishedLoading);
            else
                Game.ctx.events.SendImmediate(GameEventType.GameStartedWithoutLoading);

            Game.serv.screens.OnSessionChange(GameScreenService.SessionEvent.ContextManagersInitCompleted);

            // Tutorials log neither start nor end; Release applies the same check.
            if (!scenario.tutorial)
            {
                if (IsSandboxSession)
                {
                    Game.serv.stats.LogLevelStart("sandbox", "unlimited", scenario.unlimited);
                }
                else
                {
                    Game.serv.stats.LogLevelStart(scenario.scenarioid);
                }
            }

            LoadingPopup.HideAndDestroy();
        }

        // Release all manager instances, and unloads context-specific resources
        public void Release()
        {
            Game.serv.screens.OnSessionChange(GameScreenService.SessionEvent.ContextManagersReleaseStarting);

            if (!scenario.tutorial)
            {
                Game.serv.stats.LogLevelEnd(IsSandboxSession ? "sandbox" : scenario.scenarioid);
            }

            // Runs before any manager is released.
            board.ClearGameBoardOnShutdown ();

            _initializationFinished = false;
            _initStatus.Reset(false, 0);

            // reverse release order
            _all.Reverse();
            // _all is reversed in place, which is harmless because it is cleared and dropped right
            // after.
            _all.ForEach(mgr => mgr.Release());
            _all.Clear();
            _all = null;

            Game.serv.screens.OnSessionChange(GameScreenService.SessionEvent.ContextManagersReleaseCompleted);

            // Clears the manager members once they are released; a new Initialize is needed before
            // reuse.
            TypeUtils.RemoveMemberInstances<BaseManager>(this);
            scenario = null;

            // Covers a release that happens while startup is still sequencing.
            if (global::Game.UI.Popups.LoadingPopup.showing)
            {
                global::Game.UI.Popups.LoadingPopup.HideAndDestroy();
            }
        }

        public bool Initialized { get { return _initializationFinished; } }

        // Updates all manager instances
        public void Update()
        {
            // Also returns after Release, since the flag is cleared before _all is set to null.
            if (!_initializationFinished)
                return;

            for (int i = 0, count = _all.Count; i < count; i++)
            {
                _all[i].Update();
            }
        }

        public SaveFile CreateSaveFile(string id)
        {
            // Observers get to prepare their state before members are collected.
            SaveLoadUtils.ForEachOfType<ISaveLoadObserver>(this, (member, provider) =>
                {
                    provider.OnBeforeSave();
                });

            var saveMembers = SaveLoadUtils.SaveMembersByName(this);
            // Stored under the "scenario" key, which LoadConfig reads back.
            saveMembers["scenario"] = Game.serv.serializer.Serialize(this.scenario, false);
            return new SaveFile(id, saveMembers);
        }

        public ScenarioConfig LoadConfig(Hashtable data)
        {
            return Game.serv.serializer.Deserialize<ScenarioConfig>(data["scenario"]);
        }

        public bool CanAutosaveGame
        {
            get
            {
                return !Game.serv.tutorial.IsAnyRunning;
            }
        }

        /// <summary>
        /// The pause is keyed by this object, so Unpause lifts only the autosave's own pause.
        /// </summary>
        static object AUTOSAVE_SENTINEL = new object();
        public void AutosaveGameAndMaybeQuit(bool quitting)
        {
            if (!CanAutosaveGame)
            {
                Logger.Warning("Autosave not available during the tutorial named " + Game.serv.tutorial.CurrentRunningId);
                return;
            }

            string id = SaveLoadUtils.GenerateAutosaveID(scenario);
            if (id == null)
            {
                Logger.Warning("Unable to find a valid autosave file name?!");
                // Falls back to a fixed name so the save still happens.
                id = "autosave";
            }

            if (quitting)
            {
                // When quitting, the save runs at once with no ticker or delay.
                AutosaveHelper(id, quitting);
            }
            else
            {
                // show the ticker, but wait briefly before actually saving so that the user can see something happened
                Game.ctx.hud.tickers.Add(new TickerEntryText(Loc.Get("ui.options.autosave.ticker", "filename", id), 2f));

                this.clock.Pause(AUTOSAVE_SENTINEL);
                // The 0.3 s wait lets the ticker appear before saving; the clock stays paused
                // until AutosaveHelper unpauses it.
                TimerUtil.RunAfterTime(() =>
                    {
                        AutosaveHelper(id, quitting);
                    }, 0.3f);
            }
        }

        public bool IsAutosaving { get; private set; }
        void AutosaveHelper(string id, bool quitting)
        {
            // While this is true QuitGame refuses to act; the flag is cleared even if saving
            // throws, because the exception is caught.
            IsAutosaving = true;
            try
            {
                // An uninitialized session saves nothing, but the quit or unpause below still
                // runs.
                if (Initialized)
                {
                    var save = Game.ctx.CreateSaveFile(id);

                    // A 400x400 screenshot is stored alongside the save.
                    var screen = Game.serv.camera.TakeScreenshotForSavefile(400, 400);

                    Game.serv.saveload.SaveGame(save, screen);
                }
            }
            catch (Exception e)
            {
                Logger.Error("Autosave helper exception: " + e);
            }
            IsAutosaving = false;

            // Unpausing only on the non-quitting path matches the fact that the clock was paused
            // only on that path.
            if (quitting)
            {
                QuitGame();
            }
            else
            {
                this.clock.Unpause(AUTOSAVE_SENTINEL);
            }
        }

        // When the game is to be completely quit and destroyed
        public void QuitGame()
        {
            if (IsAutosaving)
            {
                Logger.Error("Tried to quit game in the middle of saving");
                return;
            }

            // pop off all of the intervening screens
            while (Game.serv.screens.Peek().GetType() != typeof(GSMainMenu))
            {
                // Pops screens until the main menu is on top.
                Game.serv.screens.Pop();
            }
        }

    }
}
