/*
 * Each test calls PrisonWorld.Fresh with random: 1 and FromBoard(0, 42000), then plays the inputs
 * at McKenzie airfield. The assertions search the watched output lines for cutscenes, results,
 * payouts and saved flags. The "test: mission" lines bracket the setup's run. The three cases are
 * a delivery, boarding the Velum with the Vagos still alive, and destroying the Velum.
 */
using System.Linq;
using Xunit;

namespace LosSantosHeists.Tests.Prison
{
    /// <summary>Job 1, Plane (board slot 14): McKenzie airfield, clear the Vagos, steal the Velum, deliver it to the hangar.</summary>
    public class PlaneTests
    {
        /// <summary>
        /// Shared by the pass test and the destroy test. The Vagos test repeats these steps without
        /// "kill 200".
        /// </summary>
        private static readonly string[] ToTheVelum =
        {
            "goto 2124.6 4793.5 40.2", "wait 1000",   // within 200 m of the airfield: the Vagos show
            "kill 200", "wait 1000",                  // the airfield cleared
            "goto 2132.3 4785.6 40", "enter", "wait 1000",
        };

        [Fact]
        public void FromTheBoard_TheVelumDeliveredToTheHangar_PassesTheSetup()
        {
            PrisonWorld.Fresh(random: 1);
            // After boarding, the player goes to the hangar drop-off and waits 60 s for the ending
            // cutscene and the celebration.
            var lines = TestWorld.PlayWatched(PrisonWorld.FromBoard(0, 42000).Concat(ToTheVelum)
                .Concat(new[] { "goto -962.39 -3002.72 12.97", "wait 60000" }));

            int start = lines.IndexOf("test: mission PrisonPlaneSetup"), end = lines.IndexOf("test: mission none");
            Assert.True(start >= 0 && end > start);
            Assert.Contains("cutscene started: mph_pri_int", lines);
            Assert.Contains("cutscene started: mph_pri_pla_ext", lines);
            Assert.Contains(lines, l => l.Contains("ADD_MISSION_RESULT_TO_WALL(\"CELEB_HEIST\", \"SETUP\", \"PASSED\""));
            // The pass pays 10000 to the bank, and a rank-score line carries 6000.
            Assert.Contains("scaleform HUD21.SET_PLAYER_MP_CASH(0, 10000)", lines);
            Assert.Contains(lines, l => l.StartsWith("scaleform HUD19.SET_RANK_SCORES(") && l.Contains(", 6000, "));
            Assert.True(TestWorld.Saved("ThePrisonBreak", "PlaneSetup", false));
            // As with the bus, every blip must be gone on the line just before the mission clears.
            Assert.Equal("test: blips left: none", lines[end - 1]);
        }

        [Fact]
        public void TheVelum_CountsOnlyOnceEveryVagoIsDead()
        {
            PrisonWorld.Fresh(random: 1);
            // With no "kill 200", the Vagos are still alive when the player boards and reaches the
            // hangar.
            var lines = TestWorld.PlayWatched(PrisonWorld.FromBoard(0, 42000).Concat(new[]
            {
                "goto 2124.6 4793.5 40.2", "wait 1000", "goto 2132.3 4785.6 40", "enter", "wait 1000",
                "goto -962.39 -3002.72 12.97", "wait 3000",
            }));

            Assert.Contains("subtitle: Clear the airfield of ~r~Vagos.", lines);
            // The hangar blip is never added, so the delivery cannot count.
            Assert.DoesNotContain("blip added: Standard at -962.39 -3002.72 12.97", lines);
            Assert.DoesNotContain("cutscene started: mph_pri_pla_ext", lines);
        }

        [Fact]
        public void TheVelumDestroyed_FailsTheSetup()
        {
            PrisonWorld.Fresh(random: 1);
            // The Velum is destroyed after the player has boarded it.
            var lines = TestWorld.PlayWatched(PrisonWorld.FromBoard(0, 42000).Concat(ToTheVelum).Concat(new[] { "destroy 5", "wait 25000" }));

            int start = lines.IndexOf("test: mission PrisonPlaneSetup"), end = lines.IndexOf("test: mission none");
            Assert.True(start >= 0 && end > start);
            // The wall shows the failure reason text.
            Assert.Contains(lines, l => l.Contains("ADD_MISSION_RESULT_TO_WALL(\"CELEB_HEIST\", \"SETUP\", \"FAILED\", \"The Velum was destroyed.\""));
            Assert.False(TestWorld.Saved("ThePrisonBreak", "PlaneSetup", true));
            // The failure path must also remove every blip before the mission clears.
            Assert.Equal("test: blips left: none", lines[end - 1]);
        }
    }
}
