/*
 * Maps key presses to gameplay actions and, when cheats are enabled in settings, also to a set of
 * debug and cheat actions. Initialize merges the basic bindings with the cheat bindings into one
 * low-priority handler with fallthrough set to Always, and registers the manager with the keyboard
 * service; Release undoes that. Static helpers carry out the longer cheats: breaking elevators and
 * meters, stacking benchmark floors one row higher per call, forcing a screenshot-ready state and
 * toggling an extra camera handler. Static fields such as the next benchmark row and the camera
 * handler are shared by all instances, and Release does not reset them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Game.Session.Input;
using Game.Session.Assets;
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Entities.Data;
using Game.Session.Quests;
using Game.Session.Sim;
using Game.Systems.Events;
using Game.UI.Session;
using Game.UI.Session.HUD;
using Game.Util;
using Game.Services;
using Game.Services.Input;

namespace Game.Session.Entities
{
	public class KeyboardShortcutManager : BaseManager, IKeyboardHandler
	{
		public KeyboardShortcutManager()
		{
		}
		
		/// <summary>
		/// Returns the handler built in Initialize, so it is null before Initialize and after
		/// Release.
		/// </summary>
		public KeyboardHandler GetKeyHandler()
		{
			return _keyhandler;
		}
		
		/// <summary>
		/// Next row for MakeFloorForBenchmarking, read and then incremented on each call:
		/// successive calls build rows -2, -1, 0, 1 and then 2.
		/// </summary>
		public static int floor = -2;
		/// <summary>
		/// Identity key for the overlay that ToggleUnits shows and hides; only its reference
		/// matters.
		/// </summary>
		private static object testObject = new object();
		/// <summary>
		/// True while either shift key is held, read at the moment an action runs; several cheats
		/// use it to reverse their direction or as a guard.
		/// </summary>
		public static bool shift { get { return (UnityEngine.Input.GetKey(KeyCode.LeftShift) || UnityEngine.Input.GetKey (KeyCode.RightShift)); } }
		
		/// <summary>
		/// Returns an empty list, declaring no manager dependencies.
		/// </summary>
		public override System.Collections.Generic.List<System.Type> GetManagerDependencies()
		{
			return new System.Collections.Generic.List<System.Type>();
		}
		
		public override void Initialize(SessionContext ctx)
		{
			base.Initialize(ctx);

			// The cheat flag is read once here, so changing the setting later does not add or
			// remove cheat bindings until the manager is initialized again.
			_cheatsEnabled = Game.settings.cheatsEnabled;

			// For regular gameplay, this manager exposes only the most basic gameplay actions. For debugging,
			// this manager can expose a variety of cheats and debug shortcuts.
            List<KeyInput> to_use = new List<KeyInput>();
            foreach (KeyInput key in _inhibitable) {
                to_use.Add(key);
            }
            if (_cheatsEnabled) {
                foreach (KeyInput key in _cheats) {
                    to_use.Add(key);
                }
            }

            // The handler is built before PushHandler, so GetKeyHandler already returns it when
            // the manager is registered.
            _keyhandler = new BasicKeyboardHandler(KeyboardHandler.Priority.LowKeyboardShortcuts, to_use, KeyboardHandler.Fallthrough.Always);
			Game.serv.keyboard.PushHandler(this);
		}
		
		public override void Release()
		{
			// Unregisters first, then resets and drops the handler, reversing the order used in
			// Initialize.
			Game.serv.keyboard.RemoveHandler(this);
			_keyhandler.Reset();
			_keyhandler = null;

			base.Release ();
		}

        /// <summary>
        /// Field initializers run during construction, before Initialize. Bindings given as method
        /// groups, such as the clock and camera ones, bind to the objects that Game.ctx and
        /// Game.serv hold at that moment, so those objects must already exist. Bindings written as
        /// lambdas look their targets up again on every press.
        /// </summary>
        private List<KeyInput> _inhibitable = new List<KeyInput>{
            // Basic shortcuts

            // Hit Escape to close any open popup, otherwise bring up the main menu
            new KeyInput(KeyCode.Escape, Game.ctx.hud.OnEscape, KeyInput.PressType.Pressed),
            new KeyInput(KeyAction.SpeedPauseToggle, Game.ctx.clock.ToggleSpeedPaused, KeyInput.PressType.Pressed),
            new KeyInput(KeyAction.SpeedStandard, Game.ctx.clock.SetSpeedNormal, KeyInput.PressType.Pressed),
            new KeyInput(KeyAction.SpeedFast, Game.ctx.clock.SetSpeedFast, KeyInput.PressType.Pressed),
            new KeyInput(KeyAction.HideUI, () => {
                    // Flips the whole UI canvas on or off; pressing again restores it.
                    Canvas uicvs = UIUtil.FindCanvas().GetComponent<Canvas>();
                    uicvs.enabled = !uicvs.enabled;
                }, KeyInput.PressType.Pressed),
            new KeyInput(KeyAction.ShowGround, Game.serv.camera.ToggleResetCamera, KeyInput.PressType.Pressed),
            new KeyInput(KeyAction.Quicksave, () => { Game.ctx.AutosaveGameAndMaybeQuit(false); }, KeyInput.PressType.Pressed)
        };
        /// <summary>
        /// Built whether or not cheats are enabled, but merged into the handler only when they are.
        /// </summary>
        private List<KeyInput> _cheats = new List<KeyInput>{
            // Cheat shortcuts

            // DEBUG SPEED
            new KeyInput(KeyCode.Alpha3, Game.ctx.clock.SetSpeedDebug, KeyInput.PressType.Pressed),
            new KeyInput(KeyCode.LeftBracket, () => {
                    // Sets the debug rain goal to 0 and posts a ticker entry for 3 seconds; the
                    // right bracket below does the same with 1.
                    Game.ctx.backdrop.rain.debugRainGoal = 0f;
                    Game.ctx.hud.tickers.Add(new TickerEntryText("DBG set rain to 0", 3f));
                }, KeyInput.PressType.Pressed),
            new KeyInput(KeyCode.RightBracket, () => {
                    Game.ctx.backdrop.rain.debugRainGoal = 1f;
                    Game.ctx.hud.tickers.Add(new TickerEntryText("DBG set rain to 1", 3f));
                }, KeyInput.PressType.Pressed),

            new KeyInput(KeyCode.F6, () => { Game.serv.scenarios.DebugGrantNextMedal(); }, KeyInput.PressType.Pressed),
            new KeyInput(KeyCode.F8, () => { Game.serv.loc.DebugDumpLoc(); }, KeyInput.PressType.Pressed),
            new KeyInput(KeyCode.F9, DebugToggleCameraBits, KeyInput.PressType.Pressed),
            new KeyInput(KeyCode.F10, DebugEnableScreenshotMode, KeyInput.PressType.Pressed),

            // Audit UI boxes for oddities
            new KeyInput(KeyCode.F11, () => {
                // Walks the children of the UI canvas and logs every transform whose local z is
                // not 0, plus every RectTransform whose world z is not 0; nothing is changed.
                UIUtil.WalkChildren(UIUtil.FindCanvas(), (Transform tr) => {
                    if (tr.localPosition.z != 0) {
                        Logger.Warning("Found localpos z = "+tr.localPosition.z+" object "+tr.gameObject);
                    }
                    RectTransform rtr = tr.GetComponent<RectTransform>();
                    if (rtr != null) {
                        if (rtr.position.z != 0) {
                            Logger.Warning("Found rpos z = "+rtr.position.z+" object "+tr.gameObject);
                        }
                    }
                }, true);
            }, KeyInput.PressType.Pressed),
            new KeyInput(KeyCode.F12, () => {
                    // Without shift, F12 does nothing; each shifted press adds one more benchmark
                    // floor above the last one.
                    if (shift) {
                        MakeFloorForBenchmarking();
                    }
                }, KeyInput.PressType.Pressed),
            new KeyInput(KeyCode.C, () => { Game.ctx.board.grid.DebugUpdateAllEndcaps(); }, KeyInput.PressType.Pressed),
            // Add or subtract electricity drain
            new KeyInput(KeyCode.F, () => {Game.ctx.sim.economy.DebugSetEconomyTarget(shift ? -1.0f : 1.0f);},
                         KeyInput.PressType.Pressed),
            new KeyInput(KeyCode.G, () => { Game.ctx.board.debug.shownav = !Game.ctx.board.debug.shownav; }, KeyInput.PressType.Pressed),
            new KeyInput(KeyCode.H, () => { Game.instance.OnLowMemory(); }, KeyInput.PressType.Pressed),
            // Make everyone grimey!
            new KeyInput(KeyCode.I, () => {
                    // Shift makes the step -0.1 instead of 0.1. It applies to every entity whose
                    // unit has grime enabled, with the new value being current grime plus the
                    // step, e.g. 0.35 becomes 0.45.
                    float diff = (shift ? -0.1f : 0.1f);
                    foreach(Entity e in Game.ctx.entityman.GetAllEntities())
                    {
                        if (e.components.unit != null && e.components.unit.config.grimeenabled)
                        {
                            e.components.unit.SetGrime(e.data.unit.grime + diff);
                        }
                    }
                }, KeyInput.PressType.Pressed),
            // Start placement
            new KeyInput(KeyCode.J, () => {Game.serv.input.Replace(new BuyEntityInputMode("eventspace-test")); },
                         KeyInput.PressType.Pressed),
            new KeyInput(KeyCode.K, () => { Game.ctx.hud.build.ForceCloseRibbon(); }, KeyInput.PressType.Pressed),
            new KeyInput(KeyCode.L, () => {
                // Needs a scene object named Screenshot Camera that carries a FullsizeScreenshot;
                // the captured bytes are saved as an image named test lot.
                FullsizeScreenshot screenshot = GameObject.Find("Screenshot Camera").GetComponent<FullsizeScreenshot>();
                screenshot.SetCamera();
                byte[] shot = screenshot.TakeScreenshot();
                Game.serv.saveload.SaveImage("test lot", shot);
                }, KeyInput.PressType.Pressed),
            new KeyInput(KeyCode.M, () => {Game.ctx.sim.player.DoAdd((Money) (shift ? -1000 : 1000),
                                                                      (Reason) (shift ? Reason.kDebugRemove :
                                                                                Reason.kDebugAdd)); },
                         KeyInput.PressType.Pressed),
            // Book all event spaces
            new KeyInput(KeyCode.O, () => {Game.ctx.sim.eventspaces.DebugBookAllEventSpaces(); },
                         KeyInput.PressType.Pressed),
            new KeyInput(KeyCode.P, () => {Game.ctx.sim.prestige.ApplyPrestigeGrant(shift ? -1.0f : 1.0f);},
                         KeyInput.PressType.Pressed),
            new KeyInput(KeyCode.R, () => {
                    // Grant 50 each
                    Game.ctx.sim.player.IncrementTokens(TokenType.Buzz, 50);
                    Game.ctx.sim.player.IncrementTokens(TokenType.Favors, 50);
                }, KeyInput.PressType.Pressed),
            // Test stuff in ticker
            new KeyInput(KeyCode.T, () => {
                // With shift, posts a plain ticker entry and a bulldozer-icon entry whose callback
                // logs a message; without shift, completes the first active quest instead.
                if (shift) {
                    // Test the ticker
                    Game.ctx.hud.tickers.Add(new TickerEntryText("Test yo", 3.0f));
                    Game.ctx.hud.tickers.Add(new TickerEntryText(TickerEntryText.ICON_BULLDOZER, "Test callback",
                                                                 () => { Debug.Log("YO"); }, 3.0f));
                } else {
                    // Complete first quest
                    QuestData data = Game.ctx.quest.GetQuestDataUnsafe();
                    // Nothing happens when no quest is active; which quest counts as first follows
                    // the enumeration order of the active keys.
                    if (data.active.Count > 0) {
                        string id = System.Linq.Enumerable.First(data.active.Keys);
                        Game.ctx.quest.CompleteQuest(id, true);
                    }
                }
                }, KeyInput.PressType.Pressed),
            new KeyInput(KeyCode.X, () => { CheatBreakElevator(false); CheatBreakMeters(); }, KeyInput.PressType.Pressed),

            new KeyInput(KeyCode.Z, () => {
                    // Starts the monsters when CanStart allows it, otherwise calls Escape on them.
                    if (Game.ctx.backdrop.monsters.CanStart) {
                        Game.ctx.backdrop.monsters.Start();
                    } else {
                        Game.ctx.backdrop.monsters.Escape();
                    }
                }, KeyInput.PressType.Pressed)
        };

        private bool _cheatsEnabled;
        /// <summary>
        /// Set in Initialize and cleared in Release.
        /// </summary>
        private BasicKeyboardHandler _keyhandler;

		/// <summary>
		/// Calls DebugBreak on the placement of each entity that has a path component and an
		/// elevator path config. With justone true it stops after the first match; the X key passes
		/// false, so every elevator breaks.
		/// </summary>
		private static void CheatBreakElevator(bool justone)
		{
			var ents = Game.ctx.entityman.GetAllEntities ().Where (e => e.components.path != null && e.config.path.isElevatorAny);
			foreach (var e in ents) {
				e.components.placement.DebugBreak();
				if (justone) return;
			}
		}
		
		private static void CheatBreakMeters()
		{
			// Works like CheatBreakElevator for entities whose closet config reports a meter, and
			// always breaks every match.
			IEnumerable<Entity> ents = Game.ctx.entityman.GetAllEntities ().Where(e => e.components.closet != null && e.config.closet.IsMeter ());
			foreach (Entity e in ents) {
				e.components.placement.DebugBreak();
			}
		}

        /// <summary>
        /// Builds one benchmark floor on the row held in floor, then advances floor. Columns -40 to
        /// 39, 80 cells, get a floor and a power pipe only where missing, so existing floors and
        /// active pipes are left alone.
        /// </summary>
        public static void MakeFloorForBenchmarking() {
            int floorheight = floor++;

            for (int i=-40; i<40; ++i) {
                GridPos pos = new GridPos(i, floorheight);
                GridCell cell = Game.ctx.board.grid.FindGridCell(pos);
                if (!cell.hasFloor) {
                    Game.ctx.board.grid.AddFloor(pos, true);
                }
                if (!Game.ctx.sim.infra.DoesHaveActivePipe(RangeType.UtilPower, pos)) {
                    // Still going to come out a little off but shouldn't matter.
                    Game.ctx.sim.infra.DoPlacePipe(RangeType.UtilPower, pos);
                }
            }

            // Make sure we have cleaning infrastructure in the basement
            if (floorheight == -2) {
                // Only the first row, -2, gets a maintenance support at column -20 and power
                // meters at columns -10, -6, -2, 2 and 6.
                InsertIntoBuilding("support-maintenance", new GridPos(-20, floorheight));
                for (int i = -10; i < 10; i += 4) {
                    InsertIntoBuilding("closet-powermeter-l3", new GridPos(i, floorheight));
                }
            }
            // Every row gets elevators at columns -40 and 37, each with an electrical closet just
            // inside it at -37 and 36.
            InsertIntoBuilding("path-elevator", new GridPos(-40, floorheight));
            InsertIntoBuilding("closet-electrical", new GridPos(-37, floorheight));
            InsertIntoBuilding("closet-electrical", new GridPos(36, floorheight));
            InsertIntoBuilding("path-elevator", new GridPos(37, floorheight));

            if (floorheight > 0) {
                // Rows above 0 are filled with units: row 1 uses the restaurant template and
                // higher rows the office one. Units go at columns -30 to 30 in steps of 4, giving
                // 16 per row; rows -2 to 0 get none.
                string building = floorheight == 1 ? "restaurant-level-one-c" : "office-level-one-b";
                for (int i = -30; i < 33; i += 4) {
                    Entity stub = InsertIntoBuilding(building, new GridPos(i, floorheight));
                    // Each unit is filled from debug instance data made for the same template.
                    UnitInstanceData data = UnitInstanceData.MakeDebug("TEST", building);
                    stub.components.unit.PopulateFromRecipe(data);
                }
            }
        }

        /// <summary>
        /// Creates the entity, starts its construction and sends EntityAfterCreatedByPlayer with
        /// its id and position, in that order. It returns the entity so callers can populate it.
        /// </summary>
        private static Entity InsertIntoBuilding(string template, GridPos pos) {
            Entity entity = Game.ctx.board.CreateEntity(template, pos, true);
            entity.components.placement.StartBuilding(true);
            Game.ctx.events.Send(GameEventType.EntityAfterCreatedByPlayer, entity.id, pos);
            return entity;
        }

        /// <summary>
        /// Hides the infrastructure overlay keyed by testObject when it is showing, and shows it
        /// otherwise.
        /// </summary>
        public static void ToggleUnits() {
            var infra = Game.ctx.sim.infra;
            if (infra.display.ShowingOverlay(testObject)) {
                infra.display.HideOverlay(testObject);
            } else {
                infra.display.ShowOverlay(testObject);
            }
        }

        /// <summary>
        /// Puts the session into a screenshot-ready state. It turns on five cheat settings, lifts
        /// prestige to at least 10, maxes every cached unit's satisfaction and clears its reasons
        /// and notifications, and maxes every peep's happiness. Nothing here turns those settings
        /// off again.
        /// </summary>
        private static void DebugEnableScreenshotMode() {
            Game.ctx.hud.tickers.Add(new TickerEntryText(
                "DEBUG: placement requirements disabled, happiness updated.", 5.0f));
            Game.serv.globals.settings.cheats.forcehappy = true;
            Game.serv.globals.settings.cheats.forceinstantbuild = true;
            Game.serv.globals.settings.cheats.forceinstantdestroy = true;
            Game.serv.globals.settings.cheats.ignoreallrequirements = true;
            Game.serv.globals.settings.cheats.ignoremodifiers = true;

            float prestige = Game.ctx.sim.prestige.GetPrestigeCurrent();
            // Grants only the shortfall, e.g. prestige 7.5 gets a grant of 2.5; at 10 or above
            // nothing is granted.
            if (prestige < 10) {
                Game.ctx.sim.prestige.ApplyPrestigeGrant(10 - prestige);
            }

            foreach (Entity entity in Game.ctx.entityman.GetCachedUnitEntitiesUnsafe().Values) {
                entity.data.unit.ClearSatReasons();
                entity.data.unit.satvalue.SetGoalAndCurrent(1.0f);
                if (entity.components.notif != null) {
                    entity.components.notif.RemoveAll ();		// no notifications
                }
            }

            // Also maximize worker happiness while we're a it
            foreach (Entity entity in Game.ctx.entityman.GetCachedPeepEntitiesUnsafe()) {
                entity.data.peep.happiness.SetGoalAndCurrent(1.0f);
            }
        }

        /// <summary>
        /// Toggles a DebugCameraHandler kept in the static _extras, where null means off. Turning
        /// it on applies DebugEnableScreenshotMode at once and pushes the handler on the next
        /// frame. Turning it off removes and resets the handler on the next frame but leaves the
        /// screenshot settings in place.
        /// </summary>
        public static void DebugToggleCameraBits() {
            if (_extras == null) {
                DebugEnableScreenshotMode(); // A decent stand-in for a bunch of non-gameplay things
                // One frame off so that we can schedule a ticker message after this game loop
                TimerUtil.RunNextFrame(() => {
                        Game.ctx.hud.tickers.Add(new TickerEntryText("TRAILER CHEATS ON", 2.0f));
                        _extras = new DebugCameraHandler();
                        Game.serv.keyboard.PushHandler(_extras);
                    });
            } else {
                // One frame off so that we can schedule a ticker message after this script is deactivated
                TimerUtil.RunNextFrame(() => {
                        Game.serv.keyboard.RemoveHandler(_extras);
                        _extras.Reset();
                        _extras = null;
                        Game.ctx.hud.tickers.Add(new TickerEntryText("TRAILER CHEATS OFF", 2.0f));
                    });
            }
        }

        /// <summary>
        /// Shared by all instances; Release does not remove it from the keyboard service.
        /// </summary>
        private static DebugCameraHandler _extras;
    }
}
