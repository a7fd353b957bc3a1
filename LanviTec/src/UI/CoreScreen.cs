/*
 * Reads the game's widescreen flag through a native call and shows help text for the current
 * frame.
 */
using GTA.Native;

namespace LanviTec.UI
{
    public class CoreScreen
    {
        public bool IsWidescreen => Function.Call<bool>(Hash.GET_IS_WIDESCREEN);

        public static void ShowHelpTextThisFrame(string text)
        {
            GTA.UI.Screen.ShowHelpTextThisFrame(text);
        }
    }
}
