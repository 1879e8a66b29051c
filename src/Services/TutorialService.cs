/*
 * Loads the tutorial definitions at startup and then runs at most one tutorial at a time. Starting
 * a tutorial loads its save file and pushes a load-game screen. Once Update sees an initialized
 * session, it queues a script built from the tutorial's actions. While the tutorial runs, script
 * actions call the public show and hide methods, which keep each on-screen dialog, arrow,
 * highlight or mask in the shared context. Stopping hides the dialog, arrow and highlight, records
 * a successful completion in player progress, stops the remaining scripts and quits the session.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using MideTra.Services;

using Game.Session.Board;

using Game.AI;
using Game.Systems.Requirements;

using Game.Util;

namespace Game.Services
{
    public class TutorialSettings
    {
        public List<TutorialDefinition> tutorials;
        /// <summary>
        /// Returns the first definition with a matching id, or null when none matches. LINQ throws
        /// if the tutorial list itself is null.
        /// </summary>
        public TutorialDefinition Find(string id)
        {
            return tutorials.FirstOrDefault(def => def.id == id);
        }
    }
    public class TutorialDefinition
    {
        public string id;
        public string locname, locdesc, filename;
        public GameStateRequirements reqs = new GameStateRequirements(); // These must be satisfied for it to be available
        public GameStateRequirements visreqs = new GameStateRequirements(); // These must be satisfied for it to show up in the list at all
        public List<GameAction> actions; // Tutorial script
    }
    public class TutorialService : AbstractSender, IAsyncService, IUpdateService
    {
        // This module allows running and following an in-game-script to
        // show tutorial dialogues or arrows. It will NOT work in the MainMenu,
        // because that deals with UI and not its in-game correspondant.
        public class TutorialContext
        {
            /// <summary>
            /// Each field is null while that element is hidden. The IsShowing properties test these
            /// fields, and the Hide methods release the element and set the field back to null.
            /// </summary>
            public UI.Session.Tutorial.TutorialInfoDialog  dialog;
            public UI.Session.Tutorial.TutorialArrow arrow;
            public UI.Session.Tutorial.TutorialHighlight highlight;
            public UI.Session.Tutorial.TutorialMask mask;
        }
        #region Fields and Properties
        TutorialSettings _settings;
        /// <summary>
        /// Created in Initialize and advanced from Update every frame, so Update and Release both
        /// require Initialize to have run first.
        /// </summary>
        GameScriptQueue _queue;
        /// <summary>
        /// IsAnyRunning, IsRunning and CurrentRunningId all read this field, so it decides whether
        /// a new start is allowed.
        /// </summary>
        TutorialDefinition _current; // non-null if running
        public TutorialContext ctx { get; private set; }
        public TutorialSettings settings { get { return _settings; } }
        #endregion
        #region Base Functions
        /// <summary>
        /// Adds the tutorial namespaces to the serializer before loading, so they are available
        /// when the definitions file and later tutorial scripts are deserialized. Readiness is
        /// signalled only after the definitions file has been parsed, through OnLoaded and Done.
        /// </summary>
        public void Initialize()
        {
            Game.serv.serializer.AddImplicitNamespace("Game.Services.Tutorial", true);
            Game.serv.serializer.AddImplicitNamespace("Game.AI.Actions.Tutorial", true);
            ctx = new TutorialContext();
            _queue = new GameScriptQueue();
            _queue.Initialize(null);
            _queue.OnScriptStopped.Add(OnScriptFinished);
            Util.SteamingAssetsUtil.LoadAndParseSION("Tutorial/TutorialDefinitions", OnLoaded);
        }
        /// <summary>
        /// Clears the pending-start flag and the running tutorial, and detaches and releases the
        /// script queue. It leaves any dialog, arrow, highlight or mask in the context as it is.
        /// </summary>
        public void Release()
        {
            _settings = null;
            _notifyOnGameStarted = false;
            _current = null;
            _queue.OnScriptStopped.Remove(OnScriptFinished);
            _queue.Release();
            _queue = null;
        }
        private void OnLoaded(Hashtable data)
        {
            _settings = Game.serv.serializer.Deserialize<TutorialSettings>(data);
            Done();
        }
        private void Done()
        {
            Send();
        }
        public void Update()
        {
            // game ctx means a running, fully initialized session context
            // may happen as a result of either starting a new game or loading a save, mid-game
            if (_notifyOnGameStarted && Game.ctx != null && Game.ctx.Initialized)
            {
                OnGameStarted();
            }
            // The queue advances every frame, including the frame on which OnGameStarted has just
            // added a newly started tutorial's script.
            _queue.OnUpdate();
        }
        private void OnScriptFinished(GameScript script, bool success, object context)
        {
        }
        #endregion
        #region Public API
        // Tutorial functions

        // Check if ANY tutorial is running
        public bool IsAnyRunning { get { return _current != null; } }
        // Check if specific tutorial is running
        public bool IsRunning(string id) { return _current != null && _current.id == id; }
        // Get currently running tutorial's ID
        public string CurrentRunningId { get { return _current != null ? _current.id : null; } }
        // Start running script. Does nothing if there's a tutorial already running
        public void StartTutorial(string id)
        {
            // An unknown id only logs a warning, and nothing is started.
            var def = _settings.Find(id);
            if (def != null)
            {
                StartTutorial(def);
            }
            else
            {
                Logger.Warning("Invalid tutorial id: " + id);
            }
        }
        private void StartTutorial(TutorialDefinition def)
        {
            // Only one tutorial may run at a time. A second start logs a warning and returns, and
            // the first tutorial keeps running.
            if (IsAnyRunning)
            {
                Logger.Warning("Tried to start an already running tutorial");
                return;
            }
            // _current is set before the file finishes loading, so IsAnyRunning is already true
            // while the session loads, and a repeated start is refused during that time.
            _current = def;
            Game.serv.stats.LogTutorialStart(CurrentRunningId);
            SteamingAssetsUtil.LoadAndParseSION(def.filename, OnFileLoaded);
            // Actually started on OnFileLoaded
        }
        /// <summary>
        /// Requires both a running tutorial and an initialized session; otherwise it logs an error
        /// and changes nothing. The order of the steps matters: saving progress and logging stats
        /// read _current and CurrentRunningId, so both run before _current is cleared, and QuitGame
        /// comes last.
        /// </summary>
        public void StopTutorial(bool success)
        {
            if (!IsAnyRunning)
            {
                Logger.Error("Tried to stop a tutorial that is not running!");
                return;
            }
            if (Game.ctx == null || !Game.ctx.Initialized)
            {
                Logger.Error("Tutorial cannot be stopped when the game is not running");
                return;
            }
            // Stop graphics
            if (IsShowingInfo)
            {
                HideInfo();
            }
            if (IsShowingArrow)
            {
                HideArrow();
            }
            if (IsShowingHighlight)
            {
                HideHighlight();
            }
            // Save progress
            SaveTutorialCompletion(_current.id, success);

            Game.serv.stats.LogTutorialEnd(CurrentRunningId);
            // Stop any running script (could've also been stopped manually via circuits)
            if (!_queue.IsEmpty)
            {
                _queue.StopAllScripts(success, null);
                // Known Bug: calling this is not enough to stop the current running session!
                // Actions will still try to run on the game ctx
            }
            // Nullify and return to main menu
            _current = null;
            Game.ctx.QuitGame();
        }
        /// <summary>
        /// Failed runs return early and leave progress untouched. A success adds 1 to this id's
        /// entry in the player's tutorial progress and saves progress immediately.
        /// </summary>
        private void SaveTutorialCompletion(string id, bool success)
        {
            if (!success)
            {
                return;
            }
            var tutorial = Game.serv.saveload.player.progress.tutorials;
            DictionaryUtil.Increment(tutorial, id, 1);
            Game.serv.saveload.player.SaveProgress();
        }
        /// <summary>
        /// Compares the number of ids recorded in tutorial progress with the number of tutorials
        /// whose requirements are satisfied right now. For example, 3 recorded and 4 available
        /// returns false, while 4 recorded and 4 available returns true. A recorded id counts even
        /// if that tutorial's requirements are no longer satisfied.
        /// </summary>
        public bool AreAllAvailableTutorialsCompleted()
        {
            var numcompleted = Game.serv.saveload.player.progress.tutorials.Count;
            var numavailable = _settings.tutorials.Where(def => def.reqs.AllSatisfied()).Count();
            return numcompleted >= numavailable;
        }

        /// <summary>
        /// Set once a tutorial's save file launches a session. Update polls this flag until
        /// Game.ctx reports it is initialized, and OnGameStarted then clears it.
        /// </summary>
        private bool _notifyOnGameStarted = false;
        /// <summary>
        /// Proceeds only when the loaded data has a scenario table whose tutorial entry is true;
        /// otherwise it warns and returns without launching a session.
        /// </summary>
        private void OnFileLoaded(Hashtable data)
        {
            // Sanity checks
            var scenario = data["scenario"] as Hashtable;
            if (scenario == null || !scenario.ContainsKey("tutorial") || !((bool)scenario["tutorial"]))
            {
                Logger.Warning("You don't have a 'tutorial' entry in this save file. You probably forgot to manually fix it up after saving out. Again. Sigh.");
                _current = null;
                return;
            }
            // Launch session
            _notifyOnGameStarted = true;
            // The flag is set before the screen is pushed, so the next Update that finds an
            // initialized session queues the script. This covers both a new game and a loaded
            // save.
            Game.serv.screens.Push(new global::Game.Screens.GSLoadGame(data));
        }
        /// <summary>
        /// Clears the flag first, so each start queues its script only once. The script is built
        /// from the result of CloneActions rather than from the definition's own action list.
        /// </summary>
        private void OnGameStarted()
        {
            _notifyOnGameStarted = false;
            var actions = GameActionUtil.CloneActions(_current.actions);
            GameScript script = new GameScript(actions);
            _queue.Add(script);
        }
        /// <summary>
        /// Queues an additional script next to any script that is already running, without checking
        /// whether a tutorial is active.
        /// </summary>
        public void RunActions(List<GameAction> rawactions)
        {
            var actions = GameActionUtil.CloneActions(rawactions);
            GameScript script = new GameScript(actions);
            _queue.Add(script);
        }

        // Info messages

        public bool IsShowingInfo { get { return ctx.dialog != null; } }
        /// <summary>
        /// Passes the literal message and a null localization key. ShowInfo below is the same
        /// except that it passes a key and null text.
        /// </summary>
        public void ShowInfoMessage(UI.Session.Tutorial.TutorialInfoDialog.Type type, string message, bool blocking, string character)
        {
            ctx.dialog = new UI.Session.Tutorial.TutorialInfoDialog(type, null, message, blocking, character);
            ctx.dialog.Initialize();
            Game.serv.dialogs.ShowDialog(ctx.dialog);
        }
        public void ShowInfo(UI.Session.Tutorial.TutorialInfoDialog.Type type, string lockey, bool blocking, string character)
        {
            ctx.dialog = new UI.Session.Tutorial.TutorialInfoDialog(type, lockey, null, blocking, character);
            ctx.dialog.Initialize();
            Game.serv.dialogs.ShowDialog(ctx.dialog);
        }
        /// <summary>
        /// Shifts the dialog's anchored UI position by delta, so repeated calls add up. Nothing
        /// happens when there is no dialog or its GameObject is missing.
        /// </summary>
        public void RepositionInfo(Vector2 delta)
        {
            // check go
            if (ctx.dialog != null && ctx.dialog.go != null)
            {
                var rt = ctx.dialog.go.GetComponent<RectTransform>();
                rt.anchoredPosition += delta;
            }
        }
        /// <summary>
        /// Hides the dialog through the dialog service before releasing it, then clears the field
        /// so IsShowingInfo becomes false. Nothing happens when no dialog is shown.
        /// </summary>
        public void HideInfo()
        {
            if (ctx.dialog != null)
            {
                Game.serv.dialogs.HideDialog(ctx.dialog);
                ctx.dialog.Release();
                ctx.dialog = null;
            }
        }

        // Arrows
        // Screen (UI) coordinates
        // To show an arrow that points atop the element put the arrow somewhere inside (inside element's sprite, that is),
        // pick widgets have a top-left origin, arrows have an up-right origin
        public bool IsShowingArrow { get { return ctx.arrow != null; } }
        /// <summary>
        /// Without a parent, the arrow is placed on the canvas returned by UIUtil.FindCanvas. The
        /// offset positions it in screen coordinates.
        /// </summary>
        public void ShowArrowOnUI(UI.Session.Tutorial.TutorialArrow.Type type, Vector2 offset, GameObject parent = null)
        {
            if (parent == null)
            {
                parent = UIUtil.FindCanvas();
            }
            ctx.arrow = new UI.Session.Tutorial.TutorialArrow(type, offset);
            ctx.arrow.Initialize(parent, true);
        }
        // World coordinates
        // To show an arrow that points (eg) diagonally to the tile, subtract (half of) its size:  new WorldPos(cx - ctx.arrow.gosize.x / 2, cy + ctx.arrow.gosize.y / 2)
        public void ShowArrowInWorld(UI.Session.Tutorial.TutorialArrow.Type type, Func<WorldPos> posGenFn)
        {
            // The arrow gets a zero offset, and posGenFn is passed on to Initialize, so the
            // function supplies its world position.
            ctx.arrow = new UI.Session.Tutorial.TutorialArrow(type, new Vector2(0, 0));
            ctx.arrow.Initialize(UIUtil.FindCanvas(), false, posGenFn);
        }
        public void HideArrow()
        {
            if (ctx.arrow != null)
            {
                ctx.arrow.Release();
                ctx.arrow = null;
            }
        }

        // Highlight
        // All functions are in world (board) coordinates
        public bool IsShowingHighlight { get { return ctx.highlight != null; } }
        public void ShowHighlight(GridPos pos, GridPos size)
        {
            ctx.highlight = new UI.Session.Tutorial.TutorialHighlight(pos, size);
            ctx.highlight.Initialize();
        }
        public void HideHighlight()
        {
            if (ctx.highlight != null)
            {
                ctx.highlight.Release();
                ctx.highlight = null;
            }
        }

        // Mask
        public bool IsShowingMask { get { return ctx.mask != null; } }
        // In world (over floor, below backdrop)
        public void ShowMaskInWorld(GridPos pos, GridPos size)
        {
            ctx.mask = new UI.Session.Tutorial.TutorialMask(pos, size);
            ctx.mask.Initialize();
        }
        // In screen (over UI elements, if referenced; otherwise, below dialog boxes and arrows)
        public void ShowMaskOnUI(GameObject parent)
        {
            ctx.mask = new UI.Session.Tutorial.TutorialMask(parent);
            ctx.mask.Initialize();
        }
        /// <summary>
        /// Same as the parent-only overload, but it also passes an offset and a colour to the mask.
        /// </summary>
        public void ShowMaskOnUI(GameObject parent, Vector2 offset, Color color)
        {
            ctx.mask = new UI.Session.Tutorial.TutorialMask(parent, offset, color);
            ctx.mask.Initialize();
        }
        public void HideMask()
        {
            if (ctx.mask != null)
            {
                ctx.mask.Release();
                ctx.mask = null;
            }
        }
        #endregion
        #region Internal utils
        /// <summary>
        /// Returns the GameObject of the transform that UIUtil.FindChild finds under the canvas for
        /// this name, or null when it finds none.
        /// </summary>
        internal static GameObject FindUIElementNamed(String name)
        {
            var tf = UIUtil.FindChild(UIUtil.FindCanvas().transform, name, true);
            return tf != null ? tf.gameObject : null;
        }

        #endregion
    }
}
