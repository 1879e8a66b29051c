// Ada reports and their header sort; the vending and services popups of the tools ribbon.
using System;
using System.Linq;
using Game.Session.Board;
using Game.Session.Input;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using G = global::Game.Game;

namespace Game.Tests
{
    public class ReportsTests : Booted
    {
        const string Ada = "AdaReport/Panel/";

        string Text(string path) { return Host.Find<TextMeshProUGUI>(path).text; }
        /// <summary>
        /// The printout body split into lines, one per report row, for the row and sort checks.
        /// </summary>
        string[] Rows() { return Text(Ada + "Printout/ScrollView/Content/Text").Split('\n'); }

        [Fact]
        public void EachReportButtonShowsItsReportAndAHeaderLinkClickSortsIt()
        {
            var host = StartSession();
            Run("click DialogDrawer/Shelf/Contents/ADA", "frames 5");
            // Each child of the Reports list holds a Button child; the list keeps the order in
            // which the reports are listed.
            var buttons = host.Find<RectTransform>(Ada + "Selections/Reports").Cast<Transform>().Select(t => t.Find("Button").GetComponent<Button>()).ToList();
            // Clicks each button in turn, waits one frame and records the title shown, so titles
            // line up with buttons by index.
            var titles = buttons.Select(b => { b.onClick.Invoke(); Run("frames 1"); return Text(Ada + "Printout/Title"); }).ToList();
            // Twelve distinct titles mean the clicks showed twelve different reports.
            Assert.Equal(12, titles.Distinct().Count());
            Assert.Equal(buttons.Select(b => b.transform.Find("Text").GetComponent<TextMeshProUGUI>().text), titles);   // each report titled as its button
            Assert.DoesNotContain("Error", Log.ToString());

            buttons[6].onClick.Invoke();    // utilities: one row per utility, then the closets (the board's electrical closet)
            Run("frames 1");
            Assert.Equal("Utilities", Text(Ada + "Printout/Title"));
            // Row index 6 must begin with Wiring, then two columns each reading 1, separated by
            // runs of spaces.
            Assert.Matches(@"^Wiring +1 +1 ", Rows()[6]);
            // The first 15 characters of each row hold the name column; trimming removes its
            // padding before order is compared.
            var names = Rows().Select(r => r.Substring(0, 15).Trim()).ToList();
            // A link click on header column 1 sorts ascending by name ignoring case; a second
            // click on the same link reverses the order.
            Run("link " + Ada + "Printout/Header Text 1");
            Assert.Equal(names.OrderBy(n => n, StringComparer.OrdinalIgnoreCase), Rows().Select(r => r.Substring(0, 15).Trim()));
            Run("link " + Ada + "Printout/Header Text 1");
            Assert.Equal(names.OrderByDescending(n => n, StringComparer.OrdinalIgnoreCase), Rows().Select(r => r.Substring(0, 15).Trim()));
        }

        [Fact]
        public void VendingPopupSelectPlacesAVendingMachine()
        {
            StartSession();
            int before = Cash;
            // The ribbon's back button leads to the tools ribbon, whose vending entry opens the
            // popup; Select enters the buy mode checked below.
            Run("click Back Button/Button", "frames 30", "click Contents/tools", "frames 30", "click Contents/vending", "frames 10",
                "click VendingPopupCard/Explanation/Contents/Select", "frames 5");
            Assert.IsType<BuyEntityInputMode>(G.serv.input.Peek());
            // Placed at (0, 0): a snack machine with a vending component, and 1000 taken from
            // cash.
            PlaceAt(0, 0);
            Assert.Equal("vending-snacks", UnitAt(0, 0).config.template);
            Assert.NotNull(UnitAt(0, 0).components.vending);
            Assert.Equal(before - 1000, Cash);
        }

        [Fact]
        public void ServicesPopupSelectMovesTheServiceIn()
        {
            StartSession();
            Run("click Back Button/Button", "frames 30", "click Contents/tools", "frames 30", "click Contents/services-office", "frames 10",
                "click MoveInsServicesDialogEntry/Explanation/Contents/Select #1", "frames 5");
            Assert.IsType<MoveInUnitInputMode>(G.serv.input.Peek());
            PlaceAt(2, 0);
            var placed = UnitAt(2, 0);
            Assert.Equal("service-security", placed.config.template);
            Assert.False(string.IsNullOrEmpty(placed.data.unit.instance.name));
        }
    }
}
