// Strings: German where it has them, English for the keys that German lacks, and no raw key on screen.
using Xunit;

namespace Game.Tests
{
    public class LocalizationTests : Booted
    {
        [Fact]
        public void InGermanTheHudCashflowAndLoansShowTextWithEnglishForWhatGermanLacks()
        {
            Start();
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
            Assert.DoesNotMatch(@"\b[a-z]+\.[a-z][a-z.\-]*", dump);
        }
    }
}
