/*
 * Shows a confirmation bubble at a screen position, with an optional message, an optional cost
 * line, an OK button that appears only when it has a callback, and an optional swipe-finger hint.
 * ShowPlacement shows the dialog and fills in text and the button before placing it, so placement
 * uses the final size. Pressing OK runs the callback, clears the button's listeners and hides the
 * bubble.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Game.UI.Session.HUD;
using Game.Session.Sim;
using Game.Session.Entities.Config;
using Game.Services;
using Game.Util;

namespace Game.UI.Session
{
    public class HUDPlacementConfirm : BaseDialog
    {
        public HUDPlacementConfirm()
            : base(silent: false)
        {
            
        }

        /// <summary>
        /// Message-only form: no cost is shown, and because onOkay is null the OK button is hidden.
        /// </summary>
        public void ShowPlacement(Vector2 screenpos, string message, bool finger = false)
        {
            ShowPlacement(screenpos, message, null, null, null, finger);
        }

        public void ShowPlacement(Vector2 screenpos, string message, Money? cost, Action onClose, Action onOkay, bool finger = false)
        {
            Show();
            SetMessageOrCost(message, cost);
            SetButtons(onClose, onOkay);
            // Placement comes after the content is set because the layout size depends on the
            // message and cost.
            SetPosition(screenpos);
            SetFinger(finger);
        }

        private void SetPosition(Vector2 screenpos)
        {
            // Forcing the layout rebuild makes the size reflect the new content before it is kept
            // inside the canvas.
            UIUtil.ForceRebuildLayoutImmediate(_go);

            Canvas canvas = UIUtil.FindCanvas().GetComponent<Canvas>();
            // Screen pixels divided by the canvas scale factor give canvas units, e.g. (800, 600)
            // at scale 2 becomes (400, 300).
            Vector2 pos = screenpos / canvas.scaleFactor;
            UIUtil.PlaceUIObjectInsideCanvas(_go, pos);
        }

        private void SetMessageOrCost(string message = null, Money? cost = null)
        {
            // A null message hides the text panel, although the text is still assigned.
            UIUtil.GetChild(_go, "Text Panel").SetActive(message != null);
            UIUtil.GetTextMesh(_go, "Text Panel/Text").text = message;

            // A null cost gives empty text and a hidden cost panel, a cost of 0 gives the free
            // label, and any other amount is cast to int and formatted into the cash-cost label.
            string costText = cost == null ? string.Empty : cost == 0 ? Loc.Get("ui.withicon.free") : Loc.Get("ui.withicon.cashcost", "x", Loc.FormatNumber((int)cost));

            UIUtil.GetChild(_go, "Cost Panel").SetActive(cost != null);
            UIUtil.GetTextMesh(_go, "Cost Panel/Text").text = costText;
        }

        private void SetButtons(Action onClose = null, Action onOkay = null)
        {
            Button ok = UIUtil.GetButton(_go, "Ok Button");

            SetButton(ok, onOkay, "button.confirm");
        }

        private void SetButton(Button button, Action callback, string lockey)
        {
            // A null callback makes the button non-interactable and hidden, shows the off icon and
            // greys out its label.
            bool active = callback != null;

            button.interactable = active;
            button.gameObject.SetActive(active);

            UIUtil.GetChild(button.gameObject, "Frame/Icon On").SetActive(active);
            UIUtil.GetChild(button.gameObject, "Frame/Icon Off").SetActive(!active);

            UIUtil.GetTextMesh(button.gameObject, "Text").text = Loc.Get(lockey).ColorifyTextMesh("808080FF", !active);
            button.onClick.SetListener(
                () =>
                {
                    if (callback != null)
                    {
                        callback();
                    }

                    // The callback runs before the reset, then the bubble always hides after a
                    // press.
                    ResetButtonsAndHide();
                }

            );
        }

        private void SetFinger(bool active)
        {
            UIUtil.GetChild(_go, "Finger Swipe").SetActive(active);

        }

        private void ResetButtonsAndHide()
        {
            // Guards against the game object being gone when the reset runs.
            if (_go != null)
            {
                SetFinger(false);
                UIUtil.GetButton(_go, "Ok Button").onClick.RemoveAllListeners();
                Hide();
            }
        }

        protected override GameObject CreateGameObject()
        {
            return UIUtil.MakeUIPrefab(UIPrefab.HUDPlacementConfirmation, UIUtil.FindCanvas());
        }

        protected override void InitializeGameObject()
        {
            // Nothing to do
        }

        protected override void ReleaseGameObject()
        {
            // Nothing to do
        }
    }
}
