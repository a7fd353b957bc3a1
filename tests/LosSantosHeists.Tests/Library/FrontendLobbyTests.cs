/*
 * Builds a pause-menu lobby with a settings heading, a three-step difficulty slider, a Confirm tab
 * and an Exit tab. It then checks the scaleform calls the lobby prints and how it answers frontend
 * controls. Lobby() stores the slider and Confirm slot in static fields, so tests can hook their
 * events and read their state after building. Call opens the menu and sends the headers, slots and
 * mission details, and Process is run on each press to handle navigation and accept.
 */
using GTA;
using GTA.Native;
using LanviTec.Scaleforms.Frontend;
using LanviTec.UI;
using Xunit;

namespace LosSantosHeists.Tests.Library
{
    public class FrontendLobbyTests
    {
        /// <summary>
        /// Lobby() fills these statics on each call, and each test calls Lobby() before touching
        /// them, so they always point at that test's slots.
        /// </summary>
        private static FrontendLobbyTabSlot confirm;
        private static FrontendLobbyTabSliderSlot<string> difficulty;

        private static FrontendLobby Lobby()
        {
            var lobby = new FrontendLobby("The Fleeca Job", "FLEECA_DESC");
            lobby.Headings.Add(new FrontendLobbyHeadings(0, "SETTINGS"));
            difficulty = new FrontendLobbyTabSliderSlot<string>(0, "Difficulty", "Easy", "Normal", "Hard");
            confirm = new FrontendLobbyTabSlot(1, HudColors.Green, "Confirm");
            lobby.PushSlot(difficulty);
            lobby.PushSlot(confirm);
            // Index 2 is the last tab, which moving up from index 0 wraps to.
            lobby.PushSlot(new FrontendLobbyTabSlot(2, 1, "Exit"));
            return lobby;
        }

        [Fact]
        public void LobbyOpensWithItsSlotsAndDetails()
        {
            Lib.Fresh();
            FrontendLobby lobby = Lobby();
            lobby.MissionDetails = new FrontendLobbyMissionDetails("The Fleeca Job", "", 1, "Heist", "lsh_heists", "fleeca");
            // This slot is pushed after Lobby() and is sent to column 3, the first argument of its
            // SET_DATA_SLOT line.
            lobby.PushSlot(new FrontendLobbyPlayerSlot(0, FrontendLobbyPlayerSlot.IsInSession.Yes, 12, "Player", FrontendLobbyPlayerSlot.RightIconTypes.FREEMODE_RANK, "YOU", HudColors.Green));

            lobby.Call();

            Assert.True(Function.Call<bool>(Hash.IS_PAUSE_MENU_ACTIVE));
            Assert.True(Lib.Printed("scaleform FRONTEND_HEADER.SET_HEADER_TITLE(\"FMMC_OFFLN_HD  The Fleeca Job 0 0\", false, \"FMMC_OFFLN_HD FLEECA_DESC 0 0\", false)"));
            Assert.True(Lib.Printed("scaleform FRONTEND_HEADER.SET_MENU_HEADER_TEXT_BY_INDEX(0, \"SETTINGS\", 1, true)"));
            Assert.True(Lib.Printed("scaleform FRONTEND.SET_DATA_SLOT(0, 0, 0, 0, 0, 0, 1, \"Difficulty\", \"\", 0, \"Easy\", 0, false)"));
            Assert.True(Lib.Printed("scaleform FRONTEND.SET_DATA_SLOT(0, 1, 0, 0, 2, 3, 1, \"Confirm\", false, -1, 0, 18, true)"));
            Assert.True(Lib.Printed("scaleform FRONTEND.SET_DATA_SLOT(3, 0, 0, 0, 2, 12, true, \"Player\", 0, true, 1, 65, 0, \"\", false, \"YOU\", 18)"));
            Assert.True(Lib.Printed("scaleform FRONTEND.SET_COLUMN_TITLE(1, \"The Fleeca Job\", \"The Fleeca Job\", \"\", \"lsh_heists\", \"fleeca\", \"\", \"\", 0, 0, 0, \"\", \"\", \"\", \"\", \"\")"));
            // PAGE_FADE_IN must be the very last line Call prints, after every slot and detail.
            Assert.Equal("scaleform FRONTEND.PAGE_FADE_IN()", StandIn.Lines[StandIn.Lines.Count - 1]);

            // Two idle frames pass before the details are added again, so the column title line is
            // counted twice in all.
            Lib.Frames(2);
            lobby.MissionDetails.Add(); // drawn again, with its title image
            Assert.Equal(2, Lib.Count("scaleform FRONTEND.SET_COLUMN_TITLE(1, \"The Fleeca Job\", \"The Fleeca Job\", \"\", \"lsh_heists\", \"fleeca\", \"\", \"\", 0, 0, 0, \"\", \"\", \"\", \"\", \"\")"));
        }

        [Fact]
        public void HighlightWrapsSliderStepsAndAcceptSelectsTheTab()
        {
            Lib.Fresh();
            FrontendLobby lobby = Lobby();
            int selected = 0;
            confirm.ItemSelected += (s, e) => selected++;
            lobby.Call();

            // FrontendRight on the slider steps it from Easy to Normal and re-sends the slot with
            // UPDATE_SLOT instead of SET_DATA_SLOT.
            Lib.Press(lobby.Process, "FrontendRight");
            Assert.True(Lib.Printed("scaleform FRONTEND.UPDATE_SLOT(0, 0, 0, 0, 0, 0, 1, \"Difficulty\", \"\", 0, \"Normal\", 0, false, false, true)"));

            // From the first tab, up wraps to the last (2) and highlights column 0, row 2; down
            // from there wraps back to 0.
            Lib.Press(lobby.Process, "FrontendUp");
            Assert.Equal(2, lobby.CurrentSelection);
            Assert.True(Lib.Printed("scaleform FRONTEND.SET_COLUMN_HIGHLIGHT(0, 2, false, true)"));
            Lib.Press(lobby.Process, "FrontendDown");
            Assert.Equal(0, lobby.CurrentSelection);

            // Down to Confirm and accept raises its ItemSelected once, and the slider keeps index
            // 1 (Normal) from the earlier step.
            Lib.Press(lobby.Process, "FrontendDown", "FrontendAccept");
            Assert.Equal(1, selected);
            Assert.Equal(1, difficulty.CurrentSelection);
        }
    }
}
