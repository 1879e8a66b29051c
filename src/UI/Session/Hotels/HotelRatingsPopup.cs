/*
 * Builds the hotel guest review popup, listing reviews from today and yesterday that can be
 * filtered by positive and negative toggles. When the popup opens, both toggles are wired to
 * FilterAndRefreshReviews, which stores their states in _showpos and _showneg and then rebuilds
 * the whole review text into one shared static StringBuilder. CollateAndMakeEntries walks each
 * list from its last entry to its first. A ref counter caps the combined output of both lists at
 * 50 lines. ProduceThoughts reseeds a shared static RNG with the guest's source id, so a given
 * review always renders the same text.
 */
using System.Linq;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Game.Session.Sim;
using Game.Session.Entities.Data;
using Game.Session.Entities.Config;
using Game.Services.Settings;
using Game.Services;
using Game.UI.Popups;
using Game.UI.Session.Ada;
using Game.Util;
using MideTra.Utils;
using MideTra.Math;
using Assets.Code.Music;

namespace Game.UI.Session.Hotels
{
public class HotelRatingsPopup : BasePopup
{
    /// <summary>
    /// Chance that a review tries a random hotel thought instead of the guest's own thoughts; for
    /// example, a seeded roll of 0.07 is under 0.1 and takes the random path.
    /// </summary>
    private const float RANDOM_THOUGHT_THRESHOLD = 0.1f;
    /// <summary>
    /// Static, so every instance of this popup shares one buffer; ProduceGuestReviews sets its
    /// length to zero before it builds anything.
    /// </summary>
    private static StringBuilder _sb = new StringBuilder(16*1024);
    /// <summary>
    /// Shared and reseeded for each review in ProduceThoughts, so whatever state it holds between
    /// calls never affects the output.
    /// </summary>
    private static Xorshift s_rng = new Xorshift();
    /// <summary>
    /// Filter flags, copied from the toggles in FilterAndRefreshReviews before each rebuild.
    /// </summary>
    private bool _showpos = true;
    private bool _showneg = true;

    public HotelRatingsPopup() {}


    // ---- BasePopup / other overrides ----


    protected override bool _showUnderAnother => true;

    protected override GameObject CreateAndAttachGameObject()
    {
        return UIUtil.MakeUIPrefab(UIPrefab.HotelRatingsPopup, UIUtil.FindCanvas());
    }

    protected override void InitializeGameObject()
    {
        HotelManager.AllRatings allr = Game.ctx.sim.hotel.data.allratings;

        UIUtil.GetButton(_go, "Panel/Close Button").onClick.AddListener(Close);
        UIUtil.GetTextMesh(_go, "Panel/Description").text =
            Loc.Get("ui.hotelratings.desc", "count", allr.recent.total, "percent", Loc.Percentage(allr.recent.percent));

        // Both toggles use the same handler, and it rereads both toggle states, so a change to
        // either one rebuilds the list with the full current filter.
        GetToggle(true).onValueChanged.SetListener(FilterAndRefreshReviews);
        GetToggle(false).onValueChanged.SetListener(FilterAndRefreshReviews);

        // Builds the first list from the toggles' initial states.
        FilterAndRefreshReviews();

        UIUtil.SetScrollRectElasticity(UIUtil.GetChild(_go, "Panel/Scroll View"));
        // Aggressive garbage can lead to popup cascade -> out-of-memory crashes. Force builds to be in smaller chunks over multiple frames.
        Game.instance.ReclaimMemoryAsync(false);
    }

    protected override void ReleaseGameObject()
    {}


    // ---- internals ----


    private Toggle GetToggle(bool pos)
    {
        string fullpath = pos ? "Panel/Toggle Pos" : "Panel/Toggle Neg";
        GameObject child = UIUtil.GetChild(_go, fullpath);
        return child.GetComponent<Toggle>();
    }

    /// <summary>
    /// The unused bool lets this method serve as a toggle listener and also be called with no
    /// argument.
    /// </summary>
    private void FilterAndRefreshReviews(bool ignore = false)
    {
        _showpos = GetToggle(true).isOn;
        _showneg = GetToggle(false).isOn;
        ProduceGuestReviews();
    }

    private void ProduceGuestReviews()
    {
        _sb.Length = 0;

        HotelManager.AllRatings allr = Game.ctx.sim.hotel.data.allratings;
        // The empty message appears only when both lists have no entries; if entries exist but are
        // all stale or filtered out, the text ends up blank instead.
        if(allr.rtstoday.Count == 0 && allr.rtsyesterday.Count == 0)
        {
            _sb.Append(Loc.Get("ui.hotelratings.empty"));
        }
        else
        {
            int count = 0;
            int max = 50;
            // Counts stale and filtered entries too, so the total in the cut-off note can be
            // larger than the number the filters would show.
            int total = allr.rtstoday.Count + allr.rtsyesterday.Count;

            // Today goes first so it uses up the shared count first; if 45 of today's entries are
            // shown, yesterday fills only the last 5 slots.
            CollateAndMakeEntries(_sb, allr.rtstoday, true, total, max, ref count);
            CollateAndMakeEntries(_sb, allr.rtsyesterday, false, total, max, ref count);
        }

        UIUtil.GetTextMesh(_go, "Panel/Scroll View/Contents/Text").text =
            _sb.ToStringAndReset();
    }

    // sort today and yesterday into most recent first lists
    private void CollateAndMakeEntries(StringBuilder sb, List<HotelManager.RoomThoughts> rtslist, bool today, int total, int max, ref int count)
    {
        for(int i=rtslist.Count-1; i >= 0; --i)
        {
            // Because count is shared, the call for yesterday breaks at once if today already
            // reached max.
            if(count >= max)
                break;

            HotelManager.RoomThoughts rts = rtslist[i];

            if(rts.name == null)
                continue; // skip over stale rts that have been removed

            bool pos = HotelManager.AllRatings.WasPeepSatisfiedWithStay(rts.score);
            // && binds tighter than ||, so an entry is skipped when it is positive and positives
            // are hidden, or negative and negatives are hidden.
            if(pos && !_showpos || !pos && !_showneg)
                continue; // negative or positive filter applies

            string thoughts = ProduceThoughts(rts);
            string name = rts.name;
            string icon = Loc.Get(pos ? "ui.hotelratings.review.p" : "ui.hotelratings.review.n");

            sb.Append(Loc.Get("ui.hotelratings.feedbackline", "icon", icon, "name", name, "text", thoughts));
            count++;

            // note to user the number of entries are cut off
            if(count == max)
                sb.AppendLine(Loc.Get("ui.hotelratings.elided", "max", max, "total", total));
        }
    }

    // Use the guest id to seed the rng here so we end up with the same messy text over and over
    private static string ProduceThoughts(HotelManager.RoomThoughts rts)
    {
        // Seeding with the source id makes every roll below repeat for the same guest.
        s_rng.Init(rts.GetSourceId());

        float r = s_rng.GenerateFloat();
        if(r < RANDOM_THOUGHT_THRESHOLD)
        {
            string luckyday = Loc.PeepThoughtHotelOrNull(PeepThought.HotelRandom, s_rng);
            // If no random thought is available, falls back to the guest's own thoughts; the roll
            // has still advanced the RNG, which keeps the output repeatable.
            if(luckyday != null)
                return luckyday;
        }

        string sep = Loc.Get("peep.hotelthought.separator");
        // Each thought is localized with the same seeded RNG, and unavailable ones are dropped;
        // with none left, the joined result is an empty string.
        IEnumerable<string> strs = rts.ths.Select(thought => Loc.PeepThoughtHotelOrNull(thought, s_rng)).Where(s => s != null);
        return string.Join(sep, strs.ToArray());
    }
}
}
