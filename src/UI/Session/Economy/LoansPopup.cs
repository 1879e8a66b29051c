/*
 * Presents the loans as a scrolling list of cards and lets the player take or repay them.
 * InitializeGameObject builds one card per visible loan definition, tags each with a
 * LoanCardContext, fills them through RefreshContents and subscribes to loan, cash and token
 * changes so the cards re-render as state moves. RefreshCard derives each card's text, button
 * state, icon and banner from the economy manager; a click either accepts the loan or, for an
 * active one, confirms and repays it in full. ReleaseGameObject undoes the subscriptions.
 */
using UnityEngine;
using UnityEngine.Events;

using System.Text;
using System.Collections.Generic;

using MideTra.Utils;
using Game.Util;
using Game.Services;
using Game.Services.Settings;
using Game.Session.Sim;

using Game.UI.Popups;

namespace Game.UI.Session.Economy {
  public class LoansPopup : BasePopup {

    public LoansPopup() { }

    protected override GameObject CreateAndAttachGameObject() {
      return UIUtil.MakeUIPrefab(UIPrefab.LoansPopup, UIUtil.FindCanvas());
    }

    protected override bool _showUnderAnother {
      get { return true; }
    }

    /// <summary>
    /// Economy reference taken in InitializeGameObject and cleared in ReleaseGameObject; the card
    /// methods use it, so they must not run outside that window.
    /// </summary>
    EconomyManager _manager;

    /// <summary>
    /// Grab references and do some quickie stuff
    /// </summary>
    protected override void InitializeGameObject() {

      _manager = ctx.sim.economy;
      UIUtil.GetButton(_go, "Panel/Close Button").onClick.AddListener(Close);
      UIUtil.GetTextMesh(_go, "Panel/Title").text = Loc.Get("loans.title");
      UIUtil.GetTextMesh(_go, "Panel/Description").text = Loc.Get("loans.description", "num", _manager.GetLoanCap());

      GameObject outer = UIUtil.GetChild(_go, "Panel/Scroll View/Contents");
      // Cards must exist before RefreshContents, which only fills in children already under
      // Contents.
      MakeContents(outer);
      RefreshContents();

      // From here on, any loan, cash or token change re-renders every card.
      _manager.OnLoanChange.Add(OnLoanChange);
      ctx.sim.player.OnCashChange.Add(OnCashChange);
      ctx.sim.player.OnTokenChange.Add(OnTokenChange);
    }

    /// <summary>
    /// Clean up unity-event listener crap
    /// </summary>
    protected override void ReleaseGameObject() {
      // Handlers are removed before _manager is nulled, so a late event cannot reach RefreshCard
      // without a manager.
      _manager.OnLoanChange.Remove(OnLoanChange);
      ctx.sim.player.OnCashChange.Remove(OnCashChange);
      ctx.sim.player.OnTokenChange.Remove(OnTokenChange);
      UIUtil.GetButton(_go, "Panel/Close Button").onClick.RemoveAllListeners();
      _manager = null;
    }

    private void OnCashChange(Money before, Money after) {
      RefreshContents();
    }

    private void OnTokenChange(TokenType type, int before, int after) {
      RefreshContents();
    }

    private void OnLoanChange(string id) {
      RefreshContents();
    }

    #region Contents

    /// <summary>
    /// Make a card, abstracting so that we can be sure that all crap is
    /// affixed, like the picker script.
    /// </summary>
    GameObject MakeCard() {
      // Every card gets a LoanCardContext here; RefreshCard and OnCardClick read it from each
      // child and rely on it being present.
      GameObject card = UIUtil.MakeUIPrefab(UIPrefab.LoanCard);
      card.AddComponent<LoanCardContext>();
      UIUtil.AttachSFXToAllButtons(card);
      return card;
    }

    void MakeContents(GameObject container) {
      Transform content = container.transform;
      List<LoanDefinition> loandefs = _manager.GetLoanDefinitions();
      for (int i = 0, ii = loandefs.Count; i < ii; i++) {
        // Visibility is checked only here: a definition hidden at opening gets no card, and
        // RefreshContents never adds or removes cards. index keeps the position in the full list,
        // so it can skip numbers.
        if (!loandefs[i].IsVisible()) continue;

        GameObject go = MakeCard();
        // The local ctx is the card's component and hides the inherited ctx inside this loop; go
        // is declared per iteration, so each button's closure refers to its own card.
        LoanCardContext ctx = go.GetComponent<LoanCardContext>();
        ctx.index = i;
        ctx.loandef = loandefs[i];

        // Hook up the button. We can do a fire-and-forget UnityEvent, but we want
        // to be able to parametrize it more.
        UIUtil.GetButton(go, "Accept Button").onClick.AddListener(() => { this.OnCardClick(go); });

        // Finally make sure it's affixed
        go.transform.SetParent(content, false);
      }

      // Enable/disable mouse wheel as appropriate
      GameObject scrollrect = content.parent.gameObject;
      UIUtil.SetScrollRectElasticity(scrollrect);
      UIUtil.ShowOrHideScrollbar(container, UIUtil.GetChild(scrollrect, "Scrollbar"));
    }

    void RefreshContents() {
      GameObject content = UIUtil.GetChild(_go, "Panel/Scroll View/Contents");
      // Refreshes every existing card in place from the current economy state.
      for (int i = 0, ii = content.transform.childCount; i < ii; i++) {
        GameObject go = content.transform.GetChild(i).gameObject;
        RefreshCard(go);
      }
    }

    void RefreshCard(GameObject card) {
      LoansPopup.LoanCardContext ctx = card.GetComponent<LoansPopup.LoanCardContext>();
      LoanDefinition loandef = ctx.loandef;
      // Amount, term and payment are evaluated afresh on each refresh rather than stored on the
      // card.
      Money loan = new Money(loandef.loanamt.Evaluate());
      int days = (int)loandef.days.Evaluate();
      Money payment = new Money(loandef.paymentamt.Evaluate());
      bool isactive = _manager.IsLoanActive(loandef);
      bool isavailable = _manager.IsLoanAvailable(loandef);
      bool interactable = false;

      string buttonlabel, description;
      // An active loan's button repays it and is enabled only if the full debt can be paid now;
      // availability is not consulted in this branch.
      if (isactive) {
        ActiveLoan active = _manager.FindActiveLoan(loandef.id);

        // Hack -- we want to disable this if you can't afford to pay it off. Maybe I should just figure out a way
        // to flag it unaffordable in the future. It's a 1-off.
        interactable = active.CanBeFullyRepaid();

        description = Loc.Get("loans.cardactive", "payment", Loc.Money(active.paymentamt), "days", active.daysleft);
        buttonlabel = interactable ? Loc.Get("loans.button.repay") : Loc.Get("loans.button.accepted");
      }
      else {
        // An inactive loan's button is enabled only when the loan is available; otherwise its
        // description is also greyed.
        interactable = isavailable;

        description = Loc.Get("loans.cardinfo", "loan", Loc.Money(loan), "payment", Loc.Money(payment), "days", days);
        description = isavailable ? description : description.ColorifyTextMesh("808080FF");
        buttonlabel = isavailable ? Loc.Get("loans.button.accept") : Loc.Get("loans.button.invalid");
      }

      // Nice little explanation thingy
      string explanation = MakeExplanation(loandef, loan);

      // The flag passed here is !interactable, tying the grey tint of label and explanation to the
      // button's enabled state set below.
      buttonlabel = buttonlabel.ColorifyTextMesh("808080FF", !interactable);
      explanation = explanation.ColorifyTextMesh("808080FF", !interactable);

      // assume all this for now
      UIUtil.GetTextMesh(card, "Title").text = Loc.Get(loandef.locname);
      UIUtil.GetTextMesh(card, "Description").text = description;
      UIUtil.GetTextMesh(card, "Explanation/Contents/Text").text = explanation;
      UIUtil.GetButton(card, "Accept Button").interactable = interactable;
      UIUtil.GetTextMesh(card, "Accept Button/Text").text = buttonlabel;
      // Icon precedence: a check for an active loan, else a lock when unavailable, else blank.
      UIUtil.GetTextMesh(card, "Icon").text = isactive ? Loc.Get("ui.icon.check") : !isavailable ? Loc.Get("ui.icon.lock") : string.Empty;

      // Banners
      GameObject banners = UIUtil.GetChild(card, "Banners");
      // All banners are hidden first so only one stays shown; imageindex is clamped to the child
      // range, e.g. 7 with 3 banners shows index 2.
      UIUtil.WalkChildren(banners, btr => { btr.gameObject.SetActive(false); }, false);

      int imageindex = MathUtil.Clamp(loandef.imageindex, 0, banners.transform.childCount - 1);
      banners.transform.GetChild(imageindex).gameObject.SetActive(true);
    }

    private string MakeExplanation(LoanDefinition loandef, Money loan) {
      // The builder comes from a pool and goes back through ProduceValueAndFree, so both branches
      // must reach the return.
      StringBuilder text = StringBuilderPool.Instance.Allocate();
      // An active loan is described from its ActiveLoan (total owed, payment, days left); an
      // inactive one from the definition, plus a note when the loan cap is reached.
      ActiveLoan active = Game.ctx.sim.economy.FindActiveLoan(loandef.id);
      if (active != null) {
        int daysleft = active.daysleft;
        Money total = active.TotalAmountOwed();

        text.AppendLine(Loc.Get("loans.cardactivemo", "desc", Loc.Get(loandef.locmouseover), "total", Loc.Money(total), "loan", Loc.Money(loan), "payment", Loc.Money(active.paymentamt), "days", daysleft));

        FeedbackUtil.AppendRequirementsFeedback(text, loandef.reqs, true);

        if (!active.CanBeFullyRepaid()) {
          text.AppendLine();
          text.AppendLine(Loc.Get("loans.cannotrepay"));
        }
      }
      else {
        Money payment = new Money(loandef.paymentamt.Evaluate());
        int days = (int)loandef.days.Evaluate();

        // Inactive
        text.AppendLine(Loc.Get("loans.cardmo", "desc", Loc.Get(loandef.locmouseover), "loan", Loc.Money(loan), "payment", Loc.Money(payment), "days", days));

        FeedbackUtil.AppendRequirementsFeedback(text, loandef.reqs, true);

        if (ctx.sim.economy.IsAtLoanCap()) {
          text.AppendLine();
          text.AppendLine(Loc.Get("loans.atcap", "num", ctx.sim.economy.GetLoanCap()));
        }
      }
      return text.ProduceValueAndFree();
    }
    #endregion

    #region UI responses

    private void OnCardClick(GameObject card) {
      LoansPopup.LoanCardContext ctx = card.GetComponent<LoansPopup.LoanCardContext>();

      // Blindly hide the loan image and other mouseover stuffs
      UIUtil.GetUIComp<CollapsingPanelLayout>(card, "Explanation").Hide();

      // Determine what it is
      ActiveLoan active = _manager.FindActiveLoan(ctx.loandef.id);
      // Repaying asks for confirmation showing the total owed and repays only in the OK callback,
      // so Cancel leaves the loan as is; accepting happens at once with no prompt.
      if (active != null) {
        // Determine cost, give them opportunity to back out
        Money total = active.TotalAmountOwed();

        // Okay popup
        OkCancelPopup.Show(Loc.Get("loans.repaypopup", "amt", Loc.Money(total)), () => {
          _manager.FullyRepayLoan(ctx.loandef.id);
          RefreshContents();
        });
      }
      else {
        // Queue up the loan
        Game.ctx.sim.economy.AcceptLoan(ctx.loandef.id);
        RefreshContents();
      }
    }

    #endregion

    /// <summary>
    /// Some decorator classes to conform to restrictions above
    /// </summary>
    public class LoanCardContext : MonoBehaviour {
      public int index;
      /// <summary>
      /// Definition read by RefreshCard and OnCardClick; set once in MakeContents.
      /// </summary>
      public LoanDefinition loandef;
    }

  }
}
