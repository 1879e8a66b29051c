/*
 * Shows one performer's details and lets the player adjust the ticket price multiplier before
 * booking the performer into a room. Moving the slider writes directly into the record's
 * ticketpricemultiplier. The value captured at construction in _multipliercopy is written back in
 * ReleaseGameObject, unless a booking has cleared it. The Ok button opens PerformerRoomPopup,
 * whose selection callback books the performer, plays a sound and removes two popups. The static
 * helpers FindEventTime, FindEventCosts and PopulateRequirements build display text from a record
 * alone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using Game.Session.Sim;
using Game.Session.Entities;
using Game.Services;
using Game.Services.Settings;
using Game.UI.Popups;
using Game.Util;
using MideTra.Math;
using MideTra.Utils;
using Game.Session.Entities.Config;
using Assets.Code.Music;

namespace Game.UI.Session.Hotels
{
public class PerformerDetailsPopup : BasePopup
{
    private PerformerRecord _rec;
    /// <summary>
    /// Holds the multiplier from when the popup opened; null means a booking was accepted and
    /// nothing should be restored.
    /// </summary>
    private float? _multipliercopy;
    private Slider _theslider;

    /// <summary>
    /// The record comes from the list card that opened this popup, and its starting multiplier is
    /// saved for a later restore.
    /// </summary>
    internal PerformerDetailsPopup(PerformerListPopup.CardContext ctx): base(true, RibbonBehavior.Default)
    {
        _rec = ctx.rec;
        _multipliercopy = _rec.ticketpricemultiplier;
    }


    // ---- BasePopup / other overrides ----


    protected override bool _showUnderAnother => true;

    protected override GameObject CreateAndAttachGameObject()
    {
        return UIUtil.MakeUIPrefab(UIPrefab.HotelPerformerDetailsPopup, UIUtil.FindCanvas());
    }

    protected override void InitializeGameObject()
    {
        UIUtil.GetButton(_go, "Panel/Close Button").onClick.SetListener(Close);
        UIUtil.GetButton(_go, "Panel/Buttons/Back Button").onClick.SetListener(Close);
        UIUtil.GetButton(_go, "Panel/Buttons/Ok Button").onClick.SetListener(OnContinue);

        _theslider = UIUtil.GetUIComp<Slider>(_go, "Panel/Details/Slider/Slider");
        // The value is set before the listener is attached, so this first setting does not call
        // OnSliderChanged.
        _theslider.SetRangedValue(_rec.ticketpricemultiplier, PerformerRecord.MULTIPLIER_RANGE);
        _theslider.onValueChanged.SetListener(OnSliderChanged);
        
        RefreshContents();
    }

    protected override void ReleaseGameObject()
    {
        // Closing without booking undoes slider changes; for example, opened at 1.0 and slid to
        // 1.5, the record goes back to 1.0.
        if(_multipliercopy != null)
        {
            _rec.ticketpricemultiplier = (float)_multipliercopy;
        }
        _rec = null;
    }


    // ---- internals ----


    private void OnSliderChanged(float newvalue)
    {
        // Writes the record live, so the attendance and revenue text shows the new price right
        // away.
        _rec.ticketpricemultiplier = _theslider.GetRangedValue(PerformerRecord.MULTIPLIER_RANGE);
        RefreshContents();
    }

    private void OnContinue()
    {
        // OnRoomSelection runs only if a room is chosen; backing out of the room popup leaves the
        // copy in place for the restore.
        Game.serv.dialogs.AddPopup(new PerformerRoomPopup(_rec, OnRoomSelection));
    }

    private void OnRoomSelection(Entity room)
    {
        // copy has been accepted and is safe to non-revert
        _multipliercopy = null;

        // Books with the multiplier currently on the record, which is no longer reverted.
        Game.ctx.sim.eventspaces.BookPerformerAndAssignToRoom(_rec, room);

        // good sfx
        Game.serv.audio.PlayUISFX(_rec.def.IsEntertainer() ? UIEffectType.BookMusicEvent : UIEffectType.BookBusinessEvent);

        Game.serv.dialogs.RemoveTopPopup(); // details
        Game.serv.dialogs.RemoveTopPopup(); // list
    }

    private void RefreshContents()
    {
        RandomRange attendance = _rec.GetPeepRangeEffective();
        Money ticketrev = _rec.GetPeepTicketRev();
        PerformerRecord.UIState state = _rec.GetBookingState();

        // The slider and an interactive Ok button appear only when the state is Available; Booked
        // hides Ok, and Locked shows it disabled.
        bool slideractive = state == PerformerRecord.UIState.Available;
        bool booked = state == PerformerRecord.UIState.Booked;
        
        UIUtil.GetTextMesh(_go, "Panel/Name").text = _rec.name;
        // Locked and Booked get their own icons; any other state gets the waiting icon.
        UIUtil.GetTextMesh(_go, "Panel/Icon").text = Loc.Get(
            state == PerformerRecord.UIState.Locked ? "ui.performerlist.icon.locked" :
            state == PerformerRecord.UIState.Booked ? "ui.performerlist.icon.booked" :
            "ui.performerlist.icon.waiting");//else available

        string costline = FindEventCosts(_rec);
        string reqslines = Loc.Get("ui.performerdetails.reqsheader") + PopulateRequirements(_rec);
        string timeline = FindEventTime(_rec);

        UIUtil.GetTextMesh(_go, "Panel/Available").text = _rec.category + "\n" + timeline;
        UIUtil.GetTextMesh(_go, "Panel/Cost").text = costline;

        // Revenue bounds are the ticket price cast to int times the attendance bounds; for
        // example, a price of 12 with attendance 20 to 35 shows 240 to 420.
        UIUtil.GetTextMesh(_go, "Panel/Details/Attendees").text =
            Loc.Get("ui.performerdetails.tickets", "price", Loc.Money(ticketrev)) + "\n" +
            Loc.Get("ui.performerdetails.attendance", "min", attendance.from, "max", attendance.to) + "\n" +
            Loc.Get("ui.performerdetails.attendancecash",
                "min", Loc.Money((int)ticketrev * attendance.from),
                "max", Loc.Money((int)ticketrev * attendance.to)); // show int mult as it's "budget"-based
        UIUtil.GetTextMesh(_go, "Panel/Details/Slider/Text Right").text = Loc.Percentage(_rec.ticketpricemultiplier);

        UIUtil.GetTextMesh(_go, "Panel/Scroll View/Contents/Reqs").text = reqslines;

        UIUtil.ShowOnlyNthChild(_go.GetChild("Panel/Images"), _rec.GetUIImageIndex());

        // sliders on/off as well as "booked" state on/off
        _go.GetChild("Panel/Details/Slider").SetActive(slideractive);
        _go.GetChild("Panel/Buttons/Ok Button").SetActive(!booked);
        _go.GetUIComp<Button>("Panel/Buttons/Ok Button").interactable = slideractive;

        UIUtil.SetScrollRectElasticity(_go.GetChild("Panel/Scroll View"));
    }

    internal static string FindEventTime(PerformerRecord rec)
    {
        PerformerRecord.UIState state = rec.GetBookingState();

        bool booked = state == PerformerRecord.UIState.Booked;
        if(booked)
        {
            // Clamped at zero so a past event day never shows a negative count; for example, event
            // day 12 on day 10 gives 2.
            int inadvance = Math.Max(0, rec.eventday - Game.ctx.clock.currentDayNumber);
            return Loc.GetPluralized("ui.performertime.scheduledday", inadvance, "num", inadvance);
        }
        else
        {
            // Not booked yet, so this shows the performer's fixed lead time instead of a date.
            return Loc.GetPluralized("ui.performertime.futureday", rec.def.daysinadvance, "num", rec.def.daysinadvance);
        }
    }

    internal static string FindEventCosts(PerformerRecord rec)
    {
        // Taken from a pool and handed back by ProduceValueAndFree, which also returns the built
        // text.
        StringBuilder sb = StringBuilderPool.Instance.Allocate();

        // cash
        sb.AppendLine(FeedbackUtil.MakeCostFeedbackString(rec.cashcost));
        
        // tokens
        if(rec.def.tokencosts != null)
        {
            foreach(PerformerDef.TokenCost tc in rec.def.tokencosts)
                sb.AppendLine(FeedbackUtil.MakeTokenCostFeedbackString(tc.token, tc.GetCostRounded()));
        }

        return StringBuilderPool.Instance.ProduceValueAndFree(sb);
    }

    internal static string PopulateRequirements(PerformerRecord rec)
    {
        StringBuilder sb = StringBuilderPool.Instance.Allocate();

        // List w/checks of which sim state qualifiers are true and which are not
        FeedbackUtil.PopulateGameStateRequirements(rec.def.reqs, sb, 0, null);

        // list event space reqs w/ checks of which event spaces are ready (not cleaning or broken) of the given type
        sb.AppendLine();
        sb.AppendLine(Loc.Get("ui.performerdetails.spacereq"));
        // Each required event space type gets one line, with a check if any space of that type is
        // ready or a dash if not.
        foreach(string pretemplate in rec.def.eventspaces)
        {
            // this relies on both entities in place and idle status but is computed by the BookingTracker.
            bool ready = rec.IsAnyEventSpaceOfThisTypeReady(pretemplate);
            string eyecon = Loc.Get(ready ? "ui.icon.check" : "ui.icon.dash");

            EntityTemplate template = Game.ctx.entityman.FindTemplate(pretemplate);
            sb.AppendLine(Loc.Get("ui.iconline", "icon", eyecon, "text", template.unit.GetLocalizedNameOrCategory()));
        }

        // list room reqs w/ checks of which rooms are available of the given type
        sb.AppendLine();
        sb.AppendLine(Loc.Get("ui.performerdetails.roomreq"));
        foreach(string pretemplate in rec.def.roomtemplates)
        {
            // this is merely a count of pre-existing rooms of the matching type.
            EntityTemplate template = Game.ctx.entityman.FindTemplate(pretemplate);
            HashSet<Entity> fam = Game.ctx.entityman.GetCachedEntitiesByTemplateUnsafe(pretemplate);
            // No cached set, or an empty one, counts as not ready.
            bool ready = fam != null && fam.Count > 0;
            string eyecon = Loc.Get(ready ? "ui.icon.check" : "ui.icon.dash");

            sb.AppendLine(Loc.Get("ui.iconline", "icon", eyecon, "text", template.unit.GetLocalizedNameOrCategory()));
        }

        return StringBuilderPool.Instance.ProduceValueAndFree(sb);
    }
}
}
