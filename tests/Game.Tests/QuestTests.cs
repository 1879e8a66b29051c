// Contracts: the quest popup from the dialog drawer, signing, completion with its grants, cancelling.
using Game.Session.Sim;
using Xunit;

namespace Game.Tests
{
    public class QuestTests : Booted
    {
        const string SignOrCancel = "click Card/Description/Contents/Button #1"; // q1-floors, the first card
        const string SignCash = "click Card/Description/Contents/Button #2"; // q2-cash, the second card

        [Fact]
        public void SignedQuestCompletesAndPaysCashAndTokens()
        {
            StartSession();
            int before = Cash;
            // The Contracts shelf opens the cards; signing the second card, q2-cash, completes it
            // within 10 frames.
            Run("click DialogDrawer/Shelf/Contents/Contracts", "frames 10", SignCash, "frames 10");
            Assert.True(Game.ctx.quest.IsQuestCompleted("q2-cash"));
            // Two sums, 10000 and 50000, are added to the earlier balance, along with 2 buzz
            // tokens that also show in the HUD.
            Assert.Equal(before + 10000 + 50000, Cash);
            Assert.Equal(2, Game.ctx.sim.player.GetTokens(TokenType.Buzz));
            Assert.Contains("Buzz/Text \"2 buzz\"", Host.Dump());
        }

        [Fact]
        public void TheTowerContractWaitsForTenBuiltFloorsNotDraggedOnes()
        {
            StartSession();
            int before = Cash;
            Pick("floors", "floor");
            // Each of rows 1 to 10 at column 0 is dragged as a single cell and confirmed at 500
            // apiece, 5000 in all.
            for (int y = 1; y <= 10; y++) Run("drag " + At(0, y) + " " + At(0, y), "frames 5", "click HUDPlacementConfirmation/Ok Button", "frames 5");
            Run("frames 60");
            Assert.True(Game.ctx.board.grid.FindGridCellOrNull(new Session.Board.GridPos(0, 10)).hasFloor);
            // Floor reaches row 10, yet q0-tower stays open because dragged floors don't count
            // until they are built.
            Assert.False(Game.ctx.quest.IsQuestCompleted("q0-tower"));
            Assert.Equal(before - 10 * 500, Cash);
        }

        [Fact]
        public void CancelAsksFirstThenDropsTheQuestAndTakesBackItsStartCash()
        {
            StartSession();
            // Signs q2-cash first, then q1-floors with the first card's button, which becomes the
            // cancel button once that quest is signed.
            Run("click DialogDrawer/Shelf/Contents/Contracts", "frames 10", SignCash, "frames 10", SignOrCancel, "frames 10");
            Assert.True(Game.ctx.quest.IsQuestActive("q1-floors"));
            int signed = Cash;
            // The first cancel click only asks; the quest stays active until Ok, which then takes
            // 25000.
            Run(SignOrCancel, "frames 10");
            Assert.True(Game.ctx.quest.IsQuestActive("q1-floors"));
            Assert.Contains("Cancel this contract? It costs $25,000.", Host.Dump());
            Run("click Panel/Ok Button", "frames 10");
            Assert.False(Game.ctx.quest.IsQuestActive("q1-floors"));
            Assert.Equal(signed - 25000, Cash);
        }
    }
}
