using System.Linq;
using GTA;
using LosSantosHeists.GlobalScripts;
using LosSantosHeists.Xmas;
using Xunit;

namespace LosSantosHeists.Tests.ModStart
{
    /// <summary>Job 7: the Gooch launcher starts the mission named by TheGoochEnterprises/Progress.
    /// Job 8: MissionController ticks the current mission until it cleans up after itself.</summary>
    public class GoochAndMissionTests
    {
        [Fact]
        public void GoochLauncher_StartsTheMissionOfTheSavedProgress()
        {
            TestWorld.Fresh();
            TestWorld.SavedCharacter();
            TestWorld.SaveData("[Intro]", "HeistIntroComplete=False", "[TheGoochEnterprises]", "Progress=1");
            string before = "?", after = null;
            var lines = ModWorld.Play(new (int, System.Action)[]
            {
                (4400, () => before = MissionController.CurrentMission?.GetType().Name),
                (5000, () => after = MissionController.CurrentMission?.GetType().Name),
            }, "wait 3000", "goto 428.07 -975.27 29.8", "wait 1500", "Context", "wait 1000");

            Assert.Contains("help: Press ~INPUT_CONTEXT~ to start Setup: Avisa.", lines);
            Assert.Contains("blip added: Standard at 428.07 -975.27 29.8", lines);
            Assert.Null(before);
            Assert.Equal("SetupAvisa", after);
        }

        [Fact]
        public void MissionController_TicksBlowTorchesToItsEnd_ThenItIsCleanedUp()
        {
            TestWorld.Fresh();
            TestWorld.SavedCharacter();
            StandIn.FixedRandom = 2; // the torch outside the building
            bool snowDuring = false;
            var lines = ModWorld.Play(new (int, System.Action)[]
            {
                (8000, () => snowDuring = XmasSnow.Enabled),
            }, "wait 3000", "vehicle Asea", "enter", "wait 500", "leave",                  // no snow: the grip as it is
                "goto 428.07 -975.27 29.8", "wait 1000", "Context", "wait 12000",
                "vehicle Granger", "enter", "wait 500", "leave",                                // the snow: the grip reduced
                "goto 75.15 -339.94 66.22", "wait 1000", "goto 84.19 -342.36 67.13", "wait 1000", "Context", "wait 1000",
                "lose", "goto 600 0 30", "wait 12000");

            Assert.Contains("scaleform MIDSIZED_MESSAGE.SHOW_SHARD_MIDSIZED_MESSAGE(\"PREP WORK: BLOW TORCHES\", \"Acquire a Blow Torch for the Raid.\", 2, false, true)", lines);
            Assert.Contains("notification: You collected the blow torch.", lines);
            Assert.Contains(lines, l => l.Contains("\"PREP WORK COMPLETE\""));
            Assert.True(snowDuring);
            Assert.Equal(new[] { "grip reduced: Granger" }, lines.Where(l => l.StartsWith("grip reduced: ")));
            Assert.False(XmasSnow.Enabled);
            Assert.Null(MissionController.CurrentMission);
            Assert.Equal(1, GlobalStats.GoochEnterprisesProgress);
            Assert.Equal(1, TestWorld.Saved("TheGoochEnterprises", "Progress", 0));
        }
    }
}
