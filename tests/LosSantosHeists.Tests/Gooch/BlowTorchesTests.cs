using System.Linq;
using GTA;
using GTA.Math;
using LosSantosHeists.GlobalScripts;
using LosSantosHeists.Xmas;
using Xunit;

namespace LosSantosHeists.Tests.Gooch
{
    /// <summary>Setup: Blow Torches (Progress 0), started from GoochLauncher. It has no fail path.</summary>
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
                "vehicle Granger", "enter", "wait 500", "leave", // the snow: the grip reduced
                "goto 75.15 -339.94 66.22", "wait 500",     // the construction site
                "goto 98.07 -337.38 67.3", "wait 500",      // the torch (the first of its three spots)
                "Context", "wait 3000",                     // collect it: wanted level 3
                "goto 600 0 30", "wait 500", "lose", "wait 11500", // away, the cops lost: the closing shard
                "goto 428.07 -975.27 29.8", "wait 1000",     // back at the launcher
                "vehicle Asea", "enter", "wait 500");        // no snow: the grip as it is

            Assert.Contains("notification: You collected the blow torch.", lines);
            Assert.Contains(lines, l => l.Contains("SHOW_SHARD_MIDSIZED_MESSAGE(\"PREP WORK COMPLETE\", \"You acquired a Blow Torch for the Raid.\""));
            Assert.True(snowDuring);
            Assert.Equal(new[] { "grip reduced: Granger" }, lines.Where(l => l.StartsWith("grip reduced: ")));
            GoochWorld.AssertEnded(end, lines);
            Assert.Equal(1, GlobalStats.GoochEnterprisesProgress);
            Assert.Equal(1, GoochWorld.SavedProgress);
        }

        [Fact]
        public void Torch_IsFoundOnlyNearTheSpotDrawn()
        {
            GoochWorld.Fresh(0);
            StandIn.FixedRandom = 2; // the spot outside the building
            Vector3 foundAt = default;
            GoochWorld.When("notification: You found the blow torch.", () => foundAt = Game.Player.Character.Position);

            GoochWorld.Play("wait 11000", "goto 75.15 -300 66.22", "wait 500", // near the site
                "goto 98.07 -337.38 67.3", "wait 1000",     // the first spot: nothing there
                "goto 84.19 -342.36 67.13", "wait 500");

            Assert.Equal(new Vector3(84.19f, -342.36f, 67.13f), foundAt);
        }

        [Fact]
        public void LeavingTheSite_CountsOnlyOnceTheCopsAreLost()
        {
            GoochWorld.Fresh(0);

            var lines = GoochWorld.Play("wait 11000", "goto 75.15 -339.94 66.22", "wait 500", "goto 98.07 -337.38 67.3", "wait 500",
                "Context", "wait 3000", "goto 600 0 30", "wait 12000"); // away, wanted still

            Assert.Contains("notification: You collected the blow torch.", lines);
            Assert.Contains("subtitle: Lose the cops.", lines);
            Assert.DoesNotContain(lines, l => l.Contains("\"PREP WORK COMPLETE\""));
            Assert.Equal(0, GoochWorld.SavedProgress);
        }
    }
}
