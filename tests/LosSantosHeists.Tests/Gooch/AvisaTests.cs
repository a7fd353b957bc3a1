using GTA;
using LosSantosHeists.GlobalScripts;
using LosSantosHeists.Xmas;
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
            var end = GoochWorld.WatchEnd("PREP WORK COMPLETE", "Finale: The Yeti Raid");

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
            Assert.Equal(2, GlobalStats.GoochEnterprisesProgress);
            Assert.Equal(2, GoochWorld.SavedProgress);
        }
    }
}
