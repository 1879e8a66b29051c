/*
 * Drives the store and platform services through the UI: the DLC ribbon's hotels card, a failed
 * and a paid purchase, restoring purchases from the options, signing in and opening a social link.
 * Ownership is read straight from the IAP handler through Owned, while every other outcome is
 * checked in the UI dump or the log. Calling Start again inside a test restarts the game, so the
 * second half of a test checks what the first half left behind.
 */
using System.Text.RegularExpressions;
using Game.Services.Platform;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class StoreTests : Booted
    {
        /// <summary>
        /// Reads ownership from the IAP handler itself, so a result does not depend on what the
        /// card shows.
        /// </summary>
        static bool Owned => Game.serv.iap.handler.IsOwned(PackID.EPHotels);

        // the second card is the hotels expansion; the Demo card is not shown outside a demo build
        void OpenHotels()
        {
            Run("click Main Ribbon/Buttons/DLC", "frames 40");
            var dump = Host.Dump();
            // Exactly two purchase cards must be listed and one must be Furniture; button #2 is
            // then the hotels card.
            Assert.Equal(2, Regex.Matches(dump, "PurchaseCard/Card/Title").Count);
            Assert.Contains("\"Furniture\"", dump);
            Run("click Cards/PurchaseCard/Card/Button #2", "frames 10");
            Assert.Contains("PurchasePopup/Panel/Title \"Hotels\"", Host.Dump());
        }

        [Fact]
        public void UnpaidPurchaseFailsAndRestoreReportsIt()
        {
            Start();
            OpenHotels();
            // Without payment, Ok does not buy the pack and its label changes to Purchase failed.
            Run("click Panel/Ok Button", "frames 10");
            Assert.Contains("Ok Button/Text \"Purchase failed\"", Host.Dump());
            Assert.False(Owned);
            Run("click Panel/Back Button", "frames 10");
            // Back closes the popup, so its Ok button can no longer be found.
            Assert.Null(Host.Find<Button>("PurchasePopup/Panel/Ok Button"));

            // After a restart, Restore reports that nothing could be restored, which agrees with
            // the pack still being unowned.
            Start();
            Run("click Main Ribbon/Buttons/Options", "frames 30", "click Game/IAP Restore Button", "frames 10");
            Assert.Contains("OKPopup/Panel/Body \"No purchases could be restored.\"", Host.Dump());
        }

        [Fact]
        public void PaidPurchaseOwnsThePack()
        {
            BuyHotels();
            Assert.True(Owned);
            Assert.Null(Host.Find<Button>("PurchasePopup/Panel/Ok Button"));
            Assert.Contains("Card/Button/Text \"Owned\"", Host.Dump());

            // Ownership is still there after the restart, and Restore now reports success.
            Start();
            Assert.True(Owned);
            Run("click Main Ribbon/Buttons/Options", "frames 30", "click Game/IAP Restore Button", "frames 10");
            Assert.Contains("OKPopup/Panel/Body \"Purchases restored.\"", Host.Dump());
        }

        [Fact]
        public void SignInStaysSignedOut()
        {
            Start();
            Run("click Main Ribbon/Buttons/GPlay", "frames 5");
            // A single click logs the sign-in failure twice.
            Assert.Equal(2, Regex.Matches(Log.ToString(), "Platform sign-in failed").Count);
            Assert.NotNull(Host.Find<Button>("Main Ribbon/Buttons/GPlay"));
            // GPlay stays and no Leaderboard button appears, which is the signed-out ribbon.
            Assert.Null(Host.Find<Button>("Main Ribbon/Buttons/Leaderboard"));
        }

        [Fact]
        public void LinkOpensItsAddress()
        {
            Start();
            Run("click Version Panel/Social/Email");
            Assert.Contains("OpenURL: " + GameSettings.SOCIAL_WWW_URL, Log.ToString());
        }
    }
}
