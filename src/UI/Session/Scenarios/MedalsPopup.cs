/*
 * Fills the medals popup for the current scenario with one column for each medal definition. Each
 * column shows the medal's name, info and goal details. The column shows the medal image for its
 * level when that medal is completed in the scenario. Clicking a card toggles its collapsible
 * explanation. The card whose level equals highlightedLevel gets a MedalsContext that pulses its
 * visible medal images every frame.
 */
using Game.Services;
using Game.Session;
using Game.Session.Quests;
using Game.Session.Sim;
using Game.Util;
using System;
using MideTra.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Game.UI.Popups;

namespace Game.UI.Session.Scenarios
{
    public class MedalsPopup : BasePopup
    {
        /// <summary>
        /// A card is highlighted only when its medal level equals this value; the default -1 is
        /// passed through unchanged when no level is given.
        /// </summary>
        public int highlightedLevel = -1;
        
        public MedalsPopup(int highlightedLevel = -1)
        {
            this.highlightedLevel = highlightedLevel;
        }

        // —————
        // Contents highlighting
        // —————
        
        protected override GameObject CreateAndAttachGameObject()
        {
            return UIUtil.MakeUIPrefab(UIPrefab.MedalsPopup, UIUtil.FindCanvas());
        }

        protected override void InitializeGameObject()
        {
            var currentscenario = Game.serv.scenarios.GetCurrentScenarioDefinition();

            UIUtil.GetButton(_go, "Panel/Close Button").onClick.SetListener(Close);

            UIUtil.GetTextMesh(_go, "Panel/Title").text = Loc.Get(
                "scenario.medals.title", 
                "title", Loc.Get(currentscenario.locname));

            // Columns are built once when the popup opens and are not refreshed while it stays
            // open.
            MakeAndUpdateColumns();
        }

        protected override void ReleaseGameObject()
        {
        }

        private void MakeAndUpdateColumns()
        {
            var container = UIUtil.GetChild(_go, "Panel/Columns");
           
            // Grab the definitions and create the UI
            var list = Game.serv.scenarios.GetMedalDefinitions(Game.ctx.scenario.scenarioid);
            // A missing definition list only logs a warning and leaves the column container empty.
            if (list == null)
            {
                Logger.Warning("Missing scenario conditions for " + Game.ctx.scenario.scenarioid);
                return;
            }
            
            foreach (var medaldef in list)
            {
                var medal = UIUtil.MakeUIPrefab(UIPrefab.MedalsColumn, container);
                
                var card = UIUtil.GetChild(medal, "Card");
                UIUtil.GetTextMesh(card, "Title").text = Loc.Get(medaldef.locname);
                UIUtil.GetTextMesh(card, "Info").text = Loc.Get(medaldef.locdesc);
                UIUtil.GetTextMesh(card, "Explanation/Contents/Text").text = GetMedalDetails(medaldef);
                
                // The context carries each card's level and highlight flag for the per-frame
                // pulse, and gives OnExplainClick the card object to search from.
                var ctx = card.AddComponent<MedalsContext>();
                ctx.level = medaldef.level;
                ctx.highlighted = medaldef.level == highlightedLevel;
                
                card.GetComponent<Button>().onClick.SetListener(() =>
                {
                    OnExplainClick(ctx);
                });

                var medalsobj = UIUtil.GetChild(card, "Medals");
                var medals = medalsobj.transform;

                var status = Game.ctx.medals.IsMedalCompletedInScenario(medaldef.id);
                for (int i = 0, count = medals.childCount; i < count; i++)
                {
                    // Only the child whose index equals the medal level is shown, and only if
                    // completed: a completed level-2 medal shows child 2 alone, and an uncompleted
                    // one hides all of them.
                    var active = status && i == medaldef.level;
                    medals.GetChild(i).gameObject.SetActive(active);
                }
            }
        }
        
        private void OnExplainClick(MedalsContext ctx)
        {
            var collapse = UIUtil.GetUIComp<CollapsingPanelLayout>(ctx.gameObject, "Explanation");
            collapse.Toggle();
        }
        
        private String GetMedalDetails(MedalDefinition medaldef)
        {
            // The pooled builder is returned through ProduceValueAndFree at the end, so every path
            // must reach that return.
            var sb = StringBuilderPool.Instance.Allocate();
            sb.AppendLine(Loc.Get("scenario.medals.medalgoals"));
            sb.AppendLine();
                
            // Lookup all the goalids.
            var medal = Game.ctx.medals.FindActiveUnsafe(medaldef.id);
            // Goal descriptions come from the medal's active record; when there is none, the
            // congratulations line is shown instead.
            if (medal != null)
            {
                foreach (var goalid in medal.goalids)
                {
                    Game.ctx.goal.ProduceGoalDescription(goalid, sb);
                }
            }
            else
            {
                // Player has obtained all of the medals in this scenario and has acquired all available scenario medals
                sb.AppendLine(Loc.Get("scenario.medals.congrats.mo"));
            }
            return StringBuilderPool.Instance.ProduceValueAndFree(sb);
        }

        public class MedalsContext : MonoBehaviour
        {
            public int level;
            public bool highlighted;

            /// <summary>
            /// Non-highlighted cards return at once; for a highlighted card, active medal images
            /// get alpha |sin(time)|, cycling 0 to 1 to 0 about every 3.14 seconds.
            /// </summary>
            void Update()
            {
                if (!highlighted) { return; }
                
                var medalsobj = UIUtil.GetChild(gameObject, "Medals");
                Transform medals = medalsobj.transform;
                for (int i = 0, count = medals.childCount; i < count; i++)
                {
                    var child = medals.GetChild(i);
                    // Hidden medals are skipped, so a highlighted but uncompleted medal has
                    // nothing to pulse.
                    if (!child.gameObject.activeSelf) { continue; }
                    var image = child.gameObject.GetComponent<Image>();
                    image.color = new Color(1, 1, 1, Mathf.Abs(Mathf.Sin(Time.time)));
                }
            }
        }
    }
}
