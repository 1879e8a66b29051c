/*
 * Runs the HUD button that opens the build ribbon and backs out of it one submenu at a time. Open
 * ribbons sit on a stack whose top is the visible submenu. Ribbon objects come from a private pool
 * and return to it when popped, and the pool reuses the most recently returned one. OnClick, the
 * cancel hook, ForceCloseRibbon and Reset all change the stack through the same push and pop
 * paths, and SetIcon then picks the text from the stack depth. InitializeGameObject creates the
 * stack and pool and adds the listeners; ReleaseGameObject removes them and drops both, so the
 * other members need to run between those two calls.
 */
using Game.Session.Input;
using Game.Services.Settings;
using Game.Session;
using Game.Systems.Events;
using Game.UI.Popups;
using Game.Util;
using MideTra.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Game.UI.Session.HUD
{
    public class BackButton : BaseDialog, ICancelableHudDialog
    {
        private const string NAME = "Back Button";
        
        /// <summary>
        /// The submenu opener kept highlighted. SelectButton is its only writer.
        /// </summary>
        public UnityEngine.UI.Button selected { get; private set; }

        private SmartStack<Ribbon> _stack;
        private RibbonPool _pool;
        private TextMeshProUGUI _buttontext;

        /// <summary>
        /// Cancel is offered only while at least one ribbon is open, and OnCancel then acts exactly
        /// like a press of the button.
        /// </summary>
        public bool CanCancel()
        {
            return !_stack.IsEmpty;
        }

        public void OnCancel()
        {
            OnClick();
        }

        public BackButton()
            : base(true)
        {}

        protected override GameObject CreateGameObject()
        {
            return UIUtil.MakeUIPrefab(UIPrefab.BackButton, UIUtil.FindCanvas());
        }

        protected override void InitializeGameObject()
        {
            _buttontext = UIUtil.GetTextMesh(_go, "Button/Text");
            // Starts with the open icon, which matches the empty stack created below.
            _buttontext.text = Services.Loc.Get("ui.ribbon.button.icon");

            _stack = new SmartStack<Ribbon>();
            _pool = new RibbonPool();

            UIUtil.GetButton(_go, "Button").onClick.AddListener(OnClick);
            // Entering default mode clears the highlighted opener, and each added popup may close
            // the ribbon (see OnPopupAdded).
            Game.ctx.events.AddListener(GameEventType.DefaultModeAfterStarted, ClearSelected);
            Game.serv.dialogs.OnPopupAdded.Add(OnPopupAdded);
            _go.name = NAME;
        }

        /// <summary>
        /// Returns the config id of the visible ribbon, or null when none is open. If the top
        /// ribbon is still tweening and includeWhileTweening is false, the top is skipped. With one
        /// ribbon that gives null; otherwise it gives the id at index Count - 2 in SmartStack's
        /// enumeration order. Example: with two ribbons, the top tweening and false passed, index 0
        /// is read.
        /// </summary>
        public string GetActiveID(bool includeWhileTweening)
        {
            if (_stack.IsEmpty)
            {
                return null;
            }

            if (_stack.Top.IsTweening() && !includeWhileTweening)
            {
                if (_stack.Count == 1)
                {
                    return null;
                }

                return _stack.ElementAt(_stack.Count - 2).config.id;
            }

            return _stack.Peek().config.id;
        }

        protected override void ReleaseGameObject()
        {
            Game.serv.dialogs.OnPopupAdded.Remove(OnPopupAdded);
            Game.ctx.events.RemoveListener(GameEventType.DefaultModeAfterStarted, ClearSelected);
            UIUtil.GetButton(_go, "Button").onClick.RemoveAllListeners();

            _pool.Release();
            _pool = null;
            _stack = null;
            _buttontext = null;
        }

        /// <summary>
        /// An empty stack opens the main ribbon. Otherwise a press first leaves any non-default
        /// input mode and returns without popping, so a second press is needed to pop. The stack is
        /// unchanged in that case, so the icon stays as it is.
        /// </summary>
        private void OnClick()
        {
            if (_stack.IsEmpty)
            {
                Open();
            }
            else
            {
                // back out of mode first
                if (!DefaultInputMode.IsDefaultActive)
                {
                    DefaultInputMode.Start(false);
                    return;
                }
                
                // The popped ribbon goes back to the pool to be reused rather than discarded.
                Ribbon popped = _stack.Pop();
                _pool.ReturnRibbon(popped);
                
                // in case we've deleted our building or whatever
                Game.ctx.board.DoDeselectAll();
            }

            SetIcon();
        }

        private void Open()
        {
            // Does not refresh the icon, so callers run SetIcon after it.
            Ribbon ribbon = _pool.GetRibbon(UIRibbonsUtil.GetConfigOrNull("main"));
            _stack.Push(ribbon);
        }

        internal void Reset()
        {
            // Closes every ribbon and then leaves exactly the main ribbon open, showing the close
            // icon.
            ForceCloseRibbon();
            Open();
            SetIcon();
        }

        private void SetIcon()
        {
            // Example: zero ribbons show the open icon, one shows close, and three show back.
            if (_stack.IsEmpty == true)
            {
                _buttontext.text = Services.Loc.Get("ui.ribbon.button.icon");
            }
            else if (_stack.Count == 1)
            {
                _buttontext.text = Services.Loc.Get("ui.ribbon.button.icon.close");
            }
            else
            {
                _buttontext.text = Services.Loc.Get("ui.ribbon.button.icon.back");
            }
        }

        /// <summary>
        /// Push a ribbon for a specific ribbon config (i.e. submenus)
        /// called by Ribbon to populate the next submenu in the stack
        /// </summary>
        /// <param name="config"></param>
        public void Push(UIRibbonDef config)
        {
            // Unlike Open, Push refreshes the icon itself, so pushing a second ribbon switches it
            // from close to back.
            Ribbon ribbon = _pool.GetRibbon(config);
            _stack.Push(ribbon);
            SetIcon();
        }

        public void ForceFlushAll()
        {
            if (!_stack.IsEmpty)
            {
                // Only the top ribbon is flushed; lower ribbons are left as they are.
                _stack.Peek().FlushAll();
            }
        }

        public void ForceCloseRibbon()
        {
            // Each pass goes through OnClick, so the first pass may only leave a non-default input
            // mode. The loop ends only if DefaultInputMode.Start leaves default mode active, so
            // that later passes pop. Every popping pass also deselects the board.
            while (_stack.IsEmpty == false)
            {
                OnClick();
            }
        }

        /// <summary>
        /// Keep the button that opened a submenu highlighted. Used in tandem 
        /// with ButtonContext. When clicking on the deck box, toggles the
        /// opening/closing of ribbon's main menu
        /// </summary>
        /// <param name="button"></param>
        public void SelectButton(UnityEngine.UI.Button button)
        {
            // wipe old selection
            UnityEngine.UI.Button oldselection = selected;
            // Cleared before Refresh, so the old button is refreshed while selected no longer
            // points at it.
            selected = null;

            if (oldselection != null)
            {
                oldselection.gameObject.GetComponent<ButtonContext>().Refresh();
            }

            // clear close/open without any second-time-click
            if (button == null)
            {
                return;
            }

            if (button == oldselection)
            {
                // back out of building if you click the opener again.
                Game.ctx.hud.placing.HideByRibbon();
                
                // Invokes the delegate returned by GetResetAction. selected stays null, so a third
                // click on the same button selects it again.
                UIRibbonsUtil.GetResetAction()();
            }
            else
            {
                selected = button;
                selected.gameObject.GetComponent<ButtonContext>().Refresh();
            }
        }

        /// <summary>
        /// Smartly handle the initialization of ribbon buttons
        /// </summary>
        class RibbonPool
        {
            const int MAX_COUNT = 3;
            /// <summary>
            /// A ribbon stays in _active from GetRibbon until ReturnRibbon. _inactive holds
            /// returned ribbons waiting to be reused.
            /// </summary>
            List<Ribbon> _active = new List<Ribbon>();
            List<Ribbon> _inactive = new List<Ribbon>();

            public RibbonPool()
            {
            }

            public Ribbon GetRibbon(UIRibbonDef config)
            {
                Ribbon ribbon;
                if (_inactive.Count > 0)
                {
                    // Takes the most recently returned ribbon and refills it with the new config
                    // instead of building a new one.
                    ribbon = _inactive.RemoveLast();
                    ribbon.Repopulate(config);
                }
                else
                {
                    ribbon = new Ribbon(config);
                }

                _active.Add(ribbon);
                return ribbon;
            }

            public void ReturnRibbon(Ribbon ribbon)
            {
                // Only moves the ribbon between the lists; nothing here hides it.
                _active.Remove(ribbon);
                _inactive.Add(ribbon);
            }

            public void Release()
            {
                // Hides every ribbon in both lists and then drops the lists, so the pool cannot
                // hand out ribbons afterwards.
                foreach(var ribbon in _active)
                {
                    ribbon.Hide();
                }

                foreach(var ribbon in _inactive)
                {
                    ribbon.Hide();
                }

                _active = null;
                _inactive = null;
            }
        }

        private void ClearSelected(GameEvent obj)
        {
            // The event argument is ignored; only the selection is cleared.
            SelectButton(null);
        }

        private void OnPopupAdded()
        {
            // The popup on top of the dialog service is taken to be the one just added.
            var popup = Game.serv.dialogs.TopPopupUnsafe;

            switch (popup.RibbonBehavior)
            {
                case RibbonBehavior.Default:
                    // When a popup is created (ever), close the Ribbon.
                    ForceCloseRibbon();
                    break;
                case RibbonBehavior.LeaveOpen:
                    // When a popup is created, leave the Ribbon open.
                    // This is mainly for pipe and plumbing pop-ups.
                    SelectButton(null);
                    break;
                case RibbonBehavior.LeaveButton:
                    // Leave the ribbon alone
                    break;
                default:
                    // An unknown value leaves the ribbon and selection untouched apart from the
                    // warning.
                    Logger.Warning($"unknown Ribbon Behavior: {popup.RibbonBehavior}");
                    break;
            }
        }
    }
}
