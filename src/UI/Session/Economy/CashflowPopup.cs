/*
 * Shows today's cash flow as text (starting amount, recurring and other revenues and expenses, and
 * current cash) with the same daily-budget toggle and More/Explain buttons as BudgetPopup, but no
 * chart. InitializeGameObject wires the controls and fills the text once through RefreshContents;
 * ReleaseGameObject removes those listeners.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using System;
using System.Text;

using MideTra.Utils;
using Game.Session.Sim;
using Game.Services;
using Game.Util;

using Game.UI.Session.Ada;
using Game.UI.Popups;

using Assets.Code.Music;

namespace Game.UI.Session.Economy {
  public class CashflowPopup : BasePopup {

    public CashflowPopup() { }

    StringBuilder _sb = new StringBuilder();

    protected override GameObject CreateAndAttachGameObject() {
      return UIUtil.MakeUIPrefab(UIPrefab.CashflowTodayPopup, UIUtil.FindCanvas());
    }

    protected override void InitializeGameObject() {
      UIUtil.GetButton(_go, "Panel/Close Button").onClick.AddListener(Close);
      UIUtil.GetTextMesh(_go, "Panel/Title").text = Loc.Get("budget.cash.title");
      UIUtil.GetTextMesh(_go, "Panel/Explain Button/Text").text = Loc.Get("budget.explain");
      UIUtil.GetButton(_go, "Panel/Explain Button").onClick.AddListener(() => { AdaReport.Show(AdaReport.Type.BudgetDetails); });
      UIUtil.GetButton(_go, "Panel/More Button").onClick.AddListener(OnMoreButton);
      UIUtil.GetTextMesh(_go, "Panel/Toggle/Label").text = Loc.Get("budget.cash.toggle");
      // This toggle drives the same daily-budget setting as BudgetPopup's; isOn is set before the
      // listener is attached, so opening does not write the value back.
      UIUtil.GetChild(_go, "Panel/Toggle").GetComponent<Toggle>().isOn = ctx.sim.economy.IsDailyBudgetEnabled();
      UIUtil.GetChild(_go, "Panel/Toggle").GetComponent<Toggle>().onValueChanged.AddListener(OnToggleChanged);
      RefreshContents();

      Game.instance.ReclaimMemoryAsync(true);

    }

    protected override void ReleaseGameObject() {
      UIUtil.GetChild(_go, "Panel/Toggle").GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
      UIUtil.GetButton(_go, "Panel/Close Button").onClick.RemoveAllListeners();
      UIUtil.GetButton(_go, "Panel/More Button").onClick.RemoveAllListeners();
      UIUtil.GetButton(_go, "Panel/Explain Button").onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Only rebuilds the text; nothing in this class subscribes to sim changes, so the figures stay
    /// as they were at opening until this is called again.
    /// </summary>
    public void RefreshContents() {
      UpdateBudgetDescription();
    }

    public override void OnPushed(object stack) {
      base.OnPushed(stack);

      // Plays the GetPaid sound each time the popup is pushed, as BudgetPopup does.
      Game.serv.audio.PlayUISFX(UIEffectType.GetPaid);
    }

    void OnToggleChanged(bool newvalue) {
      ctx.sim.economy.SetDailyBudgetEnabled(newvalue);
    }

    void OnMoreButton() {
      Game.serv.dialogs.AddPopup(new RentPopup());
    }

    void UpdateBudgetDescription() {
      // The opening line and the four sums come from today's ledger, while the closing line shows
      // the player's current cash rather than a ledger total.
      DailyLedger today = ctx.sim.player.history.today;
      _sb.AppendLine(Loc.Get("budget.cash.start", "amt", Loc.Money(today.start)));
      _sb.AppendLine();
      _sb.AppendLine(Loc.Get("budget.cash.rtitle"));
      _sb.AppendLine(Loc.Get("budget.cash.rrevs", "amt", Loc.Money(today.SumRecurRevs())));
      _sb.AppendLine(Loc.Get("budget.cash.rexps", "amt", Loc.Money(today.SumRecurExps())));
      _sb.AppendLine(Loc.Get("budget.cash.otitle"));
      _sb.AppendLine(Loc.Get("budget.cash.orevs", "amt", Loc.Money(today.SumOtherRevs())));
      _sb.AppendLine(Loc.Get("budget.cash.oexps", "amt", Loc.Money(today.SumOtherExps())));
      _sb.AppendLine();
      _sb.AppendLine(Loc.Get("budget.cash.summary", "amt", Loc.Money(ctx.sim.player.cash)));

      UIUtil.GetTextMesh(_go, "Panel/Budget Text").text = _sb.ToStringAndReset();
    }

  }

}
