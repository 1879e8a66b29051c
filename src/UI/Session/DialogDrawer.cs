/*
 * Builds the slide-out drawer whose buttons open report popups. BaseDrawer calls CreateGameObject,
 * then InitializeGameObject to wire up the prefab, and later ReleaseGameObject to unhook it. Open
 * closes the layers drawer first, and LayersDrawer.Open closes this one, so opening either drawer
 * closes the other.
 */
using Assets.Code.Music;
using Game.UI.Session.Ada;
using Game.UI.Session.Hotels;
using Game.UI.Session.Lot;
using Game.UI.Session.Quests;
using Game.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Session
{
    public class DialogDrawer : BaseDrawer
    {
        protected override GameObject CreateGameObject()
        {
            return UIUtil.MakeUIPrefab(UIPrefab.DrawerDialogs, UIUtil.FindCanvas());
        }

        protected override void InitializeGameObject()
        {
            // this is clickable but isn't initialized till something else happens.
            _go.name = "DialogDrawer";
            // _shelf, _contents and _chevron are inherited fields, looked up in this order because
            // each path starts from the object found before it.
            _shelf = UIUtil.GetChild(_go, "Shelf");
            _contents = UIUtil.GetChild(_shelf, "Contents");
            _chevron = UIUtil.GetTextMesh(_contents, "Chevron/Text");

            UIUtil.GetChild(_go, "Toggle/Button").GetComponent<PlayUISound>().EffectCategory = UIEffectType.PanelRollout;
            // The outer toggle and the chevron inside the shelf both call ToggleDrawer, so either
            // one opens or closes the drawer.
            UIUtil.GetButton(_go, "Toggle/Button").onClick.AddListener(ToggleDrawer);

            UIUtil.GetChild(_contents, "Chevron").GetComponent<PlayUISound>().EffectCategory = UIEffectType.PanelRollout;
            UIUtil.GetButton(_contents, "Chevron").onClick.AddListener(ToggleDrawer);

            // Hotels and Performers depend on the same setting, so they are shown or hidden
            // together.
            UIUtil.GetChild(_contents, "Hotels").SetActive(Game.settings.isEPHotelsEnabled());
            UIUtil.GetChild(_contents, "Performers").SetActive(Game.settings.isEPHotelsEnabled());

            // Each click adds a new popup instance through the dialog service. ADA goes through
            // AdaReport.Show instead.
            UIUtil.GetButton(_contents, "Contracts").onClick.AddListener(() =>
            {
                Game.serv.dialogs.AddPopup(new QuestPopup());
            });
            UIUtil.GetButton(_contents, "ADA").onClick.AddListener(() =>
            {
                AdaReport.Show();
            });
            UIUtil.GetButton(_contents, "Hotels").onClick.AddListener(() =>
            {
                Game.serv.dialogs.AddPopup(new HotelRoomsPopup());
            });
            UIUtil.GetButton(_contents, "Performers").onClick.AddListener(() =>
            {
                Game.serv.dialogs.AddPopup(new PerformerListPopup());
            });
            UIUtil.GetButton(_contents, "Building Stats").onClick.AddListener(() =>
            {
                Game.serv.dialogs.AddPopup(new LotInfoPopup());
            });

            // Called last, after Hotels and Performers have been shown or hidden.
            SetWidth();
        }

        protected override void ReleaseGameObject()
        {
            _shelf = null;
            _contents = null;
            // Walking every child removes all click listeners, including the lambdas above, which
            // have no stored references to remove one by one.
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
            Game.ctx.hud.layers.Close();
            base.Open();
        }
    }
}
