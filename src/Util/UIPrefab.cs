/*
 * UI prefab identifiers grouped by screen: menus, HUD pieces, mouse-over text, the build ribbon,
 * move-in dialogs, popups, tutorials, hotel screens and cards. Values are implicit and start with
 * MenuMain at 0. Inserting a member therefore renumbers everything after it, and any stored or
 * table-indexed number would then point at a different prefab.
 */
namespace Game.Util
{
    public enum UIPrefab
    {
        MenuMain,
        MenuTopLevel,
        MenuNewGame,
        MenuLotSize,
        MenuSummary,
        MenuTutorials,
        MenuIAP,

        /// <summary>
        /// HUDLayers follows the seven menu entries, so its value is 7.
        /// </summary>
        HUDLayers,
        HUDClock,
        HUDInfoPlacement,
        HUDWarningInfo,
        HUDPlacementConfirmation,

        TextMouseover,
        TextMouseoverHotels,

        BuildRibbon,
        BuildRibbonButton,
        BuildRibbonButtonPreview,
        BuildRibbonSeparator,
        BuildRibbonText,
        BuildRibbonTabButton,

        /// <summary>
        /// Worked through the order, InfoUnit is 20 and InfoPeeps is 21, right after
        /// BuildRibbonTabButton at 19.
        /// </summary>
        InfoUnit,
        InfoPeeps,

        MoveInsAdDialog,
        MoveInsAdEntry,

        MoveInsTenantsDialog,
        MoveInsTenantsDialogResidential,
        MoveInsTenantEntry,
        MoveInsTenantEntryResidential,

        MoveInsServicesDialog,
        MoveInsServicesDialogEntry,

        VendingPopup,
        VendingPopupCard,

        QuestDialog,
        QuestEntryDescription,
        QuestImages,

        GoldenAgePopup,

        OKPopup,
        OKCancelPopup,
        OkHighlightPopup,
        LoadingPopup,
        PrivacyPolicyPopup,
        NewGamePopup,

        ConsultantPopup,

        BudgetPopup,
        CashflowTodayPopup,
        RentPopup,
        LoansPopup,
        LoanCard,

        OneTimeHintPanel,
        TickerPanel,
        QuestPanel,
        TickerEntryText,
        TickerEntryQuest,

        FlyoutSimple,

        Options,
        LoadSave,
        SaveSlot,
        NewSaveSlot,

        ScenarioMapsPopup,
        ScenarioMap,
        ScenarioPin,
        ScenarioInfoPopup,
        ScenarioIntroPopup,

        MedalsPopup,
        MedalsColumn,

        AdaReport,
        AdaButton,

        LotInfoDialog,

        LotVLine,
        LotHLine,
        LotVLineBorder,
        LotHLineBorder,
        LotFloorNumber,

        TutorialTopRightInfo,
        TutorialTopCenterInfo,
        TutorialMiddleCenterInfo,

        TutorialArrowRight,
        TutorialArrowLeft,
        TutorialArrowDown,
        TutorialArrowUp,
        TutorialHighlight,
        TutorialMask,

        HotelRoomsPopup,
        HotelRoomsCard,

        HotelRatingsPopup,

        HotelPerformerListPopup,
        HotelPerformerListCard,
        HotelPerformerDetailsPopup,

        HotelPerformerRoomPopup,
        HotelPerformerRoomCard,

        DrawerLayouts,
        DrawerDialogs,
        BackButton,

        Ribbon,

        CollapsingCard,
        CollapsingTutorialCard,

        PurchaseCard,
        PurchasePopup,

        /// <summary>
        /// CollapsingCardSpriteHolder is the last member, so adding new prefabs after it keeps all
        /// existing numbers.
        /// </summary>
        CollapsingCardSpriteHolder
    }
}
