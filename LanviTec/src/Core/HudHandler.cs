using GTA;
using GTA.Native;

namespace LanviTec.Core
{
    /// <summary>
    /// Static switches over the HUD and minimap natives. DisplayHUD and DisplayRadar stay as set
    /// until set again; the THIS_FRAME call lasts one frame.
    /// </summary>
    public static class HudHandler
    {
        public static bool DisplayHUD { set => Function.Call(Hash.DISPLAY_HUD, value); }

        public static bool DisplayRadar { set => Function.Call(Hash.DISPLAY_RADAR, value); }

        public static void HideHudAndRadarThisFrame() => Function.Call(Hash.HIDE_HUD_AND_RADAR_THIS_FRAME);

        /// <summary>
        /// Flashes the minimap once, as the game does when a new objective appears.
        /// </summary>
        public static void FlashMinimap() => Function.Call(Hash.FLASH_MINIMAP_DISPLAY);

        public static bool IsPauseMenuActive() => Function.Call<bool>(Hash.IS_PAUSE_MENU_ACTIVE);
    }
}
