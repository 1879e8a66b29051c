// Strings: German where it has them, English for the keys that German lacks, and no raw key on screen.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class LocalizationTests : Booted
    {
        [Fact]
        public void InGermanTheHudCashflowAndLoansShowTextWithEnglishForWhatGermanLacks()
        {
            Start();
            // Picks entry 1 of the language dropdown in the options before the session starts. The
            // asserts then expect German text.
            Run("click Main Ribbon/Buttons/Options", "frames 10", "dropdown Game/Language Dropdown 1", "frames 5", "click Panel/Close Button", "frames 5");
            var host = StartSession();
            Run("click Canvas/HUDClock/Financials/MoneyButton", "frames 5");
            var dump = host.Dump();
            Run("click CashflowTodayPopup/Panel/Close Button", "frames 5", "click Canvas/HUDClock/Financials/LoanButton", "frames 5");
            dump += host.Dump();
            Assert.Contains("Residents/Text \"0 Bewohner\"", dump);
            Assert.Contains("Title \"Geldfluss heute\"", dump);
            Assert.Contains("Title \"Kredite\"", dump);
            Assert.Matches(@"TimeText ""\d+:\d\d am""", dump);     // German has no 12-hour clock: the English one
            // No raw key may show: lowercase words joined by dots, such as ui.outofmoney.hint.
            Assert.DoesNotMatch(@"\b[a-z]+\.[a-z][a-z.\-]*", dump);
        }

        [Fact]
        public void EveryKeyTheCodeNamesHasEnglishText()
        {
            Start();
            var src = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(src.FullName, "src", "Game.csproj"))) src = src.Parent;
            // key-like literals of the code (comments left out), not the prefixes that a key is built on
            var missing = Directory.GetFiles(Path.Combine(src.FullName, "src"), "*.cs", SearchOption.AllDirectories)
                .SelectMany(f => Regex.Matches(Regex.Replace(File.ReadAllText(f), "//.*", ""), @"(?<!\+\s*)""([a-z]+(?:\.[a-z0-9_-]+)+)""(?!\s*\+)"))
                .Select(m => m.Groups[1].Value).Where(k => !global::Game.Game.serv.loc.HasKey(k)).Distinct();
            // Each missing key is listed once, joined by spaces, in the failure message.
            Assert.False(missing.Any(), string.Join(" ", missing));
        }

        [Fact]
        public void TheRentLockTextStartsOnALineOfItsOwn()
        {
            StartSession();
            Run("click Canvas/HUDClock/Financials/MoneyButton", "click CashflowTodayPopup/Panel/More Button", "slider RentPopup/Panel/Sliders/0/Slider 0.75",
                "click RentPopup/Panel/Close Button", "click OKCancelPopup/Panel/Ok Button", "click Canvas/HUDClock/Financials/MoneyButton", "click CashflowTodayPopup/Panel/More Button");
            // The lock text follows the description after a newline and gives the 48:00 hours
            // until rents can change again.
            Assert.Contains("RentPopup/Panel/Description \"Set the rents of your tenants.\nRents can change again in 48:00 hours.\"", Host.Dump());
        }
    }
}
