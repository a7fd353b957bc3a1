/*
 * Describes one row of the lobby's player list (column 3) and writes it to the frontend movie. Add
 * and Update send the same SET_DATA_SLOT call built from the current property values, so a changed
 * property is shown only after one of them runs. Remove empties the row at Slot. Control and
 * Invoke do nothing for this slot type.
 */
using LanviTec.UI;


namespace LanviTec.Scaleforms.Frontend
{
    public class FrontendLobbyPlayerSlot : FrontendLobbySlotInterface
    {
        /// <summary>
        /// Each member is cast to int and sent as the icon argument of SET_DATA_SLOT, so its number
        /// is the exact value the movie receives.
        /// </summary>
        public enum RightIconTypes
        {
            NONE = 0,
            VOICE_ACTIVE = 47,
            VOICE_IDLE = 48,
            VOICE_MUTED = 49,
            GTA_V_LOGO = 54,
            GLOBE = 63,
            KICK_BOOT = 64,
            FREEMODE_RANK = 65,
            SPECTATOR_EYE = 66,
            GAME_PAD = 119,
            MOUSE = 120,
        }

        /// <summary>
        /// Cast to int and sent as the fifth SET_DATA_SLOT argument: Yes sends 2 and No sends 0.
        /// </summary>
        public enum IsInSession
        {
            Yes = 2, No = 0,
        }

        public FrontendLobbyPlayerSlot(int slot, IsInSession isInSession, int playerRank, string playerName, RightIconTypes rightIcon, string statusText, HudColors statusColor)
        {
            Slot = slot;
            PlayerInSession = isInSession;
            PlayerRank = playerRank;
            PlayerName = playerName;
            RightIcon = rightIcon;
            StatusText = statusText;
            StatusColor = statusColor;
        }

        public int Slot { get; set; }
        public int PlayerRank { get; set; }
        public string PlayerName { get; set; }
        public string StatusText { get; set; }
        public HudColors StatusColor;

        public IsInSession PlayerInSession { get; set; }
        public RightIconTypes RightIcon { get; set; }

        public void Add()
        {
            // Writes column 3 at row Slot; PlayerInSession, RightIcon and StatusColor go as ints
            // and PlayerName and StatusText as strings.
            Scaleforms.CallFunctionFrontend("SET_DATA_SLOT", 3, Slot, 0, 0, (int)PlayerInSession, PlayerRank, true, PlayerName, 0, true, 1, (int)RightIcon, 0, "", false, StatusText, (int)StatusColor);
        }

        public void Update()
        {
            Scaleforms.CallFunctionFrontend("SET_DATA_SLOT", 3, Slot, 0, 0, (int)PlayerInSession, PlayerRank, true, PlayerName, 0, true, 1, (int)RightIcon, 0, "", false, StatusText, (int)StatusColor);
        }

        public void Control(FrontendLobby frontendLobby)
        {

        }

        public void Invoke(object sender)
        {

        }

        public void Remove()
        {
            // Only the column and row are needed, and Add can fill the emptied row again.
            Scaleforms.CallFunctionFrontend("SET_DATA_SLOT_EMPTY", 3, Slot);
        }
    }
}
