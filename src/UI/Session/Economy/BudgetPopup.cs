/*
 * Shows the budget popup: a line chart of daily revenue and expenses drawn into a texture,
 * yesterday's totals, and a toggle bound to the daily-budget setting. InitializeGameObject wires
 * the buttons and toggle, creates the chart texture and attaches it to the chart image, then calls
 * RefreshContents, which redraws the chart and rebuilds the text. ReleaseGameObject removes the
 * listeners added there.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;

using MideTra.Utils;
using Game.Session.Sim;
using Game.Services;
using Game.Util;

using Game.UI.Session.Ada;
using Game.UI.Popups;

using Assets.Code.Music;

namespace Game.UI.Session.Economy {

  public class BudgetPopup : BasePopup {

    public BudgetPopup() : base(true, RibbonBehavior.LeaveButton) { }

    /// <summary>
    /// Pixel size of the chart texture; UpdateChart clears and frames exactly this rectangle.
    /// </summary>
    readonly Rect CHART_SIZE = new Rect(0, 0, 220, 120);

    StringBuilder _sb = new StringBuilder();
    Texture2D _chart;

    protected override GameObject CreateAndAttachGameObject() {
      return UIUtil.MakeUIPrefab(UIPrefab.BudgetPopup, UIUtil.FindCanvas());
    }

    protected override void InitializeGameObject() {
      UIUtil.GetButton(_go, "Panel/Close Button").onClick.AddListener(Close);
      UIUtil.GetTextMesh(_go, "Panel/Title").text = Loc.Get("budget.title");
      UIUtil.GetTextMesh(_go, "Panel/Chart/Left Text").text = Loc.Get("budget.lefttext", "num", ctx.sim.player.history.dailies.Count);
      UIUtil.GetTextMesh(_go, "Panel/Chart/Right Text").text = Loc.Get("budget.righttext");
      UIUtil.GetTextMesh(_go, "Panel/Explain Button/Text").text = Loc.Get("budget.explain");
      UIUtil.GetButton(_go, "Panel/Explain Button").onClick.AddListener(() => { AdaReport.Show(AdaReport.Type.BudgetOverview); });
      UIUtil.GetButton(_go, "Panel/More Button").onClick.AddListener(OnMoreButton);
      UIUtil.GetTextMesh(_go, "Panel/Toggle/Label").text = Loc.Get("budget.toggle");
      // isOn is set before the listener below is attached, so loading the stored value cannot call
      // SetDailyBudgetEnabled.
      UIUtil.GetChild(_go, "Panel/Toggle").GetComponent<Toggle>().isOn = ctx.sim.economy.IsDailyBudgetEnabled();
      UIUtil.GetChild(_go, "Panel/Toggle").GetComponent<Toggle>().onValueChanged.AddListener(OnToggleChanged);

      // Draw the chart
      _chart = new Texture2D((int)CHART_SIZE.width, (int)CHART_SIZE.height, TextureFormat.ARGB32, false);
      // The texture is handed to the image's material before RefreshContents draws into it, so the
      // first draw appears without further wiring.
      Image spr = UIUtil.GetChild(_go, "Panel/Chart/Image").GetComponent<Image>();
      spr.material.mainTexture = _chart;
      RefreshContents();

      Game.instance.ReclaimMemoryAsync(false);

    }

    protected override void ReleaseGameObject() {
      UIUtil.GetChild(_go, "Panel/Toggle").GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
      UIUtil.GetButton(_go, "Panel/Close Button").onClick.RemoveAllListeners();
      UIUtil.GetButton(_go, "Panel/More Button").onClick.RemoveAllListeners();
      UIUtil.GetButton(_go, "Panel/Explain Button").onClick.RemoveAllListeners();
    }

    public void RefreshContents() {
      UpdateChart();
      UpdateBudgetDescription();
    }

    public override void OnPushed(object stack) {
      base.OnPushed(stack);

      Game.serv.audio.PlayUISFX(UIEffectType.GetPaid);
    }

    void OnToggleChanged(bool newvalue) {
      ctx.sim.economy.SetDailyBudgetEnabled(newvalue);
    }

    void OnMoreButton() {
      Game.serv.dialogs.AddPopup(new RentPopup());
    }

    void UpdateBudgetDescription() {
      // Totals come from yesterday's ledger, unlike CashflowPopup, which reads today's.
      DailyLedger y = ctx.sim.player.history.yesterday;
      _sb.AppendLine(Loc.Get("budget.desc.header"));
      _sb.AppendLine(Loc.Get("budget.desc.revs", "amt", Loc.Money(y.SumPositive())));
      _sb.AppendLine(Loc.Get("budget.desc.exps", "amt", Loc.Money(y.SumNegative())));

      UIUtil.GetTextMesh(_go, "Panel/Budget Text").text = _sb.ToStringAndReset();
    }

    void UpdateChart() {
      // Blank it out
      Color gray = Color.gray;
      // Clearing to transparent lets each refresh redraw from scratch; Texture2D pixel row 0 is
      // the bottom, so the two lines below are the left and bottom axes.
      _chart.DrawFilledRectangle(CHART_SIZE, Color.clear);
      _chart.DrawLine(0, 0, 0, (int)CHART_SIZE.height, gray);
      _chart.DrawLine(0, 0, (int)CHART_SIZE.width, 0, gray);

      DrawValues();

      // Apply it
      _chart.Apply();
    }

    void DrawValues() {
      BudgetHistory history = ctx.sim.player.history;
      // One shared maximum, the largest absolute daily sum over all days, scales both lines alike;
      // LINQ Max() throws on an empty list.
      int max = history.dailies.Select(daily => (int)daily.GetLargerSumAbsolute()).Max();

      // Day-to-day data
      DrawValues(history.dailies, false, new Color32(255, 46, 46, 255), max);
      // Revenue is drawn after expenses, so where the lines cross the green one lies on top.
      DrawValues(history.dailies, true, new Color32(114, 204, 92, 255), max);
    }

    void DrawValues(List<DailyLedger> dailies, bool positive, Color color, float max) {
      // Day-to-day data
      Vector2 last = new Vector2();
      Vector2 curr = new Vector2();

      // Usable width and height stop short of the edges to leave room for the copies drawn one
      // pixel up and to the right.
      float textwidth = (float)_chart.width - 3;
      float textheight = (float)_chart.height - 2;

      // Walks the list from its end: with 5 entries last_index is 4 and x runs 0..3, reading
      // dailies[4] down to dailies[1] at xpos 0, 72.3, 144.7 and 217.
      for (int x = 0, last_index = dailies.Count - 1; x < last_index; x++) {
        DailyLedger daily = dailies[dailies.Count - (x + 1)];
        // Expense sums are negated so a negative total plots upward on the same scale as revenue.
        Money val = positive ? daily.SumPositive() : -daily.SumNegative();

        // Plot this point
        float xpos = x * textwidth / (last_index - 1);
        // With max 0 every point sits on the bottom axis instead of dividing by zero.
        float ypos = (max == 0) ? 0 : textheight * ((float)val / max);
        curr = new Vector2(xpos, ypos);

        // Draw a quick line
        if (x > 0) {
          // Each segment is drawn three times, shifted one pixel up and one right, to thicken it.
          _chart.DrawLine(last, curr, color);
          _chart.DrawLine(last.Add(0, 1), curr.Add(0, 1), color);
          _chart.DrawLine(last.Add(1, 0), curr.Add(1, 0), color);
        }

        last = curr;
      }

    }

  }

}
