/*
 * Shows a tutorial message box at one of three placements on the root canvas. Its text is either a
 * raw message or a localized key, and a continue button is shown only on request. The button asks
 * the tutorial service to hide the info. A character portrait sprite is loaded by name and applied
 * when found.
 */
using System;
using Game.Services;
using Game.Session;
using Game.Util;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Game.UI.Session.Tutorial
{
    public class TutorialInfoDialog : BaseDialog
    {
        public enum Type
        {
            TopRight,
            TopCenter,
            MiddleCenter
        }

        private Type _type;
        private string _message;
        private string _lockey;
        private bool _showButton;
        private string _character;

        public TutorialInfoDialog(Type type, string lockey, string message, bool showButton, string character) : base(true)
        {
            _type = type;
            _lockey = lockey;
            // When a raw message is given it replaces the localized key's text.
            _message = message;
            _showButton = showButton;
            _character = character;
        }
                
        internal GameObject go { get { return _go; } }
        
        protected override GameObject CreateGameObject()
        {
            switch (_type)
            {
                case Type.TopCenter:
                    return UIUtil.MakeUIPrefab(UIPrefab.TutorialTopCenterInfo, UIUtil.FindCanvas());
                case Type.TopRight:
                    return UIUtil.MakeUIPrefab(UIPrefab.TutorialTopRightInfo, UIUtil.FindCanvas());
                case Type.MiddleCenter:
                    return UIUtil.MakeUIPrefab(UIPrefab.TutorialMiddleCenterInfo, UIUtil.FindCanvas());
                // Unknown types log an error and fall back to the top-right layout.
                default:
                    Logger.Error("Unknown tutorial dialog type: " + _type);
                    return UIUtil.MakeUIPrefab(UIPrefab.TutorialTopRightInfo, UIUtil.FindCanvas());
            }
        }

        protected override void InitializeGameObject()
        {
            UIUtil.GetTextMesh(_go, "Text").text = _message ?? Loc.Get(_lockey);

            // The continue listener is added only when the button is shown.
            if (_showButton) { 
                UIUtil.GetTextMesh(_go, "Button/Text").text = Loc.Get("button.continue");
                UIUtil.GetButton(_go, "Button").onClick.AddListener(OnButtonClick);
            }
            
            // Hides the button object when it is not requested, so the dialog then closes only
            // through the tutorial service.
            UIUtil.GetChild(_go, "Button").gameObject.SetActive(_showButton);

            var spritename = UIPrefabNames.MakeTutorialPortraitSpriteName(_character);
            var sprite = Game.serv.dialogs.multisprites.FindOrTryResourceLoad(spritename);
            // A missing portrait only logs a warning and leaves the prefab's image as it was.
            if (sprite != null)
            {
                var character = UIUtil.GetChild(_go, "Panel/Images/Character");
                var image = character.GetComponent<Image>();
                image.sprite = sprite;
            }
            else
            {
                Logger.Warning("Missing chat sprite: " + spritename);
            }
        }

        protected override void ReleaseGameObject()
        {
            // Clears all listeners even when none were added because the button was hidden.
            UIUtil.GetButton(_go, "Button").onClick.RemoveAllListeners();
        }
        
        private void OnButtonClick()
        {
            Game.serv.tutorial.HideInfo();
        }
    }
}
