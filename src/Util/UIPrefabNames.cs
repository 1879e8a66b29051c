/*
 * Resource paths of the UI prefabs, in the order of UIPrefab: PREFABS[(int)prefab] is the path of
 * that prefab. Also the sprite sheets that the multi-sprite cache loads, and sprite names.
 */
using System;

namespace Game.Util
{
	public static class UIPrefabNames
	{
		/// <summary>
		/// Index i holds the Resources path of the UIPrefab whose value is i. An entry added,
		/// removed or moved here must match the same change in UIPrefab's order. Otherwise every
		/// later prefab loads the wrong path, such as the TutorialArrow prefabs that
		/// FindPrefabAndMovement picks.
		/// </summary>
		public static readonly string[] PREFABS =
		{
			"UI/MenuMain",
			"UI/MenuTopLevel",
			"UI/MenuNewGame",
			"UI/MenuLotSize",
			"UI/MenuSummary",
			"UI/MenuTutorials",
			"UI/MenuIAP",
			"UI/HUDLayers",
			"UI/HUDClock",
			"UI/HUDInfoPlacement",
			"UI/HUDWarningInfo",
			"UI/HUDPlacementConfirmation",
			"UI/TextMouseover",
			"UI/TextMouseoverHotels",
			"UI/BuildRibbon",
			"UI/BuildRibbonButton",
			"UI/BuildRibbonButtonPreview",
			"UI/BuildRibbonSeparator",
			"UI/BuildRibbonText",
			"UI/BuildRibbonTabButton",
			"UI/InfoUnit",
			"UI/InfoPeeps",
			"UI/MoveInsAdDialog",
			"UI/MoveInsAdEntry",
			"UI/MoveInsTenantsDialog",
			"UI/MoveInsTenantsDialogResidential",
			"UI/MoveInsTenantEntry",
			"UI/MoveInsTenantEntryResidential",
			"UI/MoveInsServicesDialog",
			"UI/MoveInsServicesDialogEntry",
			"UI/VendingPopup",
			"UI/VendingPopupCard",
			"UI/QuestDialog",
			"UI/QuestEntryDescription",
			"UI/QuestImages",
			"UI/GoldenAgePopup",
			"UI/OKPopup",
			"UI/OKCancelPopup",
			"UI/OkHighlightPopup",
			"UI/LoadingPopup",
			"UI/PrivacyPolicyPopup",
			"UI/NewGamePopup",
			"UI/ConsultantPopup",
			"UI/BudgetPopup",
			"UI/CashflowTodayPopup",
			"UI/RentPopup",
			"UI/LoansPopup",
			"UI/LoanCard",
			"UI/OneTimeHintPanel",
			"UI/TickerPanel",
			"UI/QuestPanel",
			"UI/TickerEntryText",
			"UI/TickerEntryQuest",
			"UI/FlyoutSimple",
			"UI/Options",
			"UI/LoadSave",
			"UI/SaveSlot",
			"UI/NewSaveSlot",
			"UI/ScenarioMapsPopup",
			"UI/ScenarioMap",
			"UI/ScenarioPin",
			"UI/ScenarioInfoPopup",
			"UI/ScenarioIntroPopup",
			"UI/MedalsPopup",
			"UI/MedalsColumn",
			"UI/AdaReport",
			"UI/AdaButton",
			"UI/LotInfoDialog",
			"UI/LotVLine",
			"UI/LotHLine",
			"UI/LotVLineBorder",
			"UI/LotHLineBorder",
			"UI/LotFloorNumber",
			"UI/TutorialTopRightInfo",
			"UI/TutorialTopCenterInfo",
			"UI/TutorialMiddleCenterInfo",
			"UI/TutorialArrowRight",
			"UI/TutorialArrowLeft",
			"UI/TutorialArrowDown",
			"UI/TutorialArrowUp",
			"UI/TutorialHighlight",
			"UI/TutorialMask",
			"UI/HotelRoomsPopup",
			"UI/HotelRoomsCard",
			"UI/HotelRatingsPopup",
			"UI/HotelPerformerListPopup",
			"UI/HotelPerformerListCard",
			"UI/HotelPerformerDetailsPopup",
			"UI/HotelPerformerRoomPopup",
			"UI/HotelPerformerRoomCard",
			"UI/DrawerLayouts",
			"UI/DrawerDialogs",
			"UI/BackButton",
			"UI/Ribbon",
			"UI/CollapsingCard",
			"UI/CollapsingTutorialCard",
			"UI/PurchaseCard",
			"UI/PurchasePopup",
			"UI/CollapsingCardSpriteHolder",
		};

		/// <summary>
		/// Sprite sheets whose sprites the dialogs look up by name.
		/// </summary>
		public static readonly string[] MULTISPRITES =
		{
			"UI/Sprites/Icons",
			"UI/Sprites/Cards",
			"UI/Sprites/Portraits",
		};

		/// <summary>
		/// UIUtil.MakeUIPrefab calls this to get the path it passes to Resources.Load. The prefab's
		/// name there comes from the enum name, not from this path.
		/// </summary>
		public static string Get(UIPrefab prefab)
		{
			// The enum value is cast straight to an index with no range check. A negative value or
			// one at or past PREFABS.Length throws IndexOutOfRangeException instead of returning
			// null.
			return PREFABS[(int)prefab];
		}

		/// <summary>
		/// Sprite of a tutorial character's portrait, e.g. "portrait-ada".
		/// </summary>
		public static string MakeTutorialPortraitSpriteName(string character)
		{
			// A null or empty character gives "portrait-default". Other names are lowercased with
			// the invariant culture, so "Ada" and "ADA" both give "portrait-ada" whatever the
			// device's locale.
			return "portrait-" + (String.IsNullOrEmpty(character) ? "default" : character.ToLowerInvariant());
		}
	}
}
