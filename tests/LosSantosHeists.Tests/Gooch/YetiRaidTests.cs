using System.Linq;
using GTA;
using LosSantosHeists.GlobalScripts;
using Xunit;

namespace LosSantosHeists.Tests.Gooch
{
    /// <summary>Finale: The Yeti Raid (Progress 2), started from GoochLauncher.</summary>
    public class YetiRaidTests
    {
        [Fact]
        public void YetiRaid_PlaysToItsEnd()
        {
            GoochWorld.Fresh(2);
            var end = GoochWorld.WatchEnd("RAID FINALE PASSED", "Setup: Blow Torches");

            var lines = GoochWorld.Play(
                "wait 11000",                                          // the opening shard
                "goto -962.39 5614.51 0", "wait 500", "enter", "wait 500", // Paleto Cove: the Avisa
                "goto -1207.91 7064.27 -20", "wait 500", "Context", "wait 10000", // under the Kosatka: into its moonpool
                "goto 1562.26 426.73 -55.99", "wait 500", "Context", "wait 7000", // cut the sealed doors (SubDoor)
                "goto 1563.56 422.73 -56", "wait 500", "Context", "wait 7000",
                "goto 1561.2 438.5 -54", "wait 500", "damage 5", "wait 500", // the engine room: wreck the three consoles
                "goto 1563.9 403.33 -49.55", "wait 500", "Context", "wait 7000",
                "goto 1561.16 385.55 -50.67", "wait 500",              // the bridge: the Yeti
                "goto 1559.5 388.2 -49.69", "kill 2", "wait 500", "Context", "wait 500", // kill him, search him
                "goto 1559.42 381.4 -50.14", "wait 500", "Context", "wait 62000", // the chair: override the codes
                "goto -564.76 6408.94 1.67", "wait 40000",             // beach the sub: the cutscene
                "goto 1561.6 412.5 -50.34", "enter", "wait 500", "Attack", "wait 6000", // the Yeti's car out of the sub
                "goto -193.9 6268.27 30.51", "wait 11500",             // the Gooch garage: the closing shard
                "leave", "goto 428.07 -975.27 29.8", "wait 1000");     // back at the launcher

            Assert.Contains(lines, l => l.Contains("SHOW_SHARD_MIDSIZED_MESSAGE(\"RAID FINALE PASSED\", \"You earned LSH$250000 and 5000 XP.\""));
            Assert.Contains("scaleform HUD21.SET_PLAYER_MP_CASH(0, 250000)", lines);
            Assert.Contains(lines, l => l.StartsWith("scaleform HUD19.SET_RANK_SCORES(") && l.Contains(", 5000, "));
            GoochWorld.AssertEnded(end, lines);
            Assert.Equal(0, GlobalStats.GoochEnterprisesProgress);
            Assert.Equal(0, GoochWorld.SavedProgress);
        }
    }
}
