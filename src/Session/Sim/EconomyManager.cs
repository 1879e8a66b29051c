/*
 * Tracks the city's economy level and the player's active loans, and keeps both in one
 * EconomyState object that Save and Load persist as a whole. On each hourly update, once the
 * stored check timestamp has passed, a new random goal is given to a PController. The controller
 * then steps toward that goal with its maxvelocity set to the daily cap divided by 24, and a
 * ticker is posted when the level crosses either threshold. Loans are accepted against configured
 * definitions, paid down through PerformAllLoanPayments, or settled at once with FullyRepayLoan.
 * Initialize must run before the other members because it stores the SimManager and subscribes to
 * the events that Release later removes.
 */
using Game.Services;
using Game.Services.Settings;
using Game.Session.Entities.Data;
using Game.Systems.Events;
using Game.UI.Popups;
using Game.UI.Session.Economy;
using Game.UI.Session.HUD;
using Game.Util;
using MideTra.Math;
using MideTra.Util;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Math = System.Math;

namespace Game.Session.Sim {
  public class EconomyManager : SubManager<SimManager>, ISaveLoadProvider {
    /// <summary>
    /// The daily budget popup reuses the one-time-hint store, so a hint recorded as shown means the
    /// popup is turned off.
    /// </summary>
    private static readonly string HINT_KEY = "_daily_budget";

    private SimManager _manager;
    /// <summary>
    /// Load replaces this object wholesale, so references to its members taken before a load go
    /// stale.
    /// </summary>
    private EconomyState _data = new EconomyState();
    private EconomySettings settings { get => serv.globals.settings.economy; }

    // Delegates - need to inform when loans have changed
    public Listeners<string> OnLoanChange;

    /// <summary>
    /// A level above 0.4 counts as high, below -0.4 as low, and anything between as mid; naming and
    /// crossing checks share these bands.
    /// </summary>
    public const float ECON_HIGH_THRESHOLD = 0.4f;
    public const float ECON_LOW_THRESHOLD = -0.4f;

    public void Initialize(SimManager manager) {
      OnLoanChange = new Listeners<string>();
      _manager = manager;
      _manager.player.OnHistoryChange.Add(OnDailyHistoryChanged);
      ctx.events.AddListener(GameEventType.GameStartedWithoutLoading, OnNewGame);
    }

    public void Release() {
      ctx.events.RemoveListener(GameEventType.GameStartedWithoutLoading, OnNewGame);
      _manager.player.OnHistoryChange.Remove(OnDailyHistoryChanged);
      _manager = null;
      OnLoanChange.Clear();
    }

    public void DoHourlyUpdate() {
      UpdateCityEconomy();
    }

    public IRandom GetRng() {
      return _manager.player.GetRng("economy");
    }

    public void ShowLoansPopup() {
      // Only the top popup is inspected, so a LoansPopup lower in the stack does not stop another
      // from being added.
      if (serv.dialogs.TopPopupUnsafe is LoansPopup)
        return;
      serv.dialogs.AddPopup(new LoansPopup());
    }

    public void HideLoansPopup() {
      if (serv.dialogs.TopPopupUnsafe is LoansPopup)
        serv.dialogs.RemoveTopPopup();
    }

    // Daily Budget Popup

    public bool IsDailyBudgetEnabled() {
      // The logic is inverted: the popup is enabled while the hint has not been marked shown.
      return !ctx.hud.onetimehints.WasHintShownAlready(HINT_KEY);
    }

    public void SetDailyBudgetEnabled(bool enabled) {
      ctx.hud.onetimehints.SetHintShownForSession(HINT_KEY, !enabled);
    }

    public void OnDailyHistoryChanged() {
      // The budget popup opens only while the canvas is visible, the popup is enabled and no
      // tutorial is running.
      bool canvasEnabled = UIUtil.FindCanvas().GetComponent<Canvas>().enabled;
      if (canvasEnabled && IsDailyBudgetEnabled() && !serv.tutorial.IsAnyRunning) {
        serv.dialogs.AddPopup(new BudgetPopup());
      }
    }

    // Loans!

    public List<ActiveLoan> GetActiveLoansUnsafe() {
      // This returns the live saved list, so callers that change it change the saved state
      // directly.
      return _data.loans;
    }

    public ActiveLoan FindActiveLoan(string id) {
      return _data.loans.Find(loan => loan.id == id);
    }

    public List<LoanDefinition> GetLoanDefinitions() {
      return serv.globals.settings.economy.loans;
    }

    public LoanDefinition FindLoanDefinition(string id) {
      return GetLoanDefinitions().Find(def => def.id == id);
    }

    public int GetLoanCap() {
      // The cap is evaluated on every call and the float is truncated, so 2.9 gives a cap of 2.
      return (int)settings.maxactiveloans.Evaluate();
    }

    public bool IsAtLoanCap() {
      // Using >= means a cap that drops below the current count still blocks new loans without
      // cancelling existing ones.
      return _data.loans.Count >= GetLoanCap();
    }

    public bool IsLoanActive(LoanDefinition def) {
      return _data.loans.Find(loan => loan.id == def.id) != null;
    }

    public bool IsLoanAvailable(LoanDefinition def) {
      // Availability does not check whether the loan is already active; AcceptLoan tests that
      // separately.
      return !IsAtLoanCap() && def.IsRunnable() && def.IsVisible();
    }

    public bool AcceptLoan(string id) {
      LoanDefinition def = FindLoanDefinition(id);
      if (def == null || !IsLoanAvailable(def)) {
        Logger.Warning("Loan is not available! " + (def==null ? "null" : def.id));
        return false;
      }

      if (IsLoanActive(def)) {
        Logger.Warning("Loan already active, should not be double activated! " + def.id);
        return false;
      }

      // The loan is recorded first, then its amount is credited as one-time revenue and announced
      // on a ticker.
      _data.loans.Add(new ActiveLoan(def));

      Money amt = new Money(def.loanamt.Evaluate());
      ctx.sim.player.DoAdd(amt, Reason.OtherOneTimeRevenue);

      ctx.hud.tickers.Add(new TickerEntryText(
        Loc.Get("loans.ticker", "loan", Loc.Money(amt)), 60f
      ));

      return true;
    }

    public Money PerformAllLoanPayments() {
      // This only sums each loan's paymentamt and returns the total; it does not charge the player
      // itself.
      Money paidOut = (Money)0;

      var loans = _data.loans;
      bool completedOneOrMore = false;
      // The loop runs backwards so RemoveAt does not skip the next loan. A loan with daysleft 1 is
      // charged once more, reaches 0 and is removed.
      for (int i = loans.Count - 1; i >= 0; i--) {
        paidOut += (Money)loans[i].paymentamt;
        loans[i].daysleft--;
        if (loans[i].daysleft <= 0) {
          loans.RemoveAt(i);
          completedOneOrMore = true;
        }
      }
      if (completedOneOrMore) {
        // If we could tell how many loans got repayed, we could check an increment
        serv.achievements.OnAfterSomeLoanRepaid();
      }

      return paidOut;
    }

    public bool FullyRepayLoan(string id) {
      var loans = _data.loans;
      int index = loans.FindIndex(loan => loan.id == id);
      if (index < 0) {
        Logger.Warning("Loan not active: " + id);
        return false;
      }

      var loan = loans[index];

      Money amtToPay = loan.TotalAmountOwed();
      // The owed total is treated as a negative sum, so zero or a positive value is rejected. The
      // same negative value is then given to DoAdd, which lowers the balance.
      if (amtToPay >= (Money)0) {
        Logger.Warning("Invalid outstanding loan amount: "+amtToPay+" id "+id);
        return false;
      }

      if (!ctx.sim.player.CanSpend(amtToPay)) {
        Logger.Warning("Not enough money to repay loan " + id);
        return false;
      }

      // The loan is removed before the money is taken, and the achievement hook fires once per
      // full repayment.
      loans.RemoveAt(index);
      ctx.sim.player.DoAdd(amtToPay, Reason.OtherOneTimeExpense);
      serv.achievements.OnAfterSomeLoanRepaid();

      return true;
    }

    // Economy!

    public float economyState { get => _data.econ.econstate.current; }
    public float economyTarget { get => _data.econ.econstate.goal; }

    public void DebugSetEconomyTarget(float target) {
      _data.econ.econstate.SetGoal(target);
    }

    private void OnNewGame(GameEvent gev) {
      InitializeEconomy(ctx.scenario.startup.startingEconomy);
    }

    public void InitializeEconomy(float startingEconomy) {
      // Goal and current are set equal, so there is no drift at the start, and one update runs at
      // once against the saved nextcheckts.
      _data.econ.econstate.SetGoalAndCurrent(startingEconomy);
      UpdateCityEconomy();
    }

    public void UpdateCityEconomy() {
      // The check time advances by a fixed step instead of from now. After a long gap it catches
      // up by only one step per call, and only when the time is strictly past. With a delay of 2
      // days the step is 2 × SIM_SECONDS_PER_CALENDAR_DAY.
      if (_data.econ.nextcheckts < ctx.clock.elapsedSimSeconds) {
        PerformEconomyUpdate();
        _data.econ.nextcheckts += (int)(settings.econCheckDelayDays.Evaluate() * GameClock.SIM_SECONDS_PER_CALENDAR_DAY);
      }
      PController econ = _data.econ.econstate;
      float econStateBefore = econ.current;
      // The daily cap divided by 24 gives the per-call limit, because this runs hourly. For
      // example, 0.24 per day allows 0.01 per update.
      econ.maxvelocity = settings.econMaxChangePerDay.Evaluate() / 24;
      econ.Update();
      float econStateAfter = econ.current;
      if (DidEconStateChange(econStateBefore, econStateAfter)) {
        ctx.hud.tickers.Add(new TickerEntryText(
          GetEconStateChange(econStateBefore, econStateAfter), 30f
        ));
      }
    }

    private void PerformEconomyUpdate() {
      // The new goal is drawn from the "economy" RNG stream in the range -1 to 1.
      float newTarget = GetRng().Generate(-1f, 1f);
      _data.econ.econstate.SetGoal(newTarget);
    }

    public string GetEconStateName() {
      // E.g. "Very Bad Economy, But Rebounding"
      float cur = economyState;
      // For example, 0.5 is high, -0.5 is low and 0.1 is mid.
      string mainstate = cur < ECON_LOW_THRESHOLD ? "low" : cur > ECON_HIGH_THRESHOLD ? "high" : "mid";
      float trend = economyTarget - cur;
      // A gap to the goal smaller than 0.01 counts as stable and adds no suffix. With cur 0.5 and
      // goal 0.8 the key becomes "econ.name.high.up".
      bool stable = Math.Abs(trend) < 0.01; // 1 percent
      string trendstr = stable ? string.Empty : trend > 0.0f ? ".up" : ".down";
      return Loc.Get("econ.name." + mainstate + trendstr);
    }

    public bool DidEconStateChange(float before, float after) {
      // This is true whenever either threshold is crossed in either direction. A single step from
      // below -0.4 to above 0.4 matches two of the clauses.
      return
        (before <= ECON_HIGH_THRESHOLD && after > ECON_HIGH_THRESHOLD) ||
        (before > ECON_HIGH_THRESHOLD && after <= ECON_HIGH_THRESHOLD) ||
        (before >= ECON_LOW_THRESHOLD && after < ECON_LOW_THRESHOLD) ||
        (before < ECON_LOW_THRESHOLD && after >= ECON_LOW_THRESHOLD);
    }

    public string GetEconStateChange(float before, float after) {
      // The checks run in the same order as DidEconStateChange and the first match wins, so a jump
      // from low straight to high reports mid to high.
      if (before <= ECON_HIGH_THRESHOLD && after > ECON_HIGH_THRESHOLD)
        return Loc.Get("econ.desc.mid.to.high");
      if (before > ECON_HIGH_THRESHOLD && after <= ECON_HIGH_THRESHOLD)
        return Loc.Get("econ.desc.high.to.mid");
      if (before >= ECON_LOW_THRESHOLD && after < ECON_LOW_THRESHOLD)
        return Loc.Get("econ.desc.mid.to.low");
      if (before < ECON_LOW_THRESHOLD && after >= ECON_LOW_THRESHOLD)
        return Loc.Get("econ.desc.low.to.mid");
      // Fallback
      return Loc.Get("econ.desc.mid.to.high");
    }

    // Rents and Property values
    public RentMultipliers GetRentMultipliersUnsafe() {
      return _data.multipliers;
    }

    public int GetUnlockMinutes() {
      if (_data.multipliers.Locked) {
        // Returns the remaining lock time in whole minutes, rounded, or -1 when the multipliers
        // are not locked.
        float secsLeft = _data.multipliers.unlockTime - ctx.clock.elapsedSimSeconds;
        return (int)Mathf.Round(secsLeft / GameClock.SIM_SECONDS_PER_CALENDAR_MINUTE);
      }
      return -1;
    }

    public float FindRentMultiplierForEntity(Session.Entities.Entity e) {
      var type = RentMultipliers.FindTypeForEntity(e);
      // Entities with no rent type get a neutral multiplier of 1.
      if (type == RentMultipliers.Type.None)
        return 1.0f;
      return _data.multipliers.Get(type);
    }


    public Hashtable Save() {
      // The whole state is serialized under a single "data" key, which Load reads back.
      return new Hashtable {
        {"data", serv.serializer.Serialize(_data, false)},
      };
    }

    public void Load(Hashtable data) {
      // If the key is missing, the current state stays as it is; otherwise the callback replaces
      // it.
      if(data.ContainsKey("data")) {
        SaveLoadUtils.DeserializeSingleKey<EconomyState>(data, "data", (EconomyState result) => {
          _data = result;
        });
      }
    }
  }
}
