// Hotels (pack EPHotels, locked while billing is unpaid) and achievements (platform and stats log).
using System;
using System.Linq;
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Entities.Components;
using Game.UI.Session.Hotels;
using Game.Session.Sim;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class HotelTests : Booted
    {

        [Fact]
        public void UnpaidHotelsRibbonIsLockedAndOpensNothing()
        {
            StartSession();
            Run("click Back Button/Button", "frames 30", "click Contents/hotels", "frames 30");
            var dump = Host.Dump();
            Assert.Contains("Contents/hotels/Text \"<color=#808080FF>Hotels</color>\"", dump);
            Assert.Contains("Ribbon/Header/Text \"Rent rooms to hotel guests (Hotels pack).", dump);
            Assert.Null(Host.Find<Button>("Contents/hotel-room"));
            Assert.Null(Host.Find<Button>("Contents/hotel-front-desk"));
            Assert.False(UI.Session.FeedbackUtil.CanPlace(Game.ctx.entityman.FindTemplate("hotel-front-desk")));
            Assert.False(UI.Session.FeedbackUtil.CanPlace(Game.ctx.entityman.FindTemplate("hotel-room")));
            Assert.False(Host.Find<Button>("DialogDrawer/Shelf/Contents/Hotels")?.gameObject.activeInHierarchy ?? false);
        }

        [Fact]
        public void PaidHotelRoomIsPlacedAndItsPriceChangedInTheRoomsPopup()
        {
            BuyHotels();
            StartSession();
            Run("click Back Button/Button", "frames 30", "click Contents/hotels", "frames 30", "click Contents/hotel-room", "frames 10",
                "tap " + At(-4, 0), "frames 5", "click HUDPlacementConfirmation/Ok Button", "frames 5");
            var room = Game.ctx.entityman.Find(Game.ctx.board.grid.FindGridCellOrNull(new GridPos(-4, 0)).unitId);
            Assert.Equal("hotel-room", room.config.template);
            Run("click DialogDrawer/Toggle/Button", "click DialogDrawer/Shelf/Contents/Hotels", "frames 10");
            var dump = Host.Dump();
            Assert.Contains("HotelRoomsCard/Name \"Hotel room\"", dump);
            Assert.Contains("HotelRoomsCard/Rate \"$100 a night\"", dump);
            Run("click Left Panel Details/More Button", "frames 5", "slider HotelRoomsCard/Panel Slider/Slider/Slider 0.75", "frames 5");
            Assert.Contains("HotelRoomsCard/Rate \"$150 a night\"", Host.Dump());
            Assert.Equal(150, (int)Game.ctx.sim.hotel.ComputeRoomRate("hotel-room"));
        }


        void Place(string template, int x, int y)
        {
            Pick("hotels", template);
            Run("tap " + At(x, y), "frames 5", "click HUDPlacementConfirmation/Ok Button", "frames 5");
        }

        /// Runs the clock (closing each day's budget popup) until done holds.
        void RunUntil(Func<bool> done, int maxframes = 30000)
        {
            for (int f = 0; f < maxframes && !done(); f += 60)
            {
                if (Host.Find<Button>("BudgetPopup/Panel/Close Button") != null) Run("click BudgetPopup/Panel/Close Button");
                Run("frames 60");
            }
            Assert.True(done());
        }

        [Fact]
        public void PaidGuestsBookCheckInStayCheckOutAndPayThenHousekeepingCleansAndTheReviewAdvancesTheHotelGoal()
        {
            BuyHotels();
            StartSession();
            Place("hotel-front-desk", -7, 0);
            Place("hotel-room", -5, 0);
            Place("hotel-room", -3, 0);
            Place("support-housekeeping", 0, -1);
            var rooms = new[] { UnitAt(-5, 0), UnitAt(-3, 0) };
            Assert.All(rooms, r => Assert.Equal("hotel-room", r.config.template));
            Assert.Equal("hotel-front-desk", UnitAt(-7, 0).config.template);
            Assert.True(Game.ctx.goal.HasRegisteredGoal("hotel-goal-reviews"));
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3");

            var hotel = Game.ctx.sim.hotel;
            RunUntil(() => rooms.Any(r => hotel.GetRoomReservationUnsafe(r).hasReservation));
            var room = rooms.First(r => hotel.GetRoomReservationUnsafe(r).hasReservation);
            var entry = hotel.GetRoomReservationUnsafe(room);
            Assert.Equal("tourists", entry.guestdefid);
            RunUntil(() => entry.guestids.Count > 0);
            var guest = Game.ctx.entityman.Find(entry.guestids.Last());
            var spawned = guest.data.placement.gridpos;
            RunUntil(() => guest.data.peep.homeid == room.id);
            Assert.NotEqual(spawned, guest.data.placement.gridpos);
            int night = Game.ctx.clock.currentDayNumber;
            Run("tap " + At(room.data.placement.gridpos.x, 0), "frames 10");
            var info = Host.Dump();
            Assert.Contains("HotelRoomInfo/Title \"Hotel room\"", info);
            Assert.Contains("HotelRoomInfo/Occupancy \"Booked for 1 more day\"", info);
            Run("click InfoUnit/Close Button", "frames 5");

            RunUntil(() => guest.data.peep.homeid == 0);
            Assert.Equal(night + 1, Game.ctx.clock.currentDayNumber);
            Assert.True((int)Game.ctx.sim.player.history.today.SumByReason(Reason.HotelRevenues) >= 100);
            Assert.True(hotel.IsRoomDirty(room));
            Assert.True(Game.ctx.sim.support.DoesTaskExist(SupportTaskType.ServiceHotelHousekeeping, room.id));
            Assert.True(hotel.data.allratings.overall.total >= 1);
            RunUntil(() => Game.ctx.sim.prestige.data.fromhotels == 1, 600);
            Assert.False(Game.ctx.goal.HasRegisteredGoal("hotel-goal-reviews"));

            RunUntil(() => !hotel.IsRoomDirty(room), 8000);
            Assert.False(Game.ctx.sim.support.DoesTaskExist(SupportTaskType.ServiceHotelHousekeeping, room.id));
        }

        [Fact]
        public void PaidEventSpaceBooksAPerformerWhoseVisitorsAttendThenTheCrewPreparesTheSpace()
        {
            BuyHotels();
            StartSession();
            Place("hotel-front-desk", -7, 0);
            Place("hotel-room", -5, 0);
            Place("hotel-eventspace", 0, 0);
            Place("service-hotel-eventprep", 0, -1);
            var space = UnitAt(0, 0);
            var events = Game.ctx.sim.eventspaces;
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3");
            RunUntil(() => events.data.performers.Count > 0);
            // the list's filter toggles, as the popup's prefab carries them: one per group, on
            var filters = Resources.Load<GameObject>("UI/HotelPerformerListPopup").transform.Find("Panel/Filters");
            foreach (var f in new[] { new { group = PerformerListFilterContext.Group.Type, tag = "entertainment" }, new { group = PerformerListFilterContext.Group.Size, tag = "small" } })
            {
                var go = new GameObject(f.tag);
                go.transform.SetParent(filters, false);
                go.AddComponent<Toggle>().isOn = true;
                var filter = go.AddComponent<PerformerListFilterContext>();
                filter.group = f.group;
                filter.tagname = f.tag;
            }
            Run("click DialogDrawer/Toggle/Button", "click DialogDrawer/Shelf/Contents/Performers", "frames 5", "click HotelPerformerListCard", "frames 5",
                "click HotelPerformerDetailsPopup/Panel/Buttons/Ok Button", "frames 5", "toggle HotelPerformerRoomCard", "click HotelPerformerRoomPopup/Panel/Ok Button", "frames 5");
            Assert.Null(Host.Find<Button>("HotelPerformerListPopup/Panel/Close Button"));
            var rec = events.FindRecordForEventSpace(space);
            Assert.True(rec.isBooked);
            Assert.Equal(Game.ctx.clock.currentDayNumber + 1, rec.eventday);

            RunUntil(() => rec.peepid != 0 && Game.ctx.entityman.Find(rec.peepid).data.peep.homeid == UnitAt(-5, 0).id);
            RunUntil(() => space.components.eventspace.GetCurrentState() == EventSpaceComponent.State.Active);
            RunUntil(() => rec.attendeespaid == 3);
            Assert.Equal(60, (int)Game.ctx.sim.player.history.today.SumByReason(Reason.EventRevenues));
            Assert.Equal(3, Game.ctx.entityman.GetCachedPeepEntitiesUnsafe().Count(e => e.config.template == "peep-event-visitor" && e.data.peep.eventstate.atevent));

            RunUntil(() => space.components.eventspace.GetCurrentState() == EventSpaceComponent.State.Dirty);
            Assert.Null(events.FindRecordForEventSpace(space));
            RunUntil(() => space.components.eventspace.GetCurrentState() == EventSpaceComponent.State.Ready);
        }

        [Fact]
        public void FirstFloorUpIsLoggedAsAchievementButNotReportedWhileSignedOut()
        {
            StartSession();
            var def = Game.serv.globals.settings.platform.achievements.Single(a => a.id == "ach-floor-1");
            Run("click Back Button/Button", "frames 30", "click Contents/floors", "frames 30", "click Contents/floor", "frames 10",
                "drag " + At(-2, 1) + " " + At(1, 1), "frames 5", "click HUDPlacementConfirmation/Ok Button", "frames 10");
            // the height counts built floors: stairs up, then the game runs until the builder has built one
            Pick("transport", "path-stairs");
            Run("tap " + At(1, 0), "frames 5", "click HUDPlacementConfirmation/Ok Button", "frames 5", "click Canvas/HUDClock/Time/Buttons/SpeedButton3");
            for (int i = 0; i < 300 && Enumerable.Range(-2, 4).All(x => Game.ctx.entityman.Find(Game.ctx.board.grid.FindGridCellOrNull(new GridPos(x, 1)).wallId).components.placement.NeedsToBeBuilt()); i++)
            {
                Run("frames 100");
                if (Host.Find<Button>("BudgetPopup/Panel/Close Button") != null) Run("click BudgetPopup/Panel/Close Button", "frames 2");
            }
            Assert.Single(Log.ToString().Split('\n'), l => l.Trim() == "[stats] achievement id=ach-floor-1");
            Assert.False(Game.serv.platform.handler.GetAchievement(def));
        }
    }
}
