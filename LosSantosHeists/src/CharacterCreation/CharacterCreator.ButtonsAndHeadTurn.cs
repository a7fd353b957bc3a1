/*
 * Sets the on-screen button prompts for the current creator menu page, builds the first column of
 * the main menu, and plays head-turn animations on the player character. resetButtons turns
 * MenuState into a set of named pause-menu contexts and records the page it built them for in
 * ButtonsState. headMoveAnimControl picks an animation dictionary from GenderSelection and does
 * nothing until that dictionary has loaded, so it has to be called repeatedly. After that, each
 * side runs the same cycle: a press starts an intro-then-loop sequence, and a running loop is
 * followed by an outro and an idle.
 */
using GTA;
using GTA.UI;
using GTA.Native;
using LanviTec.GameWorld;

namespace LosSantosHeists.CharacterCreation
{
    public partial class CharacterCreator : Script
    {
        /// <summary>
        /// Rebuilds the prompt contexts for the page in MenuState and then redraws the
        /// instructional buttons once, after every activation has been made.
        /// </summary>
        private void resetButtons()
        {
            // Runs before the switch, so the contexts for this page are activated after whatever
            // clearButtons resets.
            clearButtons();
            // A MenuState value with no case here activates nothing, but it still gets the redraw
            // and is still copied into ButtonsState.
            switch (MenuState)
            {
                case MenuIndex.Default:
                    // Each context is passed as the joaat hash of its name rather than as the
                    // string.
                    Function.Call(Hash.PAUSE_MENU_ACTIVATE_CONTEXT, CoreWorld.joaat("CC_TURN_HEAD"));
                    Function.Call(Hash.PAUSE_MENU_ACTIVATE_CONTEXT, CoreWorld.joaat("CC_RANDOM"));
                    Function.Call(Hash.PAUSE_MENU_ACTIVATE_CONTEXT, CoreWorld.joaat("CC_QUIT"));
                    Function.Call(Hash.PAUSE_MENU_ACTIVATE_CONTEXT, CoreWorld.joaat("CC_SELECT"));
                    break;
                case MenuIndex.Heritage:
                    Function.Call(Hash.PAUSE_MENU_ACTIVATE_CONTEXT, CoreWorld.joaat("CC_BACK"));
                    Function.Call(Hash.PAUSE_MENU_ACTIVATE_CONTEXT, CoreWorld.joaat("CC_RANDOM_APPEARANCE"));
                    Function.Call(Hash.PAUSE_MENU_ACTIVATE_CONTEXT, CoreWorld.joaat("CC_TURN_RIGHT"));
                    Function.Call(Hash.PAUSE_MENU_ACTIVATE_CONTEXT, CoreWorld.joaat("CC_TURN_LEFT"));
                    break;
                case MenuIndex.Features:
                    Function.Call(Hash.PAUSE_MENU_ACTIVATE_CONTEXT, CoreWorld.joaat("CC_TUNE"));
                    Function.Call(Hash.PAUSE_MENU_ACTIVATE_CONTEXT, CoreWorld.joaat("CC_TURN_LEFT"));
                    Function.Call(Hash.PAUSE_MENU_ACTIVATE_CONTEXT, CoreWorld.joaat("CC_TURN_RIGHT"));
                    Function.Call(Hash.PAUSE_MENU_ACTIVATE_CONTEXT, CoreWorld.joaat("CC_RANDOM_FEATURE"));
                    Function.Call(Hash.PAUSE_MENU_ACTIVATE_CONTEXT, CoreWorld.joaat("CC_RETURN"));
                    break;
                case MenuIndex.Appearance:
                    // The choice follows the input method in use at the time of this call, so
                    // switching devices changes these prompts only when resetButtons runs again.
                    if (Game.LastInputMethod == InputMethod.MouseAndKeyboard)
                    {
                        Function.Call(Hash.PAUSE_MENU_ACTIVATE_CONTEXT, CoreWorld.joaat("CC_CHANGE_OPACITY_MOUSE"));
                    }
                    else
                    {
                        Function.Call(Hash.PAUSE_MENU_DEACTIVATE_CONTEXT, CoreWorld.joaat("CC_CHANGE_OPACITY"));
                    }
                    Function.Call(Hash.PAUSE_MENU_ACTIVATE_CONTEXT, CoreWorld.joaat("CC_BACK"));
                    Function.Call(Hash.PAUSE_MENU_ACTIVATE_CONTEXT, CoreWorld.joaat("CC_TURN_RIGHT"));
                    Function.Call(Hash.PAUSE_MENU_ACTIVATE_CONTEXT, CoreWorld.joaat("CC_TURN_LEFT"));
                    Function.Call(Hash.PAUSE_MENU_ACTIVATE_CONTEXT, CoreWorld.joaat("CC_RANDOM_APPEARANCE"));
                    Function.Call(Hash.PAUSE_MENU_ACTIVATE_CONTEXT, CoreWorld.joaat("CC_BACK"));
                    break;
                case MenuIndex.SaveAndContinue:
                    Function.Call(Hash.PAUSE_MENU_ACTIVATE_CONTEXT, CoreWorld.joaat("CC_RETURN"));
                    Function.Call(Hash.PAUSE_MENU_ACTIVATE_CONTEXT, CoreWorld.joaat("CC_SELECT"));
                    break;
            }
            Function.Call(Hash.PAUSE_MENU_REDRAW_INSTRUCTIONAL_BUTTONS, 0);
            // Right after every call ButtonsState equals MenuState, which marks the page the
            // current prompts were built for.
            ButtonsState = MenuState;
        }

        /// <summary>
        /// Fills column 0 with the main-menu title and rows and gives it focus. Rows come from
        /// GenderSelection, and the column is displayed before focus and highlight are set on it.
        /// </summary>
        private void createMainMenu()
        {
            SetDataSlotEmpty(0);
            SetColumnTitle(0, bannerText, "FACE_MMT", "", 0, 0);
            ShowOnlyColumn(0);
            SetMainMenuRows(0, GenderSelection);
            clearButtons();
            DisplayDataSlot(0);
            SetColumnFocus(0, 1, 1);
            SetColumnHighlight(0, 0, 0);
        }

        /// <summary>
        /// Marked unsafe because the sequence natives take the address of the local task handle.
        /// </summary>
        private unsafe void headMoveAnimControl()
        {
            // A GenderSelection of 1 picks the female dictionary, and any other value picks the
            // male one.
            if (GenderSelection == 1)
            {
                customiseAnimDict = "mp_character_creation@customise@female_a";
            }
            else
            {
                customiseAnimDict = "mp_character_creation@customise@male_a";
            }
            // On the first call, and on any later call before loading finishes, the dictionary is
            // only requested and the method returns, so no animation can start until a later call
            // finds it loaded.
            if (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, customiseAnimDict))
            {
                Function.Call(Hash.REQUEST_ANIM_DICT, customiseAnimDict);
                return;
            }

            // Holds the sequence handle written by OPEN_SEQUENCE_TASK, and all four blocks below
            // reuse it.
            int prevTask = 0;

            // Left Animation
            if (!Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, Game.Player.Character, customiseAnimDict, "profile_l_intro", 3) && !Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, Game.Player.Character, customiseAnimDict, "profile_l_loop", 3) && Game.IsControlJustPressed(GTA.Control.ContextSecondary))
            {
                // Starts the left turn only when neither the left intro nor the left loop is
                // playing and the secondary context control was pressed this frame, so holding the
                // control does not restart the turn.
                Function.Call(Hash.OPEN_SEQUENCE_TASK, (void*)&prevTask);
                // Passing ped 0 while a sequence is open adds the task to that sequence rather
                // than giving it to a ped, so the intro plays first and the loop follows it.
                Function.Call(Hash.TASK_PLAY_ANIM_ADVANCED, 0, customiseAnimDict, "profile_l_intro", GetCreatorPosition().X, GetCreatorPosition().Y, GetCreatorPosition().Z, GetCreatorRotation().X, GetCreatorRotation().Y, GetCreatorRotation().Z, 8.0f, -8.0f, -1, 0x1200, 0.0f, 2, 0);
                Function.Call(Hash.TASK_PLAY_ANIM, 0, customiseAnimDict, "profile_l_loop", 8.0f, -4.0f, -1, 0x0201, 0.0f, false, false, false);
                Function.Call(Hash.CLOSE_SEQUENCE_TASK, prevTask);
                Function.Call(Hash.TASK_PERFORM_SEQUENCE, Game.Player.Character, prevTask);
                // The player ped has already been given the sequence, so its handle is cleared
                // right away and prevTask can be reused by the next block.
                Function.Call(Hash.CLEAR_SEQUENCE_TASK, (void*)&prevTask);
            }

            // The outro is queued on any call that finds the left loop playing while the control
            // was not pressed that frame. The sequence then finishes in the dictionary's "Loop"
            // clip.
            if (Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, Game.Player.Character, customiseAnimDict, "profile_l_loop", 3) && !Game.IsControlJustPressed(GTA.Control.ContextSecondary))
            {
                Function.Call(Hash.OPEN_SEQUENCE_TASK, (void*)&prevTask);
                Function.Call(Hash.TASK_PLAY_ANIM_ADVANCED, 0, customiseAnimDict, "profile_l_outro", GetCreatorPosition().X, GetCreatorPosition().Y, GetCreatorPosition().Z, GetCreatorRotation().X, GetCreatorRotation().Y, GetCreatorRotation().Z, 8.0f, -8.0f, -1, 0x1200, 0.0f, 2, 0);
                Function.Call(Hash.TASK_PLAY_ANIM, 0, customiseAnimDict, "Loop", 8.0f, -4.0f, -1, 0x0201, 0.0f, false, false, false);
                Function.Call(Hash.CLOSE_SEQUENCE_TASK, prevTask);
                Function.Call(Hash.TASK_PERFORM_SEQUENCE, Game.Player.Character, prevTask);
                Function.Call(Hash.CLEAR_SEQUENCE_TASK, (void*)&prevTask);
            }

            // Right Animation
            if (!Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, Game.Player.Character, customiseAnimDict, "profile_r_intro", 3) && !Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, Game.Player.Character, customiseAnimDict, "profile_r_loop", 3) && Game.IsControlJustPressed(GTA.Control.Context))
            {
                // Mirrors the left turn but uses the primary context control and the profile_r
                // clips.
                Function.Call(Hash.OPEN_SEQUENCE_TASK, (void*)&prevTask);
                Function.Call(Hash.TASK_PLAY_ANIM_ADVANCED, 0, customiseAnimDict, "profile_r_intro", GetCreatorPosition().X, GetCreatorPosition().Y, GetCreatorPosition().Z, GetCreatorRotation().X, GetCreatorRotation().Y, GetCreatorRotation().Z, 8.0f, -8.0f, -1, 0x1200, 0.0f, 2, 0);
                Function.Call(Hash.TASK_PLAY_ANIM, 0, customiseAnimDict, "profile_r_loop", 8.0f, -4.0f, -1, 0x0201, 0.0f, false, false, false);
                Function.Call(Hash.CLOSE_SEQUENCE_TASK, prevTask);
                Function.Call(Hash.TASK_PERFORM_SEQUENCE, Game.Player.Character, prevTask);
                Function.Call(Hash.CLEAR_SEQUENCE_TASK, (void*)&prevTask);
            }

            // Mirrors the left outro for the right loop: it queues profile_r_outro and then "Loop"
            // whenever the right loop is playing and the primary context control was not just
            // pressed.
            if (Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, Game.Player.Character, customiseAnimDict, "profile_r_loop", 3) && !Game.IsControlJustPressed(GTA.Control.Context))
            {
                Function.Call(Hash.OPEN_SEQUENCE_TASK, (void*)&prevTask);
                Function.Call(Hash.TASK_PLAY_ANIM_ADVANCED, 0, customiseAnimDict, "profile_r_outro", GetCreatorPosition().X, GetCreatorPosition().Y, GetCreatorPosition().Z, GetCreatorRotation().X, GetCreatorRotation().Y, GetCreatorRotation().Z, 8.0f, -8.0f, -1, 0x1200, 0.0f, 2, 0);
                Function.Call(Hash.TASK_PLAY_ANIM, 0, customiseAnimDict, "Loop", 8.0f, -4.0f, -1, 0x0201, 0.0f, false, false, false);
                Function.Call(Hash.CLOSE_SEQUENCE_TASK, prevTask);
                Function.Call(Hash.TASK_PERFORM_SEQUENCE, Game.Player.Character, prevTask);
                Function.Call(Hash.CLEAR_SEQUENCE_TASK, (void*)&prevTask);
            }
        }
    }
}
