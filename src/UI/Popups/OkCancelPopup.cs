/*
 * A pausing popup with a message and OK and Cancel buttons. Each button runs its optional callback
 * and then removes the popup through the dialogs service, and tapping the background counts as
 * Cancel. Listeners added in InitializeGameObject are removed again in ReleaseGameObject, before
 * the object is destroyed.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Game.Services;
using Game.Util;


namespace Game.UI.Popups
{
    public class OkCancelPopup : BasePopup
    {
        protected string _message;
        protected Action _onok;
        protected Action _oncancel;

        /// <summary>
        /// Either callback may be null, in which case that button only closes the popup.
        /// </summary>
        public OkCancelPopup(string message, Action okCallback, Action cancelCallback) : base(pauses: true, ribbon: RibbonBehavior.LeaveButton)
        {
            _message = message;
            _onok = okCallback;
            _oncancel = cancelCallback;
        }

        /// <summary>
        /// Returns the popup so callers can keep it, for example to pass to Hide later.
        /// </summary>
        public static OkCancelPopup Show(string message, Action okCallback = null, Action cancelCallback = null)
        {
            var popup = new OkCancelPopup(message, okCallback, cancelCallback);
            Game.serv.dialogs.AddPopup(popup);
            return popup;
        }

        /// <summary>
        /// Removes whatever popup is passed in, not only instances of this class.
        /// </summary>
        public static void Hide(BasePopup popup)
        {
            Game.serv.dialogs.RemovePopup(popup);
        }
        
        protected override GameObject CreateAndAttachGameObject()
        {
            return UIUtil.MakeUIPrefab(UIPrefab.OKCancelPopup, UIUtil.FindCanvas());
        }

        protected override void InitializeGameObject()
        {
            UIUtil.GetButton(_go, "Panel/Ok Button").onClick.AddListener(OnOk);
            UIUtil.GetButton(_go, "Panel/Cancel Button").onClick.AddListener(OnCancel);
            UIUtil.GetTextMesh(_go, "Panel/Ok Button/Text").text = Loc.Get("button.ok");
            UIUtil.GetTextMesh(_go, "Panel/Cancel Button/Text").text = Loc.Get("button.cancel");
            UIUtil.GetTextMesh(_go, "Panel/Body").text = _message;
            UIUtil.ForceRectSizeHack(UIUtil.GetChild(_go, "Panel/Body"), 200f, 10f);
        }

        protected override void ReleaseGameObject()
        {
            UIUtil.GetButton(_go, "Panel/Cancel Button").onClick.RemoveAllListeners();
            UIUtil.GetButton(_go, "Panel/Ok Button").onClick.RemoveAllListeners();
        }

        public override void OnPopped()
        {
            _onok = null;
            _message = null;
            base.OnPopped();
        }

        /// <summary>
        /// Background taps take the cancel path, including its callback.
        /// </summary>
        protected override void OnTapToClose()
        {
            OnCancel();
        }
        
        /// <summary>
        /// The callback runs before removal, so it runs while showing is still true.
        /// </summary>
        protected void OnOk()
        {
            if (!(_onok is null))
            {
                _onok();
            }
            Hide(this);
        }
        
        protected void OnCancel()
        {
            if (!(_oncancel is null))
            {
                _oncancel();
            }
            Hide(this);
        }
    }
}
