/*
 * Maps single keys to build actions, input modes and two display toggles, and wraps them in a
 * keyboard handler with a fixed priority. Most building keys call Build with a group of template
 * names. Build cycles through that group on repeated presses and pushes a BuyEntityInputMode for
 * the chosen template. Tab pushes the same mode again for the template chosen last. Comma steps
 * through a table of backdrop colours, and Period steps through a table of entity visibility
 * filters. Both toggles keep their own index, which persists between presses.
 */
using UnityEngine;

namespace Game.Session.Entities
{
    using global::Game.Components;
    using global::Game.Services.Input;
    using global::Game.Session;
    using global::Game.Session.Assets;
    using global::Game.Session.Entities;
    using global::Game.Session.Input;
    using global::Game.Util;
    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// Holds the last chosen template and the key handler. Reset drops the handler, so
    /// GetKeyHandler returns null after it.
    /// </summary>
    internal class DebugCameraHandler : IKeyboardHandler
    {
        private DebugKeyHandler _keyhandler;
        /// <summary>
        /// Template name that Build last chose. It is shared by all key groups, so Tab repeats
        /// whichever group was pressed most recently.
        /// </summary>
        private string _last;
        
        public DebugCameraHandler()
        {
            // Q, W, E, A, S and D are bound here and are also read by wasCameraMovement, so
            // holding any of them changes the handler's fallthrough while these bindings still
            // fire.
            List<KeyInput> keyhandlers = new List<KeyInput>
            {
                new KeyInput(KeyCode.Tab, BuildLast, KeyInput.PressType.Pressed),
                new KeyInput(KeyCode.Q, () =>
                {
                    var c = new AddFloorInputMode(BuildMode.Default);
                    // Pushing a mode onto the input service's stack is how each key starts an
                    // interactive tool, instead of acting on the board directly.
                    Game.serv.input.Push(c);
                }),
                new KeyInput(KeyCode.A, () =>
                {
                    Build("path-elevator");
                }),
                new KeyInput(KeyCode.Z, () =>
                {
                    var c = new DeleteEntityMode();
                    Game.serv.input.Push(c);
                }),
                new KeyInput(KeyCode.W, () =>
                {
                    Build("office-level-one-a", "office-level-one-b", "office-level-one-c", "office-level-one-d", "office-level-one-e");
                }),
                new KeyInput(KeyCode.S, () =>
                {
                    Build("office-level-two-a", "office-level-two-b-dentist", "office-level-two-b-doctor", "office-level-two-c", "office-level-two-d");
                }),
                new KeyInput(KeyCode.X, () =>
                {
                    Build("office-level-three-a", "office-level-three-b", "office-level-three-c", "office-level-three-d", "office-level-three-e");
                }),
                new KeyInput(KeyCode.E, () =>
                {
                    Build("restaurant-level-one-a", "restaurant-level-one-b", "restaurant-level-one-c", "restaurant-level-one-d", "restaurant-level-one-e");
                }),
                new KeyInput(KeyCode.D, () =>
                {
                    Build("restaurant-level-two-a", "restaurant-level-two-b", "restaurant-level-two-c", "restaurant-level-two-d", "restaurant-level-two-e");
                }),
                new KeyInput(KeyCode.C, () =>
                {
                    Build("restaurant-level-three-a", "restaurant-level-three-b-italian", "restaurant-level-three-b-mexican", "restaurant-level-three-c-brunch");
                }),
                new KeyInput(KeyCode.R, () =>
                {
                    Build("retail-level-one-a", "retail-level-one-b", "retail-level-one-c", "retail-level-one-d", "retail-level-one-e-flowers", "retail-level-one-e-bottle");
                }),
                new KeyInput(KeyCode.F, () =>
                {
                    Build("retail-level-two-a", "retail-level-two-b", "retail-level-two-c-shoes", "retail-level-two-c-purses", "retail-level-two-d");
                }),
                new KeyInput(KeyCode.V, () =>
                {
                    Build("retail-level-three-a", "retail-level-three-b", "retail-level-three-c", "retail-level-three-d");
                }),
                new KeyInput(KeyCode.T, () =>
                {
                    Build("residence-level-one-studio-med", "residence-level-one-studio-high", "residence-level-one-studio-lux");
                }),
                new KeyInput(KeyCode.G, () =>
                {
                    Build("residence-level-one-low", "residence-level-one-med", "residence-level-one-high");
                }),
                new KeyInput(KeyCode.B, () =>
                {
                    Build("residence-level-two-low", "residence-level-two-high");
                }),
                new KeyInput(KeyCode.Y, () =>
                {
                    Build("deco-plaza-double-hedge", "deco-plaza-bench-double", "deco-plaza-tree-medium", "statue-outdoor-one");
                }),
                new KeyInput(KeyCode.H, () =>
                {
                    Build("painting-medium-one", "painting-medium-two", "painting-medium-three", "sculpture-medium-one", "sculpture-medium-two");
                }),
                new KeyInput(KeyCode.N, () =>
                {
                    Build("deco-seating-blue", "deco-seating-green", "deco-seating-orange", "deco-furniture-cabinet-darkbrown", "deco-furniture-cabinet-lightbrown", "deco-furniture-cabinet-twodrawers");
                }),
                new KeyInput(KeyCode.U, () =>
                {
                    Build("support-maintenance", "support-construction");
                }),
                new KeyInput(KeyCode.J, () =>
                {
                    Build("path-stairs");
                }),
                new KeyInput(KeyCode.M, () =>
                {
                    Build("closet-electrical", "closet-plumbing");
                }),
                new KeyInput(KeyCode.Comma, ToggleGreenScreen),
                new KeyInput(KeyCode.Period, ToggleVisibility),
            };
            // The list is handed over as is, and DebugKeyHandler reports it as its keyhandlers.
            _keyhandler = new DebugKeyHandler(keyhandlers);
        }

        public KeyboardHandler GetKeyHandler()
        {
            return _keyhandler;
        }

        public void Reset()
        {
            _keyhandler.Reset();
            // After this the handler is null, so GetKeyHandler must not be called again without
            // constructing a new instance.
            _keyhandler = null;
        }

        /// <summary>
        /// Picks the template after _last within this group and wraps around at the end. If IndexOf
        /// returns -1 because _last is null or belongs to another group, the index becomes 0. For
        /// W: the first press gives -1+1 = 0, "office-level-one-a". The next press gives 1,
        /// "...-b". After "...-e" at 4, (4+1)%5 = 0 wraps back to "...-a". An empty group would
        /// divide by zero.
        /// </summary>
        private void Build(params string[] templates)
        {
            int index = 0;
            int j = ArrayUtil.IndexOf(templates, _last);
            index = (j + 1) % templates.Length;
            _last = templates[index];

            BuildLast();
        }

        private void BuildLast()
        {
            // Does nothing until some group key has been pressed, because _last starts as null.
            if(_last != null) { Game.serv.input.Push(new BuyEntityInputMode(_last)); }
        }

        /// <summary>
        /// Starts at -1 so that the first press selects entry 0.
        /// </summary>
        private int _gsindex = -1;
        /// <summary>
        /// The last entry is Color.clear, and ToggleGreenScreen treats it as the off state. It must
        /// stay distinct from the other entries.
        /// </summary>
        private readonly Color32[] GREENSCREENS = new Color32[]
        {
            new Color32(0x00, 0xff, 0x00, 0xff),
            new Color32(0x00, 0xff, 0xff, 0xff),
            new Color32(0xff, 0x00, 0xff, 0xff),
            Color.clear, // <-- off
        };
        
        private void ToggleGreenScreen()
        {
            // Four entries, so presses cycle through 0, 1, 2, 3, 0 and so on. The fourth press
            // reaches Color.clear and hides the backdrop.
            _gsindex = (_gsindex + 1) % GREENSCREENS.Length;
            var curcolor = (Color)GREENSCREENS[_gsindex];
            // Color32 to Color conversion keeps all four channels at zero, so only the Color.clear
            // entry compares equal here.
            var on = curcolor != Color.clear;
            Game.ctx.backdrop.ShowGreenScreen(on);
            // Colour is applied only while shown. On the off step the previous colour is left as
            // it was.
            if(on) { Game.ctx.backdrop.ColorizeGreenScreen(curcolor); }
        }

        /// <summary>
        /// Same scheme as _gsindex: -1 means that no filter has been applied yet.
        /// </summary>
        private int _visindex = -1;
        /// <summary>
        /// Each predicate decides whether one entity's sprite stays visible. The array order is the
        /// cycle order of Period presses.
        /// </summary>
        private readonly Predicate<Entity>[] VISIBILITY_TESTS = new Predicate<Entity>[]
        {
            e => e.components.peep != null, // only show peeps
            e => e.components.peep == null, // show everything except peeps
            e => {
                var a = e.config.sprite.atlas;
                return a == MaterialName.Backdrop.ToString() || a == MaterialName.BackdropBuildings.ToString() || a == MaterialName.Sky.ToString();
            }, // only show backdrop
            e => {
                // Entities without a floor config are always kept. Floor entities are hidden only
                // when their grid cell is found and reports hasEndcapAny.
                if(e.config.floor == null) { return true; }
                var g = Game.ctx.board.grid.FindGridCellOrNull(e);
                return g == null || !g.hasEndcapAny;
            }, // show everything except walls
            e => true, // show everything
        };
        /// <summary>
        /// Indexed with the same _visindex as VISIBILITY_TESTS, so it needs at least as many
        /// entries, or the call after the loop throws.
        /// </summary>
        private readonly Action[] ADDITIONAL_CALLBACKS = new Action[]
        {
            () => { }, () => { }, () => { }, () => { }, () => { }, 
        };

        private void ToggleVisibility()
        {
            _visindex = (_visindex + 1) % VISIBILITY_TESTS.Length;
            var c = VISIBILITY_TESTS[_visindex];
            foreach(var e in Game.ctx.entityman.GetAllEntities())
            {
                // Entities without a sprite component are skipped, because there is nothing to
                // hide.
                var s = e.components.sprite;
                if(s != null)
                {
                    var show = c(e);
                    // Every change uses the GreenScreenMacheen constraint, so these toggles leave
                    // visibility set through other constraints untouched.
                    if(show) { s.SetVisibility(VisibilityConstraint.GreenScreenMacheen, true); }
                    else { s.SetVisibility(VisibilityConstraint.GreenScreenMacheen, false); }
                }
            }
            ADDITIONAL_CALLBACKS[_visindex]();
        }

        private class DebugKeyHandler : KeyboardHandler
        {
            private List<KeyInput> _handlers;
            /// <summary>
            /// Re-read on every fallthrough query. While any of these six keys is held, input falls
            /// through to lower handlers. Otherwise this handler consumes it.
            /// </summary>
            private static bool wasCameraMovement => 
                UnityEngine.Input.GetKey(KeyCode.Q)
                || UnityEngine.Input.GetKey(KeyCode.W)
                || UnityEngine.Input.GetKey(KeyCode.E)
                || UnityEngine.Input.GetKey(KeyCode.A)
                || UnityEngine.Input.GetKey(KeyCode.S)
                || UnityEngine.Input.GetKey(KeyCode.D);

            public DebugKeyHandler(List<KeyInput> handlers)
            {
                _handlers = handlers;
            }

            public override KeyboardHandler.Priority priority => KeyboardHandler.Priority.HighNonModalDialog;
            public override List<KeyInput> keyhandlers => _handlers;
            public override KeyboardHandler.Fallthrough fallthrough => wasCameraMovement ?
                KeyboardHandler.Fallthrough.Always : KeyboardHandler.Fallthrough.Never;

            public override void Reset()
            {
                // Clears only the list reference. The outer Reset then drops this instance.
                _handlers = null;
            }
        }
    }
}
