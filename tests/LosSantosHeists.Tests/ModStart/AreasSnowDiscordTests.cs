using System.Linq;
using GTA;
using GTA.Native;
using LosSantosHeists.GlobalScripts;
using Xunit;

namespace LosSantosHeists.Tests.ModStart
{
    /// <summary>Job 9: the restricted areas lifted by the missions and restored when the scripts end;
    /// the Discord presence following the player's state. (The snow: GoochAndMissionTests; the presence in the apartment: ApartmentTests.)</summary>
    public class AreasSnowDiscordTests
    {
        private static bool Running(string script) => Function.Call<bool>(Hash.HAS_SCRIPT_LOADED, script);

        [Fact]
        public void AirportRestrictions_AreLiftedByThePlaneSetup_AndRestoredAtTheEnd()
        {
            TestWorld.Fresh();
            TestWorld.SavedCharacter();
            bool during = true;
            ModWorld.Play(new (int, System.Action)[]
            {
                (3000, () => { Function.Call(Hash.REQUEST_SCRIPT, "re_lossantosintl"); MissionController.CurrentMission = new ThePrisonBreakHeist.Setups.PrisonPlaneSetup(); }),
                (3500, () => during = Running("re_lossantosintl")),
            }, "wait 4000");

            Assert.False(during);
            Assert.True(new[] { "re_lossantosintl", "re_prison", "re_prisonerlift", "am_prison", "re_armybase" }.All(Running));
        }

        [Fact]
        public void DiscordPresence_FollowsThePlayer_FreemodeThenOnAJob()
        {
            TestWorld.Fresh();
            TestWorld.SavedCharacter();
            string freemode = null, onJob = null;
            string State() => GlobalScriptController._scripts.OfType<DiscordRichPresense>().First().Client.CurrentPresence.State;
            // the presence is set once the mission's opening shard (10 s, blocking the global scripts) is over
            ModWorld.Play(new (int, System.Action)[] { (3500, () => freemode = State()), (16000, () => onJob = State()) },
                "wait 3000", "goto 428.07 -975.27 29.8", "wait 1000", "Context", "wait 13000");

            Assert.Equal("Freemode", freemode);
            Assert.Equal("On Job: The Yeti Raid - Blow Torches", onJob);
        }
    }
}
