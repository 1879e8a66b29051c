/*
 * Scripted tutorial and scenario steps, each a GameAction subclass whose public fields configure
 * it and whose Clone copies those fields, leaving private run state to be set when the step
 * starts. Instant steps change game, camera, input or UI state in OnStarted or their first
 * OnUpdate and then call Stop(true). Waiting steps poll some condition on every OnUpdate and stop
 * once it holds. The tutorial service shows one info panel, arrow, highlight and mask at a time,
 * so each show step hides the current one first. Timed steps measure with
 * Time.realtimeSinceStartup, so the game's own pause and speed do not stretch them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Session.Board;
using Game.UI.Popups;
using UnityEngine;
using Game.UI.Session.Tutorial;
using Game.Services;
using Game.Session.Entities.Data;
using Game.Session.Entities;
using Game.UI.Session;
using Game.UI.Session.MoveIns;
using Game.UI.Session.Economy;
using Game.UI.Session.Quests;
using Game.UI.Session.Ada;
using Game.UI.Session.Hotels;
using Game.Session.Input;
using Game.Session.Sim;
using Game.Util;

namespace Game.AI.Actions.Tutorial
{
    /// <summary>
    /// Replaces any tutorial info panel with a ScenarioIntroPopup built from the three strings,
    /// then stays active until that popup is no longer on top.
    /// </summary>
    public class ScenarioShowInfo : GameAction
    {
        public String lockey;
        public String showquest;
        public String person;

        public ScenarioShowInfo()
        {
        }

        public override GameAction Clone()
        {
            return new ScenarioShowInfo() { lockey = lockey, showquest = showquest, person = person };
        }

        internal override void OnStarted()
        {
            base.OnStarted();

            // Hide existing
            if (Game.serv.tutorial.IsShowingInfo)
            {
                Game.serv.tutorial.HideInfo();
            }

            // Show new
            Game.serv.dialogs.AddPopup(new ScenarioIntroPopup(lockey, showquest, person));
        }

        internal override void OnUpdate()
        {
            base.OnUpdate();

            // Only the topmost popup is tested, so closing the intro and pushing another popup
            // above it both end the step.
            BasePopup popup = Game.serv.dialogs.TopPopupUnsafe;
            if (!(popup is ScenarioIntroPopup))
            {
                Stop(true);
            }
        }
    }

    /// <summary>
    /// Moves the camera to a grid position and zoom over the given number of seconds; when
    /// blocking, the step lasts that many real seconds instead of ending at once.
    /// </summary>
    public class TutPanCamera : GameAction
    {
        public GridPosF pos = new GridPosF();
        public float zoom = CameraService.INITIAL_ZOOM;
        public float seconds = 1f;
        public bool blocking;

        // Unscaled
        private float _startTimeReal;

        public TutPanCamera()
        {
        }

        public override GameAction Clone()
        {
            return new TutPanCamera() { pos = pos, zoom = zoom, seconds = seconds, blocking = blocking };
        }

        internal override void OnStarted()
        {
            base.OnStarted();

            _startTimeReal = Time.realtimeSinceStartup;

            // Despite the names, oldpos holds the target position and newpos the camera's current
            // position.
            Vector2 oldpos = pos.ToWorldPos();
            Vector2 newpos = Game.serv.camera.GetPosition();
            // Differences of 0.01 or less count as no change; for example, a target zoom of 1.0
            // against a current zoom of 1.005 leaves the zoom alone.
            bool movedpos = Vector2.Distance(oldpos, newpos) > 0.01f;
            bool movedzoom = Math.Abs(zoom - Game.serv.camera.GetZoom()) > 0.01f;
            // When both position and zoom change, one combined tween runs; when only one changes,
            // its setter is used, animated only when seconds is above zero.
            if (movedpos && movedzoom)
            {
                Game.serv.camera.TutorialTweenPositionAndZoom(oldpos, zoom, seconds);
            }
            else if (movedpos)
            {
                Game.serv.camera.SetPosition(oldpos, seconds > 0, seconds);
            }
            else if (movedzoom)
            {
                Game.serv.camera.SetZoom(zoom, seconds > 0, seconds);
            }

            // Reads as !blocking || (!movedpos && !movedzoom): a non-blocking step ends at once,
            // and a blocking step also ends at once when there was nothing to move.
            if (!blocking || !movedpos && !movedzoom)
            {
                Stop(true);
            }
        }

        internal override void OnUpdate()
        {
            base.OnUpdate();

            // For example, a start at 50.0 with seconds 1 stops on the first update at or after
            // 51.0 real time.
            float end = _startTimeReal + seconds;
            if (blocking && Time.realtimeSinceStartup >= end)
            {
                Stop(true);
            }
        }
    }

    /// <summary>
    /// Clears a pause flagged as coming from the UI and drops any fast-forward back to normal
    /// speed, then ends; a pause without isPausedByUI set is left alone.
    /// </summary>
    public class TutForceUnpause : GameAction
    {
        public TutForceUnpause()
        {
        }

        public override GameAction Clone()
        {
            return new TutForceUnpause();
        }

        internal override void OnStarted()
        {
            base.OnStarted();

            GameClock clock = Game.ctx.clock;

            if (clock.isPausedByUI)
            {
                clock.ToggleSpeedPaused(true);
            }

            if (clock.speedMultiplier > 1f)
            {
                Game.ctx.clock.SetSpeedNormal();
            }

            Stop(true);
        }
    }

    /// <summary>
    /// Clears popups before the tutorial continues, either the whole popup stack or only the
    /// consultants popup.
    /// </summary>
    public class TutForceRemovePopup : GameAction
    {
        public enum Type
        {
            All,
            Consultants,
        }
        public Type type = Type.All;

        public TutForceRemovePopup()
        {
        }

        public override GameAction Clone()
        {
            return new TutForceRemovePopup() { type = type };
        }

        internal override void OnStarted()
        {
            base.OnStarted();

            switch (type)
            {
                case Type.All:
                    // Yes this will include the Tutorial dialogs
                    // but at this point in the tutorial you can't
                    // reach those anyway.
                    while (Game.serv.dialogs.TopPopupUnsafe != null)
                    {
                        Game.serv.dialogs.RemoveTopPopup();
                    }
                    break;
                case Type.Consultants:
                    Game.ctx.sim.consultants.HidePopup();
                    break;
                default:
                    Logger.Warning("Unknown type: " + type);
                    break;
            }

            Stop(true);
        }
    }

    public class TutForceDefaultInputMode : GameAction
    {
        public TutForceDefaultInputMode()
        {
        }

        public override GameAction Clone()
        {
            return new TutForceDefaultInputMode();
        }

        internal override void OnStarted()
        {
            base.OnStarted();

            DefaultInputMode.Start(false);

            Stop(true);
        }
    }

    public class TutForceDeselect : GameAction
    {
        public TutForceDeselect()
        {
        }

        public override GameAction Clone()
        {
            return new TutForceDeselect();
        }

        internal override void OnStarted()
        {
            base.OnStarted();

            Game.ctx.board.DoDeselectAll();

            Stop(true);
        }
    }

    /// <summary>
    /// Swaps the current input mode for pipe placement of the configured range type, then ends.
    /// </summary>
    public class TutForceUtilInputMode : GameAction
    {
        public RangeType type;

        public TutForceUtilInputMode()
        {
        }

        public override GameAction Clone()
        {
            return new TutForceUtilInputMode() { type = type };
        }

        internal override void OnStarted()
        {
            base.OnStarted();

            Game.serv.input.Replace(new AddPipeInputMode(type));

            Stop(true);
        }
    }

    /// <summary>
    /// Records the configured step number against the id of the tutorial that is running.
    /// </summary>
    public class TutLog : GameAction
    {
        public int step;

        public TutLog()
        {
        }

        public override GameAction Clone()
        {
            return new TutLog() { step = step };
        }

        internal override void OnStarted()
        {
            base.OnStarted();

            Game.serv.stats.LogTutorialStep(Game.serv.tutorial.CurrentRunningId, step);

            Stop(true);
        }
    }

    public class TutExit : GameAction
    {
        public TutExit()
        {
        }

        public override GameAction Clone()
        {
            return new TutExit();
        }

        internal override void OnStarted()
        {
            base.OnStarted();

            // The tutorial is stopped on the next frame, while this action stops straight away in
            // the current one.
            TimerUtil.RunNextFrame(() =>
            {
                // Back from tutorial would be confusing if user loaded tutorial from challenge list.
                Game.serv.tutorial.StopTutorial(true);
            });

            Stop(true);
        }
    }

    /// <summary>
    /// Points an arrow at a named UI element or at a grid position. The UI name wins when set; a
    /// position equal to a default GridPosF shows no new arrow, so the step then only hides the old
    /// one.
    /// </summary>
    public class TutShowArrow : GameAction
    {
        public TutorialArrow.Type type;
        public GridPosF pos = new GridPosF();
        public Vector2 offset;
        public string uiname;

        public TutShowArrow()
        {
        }

        public override GameAction Clone()
        {
            return new TutShowArrow() { type = type, pos = pos, offset = offset, uiname = uiname };
        }

        internal override void OnStarted()
        {
            base.OnStarted();

            // Hide existing
            if (Game.serv.tutorial.IsShowingArrow)
            {
                Game.serv.tutorial.HideArrow();
            }

            // Show new
            if (uiname != null)
            {
                Game.serv.tutorial.ShowArrowOnUI(type, offset, TutorialService.FindUIElementNamed(uiname));
            }
            else if (!pos.Equals(new GridPosF()))
            {
                WorldPos worldpos = pos.ToWorldPos();
                // The world position is computed once here, and the callback returns that same
                // captured value each time it is called.
                Game.serv.tutorial.ShowArrowInWorld(type, () => { return worldpos; });
            }

            Stop(true);
        }

        private GameObject FindParent()
        {
            GameObject parent = null;

            if (uiname != null)
            {
                parent = TutorialService.FindUIElementNamed(uiname);
            }

            return parent;
        }
    }

    public class TutHideArrow : GameAction
    {
        public TutHideArrow()
        {
        }

        public override GameAction Clone()
        {
            return new TutHideArrow();
        }

        internal override void OnStarted()
        {
            base.OnStarted();

            Game.serv.tutorial.HideArrow();

            Stop(true);
        }
    }

    public class TutHideLayers : GameAction
    {
        public TutHideLayers()
        {
        }

        public override GameAction Clone()
        {
            return new TutHideLayers();
        }

        internal override void OnStarted()
        {
            base.OnStarted();

            Game.ctx.hud.layers.ForceCloseAll();

            Stop(true);
        }
    }

    /// <summary>
    /// Replaces any current highlight with a rectangle at the given grid position and size.
    /// </summary>
    public class TutShowHighlight : GameAction
    {
        public GridPos pos;
        public GridPos size;

        public TutShowHighlight()
        {
        }

        public override GameAction Clone()
        {
            return new TutShowHighlight() { pos = pos, size = size };
        }

        internal override void OnStarted()
        {
            base.OnStarted();

            // Hide existing
            if (Game.serv.tutorial.IsShowingHighlight)
            {
                Game.serv.tutorial.HideHighlight();
            }

            // Show new
            Game.serv.tutorial.ShowHighlight(pos, size);

            Stop(true);
        }
    }

    public class TutHideHighlight : GameAction
    {
        public TutHideHighlight()
        {
        }

        public override GameAction Clone()
        {
            return new TutHideHighlight();
        }

        internal override void OnStarted()
        {
            base.OnStarted();

            Game.serv.tutorial.HideHighlight();

            Stop(true);
        }
    }

    /// <summary>
    /// Shows a tutorial info panel from a localisation key and can deselect the board first. A
    /// blocking step stays active until the panel is no longer showing; a non-blocking one ends
    /// straight after showing it.
    /// </summary>
    public class TutShowInfo : GameAction
    {
        public String lockey;
        public TutorialInfoDialog.Type type;
        public bool blocking;
        public String person;
        public Vector2 reposition;
        public bool deselect = true;

        public TutShowInfo()
        {
        }

        public override GameAction Clone()
        {
            return new TutShowInfo()
            {
                lockey = lockey,
                type = type,
                blocking = blocking,
                person = person,
                reposition = reposition,
                deselect = deselect
            };
        }

        internal override void OnStarted()
        {
            base.OnStarted();

            // Hide existing
            if (Game.serv.tutorial.IsShowingInfo)
            {
                Game.serv.tutorial.HideInfo();
            }

            // deselect defaults to true, so a selection is cleared unless the step turns this off.
            if (deselect && Game.ctx.board.selected != null)
            {
                Game.ctx.board.DoDeselectAll();
            }

            // Show new
            Game.serv.tutorial.ShowInfo(type, lockey, blocking, person);

            // A zero vector means no offset; any other value shifts the panel after it is shown.
            if (reposition != Vector2.zero)
            {
                Game.serv.tutorial.RepositionInfo(reposition);
            }

            if (!blocking)
            {
                Stop(true);
            }
        }

        internal override void OnUpdate()
        {
            base.OnUpdate();

            // Polled every frame, so the step ends in the frame after the panel closes, however it
            // was closed.
            if (blocking && !Game.serv.tutorial.IsShowingInfo)
            {
                Stop(true);
            }
        }
    }

    public class TutHideInfo : GameAction
    {
        public TutHideInfo()
        {
        }

        public override GameAction Clone()
        {
            return new TutHideInfo();
        }

        internal override void OnStarted()
        {
            base.OnStarted();

            Game.serv.tutorial.HideInfo();

            Stop(true);
        }
    }

    /// <summary>
    /// Shows a mask over a named UI element or else over a grid rectangle, and can also place a
    /// finger prompt. The step ends at once and leaves the mask up.
    /// </summary>
    public class TutShowMask : GameAction
    {
        public GridPos pos;
        public GridPos size;
        public string uiname;
        public bool showfinger;

        public TutShowMask()
        {
        }

        public override GameAction Clone()
        {
            return new TutShowMask() { pos = pos, size = size, uiname = uiname, showfinger = showfinger };
        }

        internal override void OnStarted()
        {
            base.OnStarted();

            // Hide existing
            if (Game.serv.tutorial.IsShowingMask)
            {
                Game.serv.tutorial.HideMask();
            }

            // Show new
            if (uiname != null)
            {
                Game.serv.tutorial.ShowMaskOnUI(TutorialService.FindUIElementNamed(uiname));
            }
            else
            {
                Game.serv.tutorial.ShowMaskInWorld(pos, size);
            }

            // Additional config
            if (showfinger)
            {
                // The prompt point is half the width to the right and half a cell down from pos;
                // for example, pos (4,10) with size (3,2) gives grid point (5.5,9.5), which is
                // then turned into world and then screen coordinates.
                WorldPos highlightpos = Game.ctx.board.grid.GridPosFToWorldPos(pos.Add(size.x / 2f, -0.5f));
                Vector2 screenpos = Game.serv.camera.WorldToScreenPos(highlightpos);
                string fingertext = Loc.Get("ui.mode.fingertutorial");

                HUDPlacementConfirm confirm = Game.ctx.hud.placeconfirm;
                // A prompt already showing is hidden first so that ShowPlacement starts from a
                // clean state.
                if (confirm.showing)
                {
                    confirm.Hide();
                }

                confirm.ShowPlacement(screenpos, fingertext, true);
            }

            Stop(true);
        }
    }

    public class TutHideMask : GameAction
    {
        public TutHideMask()
        {
        }

        public override GameAction Clone()
        {
            return new TutHideMask();
        }

        internal override void OnStarted()
        {
            base.OnStarted();

            Game.serv.tutorial.HideMask();

            Stop(true);
        }
    }

    /// <summary>
    /// Shows an OK popup with localised text; with no OnUpdate check, only the click callback ends
    /// the step.
    /// </summary>
    public class TutShowOkPopup : GameAction
    {
        public String lockey;

        public TutShowOkPopup()
        {
        }

        public override GameAction Clone()
        {
            return new TutShowOkPopup() { lockey = lockey };
        }

        internal override void OnStarted()
        {
            base.OnStarted();

            OkPopup.Show(Loc.Get(lockey), OnClick);
        }

        private void OnClick()
        {
            Stop(true);
        }
    }

    public class TutHideButtonHighlights : GameAction
    {
        public TutHideButtonHighlights()
        {
        }

        public override GameAction Clone()
        {
            return new TutHideButtonHighlights();
        }

        internal override void OnStarted()
        {
            base.OnStarted();

            Stop(true);
        }
    }

    /// <summary>
    /// Holds for a number of update frames: count 0 or below stops on the first update, and count 2
    /// decrements on two updates and stops on the third.
    /// </summary>
    public class TutSkipFrames : GameAction
    {
        public int count;        // How many frames to skip

        // How many frames left to pause
        private int _framesLeft;

        public TutSkipFrames()
        {
        }

        public override GameAction Clone()
        {
            return new TutSkipFrames() { count = count };
        }

        internal override void OnStarted()
        {
            base.OnStarted();

            _framesLeft = count;
        }

        internal override void OnUpdate()
        {
            base.OnUpdate();

            if (_framesLeft > 0)
            {
                _framesLeft--;
            }
            else
            {
                Stop(true);
            }
        }
    }

    /// <summary>
    /// Waits until the player moves or zooms the camera by enough from where it was when the step
    /// started. A delta of zero turns that check off, so with both zero the step never ends. Zoom
    /// uses &gt;= while position uses a strict &gt;.
    /// </summary>
    public class TutWaitForCamera : GameAction
    {
        public float zoomdelta;
        public float posdelta;

        // Camera state when we started
        private float _startZoom;
        private Vector2 _startPos;

        public TutWaitForCamera()
        {
        }

        public override GameAction Clone()
        {
            return new TutWaitForCamera() { zoomdelta = zoomdelta, posdelta = posdelta };
        }

        internal override void OnStarted()
        {
            base.OnStarted();

            _startZoom = Game.serv.camera.GetZoom();
            _startPos = Game.serv.camera.GetPosition();
        }

        internal override void OnUpdate()
        {
            base.OnUpdate();

            if (zoomdelta != 0f)
            {
                // For example, a start zoom of 2.0 with zoomdelta 0.5 ends at any zoom of 1.5 or
                // below, or 2.5 or above.
                float current = Math.Abs(_startZoom - Game.serv.camera.GetZoom());
                if (current >= zoomdelta)
                {
                    Stop(true);
                }
            }

            if (posdelta != 0f)
            {
                float current = Vector2.Distance(_startPos, Game.serv.camera.GetPosition());
                if (current > posdelta)
                {
                    Stop(true);
                }
            }
        }
    }

    /// <summary>
    /// Ends once the build HUD's active id equals ribbonid; string == compares the text, not the
    /// reference.
    /// </summary>
    public class TutWaitForOpenRibbon : GameAction
    {
        public string ribbonid;

        public TutWaitForOpenRibbon()
        {
        }

        public override GameAction Clone()
        {
            return new TutWaitForOpenRibbon() { ribbonid = ribbonid };
        }

        internal override void OnUpdate()
        {
            base.OnUpdate();

            string current = Game.ctx.hud.build.GetActiveID(true);
            if (current == ribbonid)
            {
                Stop(true);
                return;
            }
        }
    }

    /// <summary>
    /// Applied on the first update: the dialogs drawer is open only for Dialogs and the layers
    /// drawer only for Layers, so at most one stays open and None closes both.
    /// </summary>
    public class TutShowDrawers : GameAction
    {
        public enum Type
        {
            None,
            Dialogs,
            Layers,
        }
        public Type type;

        public TutShowDrawers()
        {
        }

        public override GameAction Clone()
        {
            return new TutShowDrawers() { type = type };
        }

        internal override void OnUpdate()
        {
            base.OnUpdate();

            if (type == Type.Dialogs)
            {
                Game.ctx.hud.dialogs.Open();
            }
            else
            {
                Game.ctx.hud.dialogs.Close();
            }

            if (type == Type.Layers)
            {
                Game.ctx.hud.layers.Open();
            }
            else
            {
                Game.ctx.hud.layers.Close();
            }

            Stop(true);
        }
    }

    /// <summary>
    /// Force-closes the build ribbon on the first update, then ends.
    /// </summary>
    public class TutCloseRibbon : GameAction
    {
        public TutCloseRibbon()
        {
        }

        public override GameAction Clone()
        {
            return new TutCloseRibbon();
        }

        internal override void OnUpdate()
        {
            base.OnUpdate();

            Game.ctx.hud.build.ForceCloseRibbon();

            Stop(true);
        }
    }

    /// <summary>
    /// Resets the build HUD on the first update, then ends.
    /// </summary>
    public class TutResetRibbon : GameAction
    {
        public TutResetRibbon()
        {
        }

        public override GameAction Clone()
        {
            return new TutResetRibbon();
        }

        internal override void OnUpdate()
        {
            base.OnUpdate();

            Game.ctx.hud.build.Reset();

            Stop(true);
        }
    }

    public class TutWaitForBuildRibbon : GameAction
    {
        public string ribbonid;
        public string tabid;

        public TutWaitForBuildRibbon()
        {
        }

        public override GameAction Clone()
        {
            return new TutWaitForBuildRibbon() { ribbonid = ribbonid, tabid = tabid };
        }

        internal override void OnUpdate()
        {
            base.OnUpdate();
        }
    }

    /// <summary>
    /// Waits until the number of enabled entities matching a template or a tag reaches count
    /// (AtLeast) or equals it (Exactly).
    /// </summary>
    public class TutWaitForEntityCount : GameAction
    {
        public enum Test
        {
            AtLeast,
            Exactly
        }

        public string template;
        public string tag;
        public int count;
        public Test test;

        public TutWaitForEntityCount()
        {
        }

        public override GameAction Clone()
        {
            return new TutWaitForEntityCount() { template = template, tag = tag, count = count, test = test };
        }

        internal override void OnUpdate()
        {
            base.OnUpdate();

            HashSet<Entity> es = null;
            // template takes priority over tag; with neither set no set is fetched and the count
            // is zero, so Exactly with count 0 ends at once.
            if (template != null)
            {
                es = Game.ctx.entityman.GetCachedEntitiesByTemplateUnsafe(template);
            }
            else if (tag != null)
            {
                es = Game.ctx.entityman.GetCachedUnitsByTagUnsafe(tag);
            }

            // Disabled entities in the cached set are not counted.
            int actual = es == null ? 0 : es.Count(e => { return e.enabled; });

            switch (test)
            {
                case Test.AtLeast:
                    if (actual >= count)
                    {
                        Stop(true);
                    }
                    break;

                case Test.Exactly:
                    if (actual == count)
                    {
                        Stop(true);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Waits on the count of locals reported by the board's peep positions, reaching count
    /// (AtLeast) or equal to it (Exactly).
    /// </summary>
    public class TutWaitForPopulation : GameAction
    {
        public enum Test
        {
            AtLeast,
            Exactly
        }

        public int count;
        public Test test;

        public TutWaitForPopulation()
        {
        }

        public override GameAction Clone()
        {
            return new TutWaitForPopulation() { count = count, test = test };
        }

        internal override void OnUpdate()
        {
            base.OnUpdate();

            int actual = Game.ctx.board.peeppos.GetCountLocals();

            switch (test)
            {
                case Test.AtLeast:
                    if (actual >= count)
                    {
                        Stop(true);
                    }
                    break;

                case Test.Exactly:
                    if (actual == count)
                    {
                        Stop(true);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Waits on current prestige; Exactly compares floats with ==, so it holds only when prestige
    /// equals amount to the last bit.
    /// </summary>
    public class TutWaitForPrestige : GameAction
    {
        public enum Test
        {
            AtLeast,
            Exactly
        }

        public float amount;
        public Test test;

        public TutWaitForPrestige()
        {
        }

        public override GameAction Clone()
        {
            return new TutWaitForPrestige() { amount = amount, test = test };
        }

        internal override void OnUpdate()
        {
            base.OnUpdate();

            float actual = Game.ctx.sim.prestige.GetPrestigeCurrent();

            switch (test)
            {
                case Test.AtLeast:
                    if (actual >= amount)
                    {
                        Stop(true);
                    }
                    break;

                case Test.Exactly:
                    if (actual == amount)
                    {
                        Stop(true);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Ends once no enabled unit still needs to be built; with no units at all it ends on the first
    /// update.
    /// </summary>
    public class TutWaitForAllUnitConstructionDone : GameAction
    {
        public TutWaitForAllUnitConstructionDone()
        {
        }

        public override GameAction Clone()
        {
            return new TutWaitForAllUnitConstructionDone();
        }

        internal override void OnUpdate()
        {
            base.OnUpdate();

            IEnumerable<Entity> remaining = Game.ctx.entityman.GetCachedUnitEntitiesUnsafe().Values.Where(e =>
            {
                return e.enabled && e.components.placement.NeedsToBeBuilt();
            });
            if (!remaining.Any())
            {
                Stop(true);
            }
        }
    }

    /// <summary>
    /// Waits until the chosen dialog, popup or drawer is in the showing state given by showing, so
    /// one step type covers both waiting for open and waiting for closed. On success it can shift
    /// the top popup's panel before ending.
    /// </summary>
    public class TutWaitForDialog : GameAction
    {
        public enum Type
        {
            MoveInAds,
            MoveInTenants,
            MoveInServices,
            OverlaysRibbon,
            UnitInfo,
            Budget,
            Consultants,
            Loans,
            Contracts,
            Ada,
            HotelRooms,
            HotelRatings,
            Performers,
            DialogsDrawer,
            LayersDrawer
        }

        public Type type;
        public bool showing;
        public int eid;
        public Vector2 reposition = new Vector2();

        public TutWaitForDialog()
        {
        }

        public override GameAction Clone()
        {
            return new TutWaitForDialog() { type = type, showing = showing, eid = eid, reposition = reposition };
        }

        internal override void OnUpdate()
        {
            base.OnUpdate();

            bool isshowing = IsShowing(type, eid);
            if (isshowing == showing)
            {
                TryReposition();
                Stop(true);
            }
        }

        private void TryReposition()
        {
            // A zero vector means no shift is wanted.
            if (reposition == Vector2.zero)
            {
                return;
            }

            if (Game.serv.dialogs.TopPopupUnsafe == null)
            {
                return;
            }

            // The shift goes to the child named "Panel" of whatever popup is on top, whichever
            // type was waited on; for example, anchored position (0,0) plus (100,-50) gives
            // (100,-50).
            GameObject panel = UIUtil.GetChild(Game.serv.dialogs.TopPopupUnsafe.go, "Panel");
            if (panel == null)
            {
                return;
            }

            RectTransform rect = panel.GetComponent<RectTransform>();
            rect.anchoredPosition += reposition;
        }

        /// <summary>
        /// HUD dialogs are read from their showing or opened flags, while popups count only when
        /// they are the top popup of that class. An unknown value logs a warning and returns false.
        /// </summary>
        private static bool IsShowing(Type type, int eid)
        {
            HUDManager hud = Game.ctx.hud;
            switch (type)
            {
                case Type.MoveInAds:
                    return hud.addialog.showing;
                case Type.MoveInTenants:
                    return hud.tenantsdialog.showing;
                case Type.MoveInServices:
                    return Game.serv.dialogs.TopPopupUnsafe is ServicesPopup;
                case Type.OverlaysRibbon:
                    return hud.layers.ShowingMaps();
                case Type.UnitInfo:
                    // An eid of 0 matches unit info for any entity; any other value requires that
                    // exact entity.
                    return hud.unitinfo.showing && (eid == 0 || eid == hud.unitinfo.GetEid());
                case Type.Budget:
                    return Game.serv.dialogs.TopPopupUnsafe is CashflowPopup;
                case Type.Consultants:
                    return Game.serv.dialogs.TopPopupUnsafe is ConsultantPopup;
                case Type.Loans:
                    return Game.serv.dialogs.TopPopupUnsafe is LoansPopup;
                case Type.Contracts:
                    return Game.serv.dialogs.TopPopupUnsafe is QuestPopup;
                case Type.Ada:
                    return Game.serv.dialogs.TopPopupUnsafe is AdaReport;
                case Type.HotelRooms:
                    return Game.serv.dialogs.TopPopupUnsafe is HotelRoomsPopup;
                case Type.HotelRatings:
                    return Game.serv.dialogs.TopPopupUnsafe is HotelRatingsPopup;
                case Type.Performers:
                    return Game.serv.dialogs.TopPopupUnsafe is PerformerListPopup;

                case Type.DialogsDrawer:
                    return hud.dialogs.opened;
                case Type.LayersDrawer:
                    return hud.layers.opened;
            }

            Logger.Warning("Unknown dialog type when waiting: " + type);
            return false;
        }
    }

    /// <summary>
    /// Ends once the board's current debug heatmap is the configured type.
    /// </summary>
    public class TutWaitForHeatmap : GameAction
    {
        public HeatmapType type;

        public TutWaitForHeatmap()
        {
        }

        public override GameAction Clone()
        {
            return new TutWaitForHeatmap() { type = type };
        }

        internal override void OnUpdate()
        {
            base.OnUpdate();

            if (Game.ctx.board.debug.heatmaps.currentHeatmap == type)
            {
                Stop(true);
            }
        }
    }

    /// <summary>
    /// Paused reads clock.paused, Normal accepts any multiplier up to 1, and High any multiplier
    /// above 1; an unknown value logs a warning each frame and never ends the step.
    /// </summary>
    public class TutWaitForGameSpeed : GameAction
    {
        public enum Type
        {
            Paused,
            Normal,
            High
        }

        public Type type;

        public TutWaitForGameSpeed()
        {
        }

        public override GameAction Clone()
        {
            return new TutWaitForGameSpeed() { type = type };
        }

        internal override void OnUpdate()
        {
            base.OnUpdate();

            GameClock clock = Game.ctx.clock;
            bool done = false;
            switch (type)
            {
                case Type.Paused:
                    done = clock.paused;
                    break;
                case Type.Normal:
                    done = clock.speedMultiplier <= 1f;
                    break;
                case Type.High:
                    done = clock.speedMultiplier > 1f;
                    break;
                default:
                    Logger.Warning("Unknown type: " + type);
                    break;
            }

            if (done)
            {
                Stop(true);
            }
        }
    }

    /// <summary>
    /// Waits a set number of unscaled real seconds; for example, realseconds 2 started at 10.0
    /// stops on the first update at or after 12.0.
    /// </summary>
    public class TutWaitRealTime : GameAction
    {
        public float realseconds;

        // Unscaled
        private float _startTime;
        private float _endTime;

        public TutWaitRealTime()
        {
        }

        public override GameAction Clone()
        {
            return new TutWaitRealTime() { realseconds = realseconds };
        }

        internal override void OnStarted()
        {
            base.OnStarted();

            _startTime = Time.realtimeSinceStartup;
            _endTime = _startTime + realseconds;
        }

        internal override void OnUpdate()
        {
            base.OnUpdate();

            if (Time.realtimeSinceStartup >= _endTime)
            {
                Stop(true);
            }
        }
    }

    /// <summary>
    /// Waits a set number of real seconds, optionally hiding the mask and arrow first and covering
    /// the ribbon with a faint mask for the length of the wait.
    /// </summary>
    public class TutActionPause : GameAction
    {
        /// <summary>
        /// The mask for coverribbon is anchored to this element and shifted 200 units left by the
        /// offset.
        /// </summary>
        public static readonly string BACKBUTTON_NAME = "Back Button/Button";
        public static readonly Vector2 BACKBUTTON_OFFSET = new Vector2(-200f, 0f);

        public float realseconds;
        public bool hidemask;
        public bool hidearrow;
        public bool coverribbon;

        // Unscaled
        private float _startTime;
        private float _endTime;

        public TutActionPause()
        {
        }

        public override GameAction Clone()
        {
            return new TutActionPause()
            {
                realseconds = realseconds,
                hidemask = hidemask,
                hidearrow = hidearrow,
                coverribbon = coverribbon
            };
        }

        internal override void OnStarted()
        {
            base.OnStarted();

            _startTime = Time.realtimeSinceStartup;
            _endTime = _startTime + realseconds;

            if (hidemask)
            {
                Game.serv.tutorial.HideMask();
            }

            if (hidearrow)
            {
                Game.serv.tutorial.HideArrow();
            }

            if (coverribbon)
            {
                // Disable everything by covering with a mask
                // (we can't block clicks with buttons)
                GameObject parent = TutorialService.FindUIElementNamed(BACKBUTTON_NAME);
                // Alpha 0.1 keeps the covering mask almost invisible while it still takes the
                // clicks.
                Game.serv.tutorial.ShowMaskOnUI(parent, BACKBUTTON_OFFSET, new Color(1f, 1, 1, 0.1f));
            }
        }

        internal override void OnUpdate()
        {
            base.OnUpdate();

            float now = Time.realtimeSinceStartup;
            if (now >= _endTime)
            {
                // The mask is removed only when this step put it up; with coverribbon off, any
                // mask shown earlier is left as it is.
                if (coverribbon)
                {
                    Game.serv.tutorial.HideMask();
                }
                Stop(true);
            }
        }
    }

    /// <summary>
    /// Waits until the input mode on top is a buy-entity mode for the given template; a non-zero
    /// grid offset is then converted to a world position and applied to that mode's cursor before
    /// the step ends.
    /// </summary>
    public class TutWaitForBuyEntityInputMode : GameAction
    {
        public string template;
        public GridPos offset;

        public TutWaitForBuyEntityInputMode()
        {
        }

        public override GameAction Clone()
        {
            return new TutWaitForBuyEntityInputMode() { template = template, offset = offset };
        }

        internal override void OnUpdate()
        {
            base.OnUpdate();

            BuyEntityInputMode mode = Game.serv.input.Peek() as BuyEntityInputMode;
            if (mode != null && mode.cursorTemplateName == template)
            {
                if (offset.x != 0 || offset.y != 0)
                {
                    mode.TutorialOffsetCursorPosition(Game.ctx.board.grid.GridPosToWorldPos(offset));
                }

                Stop(true);
            }
        }
    }

    /// <summary>
    /// Ends once the input mode on top is the default input mode.
    /// </summary>
    public class TutWaitForDefaultInputMode : GameAction
    {
        public TutWaitForDefaultInputMode()
        {
        }

        public override GameAction Clone()
        {
            return new TutWaitForDefaultInputMode();
        }

        internal override void OnUpdate()
        {
            base.OnUpdate();

            DefaultInputMode mode = Game.serv.input.Peek() as DefaultInputMode;
            if (mode != null)
            {
                Stop(true);
            }
        }
    }
}
