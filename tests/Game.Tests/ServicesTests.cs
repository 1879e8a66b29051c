// Service units: the Ada services report names each service, and a storage room placed from the
// services popup serves an office's request for storage.
using System;
using System.Linq;
using Game.Session.Sim;
using TMPro;
using Xunit;
using G = global::Game.Game;

namespace Game.Tests
{
    public class ServicesTests : SimBooted
    {
        [Fact]
        public void AdaServicesReportNamesEachService()
        {
            StartSession();
            Run("click DialogDrawer/Shelf/Contents/ADA", "frames 5", "click AdaButton/Button #6", "frames 5");
            Assert.Equal("Services", Host.Find<TextMeshProUGUI>("AdaReport/Panel/Printout/Title").text);
            var names = Host.Find<TextMeshProUGUI>("AdaReport/Panel/Printout/ScrollView/Content/Text").text.Split('\n').Select(r => r.Substring(0, 25).Trim()).ToList();
            Assert.Equal(24, names.Count);
            Assert.Contains("Courier", names);
            Assert.Contains("Storage", names);
            Assert.Contains("Yoga", names);
            Assert.DoesNotContain(names, n => n.StartsWith("Service", StringComparison.Ordinal) || n.Length == 0);
            Assert.DoesNotContain("Missing service", Log.ToString());
        }

        [Fact]
        public void StorageRoomFromTheServicesPopupServesAnOfficesRequest()
        {
            StartSession();
            Place("tools", "dock-loading", -3, 0);
            Pick("tools", "services-office");
            Run("click MoveInsServicesDialogEntry/Explanation/Contents/Select #10", "frames 5",
                "tap " + At(-6, 0), "frames 5", "click HUDPlacementConfirmation/Ok Button", "frames 5", "key Escape", "frames 5", "click Back Button/Button", "frames 30");
            Assert.Equal("service-storage", UnitAt(-6, 0).config.template);
            MoveInOfficeAt(2);
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3");
            var data = G.ctx.sim.support.data;
            Assert.True(RunUntil(() => data.today.GetCount(SupportTaskHistory.TaskStatus.Completed, SupportTaskType.ServiceStorage)
                + data.yesterday.GetCount(SupportTaskHistory.TaskStatus.Completed, SupportTaskType.ServiceStorage) > 0, 48));
            Assert.DoesNotContain("Error", Log.ToString());
        }
    }
}
