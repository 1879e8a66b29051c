// Hotels (pack EPHotels, locked while billing is unpaid) and achievements (platform and stats log).
using System;
using System.Linq;
using Game.Session.Entities;
using Game.Session.Entities.Components;
using Game.Session.Sim;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class HotelTests : SimBooted
    {

        [Fact]
        public void UnpaidHotelsRibbonIsLockedAndOpensNothing()
        {
            StartSession();
            // Goes back to the ribbon list and opens the hotels ribbon without the pack. The grey
            // colour tag on its label marks it locked.
            Run("click Back Button/Button", "frames 30", "click Contents/hotels", "frames 30");
            var dump = Host.Dump();
            Assert.Contains("Contents/hotels/Text \"<color=#808080FF>Hotels</color>\"", dump);
            Assert.Contains("Ribbon/Header/Text \"Rent rooms to hotel guests (Hotels pack).", dump);
            // Neither hotel template gets a ribbon button, and FeedbackUtil.CanPlace refuses both.
            // Placement is therefore blocked both in the UI and in the rule check.
            Assert.Null(Host.Find<Button>("Contents/hotel-room"));
            Assert.Null(Host.Find<Button>("Contents/hotel-front-desk"));
            Assert.False(UI.Session.FeedbackUtil.CanPlace(Game.ctx.entityman.FindTemplate("hotel-front-desk")));
            Assert.False(UI.Session.FeedbackUtil.CanPlace(Game.ctx.entityman.FindTemplate("hotel-room")));
            // The drawer's Hotels entry must be missing or inactive; the ?? false turns a missing
            // button into a failed check.
            Assert.False(Host.Find<Button>("DialogDrawer/Shelf/Contents/Hotels")?.gameObject.activeInHierarchy ?? false);
        }

        [Fact]
        public void PaidHotelRoomIsPlacedAndItsPriceChangedInTheRoomsPopup()
        {
            // Every paid test calls BuyHotels before StartSession, so the session starts with the
            // pack bought.
            BuyHotels();
            StartSession();
            Place("hotels", "hotel-room", -4, 0);
            var room = UnitAt(-4, 0);
            Assert.Equal("hotel-room", room.config.template);
            Run("click DialogDrawer/Toggle/Button", "click DialogDrawer/Shelf/Contents/Hotels", "frames 10");
            var dump = Host.Dump();
            Assert.Contains("HotelRoomsCard/Name \"Hotel room\"", dump);
            Assert.Contains("HotelRoomsCard/Rate \"$100 a night\"", dump);
            // The slider at 0.75 takes the $100 nightly rate to $150. ComputeRoomRate returns the
            // same 150 the card shows.
            Run("click Left Panel Details/More Button", "frames 5", "slider HotelRoomsCard/Panel Slider/Slider/Slider 0.75", "frames 5");
            Assert.Contains("HotelRoomsCard/Rate \"$150 a night\"", Host.Dump());
            Assert.Equal(150, (int)Game.ctx.sim.hotel.ComputeRoomRate("hotel-room"));
        }


        [Fact]
        public void PaidGuestsBookCheckInStayCheckOutAndPayThenHousekeepingCleansAndTheReviewAdvancesTheHotelGoal()
        {
            BuyHotels();
            StartSession();
            Place("hotels", "hotel-front-desk", -7, 0);
            Place("hotels", "hotel-room", -5, 0);
            Place("hotels", "hotel-room", -3, 0);
            Place("hotels", "support-housekeeping", 0, -1);
            var rooms = new[] { UnitAt(-5, 0), UnitAt(-3, 0) };
            Assert.All(rooms, r => Assert.Equal("hotel-room", r.config.template));
            Assert.Equal("hotel-front-desk", UnitAt(-7, 0).config.template);
            // The review goal is registered at this point; later it is gone once the first review
            // has come in.
            Assert.True(Game.ctx.goal.HasRegisteredGoal("hotel-goal-reviews"));
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3");

            var hotel = Game.ctx.sim.hotel;
            // Polls at speed 3 until either room holds a reservation. The first booked room found
            // is the one followed for the rest of the test.
            Assert.True(RunUntil(() => rooms.Any(r => hotel.GetRoomReservationUnsafe(r).hasReservation), 48));
            var room = rooms.First(r => hotel.GetRoomReservationUnsafe(r).hasReservation);
            var entry = hotel.GetRoomReservationUnsafe(room);
            Assert.Equal("tourists", entry.guestdefid);
            // Guests appear only after the booking; the last guest id in the entry is the one
            // followed.
            Assert.True(RunUntil(() => entry.guestids.Count > 0, 48));
            var guest = Game.ctx.entityman.Find(entry.guestids.Last());
            var spawned = guest.data.placement.gridpos;
            // Check-in makes the room the guest's home, and the guest must have moved from the
            // cell it spawned in.
            Assert.True(RunUntil(() => guest.data.peep.homeid == room.id, 4));
            Assert.NotEqual(spawned, guest.data.placement.gridpos);
            // The check-in day is kept so that check-out can be shown to fall on the next day.
            int night = Game.ctx.clock.currentDayNumber;
            Run("tap " + At(room.data.placement.gridpos.x, 0), "frames 10");
            var info = Host.Dump();
            Assert.Contains("HotelRoomInfo/Title \"Hotel room\"", info);
            Assert.Contains("HotelRoomInfo/Occupancy \"Booked for 1 more day\"", info);
            Run("click InfoUnit/Close Button", "frames 5");

            // Check-out clears the home id. By then the day number is one higher and the night
            // brought at least the $100 rate. The room is also dirty with a housekeeping task, and
            // a rating has been given.
            Assert.True(RunUntil(() => guest.data.peep.homeid == 0, 48));
            Assert.Equal(night + 1, Game.ctx.clock.currentDayNumber);
            Assert.True((int)Game.ctx.sim.player.history.today.SumByReason(Reason.HotelRevenues) >= 100);
            Assert.True(hotel.IsRoomDirty(room));
            Assert.True(Game.ctx.sim.support.DoesTaskExist(SupportTaskType.ServiceHotelHousekeeping, room.id));
            Assert.True(hotel.data.allratings.overall.total >= 1);
            // The review's prestige lands within a short wait, and the hotel goal is then no
            // longer registered.
            Assert.True(RunUntil(() => Game.ctx.sim.prestige.data.fromhotels == 1, 2));
            Assert.False(Game.ctx.goal.HasRegisteredGoal("hotel-goal-reviews"));

            // Housekeeping cleans the room, and its task no longer exists afterwards.
            Assert.True(RunUntil(() => !hotel.IsRoomDirty(room), 8));
            Assert.False(Game.ctx.sim.support.DoesTaskExist(SupportTaskType.ServiceHotelHousekeeping, room.id));
        }

        /// A session with the hotels pack bought: a front desk, a room and an event space centred on 0.
        void StartHotelWithEventSpace()
        {
            BuyHotels();
            StartSession();
            Place("hotels", "hotel-front-desk", -7, 0);
            Place("hotels", "hotel-room", -5, 0);
            // The event space is centred on 0, so UnitAt(0, 0) finds it later. The room at -5 is
            // the one a booked performer takes as home.
            Place("hotels", "hotel-eventspace", 0, 0);
        }

        // the performers' list, the first performer's details and its event room, as a player books one
        void BookTheFirstPerformer()
        {
            // After the details popup's Ok, the room card is toggled and confirmed. The list popup
            // is gone after this, as the first event test checks.
            Run("click DialogDrawer/Toggle/Button", "click DialogDrawer/Shelf/Contents/Performers", "frames 5", "click HotelPerformerListCard", "frames 5",
                "click HotelPerformerDetailsPopup/Panel/Buttons/Ok Button", "frames 5", "toggle HotelPerformerRoomCard", "click HotelPerformerRoomPopup/Panel/Ok Button", "frames 5");
        }

        [Fact]
        public void PaidEventSpaceBooksAPerformerWhoseVisitorsAttendThenTheCrewPreparesTheSpace()
        {
            StartHotelWithEventSpace();
            // Adds the event-prep service whose crew readies the space after an event.
            Place("hotels", "service-hotel-eventprep", 0, -1);
            var space = UnitAt(0, 0);
            var events = Game.ctx.sim.eventspaces;
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3");
            // Performers are offered as time passes; the list is opened once there is at least
            // one.
            Assert.True(RunUntil(() => events.data.performers.Count > 0, 48));
            BookTheFirstPerformer();
            Assert.Null(Host.Find<Button>("HotelPerformerListPopup/Panel/Close Button"));
            var rec = events.FindRecordForEventSpace(space);
            Assert.True(rec.isBooked);
            // A booking made today is for the next day.
            Assert.Equal(Game.ctx.clock.currentDayNumber + 1, rec.eventday);

            // rec.peepid is 0 until the performer exists, so Find is only called once the id is
            // set. The performer then takes the room at -5 as its home.
            Assert.True(RunUntil(() => rec.peepid != 0 && Game.ctx.entityman.Find(rec.peepid).data.peep.homeid == UnitAt(-5, 0).id, 72));
            Assert.True(RunUntil(() => space.components.eventspace.GetCurrentState() == EventSpaceComponent.State.Active, 12));
            // Three visitors pay, and 60 in event revenues means 20 each.
            Assert.True(RunUntil(() => rec.attendeespaid == 3, 6));
            Assert.Equal(60, (int)Game.ctx.sim.player.history.today.SumByReason(Reason.EventRevenues));
            Assert.Equal(3, Game.ctx.entityman.GetCachedPeepEntitiesUnsafe().Count(e => e.config.template == "peep-event-visitor" && e.data.peep.eventstate.atevent));

            // After the event, the space turns Dirty and its record is removed. The prep crew then
            // brings the space back to Ready.
            Assert.True(RunUntil(() => space.components.eventspace.GetCurrentState() == EventSpaceComponent.State.Dirty, 6));
            Assert.Null(events.FindRecordForEventSpace(space));
            Assert.True(RunUntil(() => space.components.eventspace.GetCurrentState() == EventSpaceComponent.State.Ready, 8));
        }

        [Fact]
        public void APerformerWithNoHotelRoomLeftIsCancelledOnItsDayWithNoError()
        {
            StartHotelWithEventSpace();
            var events = Game.ctx.sim.eventspaces;
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3");
            // Waits for at least two performers before booking the first.
            Assert.True(RunUntil(() => events.data.performers.Count > 1, 48));
            BookTheFirstPerformer();
            var rec = events.FindRecordForEventSpace(UnitAt(0, 0));
            // Bulldozing the only hotel room leaves the booked performer nowhere to stay. On its
            // day, its record must leave the list without any exception in the log.
            Place("tools", "bulldoze", -5, 0);
            Assert.True(RunUntil(() => !events.data.performers.Contains(rec), 48));
            Assert.DoesNotContain("Exception", Log.ToString());
        }

        [Fact]
        public void FirstFloorUpIsLoggedAsAchievementButNotReportedWhileSignedOut()
        {
            StartSession();
            // The achievement definition is looked up so the platform handler can be asked about
            // it.
            var def = Game.serv.globals.settings.platform.achievements.Single(a => a.id == "ach-floor-1");
            // Lays floor at level 1 from -2 to 1, the four cells that Enumerable.Range(-2, 4)
            // checks below.
            Drag("floors", "floor", -2, 1, 1);
            // the height counts built floors: stairs up, then the game runs until the builder has built one
            Place("transport", "path-stairs", 1, 0);
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3");
            Assert.True(RunUntil(() => Enumerable.Range(-2, 4).Any(x => Built(x, 1)), 12));
            // The stats log must hold the achievement line exactly once, yet the signed-out
            // platform handler reports it as not got.
            Assert.Single(Log.ToString().Split('\n'), l => l.Trim() == "[stats] achievement id=ach-floor-1");
            Assert.False(Game.serv.platform.handler.GetAchievement(def));
        }

        [Fact]
        public void PaidEventSpaceInfoGuestFeedbackReportAndRatingsPopupShowTheirTexts()
        {
            StartHotelWithEventSpace();
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3");
            // Waits for the first hotel rating so the guest feedback report has a row.
            Assert.True(RunUntil(() => Game.ctx.sim.hotel.data.allratings.overall.total >= 1, 72));
            // x 1 lies inside the event space centred on 0.
            Run("tap " + At(1, 0), "frames 10");
            var info = Host.Dump();
            Assert.Contains("NameAndInfo/Config Name \"Event space\"", info);
            Assert.Contains("Epilogue/Other Text \"Ready for an event. Book a performer in the performer list.\"", info);
            Run("click InfoUnit/Close Button", "frames 5", "click DialogDrawer/Shelf/Contents/ADA", "frames 5", "toggle Panel/Toggle Panel/Toggle Hotels", "frames 5",
                "click Reports/AdaButton/Button #6", "frames 5");
            var report = Host.Dump();
            Assert.Contains("Printout/Title \"Guest feedback\"", report);
            Assert.Matches(@"Printout/ScrollView/Content/Text "" +1 +\w", report);     // the row: its count, then the thought
            Run("click AdaReport/Panel/Selections/Close Button", "frames 5", "click Texts/Rooms", "frames 5");
            // Each ratings line has the form: one character in brackets, a name, a colon and text.
            Assert.Matches(@"HotelRatingsPopup/Panel/Scroll View/Contents/Text ""\(.\) \w+: \w", Host.Dump());
        }
    }
}
