/*
 * Plays the Fleeca Kuruma setup from scripted input on a save where the scope out is done, then
 * checks the printed host lines and the save file. ToTheKuruma is built from FleecaWorld's board
 * steps, two presses right on the lobby's Difficulty row, and Confirm without its first two
 * entries, and it ends with the player entering the car. One test drives past the ambush point
 * before delivering and checks pay, RP and cleanup. The other drives straight to the drop.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace LosSantosHeists.Tests.Fleeca
{
    /// <summary>Job 2: the Kuruma setup, started from the planning board's Fleeca strand once the scope out is done.</summary>
    public class KurumaSetupTests
    {
        /// <summary>The Kuruma setup picked on the board, Hard picked in the lobby (the Difficulty row, right twice), confirmed.</summary>
        private static readonly string[] ToTheKuruma =
            FleecaWorld.ToTheBoard.Concat(new[] { "MoveUpOnly", "wait 200", "FrontendAccept", "wait 5000", "FrontendRight", "wait 500", "FrontendRight", "wait 500" })
            .Concat(FleecaWorld.Confirm.Skip(2)).Concat(new[] { "goto -1242.74 -642.24 39.36", "wait 500", "enter", "wait 1000" }).ToArray();

        [Fact]
        public void OnHard_StealTheKuruma_SurviveTheAmbush_Deliver_SetupPassed_Pays62500()
        {
            // scopeOut true opens the Kuruma slot on the board, and kuruma false leaves that setup
            // unsaved, so the pass has to write it.
            FleecaWorld.Fresh(scopeOut: true, kuruma: false);
            var lines = TestWorld.PlayWatched(ToTheKuruma.Concat(new[]
            {
                "goto -789.2 -839.7 20.8", "wait 1000", // the ambush
                "goto 693.0 -1005.7 21.9", "wait 60000", // Lester's factory
            }).ToArray());

            // Exactly two mission lines, start then none, shows the setup ran once and was not
            // restarted.
            Assert.Equal(new[] { "test: mission FleecaKurumaSetup", "test: mission none" }, lines.Where(l => l.StartsWith("test: mission ")));
            Assert.Contains("help: Damaging the vehicle will reduce the cash earned for this Heist Setup.", lines);
            Assert.Equal(2, lines.Count(l => l.StartsWith("blip added: Enemy Enemy at ")));
            Assert.Contains("cutscene started: mph_tut_car_ext", lines);
            // With a default of false, this passes only if the pass wrote Kuruma as true.
            Assert.True(TestWorld.Saved("TheFleecaJob", "Kuruma", false));
            Assert.Contains("scaleform HEIST_CELEBRATION.ADD_MISSION_RESULT_TO_WALL(\"CELEB_HEIST\", \"SETUP\", \"PASSED\", \"\", true, true, true)", lines);
            Assert.Contains("scaleform HUD21.SET_PLAYER_MP_CASH(0, 62500)", lines);
            Assert.Contains("scaleform HEIST_CELEBRATION.ADD_INCREMENTAL_CASH_WON_STEP(\"CELEB_HEIST\", \"SUMMARY\", 0, 62500, \"TOTAL CASH EARNED\", \"\", \"\", \"\", 3, 3)", lines);
            // Reads the fourth number of the last SET_RANK_SCORES line, which is the RP after the
            // award. Last throws if no line matched.
            int rp = lines.Select(l => Regex.Match(l, @"^scaleform HUD19\.SET_RANK_SCORES\(\d+, \d+, \d+, (\d+), \d+\)$")).Where(m => m.Success).Select(m => int.Parse(m.Groups[1].Value)).Last();
            Assert.InRange(rp, 5000, 7500);
            // the mission ended itself: nothing of it is left but the apartment's blip
            Assert.Contains("test: blips left: none", lines);
        }

        [Fact]
        public void Delivery_CountsOnARouteAwayFromTheAmbush()
        {
            FleecaWorld.Fresh(scopeOut: true, kuruma: false);
            var lines = TestWorld.PlayWatched(ToTheKuruma.Concat(new[] { "goto 693.0 -1005.7 21.9", "wait 60000" }).ToArray());

            // This route never reaches the ambush point, so no enemy blip is added, yet the
            // delivery still saves the setup.
            Assert.DoesNotContain(lines, l => l.StartsWith("blip added: Enemy Enemy at "));
            Assert.Contains("cutscene started: mph_tut_car_ext", lines);
            Assert.True(TestWorld.Saved("TheFleecaJob", "Kuruma", false));
            // The last mission line being none means the setup ended itself.
            Assert.Equal("test: mission none", lines.Last(l => l.StartsWith("test: mission ")));
        }
    }
}
