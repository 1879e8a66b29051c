// Hotels (pack EPHotels, locked while billing is unpaid) and achievements (platform and stats log).
using System;
using System.Linq;
using Game.Session.Board;
using Game.Session.Entities;
using UnityEngine;
using UnityEngine.Purchasing;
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
            Assert.False(UI.Session.FeedbackUtil.CanPlace(Game.ctx.entityman.FindTemplate("hotel-room")));
            Assert.False(Host.Find<Button>("DialogDrawer/Shelf/Contents/Hotels")?.gameObject.activeInHierarchy ?? false);
        }

        [Fact]
        public void PaidHotelRoomIsPlacedAndItsPriceChangedInTheRoomsPopup()
        {
            StandInBilling.Paid = true;
            try
            {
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
            finally { StandInBilling.Paid = false; }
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
