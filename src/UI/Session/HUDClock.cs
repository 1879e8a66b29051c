using System;
using System.Text;
using Game.Services;
using Game.Util;
using Game.Session;
using Game.Session.Sim;
using Game.Systems.Events;
using Game.UI.Popups;
using Game.UI.Session.Economy;
using Game.UI.Session.Ada;
using Game.UI.Session.Hotels;
using MideTra.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace Game.UI.Session {
	/// <summary>
	/// Heads-up dialog for the session: the clock, cash, population, prestige, favors, buzz and
	/// hotel rating. Handlers subscribed in OnShow drive the Refresh methods. Those methods keep
	/// the last shown values, so text is rewritten only when a value changes.
	/// </summary>
	public class HUDClock : BaseDialog {
		private GameObject _clockText;


		public HUDClock() : base(true) {
			
		}

		/// <summary>
		/// Starting at -1 makes the first comparison see a change, unless the live value happens to
		/// be -1 itself.
		/// </summary>
		Money _lastCash = (Money)(-1);
		int _lastLocals = -1;
		int _lastVisitors = -1;
		int _lastPrestige = -1;
		int _lastFavors = -1;

		public override void OnShow () {
			base.OnShow ();
			Game.ctx.clock.onClockTick.Add(OnTimeChange);
			Game.ctx.clock.onPaused.Add(OnPauseChange);
			Game.ctx.sim.prestige.OnPrestigeUpdated.Add(OnPrestigeChange);
			Game.ctx.sim.player.OnCashChange.Add(OnCashChange);
			Game.ctx.sim.player.OnTokenChange.Add(OnTokenChange);
			Game.ctx.sim.hotel.OnRoomCountChanged.Add(OnHotelsChange);
			Game.ctx.sim.hotel.OnRatingsChanged.Add(OnHotelsChange);
			Game.ctx.events.AddListener(GameEventType.GoldenAgeChanged, OnGoldenAgeChange);
		}

		/// <summary>
		/// Removes the same handlers that OnShow added, in reverse order, before the base dialog
		/// hides.
		/// </summary>
		public override void OnHide () {
			Game.ctx.events.RemoveListener(GameEventType.GoldenAgeChanged, OnGoldenAgeChange);
			Game.ctx.sim.hotel.OnRatingsChanged.Remove(OnHotelsChange);
			Game.ctx.sim.hotel.OnRoomCountChanged.Remove(OnHotelsChange);
			Game.ctx.sim.player.OnTokenChange.Remove(OnTokenChange);
			Game.ctx.sim.player.OnCashChange.Remove(OnCashChange);
			Game.ctx.sim.prestige.OnPrestigeUpdated.Remove(OnPrestigeChange);
			Game.ctx.clock.onPaused.Remove(OnPauseChange);
			Game.ctx.clock.onClockTick.Remove(OnTimeChange);
			base.OnHide();
		}


		protected override GameObject CreateGameObject() {
			return UIUtil.MakeUIPrefab(UIPrefab.HUDClock, UIUtil.FindCanvas());
		}

		/// <summary>
		/// The Initialize steps must run before the first refreshes. RefreshTimeDisplay needs
		/// _clockText from InitializeTime. RefreshFavors and RefreshBuzz fetch the HUDClockPulse
		/// components that InitializeRatings adds.
		/// </summary>
		protected override void InitializeGameObject() {
			InitializeTime();
			InitializeStats();
			InitializeRatings();

			UIUtil.GetButton(_go, "Quit").onClick.AddListener(OnQuitClick);
			RefreshTimeDisplay();
			RefreshStats();
			RefreshHotelRooms();
		}

		private void InitializeTime() {
			GameObject time = UIUtil.GetChild(_go, "Time");

			UIUtil.GetButton(time, "Buttons/SpeedButton1").onClick.AddListener(Game.ctx.clock.ToggleSpeedPaused);
			UIUtil.GetButton(time, "Buttons/SpeedButton2").onClick.AddListener(Game.ctx.clock.SetSpeedNormal);
			UIUtil.GetButton(time, "Buttons/SpeedButton3").onClick.AddListener(Game.ctx.clock.SetSpeedFast);

			_clockText = UIUtil.GetChild(time, "Clock/TimeText");
		}

		private void InitializeStats() {
			GameObject stats = UIUtil.GetChild(_go, "Financials");

			UIUtil.GetButton(stats, "MoneyButton").onClick.AddListener(() => {
				Game.serv.dialogs.AddPopup(new CashflowPopup());
			});
			UIUtil.GetButton(stats, "LoanButton").onClick.AddListener(OnLoanButton);

			UIUtil.GetButton(_go, "Texts/Residents").onClick.AddListener(() => {
				AdaReport.Show(AdaReport.Type.Population);
			});

			UIUtil.GetButton(_go, "Texts/Visitors").onClick.AddListener(() => {
				AdaReport.Show(AdaReport.Type.Visitors);
			});

			UIUtil.GetButton(_go, "Texts/Prestige").onClick.AddListener(() => {
				AdaReport.Show(AdaReport.Type.Prestige);
			});

			UIUtil.GetButton(_go, "Texts/Rooms").onClick.AddListener(() => {
				Game.serv.dialogs.AddPopup(new HotelRatingsPopup());
			});
		}

		private void InitializeRatings() {
			GameObject r = UIUtil.GetChild(_go, "Ratings");
			
			UIUtil.GetButton(r, "Buzz").onClick.SetListener(Game.ctx.sim.goldenage.ShowPopup);
			UIUtil.GetButton(r, "Favors").onClick.SetListener(Game.ctx.sim.consultants.ShowPopup);

			// These pulse components are what RefreshFavors and RefreshBuzz call Toggle on;
			// without them GetComponent returns null there.
			UIUtil.GetChild(r, "Buzz/Text").AddComponent<HUDClockPulse>();
			UIUtil.GetChild(r, "Favors/Text").AddComponent<HUDClockPulse>();
		}

		/// <summary>
		/// Drops the clock text reference and strips click listeners from every Button found under
		/// the root object. The cached _last values are kept.
		/// </summary>
		protected override void ReleaseGameObject() {
			_clockText = null;
			UIUtil.WalkChildren(_go, tr => {
				Button b = tr.GetComponent<Button>();
				if (b != null) b.onClick.RemoveAllListeners();
			}, true);
		}

		private void OnQuitClick() {
			Game.ctx.hud.TryAutosaveAndQuit();
		}

		void OnCashChange(Money before, Money after) {
			RefreshStats();
			// The hint fires only when cash crosses from non-negative to negative. For example, 50
			// to -10 shows it, but -10 to -30 does not.
			if (before >= 0 && after < 0) {
				Game.ctx.hud.onetimehints.MaybeShowHintLoc("ui.outofmoney.hint", 0);
			}
		}

		void OnHotelsChange() {
			RefreshHotelRooms();
		}

		void OnTokenChange(TokenType type, int before, int after) {
			RefreshStats();
		}

		void OnTimeChange(float timebefore, float timeafter) {
			// Casting to int truncates, so only a change of whole hour triggers a redraw. For
			// example, 13.9 to 14.1 compares 13 with 14 and refreshes, while 14.1 to 14.6 does
			// nothing.
			bool changed = (int)timebefore != (int)timeafter;
			if (changed) {
				RefreshTimeDisplay();
			}
			if (changed) {
				RefreshStats();
			}
		}

		void OnPauseChange(bool paused) {
			// The overlay is visible exactly while paused, and the clock is redrawn on resume.
			UIUtil.GetChild(_go, "Time/Clock/Overlay").SetActive(paused);
			if (!paused) {
				RefreshTimeDisplay();
			}
		}

		void OnPrestigeChange() {
			RefreshStats();
		}

		private void OnLoanButton() {
			Game.ctx.sim.economy.ShowLoansPopup();
		}

		/// <summary>
		/// The event payload is ignored; the status is read fresh from the golden-age system.
		/// </summary>
		void OnGoldenAgeChange(GameEvent gev) {
			GoldenAgeStatus status = Game.ctx.sim.goldenage.GetStatus();
			RefreshBuzz(status);
		}

		void RefreshTimeDisplay() {
			// The modulus folds total calendar hours into an hour of the day. For example, 50.5
			// becomes 2.5.
			float now = MathUtil.Modulus(Game.ctx.clock.elapsedCalHours, 24f);
			_clockText.GetComponent<TextMeshProUGUI>().text = Loc.TimeFromHourOfDay(now);
		}

		void RefreshStats() {
			GameObject trackers = UIUtil.GetChild(_go, "Financials");

			Money val = Game.ctx.sim.player.cash;
			// The money block, including the daily delta, is recomputed only when cash itself
			// changes. The texts, favors and buzz below are checked on every call.
			if (_lastCash != val) {
				_lastCash = val;

				// Today's recurring total, truncated to int, is added to the expected hotel
				// revenue. For example, -120 plus 200 gives 80, which picks the positive key with
				// "80".
				int delta = (int)Game.ctx.sim.player.history.today.SumRecurring() + Game.ctx.sim.hotel.data.dailyrevs.todayexpected;
				// An empty string, from a zero delta or from any running tutorial, hides both the
				// delta text and its background below.
				string delta_str = delta == 0 || Game.serv.tutorial.IsAnyRunning ? string.Empty : Loc.Get(delta > 0 ? "ui.clock.delta.pos" : "ui.clock.delta.neg", "x", Loc.FormatNumber(Math.Abs(delta)));

				UIUtil.GetTextMesh(trackers, "MoneyButton/Text").text = Loc.FormatNumber((int)val);
				UIUtil.GetTextMesh(trackers, "MoneyDeltaText").text = delta_str;

				UIUtil.GetChild(trackers, "Background").SetActive(!string.IsNullOrEmpty(delta_str));
				UIUtil.GetChild(trackers, "MoneyDeltaText").SetActive(!string.IsNullOrEmpty(delta_str));
			}

			RefreshTexts();
			RefreshFavors();
			RefreshBuzz(Game.ctx.sim.goldenage.GetStatus());
		}

		/// <summary>
		/// The cached values still apply here, so only texts whose values changed are rewritten.
		/// RefreshTexts also runs inside RefreshStats.
		/// </summary>
		public void ForceRefreshHud() {
			RefreshStats();
			RefreshTexts();
			RefreshTimeDisplay();
		}

		/// <summary>
		/// Each count is compared with its cached value and written only on change.
		/// </summary>
		void RefreshTexts() {
			int val = Game.ctx.board.peeppos.GetCountLocals();
			if (_lastLocals != val) {
				_lastLocals = val;
				UIUtil.GetTextMesh(_go, "Texts/Residents/Text").text = Loc.Get("ui.clock.pop", new object[]{"pop", Loc.FormatNumber(val)});
			}

			val = Game.ctx.board.peeppos.GetCountNonLocals();
			if (_lastVisitors != val) {
				_lastVisitors = val;
				UIUtil.GetTextMesh(_go, "Texts/Visitors/Text").text = Loc.Get("ui.clock.vis", new object[]{"vis", Loc.FormatNumber(val)});
			}

			// Floor rounds prestige down. For example, 12.7 shows 12 and -0.5 shows -1. Values of
			// zero or less are shown at half opacity.
			val = (int)System.Math.Floor(Game.ctx.sim.prestige.GetPrestigeCurrent());
			if (_lastPrestige != val) {
				_lastPrestige = val;
				UIUtil.GetTextMesh(_go, "Texts/Prestige/Text").text = WrapWithAlpha(val > 0, Loc.Get("ui.withicon.prestige", new object[]{"x", val}));
			}
		}

		void RefreshFavors() {
			int val = Game.ctx.sim.player.GetTokens(TokenType.Favors);
			if (_lastFavors != val) {
				_lastFavors = val;

				// Favors pulse when the cheapest upgrade cost is no more than the favors held. For
				// example, 5 favors against a cost of 3 pulses. This is re-evaluated only when the
				// favor count changes.
				bool highlight = Game.ctx.sim.consultants.GetCheapestAvailableUpgradeCost() <= val;

				TextMeshProUGUI text = UIUtil.GetTextMesh(_go, "Ratings/Favors/Text");
				text.text = WrapWithAlpha(val > 0, Loc.Get("ui.clock.favors", new object[]{"x", Loc.FormatNumber(val)}));
				text.gameObject.GetComponent<HUDClockPulse>().Toggle(highlight);
			}
		}

		/// <summary>
		/// Buzz is not cached, so it is rewritten on every call. Text is dimmed when no tokens are
		/// held, unless an age is active.
		/// </summary>
		void RefreshBuzz(GoldenAgeStatus status) {
			int val = Game.ctx.sim.player.GetTokens(TokenType.Buzz);

			bool ok = val > 0;
			bool highlight = false;
			string text = string.Empty;

			switch (status) {
				case GoldenAgeStatus.Active:
					ok = true;
					// Simulation seconds left are converted to calendar minutes for the timer
					// text.
					float mins = Game.ctx.sim.goldenage.SimSecondsLeftUntilEndOfAge() / GameClock.SIM_SECONDS_PER_CALENDAR_MINUTE;
					text = Loc.Get("ui.clock.buzztimer", "x", Loc.TimeSpanMinutes(mins));
					break;
				case GoldenAgeStatus.Available:
					highlight = true;
					text = Loc.Get("ui.clock.buzz", "x", Loc.FormatNumber(val));
					break;
				case GoldenAgeStatus.None:
					text = Loc.Get("ui.clock.buzz", "x", Loc.FormatNumber(val));
					break;
				default:
					// An unknown status leaves the text empty with no pulse.
					Logger.Error("Unexpected status: "+status);
					break;
			}

			TextMeshProUGUI txt = UIUtil.GetTextMesh(_go, "Ratings/Buzz/Text");
			txt.text = WrapWithAlpha(ok, text);
			txt.gameObject.GetComponent<HUDClockPulse>().Toggle(highlight);
		}

		string WrapWithAlpha(bool testvalue, string s) {
			// A false test prepends a half-alpha rich-text tag, which dims the string.
			if (testvalue) {return s;}
			return TextUtil.PrependTag("alpha=.5", s);
		}

		void RefreshHotelRooms() {
			GameObject go = UIUtil.GetChild(_go, "Texts/Rooms");
			// The rating line shows only when the hotels setting is on and a front desk exists;
			// otherwise the element is hidden.
			if (Game.settings.isEPHotelsEnabled() && Game.ctx.sim.hotel.HasAnyFrontDesk) {
				go.SetActive(true);
				float ratingpercent = Game.ctx.sim.hotel.data.allratings.recent.percent;
				UIUtil.GetChild(go, "Text").GetComponent<TextMeshProUGUI>().text = Loc.Get("ui.clock.rooms", "x", Loc.Percentage(ratingpercent));
			} else {
				go.SetActive(false);
			}
		}
	}


	/// <summary>
	/// Makes a TextMeshPro label pulse toward a highlight colour while pulsing is set. Toggle
	/// starts or stops the pulse and resets the colour, and a click on the label stops it.
	/// </summary>
	class HUDClockPulse : MonoBehaviour, IPointerClickHandler {
		public bool pulsing {get;private set;}

		public Color colorDefault = Color.white;
		public Color colorHighlight = BaseDialog.NewButtonColor;

		public void OnPointerClick(PointerEventData eventData) {
			Toggle(false);
		}

		public void Toggle(bool start) {
			// During a tutorial, start requests are dropped entirely, with no colour reset. Stop
			// requests still go through.
			if (start && Game.serv.tutorial.IsAnyRunning) {return;}
			SetTextColor(colorDefault);
			if (start && !pulsing) {pulsing = true;}
			if (!start && pulsing) {pulsing = false;}
		}

		void Update() {
			if (!pulsing) {return;}

			// Continuous looping.
			float val = (float)Math.Sin(Time.realtimeSinceStartup);
			Color c = Color.Lerp(colorDefault, colorHighlight, val*val);
			SetTextColor(c);
		}

		void SetTextColor(Color c) {
			gameObject.GetComponent<TextMeshProUGUI>().color = c;
		}	
	}


	/// <summary>
	/// Marks which HUD control a component belongs to. Explain maps that mark to localized
	/// mouse-over text.
	/// </summary>
	public class HUDClockButtonContext : MonoBehaviour {
		public ButtonType type;

		public enum ButtonType {
			None=0,
			Cash = 1,
			People = 2,
			Prestige = 3,
			Buzz = 4,
			Rep = 5,
			Favors = 6,
			Loans = 7,
			Rooms = 8,

			Speed0 = 10,
			Speed1 = 11,
			Speed2 = 12,

			// Menu buttons
			Options = 15,
			Save = 16,
			Quit = 17,
		}

		/// <summary>
		/// None, or any value not listed, logs a warning and returns null.
		/// </summary>
		public string Explain() {
			switch (type) {
				case ButtonType.Cash: return Loc.Get("ui.clock.mo.cash");
				case ButtonType.People: return Loc.Get("ui.clock.mo.people");
				case ButtonType.Prestige: return ExplainPrestige();
				case ButtonType.Buzz: return ExplainBuzz();
				case ButtonType.Rep: return Loc.Get("ui.clock.mo.rep");
				case ButtonType.Favors: return ExplainFavors();
				case ButtonType.Loans: return Loc.Get("ui.clock.mo.loans");
				case ButtonType.Rooms: return ExplainRooms();
				case ButtonType.Speed0: return Loc.Get("ui.clock.mo.speed0");
				case ButtonType.Speed1: return Loc.Get("ui.clock.mo.speed1");
				case ButtonType.Speed2: return Loc.Get("ui.clock.mo.speed2");
				case ButtonType.Options: return Loc.Get("ui.clock.mo.options");
				case ButtonType.Save: return Loc.Get("ui.clock.mo.save");
				case ButtonType.Quit: return Loc.Get("ui.clock.mo.quit");
				default:
					Logger.Warning("Unexpected button type: "+type);
					break;
			}
			return null;
		}

		string ExplainBuzz() {
			return Game.ctx.sim.goldenage.ExplainCurrentGoldenAgeStatus();
		}

		string ExplainFavors() {
			int cur = Game.ctx.sim.player.GetTokens(TokenType.Favors);
			int min = Game.ctx.sim.consultants.GetCheapestAvailableUpgradeCost();
			return Loc.Get("ui.clock.mo.favors", "x", cur, "y", min);
		}

		/// <summary>
		/// Builds a multi-line breakdown: a header, then lines for population, tenants, grants,
		/// optional hotels and move-out penalties. The pooled builder is returned to the pool by
		/// ProduceValueAndFree.
		/// </summary>
		string ExplainPrestige() {
			StringBuilder sb = StringBuilderPool.Instance.Allocate();
			var bucket = Game.ctx.sim.prestige.GetCurrentPrestigeBucket();
			PrestigeManagerData prestige = Game.ctx.sim.prestige.data;

			sb.AppendLine(Loc.Get("ui.clock.mo.prestige"));
			sb.AppendLine(Loc.Get("ui.clock.mo.p.pop", new object[]{"num", (int)prestige.frompopulation, "pop", Game.ctx.board.peeppos.GetCountLocals(), "nextpop", bucket.i2}));
			sb.AppendLine(Loc.Get("ui.clock.mo.p.tenants", new object[]{"num", (int)prestige.fromunits}));
			sb.AppendLine(Loc.Get("ui.clock.mo.p.grants", new object[]{"num", (int)prestige.fromgrants}));
			// The hotel line appears only when the value is nonzero, and its key is chosen by
			// sign.
			if (prestige.fromhotels != 0) {
				string key = prestige.fromhotels >= 0 ? "ui.clock.mo.p.hotels" : "ui.clock.mo.n.hotels";
				sb.AppendLine(Loc.Get(key, new object[]{"num", (int)prestige.fromhotels}));
			}
			// Penalties are floored and then made positive. For example, -3.2 floors to -4 and
			// shows as 4.
			sb.AppendLine(Loc.Get("ui.clock.mo.p.moveout", new object[]{"num", (int)Math.Abs(Math.Floor(prestige.frompenalties))}));

			return StringBuilderPool.Instance.ProduceValueAndFree(sb);
		}

		/// <summary>
		/// Builds one line of room totals with recent and overall rating percentages. It uses the
		/// same pooled builder pattern.
		/// </summary>
		private string ExplainRooms() {
			StringBuilder sb = StringBuilderPool.Instance.Allocate();

			var stats = Game.ctx.sim.hotel.GenerateAllStats();
			HotelManager.HotelManagerData data = Game.ctx.sim.hotel.data;

			sb.AppendLine(Loc.Get("ui.clock.rooms.mo", "total", Loc.FormatNumber(stats.GetTotalRooms()), "booked", Loc.FormatNumber(stats.GetTotalOccupied()), "clean", Loc.FormatNumber(stats.GetTotalClean()),
				"recent", Loc.Percentage(data.allratings.recent.percent), "overall", Loc.Percentage(data.allratings.overall.percent)));
			return StringBuilderPool.Instance.ProduceValueAndFree(sb);
		}
	}	
}
