using GTA;
using LosSantosHeists.GlobalScripts;
using LosSantosHeists.Xmas;
using Xunit;

namespace LosSantosHeists.Tests.Gooch
{
    /// <summary>Setup: Blow Torches (Progress 0), started from GoochLauncher.</summary>
    public class BlowTorchesTests
    {
        [Fact]
        public void BlowTorches_PlaysToItsEnd()
        {
            GoochWorld.Fresh(0);
            bool snowDuring = false;
            GoochWorld.When("scaleform MIDSIZED_MESSAGE.SHOW_SHARD_MIDSIZED_MESSAGE(\"PREP WORK: BLOW TORCHES\"", () => snowDuring = XmasSnow.Enabled);
            var end = GoochWorld.WatchEnd("PREP WORK COMPLETE", "Setup: Avisa");

            var lines = GoochWorld.Play(
                "wait 11000",                               // the opening shard
                "goto 75.15 -339.94 66.22", "wait 500",     // the construction site
                "goto 98.07 -337.38 67.3", "wait 500",      // the torch (the first of its three spots)
                "Context", "wait 3000",                     // collect it: wanted level 3
                "goto 600 0 30", "wait 500", "lose", "wait 11500", // away, the cops lost: the closing shard
                "goto 428.07 -975.27 29.8", "wait 1000");    // back at the launcher

            Assert.Contains("notification: You collected the blow torch.", lines);
            Assert.Contains(lines, l => l.Contains("SHOW_SHARD_MIDSIZED_MESSAGE(\"PREP WORK COMPLETE\", \"You acquired a Blow Torch for the Raid.\""));
            Assert.True(snowDuring);
            GoochWorld.AssertEnded(end, lines);
            Assert.Equal(1, GlobalStats.GoochEnterprisesProgress);
            Assert.Equal(1, GoochWorld.SavedProgress);
        }
    }
}
