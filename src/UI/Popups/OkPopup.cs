/*
 * A pausing popup with a message and one OK button, which runs an optional callback and then
 * removes the popup; tapping the background does the same as OK. SetOkButtonInteractable can
 * disable or relabel the button while the popup's object exists, which is from push until pop.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Game.Services;
using Game.Util;


namespace Game.UI.Popups
{
    public class OkPopup : BasePopup
    {
        protected string _message;
        protected Action _onok;

        public OkPopup(string message, Action okCallback) : base(pauses: true, ribbon: RibbonBehavior.LeaveButton)
        {
            _message = message;
            _onok = okCallback;
        }

        public static OkPopup Show(string message, Action okCallback = null)
        {
            var popup = new OkPopup(message, okCallback);
            Game.serv.dialogs.AddPopup(popup);
            return popup;
        }

        public static void Hide(BasePopup popup)
        {
            Game.serv.dialogs.RemovePopup(popup);
        }
        
        protected override GameObject CreateAndAttachGameObject()
        {
            return UIUtil.MakeUIPrefab(UIPrefab.OKPopup, UIUtil.FindCanvas());
        }

        protected override void InitializeGameObject()
        {
            UIUtil.GetButton(_go, "Panel/Ok Button").onClick.AddListener(OnOk);
            UIUtil.GetTextMesh(_go, "Panel/Ok Button/Text").text = Loc.Get("button.ok");
            UIUtil.GetTextMesh(_go, "Panel/Body").text = _message;
            UIUtil.ForceRectSizeHack(UIUtil.GetChild(_go, "Panel/Body"), 200f, 10f);
        }

        protected override void ReleaseGameObject()
        {
            UIUtil.GetButton(_go, "Panel/Ok Button").onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Clearing the callback and message before the base pop drops the references the popup
        /// holds.
        /// </summary>
        public override void OnPopped()
        {
            _onok = null;
            _message = null;
            base.OnPopped();
        }

        /// <summary>
        /// A null label keeps the current text. A call before OnPushed or after OnPopped finds no
        /// object to change.
        /// </summary>
        public void SetOkButtonInteractable(bool interactable, string newlabel = null)
        {
            UIUtil.GetButton(_go, "Panel/Ok Button").interactable = interactable;
            if (newlabel != null)
            {
                UIUtil.GetTextMesh(_go, "Panel/Ok Button/Text").text = newlabel;
            }
        }

        /// <summary>
        /// Unlike OkCancelPopup, a background tap confirms, so the OK callback runs.
        /// </summary>
        protected override void OnTapToClose()
        {
            OnOk();
        }
        
        /// <summary>
        /// The callback runs first and removal second, so any work in it runs while showing is
        /// still true.
        /// </summary>
        protected void OnOk()
        {
            if (!(_onok is null))
            {
                _onok();
            }
            Hide(this);
        }
    }
}
