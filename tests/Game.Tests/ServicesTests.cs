// Service units: the Ada services report names each service, and a storage room placed from the
// services popup serves the law firm's request for storage.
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
            // Button #6 of the ADA panel is the one that brings up the Services report checked
            // below.
            Run("click DialogDrawer/Shelf/Contents/ADA", "frames 5", "click AdaButton/Button #6", "frames 5");
            Assert.Equal("Services", Host.Find<TextMeshProUGUI>("AdaReport/Panel/Printout/Title").text);
            // Each row keeps the service name in its first 25 characters and Trim removes the
            // padding; Substring(0, 25) throws on any shorter row, so every row, including a
            // trailing one, must be at least that wide.
            var names = Host.Find<TextMeshProUGUI>("AdaReport/Panel/Printout/ScrollView/Content/Text").text.Split('\n').Select(r => r.Substring(0, 25).Trim()).ToList();
            // One row for each of the 24 services.
            Assert.Equal(24, names.Count);
            Assert.Contains("Courier", names);
            Assert.Contains("Storage", names);
            Assert.Contains("Yoga", names);
            // Together with the log check, this rejects rows that are empty or whose name begins
            // with Service.
            Assert.DoesNotContain(names, n => n.StartsWith("Service", StringComparison.Ordinal) || n.Length == 0);
            Assert.DoesNotContain("Missing service", Log.ToString());
        }

        [Fact]
        public void StorageRoomFromTheServicesPopupServesTheLawFirmsRequest()
        {
            StartSession();
            // A loading dock goes in first; picking the services office then opens the popup whose
            // entries are read below.
            Place("tools", "dock-loading", -3, 0);
            Pick("tools", "services-office");
            // the storage room's Select among the entries that can be placed (a locked entry's name is coloured and has none)
            var entries = Host.Dump().Split('\n').Where(l => l.Contains("MoveInsServicesDialogEntry/Text ") && !l.Contains("<color")).ToList();
            // FindIndex gives the storage row's zero-based place among the selectable entries, and
            // the click's index is one-based, hence the +1. The room is then placed at (-6,0) and
            // confirmed, and Escape and Back leave the build UI.
            Run("click MoveInsServicesDialogEntry/Explanation/Contents/Select #" + (entries.FindIndex(l => l.EndsWith("\"Storage room\"")) + 1), "frames 5",
                "tap " + At(-6, 0), "frames 5", "click HUDPlacementConfirmation/Ok Button", "frames 5", "key Escape", "frames 5", "click Back Button/Button", "frames 30");
            Assert.Equal("service-storage", UnitAt(-6, 0).config.template);
            // the law firm asks for storage; the ad's candidates come at random
            Place("offices", "office-empty", 2, 0);
            Run("tap " + At(2, 0), "frames 10", "click Contents/MoveInsAdEntry", "frames 5", "click MoveInsAdDialog/Close Button", "frames 5",
                "click Canvas/HUDClock/Time/Buttons/SpeedButton3");
            // Holds the office-tenants ad's candidates; law searches them again on every call, so
            // candidates that arrive later are seen.
            var status = G.ctx.sim.moveins.FindSavedStatus("office-tenants");
            Func<int> law = () => status.candidates.FindIndex(c => c.template == "office-law");
            // Waits one unit at a time, at most 48 times, until the law firm appears; if it never
            // does, law() stays -1 and the click below uses index 0.
            for (int h = 0; h < 48 && law() < 0; h++)
            {
                RunUntil(() => law() >= 0, 1);
            }
            // Reopens the ad and selects the law firm's row, converted to a one-based index.
            Run("tap " + At(2, 0), "frames 10", "click Contents/MoveInsAdEntry", "frames 10", "click MoveInsTenantEntry/Explanation/Contents/Select #" + (law() + 1), "frames 30");
            Assert.Equal("office-law", UnitAt(2, 0).config.template);
            var data = G.ctx.sim.support.data;
            // Completed storage tasks are summed over today and yesterday, so a task finished just
            // before the day changes still counts.
            Assert.True(RunUntil(() => data.today.GetCount(SupportTaskHistory.TaskStatus.Completed, SupportTaskType.ServiceStorage)
                + data.yesterday.GetCount(SupportTaskHistory.TaskStatus.Completed, SupportTaskType.ServiceStorage) > 0, 48));
            Assert.DoesNotContain("Error", Log.ToString());
        }
    }
}
