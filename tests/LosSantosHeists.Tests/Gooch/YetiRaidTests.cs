using System.Linq;
using GTA;
using LosSantosHeists.GlobalScripts;
using Xunit;

namespace LosSantosHeists.Tests.Gooch
{
    /// <summary>Finale: The Yeti Raid (Progress 2), started from GoochLauncher. It has no fail path.</summary>
    public class YetiRaidTests
    {
        /// <summary>The opening shard, Paleto Cove, the Avisa under the Kosatka and into its moonpool.</summary>
        private static readonly string[] IntoTheSub =
        {
            "wait 11000",
            "goto -962.39 5614.51 0", "wait 500", "enter", "wait 500",
            "goto -1207.91 7064.27 -20", "wait 500", "Context", "wait 10000",
        };

        /// <summary>Cut the first sealed door (SubDoor): the engine room.</summary>
        private static readonly string[] FirstDoor = { "goto 1562.26 426.73 -55.99", "wait 500", "Context", "wait 7000" };

        /// <summary>From the engine room to the chair: the consoles wrecked, the last door cut, the Yeti killed and
        /// searched, the control codes overridden (the progress bar); the player is put into the Kosatka.</summary>
        private static readonly string[] ToTheKosatka =
        {
            "goto 1563.56 422.73 -56", "wait 500", "Context", "wait 7000",
            "goto 1561.2 438.5 -54", "wait 500", "damage 5", "wait 500",
            "goto 1563.9 403.33 -49.55", "wait 500", "Context", "wait 7000",
            "goto 1561.16 385.55 -50.67", "wait 500",
            "goto 1559.5 388.2 -49.69", "kill 2", "wait 500", "Context", "wait 500",
            "goto 1559.42 381.4 -50.14", "wait 500", "Context", "wait 62000",
        };

        private static string[] Input(params string[][] parts) => parts.SelectMany(p => p).ToArray();

        [Fact]
        public void YetiRaid_PlaysToItsEnd()
        {
            GoochWorld.Fresh(2);
            var end = GoochWorld.WatchEnd("RAID FINALE PASSED", "Setup: Blow Torches");

            var lines = GoochWorld.Play(Input(IntoTheSub, FirstDoor, ToTheKosatka, new[]
            {
                "goto -564.76 6408.94 1.67", "wait 40000",             // beach the sub: the cutscene
                "goto 1561.6 412.5 -50.34", "enter", "wait 500", "Attack", "wait 6000", // the Yeti's car out of the sub
                "goto -193.9 6268.27 30.51", "wait 11500",             // the Gooch garage: the closing shard
                "leave", "goto 428.07 -975.27 29.8", "wait 1000",      // back at the launcher
            }));

            Assert.Contains(lines, l => l.Contains("SHOW_SHARD_MIDSIZED_MESSAGE(\"RAID FINALE PASSED\", \"You earned LSH$250000 and 5000 XP.\""));
            Assert.Contains("scaleform HUD21.SET_PLAYER_MP_CASH(0, 250000)", lines);
            Assert.Contains("scaleform HUD19.SET_RANK_SCORES(3800, 6100, 3800, 5000, 4)", lines);
            GoochWorld.AssertEnded(end, lines);
            Assert.Equal(0, GlobalStats.GoochEnterprisesProgress);
            Assert.Equal(0, GoochWorld.SavedProgress);
        }

        [Fact]
        public void EngineRoom_OpensOnlyThroughTheFirstSealedDoor()
        {
            GoochWorld.Fresh(2);

            var lines = GoochWorld.Play(Input(IntoTheSub, new[] { "goto 1563.56 422.73 -56", "wait 500", "Context", "wait 7000" }));

            Assert.Contains("blip removed: Standard Sub Door", lines); // that door is cut
            Assert.DoesNotContain("notification: You got access to the engine room.", lines);
        }

        [Fact]
        public void NavigationSystems_NeedAllThreeConsolesWrecked()
        {
            GoochWorld.Fresh(2);

            var lines = GoochWorld.Play(Input(IntoTheSub, FirstDoor, new[] { "goto 1561.17 439.3 -53.86", "damage 1", "wait 2000" })); // one console

            var played = lines.TakeWhile(l => l != "music: GTA_ONLINE_STOP_SCORE").ToList(); // before the cleanup
            Assert.Single(played, "blip removed: TurretStation");
            Assert.DoesNotContain("blip added: Standard at 1561.16 385.55 -50.67", played); // the bridge
        }

        [Fact]
        public void Kosatka_PutsThePlayerBackAtTheHelm()
        {
            GoochWorld.Fresh(2);

            var lines = GoochWorld.Play(Input(IntoTheSub, FirstDoor, ToTheKosatka, new[] { "leave", "wait 500", "goto -564.76 6408.94 1.67", "wait 1000" }));

            Assert.Contains("cutscene started: xm4_rob_sub_mcs1", lines); // the sub, not only the player, reached the beach
        }
    }
}
