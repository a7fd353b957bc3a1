using LosSantosHeists.GlobalScripts;
using LosSantosHeists.Xmas;
using Xunit;

namespace LosSantosHeists.Tests.ModStart
{
    /// <summary>Job 7: the Gooch launcher starts the mission named by TheGoochEnterprises/Progress, and the mission
    /// brings the snow. (Job 8, MissionController ticking the mission until it cleans up after itself: the Gooch tests.)</summary>
    public class GoochAndMissionTests
    {
        [Fact]
        public void GoochLauncher_StartsTheMissionOfTheSavedProgress()
        {
            TestWorld.Fresh();
            TestWorld.SavedCharacter();
            TestWorld.SaveData("[Intro]", "HeistIntroComplete=False", "[TheGoochEnterprises]", "Progress=1");
            string before = "?", after = null;
            bool snow = false;
            var lines = ModWorld.Play(new (int, System.Action)[]
            {
                (4400, () => before = MissionController.CurrentMission?.GetType().Name),
                (5000, () => { after = MissionController.CurrentMission?.GetType().Name; snow = XmasSnow.Enabled; }),
            }, "wait 3000", "goto 428.07 -975.27 29.8", "wait 1500", "Context", "wait 1000");

            Assert.Contains("help: Press ~INPUT_CONTEXT~ to start Setup: Avisa.", lines);
            Assert.Contains("blip added: Standard at 428.07 -975.27 29.8", lines);
            Assert.Null(before);
            Assert.Equal("SetupAvisa", after);
            Assert.True(snow);
        }
    }
}
