/*
 * Keeps at most one loading popup, which does not pause the game and is tracked in the static
 * instance. MakeAndShow creates and pushes it, and HideAndDestroy removes it, clears instance and
 * starts the camera pre-cull. UpdateProgress stores the progress and sets the title, which
 * defaults to a localized percentage.
 */
using System;
using MideTra.Math;
using UnityEngine;
using UnityEngine.UI;
using Game.Services;
using Game.Util;


namespace Game.UI.Popups
{
    public class LoadingPopup : BasePopup
    {
        public LoadingPopup() : base(false, RibbonBehavior.Default)
        {
            
        }

        public static LoadingPopup instance { get; private set; }
        /// <summary>
        /// Hides the base property that reports each popup's own state; this one only reports
        /// whether instance is set.
        /// </summary>
        public static new bool showing => instance != null;

        public static void MakeAndShow()
        {
            if (instance != null)
            {
                Logger.Warning("Failed to show loading popup, it already exists");
                return;
            }

            instance = new LoadingPopup();
            Game.serv.dialogs.AddPopup(instance);
            
        }
        
        /// <summary>
        /// Pre-cull starts only after a popup was actually removed; a call with no instance returns
        /// early.
        /// </summary>
        public static void HideAndDestroy()
        {
            if (instance == null)
            {
                Logger.Warning("Failed to hide loading popup, it already exists");
                return;
            }
            Game.serv.dialogs.RemovePopup(instance);
            instance = null;
            Game.serv.camera.preCull.Start();
        }
        
        public float progress { get; private set; }

        protected override GameObject CreateAndAttachGameObject()
        {
            return UIUtil.MakeUIPrefab(UIPrefab.LoadingPopup, UIUtil.FindCanvas());
        }
        
        protected override void InitializeGameObject()
        {
            // The loading quote is picked with this generator, seeded from the current time.
            IRandom rnd = new NonRandomMock();
            rnd.Init(DateTime.Now);
            UIUtil.GetTextMesh(_go, "Panel/Body").text = Loc.Get("hud.loadingquotes", rnd);
            UpdateProgress(0f);

            UIUtil.ForceRebuildTextLayoutImmediate(UIUtil.GetChild(_go, "Panel"));
        }

        protected override void ReleaseGameObject()
        {

        }

        public void UpdateProgress(float progress, string message = null)
        {
            this.progress = progress;
            // With no message, the title becomes the localized loading text with
            // Loc.Percentage(progress) as its percent argument, so the call from
            // InitializeGameObject shows the zero value.
            if (message == null)
            {
                message = Loc.Get("hud.loading", "percent", Loc.Percentage(progress));
            }
            UIUtil.GetTextMesh(_go, "Panel/Title").text = message;
        }

        protected override void OnTapToClose()
        {
            // tapping doesn't close this popup
        }
    }
}
