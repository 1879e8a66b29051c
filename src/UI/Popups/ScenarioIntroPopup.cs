/*
 * A scenario's story panel: a character's portrait and a text, shown by the scenario script. When
 * it names a quest, closing the panel opens that quest's contract.
 */
using Game.Services;
using Game.UI.Session.Quests;
using Game.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Popups
{
    public class ScenarioIntroPopup : BasePopup
    {
        private string _lockey;
        /// <summary>
        /// Id of a quest whose contract opens when the panel is closed. Null means no quest
        /// follows.
        /// </summary>
        private string _showquest;
        private string _person;

        public ScenarioIntroPopup(string lockey, string showquest, string person) : base(true)
        {
            _lockey = lockey;
            _showquest = showquest;
            _person = person;
        }

        protected override GameObject CreateAndAttachGameObject()
        {
            return UIUtil.MakeUIPrefab(UIPrefab.ScenarioIntroPopup, UIUtil.FindCanvas());
        }

        protected override void InitializeGameObject()
        {
            UIUtil.GetTextMesh(_go, "Panel/Text").text = Loc.Get(_lockey);
            UIUtil.GetTextMesh(_go, "Panel/Ok Button/Text").text = Loc.Get("button.continue");
            UIUtil.GetButton(_go, "Panel/Ok Button").onClick.SetListener(Close);

            // The portrait is looked up by a sprite name built from the person. If no sprite is
            // found, the image object is hidden rather than left blank.
            var spritename = UIPrefabNames.MakeTutorialPortraitSpriteName(_person);
            var sprite = Game.serv.dialogs.multisprites.FindOrTryResourceLoad(spritename);
            var image = UIUtil.GetUIComp<Image>(_go, "Panel/Images/Character");
            if (sprite != null)
            {
                image.sprite = sprite;
            }
            image.gameObject.SetActive(sprite != null);
        }

        protected override void ReleaseGameObject()
        {
            // The OK button's listeners are dropped along with the object, so a later rebuild does
            // not stack a second Close.
            UIUtil.GetButton(_go, "Panel/Ok Button").onClick.RemoveAllListeners();
        }

        public override void Close()
        {
            // The base close runs first, so the quest popup is added only after this panel has
            // closed.
            base.Close();

            if (_showquest != null)
            {
                var def = Game.ctx.quest.settings.FindItem(_showquest);
                // A quest id that matches no quest is skipped without any message.
                if (def != null)
                {
                    Game.serv.dialogs.AddPopup(new QuestPopup(def));
                }
            }
        }
    }
}
