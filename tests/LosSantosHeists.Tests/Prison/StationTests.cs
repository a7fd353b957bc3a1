/*
 * End-to-end script tests of the Station setup's two variants, each fixed by the random value
 * given to PrisonWorld.Fresh. Every test starts from the board with PrisonWorld.FromBoard and
 * appends command strings such as goto, wait, enter, destroy and damage. TestWorld.PlayWatched
 * replays them and returns the watched log as a list. The assertions find the mission's start and
 * clear markers in that list. Between those markers they check the objectives, cutscenes,
 * celebration wall, cash and RP payouts, and saved progress.
 */
using System.Linq;
using Xunit;

namespace LosSantosHeists.Tests.Prison
{
    /// <summary>Job 3, Station (board slot 16; GET_RANDOM_INT_IN_RANGE(1, 3) picks the variant): variant 1 the police cruiser
    /// and the bus schedule, variant 2 the cargo ship and the Casco.</summary>
    public class StationTests
    {
        /// <summary>
        /// Eight commands, each a move or action followed by a wait. The failure theory takes a
        /// prefix of this list to leave the player at a chosen point.
        /// </summary>
        private static readonly string[] ToTheCasco =
        {
            "goto 962.9 -2909.5 4.9", "wait 1000",   // at the cargo ship
            "goto 873 -2878 18.4", "wait 500",       // at the container
            "damage 3", "wait 40000",                // the lock shot off: the doors open, the cutscene puts the player in the Casco
            "goto 900 -2878 18.4", "wait 1000",      // out of the container
        };

        [Fact]
        public void Variant1_FromTheBoard_TheScheduleTakenAndTheCruiserDestroyed_PassesTheSetup()
        {
            PrisonWorld.Fresh(random: 1);
            var lines = TestWorld.PlayWatched(PrisonWorld.FromBoard(2, 25000).Concat(new[]
            {
                "vehicle Police3", "enter", "goto 408.05 -979.62 28.29", "wait 1000",      // a cop car to the police station
                "leave", "goto 438.03 -995.68 30.6", "wait 500", "Context", "wait 4000",   // the schedule grabbed
                "goto 408.05 -979.62 28.29", "enter", "wait 1000",
                "goto 1112.98 -1236.15 19.63", "wait 500", "destroy 5", "wait 500",        // the cruiser burnt under the underpass
                "leave", "goto -777.28 312.86 84.72", "wait 60000",                         // the schedule to the apartment
            }));

            // start is the mission's first marker and end the first clear marker. The pass must
            // fall between them.
            int start = lines.IndexOf("test: mission PrisonStationSetupVar1"), end = lines.IndexOf("test: mission none");
            Assert.True(start >= 0 && end > start);
            Assert.Contains("subtitle: Destroy the ~r~Police Cruiser.", lines);
            Assert.Contains("cutscene started: mph_pri_sta_ext", lines);
            Assert.Contains(lines, l => l.Contains("ADD_MISSION_RESULT_TO_WALL(\"CELEB_HEIST\", \"SETUP\", \"PASSED\""));
            // Variant 1 pays 5000 cash, and a rank line must carry 2000 among its scores.
            Assert.Contains("scaleform HUD21.SET_PLAYER_MP_CASH(0, 5000)", lines);
            Assert.Contains(lines, l => l.StartsWith("scaleform HUD19.SET_RANK_SCORES(") && l.Contains(", 2000, "));
            Assert.True(TestWorld.Saved("ThePrisonBreak", "StationSetup", false));
            // The line just before the mission clears reports the blips still on the map, and none
            // may remain.
            Assert.Equal("test: blips left: none", lines[end - 1]);
        }

        [Fact]
        public void Variant1_OnlyAPoliceCruiserGetsIntoTheStation()
        {
            PrisonWorld.Fresh(random: 1);
            // A Kuruma2 driven to the station entrance instead of a police car.
            var lines = TestWorld.PlayWatched(PrisonWorld.FromBoard(2, 25000).Concat(new[]
            {
                "vehicle Kuruma2", "enter", "goto 408.05 -979.62 28.29", "wait 2000",
            }));

            // Only the help text may appear. No checkpoint sound and no schedule objective may
            // follow, so the car is turned away before the station step begins.
            Assert.Contains("help: You can't enter the Police Station without a cop car. TIP: Steal one by getting a Wanted Level.", lines);
            Assert.DoesNotContain("sound: CHECKPOINT_PERFECT HUD_MINI_GAME_SOUNDSET", lines);
            Assert.DoesNotContain("subtitle: Steal the ~g~prison bus schedule.", lines);
        }

        [Fact]
        public void Variant2_FromTheBoard_TheCascoDelivered_PassesTheSetup()
        {
            PrisonWorld.Fresh(random: 2);
            var lines = TestWorld.PlayWatched(PrisonWorld.FromBoard(2, 25000).Concat(ToTheCasco)
                .Concat(new[] { "goto 2051.79 3191.55 44.2", "wait 60000" }));

            int start = lines.IndexOf("test: mission PrisonStationSetupVar2"), end = lines.IndexOf("test: mission none");
            Assert.True(start >= 0 && end > start);
            Assert.Contains("cutscene started: mph_pri_sta_mcs1", lines);
            Assert.Contains("cutscene started: mph_pri_sta_mcs2", lines);
            Assert.Contains(lines, l => l.Contains("ADD_MISSION_RESULT_TO_WALL(\"CELEB_HEIST\", \"SETUP\", \"PASSED\""));
            // Variant 2 pays more than variant 1: 8000 cash and 5000 RP.
            Assert.Contains("scaleform HUD21.SET_PLAYER_MP_CASH(0, 8000)", lines);
            Assert.Contains(lines, l => l.StartsWith("scaleform HUD19.SET_RANK_SCORES(") && l.Contains(", 5000, "));
            Assert.True(TestWorld.Saved("ThePrisonBreak", "StationSetup", false));
            Assert.Equal("test: blips left: none", lines[end - 1]);
        }

        /// <summary>
        /// cascoSteps is how many ToTheCasco commands run first. With 0, the player dies at the
        /// ship. With 8, the whole sequence runs and the Casco is destroyed after leaving the
        /// container. With 6, play stops after the lock is shot and the 40 s wait, before the move
        /// out.
        /// </summary>
        [Theory]
        [InlineData("You ran out of lives.", 0, "goto 962.9 -2909.5 4.9", "wait 500", "die", "wait 35000")]
        [InlineData("You destroyed the Casco.", 8, "destroy 5", "wait 30000")]
        [InlineData("You destroyed the Casco.", 6, "destroy 5", "wait 30000")] // still in the container
        public void Variant2_ThePlayerDeadOrTheCascoDestroyed_PaysTheConsolation_AndStartsAgainAtThePort(string why, int cascoSteps, params string[] input)
        {
            PrisonWorld.Fresh(random: 2);
            var lines = TestWorld.PlayWatched(PrisonWorld.FromBoard(2, 25000).Concat(ToTheCasco.Take(cascoSteps)).Concat(input));

            int start = lines.IndexOf("test: mission PrisonStationSetupVar2");
            // The failure line must carry the reason given by the case.
            int failed = lines.FindIndex(l => l.Contains("ADD_MISSION_RESULT_TO_WALL(\"CELEB_HEIST\", \"SETUP\", \"FAILED\", \"" + why + "\""));
            Assert.True(start >= 0 && failed > start);
            // A failed attempt still pays a 500 cash consolation.
            Assert.Contains("scaleform HUD21.SET_PLAYER_MP_CASH(0, 500)", lines);
            // cleared before the results, the current mission again after them: the ship's blip again
            int again = lines.IndexOf("test: mission PrisonStationSetupVar2", failed);
            // The mission clears after its start and starts again after the failure. The second
            // start marker must therefore lie past that clear.
            Assert.True(again > lines.IndexOf("test: mission none", start) && lines.IndexOf("test: mission none", start) > start);
            // Only lines after the restart are searched, so this proves the cargo ship is marked
            // again.
            Assert.Contains("blip added: Standard at 962.89 -2909.47 4.92", lines.Skip(again));
            Assert.False(TestWorld.Saved("ThePrisonBreak", "StationSetup", true));
        }
    }
}
