/*
 * Builds the slide-out drawer that controls board overlays: heatmaps, utility pipe layers, the lot
 * grid and a cheat-only debug panel. InitializeGameObject wires the buttons from the _mapToggles
 * and _pipeButtons tables. The maps, pipes and grid panels exclude one another, because each panel
 * button closes the other two before toggling its own. Pipe state lives in
 * Game.ctx.sim.infra.display with this drawer passed as owner, and contract overrides make the
 * pipe controls non-interactive. Open closes the dialogs drawer, and Close turns every overlay off
 * first.
 */
using Assets.Code.Music;
using Game.Services.Settings;
using Game.Session.Board;
using Game.Systems.Events;
using Game.UI.Popups;
using Game.UI.Session.Ada;
using Game.UI.Session.Hotels;
using Game.UI.Session.Lot;
using Game.UI.Session.Quests;
using Game.UI.Session.Scenarios;
using Game.Util;
using MideTra.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Session
{
    public class LayersDrawer : BaseDrawer
    {
        /// <summary>
        /// FPS and allocation readout. It is added as a component in InitializeGameObject and
        /// destroyed in ReleaseGameObject.
        /// </summary>
        private StatsCounter _stats;

        /// <summary>
        /// Each entry ties a toggle path under the drawer to a localization key and the heatmap it
        /// shows. The Maps Off entry, typed DISABLED, also closes the maps panel when switched on.
        /// </summary>
        private MapEntry[] _mapToggles = {
            new MapEntry { name="Maps/Scroll View/Contents/Happiness", lockey="ui.maps.satisfaction", type=HeatmapType.satisfactionHeatmap },
            new MapEntry { name="Maps/Scroll View/Contents/Profitability", lockey="ui.maps.profitability", type=HeatmapType.profitabilityHeatmap },
            new MapEntry { name="Maps/Scroll View/Contents/Traffic", lockey="ui.maps.traffic", type=HeatmapType.trafficHeatmap },
            new MapEntry { name="Maps/Scroll View/Contents/Noise", lockey="ui.maps.noise", type=HeatmapType.noiseHeatmap },
            new MapEntry { name="Maps/Scroll View/Contents/Smells", lockey="ui.maps.smells", type=HeatmapType.smellHeatmap },
            new MapEntry { name="Maps/Scroll View/Contents/Aesthetics", lockey="ui.maps.aesthetics", type=HeatmapType.aestheticsHeatmap },
            new MapEntry { name="Maps/Scroll View/Contents/Elevator", lockey="ui.maps.elevator", type=HeatmapType.elevatorHeatmap },
            new MapEntry { name="Maps/Scroll View/Contents/Floor", lockey="ui.maps.floor", type=HeatmapType.floorHeatmap },
            new MapEntry { name="Maps/Scroll View/Contents/Grime", lockey="ui.maps.grime", type=HeatmapType.grimeHeatmap },
            new MapEntry { name="Maps/Scroll View/Contents/Trash", lockey="ui.maps.trash", type=HeatmapType.trashHeatmap },
            new MapEntry { name="Maps/Scroll View/Contents/Occupancy", lockey="ui.maps.hotelocc", type=HeatmapType.hotelOccHeatmap },
            new MapEntry { name="Maps/Scroll View/Contents/Cleanliness", lockey="ui.maps.hotelclean", type=HeatmapType.hotelCleanHeatmap },
            new MapEntry { name="Maps/Scroll View/Contents/Maps Off", lockey="ui.maps.off", type=HeatmapType.DISABLED },
        };

        /// <summary>
        /// A null filter keeps the toggle visible. A filter is called once in AddPipeListener, and
        /// a false result hides that toggle, so HVAC appears only if the hotels setting is on at
        /// initialization.
        /// </summary>
        private PipeEntry[] _pipeButtons =
        {
            new PipeEntry { button="Pipes/Icons/Power", type=RangeType.UtilPower },
            new PipeEntry { button="Pipes/Icons/Phone", type=RangeType.UtilPhone },
            new PipeEntry { button="Pipes/Icons/Cable", type=RangeType.UtilCable },
            new PipeEntry { button="Pipes/Icons/Water", type=RangeType.UtilWater },
            new PipeEntry { button="Pipes/Icons/Gas", type=RangeType.UtilGas },
            new PipeEntry { button="Pipes/Icons/HVAC", type=RangeType.UtilHVAC, filter=Game.settings.isEPHotelsEnabled },
        };

        protected override GameObject CreateGameObject()
        {
            return UIUtil.MakeUIPrefab(UIPrefab.DrawerLayouts, UIUtil.FindCanvas());
        }

        protected override void InitializeGameObject()
        {
            // this is clickable but isn't initialized till something else happens.
            _go.name = "LayersDrawer";
            _shelf = UIUtil.GetChild(_go, "Shelf");
            _contents = UIUtil.GetChild(_shelf, "Contents");
            _chevron = UIUtil.GetTextMesh(_contents, "Chevron/Text");

            UIUtil.GetChild(_go, "Toggle/Button").GetComponent<PlayUISound>().EffectCategory = UIEffectType.PanelRollout;
            // The outer toggle and the chevron both call ToggleDrawer.
            UIUtil.GetButton(_go, "Toggle/Button").onClick.AddListener(ToggleDrawer);

            UIUtil.GetChild(_contents, "Chevron").GetComponent<PlayUISound>().EffectCategory = UIEffectType.PanelRollout;
            UIUtil.GetButton(_contents, "Chevron").onClick.AddListener(ToggleDrawer);

            // text is assigned right after AddComponent; until then Update skips drawing because
            // text is null.
            _stats = _go.AddComponent<StatsCounter>();
            _stats.text = UIUtil.GetChild(_go, "Debug/FPS Text").GetComponent<Text>();

            UIUtil.GetChild(_contents, "BMaps").GetComponent<PlayUISound>().EffectCategory = UIEffectType.PanelRollout;
            UIUtil.GetButton(_contents, "BMaps").onClick.AddListener(() =>
            {
                // Visibility is read before the other panels close, so a second press hides the
                // maps panel, and a press while pipes or grid are showing opens maps instead.
                bool wereShowing = UIUtil.GetChild(_go, "Maps").activeInHierarchy;
                SetPipes(false);
                SetGrid(false);
                SetMaps(!wereShowing);
            });

            foreach (var entry in _mapToggles)
            {
                AddMapListener(_go, entry);
            }

            var scroller = UIUtil.GetChild(_go, "Maps/Scroll View").GetComponent<ScrollGradient>();
            var scrollRect = UIUtil.GetChild(_go, "Maps/Scroll View").GetComponent<ScrollRect>();
            // The ScrollGradient is bound to the ScrollRect on the same object.
            scroller.Initialize(scrollRect);

            UIUtil.GetChild(_contents, "BPipes").GetComponent<PlayUISound>().EffectCategory = UIEffectType.PanelRollout;
            UIUtil.GetButton(_contents, "BPipes").onClick.AddListener(() =>
            {
                // Same pattern as BMaps: close grid and maps, then flip the pipes panel from its
                // earlier visibility.
                bool wereShowing = UIUtil.GetChild(_go, "Pipes").activeInHierarchy;
                SetGrid(false);
                SetMaps(false);
                SetPipes(wereShowing == false);
            });

            foreach (var entry in _pipeButtons)
            {
                AddPipeListener(_go, entry);
            }

            var all = UIUtil.GetButton(_go, "Pipes/All");
            all.onClick.AddListener(() =>
            {
                // After every pipe is toggled, each toggle's isOn is set from the display. The
                // pipe listeners act only where ShowingPipe disagrees with the new value.
                Game.ctx.sim.infra.display.ToggleAllPipes(this);
                foreach (var v in _pipeButtons)
                {
                    SyncPipeButtonDisplay(_go, v);
                }
            });
            UIUtil.GetButtonText(all).text = Services.Loc.Get("button.all");

            // Disable pipe buttons if a contract enables an overlay
            Game.ctx.sim.infra.display.RegisterSetOverrideCallback(OnSetOverride);
            // Both callbacks only change whether the pipe controls are interactable (see
            // SetPipeButtons).
            Game.ctx.sim.infra.display.RegisterClearOverrideCallback(OnClearOverride);

            UIUtil.GetButton(_contents, "BGrid").onClick.AddListener(() =>
            {
                SetPipes(false);
                SetMaps(false);
                // The grid turns on only if the lot display is not already showing, so this button
                // toggles it.
                SetGrid(!Game.ctx.hud.lots.showing);
            });

            // The medals button is visible only in scenarios that have medals. Its visibility is
            // set once, at initialization.
            UIUtil.GetChild(_contents, "BVictories").SetActive(Game.serv.scenarios.CurrentScenarioHasMedals());
            UIUtil.GetButton(_contents, "BVictories").onClick.AddListener(() =>
            {
                Game.serv.dialogs.AddPopup(new MedalsPopup());
            });

            // The Debug button under Contents is visible only with cheats on. It toggles a
            // separate Debug panel under the drawer root.
            UIUtil.GetChild(_contents, "Debug").SetActive(Game.settings.cheatsEnabled);
            UIUtil.GetButton(_contents, "Debug").onClick.AddListener(() =>
            {
                bool showing = UIUtil.GetChild(_go, "Debug").activeInHierarchy;
                SetDebug(!showing);
            });
            UIUtil.GetButton(_go, "Debug/Paths").onClick.AddListener(() =>
            {
                // Flips the board's nav-path debug drawing each time it is clicked.
                Game.ctx.board.debug.shownav = !Game.ctx.board.debug.shownav;
            });

            // Called after the BVictories and Debug visibility has been set.
            SetWidth();
        }

        protected override void ReleaseGameObject()
        {
            // Destroys only the StatsCounter component, not the drawer's GameObject.
            GameObject.Destroy(_stats);
            _stats = null;

            foreach (var entry in _mapToggles)
            {
                // Toggle listeners are removed through their own paths, because the walk below
                // clears only Button clicks.
                UIUtil.GetUIComp<Toggle>(_go, entry.name).onValueChanged.RemoveAllListeners();
            }

            foreach (var entry in _pipeButtons)
            {
                UIUtil.GetUIComp<Toggle>(_go, entry.button).onValueChanged.RemoveAllListeners();
            }

            UIUtil.WalkChildren(_go, (tr) =>
            {
                var button = tr.GetComponent<Button>();
                if (button != null)
                {
                    button.onClick.RemoveAllListeners();
                }
            });
        }

        public override void Open()
        {
            // Mirrors DialogDrawer.Open, so only one of the two drawers is open.
            Game.ctx.hud.dialogs.Close();
            base.Open();
        }

        public override void Close()
        {
            // Overlays are turned off before the drawer closes, so no heatmap, pipe layer or grid
            // stays on after its controls are gone.
            ForceCloseAll();
            base.Close();
        }

        /// <summary>
        /// Off resets the toggles, scrolls the list to the top (1.0 is the top for a ScrollRect's
        /// vertical position) and hides the panel. ShowHeatmap(DISABLED) is then called directly,
        /// so the heatmap clears even when no toggle was on. On only shows the panel and changes no
        /// heatmap.
        /// </summary>
        private void SetMaps(bool state)
        {
            if (!state)
            {
                // Reset the scroll view when turning off the overlays.
                UIUtil.GetChild(_go, "Maps").GetComponent<ToggleGroup>().SetAllTogglesOff();
                UIUtil.GetChild(_go, "Maps/Scroll View").GetComponent<ScrollRect>().verticalNormalizedPosition = 1.0f;
            }
            UIUtil.GetChild(_go, "Maps").SetActive(state);
            if (state == false)
            {
                Game.ctx.board.debug.heatmaps.ShowHeatmap(HeatmapType.DISABLED);
            }
        }

        private static void AddMapListener(GameObject go, MapEntry entry)
        {
            // Static, so the listener reaches the drawer through Game.ctx.hud.layers. Off disables
            // the heatmap; on shows entry.type. For the DISABLED entry, on also closes the panel,
            // which resets the toggles and scroll position.
            Toggle toggle = UIUtil.GetUIComp<Toggle>(go, entry.name);
            toggle.onValueChanged.AddListener((bool value) =>
            {
                if (value == false)
                {
                    Game.ctx.board.debug.heatmaps.ShowHeatmap(HeatmapType.DISABLED);
                }
                else
                {
                    Game.ctx.board.debug.heatmaps.ShowHeatmap(entry.type);
                    if (entry.type == HeatmapType.DISABLED)
                    {
                        Game.ctx.hud.layers.SetMaps(false);
                    }
                }
            });

            var text = UIUtil.GetTextMesh(toggle.gameObject, "Label");
            // Each label is localized from its table key once, at setup.
            text.text = Services.Loc.Get(entry.lockey);
        }

        private void SetPipes(bool state)
        {
            // The cases, traced: showing and turning off hides the overlay and every pipe, then
            // returns. Not showing and turning off, or showing and turning on, changes only the
            // panel. Only not showing and turning on reaches the code that adds the overlay and
            // rebuilds pipes from the toggles.
            UIUtil.GetChild(_go, "Pipes").SetActive(state);

            var wasShowing = Game.ctx.sim.infra.display.ShowingOverlay(this);

            if (wasShowing && !state)
            {
                // Remove overlay and kill drawing
                Game.ctx.sim.infra.display.HideOverlayAndAllPipes(this);
            }

            if (wasShowing || !state)
            {
                // if just closing, looping through the buttons is
                // stupidly expensive - every button's onValueChanged
                // will get called, meaning every singld pipe is disabled.
                // And if you're not showing, all that's pointless.
                return;
            }

            // Add the overlay, then apply the states
            Game.ctx.sim.infra.display.ShowOverlay(this);

            // this deals with a problem with contracts and pipes overlays and refresh
            Game.ctx.sim.infra.display.DisableAllPipes(this);

            // Set pipe display states
            foreach (PipeEntry entry in _pipeButtons)
            {
                Toggle toggle = UIUtil.GetUIComp<Toggle>(_go, entry.button);
                // Example: with only Power and Water toggled on, just those two pipes are enabled
                // after the wipe above.
                if (toggle.isOn == true)
                {
                    Game.ctx.sim.infra.display.EnablePipe(entry.type, this);
                }
            }
        }

        private static void AddPipeListener(GameObject go, PipeEntry entry)
        {
            Toggle toggle = UIUtil.GetUIComp<Toggle>(go, entry.button);
            // Static like AddMapListener. The display is changed only when toggle and display
            // disagree: on while not showing enables the pipe, off while showing disables it, and
            // agreement does nothing.
            toggle.onValueChanged.AddListener((bool value) =>
            {
                LayersDrawer drawer = Game.ctx.hud.layers;

                bool showing = Game.ctx.sim.infra.display.ShowingPipe(entry.type, drawer);
                if ((value == true) && (showing == false))
                {
                    Game.ctx.sim.infra.display.EnablePipe(entry.type, drawer);
                }
                else if ((value == false) && (showing == true))
                {
                    Game.ctx.sim.infra.display.DisablePipe(entry.type, drawer);
                }
            });

            // The toggle is hidden only when a filter exists and returns false; a null filter or a
            // true result keeps it active.
            var filtered = (entry.filter != null) && (entry.filter() == false);
            toggle.gameObject.SetActive(filtered == false);
        }

        private void SyncPipeButtonDisplay(GameObject go, PipeEntry entry)
        {
            Toggle toggle = UIUtil.GetUIComp<Toggle>(go, entry.button);
            // Setting isOn fires the toggle's onValueChanged when the value changes, and that
            // listener acts only where ShowingPipe disagrees.
            toggle.isOn = Game.ctx.sim.infra.display.PipeHasShowersOrIsOverride(entry.type);
        }
        
        // Clean up button states after contract overlays finish
        private void SetPipeButtons(bool interactable)
        {
            // The All button is switched along with every pipe toggle.
            foreach (PipeEntry entry in _pipeButtons)
            {
                Toggle toggle = UIUtil.GetUIComp<Toggle>(_go, entry.button);
                toggle.interactable = interactable;
            }

            var all = UIUtil.GetButton(_go, "Pipes/All");
            all.interactable = interactable;
        }

        // Disable pipe buttons if a contract enables an overlay
        private void OnSetOverride()
        {
            SetPipeButtons(false);
        }

        private void OnClearOverride()
        {
            // Restores the pipe toggles and the All button once the contract overlay ends.
            SetPipeButtons(true);
        }
        
        private void SetGrid(bool state)
        {
            // The grid is the HUD's lot display. The drawer keeps no grid state of its own, which
            // is why BGrid reads hud.lots.showing.
            Game.ctx.hud.lots.ShowLotDisplay(state);
        }

        private void SetDebug(bool state)
        {
            var self = UIUtil.GetChild(_go, "Debug");
            self.SetActive(state);
        }

        public void ForceCloseAll()
        {
            // Public, so overlays can be closed from outside; Close uses it too.
            SetMaps(false);
            SetPipes(false);
            SetGrid(false);
        }

        public bool ShowingMaps()
        {
            // Uses activeInHierarchy, so this is also false while the drawer itself is inactive.
            return UIUtil.GetChild(_go, "Maps").activeInHierarchy;
        }

        /// <summary>
        /// Debug readout refreshed roughly once per second of real time.
        /// </summary>
        class StatsCounter : MonoBehaviour
        {
            private float refresh = 1.0f;   // in seconds
            private float fps;              // frames per second
            private float bps;              // bytes per second
            private float seconds;          // seconds elapsed since last refresh
            public Text text;
            private long allframes = 0;     // total frames since start
            private long lastframe = 0;     // last recorded frame count
            private long lastmem = 0;       // last recorded total gc allocation

            void Update()
            {
                // deltaTime is scaled, so dividing by timeScale recovers real time: at timeScale
                // 2, a 0.0333 scaled step adds 0.0167. With timeScale 0 nothing is added, so a
                // paused game stops refreshing.
                seconds += Time.timeScale == 0 ? 0 : (Time.deltaTime / Time.timeScale);
                allframes++;

                // HACK. refreshing stats every frame is annoying.
                if (seconds > refresh)
                {
                    // Example: 61 frames over 1.01 s gives about 60.4 fps, and a GC total that
                    // rose by 51200 bytes shows about 49.5 kb/s. The total can fall after a
                    // collection, which gives a negative rate.
                    var mem = System.GC.GetTotalMemory(false);
                    var delta = mem - lastmem;
                    bps = delta / seconds;

                    var delframes = allframes - lastframe;
                    fps = delframes / seconds;

                    lastframe = allframes;
                    lastmem = mem;

                    // Subtracting refresh instead of zeroing carries the overshoot into the next
                    // window.
                    seconds -= refresh;

                    if (text != null)
                    {
                        // Shows fps and kilobytes per second, each to one decimal place.
                        text.text = string.Format("{0:#0.0} fps\n{1:#0.0} kb/s",
                            fps, bps / 1024);
                    }
                }
            }
        }

        /// <summary>
        /// One row of _mapToggles: toggle path, label key and heatmap.
        /// </summary>
        private struct MapEntry
        {
            public string name;
            public string lockey;
            public HeatmapType type;
        }

        /// <summary>
        /// One row of _pipeButtons: toggle path, pipe type and optional visibility filter.
        /// </summary>
        private struct PipeEntry
        {
            public string button;
            public RangeType type;
            public System.Func<bool> filter;
        }
    }
}
