/*
 * Plays the Gooch Avisa setup (save Progress 1) through GoochWorld's start input and checks the
 * order of its steps. The full run turns all three valves, waits out the sinking barge, drives the
 * Avisa to the drop and returns to the launcher, where Progress must read 2 both in memory and in
 * the save file. The other tests stop early to show that two valves don't break the barge and that
 * reaching the drop on foot doesn't count.
 */
using System.Linq;
using GTA;
using LosSantosHeists.GlobalScripts;
using Xunit;

namespace LosSantosHeists.Tests.Gooch
{
    /// <summary>Setup: Avisa (Progress 1), started from GoochLauncher.</summary>
    public class AvisaTests
    {
        [Fact]
        public void Avisa_PlaysToItsEnd()
        {
            GoochWorld.Fresh(1);
            // It is registered before Play because its hooks fire as the lines are printed during
            // the run.
            var end = GoochWorld.WatchEnd("PREP WORK COMPLETE", "Finale: The Yeti Raid");

            // Each valve wait of 7000 ms covers the turn, and the 270000 ms wait covers the barge
            // sinking before the Avisa can be boarded.
            var lines = GoochWorld.Play(
                "wait 11000",                                       // the opening shard
                "goto -2832.32 -2227.8 2.35", "wait 500",           // the barge
                "goto -2809.15 -2231.3 2.35", "Context", "wait 7000", // turn each valve (ValveTurn)
                "goto -2812.4 -2216.58 2.35", "Context", "wait 7000",
                "goto -2835.53 -2235.92 2.35", "Context", "wait 7000",
                "wait 6000", "wait 270000",                         // the valves break, the barge sinks
                "goto -2826.46 -2227.76 6.45", "enter", "wait 500", // the Avisa
                "Context", "wait 7000",                             // skip the trip
                "goto -1223.83 -947.35 0", "wait 11500",            // deliver it: the closing shard
                "leave", "goto 428.07 -975.27 29.8", "wait 1000");  // back at the launcher

            Assert.Contains(lines, l => l.Contains("SHOW_SHARD_MIDSIZED_MESSAGE(\"PREP WORK COMPLETE\", \"You acquired the Avisa for the Raid.\""));
            GoochWorld.AssertEnded(end, lines);
            // Both the in-memory stat and the saved value must advance from 1 to 2.
            Assert.Equal(2, GlobalStats.GoochEnterprisesProgress);
            Assert.Equal(2, GoochWorld.SavedProgress);
        }

        [Fact]
        public void Barge_BreaksOnlyOnceEveryValveIsTurned()
        {
            GoochWorld.Fresh(1);

            var lines = GoochWorld.Play("wait 11000", "goto -2832.32 -2227.8 2.35", "wait 500",
                "goto -2809.15 -2231.3 2.35", "Context", "wait 7000",
                "goto -2812.4 -2216.58 2.35", "Context", "wait 12000"); // two of the three

            // Only lines before the stop-score music count, so the blips removed at cleanup don't
            // inflate the two removed by the turned valves.
            Assert.Equal(2, lines.TakeWhile(l => l != "music: GTA_ONLINE_STOP_SCORE").Count(l => l == "blip removed: Standard Oil Wellhead")); // before the cleanup
            Assert.DoesNotContain(lines, l => l.StartsWith("explosion: Steam"));
            Assert.DoesNotContain("subtitle: Wait for the barge to sink.", lines);
        }

        [Fact]
        public void Delivery_CountsTheAvisaNotThePlayer()
        {
            GoochWorld.Fresh(1);

            // The player leaves the Avisa at the barge and walks to the drop, so the delivery must
            // not fire.
            var lines = GoochWorld.Play("wait 11000", "goto -2832.32 -2227.8 2.35", "wait 500",
                "goto -2809.15 -2231.3 2.35", "Context", "wait 7000",
                "goto -2812.4 -2216.58 2.35", "Context", "wait 7000",
                "goto -2835.53 -2235.92 2.35", "Context", "wait 7000", "wait 276000",
                "goto -1223.83 -947.35 0", "wait 12000");           // the drop on foot

            Assert.Contains("subtitle: Steal the ~b~Avisa.", lines);
            Assert.DoesNotContain(lines, l => l.Contains("\"PREP WORK COMPLETE\""));
            // Progress stays at 1, so nothing was saved.
            Assert.Equal(1, GoochWorld.SavedProgress);
        }
    }
}
