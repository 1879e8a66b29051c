/*
 * Builds the tutorials menu with one collapsing card for each tutorial whose visibility
 * requirements are met, in settings order, and then hooks the scroll gradient to the scroll view.
 * A card's play button is enabled only when that tutorial's own requirements are satisfied, and it
 * starts that tutorial through the tutorial service.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Game.Util;
using Game.Services;


namespace Game.UI.Menu
{
    public class TutorialsHolder : MainMenuHolder
    {
        public TutorialsHolder(MainMenuDialog menu)
            : base(UIPrefab.MenuTutorials, menu)
        {
        }

        protected override void InitializeGameObject()
        {
            base.InitializeGameObject();
            int imageInd = 0;
            foreach (var tut in Game.serv.tutorial.settings.tutorials)
            {
                // Hidden tutorials are skipped without advancing imageInd, so images are picked by
                // shown position: if A is hidden, B and C get images 0 and 1.
                if (!tut.visreqs.AllSatisfied())
                {
                    continue;
                }
                
                MakeCard(tut, imageInd);
                imageInd++;
            }

            var scrollRect = UIUtil.GetUIComp<ScrollRect>(_go, "Container/Scroll View");
            var scrollGradient = UIUtil.GetUIComp<ScrollGradient>(_go, "Container/Scroll View");
            scrollGradient.Initialize(scrollRect);

        }

        void MakeCard(TutorialDefinition tut, int ind)
        {
            var go = UIUtil.MakeUIPrefab(UIPrefab.CollapsingTutorialCard, _cards);
            var card = UIUtil.GetChild(go, "Card");
            UIUtil.GetTextMesh(card, "Title").text = Loc.Get(tut.locname);
            UIUtil.GetTextMesh(card, "Contents/Text").text = Loc.Get(tut.locdesc);

            bool visible = tut.reqs.AllSatisfied();
            var button = UIUtil.GetButton(card, "Button");
            button.interactable = visible;
            button.onClick.SetListener(() => StartTutorial(tut.id));
            UIUtil.GetButtonText(button).text = visible ?
                Loc.Get("tutorials.play") : TextUtil.ColorifyTextMesh(Loc.Get("tutorials.locked"), "808080FF", true);
            // The Images child needs at least as many children as there are shown cards.
            UIUtil.GetChild(card, "Images").transform.GetChild(ind).gameObject.SetActive(true);

        }

        void StartTutorial(string id)
        {
            Game.serv.tutorial.StartTutorial(id);
        }

    }
}
