using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace LosSantosHeists.Tests.Prison
{
    /// <summary>Job 5, the finale (all four setups done, Accept on the board): the bus to the gate, through the prison to
    /// Rashkovsky, the NOOSE, the Velum, the drop zone, the beach, the Buzzard back to the city.</summary>
    public class FinaleTests
    {
        private static readonly string[] IntoTheBus = { "goto 2053.87 3180.11 44.14", "enter", "wait 500" };

        private static readonly string[] ToRashkovsky =
        {
            "goto 1823.6 2608.2 44.6", "wait 3000",                       // the gate: the guard checks the bus
            "goto 1692 2602.5 45.8", "wait 12000", "leave", "wait 3000",  // parked inside: out of the bus, the alarm
            "goto 1749.6 2614.55 54.575", "wait 500", "goto 1718.924 2568.905 54.51", "wait 500",
            "goto 1710.035 2521.312 45.565", "wait 35000",                // Rashkovsky: the cutscene, then the NOOSE
        };

        /// <summary>Every NOOSE shot, from spots more than 45 m from Rashkovsky, Nik and each other (so the escorts,
        /// who follow the player, are never in range), then back to Rashkovsky.</summary>
        private static readonly string[] ClearTheNoose =
        {
            "goto 1623.747 2551.306 44.565", "kill 45", "goto 1749.426 2652.532 44.565", "kill 45",
            "goto 1701.097 2703.144 54.198", "kill 45", "goto 1669.755 2630.987 44.565", "kill 45",
            "goto 1856.648 2615.425 44.672", "kill 45", "goto 1716.423 2619.296 44.565", "kill 45",
            "goto 1660.334 2502.552 44.565", "kill 45", "goto 1710.035 2521.312 45.565", "wait 4000",
        };

        private static readonly string[] IntoTheVelum =
        {
            "goto 1823.6 2608.2 44.6", "wait 4000",             // out of the gate with Rashkovsky
            "goto 1703.82 3250.56 41.93", "enter", "wait 1000",  // the escorts board after the player
        };

        private static IEnumerable<string> Input(params string[][] parts) =>
            PrisonWorld.FromBoard(0, 50000).Concat(parts.SelectMany(p => p));

        [Fact]
        public void FromTheBoard_RashkovskyFlownOutAndTheTeamBackInTheCity_PassesTheHeist()
        {
            PrisonWorld.Fresh(random: 1, setupsDone: true);
            var lines = TestWorld.PlayWatched(Input(IntoTheBus, ToRashkovsky, ClearTheNoose, IntoTheVelum, new[]
            {
                "goto 2969.05 -787.39 399.27", "wait 35000",              // the drop zone: the jump
                "goto 2667.8 -918.92 1.87", "wait 4000",                  // the beach, Nik landed
                "enter", "wait 1000", "goto 1852.18 -959.3 149.79", "wait 60000",
            }));

            int start = lines.IndexOf("test: mission PrisonBreakFinale"), end = lines.IndexOf("test: mission none");
            Assert.True(start >= 0 && end > start);
            foreach (string cutscene in new[] { "mph_pri_fin_int", "mph_pri_fin_mcs1", "mph_pri_fin_mcs2", "mph_pri_fin_ext" })
                Assert.Contains("cutscene started: " + cutscene, lines);
            Assert.Contains(lines, l => l.Contains("ADD_MISSION_RESULT_TO_WALL(\"CELEB_HEIST\", \"HEIST\", \"PASSED\""));
            // the lobby's default, Easy (0.75x), paid and shown: 375000 and 6750 RP (9000, the least drawn)
            Assert.Contains("scaleform HUD21.SET_PLAYER_MP_CASH(0, 375000)", lines);
            Assert.Contains("scaleform HEIST_CELEBRATION.ADD_INCREMENTAL_CASH_WON_STEP(\"CELEB_HEIST\", \"SUMMARY\", 375000, 375000, \"TOTAL CASH EARNED\", \"\", \"\", \"\", 3, 3)", lines);
            Assert.Contains(lines, l => l.StartsWith("scaleform HUD19.SET_RANK_SCORES(") && l.Contains(", 6750, "));
            Assert.Contains(lines, l => l.StartsWith("scaleform HEIST_CELEBRATION.ADD_REP_POINTS_AND_RANK_BAR_TO_WALL(\"CELEB_HEIST\", 6750, "));
            foreach (string setup in new[] { "PlaneSetup", "BusSetup", "StationSetup", "WetWorkSetup" })
                Assert.False(TestWorld.Saved("ThePrisonBreak", setup, true));
            Assert.Equal(69, TestWorld.Saved("Profile", "State", 1));
            Assert.Equal("test: blips left: none", lines[end - 1]);
            // PrisonBreakFinaleExt: the prison's scripts are ended while the finale runs, and only then
            int ended = lines.IndexOf("test: re_prison ended");
            Assert.True(ended > start && ended < end);
            Assert.DoesNotContain("test: re_prison running", lines.Skip(ended).Take(end - ended));
            Assert.Contains("test: re_prison running", lines.Skip(end));
        }

        [Theory]
        [InlineData("Nik died.", "bus", "kill 3")]
        [InlineData("The Prison Bus was destroyed.", "bus", "destroy 5")]
        [InlineData("Rashkovsky died.", "Rashkovsky", "kill 3")]
        [InlineData("The Velum was destroyed.", "Velum", "destroy 5")]
        public void RashkovskyOrNikDead_OrTheBusOrTheVelumDestroyed_FailsTheHeist(string why, string at, string action)
        {
            PrisonWorld.Fresh(random: 1, setupsDone: true);
            var parts = new List<string[]> { IntoTheBus };
            if (at != "bus") parts.Add(ToRashkovsky);
            if (at == "Velum") parts.AddRange(new[] { ClearTheNoose, IntoTheVelum });
            parts.Add(new[] { action, "wait 30000" });
            var lines = TestWorld.PlayWatched(Input(parts.ToArray()));

            int start = lines.IndexOf("test: mission PrisonBreakFinale"), end = lines.IndexOf("test: mission none");
            int failed = lines.IndexOf("scaleform HEIST_CELEBRATION.ADD_MISSION_RESULT_TO_WALL(\"CELEB_HEIST\", \"HEIST\", \"FAILED\", \"" + why + "\", true, true, true)");
            Assert.True(start >= 0 && failed > start && end > failed);
            Assert.Equal("test: blips left: none", lines[end - 1]);
            Assert.Contains("test: re_prison running", lines.Skip(end));
            foreach (string setup in new[] { "PlaneSetup", "BusSetup", "StationSetup", "WetWorkSetup" })
                Assert.True(TestWorld.Saved("ThePrisonBreak", setup, false));
        }
    }
}
