/*
 * Each test starts from TestWorld.Fresh, plays one long wait through ModWorld.Play, and uses
 * RecordScripts to snapshot the names of the registered global scripts. It then checks saved
 * values and output lines. The three cases are a first start with no save data, a start with one
 * content pack removed, and a start with a saved character and saved data.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GTA;
using LosSantosHeists.GlobalScripts;
using Xunit;

namespace LosSantosHeists.Tests.ModStart
{
    /// <summary>Job 1: Startup's first tick checks the content packs, then loads or creates the save
    /// data, starts the creator or applies the saved character, and registers the global scripts.</summary>
    public class BootTests
    {
        /// <summary>
        /// Static so the Hook lambda can assign it, which means it is shared by every test. Each
        /// test's action overwrites it, so the Null assertion in the missing-pack test relies on
        /// the action actually running and finding no script list.
        /// </summary>
        private static List<string> registered;

        /// <summary>
        /// Builds a timed Hook action. The null-conditional gives null instead of throwing while
        /// the controller has no script list.
        /// </summary>
        private static (int, System.Action) RecordScripts(int ms) =>
            (ms, () => registered = GlobalScriptController._scripts?.Select(s => s.GetType().Name).ToList());

        [Fact]
        public void AllPacks_WritesTheDefaults_StartsTheCreator_AndRunsTheGlobalScripts()
        {
            TestWorld.Fresh();
            var lines = ModWorld.Play(new[] { RecordScripts(4000) }, "wait 5000");

            // Checks order as well as membership: the names must appear exactly in this
            // registration order.
            Assert.Equal(new[] { "ProgressionHandler", "InteractionMenu", "MissionController", "GoochLauncher", "HeistIntroCutscene", "RestrictedAreas", "DiscordRichPresense", "XmasSnow" }, registered);
            Assert.False(TestWorld.Saved("Intro", "HeistIntroComplete", true));
            Assert.Equal(69, TestWorld.Saved("Profile", "State", 0));
            Assert.Equal(0, TestWorld.Saved("TheGoochEnterprises", "Progress", -1));
            Assert.Contains("loading: Loading Character Creator", lines);
            // ticked: the progression handler's HUDs and the intro's blip
            Assert.Contains("scaleform HUD21.SET_PLAYER_MP_CASH(0, 0)", lines);
            Assert.Contains("blip added: Standard at 709.98 -963.53 30.55", lines);
        }

        [Fact]
        public void APackMissing_ShowsTheWarning_AndNothingElseRuns()
        {
            TestWorld.Fresh();
            // With one pack removed, startup stops at the warning. No save file is written, no
            // scripts are registered and the creator never loads.
            StandIn.ContentPacks.Remove("mpchristmas2017");
            var lines = ModWorld.Play(new[] { RecordScripts(12000) }, "wait 13000");

            Assert.Contains("loading: Exiting Los Santos Heists", lines);
            // The popup text ends with the name of the missing pack.
            Assert.Contains(lines, l => l.StartsWith("scaleform POPUP_WARNING.SHOW_POPUP_WARNING(") && l.Contains("LSH: mpchristmas2017\""));
            Assert.Null(registered);
            Assert.False(File.Exists("scripts\\SaveData.ini"));
            Assert.DoesNotContain("loading: Loading Character Creator", lines);
        }

        [Fact]
        public void SavedCharacterAndData_AreReadBack()
        {
            TestWorld.Fresh();
            TestWorld.SavedCharacter();
            // Progress=2 must come back through GlobalStats. With the intro complete, Lester's
            // blip at 709.98 -963.53 is not added, and a blip at the Eclipse Towers door used by
            // ToTheBoard appears instead.
            TestWorld.SaveData("[Intro]", "HeistIntroComplete=True", "[EclipseTowers3]", "Owns=True", "[TheGoochEnterprises]", "Progress=2");
            var lines = ModWorld.Play(new[] { RecordScripts(4000) }, "wait 5000");

            Assert.DoesNotContain("loading: Loading Character Creator", lines);
            Assert.Equal(2, GlobalStats.GoochEnterprisesProgress);
            Assert.True(HeistIntroCutscene.IsComplete);
            Assert.DoesNotContain("blip added: Standard at 709.98 -963.53 30.55", lines);
            Assert.Contains(lines, l => l.StartsWith("blip added:") && l.EndsWith("at -777.28 312.86 84.72"));
            // The same eight scripts as on a first start.
            Assert.Equal(8, registered.Count);
        }
    }
}
