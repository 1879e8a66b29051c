/*
 * Shows details for one scenario: its title, description with any requirement feedback, earned
 * medals, a preview image, and buttons to start, restart, continue or buy. InitializeGameObject
 * decides once, when the popup is built, whether an autosave exists and whether the map's pack is
 * unowned, and the button visibility follows from those two flags. The start, continue and buy
 * handlers close popups before handing control to the scenario, screen or map-list code. The map
 * definition supplies the pack check and the scenario definition supplies everything else.
 */
using Game.Screens;
using Game.Services;
using Game.Services.Platform;
using Game.UI.Menu;
using Game.UI.Session;
using Game.Util;
using UnityEngine.UI;
using UnityEngine;

namespace Game.UI.Popups
{
	// ==================================================
	public class ScenarioInfoPopup : BasePopup
	{
		private ScenarioDefinition _def;
		private ScenarioMapDef _mapdef;

		public ScenarioInfoPopup(ScenarioMapDef mapdef, ScenarioDefinition def) : base(false, RibbonBehavior.Default)
		{
			this._def = def;
			this._mapdef = mapdef;
		}

		/// <summary>
		/// Lets this popup be shown while another popup stays underneath it.
		/// </summary>
		protected override bool _showUnderAnother => true;

		protected override GameObject CreateAndAttachGameObject()
		{
			return UIUtil.MakeUIPrefab(UIPrefab.ScenarioInfoPopup, UIUtil.FindCanvas());
		}

		RectTransform _previewMask;
		RawImage _previewImage;

		protected override void InitializeGameObject()
		{
			string autosave = Game.serv.scenarios.GenerateScenarioAutosaveID(this._def.id);
			bool hasSaveGame = Game.serv.saveload.GameExists(autosave);
			// True when the map belongs to a pack the player does not own; then only the Buy
			// button is shown among the three action buttons.
			bool isIapCheckedOut = _mapdef.pack != PackID.None && !Game.serv.iap.handler.IsOwned(_mapdef.pack);

			UIUtil.GetTextMesh(_go, "Panel/Title").text = Loc.Get(this._def.locname);
			UIUtil.GetButton(_go, "Panel/Close Button").onClick.AddListener(Game.serv.dialogs.RemoveTopPopup);

			Button backButton = UIUtil.GetButton(_go, "Panel/Buttons/Back Button");
			UIUtil.GetButtonText(backButton).text = Loc.Get("button.back");
			backButton.onClick.SetListener(Game.serv.dialogs.RemoveTopPopup);

			Button restartButton = UIUtil.GetButton(_go, "Panel/Buttons/Restart Button");
			// The same button either restarts or starts a new game, depending on whether an
			// autosave exists; the flag is captured by the click handler.
			UIUtil.GetButtonText(restartButton).text = Loc.Get(hasSaveGame ? "button.scenario.restart" : "button.scenario.startnewgame");
			restartButton.onClick.SetListener(() => OnStartOrRestart(hasSaveGame));
			// Stays visible but cannot be clicked while the scenario's requirements are unmet.
			restartButton.interactable = CanScenarioBeStarted(this._def);
			restartButton.gameObject.SetActive(!isIapCheckedOut);

			Button loadButton = UIUtil.GetButton(_go, "Panel/Buttons/Load Button");
			UIUtil.GetButtonText(loadButton).text = Loc.Get("button.scenario.continue");
			loadButton.onClick.SetListener(() => OnContinue(autosave));
			// Continue is offered only if an autosave exists and the map is owned.
			loadButton.gameObject.SetActive(hasSaveGame && !isIapCheckedOut);

			Button buyButton = UIUtil.GetButton(_go, "Panel/Buttons/Buy Button");
			UIUtil.GetButtonText(buyButton).text = Loc.Get("scenario.mappopup.button");
			buyButton.onClick.SetListener(TryBuyMap);
			buyButton.gameObject.SetActive(isIapCheckedOut);

			// The keep-autosaves toggle is shown only in editor mode, but the start handlers
			// always read its state.
			UIUtil.GetChild(_go, "Panel/Toggle").SetActive(Game.settings.isEditor);

			Transform medalsTransform = UIUtil.GetChild(_go, "Panel/Medals").transform;
			var medaldefs = Game.serv.scenarios.GetMedalDefinitions(this._def.id);
			// There are three medal slots, and a slot with no matching definition is hidden; for
			// example, with two medal definitions, slot 2 is always hidden.
			for (int i = 0; i <= 2; i++)
			{
				var def = medaldefs != null && i < medaldefs.Count ? medaldefs[i] : null;
				bool shown = def != null && Game.serv.scenarios.GetGlobalMedalAchieved(def);
				medalsTransform.GetChild(i).gameObject.SetActive(shown);
			}

			_previewMask = UIUtil.GetUIComp<RectTransform>(_go, "Panel/Preview Window");
			_previewImage = UIUtil.GetUIComp<RawImage>(_go, "Panel/Preview Window/Image");
			PreviewImageUtils.HidePreview(_previewImage, false);

			// Requirement feedback, when present, comes before the localized description and is
			// separated from it by a blank line.
			var sb = MideTra.Utils.StringBuilderPool.Instance.Allocate();
			if (_def.reqs != null)
			{
				FeedbackUtil.AppendRequirementsFeedback(sb, _def.reqs);
				sb.AppendLine();
			}
			sb.AppendLine(Loc.Get(_def.locdesc));
			UIUtil.GetTextMesh(_go, "Panel/Description Body/Container/Description").text = MideTra.Utils.StringBuilderPool.Instance.ProduceValueAndFree(sb);
			UIUtil.GetChild(_go, "Panel/Description Scrollbar").GetComponent<Scrollbar>().value = 1f;
			
			// The preview loads asynchronously; it stays hidden until the bytes arrive, and if no
			// bytes come back it is hidden with the true flag.
			SteamingAssetsUtil.Load(_def.filename, ResourceType.PngFile, bytes =>
			{
				if (bytes != null)
				{
					// LoadImage replaces the empty texture's size with the PNG's own dimensions.
					Texture2D texture = new Texture2D(0, 0);
					texture.LoadImage(bytes);
					PreviewImageUtils.ShowPreview(texture, _previewImage, _previewMask);
				}
				else
				{
					PreviewImageUtils.HidePreview(_previewImage, true);
				}
			});

			UIUtil.SetScrollRectElasticity(_go, "Panel/Description Body");
			UIUtil.ForceRebuildTextLayoutImmediate(UIUtil.GetChild(_go, "Panel/Description Body"));
		}

		/// <summary>
		/// Clears the references so nothing is kept once the popup's object is gone.
		/// </summary>
		protected override void ReleaseGameObject()
		{
			_previewImage = null;
			_previewMask = null;
			_mapdef = null;
			this._def = null;
		}

		private bool CanScenarioBeStarted(ScenarioDefinition def)
		{
			return def.reqs == null || def.reqs.AllSatisfied();
		}

		private void TryBuyMap()
		{
			Game.serv.dialogs.RemoveTopPopup();
			// Once this popup is removed, the popup below is expected to be the map list, which
			// then handles the purchase.
			var scenarioMapsPopup = Game.serv.dialogs.TopPopupUnsafe as ScenarioMapsPopup;
			scenarioMapsPopup.OnCurrentMapPurchaseClick();
		}

		private void OnStartOrRestart(bool hasSaveGame)
		{
			if (Game.serv.iap.IsCoreGameLocked())
			{
				IAPCardUtil.StartPurchaseFlow(PackID.Demo);
				return;
			}
			
			bool keepAutoSaves = UIUtil.GetChild(_go, "Panel/Toggle").GetComponent<Toggle>().isOn;
			// Asks for confirmation only when an autosave exists and the toggle is off; otherwise
			// the scenario starts at once.
			if (hasSaveGame && !keepAutoSaves)
			{
				// After confirmation, the start runs on the next frame instead of inside the OK
				// callback.
				OkCancelPopup.Show(Loc.Get("scenario.restartconfirm"), () => { TimerUtil.RunNextFrame(ActuallyDoStartOrRestart); });
			}
			else
			{
				ActuallyDoStartOrRestart();
			}
		}

		private void ActuallyDoStartOrRestart()
		{
			// The toggle and the scenario id are read before the popups are removed, because
			// ReleaseGameObject clears _def.
			bool keepAutoSaves = UIUtil.GetChild(_go, "Panel/Toggle").GetComponent<Toggle>().isOn;
			string scenarioId = _def.id;
			// Closes every open popup, this one included.
			while (Game.serv.dialogs.TopPopupUnsafe != null)
			{
				Game.serv.dialogs.RemoveTopPopup();
			}

			// With the toggle on, the scenario starts from scratch; with it off, it starts from
			// file.
			if (keepAutoSaves)
			{
				Game.serv.scenarios.StartScenarioFromScratch(scenarioId);
			}
			else
			{
				Game.serv.scenarios.StartScenarioFromFile(scenarioId);
			}
		}

		private void OnContinue(string filename)
		{
			// Closes all popups before the load screen is pushed.
			while (Game.serv.dialogs.TopPopupUnsafe != null)
			{
				Game.serv.dialogs.RemoveTopPopup();
			}

			Game.serv.screens.Push(new GSLoadGame(filename));
		}
	}
}
