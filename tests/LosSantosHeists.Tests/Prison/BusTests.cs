/*
 * Each test calls PrisonWorld.Fresh with random: 1 and FromBoard(1, 25000), then plays the bus
 * inputs. The assertions search the watched output lines. The "test: mission" lines bracket the
 * mission, so comparing their indexes with other lines checks the order of events. The three cases
 * are a pass, a failure by destroying the bus, and a drop-off made while still wanted.
 */
using System.Linq;
using Xunit;

namespace LosSantosHeists.Tests.Prison
{
    /// <summary>Job 2, Bus (board slot 15): steal the prison bus from its escort, lose the cops, store it near Sandy Shores.</summary>
    public class BusTests
    {
        /// <summary>
        /// Shared by the pass test and the drop-off test. The destroy test only goes to the bus and
        /// never boards it.
        /// </summary>
        private static readonly string[] IntoTheBus =
        {
            "goto 1926.5 2603.3 45.4", "wait 500",   // at the bus: it sets off
            "kill 5", "enter", "wait 500",           // its driver shot, the player at the wheel: three stars
        };

        [Fact]
        public void FromTheBoard_TheBusStoredWithTheCopsLost_PassesTheSetup()
        {
            PrisonWorld.Fresh(random: 1);
            var lines = TestWorld.PlayWatched(PrisonWorld.FromBoard(1, 25000).Concat(IntoTheBus)
                .Concat(new[] { "lose", "wait 500", "goto 2056.19 3179.80 44.19", "wait 60000" }));

            // end is the first "mission none" line. end > start proves the bus setup became
            // current and later finished.
            int start = lines.IndexOf("test: mission PrisonBusSetup"), end = lines.IndexOf("test: mission none");
            Assert.True(start >= 0 && end > start);
            Assert.Contains("subtitle: Lose the Cops.", lines);
            Assert.Contains("cutscene started: mph_pri_bus_ext", lines);
            Assert.Contains(lines, l => l.Contains("ADD_MISSION_RESULT_TO_WALL(\"CELEB_HEIST\", \"SETUP\", \"PASSED\""));
            // The pass pays 8000 to the bank, and a rank-score line carries 5000.
            Assert.Contains("scaleform HUD21.SET_PLAYER_MP_CASH(0, 8000)", lines);
            Assert.Contains(lines, l => l.StartsWith("scaleform HUD19.SET_RANK_SCORES(") && l.Contains(", 5000, "));
            Assert.True(TestWorld.Saved("ThePrisonBreak", "BusSetup", false));
            // The line just before the mission ends lists the blips left. "none" means the setup
            // removed all of its blips before it cleared.
            Assert.Equal("test: blips left: none", lines[end - 1]);
        }

        [Fact]
        public void TheBusDestroyed_PaysTheConsolation_AndStartsTheSetupAgain()
        {
            PrisonWorld.Fresh(random: 1);
            var lines = TestWorld.PlayWatched(PrisonWorld.FromBoard(1, 25000).Concat(new[] { "goto 1926.5 2603.3 45.4", "wait 500", "destroy 5", "wait 25000" }));

            // failed must come after the mission start, so the failure belongs to this setup.
            int failed = lines.FindIndex(l => l.Contains("ADD_MISSION_RESULT_TO_WALL(\"CELEB_HEIST\", \"SETUP\", \"FAILED\""));
            Assert.True(failed > lines.IndexOf("test: mission PrisonBusSetup"));
            Assert.Contains("scaleform HUD21.SET_PLAYER_MP_CASH(0, 500)", lines);
            // the bus and its escort again, and the mission still the current one
            Assert.Contains("blip added: Standard Prison Bus at 1926.49 2603.27 45.36", lines.Skip(failed));
            Assert.DoesNotContain("test: mission none", lines);
            // After a failure the BusSetup flag must still read false.
            Assert.False(TestWorld.Saved("ThePrisonBreak", "BusSetup", true));
        }

        [Fact]
        public void TheDropOff_CountsOnlyOnceTheCopsAreLost()
        {
            PrisonWorld.Fresh(random: 1);
            // No "lose" before reaching the drop-off, so the player arrives still wanted.
            var lines = TestWorld.PlayWatched(PrisonWorld.FromBoard(1, 25000).Concat(IntoTheBus)
                .Concat(new[] { "goto 2056.19 3179.80 44.19", "wait 5000" }));

            Assert.Contains("subtitle: Lose the Cops.", lines);
            Assert.DoesNotContain("cutscene started: mph_pri_bus_ext", lines);
            Assert.DoesNotContain("test: mission none", lines);
        }
    }
}
