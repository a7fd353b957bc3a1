/*
 * Each test resets the world, writes a saved character and save data, then plays
 * ModWorld.ToTheBoard followed by board and lobby inputs. Timed Hook actions read mod state
 * partway through, and the assertions search the output lines and the saved values. The shared
 * Save array has the intro complete, owns the apartment and sets Profile/State to 69. The Fleeca
 * test rewrites that state to 0 and adds Fleeca progress.
 */
using System.Linq;
using LosSantosHeists.Apartments;
using LosSantosHeists.GlobalScripts;
using Xunit;

namespace LosSantosHeists.Tests.ModStart
{
    /// <summary>Job 6: the planning board: a strand (saved as Profile/State), then a setup as the save data allows;
    /// the lobby opens, Confirm makes the mission MissionController.CurrentMission, Cancel leaves.</summary>
    public class BoardTests
    {
        /// <summary>
        /// INI-style save data: a bracketed section header, then its key=value lines. Choosing a
        /// strand on the board overwrites State=69. The prison path below expects 1 and the plain
        /// Accept path expects 0.
        /// </summary>
        private static readonly string[] Save = { "[Intro]", "HeistIntroComplete=True", "[Profile]", "State=69", "[EclipseTowers3]", "Owns=True", "Theme=1" };

        [Fact]
        public void PrisonStrand_ThenTheBusSetup_Confirm_MakesItTheCurrentMission()
        {
            TestWorld.Fresh();
            TestWorld.SavedCharacter();
            TestWorld.SaveData(Save);
            string mission = null;
            // The Hook runs this read on its first tick at or after 40000 ms, and it gives null if
            // there is no mission. The waits before the last one add up to 27800 ms (21300 in
            // ToTheBoard, then 500 and 6000), so the read falls inside the final 15000 ms wait.
            var lines = ModWorld.Play(new (int, System.Action)[] { (40000, () => mission = MissionController.CurrentMission?.GetType().Name) },
                ModWorld.ToTheBoard.Concat(new[] { "MoveUpOnly", "FrontendAccept", "wait 500", "MoveUpOnly", "FrontendAccept", "wait 6000", "FrontendDown", "FrontendAccept", "wait 15000" }).ToArray());

            Assert.Contains("help: HEIST_PRE_VIEW", lines);
            // Picking the strand with MoveUpOnly then FrontendAccept replaces the saved 69 with 1.
            Assert.Equal(1, TestWorld.Saved("Profile", "State", 69));
            // The header title names the setup the second MoveUpOnly and Accept selected.
            Assert.Contains(lines, l => l.StartsWith("scaleform FRONTEND_HEADER.SET_HEADER_TITLE(") && l.Contains("Prison Break - Bus"));
            Assert.Equal("PrisonBusSetup", mission);
            Assert.Contains("subtitle: Steal the ~d~Prison Bus.", lines);
        }

        [Fact]
        public void Lobby_Cancel_LeavesTheApartment_WithoutAMission()
        {
            TestWorld.Fresh();
            TestWorld.SavedCharacter();
            TestWorld.SaveData(Save);
            bool left = false;
            // The check passes only when all three hold together: no current mission, no current
            // apartment, and no apartment interior loaded.
            var lines = ModWorld.Play(new (int, System.Action)[]
            {
                (42000, () => left = MissionController.CurrentMission == null && ApartmentPool.CurrentPlayersApartment == null && !ModWorld.Apartment.HasApartmentLoaded),
            }, ModWorld.ToTheBoard.Concat(new[] { "FrontendAccept", "wait 500", "FrontendAccept", "wait 6000", "FrontendCancel", "wait 16000" }).ToArray());

            // Accept with no MoveUpOnly picks the other strand, so State becomes 0.
            Assert.Equal(0, TestWorld.Saved("Profile", "State", 69)); // Fleeca
            Assert.Contains(lines, l => l.StartsWith("scaleform FRONTEND_HEADER.SET_HEADER_TITLE(") && l.Contains("Fleeca Job - Scope Out"));
            Assert.Contains("loading: Exiting Apartment", lines);
            Assert.Contains("help: Continue planning your Heist again at any time at ~HUD_COLOUR_GREEN~~BLIP_SAFEHOUSE~.", lines);
            Assert.True(left);
        }

        [Fact]
        public void FleecaBoard_TheKurumaSetup_IsRefusedUntilTheScopeOutIsDone()
        {
            TestWorld.Fresh();
            TestWorld.SavedCharacter();
            // Swaps State=69 for State=0 and appends a Fleeca section in which neither setup is
            // done.
            TestWorld.SaveData(Save.Select(l => l == "State=69" ? "State=0" : l).Concat(new[] { "[TheFleecaJob]", "ScopeOut=False", "Kuruma=False" }).ToArray());
            int lobby = 0;
            // ToTheBoard's waits total 21300 ms and the last wait runs to 23300 ms, so the read at
            // 23000 ms comes after the refused selection.
            var lines = ModWorld.Play(new (int, System.Action)[] { (23000, () => lobby = ModWorld.Apartment.MissionStartState) },
                ModWorld.ToTheBoard.Concat(new[] { "MoveUpOnly", "FrontendAccept", "wait 2000" }).ToArray());

            Assert.Contains("help: This setup is unavailable. Complete The Fleeca Job - Scope Out first.", lines);
            Assert.Contains("sound: ERROR DLC_HEIST_PLANNING_BOARD_SOUNDS", lines);
            Assert.Equal(-1, lobby);
        }
    }
}
