using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace LosSantosHeists.Tests.Fleeca
{
    /// <summary>Job 3: the finale, started from the planning board once both setups are done.</summary>
    public class FinaleTests
    {
        /// <summary>From the board to the bank's hall: the factory, the Kuruma, the vault hack, the mask, into the bank.</summary>
        private static readonly string[] IntoTheBank = FleecaWorld.ToTheBoard.Concat(FleecaWorld.Confirm).Concat(new[]
        {
            "wait 40000", "goto 715.6 -984.1 23.2", "wait 1000", // Lester's factory
            "goto 692.77 -998.92 23.05", "wait 500", "enter", "wait 1000", // the Kuruma
            "goto -2974.8 482.0 14.3", "wait 1000", "FrontendAccept", "wait 15000", // the vault hack
            "Context", "wait 1000", // the mask
            "leave", "goto -2961.5 481.5 15.5", "wait 1000",
        }).ToArray();

        /// <summary>The drill: pushed up all along, its power held 11 s and let go 6 s to cool, nine times.</summary>
        private static IEnumerable<string> Drill()
        {
            yield return "hold MoveUpOnly";
            for (int i = 0; i < 9; i++)
            {
                yield return "hold Attack"; yield return "wait 11000";
                yield return "release Attack"; yield return "wait 6000";
            }
            yield return "release MoveUpOnly";
        }

        [Fact]
        public void FactoryBankVaultCctvDrillEscapeCargobob_HeistPassed_SetupsReset_BoardBackToTheStrands()
        {
            FleecaWorld.Fresh(scopeOut: true, kuruma: true);
            var lines = TestWorld.PlayWatched(IntoTheBank.Concat(new[] { "damage 7", "wait 1000", "goto -2952.3 484.3 15.9", "wait 500", "Context", "wait 5000" })
                .Concat(Drill()).Concat(new[]
                {
                    "wait 5000", "goto -2974.8 482.0 14.3", "wait 500", "enter", "wait 500", // out of the bank, into the Kuruma
                    "goto -2680 2464.8 27", "wait 1000", "goto -2695.24 2381.74 18.6", "wait 110000", // under the Cargobob
                    "goto -777.28 312.86 84.72", "wait 500", "Context", "wait 15000", // back into the apartment
                }).ToArray());

            Assert.Contains("cutscene started: mph_tut_fin_int", lines);
            Assert.Contains("scaleform APP_TRACKIFY.showHackingAppState(\"UNLOCKING\", true)", lines);
            Assert.Equal(4, lines.Count(l => l == "blip removed: Standard CCTV"));
            Assert.Equal(4, lines.Count(l => l == "sound: Drill_Pin_Break DLC_HEIST_FLEECA_SOUNDSET")); // three pins and the box
            Assert.DoesNotContain("sound: Drill_Jam DLC_HEIST_FLEECA_SOUNDSET", lines);
            Assert.Contains("cutscene started: mph_tut_ext", lines);
            int passed = lines.IndexOf("scaleform HEIST_CELEBRATION.ADD_MISSION_RESULT_TO_WALL(\"CELEB_HEIST\", \"HEIST\", \"PASSED\", \"\", true, true, true)");
            Assert.True(passed > 0);
            // the lobby's default, Easy (0.75x), paid and shown
            Assert.Contains("scaleform HUD21.SET_PLAYER_MP_CASH(0, 90000)", lines);
            Assert.Contains("scaleform HEIST_CELEBRATION.ADD_INCREMENTAL_CASH_WON_STEP(\"CELEB_HEIST\", \"SUMMARY\", 90000, 90000, \"TOTAL CASH EARNED\", \"\", \"\", \"\", 3, 3)", lines);
            int rp = lines.Select(l => Regex.Match(l, @"^scaleform HUD19\.SET_RANK_SCORES\(\d+, \d+, \d+, (\d+), \d+\)$")).Where(m => m.Success).Select(m => int.Parse(m.Groups[1].Value)).Last();
            Assert.InRange(rp, 9000, 11000);
            Assert.Contains(lines, l => l.StartsWith("scaleform HEIST_CELEBRATION.ADD_REP_POINTS_AND_RANK_BAR_TO_WALL(\"CELEB_HEIST\", " + rp + ", "));
            // the bar cutscene and the stat wall after the celebration, and the render phases paused for them resumed
            int bar = lines.IndexOf("cutscene started: mph_fin_cel_bar");
            Assert.True(bar > passed);
            Assert.Contains("scaleform HEIST_CELEBRATION.ADD_MISSION_RESULT_TO_WALL(\"CELEB_HEIST\", \"THE FLEECA JOB\", \"COMPLETE\", \"\", true, true, true)", lines.Skip(bar));
            Assert.True(GTA.Native.Function.Call<bool>(GTA.Native.Hash.GET_TOGGLE_PAUSED_RENDERPHASES_STATUS));
            Assert.Equal(new[] { "test: mission FleecaFinale", "test: mission none" }, lines.Where(l => l.StartsWith("test: mission ")));
            Assert.Contains("test: blips left: none", lines);
            Assert.False(TestWorld.Saved("TheFleecaJob", "ScopeOut", true));
            Assert.False(TestWorld.Saved("TheFleecaJob", "Kuruma", true));
            Assert.Equal(69, TestWorld.Saved("Profile", "State", 0));
            Assert.Contains("scaleform HEIST_MP.SHOW_STRANDBOARD()", lines.Skip(bar));
        }

        [Fact]
        public void TheCctvStage_WaitsForEveryCamera()
        {
            FleecaWorld.Fresh(scopeOut: true, kuruma: true);
            var lines = TestWorld.PlayWatched(IntoTheBank.Concat(new[] { "damage 6", "wait 3000" }).ToArray()); // three of the four cameras

            Assert.Contains("subtitle: Take out the ~r~CCTV.", lines);
            Assert.DoesNotContain(lines, l => l.StartsWith("blip added: Standard Safety Deposit Box"));
            Assert.Equal("test: mission FleecaFinale", lines.Last(l => l.StartsWith("test: mission ")));
        }
    }
}
