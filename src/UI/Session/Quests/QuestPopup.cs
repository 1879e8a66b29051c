/*
 * Builds and drives the scrollable quest list popup. It creates one collapsible card for each
 * quest that is not completed and is visible, sorted by QuestManager.SortQuests. Each card then
 * shows as active, open to sign, or locked, with a matching status line, band icon and sign or
 * cancel button. The whole list is rebuilt on open, after a quest is started here and whenever the
 * manager reports a completed quest. The quest-complete subscription is added in
 * InitializeGameObject and removed in ReleaseGameObject. When a quest definition is passed in, the
 * popup scrolls to that card and expands its description after building.
 */
using Game.Services;
using Game.Session;
using Game.Session.Sim;
using Game.Util;
using System;
using System.Collections.Generic;
using System.Text;
using Game.Services.Settings;
using Game.Session.Quests;
using Game.UI.Popups;
using MideTra.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Game.UI.Session.Quests
{
    public class QuestPopup : BasePopup, ICancelableHudDialog
    {
        private GameObject _scrollview;
        /// <summary>
        /// Optional quest to focus on open; null means the list opens at its default scroll
        /// position with every card collapsed.
        /// </summary>
        private QuestDefinition _initialdef;
        
        // Save some GC
        private static StringBuilder _sb = new StringBuilder();
        
        /// <summary>
        /// Only stores the target quest; all UI work is deferred to InitializeGameObject.
        /// </summary>
        public QuestPopup(QuestDefinition def = null)
        {
            _initialdef = def;
        }

        /// <summary>
        /// Read on every access, so the popup always talks to the quest manager of the current
        /// Game.ctx.
        /// </summary>
        private QuestManager manager { get { return Game.ctx.quest; } }

        protected override bool _showUnderAnother
        {
            get { return true; }
        }

        protected override GameObject CreateAndAttachGameObject()
        {
            return UIUtil.MakeUIPrefab(UIPrefab.QuestDialog, UIUtil.FindCanvas());
        }
        
        protected override void InitializeGameObject()
        {
            // The static builder is shared by every QuestPopup instance, is replaced on each open
            // and is set to null on release.
            _sb = new StringBuilder();
            _scrollview = UIUtil.GetChild(_go, "Panel/Scroll View");
            
            UIUtil.GetButton(_go, "Panel/Close Button").onClick.AddListener(Close);
            UIUtil.GetTextMesh(_go, "Panel/Title").text = Loc.Get("ui.quests.title");
            UIUtil.GetTextMesh(_go, "Panel/Description").text = Loc.Get("ui.quests.description", "num", manager.activeQuestsMax);

            // Cards must exist before ShowQuest below, because ShowQuest locates the target by
            // scanning the built children.
            RefreshContents();
            manager.onQuestComplete.Add(OnQuestComplete);
            
            UIUtil.SetScrollRectElasticity(_scrollview);
            var sg = _scrollview.GetComponent<ScrollGradient>();
            sg.Initialize(_scrollview.GetComponent<ScrollRect>());
            
            if (_initialdef != null)
            {
                // Runs last so the content width used for the scroll position includes every card.
                ShowQuest(_initialdef);
            }
        }
        
        protected override void ReleaseGameObject()
        {
            // Also unhooks the banner callbacks that AddQuestEntry attached to each card.
            RemoveAllEntries(_scrollview);
            
            manager.onQuestComplete.Remove(OnQuestComplete);

            UIUtil.GetButton(_go, "Panel/Close Button").onClick.RemoveAllListeners();
            _scrollview = null;
            _sb = null;
        }
        
        private void ShowQuest(QuestDefinition def)
        {            
            // Find actual quest
            var contents = UIUtil.GetChild(_scrollview, "Contents");
            // index ends as the 1-based position of the matching card among cards that carry a
            // quest context, and stays 0 when nothing matches; if two cards share the id, the last
            // one wins.
            int index = 0;
            int count = 0;
            CollapsingPanelLayout desc = null;
            foreach (Transform child in contents.transform)
            {
                var ctx = child.gameObject.GetComponent<QuestEntryContext>();
                if (ctx != null && ctx.def != null)
                {
                    count++;
                    if (ctx.def.id == def.id)
                    {
                        index = count;
                        desc = UIUtil.GetUIComp<CollapsingPanelLayout>(child.gameObject, "Card/Description");
                    }
                }
            }
            
            // Show it and set scrollbar position
            var scroll = _scrollview.GetComponent<ScrollRect>();
            // With no match, index 0 clamps to position 0 (far left), and the error below is
            // logged.
            scroll.horizontalNormalizedPosition = CalculateNormalizedPosition(index, count, scroll);
            if (desc != null)
            {
                // Forced initialization lets the panel be shown in the same frame the card was
                // created.
                desc.ForceInitialize();
                desc.Show();
            }
            else
            {
                Logger.Error("Cannot show quest: {0}", def.id);
            }
        }

        /// <summary>
        /// The math reduces to (index - 1.625) / total, clamped at 0: for the 5th of 10 cards, (5 -
        /// 1.625) / 10 = 0.3375, while the first two cards both give 0.
        /// </summary>
        private float CalculateNormalizedPosition(float index, int total, ScrollRect scroll)
        {
            // Subtract 1.625 because _something_ else takes up 1.625 width so all of our card calcs are messed up
            // After "centering" everything, clamp so we don't go negative
            index = UnityEngine.Mathf.Clamp(index - 1.625f, 0, float.PositiveInfinity);
            
            // Positions are [0,1], 0 at left, 1 at right
            // Get width of content area
            var width = scroll.content.GetComponent<RectTransform>().rect.width;
            
            // Single item width in content area
            var itemSize = width / total;
            
            // The width cancels out, so the result depends only on index and total.
            return (itemSize * index) / width;
        }
        
        public void RefreshContents()
        {
            // Must run before the visual refresh, which walks the container children that this
            // step recreates.
            RegenerateEntries(manager.settings);
            RefreshEntriesVisualState(_scrollview);
        }

        private void OnEntryClick(GameObject entry)
        {
            // A quest that was just locked in flips the tutorial state to SessionComplete, which triggers a full popup 
            // refresh that wipes the game objects the button is attached to. Because of this, we manually refresh the 
            // contents of the quest dialog once a new quest is started instead of relying on the system event.
            var ctx = entry.GetComponent<QuestEntryContext>();
            manager.StartQuest(ctx.def.id);
            RefreshContents();
        }

        /// <summary>
        /// Unlike OnEntryClick, this does not rebuild the list itself; it passes the popup to
        /// AbandonQuest.
        /// </summary>
        private void OnCancelClick(GameObject entry)
        {
            var ctx = entry.GetComponent<QuestEntryContext>();
            manager.AbandonQuest(ctx.def.id, this);
        }

        /// <summary>
        /// Always cancelable, so a HUD cancel closes the popup through OnCancel.
        /// </summary>
        public bool CanCancel()
        {
            return true;
        }

        public void OnCancel()
        {
            Close();
        }

        private void OnQuestComplete(QuestCompletedRecord record)
        {
            RefreshContents();
        }

        /// <summary>
        /// Listeners are removed before destroying each card so the shared ToggleBanners delegate
        /// is not left on panels being thrown away.
        /// </summary>
        private void RemoveAllEntries(GameObject scrollview)
        {
            // Clear existing contents
            var contents = UIUtil.GetChild(scrollview, "Contents");
            foreach (Transform child in contents.transform)
            {
                var panel = UIUtil.GetUIComp<CollapsingPanelLayout>(child.gameObject, "Card/Description");
                panel.OnShow.Remove(CollapseUtils.ToggleBanners);
                panel.OnHide.Remove(CollapseUtils.ToggleBanners);
                UnityEngine.GameObject.Destroy(child.gameObject);
            }
        }
        
        private void RegenerateEntries(QuestSettings settings)
        {
            RemoveAllEntries(_scrollview);
            
            var list = new List<QuestDefinition>();
            // Completed quests and those the manager reports as not visible are skipped before
            // sorting, so only the remaining quests get cards.
            foreach (var def in settings.items)
            {
                if (manager.IsQuestCompleted(def.id)) 
                { 
                    continue;
                }
                if (!manager.IsQuestEntryVisible(def))
                {
                    continue;
                }
                list.Add(def);
            }
            list.Sort(QuestManager.SortQuests);
           
            var container = UIUtil.GetChild(_scrollview, "Contents");
            foreach (var def in list)
            {
                AddQuestEntry(container, def);
            }

            // Attach SFX *after* entries set up
            // Damn you, unstoppable event OnHide -> switch state -> destroy UI bashing
            UIUtil.AttachSFXToAllButtons(container);
        }

        private void AddQuestEntry(GameObject container, QuestDefinition def)
        {
            // Find and configure card
            var card = UIUtil.MakeUIPrefab(UIPrefab.CollapsingCard, container);
            var ctx = card.AddComponent<QuestEntryContext>();
            ctx.def = def;
            // Lock state is a snapshot taken when the card is built and is only recomputed on the
            // next rebuild.
            ctx.locked = !manager.IsQuestEntryAvailable(ctx.def);

            // Setup the card
            var collapse = UIUtil.GetUIComp<CollapsingPanelLayout>(card, "Card/Description");
            var cardContents = UIUtil.GetChild(card, "Card");
            // Clicking anywhere on the card body expands or collapses its description panel.
            UIUtil.GetButton(card, "Card").onClick.AddListener(() =>
            {
                collapse.Toggle();
            });
            CollapseUtils.SetImages(cardContents, UIPrefab.QuestImages);
            // Both show and hide fire ToggleBanners; RemoveAllEntries removes these same two
            // subscriptions.
            collapse.OnShow.Add(CollapseUtils.ToggleBanners);
            collapse.OnHide.Add(CollapseUtils.ToggleBanners);
        }

        private void RefreshEntriesVisualState(GameObject scrollView)
        {
            var contents = UIUtil.GetChild(scrollView, "Contents");
            Transform t = contents.transform;
            // The cap is read once and applied to every card in this pass.
            bool reachedmax = manager.isAtActiveQuestCap;
            for (int i = 0, l = t.childCount; i < l; i++)
            {
                var card = t.GetChild(i).gameObject;
                RefreshCard(card, reachedmax);
            }
        }

        private void RefreshCard(GameObject entry, bool reachedmax)
        {
            var ctx = entry.GetComponent<QuestEntryContext>();
            // Children without a quest context are left untouched.
            if (ctx == null) { return; }

            var card = UIUtil.GetChild(entry,"Card");
            var isactive = manager.IsQuestActive(ctx.def.id);
            // Open to sign means not locked, not already active and not at the active quest cap.
            var isunsigned = !ctx.locked && !isactive && !reachedmax;

            var status = "";
            if (!isactive)
            {
                // Reward shows the sum of both payouts, for example startcash 100 and endcash 400
                // display as 500.
                var payout = Loc.Money((Money)(ctx.def.startcash + ctx.def.endcash));
                status = Loc.Get(isunsigned ? "ui.quests.reward" : "ui.quests.reward.locked", "amt", payout);
            }
            else
            {
                status = Loc.Get("ui.quests.active", "percent", Loc.Percentage(manager.ProduceActiveQuestProgress(ctx.def.id)));
            }

            // Image choice follows the same precedence as the status text: active first, then open
            // to sign, else locked.
            var image = isactive ? "Signed" : isunsigned ? "Unsigned" : "Locked";
            
            CollapseUtils.SetTitle(card, Loc.Get(ctx.def.locname));
            CollapseUtils.SetDescription(card, GetCardText(ctx));
            CollapseUtils.SetStatus(card, status);
            CollapseUtils.ActivateImageByName(card, image);
            
            RefreshButton(card, ctx, entry);
            SetBands(card, ctx, reachedmax);
        }

        private void SetBands(GameObject card, QuestEntryContext ctx, bool reachedmax)
        {
            if (manager.IsQuestActive(ctx.def.id))
            {
                CollapseUtils.SetBand(card, CollapseUtils.CardIcon.Quests);
                CollapseUtils.SetBandIcon(card, CollapseUtils.CardIcon.None);
            }
            else
            {
                CollapseUtils.SetBand(card, CollapseUtils.CardIcon.None);
                // When the quest is unlocked but the cap is reached, there is no icon; a lock icon
                // appears only for locked quests.
                var icon = 
                    !ctx.locked && !reachedmax ? CollapseUtils.CardIcon.Quests : 
                    ctx.locked ? CollapseUtils.CardIcon.Lock : 
                    CollapseUtils.CardIcon.None;
                CollapseUtils.SetBandIcon(card, icon);
            }
        }

        private void RefreshButton(GameObject card, QuestEntryContext ctx, GameObject entry)
        {
            var isActive = manager.IsQuestActive(ctx.def.id);

            // Mandatory quests hide the button entirely and cannot be signed or cancelled from
            // here.
            CollapseUtils.ToggleButton(card, !ctx.def.mandatory);
            if (ctx.def.mandatory) { return; }

            string status;
            bool active;
            if (!isActive)
            {
                var canactivate = !ctx.locked && !isActive && !manager.isAtActiveQuestCap;
                active = canactivate;
                // Disabled states keep a label but grey it out with the 808080FF color.
                status = canactivate ? Loc.Get("ui.quests.button.sign") : TextUtil.ColorifyTextMesh(Loc.Get("ui.quests.button.locked"), "808080FF");
            }
            else
            {
                // An active quest's cancel button is enabled only when the manager allows
                // abandoning it.
                var cancel = isActive && Game.ctx.quest.CanAbandonQuest(ctx.def.id);
                active = cancel;
                status = cancel ? Loc.Get("ui.quests.button.cancel") : TextUtil.ColorifyTextMesh(Loc.Get("ui.quests.button.cancel"), "808080FF");
            }
            
            // The click action follows the same active test: inactive cards start the quest,
            // active ones abandon it.
            var action = 
                !isActive ? (UnityAction)(() =>
                {
                    OnEntryClick(entry);
                }) :
                (UnityAction)(() =>
                {
                    OnCancelClick(entry);
                });
            
            CollapseUtils.SetButton(card, status, active, action);
        }

        /// <summary>
        /// Active quests list status and goal progress first, then pay and grants, then the
        /// description; inactive quests lead with the description, then pay, grants and any
        /// requirements.
        /// </summary>
        private string GetCardText(QuestEntryContext ctx)
        {
            var isActive = Game.ctx.quest.IsQuestActive(ctx.def.id);

            if (isActive)
            {
                _sb.AppendLine(Loc.Get("ui.quests.status"));
                var active = Game.ctx.quest.FindActiveQuestUnsafe(ctx.def.id);
                if (active != null && active.goalids != null)
                {
                    foreach (var goalid in active.goalids)
                    {
                        Game.ctx.goal.ProduceGoalDescription(goalid, _sb);
                    }
                }
            }
            
            // Quest description
            if (!isActive)
            {
                _sb.Append(Loc.Get(ctx.def.locdesc));
                _sb.AppendLine();
                // The pay line is pluralized by the start cash amount and fills in both the start
                // and end payments.
                _sb.AppendLine(Loc.GetPluralized("ui.quests.pays", ctx.def.startcash, "amt1", Loc.Money(ctx.def.startcash), "amt2", Loc.Money(ctx.def.endcash)));

                if (ctx.def.endgrants != null)
                {
                    ctx.def.endgrants.Describe(_sb);
                }
                
                // "You need"
                if (ctx.def.reqs != null)
                {
                    FeedbackUtil.AppendRequirementsFeedback(_sb, ctx.def.reqs);
                    _sb.AppendLine();
                }
            }
            else
            {
                _sb.AppendLine(Loc.GetPluralized("ui.quests.pays", ctx.def.startcash, "amt1", Loc.Money(ctx.def.startcash), "amt2", Loc.Money(ctx.def.endcash)));
                if (ctx.def.endgrants != null)
                {
                    ctx.def.endgrants.Describe(_sb);
                }
                _sb.AppendLine();
                _sb.Append(Loc.Get(ctx.def.locdesc));
            }

            // The shared builder is turned into the card text and reset here, so it must not hold
            // leftover text between cards.
            return _sb.ToStringAndReset();
        }
    }
}
