/*
 * Opens the game's on-screen keyboard and polls it on every script tick while it is open, keeping
 * the entered text in static state. Callers invoke OpenInputWindow, wait until IsWindowOpen
 * returns false, then read GetString. A second open request is ignored while the window is already
 * up.
 */
using System;
using GTA;
using GTA.Native;

namespace LanviTec.UI
{
    public class OnScreenKeyboard : Script
    {
        private static bool InputWindowOpen = false;
        private static string enteredText = "";

        public OnScreenKeyboard()
        {
            Tick += OnScreenKeyboardTick;
        }

        private void OnScreenKeyboardTick(object sender, EventArgs e)
        {
            if (InputWindowOpen == true)
            {
                GetInput();
            }
        }

        public static bool IsWindowOpen()
        {
            return InputWindowOpen;
        }

        public static string GetString()
        {
            return enteredText;
        }

        public static void OpenInputWindow()
        {
            if (!InputWindowOpen)
            {
                Function.Call(Hash.DISPLAY_ONSCREEN_KEYBOARD, false, "FMMC_KEY_TIP", "", "", "", "", "", 40);
                InputWindowOpen = true;
            }
        }

        private void GetInput()
        {
            // Status 1 stores the result and closes the window. Status 2 closes it without
            // touching enteredText, so GetString still returns the earlier entry. Any other status
            // keeps polling.
            switch (Function.Call<int>(Hash.UPDATE_ONSCREEN_KEYBOARD))
            {
                case 1:
                    enteredText = Function.Call<string>(Hash.GET_ONSCREEN_KEYBOARD_RESULT);
                    InputWindowOpen = false;
                    break;

                case 2:
                    InputWindowOpen = false;
                    break;
            }
        }
    }
}
