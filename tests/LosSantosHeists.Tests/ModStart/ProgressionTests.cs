using LosSantosHeists.GlobalScripts;
using Xunit;

namespace LosSantosHeists.Tests.ModStart
{
    /// <summary>Job 3: cash, bank, RP and rank through the ProgressionHandler, shown on the cash HUD
    /// and the rank bar; the rank follows the RP on the freemode rank table.</summary>
    public class ProgressionTests
    {
        private static ProgressionHandler P => GlobalScriptController.ProgressionHandler;

        [Fact]
        public void BankAndRP_ChangeThroughTheHandler_AndTheHudsShowThem()
        {
            TestWorld.Fresh();
            TestWorld.SavedCharacter();
            var lines = ModWorld.Play(new (int, System.Action)[]
            {
                (3500, () => { P.AddBank(1000); P.RemoveBank(250); P.AddRP(900); }),
                (4000, () => P.RemoveRP(150)),
            }, "wait 5000");

            Assert.Contains("scaleform HUD19.SET_RANK_SCORES(0, 800, 0, 0, 1)", lines);
            Assert.Contains("scaleform HUD21.SET_PLAYER_MP_CASH(0, 750)", lines);
            // a rank up: the bar starts at rank 2's limit
            Assert.Contains("scaleform HUD19.SET_RANK_SCORES(800, 2100, 800, 900, 2)", lines);
            // and back down below the limit: rank 1 again
            Assert.Contains("scaleform HUD19.SET_RANK_SCORES(0, 800, 900, 750, 1)", lines);
        }

        [Theory]
        [InlineData(799, 1, 0, 800)]
        [InlineData(800, 2, 800, 2100)]
        [InlineData(1560399, 98, 1531600, 1560400)]
        [InlineData(1584350, 100, 1584350, 1612950)]
        [InlineData(int.MaxValue, 8000, 1787576850, 1788000450)]
        public void Rank_FollowsTheRP_AtTheLimits(int rp, int rank, int start, int end)
        {
            var handler = new ProgressionHandler();
            handler.Run();
            handler.CurrentXP = rp;

            Assert.Equal(rank, handler.PlayerLevel);
            Assert.Equal(start, handler.RPStartLimit);
            Assert.Equal(end, handler.RPEndLimit);
        }
    }
}
