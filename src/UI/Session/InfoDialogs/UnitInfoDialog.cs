/*
 * Shows an info panel for the selected unit entity, made of five optional modules (name and info,
 * workplace, variable rent, hotel room, epilogue) inside one prefab's scroll view. A static table,
 * rebuilt from global settings each time the game object is initialized, maps every SelectionMode
 * to an InfoConfig that decides which modules and sub-parts appear. OnShow runs each Init method
 * once to wire buttons and write fixed text, then RefreshContents runs the matching Refresh
 * methods. Most Refresh methods compare against cached last-shown values and rewrite text only
 * when something changed. Static string builders and lists are shared by all instances and must be
 * left empty after each use.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Assets.Code.Music;
using Game.Services;
using Game.Services.Input;
using Game.Services.Settings;
using Game.Session;
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Entities.Components;
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;
using Game.Session.Sim;
using Game.UI.Popups;
using Game.UI.Session.MoveIns;
using Game.Util;
using MideTra.Utils;
using MideTra.Math;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Game.UI.Session.InfoDialogs {
	public class UnitInfoDialog : EntityInfoDialog, IKeyboardHandler {
		/// <summary>
		/// Built in InitializeGameObject with a callback that is true only while the custom-name
		/// input field exists and has focus; nulled again in ReleaseGameObject.
		/// </summary>
		private CapturingKeyboardHandler _keyhandler;
		/// <summary>
		/// Static, so all instances share it; it holds one entry per SelectionMode value, which
		/// lets OnShow and RefreshContents index it directly without a missing-key check.
		/// </summary>
		private static Dictionary<SelectionMode, InfoConfig> configs;
		private GameObject _dialog;
		private GameObject _container;
		private GameObject _nameAndInfoModule;
		private GameObject _workplaceInfoModule;
		private GameObject _variableRentModule;
		private GameObject _hotelRoomInfoModule;
		private GameObject _epilogueModule;
		private InputField _inputField;
		/// <summary>
		/// Cached satisfaction face key, arrow key and reason lines from the last redraw;
		/// InitNameAndInfo clears them so the next refresh always rebuilds the text.
		/// </summary>
		private string lastHappinessKey;
		private string lastHappinessChangeKey;
		private List<string> lastSatReasons = new List<string>();
		/// <summary>
		/// -999 marks "nothing shown yet": the first refresh rewrites the text unless the real
		/// value happens to equal -999.
		/// </summary>
		private Money lastRent = (Money)(-999);
		private Money lastRentToday = (Money)(-999);
		private Money lastRentYesterday = (Money)(-999);
		/// <summary>
		/// Customer counts are cast to Money so they can be compared against these cached fields
		/// the same way as the revenue values.
		/// </summary>
		private Money lastCustomersYesterday = (Money)(-999);
		private Money lastRegularCustomers = (Money)(-999);
		/// <summary>
		/// Null until the first hotel refresh; the room text is rebuilt only when the shown entity
		/// id differs from this one.
		/// </summary>
		private int? lastHotelRoomId = null;
		/// <summary>
		/// -1 matches the "not being cleaned" result of FindEventSpaceCleanupTimeLeft, so an
		/// unchanged idle state triggers no text rebuild.
		/// </summary>
		private int _cleanupHoursLeft = -1;

		public UnitInfoDialog() : base(true, false) {}

		public KeyboardHandler GetKeyHandler() {
			return _keyhandler;
		}

		/// <summary>
		/// Returns an empty holder object; the visible dialog is the separate prefab instance
		/// created in InitializeGameObject.
		/// </summary>
		protected override GameObject CreateGameObject() {
			return new GameObject();
		}

		/// <summary>
		/// Instantiates the prefab under the canvas and caches each module root by child path, so
		/// these paths must match the prefab hierarchy or later GetChild calls fail.
		/// </summary>
		protected override void InitializeGameObject() {
			_dialog = UIUtil.MakeUIPrefab(UIPrefab.InfoUnit, UIUtil.FindCanvas());
			UIUtil.AttachSFXToAllButtons(_dialog);
			_container = UIUtil.GetChild(_dialog, "Scroll View/Contents");

			_nameAndInfoModule = UIUtil.GetChild(_container, "NameAndInfo");
			_workplaceInfoModule = UIUtil.GetChild(_container, "WorkplaceInfo");
			_variableRentModule = UIUtil.GetChild(_container, "VariableRent");
			_hotelRoomInfoModule = UIUtil.GetChild(_container, "HotelRoomInfo");
			_epilogueModule = UIUtil.GetChild(_container, "Epilogue");

			UIUtil.GetButton(_dialog, "Close Button").onClick.SetListener(OnCancel);
			// The null check is needed because _inputField is only assigned once a unit with a
			// named instance has been shown.
			_keyhandler = new CapturingKeyboardHandler(()=>(_inputField != null && _inputField.isFocused));
			Game.serv.keyboard.PushHandler(this);

			// Rebuilds the shared static table, so settings changes apply to every dialog opened
			// after this point.
			ProcessGlobalConfigs();
		}

		/// <summary>
		/// Removes the keyboard handler before resetting it, so the keyboard service does not keep
		/// routing input to a handler that has been reset and nulled.
		/// </summary>
		protected override void ReleaseGameObject() {
			Game.serv.keyboard.RemoveHandler(this);
			_keyhandler.Reset();
			_keyhandler = null;
			UnityEngine.Object.Destroy(_dialog);
			_container = null;
			_dialog = null;
			Release();
		}

		/// <summary>
		/// Any exception is logged and swallowed, so the Init calls after the failing module do not
		/// run and those modules keep their earlier state.
		/// </summary>
		public override void OnShow() {
			base.OnShow();
			try {
				var entity = GetEntity();
				var selection = entity.components.selection.config.mode;
				var config = configs[selection];

				InitNameAndInfo(entity, config.nameAndInfo);
				InitWorkplaceInfo(entity, config.workplaceInfo);
				InitVariableRent(entity, config.variableRent);
				InitHotelRoomInfo(entity, config.hotelRoomInfo);
				InitEpilogue(entity, config.epilogue);
			} catch (Exception ex) {
				Logger.Error("Error initializing unit info for " + GetEntity() + " -> " + ex);
			}
		}

		/// <summary>
		/// Unlike OnShow this has no try/catch; it is also called after a confirmed renovation and
		/// one frame after a rent slider change.
		/// </summary>
		protected override void RefreshContents() {
			var entity = GetEntity();
			var selection = entity.components.selection.config.mode;
			var config = configs[selection];

			RefreshNameAndInfo(entity, config.nameAndInfo);
			RefreshWorkplaceInfo(entity, config.workplaceInfo);
			RefreshVariableRent(entity, config.variableRent);
			RefreshHotelRoomInfo(entity, config.hotelRoomInfo);
			RefreshEpilogue(entity, config.epilogue);
		}

		/// <summary>
		/// Starts with an empty InfoConfig for every enum value, then applies each definition's
		/// modules to every unit mode the definition lists; modules from several definitions land
		/// on the same InfoConfig in settings order.
		/// </summary>
		private static void ProcessGlobalConfigs() {
			configs = new Dictionary<SelectionMode, InfoConfig>(new SelectionModeEqualityComparer());
			// Enum.GetValues yields boxed values, hence the object loop variable and the cast.
			foreach (object mode in Enum.GetValues(typeof(SelectionMode))) {
				configs.Add((SelectionMode) mode, new InfoConfig());
			}
			var infodefs = Game.serv.globals.settings.infodialog.definitions;
			foreach (var def in infodefs) {
				foreach (var module in def.modules) {
					foreach (var config in def.units) {
						var info = configs[config];
						module.ApplyToInfoConfig(info);
					}
				}
			}
		}

		/// <summary>
		/// A null module config hides the whole module, and the matching Refresh method then
		/// returns early because the module is inactive.
		/// </summary>
		private void InitNameAndInfo(Entity entity, ModuleNameAndInfo config) {
			if (config == null) {
				_nameAndInfoModule.SetActive(false);
				return;
			}
			_nameAndInfoModule.SetActive(true);

			TextMeshProUGUI title = _nameAndInfoModule.GetTextMesh("Title");
			title.text = Loc.Get("ui.info.nameandinfo");

			// The editable name needs both the flag and a named unit instance, because OnEndEdit
			// writes straight into entity.data.unit.instance.
			bool showcustom = config.customname && entity.data.unit != null && entity.data.unit.instance != null;
			GameObject customobj = _nameAndInfoModule.GetChild("Custom Name");
			customobj.SetActive(showcustom);
			if (showcustom) {
				customobj.GetChild("Button").GetButton().onClick.SetListener(OnNameButtonClick);
				_inputField = customobj.GetUIComp<InputField>("Input Field");
				_inputField.onEndEdit.SetListener(OnEndEdit);
				_inputField.text = entity.data.unit.instance.name;
			}

			TextMeshProUGUI config_name = _nameAndInfoModule.GetTextMesh("Config Name");
			config_name.gameObject.SetActive(false);	// hide by default
			// The floor branch runs only when the configname test fails; for example configname on
			// with a named instance hides the line and skips the floor text.
			if (config.configname && entity.data.unit != null) {
				if (entity.data.unit.instance == null) {	// only show if this is not a named instance
					config_name.gameObject.SetActive(true);
					config_name.text = Loc.Get(entity.config.unit.locname);
				}
			} else if (entity.components.floor != null) {
				config_name.gameObject.SetActive(true);
				config_name.text = Loc.Get("ui.floorinfo");
			}

			bool showdesc = config.configdescription && entity.config.unit != null && entity.config.unit.locdesc != null;
			TextMeshProUGUI config_description = _nameAndInfoModule.GetTextMesh("Config Description");
			config_description.gameObject.SetActive(showdesc);
			if (showdesc) {
				// Meter closets fill the "num" slot of their description from the first provides
				// entry, computed for this entity.
				if (entity.config.closet != null && entity.config.closet.IsMeter()) {
					config_description.text = Loc.Get(entity.config.unit.locdesc, "num", entity.components.closet.config.provides[0].ComputeProvides(entity));
				} else {
					config_description.text = Loc.Get(entity.config.unit.locdesc);
				}
			}

			TextMeshProUGUI operating_cost = _nameAndInfoModule.GetTextMesh("Operating Cost");
			operating_cost.gameObject.SetActive(false);	// hide by default
			// If both unit and closet costs are configured, the closet value overwrites the unit
			// value; each is truncated to int, so 120.7 shows as 120, and zero keeps the line
			// hidden.
			if (config.operatingcosts) {
				float opx = 0;
				if (entity.config.unit != null && entity.config.unit.opx != null) {
					opx = (int) entity.components.unit.GetOperatingExpenses();
				}
				if (entity.config.closet != null && entity.config.closet.opx != null) {
					opx = (int) entity.components.closet.GetUtilitiesOpx();
				}
				if (opx != 0) {
					operating_cost.gameObject.SetActive(true);
					operating_cost.text = Loc.Get("ui.unitinfo.opx", "x", Loc.Money((Money) opx));
				}
			}

			// set up repair/renovate prompt - will get refreshed below
			var repairobj = _nameAndInfoModule.GetChild("Repair Renovate");
			// Hidden here and made visible by RefreshNameAndInfo only once grime is high enough.
			repairobj.SetActive(false);
			if (config.repaircleanbutton && entity.config.unit != null && entity.config.unit.grimeenabled) {
				repairobj.SetActive(true);
				repairobj.GetChild("Renovate Button").GetButton().onClick.SetListener(TriggerRenovateUnit);
				repairobj.GetTextMesh("Description").text = Loc.Get("ui.unitinfo.grimedesc");
			}

			// set up satisfaction info - will get refreshed below
			lastHappinessKey = lastHappinessChangeKey = null;
			lastSatReasons = new List<string>();
			// The info button and text row appear if either flag is set; the details text starts
			// hidden and is toggled by the button.
			bool showsatinfo = config.satisfaction || config.justsatinfobutton; // show the info button if either one is on
			TextMeshProUGUI satmesh = _nameAndInfoModule.GetTextMesh("Sat Panel/Satisfaction");
			satmesh.gameObject.SetActive(showsatinfo);
			Button satinfobutton = _nameAndInfoModule.GetButton("Sat Panel/Sat Info Button");
			satinfobutton.gameObject.SetActive(showsatinfo);
			satinfobutton.onClick.SetListener(OnSatButtonClick);
			TextMeshProUGUI sat_details = _nameAndInfoModule.GetTextMesh("Sat Details");
			sat_details.gameObject.SetActive(false);	// hide by default
		}

		/// <summary>
		/// Flips the details text and swaps the chevron icon to match the new state.
		/// </summary>
		private void OnSatButtonClick() {
			TextMeshProUGUI sat_details = _nameAndInfoModule.GetTextMesh("Sat Details");
			bool shownext = !sat_details.gameObject.activeSelf;
			sat_details.gameObject.SetActive(shownext);

			TextMeshProUGUI icontext = _nameAndInfoModule.GetTextMesh("Sat Panel/Sat Info Button/Text");
			icontext.text = Loc.Get(shownext ? "ui.icon.chevronup" : "ui.icon.chevrondown");
		}

		/// <summary>
		/// Returns early when the module was hidden by InitNameAndInfo, so the lookups below can
		/// assume it was set up.
		/// </summary>
		private void RefreshNameAndInfo(Entity entity, ModuleNameAndInfo config) {
			if (config == null || !_nameAndInfoModule.activeSelf) return;

			// update repair/renovate prompt if it's active
			if (config.repaircleanbutton && entity.config.unit != null && entity.config.unit.grimeenabled) {
				GameObject repairobj = _nameAndInfoModule.GetChild("Repair Renovate");
				// The button text is grayed if a renovation task is already queued, no maintenance
				// unit exists, or the player can't pay; the button stays clickable and
				// TriggerRenovateUnit explains the failure.
				bool showrepair = entity.data.unit.isGrimeEnoughToRenovate;
				repairobj.SetActive(showrepair);
				if (showrepair) {
					// dim button if you can't click it
					bool alreadyrenovate = Game.ctx.sim.support.DoesTaskExist(SupportTaskType.TaskRenovate, _eid);
					bool hasbots = Game.ctx.entityman.UnitExistsByTemplate("support-maintenance");
					Money cost = Game.ctx.sim.support.GetRenovationCost(entity);
					bool cantext = !alreadyrenovate && hasbots && Game.ctx.sim.player.CanSpend(cost);
					repairobj.GetTextMesh("Renovate Button/Text").color = cantext ? Color.white : Color.gray;
				}
			}

			// update satisfaction feedback
			TextMeshProUGUI sat = _nameAndInfoModule.GetTextMesh("Sat Panel/Satisfaction");
			if (config.justsatinfobutton) {
				// Writes a blank two-line text so only the info button carries content when just
				// the button is configured.
				sat.text = " \n ";
			}
			if (config.satisfaction) {
				PController happiness = entity.data.unit.satvalue;
				// The face comes from the current value and the arrow from the gap to the goal, so
				// a unit still moving toward a higher goal shows an up arrow.
				var curSpriteKey = HappinessToSpriteKey(happiness.current);
				var deltaSpriteKey = HappinessMovementToSpriteKey(happiness.goal - happiness.current);
				var curReasons = FeedbackUtil.PopulateSatisfactionReasons(entity, true);
				// Rebuilds only when the face, arrow or reason list differs, so the shared builder
				// and details text are not redone every refresh.
				if (curSpriteKey != lastHappinessKey || deltaSpriteKey != lastHappinessChangeKey || !ListUtil.ElementsEqual(curReasons, lastSatReasons)) {
					_sb.Append(Loc.Get("ui.unitinfo.sat"));
					_sb.Append(" ");
					_sb.Append(Loc.Get(curSpriteKey));
					if (deltaSpriteKey != null) {
						_sb.Append(" ");
						_sb.Append(Loc.Get(deltaSpriteKey));
					}
					_sb.AppendLine();
					_sb.AppendLine();
					foreach (var reason in curReasons) {
						_sb.AppendLine(reason);
					}
					// ToStringAndReset leaves the shared builder empty, which ProduceSatDetails
					// below relies on since it appends into the same builder.
					sat.text = _sb.ToStringAndReset();
					lastHappinessKey = curSpriteKey;
					lastHappinessChangeKey = deltaSpriteKey;
					lastSatReasons = curReasons;

					TextMeshProUGUI sat_details = _nameAndInfoModule.GetTextMesh("Sat Details");
					sat_details.text = ProduceSatDetails(entity);
				}
			}
		}

		/// <summary>
		/// Appends each section into the shared builder, passing whether text already precedes it;
		/// the shared lists are cleared at the end so the next call starts empty.
		/// </summary>
		private static string ProduceSatDetails(Entity e) {
			EntityTemplate t = e.config;
			if (MoveInUtil.PopulateMoveInRequirements(t, e, _reqs)) {
				_reqs.PopulateString(_sb,0);
			}

			if (MoveInUtil.PopulateSatisfactionMods(t.unit, _comments)) {
				_comments.PopulateString(_sb, _sb.Length > 0);
			}

			if (MoveInUtil.PopulateNeedTrash(t.unit, _comments)) {
				_comments.PopulateString(_sb, _sb.Length > 0);
			}

			if (MoveInUtil.PopulateNeedServices(t, _comments)) {
				_comments.PopulateString(_sb, _sb.Length > 0);
			}

			_reqs.Clear();
			_comments.Clear();
			return _sb.ToStringAndReset();
		}

		/// <summary>
		/// Only affordability picks the popup; a confirmed renovation starts the task, plays both
		/// sounds and refreshes the dialog.
		/// </summary>
		private void TriggerRenovateUnit() {
			var entity = GetEntity();
			Money cost = Game.ctx.sim.support.GetRenovationCost(entity);
			bool cancut = Game.ctx.sim.player.CanSpend(cost);
			string param = ProduceRenovationMessage(entity, cancut);

			if (cancut) {
				OkCancelPopup.Show(param, () => {
					Game.ctx.sim.support.StartRenovate(entity);
					Game.serv.audio.PlayUISFX(UIEffectType.Purchase);
					Game.serv.audio.PlayUISFX(UIEffectType.ButtonClickRenovate);
					RefreshContents();
				});
			} else {
				OkPopup.Show(param);
			}
		}

		/// <summary>
		/// Builds the popup text: a header, the cost line with a pass icon, and either a follow-up
		/// line or a checklist of maintenance unit, grime threshold and pending task when
		/// renovation is refused.
		/// </summary>
		private static string ProduceRenovationMessage(Entity e, bool canRenovate) {
			var sb = StringBuilderPool.Instance.Allocate();
			sb.AppendLine(Loc.Get(canRenovate ? "ui.unitinfo.mo.renovate" : "ui.unitinfo.mo.renovatefail"));
			sb.AppendLine();
			Money cost = Game.ctx.sim.support.GetRenovationCost(e);
			bool cancut = Game.ctx.sim.player.CanSpend(cost);
			sb.AppendLine(FeedbackUtil.MakeIconFeedbackString(cancut, Loc.Get("ui.unitinfo.mo.renovate.cost", "cost", Loc.Money(cost))));
			if (canRenovate) {
				sb.AppendLine();
				sb.AppendLine(Loc.Get("ui.unitinfo.mo.renovate.ep"));
			} else {
				bool haveBots = Game.ctx.entityman.UnitExistsByTemplate("support-maintenance");
				sb.AppendLine(FeedbackUtil.MakeIconFeedbackString(haveBots, Loc.Get("reqs.count.atleast", "name", Loc.Get("unitname.support.maintenance"), "num", "1")));
				sb.AppendLine(FeedbackUtil.MakeIconFeedbackString(e.data.unit.grime >= UnitConfig.GRIME_REPAIR_THRESHOLD, Loc.Get("reqs.needsrenovation")));
				// The flag is true when no renovation task exists, so the check icon marks that
				// requirement as met.
				bool alreadyscheduled = !Game.ctx.sim.support.DoesTaskExist(SupportTaskType.TaskRenovate, e.id);
				sb.AppendLine(FeedbackUtil.MakeIconFeedbackString(alreadyscheduled, Loc.Get("reqs.nonescheduled")));
			}
			return StringBuilderPool.Instance.ProduceValueAndFree(sb);
		}

		private static void AddCheckOrX(StringBuilder sb, bool condition) {
			if (condition) {
				sb.Append("<sprite=9> ");
			} else {
				sb.Append("<sprite=10> ");
			}
		}

		private void OnNameButtonClick() {
			_inputField.ActivateInputField();
		}

		/// <summary>
		/// Reads the field's text instead of the parameter; an empty string leaves the stored name
		/// unchanged.
		/// </summary>
		private void OnEndEdit(string name) {
			var nextName = _inputField.text;
			if (nextName != string.Empty) {
				var entity = GetEntity();
				entity.data.unit.instance.SetNameEscaped(nextName);
			}
		}

		/// <summary>
		/// Each test is strict less-than, so a value exactly at HappinessOk maps to the happy face
		/// rather than neutral.
		/// </summary>
		public static string HappinessToSpriteKey(float happiness) {
			if (happiness < PeepConstants.HappinessBad) {
				return "ui.face.mad";
			} else if (happiness < PeepConstants.HappinessOk) {
				return "ui.face.neutral";
			} else if (happiness < PeepConstants.HappinessGood) {
				return "ui.face.happy";
			} else {
				return "ui.face.superhappy";
			}
		}

		/// <summary>
		/// Changes within ±0.01 count as steady and give no arrow; a delta of 0.005 returns null,
		/// so no arrow is appended.
		/// </summary>
		public static string HappinessMovementToSpriteKey(float delta) {
			if (delta > 0.01) {
				return "ui.icon.triangleup";
			} else if (delta < -0.01) {
				return "ui.icon.triangledown";
			} else {
				return null;
			}
		}

		/// <summary>
		/// Sets up the rent row, work hours and people count once; only the rent text is refreshed
		/// later.
		/// </summary>
		private void InitWorkplaceInfo(Entity entity, ModuleWorkplaceInfo config) {
			if (config == null) {
				_workplaceInfoModule.SetActive(false);
				return;
			}
			_workplaceInfoModule.SetActive(true);

			TextMeshProUGUI title = _workplaceInfoModule.GetTextMesh("Title");
			title.text = Loc.Get("ui.info.workplaceinfo");

			// The slider is hidden first and re-shown only when base rent is nonzero, using the
			// static flag, so its open state carries over between dialogs.
			ShowUnitRentSlider(false);  // hide slider to start

			GameObject panel = _workplaceInfoModule.GetChild("Panel");
			panel.SetActive(config.rent);
			if (config.rent) {
				Money baserent = entity.components.unit.GetRentContractualBase();
				Money actual = entity.components.unit.GetRentContractualActuallyPaid();
				TextMeshProUGUI rent = panel.GetTextMesh("Rent");
				rent.text = Loc.Get("ui.unitinfo.rentstatic", "x", Loc.FormatNumber((int) actual));
				Button showSlider = panel.GetButton("Rent Button");
				showSlider.onClick.SetListener(ToggleUnitRentSlider);
				showSlider.gameObject.SetActive(baserent != 0);
				if (baserent != 0) {
					ShowUnitRentSlider(showRentSlider);
				}
			}
			TextMeshProUGUI workhours = _workplaceInfoModule.GetTextMesh("Work Hours");
			workhours.gameObject.SetActive(config.workhours);
			if (config.workhours) {
				// Assumes a workplace config exists whenever the workhours flag is set.
				DailyInterval interval = entity.config.workplace.workhours;
				workhours.text = Loc.Get("ui.unitinfo.workhours", "range", Loc.TimeRange(interval.from, interval.to));
			}
			GameObject panelpeople = _workplaceInfoModule.GetChild("People Panel");
			panelpeople.SetActive(config.numpeople);
			if (config.numpeople) {
				TextMeshProUGUI people = panelpeople.GetTextMesh("People");
				// Uses the workplace's worker count, else the residence's current residents, else
				// 0.
				int num = entity.config.workplace != null ? (int) entity.config.workplace.GetWorkerCount() : (entity.data.residence != null && entity.data.residence.residents != null) ? entity.data.residence.residents.peeps.Count : 0;
				string key = entity.config.workplace != null ? "ui.unitinfo.workers" : "ui.unitinfo.residents";
				people.text = Loc.Get(key, "x", num);
			}
		}

		private void RefreshWorkplaceInfo(Entity entity, ModuleWorkplaceInfo config) {
			if (config == null || !_workplaceInfoModule.activeSelf) return;

			GameObject panel = _workplaceInfoModule.GetChild("Panel");

			// A rent change rewrites the text and moves the slider to match the current
			// multiplier.
			Money rent = entity.components.unit.GetRentContractualActuallyPaid();
			if (rent != lastRent) {
				lastRent = rent;
				TextMeshProUGUI trent = panel.GetTextMesh("Rent");
				trent.text = Loc.Get("ui.unitinfo.rentstatic", "x", rent);
				UpdateRentSlider();
			}
		}

		/// <summary>
		/// Flips the static flag, so the open or closed state persists for the next dialog shown.
		/// </summary>
		private void ToggleUnitRentSlider() {
			showRentSlider = !showRentSlider;
			ShowUnitRentSlider(showRentSlider);
		}

		private void ShowUnitRentSlider(bool show) {
			GameObject parent = _workplaceInfoModule.GetChild("Rent Slider Area");
			if (show) {
				parent.SetActive(true);
				parent.GetTextMesh("Rent Slider/Text Left").text = Loc.Get("ui.unitinfo.rentlabel");
				parent.GetChild("Rent Slider/Slider").GetComponent<Slider>().onValueChanged.SetListener(OnRentSliderValueChanged);
				UpdateRentSlider();
			} else {
				parent.SetActive(false);
			}
		}

		/// <summary>
		/// Maps the stored multiplier from 0..2 onto the slider's own range; with a 0..100 slider,
		/// 1.5 becomes 75. Setting a Unity Slider's value raises onValueChanged when it changes,
		/// which routes back through OnRentSliderValueChanged.
		/// </summary>
		private void UpdateRentSlider() {
			float rentmod = GetEntity().data.unit.rentmod;
			GameObject parent = _workplaceInfoModule.GetChild("Rent Slider Area/Rent Slider");
			Slider slider = parent.GetChild("Slider").GetComponent<Slider>();
			slider.value = rentmod.ConvertRange(0f, 2f, slider.minValue, slider.maxValue);
			parent.GetTextMesh("Text Right").text = Loc.Percentage(rentmod);
		}

		/// <summary>
		/// Maps the slider position back to a 0..2 multiplier; with a 0..100 slider, 50.5 gives
		/// 1.01, which the snap below turns into exactly 1.
		/// </summary>
		private void OnRentSliderValueChanged(float newvalue) {
			Entity entity = GetEntity();
			GameObject parent = _workplaceInfoModule.GetChild("Rent Slider Area/Rent Slider");
			Slider slider = parent.GetChild("Slider").GetComponent<Slider>();
			float rent = newvalue.ConvertRange(slider.minValue, slider.maxValue, 0, 2);

			if (Math.Abs(rent - 1f) < 0.02) rent = 1f;	// snap rent to 100%
			entity.components.unit.SetRentMultiplier(rent);

			// re-call updaterent at the next tick
			TimerUtil.RunNextFrame(() => {
				entity.components.unit.UpdateSatisfaction();
				RefreshContents();
			});
		}

		/// <summary>
		/// Resets all four caches so the first refresh fills every line.
		/// </summary>
		private void InitVariableRent(Entity entity, ModuleVariableRent config) {
			if (config == null) {
				_variableRentModule.SetActive(false);
				return;
			}
			_variableRentModule.SetActive(true);

			TextMeshProUGUI title = _variableRentModule.GetTextMesh("Title");
			title.text = Loc.Get("ui.info.variablerent");

			lastRentToday = (Money) (-999);
			lastRentYesterday = (Money) (-999);
			lastCustomersYesterday = (Money) (-999);
			lastRegularCustomers = (Money) (-999);
		}

		/// <summary>
		/// Each line is rewritten only when its value differs from the cached one.
		/// </summary>
		private void RefreshVariableRent(Entity entity, ModuleVariableRent config) {
			if (config == null || !_variableRentModule.activeSelf) return;

			if (entity.data.service.today.revs != lastRentToday) {
				TextMeshProUGUI trent = _variableRentModule.GetTextMesh("Rent Today");
				trent.text = Loc.Get("ui.unitinfo.revstoday", "amt", Loc.Money(entity.data.service.today.revs));
				lastRentToday = entity.data.service.today.revs;
			}
			if (entity.data.service.yesterday.revs != lastRentYesterday) {
				TextMeshProUGUI trent = _variableRentModule.GetTextMesh("Rent Yesterday");
				trent.text = Loc.Get("ui.unitinfo.revsyesterday", "amt", Loc.Money(entity.data.service.yesterday.revs));
				lastRentYesterday = entity.data.service.yesterday.revs;
			}
			if ((Money) entity.data.service.yesterday.customers != lastCustomersYesterday) {
				TextMeshProUGUI trent = _variableRentModule.GetTextMesh("Customers Yesterday");
				trent.text = Loc.Get("ui.unitinfo.customers", "amt", entity.data.service.yesterday.customers);
				lastCustomersYesterday = (Money) entity.data.service.yesterday.customers;
			}
			if ((Money) entity.data.service.today.favoritedby != lastRegularCustomers) {
				TextMeshProUGUI tregulars = _variableRentModule.GetTextMesh("Regular Customers");
				tregulars.text = Loc.Get("ui.unitinfo.regulars", "amt", entity.data.service.today.favoritedby);
				// The regulars line is hidden when the count is zero.
				tregulars.gameObject.SetActive(entity.data.service.today.favoritedby != 0);
				lastRegularCustomers = (Money) entity.data.service.today.favoritedby;
			}
		}

		private void InitHotelRoomInfo(Entity entity, ModuleHotelRoomInfo config) {
			if (config == null) {
				_hotelRoomInfoModule.SetActive(false);
				return;
			}
			_hotelRoomInfoModule.SetActive(true);

			TextMeshProUGUI title = _hotelRoomInfoModule.GetTextMesh("Title");
			title.text = Loc.Get("ui.unitinfo.hotelroom");

			lastHotelRoomId = null;
		}

		private void RefreshHotelRoomInfo(Entity entity, ModuleHotelRoomInfo config) {
			if (config == null || !_hotelRoomInfoModule.activeSelf) return;

			// A missing reservation or hotel room component logs a warning and leaves the module
			// text as it was.
			var reservation = Game.ctx.sim.hotel.GetRoomReservationUnsafe(entity);
			if (reservation == null || entity.components.hotelroom == null) {
				Logger.Warning("Trying to display hotel room info for a non-hotel-room! " + entity.config.template);
				return;
			}
			// Built once per entity id, so rate, housekeeping and occupancy are not updated for
			// the same room while the dialog stays open.
			if (!lastHotelRoomId.HasValue || lastHotelRoomId.Value != entity.id) {
				var rate = Game.ctx.sim.hotel.ComputeRoomRate(entity.config.template);
				_hotelRoomInfoModule.GetTextMesh("Rent").text = Loc.Get("ui.unitinfo.hotelroom.rate", "amt", Loc.Money(rate));

				var isdirty = Game.ctx.sim.hotel.IsRoomDirty(entity);
				var dirtykey = isdirty ? "ui.unitinfo.hotelroom.clean.n" : "ui.unitinfo.hotelroom.clean.y";
				_hotelRoomInfoModule.GetTextMesh("Housekeeping").text = Loc.Get(dirtykey);

				var curday = Game.ctx.clock.currentDayNumber;
				// With last checkout on day 12 and today day 10, daysleft is 2 and the pluralized
				// "booked" text is used; 0 means the booking ends today, and negative means no
				// booking.
				var daysleft = reservation.lastcheckoutday - curday;
				string occupancy = string.Empty;
				if (daysleft > 0) {
					occupancy = Loc.GetPluralized("ui.unitinfo.hotelroom.booked", daysleft, "days", daysleft);
				} else if (daysleft == 0) {
					occupancy = Loc.Get("ui.unitinfo.hotelroom.notbooked.today");
				} else {
					occupancy = Loc.Get("ui.unitinfo.hotelroom.notbooked.atall");
				}
				_hotelRoomInfoModule.GetTextMesh("Occupancy").text = occupancy;
			}
		}

		/// <summary>
		/// Builds the combined info text and sets up the renovate, evict, relocate, ADA and
		/// breakage parts from the module's flags.
		/// </summary>
		private void InitEpilogue(Entity entity, ModuleEpilogue config) {
			if (config == null) {
				_epilogueModule.SetActive(false);
				return;
			}
			_epilogueModule.SetActive(true);

			RefreshEpilogueText(entity, config);

			// handle support bot renovate buttons
			bool isrenovator = entity.config.template == "support-maintenance" || entity.config.template == "support-maintenance-expanded";
			GameObject repairarea = _epilogueModule.GetChild("Repair");
			repairarea.SetActive(false);  // hide until we find out later
			if (config.mayberenovate && isrenovator) {
				repairarea.SetActive(true);
				RefreshRenovateButtons(entity);
			}

			Button evictbutton = _epilogueModule.GetButton("Panel/Evict Button");
			evictbutton.gameObject.SetActive(config.evictbutton);
			if (config.evictbutton) {
				evictbutton.onClick.SetListener(OnEvictButton);
			}

			Button relocatebutton = _epilogueModule.GetButton("Panel/Relocate Button");
			// Relocation needs the evict flag, a relocation config and a placement that never
			// blocks removal.
			bool showrelocatebutton = config.evictbutton && entity.config.unit.relocation != null && entity.config.placement.blockremove == BlockRemoveTest.Never;
			relocatebutton.gameObject.SetActive(showrelocatebutton);
			if (showrelocatebutton) {
				bool canrellocate = RelocationConfig.CanBuyAndReqsPass(entity);
				relocatebutton.onClick.SetListener(OnRelocateButton);
				string msg = Loc.Get("ui.unitinfo.reloc.button");
				// When relocation isn't possible the label is grayed, but the button keeps its
				// listener.
				relocatebutton.GetButtonTextMesh().text = TextUtil.ColorifyTextMesh(msg, "808080FF", !canrellocate);
			}

			Button adabutton = _epilogueModule.GetButton("Panel/Ada Button");
			adabutton.gameObject.SetActive(config.adabutton);
			if (config.adabutton) {
				adabutton.onClick.SetListener(OnAdaButton);
			}

			TextMeshProUGUI breakshow = _epilogueModule.GetTextMesh("Breakage");
			breakshow.gameObject.SetActive(config.breakagetext);
			if (config.breakagetext) {
				breakshow.text = Loc.Get("ui.unitinfo.broken");
			}
		}

		/// <summary>
		/// Concatenates one section per component the entity has; if every section is empty the
		/// text object is hidden.
		/// </summary>
		private void RefreshEpilogueText(Entity entity, ModuleEpilogue config) {
			StringBuilder sb = StringBuilderPool.Instance.Allocate();
			if (entity.components.residence != null) {
				sb.Append(FindResidenceInfo(entity));
			}
			if (entity.components.eventspace != null) {
				sb.Append(FindEventSpaceInfo(entity));
			}
			if (entity.components.collector != null) {
				sb.Append(FindCollectorInfo(entity));
			}
			if (entity.components.dock != null) {
				sb.Append(FindDockInfo(entity));
			}
			if (config.utilityprovided && entity.config.closet.IsMeter()) {
				sb.Append(FindMeterInfo(entity));
			}
			if (entity.components.trash != null) {
				sb.Append(FindTrashInfo(entity));
			}
			string info = StringBuilderPool.Instance.ProduceValueAndFree(sb);
			TextMeshProUGUI other = _epilogueModule.GetTextMesh("Other Text");
			other.text = info;
			other.gameObject.SetActive(info != string.Empty);
		}

		/// <summary>
		/// Reports only the first provided utility; with no provides entries it returns an empty
		/// string.
		/// </summary>
		private string FindMeterInfo(Entity entity) {
			StringBuilder sb = StringBuilderPool.Instance.Allocate();
			if (entity.config.closet.provides.Count < 1) {
				return StringBuilderPool.Instance.ProduceValueAndFree(sb);
			}
			UtilityProvidedPair template = entity.config.closet.provides[0];
			RangeType type = template.type;
			sb.AppendLine(Loc.Get("ui.unitinfo.utilprod"));
			sb.AppendLine(Loc.Get("ui.unitinfo.iconentry"
				,"icon", Loc.UtilityIcon(type)
				,"name", Loc.UtilityName(type)
				,"amt", template.ComputeProvides(entity)
			));
			float avail = Game.ctx.sim.infra.stats.GetAvailable(type);
			float need = Game.ctx.sim.infra.stats.GetNeeded(type);
			// Capacity is demand over supply: 150 needed of 200 available gives 0.75, and zero
			// supply gives 0 instead of dividing by zero.
			float cap = avail == 0 ? 0 : need / avail;
			sb.AppendLine();
			sb.AppendLine(Loc.Get("ui.unitinfo.utilstats"));
			sb.AppendLine(Loc.Get("ui.unitinfo.utiltot", "icon", Loc.UtilityIcon(type), "amt", avail.FormatAsIntOrWithPrecision()));
			sb.AppendLine(Loc.Get("ui.unitinfo.utildem", "icon", Loc.UtilityIcon(type), "amt", need.FormatAsIntOrWithPrecision()));
			sb.AppendLine(Loc.Get("ui.unitinfo.utilcap", "icon", Loc.UtilityIcon(type), "percent", Loc.Percentage(cap)));
			return StringBuilderPool.Instance.ProduceValueAndFree(sb);
		}

		/// <summary>
		/// Adds text only while the residence has no residents.
		/// </summary>
		private string FindResidenceInfo(Entity entity) {
			if (entity.components.residence.HasResidents) {
				return string.Empty;
			} else {
				var name = Loc.Get("ui.unitinfo.reswaiting");
				return name;
			}
		}

		/// <summary>
		/// Returns -1 unless the space is dirty and being cleaned; otherwise whole hours left,
		/// floored and clamped at 0, so 2.7 hours left reads 2.
		/// </summary>
		private int FindEventSpaceCleanupTimeLeft(Entity entity) {
			int cleanupHoursLeft = -1;
			if (entity != null && entity.components.eventspace != null) {
				EventSpaceComponent.State state = entity.components.eventspace.GetCurrentState();
				if (state == EventSpaceComponent.State.Dirty && Game.ctx.sim.eventspaces.data.IsEventSpaceWorkedOn(entity.id)) {
					float endTimeSecs = Game.ctx.sim.eventspaces.data.FindEventSpaceWorkedOnEndTime(entity.id);
					cleanupHoursLeft = (int)Math.Max(0, Math.Floor((endTimeSecs - Game.ctx.clock.elapsedSimSeconds) / GameClock.SIM_SECONDS_PER_CALENDAR_HOUR));
				}
			}
			return cleanupHoursLeft;
		}

		private string FindEventSpaceInfo(Entity entity) {
			// With no performer booked, the text describes the dirty or available state; otherwise
			// it shows the booked performer and day.
			PerformerRecord record = Game.ctx.sim.eventspaces.FindRecordForEventSpace(entity);
			if (record == null) {
				EventSpaceComponent.State state = entity.components.eventspace.GetCurrentState();
				if (state == EventSpaceComponent.State.Dirty) {
					string first = Loc.Get("ui.unitinfo.eventspace.dirty");
					string second;
					if (Game.ctx.sim.eventspaces.data.IsEventSpaceWorkedOn(entity.id)) {
						float endTimeSecs = Game.ctx.sim.eventspaces.data.FindEventSpaceWorkedOnEndTime(entity.id);
						int cleanupHoursLeft = (int)Math.Max(0, Math.Floor((endTimeSecs - Game.ctx.clock.elapsedSimSeconds) / GameClock.SIM_SECONDS_PER_CALENDAR_HOUR));
						second = Loc.GetPluralized("ui.unitinfo.eventspace.cleantime", cleanupHoursLeft, "hours", cleanupHoursLeft);
					} else {
						second = Loc.Get("ui.unitinfo.eventspace.noservice");
					}
					return first + "\n\n" + second;
				} else {
					return Loc.Get("ui.unitinfo.eventspace.available");
				}
			} else {
				PerformerDef def = record.def;
				// Hours wrap at 24: a start of 22 with length 4 shows 22 to 2.
				float hourFrom = def.eventstarthour % 24f;
				float hourTo = (def.eventstarthour + def.eventlengthhours) % 24f;
				// Past event days clamp to 0, so they read like today.
				int days = Math.Max(0, record.eventday - Game.ctx.clock.currentDayNumber);
				string timerange = Loc.TimeRange(hourFrom, hourTo);
				string daystring = Loc.GetPluralized("ui.unitinfo.eventspace.scheduledday", days, "num", days, "time", timerange);
				return Loc.Get("ui.unitinfo.eventspace.nameline", "name", record.name, "desc", record.category, "eventday", daystring);
			}
		}

		/// <summary>
		/// Consumers list their need (storage bays, or a custodian for any other type); providers
		/// show total, claimed and free bays.
		/// </summary>
		private string FindDockInfo(Entity entity) {
			DockComponent dock = entity.components.dock;
			if (dock.config.action == DockConfig.Action.Consumes) {
				switch (dock.config.type) {
					case DockConfig.Type.Storage:
						return Loc.GetPluralized("ui.unitinfo.needbays", dock.config.amount, "amt", dock.config.amount);
					case DockConfig.Type.Custodian:
					default:
						return Loc.Get("ui.unitinfo.needcustodian");
				}
			} else {	// provides
				string lockey = dock.config.type == DockConfig.Type.Storage ? "ui.unitinfo.docks" : "ui.unitinfo.custodian";
				return Loc.Get(lockey,
					"total", dock.providerBaysTotal,
					"occ", dock.providerBaysClaimed,
					"avail", dock.providerBaysTotal - dock.providerBaysClaimed
				);
			}
		}

		/// <summary>
		/// Shows the fill percentage, the collection hour for destroyers, and for storage
		/// collectors an error line when no destroyer is available.
		/// </summary>
		private string FindCollectorInfo(Entity entity) {
			CollectorComponent collector = entity.components.collector;
			CollectorConfig config = entity.config.collector;
			StringBuilder sb = StringBuilderPool.Instance.Allocate();
			bool trash = config.item == TrashType.Trash;
			string key = trash ? "ui.unitinfo.trash" : "ui.unitinfo.recycle";
			sb.AppendLine(Loc.Get(key, "percent", Loc.Percentage(collector.fractionOccupied)));
			if (config.type == CollectorConfig.UnitType.Destroyer) {
				sb.AppendLine(Loc.Get("ui.unitinfo.collection", "hour", Loc.TimeFromHourOfDay(config.destroytime)));
			}

			// verify we have a trash bot somewhere or tell us that we need one
			if (config.type == CollectorConfig.UnitType.Storage) {
				Entity destroyer = entity.components.collector.FindNextAvailableDestroyer();
				if (destroyer == null) {
					sb.AppendLine();
					sb.AppendLine(Loc.Get(trash ? "ui.unitinfo.trasherror" : "ui.unitinfo.recycleerror"));
				}
			}
			return StringBuilderPool.Instance.ProduceValueAndFree(sb);
		}

		/// <summary>
		/// Shows the rubble description plus, if a move-out record matches this rubble id, the
		/// former tenant and their reasons.
		/// </summary>
		private string FindTrashInfo(Entity entity) {
			StringBuilder sb = StringBuilderPool.Instance.Allocate();
			sb.AppendLine(Loc.Get("ui.unitinfo.rubble.desc"));
			MoveOutUnitRecord record = Game.ctx.sim.moveins.stats.FindByRubbleId(entity.id);
			if (record != null) {
				sb.AppendLine();
				sb.AppendLine(Loc.Get("ui.unitinfo.rubble.tenant", "name", record.name));
				if (record.reasons.Count > 0) {
					sb.AppendLine();
					sb.AppendLine(Loc.Get("ui.unitinfo.rubble.reasons"));
					foreach (var reason in record.reasons) {
						sb.AppendLine(reason);
					}
				}
			}
			return StringBuilderPool.Instance.ProduceValueAndFree(sb);
		}

		/// <summary>
		/// Sets one button per renovation category; the hotel button shows only when that feature
		/// is enabled, and the automate toggle only on the expanded template.
		/// </summary>
		private void RefreshRenovateButtons(Entity entity) {
			bool simple = entity.config.template == "support-maintenance";
			bool autorenovater = entity.config.template == "support-maintenance-expanded";
			if (!simple && !autorenovater) return;

			GameObject repairarea = _epilogueModule.GetChild("Repair");
			repairarea.GetTextMesh("Label").text = Loc.Get("ui.unitinfo.ren.title");

			SetUpRenovateButton(repairarea, "Offices", "ui.unitinfo.ren.off", SupportTaskManager.RenovationTargetType.Offices);
			SetUpRenovateButton(repairarea, "Restaurants", "ui.unitinfo.ren.rest", SupportTaskManager.RenovationTargetType.Restaurants);
			SetUpRenovateButton(repairarea, "Retail", "ui.unitinfo.ren.ret", SupportTaskManager.RenovationTargetType.Retail);
			SetUpRenovateButton(repairarea, "Apartments", "ui.unitinfo.ren.apts", SupportTaskManager.RenovationTargetType.Apartments);
			SetUpRenovateButton(repairarea, "Hotel Rooms", "ui.unitinfo.ren.hotelrooms", SupportTaskManager.RenovationTargetType.HotelRooms, Game.settings.isEPHotelsEnabled());
			SetUpRenovateButton(repairarea, "Everything", "ui.unitinfo.ren.all", SupportTaskManager.RenovationTargetType.All);

			Toggle autotoggle = repairarea.GetChild("Automate").GetComponent<Toggle>();
			if (autorenovater) {
				autotoggle.gameObject.SetActive(true);
				autotoggle.isOn = Game.ctx.sim.support.data.autorenovate;
				autotoggle.onValueChanged.SetListener(OnAutomateChange);
			} else {
				autotoggle.gameObject.SetActive(false);
			}
		}

		private void OnAutomateChange(bool value) {
			Game.ctx.sim.support.SetAutoRenovate(value);
		}

		/// <summary>
		/// CountNeedingRenovation fills the shared tmp_eids list and the total cost; a button is
		/// enabled only when at least one unit needs work and the player can pay.
		/// </summary>
		private void SetUpRenovateButton(GameObject parent, string child, string lockey, SupportTaskManager.RenovationTargetType type, bool show=true) {
			GameObject button = parent.GetChild(child);
			button.SetActive(show);
			if (!show) return;

			Button but = button.GetButton("Button");
			Game.ctx.sim.support.CountNeedingRenovation(type, out Money cost, ref tmp_eids);
			int num = tmp_eids.Count;
			bool can = num > 0 && Game.ctx.sim.player.CanSpend(cost);
			string strmon = Loc.Money(cost);
			TextMeshProUGUI mesh = button.GetTextMesh("Label");
			mesh.text = Loc.GetPluralized(lockey, num, "num", num);
			but.GetButtonTextMesh().text = can ? strmon : TextUtil.ColorifyTextMesh(strmon, "808080FF", true);
			but.enabled = but.interactable = can;
			// Listeners are cleared first so a category with zero units keeps no listener from an
			// earlier setup.
			but.onClick.RemoveAllListeners();
			if (num > 0) {
				// Copies the ids because tmp_eids is refilled by the next button's setup; the
				// click renovates exactly the units counted here.
				List<int> copy = new List<int>(tmp_eids);
				but.onClick.SetListener(() => {
					Game.ctx.sim.support.StartRenovate(type, copy);
					Game.serv.audio.PlayUISFX(UIEffectType.Purchase);
					Game.serv.audio.PlayUISFX(UIEffectType.ButtonClickRenovate);
					RefreshRenovateButtons(GetEntity());
				});
			}
		}

		/// <summary>
		/// Checks the module reference instead of activeSelf; the text is rebuilt only when the
		/// cleanup hours change, so other epilogue lines update only then.
		/// </summary>
		private void RefreshEpilogue(Entity entity, ModuleEpilogue config) {
			if (config == null || _epilogueModule == null) return;

			TextMeshProUGUI breakage = _epilogueModule.GetTextMesh("Breakage");
			breakage.gameObject.SetActive(false);
			if (config.breakagetext) {
				breakage.gameObject.SetActive(entity.components.placement.IsBroken);
			}

			int cleanupHoursLeft = FindEventSpaceCleanupTimeLeft(entity);
			if (cleanupHoursLeft != _cleanupHoursLeft) {
				_cleanupHoursLeft = cleanupHoursLeft;
				RefreshEpilogueText(entity, config);
			}
		}

		/// <summary>
		/// Shared by all instances; each user must leave it empty, which ToStringAndReset does.
		/// </summary>
		private static StringBuilder _sb = new StringBuilder();
		protected static FeedbackRequirementList _reqs = new FeedbackRequirementList();
		protected static CommentList _comments = new CommentList();
		/// <summary>
		/// Static, so the rent slider's open state is shared across dialogs.
		/// </summary>
		private static bool showRentSlider = false;
		/// <summary>
		/// Reused scratch list for renovation ids, filled by CountNeedingRenovation in
		/// SetUpRenovateButton.
		/// </summary>
		private static List<int> tmp_eids = new List<int>(128);
	}
}
