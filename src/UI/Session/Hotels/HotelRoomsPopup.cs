/*
 * Builds the hotel rooms popup for pricing: a left panel that switches between a details view
 * (ratings and room stats) and a sliders view with a global price multiplier, plus one card per
 * room category with its own multiplier slider. Slider changes write straight into the hotel data,
 * through globalroommultiplier or SetRoomCostMultiplier. RefreshAllNightlyRateLabels then rereads
 * every slider and asks the hotel for each card's nightly rate. Each card carries a CardContext
 * holding its room definition, so the handlers know which category a card is. SwitchMode flips the
 * left panel and the panels of every card together.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Session.Sim;
using Game.Services.Settings;
using Game.Services;
using Game.UI.Popups;
using Game.UI.Session.Ada;
using Game.Util;
using MideTra.Utils;
using MideTra.Math;

namespace Game.UI.Session.Hotels
{
public class HotelRoomsPopup : BasePopup
{
    public HotelRoomsPopup() {}


    // ---- BasePopup / other overrides ----


    protected override bool _showUnderAnother => true;

    protected override GameObject CreateAndAttachGameObject()
    {
        return UIUtil.MakeUIPrefab(UIPrefab.HotelRoomsPopup, UIUtil.FindCanvas());
    }

    protected override void InitializeGameObject()
    {
        // Computed once when the popup opens; nothing here recomputes it, so the counts, occupancy
        // and cleanness stay as they were at open time.
        HotelManager.HotelStats hotelstats = Game.ctx.sim.hotel.GenerateAllStats();
        int expectedrev = Game.ctx.sim.hotel.data.dailyrevs.todayexpected;

        UIUtil.GetButton(_go, "Panel/Close Button").onClick.AddListener(Close);

        // The sliders panel's More button goes to details (false), and the details panel's More
        // button goes to sliders (true).
        UIUtil.GetButton(GetLeftPanelSliders(), "More Button").onClick.SetListener(() => SwitchMode(false));
        // OnExplainButton ignores its flag, so both Explain buttons open the same hotel report.
        UIUtil.GetButton(GetLeftPanelSliders(), "Explain Button").onClick.SetListener(() => OnExplainButton(false));

        UIUtil.GetButton(GetLeftPanelDetails(), "More Button").onClick.SetListener(() => SwitchMode(true));
        UIUtil.GetButton(GetLeftPanelDetails(), "Explain Button").onClick.SetListener(() => OnExplainButton(true));

        UIUtil.GetButton(GetLeftPanelDetails(), "Ratings Button").onClick.SetListener(
            () => Game.serv.dialogs.AddPopup<HotelRatingsPopup>());

        HotelManager.AllRatings allr = Game.ctx.sim.hotel.data.allratings;

        UIUtil.GetTextMesh(GetLeftPanelDetails(), "Ratings L").text =
            Loc.Get("ui.hotelrooms.details.ratingsleft");
        UIUtil.GetTextMesh(GetLeftPanelDetails(), "Ratings M").text =
            Loc.Get("ui.hotelrooms.details.ratingsmid",
                "recent", Loc.Percentage(allr.recent.percent),
                "overall", Loc.Percentage(allr.overall.percent));
        UIUtil.GetTextMesh(GetLeftPanelDetails(), "Ratings R").text =
            Loc.Get("ui.hotelrooms.details.ratingsright",
                "recent", allr.recent.total,
                "overall", allr.overall.total);
            
        UIUtil.GetTextMesh(GetLeftPanelDetails(), "Stats L").text =
            Loc.Get("ui.hotelrooms.details.statsleft");
        UIUtil.GetTextMesh(GetLeftPanelDetails(), "Stats R").text =
            Loc.Get("ui.hotelrooms.details.statsright",
                "total", hotelstats.GetTotalRooms(),
                "clean", hotelstats.GetTotalClean(),
                "booked", hotelstats.GetTotalOccupied(),
                "money", Loc.Money(expectedrev));

        Slider gslider = GetGlobalSlider();
        gslider.onValueChanged.SetListener(OnGlobalSliderUpdated);
        // GetRangedValue and SetRangedValue map between the slider's position and
        // ROOM_MULTIPLIER_RANGE, and every multiplier read in this class goes through that range.
        gslider.SetRangedValue(Game.ctx.sim.hotel.data.globalroommultiplier, HotelManager.ROOM_MULTIPLIER_RANGE);

        GameObject cardcontainer = GetCardContainer();
        // Clears any existing cards so that each category gets exactly one card.
        UIUtil.DestroyAllChildren(cardcontainer.transform);
        int i=0;
        // i picks which image each card shows, so the images follow the enumeration order of
        // allcategories.
        foreach(HotelManager.HotelStats.Category cat in hotelstats.allcategories.Values)
            CreateCard(cardcontainer, cat, i++);

        UIUtil.RepositionScrolledContainerEntries(cardcontainer);

        UIUtil.SetScrollRectElasticity(cardcontainer.transform.parent.gameObject);

        // Must run after every card exists, because it walks the container's children to fill in
        // each rate label.
        RefreshAllNightlyRateLabels();
        // Opens in the details view; this also hides the slider panel on every card.
        SwitchMode(false); // details
    }

    protected override void ReleaseGameObject()
    {
        // Cards are destroyed on release and rebuilt in InitializeGameObject, so they never carry
        // over between openings.
        UIUtil.DestroyAllChildren(GetCardContainer());
    }

    /// <summary>
    /// Added to each card in CreateCard; OnCardSliderUpdated and RefreshAllNightlyRateLabels read
    /// def from it to find the card's room category.
    /// </summary>
    public class CardContext : MonoBehaviour
    {
        public HotelRoomDef def;
    }

    public override void OnDeactivated()
    {
        base.OnDeactivated();
    }


    // ---- internals ----


    private GameObject GetLeftPanelDetails() { return UIUtil.GetChild(_go, "Panel/Left Panel Details"); }
    private GameObject GetLeftPanelSliders() { return UIUtil.GetChild(_go, "Panel/Left Panel Sliders"); }

    private Slider GetGlobalSlider()
    {
        return GetLeftPanelSliders().GetUIComp<Slider>("Global Slider/Slider");
    }

    private GameObject GetCardContainer()
    {
        return UIUtil.GetChild(_go, "Panel/Scroll View/Contents");
    }

    private GameObject GetCardSliderPanel(GameObject card)
    {
        return UIUtil.GetChild(card, "Panel Slider");
    }

    private GameObject GetCardStatsPanel(GameObject card)
    {
        return UIUtil.GetChild(card, "Panel Stats");
    }

    private Slider GetCardSlider(GameObject card)
    {
        return GetCardSliderPanel(card).GetUIComp<Slider>("Slider/Slider");
    }

    private void OnGlobalSliderUpdated(float ignore)
    {
        Slider sliderui = GetGlobalSlider();
        // Rereads the slider rather than using the passed value, so the stored multiplier always
        // goes through the range mapping.
        float multiplier = sliderui.GetRangedValue(HotelManager.ROOM_MULTIPLIER_RANGE);
        Game.ctx.sim.hotel.data.globalroommultiplier = multiplier;
        // The global multiplier affects every card, so all rate labels are rebuilt, not only one.
        RefreshAllNightlyRateLabels();
    }

    private void OnCardSliderUpdated(GameObject card)
    {
        Slider sliderui = GetCardSlider(card);
        CardContext ctx = card.GetComponent<CardContext>();
        float multiplier = sliderui.GetRangedValue(HotelManager.ROOM_MULTIPLIER_RANGE);
        // Stored per room definition, so every room of this category shares the multiplier.
        Game.ctx.sim.hotel.data.SetRoomCostMultiplier(ctx.def, multiplier);
        RefreshAllNightlyRateLabels();
    }

    private void OnExplainButton(bool slidersshowing)
    {
        AdaReport.Show(AdaReport.DisplayMode.Hotels);
    }

    private void SwitchMode(bool showsliders)
    {
        GetLeftPanelSliders().SetActive(showsliders);
        GetLeftPanelDetails().SetActive(!showsliders);
        // Treats each child of the container as a card that has both a slider panel and a stats
        // panel.
        foreach(Transform t in GetCardContainer().transform)
        {
            GetCardSliderPanel(t.gameObject).SetActive(showsliders);
            GetCardStatsPanel(t.gameObject).SetActive(!showsliders);
        }
    }

    private GameObject CreateCard(GameObject container, HotelManager.HotelStats.Category cat, int i)
    {
        HotelRoomDef def = cat.def;

        // Built inside the container, so RefreshAllNightlyRateLabels and SwitchMode later find the
        // card through the container's children.
        GameObject card = UIUtil.MakeUIPrefab(UIPrefab.HotelRoomsCard, container);
        // store ctx
        card.AddComponent<CardContext>().def = def;

        // text
        UIUtil.GetTextMesh(card, "Name").text = cat.def.GetRoomName();
        UIUtil.GetTextMesh(card, "Count").text = Loc.Get("ui.hotelrooms.card.count", "num", cat.total);

        // this is a bit hacky: just made a single prefab and iterating through the entire set of sprites, showing only 1
        // (e.g. index 2 of 6 is shown)
        UIUtil.ShowOnlyNthChild(UIUtil.GetChild(card, "Images"), i);
        
        // panels
        GameObject slidercard = GetCardStatsPanel(card);
        // The names are crossed: slidercard holds the stats panel and statscard holds the slider
        // panel, so the buttons and labels below attach to those panels.
        GameObject statscard = GetCardSliderPanel(card);

        // set slider details menu button
        UIUtil.GetButton(statscard, "More Button").onClick.SetListener(() => SwitchMode(false));
        UIUtil.GetButton(slidercard, "More Button").onClick.SetListener(() => SwitchMode(true));

        // numbers
        UIUtil.GetTextMesh(slidercard, "Occupancy").text =
            Loc.Get("ui.hotelrooms.card.occ", "percent", Loc.Percentage(cat.occupiedrate));
        UIUtil.GetTextMesh(slidercard, "Cleanness").text =
            Loc.Get("ui.hotelrooms.card.clean", "percent", Loc.Percentage(cat.cleanrate));

        Slider slider = GetCardSlider(card);
        // The lambda captures this card, so each slider updates only its own category.
        slider.onValueChanged.SetListener(ignore => OnCardSliderUpdated(card));
        float mul = Game.ctx.sim.hotel.data.GetRoomCostMultiplier(def);
        // Starts from the stored multiplier for this definition, so reopening the popup shows the
        // saved setting.
        slider.SetRangedValue(mul, HotelManager.ROOM_MULTIPLIER_RANGE);
        return card;
    }

    private void RefreshAllNightlyRateLabels()
    {
        Slider bslider = GetGlobalSlider();
        // The global label shows the multiplier as a percentage; for example, 1.25 shows through
        // Loc.Percentage.
        float barmult = bslider.GetRangedValue(HotelManager.ROOM_MULTIPLIER_RANGE);
        UIUtil.GetTextMesh(GetLeftPanelSliders(), "Global Slider/Text Right").text = Loc.Percentage(barmult);

        foreach(Transform t in GetCardContainer().transform)
        {
            GameObject card = t.gameObject;
            CardContext ctx = card.GetComponent<CardContext>();
            Slider slider = GetCardSlider(card);
            // The percentage label comes from the slider, while the rate comes from the hotel,
            // which reads the multipliers that the handlers have already stored.
            float mul = slider.GetRangedValue(HotelManager.ROOM_MULTIPLIER_RANGE);
            UIUtil.GetTextMesh(card, "Panel Slider/Slider/Text Right").text = Loc.Percentage(mul);
            Money nightlyrate = Game.ctx.sim.hotel.ComputeRoomRate(ctx.def);
            UIUtil.GetTextMesh(card, "Rate").text = Loc.Get("ui.hotelrooms.card.rate", "money", Loc.Money(nightlyrate));
		}
    }
}
}
