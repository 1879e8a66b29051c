/*
 * Runs the advisor popup. Static Show creates it in a chosen mode, and InitializeGameObject wires
 * the close button, the mode toggles and the text fields. RefreshButtonsAndPrintout then rebuilds
 * the report buttons for the current mode and shows an intro text. A button click looks up its
 * type in HANDLERS, builds a ReportDataModel, applies any initial sort and renders it through
 * RefreshView. Header text carries numbered links that LinkClickHelper turns into
 * SortCurrentReport calls. A static set, shared by every instance, records viewed types and grants
 * the achievement once it holds TOTAL_BASE entries.
 */
using System;
using System.Collections.Generic;
using Assets.Code;
using Assets.Code.Music;
using Game.UI.Popups;
using UnityEngine;
using UnityEngine.UI;
using Game.Util;
using Game.Services;
using TMPro;
using UnityEngine.EventSystems;

namespace Game.UI.Session.Ada
{
    public class AdaReport : BasePopup
    {
        public enum DisplayMode
        {
            Standard, Hotels,
        }

        /// <summary>
        /// Every value needs an entry in HANDLERS, because ShowModel logs a warning and shows
        /// nothing for a type without one.
        /// </summary>
        public enum Type
        {
            BudgetOverview,
            BudgetDetails,
            TenantOverview,
            TenantListing,
            Utilities,
            Services,
            Infrastructure,
            Population,
            Visitors,
            PeepFeedback,
            Art,
            Prestige,
            HotelRoomTypes,
            HotelRevenues,
            HotelRoomRatings,
            HotelGuestThoughts,
            HotelEventSpaces,
            HotelEvents,
        }


        // This is actually independent of whatever the current mode is.
        public static readonly List<Type> BASE_TYPES = new List<Type>
        {
            Type.BudgetOverview,
            Type.BudgetDetails,
            Type.TenantOverview,
            Type.TenantListing,
            Type.Infrastructure,
            Type.Services,
            Type.Utilities,
            Type.Population,
            Type.Visitors,
            Type.Art,
            Type.Prestige,
            Type.PeepFeedback,
        };

        /// <summary>
        /// The two budget reports appear in both lists, so they can be reached from either tab.
        /// </summary>
        public static readonly List<Type> HOTEL_TYPES = new List<Type>
        {
            Type.BudgetOverview,
            Type.BudgetDetails,
            Type.HotelRoomTypes,
            Type.HotelRevenues,
            Type.HotelRoomRatings,
            Type.HotelGuestThoughts,
            Type.HotelEventSpaces,
            Type.HotelEvents,
        };

        /// <summary>
        /// Matches the number of entries in BASE_TYPES; RegisterSeen grants the achievement when
        /// the seen set reaches exactly this size.
        /// </summary>
        private const int TOTAL_BASE = 12;
        private const int TOTAL_BASE_AND_DLCS = 18;


        /// <summary>
        /// Compares and hashes report types by their underlying integer value, so HANDLERS lookups
        /// don't go through the default comparer for the enum.
        /// </summary>
        private class AdaReportTypeEqualityComparer : IEqualityComparer<Type>
        {
            public bool Equals(Type x, Type y)
            {
                return x == y;
            }

            public int GetHashCode(Type obj)
            {
                return (int) obj;
            }
        }

        /// <summary>
        /// Pairs the generator that builds a report with the localization key for its button label.
        /// </summary>
        private class ReportHandlerDef
        {
            public Func<ReportDataModel> fn;
            public string name;
        }

        /// <summary>
        /// Maps each report type to its generator and button label; RefreshButtonsAndPrintout reads
        /// the labels and ShowModel calls the generators.
        /// </summary>
        private static readonly Dictionary<Type, ReportHandlerDef> HANDLERS = new Dictionary<Type, ReportHandlerDef>(new AdaReportTypeEqualityComparer())
        {
            {Type.BudgetOverview, new ReportHandlerDef {fn = AdaReportGenerator.GetBudgetOverview, name="adarep.button.cashover"}},
            {Type.BudgetDetails, new ReportHandlerDef {fn = AdaReportGenerator.GetBudgetDetails, name="adarep.button.cashflow"}},
            {Type.TenantOverview, new ReportHandlerDef {fn = AdaReportGenerator.GetTenantOverview, name="adarep.button.tenantsover"}},
            {Type.TenantListing, new ReportHandlerDef {fn = AdaReportGenerator.GetTenantListing, name="adarep.button.tenants" }},
            {Type.Utilities, new ReportHandlerDef {fn = AdaReportGenerator.GetUtilities, name="adarep.button.utils"}},
            {Type.Services, new ReportHandlerDef {fn = AdaReportGenerator.GetServices, name="adarep.button.services"}},
            {Type.Infrastructure, new ReportHandlerDef {fn = AdaReportGenerator.GetInfrastructure, name="adarep.button.infra"}},
            {Type.Population, new ReportHandlerDef {fn = AdaReportGenerator.GetPopulation, name="adarep.button.peeps"}},
            {Type.Visitors, new ReportHandlerDef {fn = AdaReportGenerator.GetVisitors, name="adarep.button.visitors"}},
            {Type.PeepFeedback, new ReportHandlerDef {fn = AdaReportGenerator.GetPeepFeedback, name="adarep.button.feedback"}},
            {Type.Art, new ReportHandlerDef {fn = AdaReportGenerator.GetArt, name="adarep.button.art"}},
            {Type.Prestige, new ReportHandlerDef {fn = AdaReportGenerator.GetPrestige, name="adarep.button.prestige"}},
            {Type.HotelRoomTypes, new ReportHandlerDef {fn = AdaReportGenerator.GetHotelRooms, name="adarep.button.hotelrooms"}},
            {Type.HotelRevenues, new ReportHandlerDef {fn = AdaReportGenerator.GetHotelRevs, name="adarep.button.hotelrevs"}},
            {Type.HotelRoomRatings, new ReportHandlerDef {fn = AdaReportGenerator.GetHotelRoomRatings, name="adarep.button.hotelratings"}},
            {Type.HotelGuestThoughts, new ReportHandlerDef {fn = AdaReportGenerator.GetHotelGuestFeedback, name="adarep.button.hotelguests"}},
            {Type.HotelEventSpaces, new ReportHandlerDef {fn = AdaReportGenerator.GetEventRooms, name="adarep.button.eventrooms"}},
            {Type.HotelEvents, new ReportHandlerDef {fn = AdaReportGenerator.GetEventDetails, name="adarep.button.eventdetails"}},
        };


        // State.
        private DisplayMode _mode;
        private TextMeshProUGUI _title;
        private TextMeshProUGUI _header;
        private TextMeshProUGUI _body;
        /// <summary>
        /// The report now on screen; it is null before any report is chosen and again after
        /// ReleaseGameObject, which is why GetMouseOver checks it.
        /// </summary>
        private ReportDataModel _model;
        /// <summary>
        /// Static, so views accumulate across every popup opened in the session until RegisterSeen
        /// clears the set.
        /// </summary>
        private static HashSet<Type> _seenThisSession = new HashSet<Type>();

        // Explicitly specify mode as we don't know what the mode is going to be until we've checked if we should show the popup.
        public AdaReport(DisplayMode mode) : base(true, RibbonBehavior.Default)
        {
            this._mode = mode;
        }

        // Always shows base mode first.
        public static void Show(Type? type = null)
        {
            Show(DisplayMode.Standard, type);
        }

        /// <summary>
        /// Opens a popup in the given mode; when a type is passed, that report replaces the intro
        /// at once.
        /// </summary>
        public static void Show(DisplayMode mode, Type? type = null)
        {
            var report = new AdaReport(mode);
            Game.serv.dialogs.AddPopup(report);
            // ShowModel writes to _title, _body and _header, which only InitializeGameObject
            // assigns, so the popup must be set up before this call.
            if (type != null)
            {
                report.ShowModel(type.Value);
            }
        }

        /// <summary>
        /// True only when an AdaReport is the topmost popup, not when one sits beneath another
        /// popup.
        /// </summary>
        public static bool IsShowing => Game.serv.dialogs.TopPopupUnsafe is AdaReport;

        protected override GameObject CreateAndAttachGameObject() {
            UIPrefab type = UIPrefab.AdaReport;
            return UIUtil.MakeUIPrefab(type, UIUtil.FindCanvas());
        }

        protected override void InitializeGameObject() {
            // Setup the simple close button.
            UIUtil.GetButton(_go, "Panel/Selections/Close Button")
                .onClick.AddListener(Hide);
            UIUtil.SetScrollRectElasticity(_go, "Panel/Printout/ScrollView");

            // Setup the text bits.
            _title = UIUtil.GetTextMesh(_go, "Panel/Printout/Title");
            _body = UIUtil.GetTextMesh(_go, "Panel/Printout/ScrollView/Content/Text");
            _header = UIUtil.GetTextMesh(_go, "Panel/Printout/Header Text");

            // Populate the buttons and show the initial printout.
            UIUtil.GetChild(_go, "Panel/Toggle Panel")
                .SetActive(Game.settings.isEPHotelsEnabled());
            UIUtil.GetChild(_go, "Panel/Toggle Panel/Toggle Standard")
                .GetComponent<Toggle>()
                .onValueChanged.SetListener(OnToggleStandard);
            UIUtil.GetChild(_go, "Panel/Toggle Panel/Toggle Hotels")
                .GetComponent<Toggle>()
                .onValueChanged.SetListener(OnToggleHotels);
            // No report has been chosen yet, so the printout starts as the intro for the current
            // mode.
            RefreshButtonsAndPrintout();

            // Allow link clicking in header text.
            var helper = _header.gameObject.AddComponent<LinkClickHelper>();
            // This back-reference is how header link clicks reach SortCurrentReport.
            helper.report = this;

            // Sound effect.
            Game.serv.audio.PlayUISFX(UIEffectType.AdaOpen);
        }

        /////
        // Show buttons and initial printout depending on which mode we are in.
        //
        private void RefreshButtonsAndPrintout() {
            bool isBase = _mode == DisplayMode.Standard;

            // Fill the buttons.
            GameObject container = UIUtil.GetChild(_go, "Panel/Selections/Reports");
            // Old buttons are destroyed first, so switching modes doesn't leave the other tab's
            // buttons behind.
            UIUtil.DestroyAllChildren(container.transform);
            List<Type> types = isBase ? BASE_TYPES : HOTEL_TYPES;
            foreach (var type in types)
            {
                // Every type in both lists has a HANDLERS entry, so handler is not null here.
                var handler = DictionaryUtil.FindOrNull(HANDLERS, type);
                AddButton(container, type, handler.name);
            }

            // Initial printout.
            _title.text = Loc.Get(isBase ? "ada.intro.title" : "ada.hotels.intro.title");
            _body.text = ReportCell.MaybeExpandText(Loc.Get(isBase ? "ada.intro" : "ada.hotels.intro"));
            // The intro has no columns, so the sortable header and the scrollbar stay hidden until
            // a report is shown.
            _header.gameObject.SetActive(false);
            UIUtil.GetChild(_go, "Panel/Printout/Scrollbar").SetActive(false);
        }

        private void AddButton(GameObject container, Type type, string lockey)
        {
            var button = UIUtil.MakeUIPrefab(UIPrefab.AdaButton, container);
            var ctx = button.GetComponent<AdaReportButton>();
            // The lambda captures ctx, so a click reads the type stored on that button's
            // component.
            ctx.Initialize(lockey, type, () => OnReportClick(ctx));
        }

        /// <summary>
        /// Ignores calls with isOn false, so only the toggle being switched on changes the mode and
        /// rebuilds the view.
        /// </summary>
        private void OnToggleStandard(bool isOn)
        {
            if (isOn)
            {
                _mode = DisplayMode.Standard;
                RefreshButtonsAndPrintout();
            }
        }

        private void OnToggleHotels(bool isOn)
        {
            if (isOn)
            {
                _mode = DisplayMode.Hotels;
                RefreshButtonsAndPrintout();
            }
        }

        protected override void ReleaseGameObject() {
            // Removes the click listeners that AdaReportButton.Initialize set on every report
            // button before the object is released.
            UIUtil.WalkChildren(UIUtil.GetChild(_go, "Panel/Selections/Reports"), tr =>
            {
                UIUtil.GetButton(tr.gameObject, "Button").onClick.RemoveAllListeners();
            });
            // With _model cleared, GetMouseOver returns an empty string if it is called after
            // release.
            _model = null;
            _body = null;
            _header = null;
            _title = null;
        }

        /////
        // Control
        public void Hide() {
            Game.serv.dialogs.RemovePopup(this);
        }

        private void RefreshView() {
            _title.text = _model.title;
            _body.text = _model.Build();
            _header.text = _model.header.line;
            // A single-column report shows no header, so it can't be re-sorted by clicking.
            _header.gameObject.SetActive(_model.columns > 1);
            // A normalized position of 1 scrolls each newly shown report back to the top.
            UIUtil.GetChild(_go, "Panel/Printout/ScrollView").GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
            UIUtil.ShowOrHideScrollbar(_body.transform.parent.gameObject, UIUtil.GetChild(_go, "Panel/Printout/Scrollbar"), true);

            Game.instance.ReclaimMemoryAsync();
        }

        /// <summary>
        /// Re-sorts the current report by the clicked header column and redraws it. Indices at or
        /// past the model's column count are ignored; for example, column 3 in a three-column
        /// report does nothing.
        /// </summary>
        public void SortCurrentReport(int column)
        {
            if (column >= _model.columns)
            {
                return;
            }
            _model.Sort(column);
            RefreshView();
        }


        /////
        // Event Handlers
        private void OnReportClick(AdaReportButton ctx)
        {
            ShowModel(ctx.type);
        }

        private void ShowModel(Type type)
        {
            var handler = DictionaryUtil.FindOrNull(HANDLERS, type);
            if (handler == null) {
                Logger.Warning($"Unknown report type: {type}");
                return;
            }

            // Builds a new model on every click rather than reusing the previous one.
            _model = handler.fn();
            if (_model.IsOptionSet(ReportDataModel.Options.InitialSortAscending))
            {
                _model.Sort(0, true);
            }
            // Both options are checked and both sort on column 0; if both were set, the descending
            // sort runs last and wins.
            if (_model.IsOptionSet(ReportDataModel.Options.InitialSortDescending))
            {
                _model.Sort(0, false);
            }
            RefreshView();
            // Runs after rendering and only for types that have a handler, since unknown types
            // return early.
            RegisterSeen(type);
        }

        /// <summary>
        /// Supplies tooltip text. It is empty when no report is shown, and it is the report title
        /// for -1 or an out-of-range column; a three-column report asked about column 5 returns its
        /// title. Otherwise the column's mouse-over text is placed into the localized template.
        /// </summary>
        public string GetMouseOver(int column)
        {
            if (_model == null)
            {
                return string.Empty;
            }
            else if (column == -1 || column >= _model.columns)
            {
                return _model.title;
            }
            string s = (_model.header.cells[column] as ReportHeaderCell).mo;
            return Loc.Get("adarep.mo.template", "text", s);
        }

        private static void RegisterSeen(Type type)
        {
            // Adding a type that is already in the set changes nothing, so repeat views don't
            // count.
            if (BASE_TYPES.Contains(type))
            {
                _seenThisSession.Add(type);
            }
            // For example, after twelve distinct base types have been viewed in any order, the count
            // reaches 12, the achievement call fires, and the emptied set starts counting again
            // from zero.
            if (_seenThisSession.Count == TOTAL_BASE)
            {
                Game.serv.achievements.OnAfterAdaSeenAll();
                _seenThisSession.Clear();
            }
        }

        /// <summary>
        /// Sits on the header text and turns a click on a header link into a sort by the column
        /// whose index is the link id.
        /// </summary>
        private class LinkClickHelper : MonoBehaviour, IPointerClickHandler
        {
            public AdaReport report;
            public int lastIndexMO = -1;

            private int FindIndexUnderCursor()
            {
                TextMeshProUGUI text = gameObject.GetComponent<TextMeshProUGUI>();
                // A null camera is what TextMesh Pro expects for screen-space overlay canvases.
                var linkIndex = TMP_TextUtilities.FindIntersectingLink(text, Input.mousePosition, null);
                if (linkIndex == -1)
                {
                    return -1;
                }

                TMP_LinkInfo linkInfo = text.textInfo.linkInfo[linkIndex];
                string linkId = linkInfo.GetLinkID();
                int index = -1;
                // A link id that isn't an integer yields -1, the same as no link, so clicks there
                // are ignored.
                if (!int.TryParse(linkId, out index))
                {
                    return -1;
                }
                return index;
            }

            public void OnPointerClick(PointerEventData eventData)
            {
                if (report == null)
                {
                    return;
                }

                var index = FindIndexUnderCursor();
                if (index != -1)
                {
                    report.SortCurrentReport(index);
                }
            }

            private void OnDestroy()
            {
                // Clears the back-reference set in InitializeGameObject when the header object is
                // destroyed.
                report = null;
            }
        }
    }
}
