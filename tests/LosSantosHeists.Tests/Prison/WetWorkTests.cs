/*
 * End-to-end script tests of the Wet Work setup. Variant 1, with the prosecutors and the
 * deposition, is played to a pass and to two kinds of failure. Variant 2, with Popov, is played to
 * a pass. Each test fixes the variant through PrisonWorld.Fresh, starts from the board and appends
 * command strings. It replays them with TestWorld.PlayWatched, then checks the log between the
 * mission's start marker and the first clear marker.
 */
using System.Linq;
using Xunit;

namespace LosSantosHeists.Tests.Prison
{
    /// <summary>Job 4, Wet Work (board slot 17; GET_RANDOM_INT_IN_RANGE(1, 3) picks the variant): variant 1 the prosecutors
    /// and the deposition at City Hall, variant 2 Popov at the mansion.</summary>
    public class WetWorkTests
    {
        /// <summary>
        /// The shared opening for variant 1, ending at the vantage point. Both the pass and the
        /// failure cases continue from here.
        /// </summary>
        private static readonly string[] ToTheVantagePoint =
        {
            "goto 228.39 -296.23 48.67", "wait 1000",   // the ladder
            "goto 249.31 -337.29 62.92",                // the vantage point: the prosecutors drive to City Hall
        };

        /// <summary>
        /// Builds the whole celebration-wall failure line, so a test can find it by exact match
        /// with IndexOf.
        /// </summary>
        private static string Failed(string why) => "scaleform HEIST_CELEBRATION.ADD_MISSION_RESULT_TO_WALL(\"CELEB_HEIST\", \"SETUP\", \"FAILED\", \"" + why + "\", true, true, true)";

        [Fact]
        public void Variant1_FromTheBoard_TheProsecutorsShotAndTheDepositionDelivered_PassesTheSetup()
        {
            PrisonWorld.Fresh(random: 1);
            var lines = TestWorld.PlayWatched(PrisonWorld.FromBoard(3, 45000).Concat(ToTheVantagePoint).Concat(new[]
            {
                "wait 4500", "goto 235.7 -370.9 43.6", "kill 5", "wait 6000",   // out of their car at City Hall, both shot
                "goto 239.85 -378.58 43.8", "wait 1000",                         // the deposition: five stars
                "lose", "wait 1000", "goto -777.28 312.86 84.72", "wait 60000",  // to the apartment
            }));

            int start = lines.IndexOf("test: mission PrisonWetWorkSetupVar1"), end = lines.IndexOf("test: mission none");
            Assert.True(start >= 0 && end > start);
            Assert.Contains("cutscene started: mph_pri_mid", lines);
            // the prosecutors stay marked while the player must take them out
            Assert.True(lines.IndexOf("blip removed: Enemy") > lines.IndexOf("subtitle: Take out the ~r~prosecutors."));
            // Picking up the deposition must raise the wanted level to five, logged as this line.
            Assert.Contains("test: wanted 5", lines);
            Assert.Contains("cutscene started: mph_pri_unf_ext", lines);
            Assert.Contains(lines, l => l.Contains("ADD_MISSION_RESULT_TO_WALL(\"CELEB_HEIST\", \"SETUP\", \"PASSED\""));
            // No subtitle may appear from the pass line on, so no objective is shown once the
            // setup has passed.
            Assert.DoesNotContain(lines.SkipWhile(l => !l.Contains("\"SETUP\", \"PASSED\"")), l => l.StartsWith("subtitle: ")); // no objective after the pass
            Assert.Contains("scaleform HUD21.SET_PLAYER_MP_CASH(0, 5000)", lines);
            // 250 RP for the deposition, then 3000
            Assert.Contains(lines, l => l.StartsWith("scaleform HUD19.SET_RANK_SCORES(") && l.Contains(", 250, "));
            Assert.Contains(lines, l => l.StartsWith("scaleform HUD19.SET_RANK_SCORES(") && l.Contains(", 3250, "));
            Assert.True(TestWorld.Saved("ThePrisonBreak", "WetWorkSetup", false));
            Assert.Equal("test: blips left: none", lines[end - 1]);
        }

        /// <summary>
        /// The first case kills everything half a second after the vantage point, before the
        /// prosecutors reach City Hall. The second only waits 40 s, so they get away.
        /// </summary>
        [Theory]
        [InlineData("The prosecutors died before reaching City Hall.", "wait 500", "kill 200", "wait 30000")]
        [InlineData("You did not kill the prosecutors in time.", "wait 40000")]
        public void Variant1_TheProsecutorsDeadBeforeCityHallOrGotAway_FailsTheSetup(string why, params string[] input)
        {
            PrisonWorld.Fresh(random: 1);
            var lines = TestWorld.PlayWatched(PrisonWorld.FromBoard(3, 45000).Concat(ToTheVantagePoint).Concat(input));

            int start = lines.IndexOf("test: mission PrisonWetWorkSetupVar1"), end = lines.IndexOf("test: mission none");
            // The failure line with the case's reason must fall between the start marker and the
            // clear.
            Assert.True(start >= 0 && end > lines.IndexOf(Failed(why)) && lines.IndexOf(Failed(why)) > start);
            Assert.Equal("test: blips left: none", lines[end - 1]);
            // The deposition step is never reached, so the five-star wanted level never shows.
            Assert.DoesNotContain("test: wanted 5", lines);
            Assert.False(TestWorld.Saved("ThePrisonBreak", "WetWorkSetup", true));
        }

        [Fact]
        public void Variant2_FromTheBoard_PopovShotAndTheAreaLeft_PassesTheSetup()
        {
            PrisonWorld.Fresh(random: 2);
            // The last position (-1200, 0) lies about 741 m from the mansion point (-1806.29,
            // 426.70) on the ground plane, with dx ≈ 606 and dy ≈ 427. That is past the 500 m the
            // script comment gives.
            var lines = TestWorld.PlayWatched(PrisonWorld.FromBoard(3, 45000).Concat(new[]
            {
                "goto -1684.55 485.15 127.9", "wait 35000",              // the outlook: the cutscene, then the guards and Popov
                "goto -1806.29 426.70 131.31", "kill 3", "wait 1000",    // the guards alerted: Popov alone must die
                "goto -1200 0 30", "wait 40000",                         // more than 500 m away
            }));

            int start = lines.IndexOf("test: mission PrisonWetWorkSetupVar2"), end = lines.IndexOf("test: mission none");
            Assert.True(start >= 0 && end > start);
            Assert.Contains("cutscene started: mph_pri_unf_mcs1", lines);
            Assert.Contains("subtitle: Take out ~r~Popov.", lines);
            Assert.Contains("conversation: PBU_EVERY_1", lines);
            Assert.Contains(lines, l => l.Contains("ADD_MISSION_RESULT_TO_WALL(\"CELEB_HEIST\", \"SETUP\", \"PASSED\""));
            Assert.Contains("scaleform HUD21.SET_PLAYER_MP_CASH(0, 5000)", lines);
            // Variant 2 pays the same 5000 cash as variant 1, and a rank line must carry 3000.
            Assert.Contains(lines, l => l.StartsWith("scaleform HUD19.SET_RANK_SCORES(") && l.Contains(", 3000, "));
            Assert.True(TestWorld.Saved("ThePrisonBreak", "WetWorkSetup", false));
            Assert.Equal("test: blips left: none", lines[end - 1]);
        }
    }
}
