/*
 * Builds and tears down the session's heads-up display and routes cancel, escape and save/load
 * through it. Initialize creates each dialog through AddDialogHelper, which appends it to a shared
 * list, initializes it and shows only the always-visible panels. It then creates the flyout, lot
 * and button-record helpers, which sit outside that list. Release frees those helpers first and
 * then removes each dialog, nulling its field. The list order drives cancel handling: the top
 * popup closes first, otherwise the most recently registered showing dialog that allows cancel.
 * Escape falls back to a quit confirmation when nothing was closed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game.Session;
using Game.Services;
using Game.Systems.Events;
using Game.UI.Session.HUD;
using Game.UI.Session.Lot;
using Game.UI.Session.MoveIns;
using Game.UI.Session.InfoDialogs;
using Game.Session.Quests;
using Game.Session.Sim;
using Game.Session.Board;
using System.Linq;
using Game.Util;
using Game.UI.Session.Ada;

namespace Game.UI.Session
{
    public class HUDManager : BaseManager, ISaveLoadProvider
    {
        public FlyoutManager flyouts { get; private set; }
        public LotDisplay lots { get; private set; }

        // Permanent HUD
        public HUDClock hudclock;

        // Drawers
        public LayersDrawer layers;
        public DialogDrawer dialogs;

        // Permanent HUD in retract position
        public BackButton build;
        public TickerPanel tickers;
        public QuestPanel questpanel;

        // Temporary lot HUD
        public UnitInfoDialog unitinfo;
        public EntityPlacementDialog placing;
        public PeepInfoDialog peepinfo;
        public MoveInTenantsDialog tenantsdialog;
        public MoveInAdDialog addialog;
        public OneTimeHintPanel onetimehints;

        // other temp huds
        public HUDPlacementConfirm placeconfirm { get; private set; }
        public ButtonRecords buttonrecords { get; private set; }

        /// <summary>
        /// Every dialog added through AddDialogHelper, in registration order; CloseDialogs depends
        /// on this order because it picks the last match.
        /// </summary>
        protected List<BaseDialog> _all;

        /// <summary>
        /// Builds a fresh list on each call naming the five manager types this one depends on.
        /// </summary>
        public override List<Type> GetManagerDependencies()
        {
            return new List<Type>() { typeof(EventBus), typeof(SimManager), typeof(QuestManager), typeof(GoalTracker), typeof(BoardManager) };
        }

        public override void Initialize(SessionContext ctx)
        {
            base.Initialize(ctx);

            // Must exist before the first AddDialogHelper call, since the helper appends to it.
            _all = new List<BaseDialog>();

            // Dialogs created with show:true are visible from the start; those further down start
            // hidden.
            hudclock = AddDialogHelper(new HUDClock(), show:true);

            build = AddDialogHelper(new BackButton(), show:true);
            tickers = AddDialogHelper(new TickerPanel(), show:true);
            questpanel = AddDialogHelper(new QuestPanel(), show:true);

            layers = AddDialogHelper(new LayersDrawer(), show:true);
            dialogs = AddDialogHelper(new DialogDrawer(), show:true);

            // These start hidden and only appear when other code shows them, e.g. after an entity
            // is selected.
            unitinfo = AddDialogHelper(new UnitInfoDialog());
            placing = AddDialogHelper(new EntityPlacementDialog());
            peepinfo = AddDialogHelper(new PeepInfoDialog());
            tenantsdialog = AddDialogHelper(new MoveInTenantsDialog());
            addialog = AddDialogHelper(new MoveInAdDialog());
            onetimehints = AddDialogHelper(new OneTimeHintPanel());

            // other + tempt huds
            placeconfirm = AddDialogHelper(new HUDPlacementConfirm());

            // The flyout, lot and button-record helpers are not BaseDialogs, so they are never in
            // _all and CloseDialogs never reaches them.
            flyouts = new FlyoutManager();
            flyouts.Initialize();


            lots = new LotDisplay();
            lots.Initialize();

            buttonrecords = new ButtonRecords();
            buttonrecords.Initialize();

            // Runs last, once every HUD dialog has been created.
            Game.serv.dialogs.RefreshTopPopup();
        }

        public override void Release()
        {
            // The helpers are released before any dialog is removed.
            buttonrecords.Release();
            lots.Release();
            flyouts.Release();

            // other + temp huds
            placeconfirm = RemoveDialogHelper(placeconfirm);

            onetimehints = RemoveDialogHelper(onetimehints);

            tenantsdialog = RemoveDialogHelper(tenantsdialog);
            addialog = RemoveDialogHelper(addialog);

            peepinfo = RemoveDialogHelper(peepinfo);
            placing = RemoveDialogHelper(placing);
            unitinfo = RemoveDialogHelper(unitinfo);

            tickers = RemoveDialogHelper(tickers);
            questpanel = RemoveDialogHelper(questpanel);

            build = RemoveDialogHelper(build);

            layers = RemoveDialogHelper(layers);
            dialogs = RemoveDialogHelper(dialogs);

            // permanent
            hudclock = RemoveDialogHelper(hudclock);

            // Base release runs only after every dialog has been removed from _all.
            base.Release();
        }

        /// <summary>
        /// Returns the same dialog so the caller can register it and assign its field in one
        /// statement; show defaults to false, so dialogs start hidden.
        /// </summary>
        protected T AddDialogHelper<T>(T dialog, bool show = false) where T : BaseDialog
        {
            _all.Add(dialog);

            dialog.Initialize();

            if (show)
            {
                dialog.Show();
            }

            return dialog;
        }

        /// <summary>
        /// Runs in this order: shutdown mark, hide, release, removal from _all; returns null so the
        /// caller clears its field in the same assignment.
        /// </summary>
        protected T RemoveDialogHelper<T>(T dialog) where T : BaseDialog
        {
            dialog.MarkShutdown();
            dialog.Hide();
            dialog.Release();

            _all.Remove(dialog);

            return null;
        }


        public override void Update()
        {
            base.Update();

            // Flyouts need their own per-frame update because they are not managed as dialogs.
            flyouts.Update();
        }

        /// <summary>
        /// Cancel dialogs. First try the top popup, then the last showing ICancelableHudDialog.
        /// </summary>
        public void OnCancel()
        {
            CloseDialogs();
        }

        /// <summary>
        /// Returns true when something was closed; OnEscape uses this to decide whether to offer
        /// quitting.
        /// </summary>
        private bool CloseDialogs()
        {
            // The top popup can have precedence over all other dialogs.
            // The top popup visually stacks on top of the other dialogs.
            if (Game.serv.dialogs.TopPopupUnsafe != null)
            {
                // Only the popup closes on this call, even if HUD dialogs are also showing; a
                // second cancel then reaches them.
                Game.serv.dialogs.TopPopupUnsafe.Close();
                return true;
            }

            // Now, try the last showing dialog that can be canceled.
            ICancelableHudDialog dialogToClose = _all.LastOrDefault(
                dialog => dialog.showing && dialog is ICancelableHudDialog cancelableDialog && cancelableDialog.CanCancel()) as ICancelableHudDialog;
            // LastOrDefault searches from the end of _all, so among showing cancelable dialogs the
            // latest registered wins, e.g. onetimehints over peepinfo over unitinfo; a dialog
            // whose CanCancel is false is skipped and does not stop the search.
            if (dialogToClose != null)
            {
                dialogToClose.OnCancel();
                return true;
            }

            return false;
        }

        public void OnEscape()
        {
            bool closedDialog = CloseDialogs();
            // If we didn't close a dialog, then we should try to quit.
            if (!closedDialog)
            {
                // Quitting is offered only when no popup or cancelable dialog was open.
                TryAutosaveAndQuit();
            }
        }

        /// <summary>
        /// A running tutorial takes priority, then the autosave option, then a plain quit; each
        /// branch only opens a confirmation popup with its own action, and nothing quits directly
        /// here.
        /// </summary>
        public void TryAutosaveAndQuit()
        {
            if (Game.serv.tutorial.IsAnyRunning)
            {
                UI.Popups.OkCancelPopup.Show(Loc.Get("hud.tutorialquit"), OnTutorialQuit);
            }
            else if (Game.ctx.CanAutosaveGame)
            {
                UI.Popups.OkCancelPopup.Show(Loc.Get("hud.savequit"), OnSaveQuit);
            }
            else
            {
                UI.Popups.OkCancelPopup.Show(Loc.Get("hud.justquit"), Game.ctx.QuitGame);
            }
        }

        private void OnTutorialQuit()
        {
            Game.serv.tutorial.StopTutorial(false);
        }

        private void OnSaveQuit()
        {
            Game.ctx.AutosaveGameAndMaybeQuit(true);
        }

        public Hashtable Save()
        {
            // Observers get OnBeforeSave before members are serialized by name, so state they
            // prepare in that hook is included in the returned table.
            SaveLoadUtils.ForEachOfType<ISaveLoadObserver>(this, (member, provider) => provider.OnBeforeSave());
            return SaveLoadUtils.SaveMembersByName(this);
        }

        public void Load(Hashtable data)
        {
            SaveLoadUtils.LoadMembersByName(this, data);
            // OnAfterLoad runs only after every member has been restored, so observers see the
            // loaded values.
            SaveLoadUtils.ForEachOfType<ISaveLoadObserver>(this, (member, provider) => provider.OnAfterLoad());
        }
    }
}
