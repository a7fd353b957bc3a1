using System.Linq;
using Xunit;

namespace LosSantosHeists.Tests.Fleeca
{
    /// <summary>Job 1: the scope out, started from the planning board's Fleeca strand (its first slot), with its cutscene.</summary>
    public class ScopeOutTests
    {
        /// <summary>From the board to the scope out's first stage: the player is outside the apartment, by Lester and his car.</summary>
        private static readonly string[] ToLester = FleecaWorld.ToTheBoard.Concat(FleecaWorld.Confirm).Concat(new[] { "wait 25000" }).ToArray();

        /// <summary>Into Lester's car, to the Fleeca bank (the CCTV views play), back in the car after them.</summary>
        private static readonly string[] ThroughTheBank = { "goto -775.3 293.05 85.2", "wait 500", "enter", "wait 6000", "goto -2974.8 482.0 14.3", "wait 40000" };

        [Fact]
        public void BankFactoryGranger_ToTheGarage_ScopeOutSaved_MidCutscene_BoardShowsTheNextSetup()
        {
            FleecaWorld.Fresh(scopeOut: false, kuruma: false);
            var lines = TestWorld.PlayWatched(ToLester.Concat(ThroughTheBank).Concat(new[]
            {
                "goto 710.1 -979.1 23.1", "wait 2000", // the factory: Lester and Paige get in the Granger
                "leave", "goto 716.75 -989.83 23.07", "wait 500", "enter", "wait 2000",
                "goto -796.1 311.8 84.7", "wait 50000", // the garage
            }).ToArray());

            Assert.Contains("cutscene started: mph_tut_int", lines);
            Assert.Contains("scaleform SECURITY_CAM.SET_DETAILS(\"CAM: 06\")", lines); // the CCTV views at the bank
            Assert.Equal(new[] { "test: mission FleecaScopeOut", "test: mission none" }, lines.Where(l => l.StartsWith("test: mission ")));
            Assert.Contains("test: blips left: none", lines);
            Assert.True(TestWorld.Saved("TheFleecaJob", "ScopeOut", false));
            int mid = lines.IndexOf("cutscene started: mph_tut_mid");
            Assert.True(mid > 0);
            // the board, after the cutscene's first 29 s: the scope out done (0), the Kuruma setup next (-1)
            int board = lines.IndexOf("scaleform HEIST_MP.ADD_PLANNING_SLOT(0, \"mpheist_scopeout\", \"Fleeca Job - Scope Out\", \"mpheist_scopeout\", \"\", \"\", \"\", \"\", \"\", 0, true, false, false)", mid);
            Assert.True(board > mid);
            Assert.Contains("scaleform HEIST_MP.ADD_PLANNING_SLOT(1, \"mpheist_kuruma\", \"Fleeca Job - Kuruma\", \"mpheist_kuruma\", \"\", \"\", \"\", \"\", \"\", -1, true, false, false)", lines.Skip(board));
        }

        [Theory]
        [InlineData("Lester died", new[] { "kill 20" })]
        [InlineData("Lester's car was destroyed", new[] { "destroy 20" })]
        // Paige dies waiting at the factory while Lester is left at the bank in his car; it fails once the crew reaches her
        [InlineData("Paige died", new[] { "goto -775.3 293.05 85.2", "wait 500", "enter", "wait 6000", "goto -2974.8 482.0 14.3", "wait 40000",
            "leave", "goto 730 -988.78 24.1", "wait 200", "kill 6", "goto -2973.61 482.18 14.82", "wait 200", "enter", "wait 200", "goto 710.1 -979.1 23.1" })]
        public void AMemberOfTheCrewDies_OrLestersCarIsDestroyed_ScopeOutFailed(string why, string[] input)
        {
            FleecaWorld.Fresh(scopeOut: false, kuruma: false);
            var lines = TestWorld.PlayWatched(ToLester.Concat(input).Concat(new[] { "wait 30000" }).ToArray());

            Assert.Contains("scaleform HEIST_CELEBRATION.ADD_MISSION_RESULT_TO_WALL(\"CELEB_HEIST\", \"THE FLEECA JOB - SCOPE OUT\", \"SCOPE OUT FAILED\", \"" + why + "\", true, true, true)", lines);
            Assert.Equal(new[] { "test: mission FleecaScopeOut", "test: mission none" }, lines.Where(l => l.StartsWith("test: mission ")));
            Assert.Contains("test: blips left: none", lines);
            Assert.False(TestWorld.Saved("TheFleecaJob", "ScopeOut", false));
        }
    }
}
