/*
 * Builds and drives a corona-style lobby in the game's frontend menu from a title, a description,
 * a heading list, a slot list and optional mission details. Call opens the menu and fills it in
 * timed stages. Process must then run every frame to move the highlighted row with up and down,
 * let each slot handle its own input, and invoke the selected slot on accept. Dispose clears the
 * lists and restores the screen and radar. CurrentSelection is the row index shared with the
 * slots, which compare it with their Slot numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Native;

namespace LanviTec.Scaleforms.Frontend
{
    public class FrontendLobby
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public int CurrentSelection { get; set; }
        /// <summary>
        /// Optional; when it is null, Call empties column 1 and focuses column 0 instead of adding
        /// details.
        /// </summary>
        public FrontendLobbyMissionDetails MissionDetails { get; set; }
        public List<FrontendLobbySlotInterface> Slots { get; set; }
        public List<FrontendLobbyHeadings> Headings { get; set; }

        public FrontendLobby(string title, string description)
        {
            Title = title;
            Description = description;

            Slots = new List<FrontendLobbySlotInterface>();
            Headings = new List<FrontendLobbyHeadings>();
        }

        /// <summary>
        /// Suppresses frontend drawing for the current frame only, so it is called on every frame
        /// of each wait loop.
        /// </summary>
        private void HideFrontend()
        {
            Function.Call(Hash.DISABLE_FRONTEND_THIS_FRAME);
            Function.Call(Hash.SUPPRESS_FRONTEND_RENDERING_THIS_FRAME);
        }

        /// <summary>
        /// Reads the pause-menu selection into the three caller-supplied ints; each pointer must
        /// point to writable memory for the length of the call.
        /// </summary>
        public unsafe void GetMenuLayoutChangedEventDetails(int* lastItemMenuId, int* selectedItemMenuId,
            int* selectedItemUniqueId)
        {
            Function.Call(Hash._GET_PAUSE_MENU_SELECTION_DATA, lastItemMenuId, selectedItemMenuId,
                selectedItemUniqueId);
        }

        [Obsolete(
            "Use the GetMenuLayoutChangedEventDetails(int lastItemMenuId, int selectedItemMenuId, int selectedItemUniqueId) method instead.")]
        public unsafe void _GetPauseMenuSelectionData(int* lastItemMenuId, int* selectedItemMenuId,
            int* selectedItemUniqueId)
        {
            GetMenuLayoutChangedEventDetails(lastItemMenuId, selectedItemMenuId, selectedItemUniqueId);
        }

        /// <summary>
        /// Blocks the calling script for at least about half a second of game time. It first waits
        /// for the pause menu to be active and not restarting, then runs five build stages with a
        /// 100 ms wait after each, hiding the frontend every frame until PAGE_FADE_IN.
        /// </summary>
        public void Call(bool triggerFx = true)
        {
            if (Function.Call<bool>(Hash.IS_SCREEN_FADED_OUT))
            {
                Function.Call(Hash.DO_SCREEN_FADE_IN, 1.0f);
            }

            Core.Graphics.ClearTimecycleModifier();
            Core.Graphics.StopAllAnimPostFX();

            // The background fade and the MP_corona_heist timecycle are applied only here; with
            // triggerFx false, the modifiers cleared above stay cleared.
            if (triggerFx)
            {
                Function.Call(Hash._SET_PAUSE_MENU_BACKGROUND_FADE, 1.0f);
                Function.Call(Hash.SET_TIMECYCLE_MODIFIER, "MP_corona_heist");
                Function.Call(Hash.SET_TIMECYCLE_MODIFIER_STRENGTH, 1.0f);
            }

            Function.Call(Hash.DISPLAY_RADAR, false);

            Function.Call(Hash.ACTIVATE_FRONTEND_MENU, 
                Function.Call<Hash>(Hash.GET_HASH_KEY, "FE_MENU_VERSION_CORONA"),
                0,
				-1
			);

            // Waits one frame at a time; if the menu never becomes active, this loop never ends.
            while (!Function.Call<bool>(Hash.IS_PAUSE_MENU_ACTIVE) || Function.Call<bool>(Hash.IS_PAUSE_MENU_RESTARTING))
            {
                HideFrontend();
                Script.Wait(0);
            }

            // Game.GameTime is in milliseconds, so each of these waits lasts at least 100 ms of
            // game time.
            int finalTime = Game.GameTime + 100;

            Scaleforms.CallFunctionFrontend("SET_DATA_SLOT_EMPTY", 0);
            Scaleforms.CallFunctionFrontend("SET_DATA_SLOT_EMPTY", 1);
            Scaleforms.CallFunctionFrontend("SET_DATA_SLOT_EMPTY", 2); //clear everything first

            while (Game.GameTime < finalTime)
            {
                HideFrontend();
                Script.Wait(0);
            }

            UpdateMenuHeadings();

            finalTime = Game.GameTime + 100;
            while (Game.GameTime < finalTime)
            {
                HideFrontend();
                Script.Wait(0);
            }

            UpdateMenuSlots();

            finalTime = Game.GameTime + 100;
            while (Game.GameTime < finalTime)
            {
                HideFrontend();
                Script.Wait(0);
            }

            // Columns 0, 1 and 3 are displayed; column 2 was emptied above but is not displayed
            // here.
            Scaleforms.CallFunctionFrontend("DISPLAY_DATA_SLOT", 0);
            Scaleforms.CallFunctionFrontend("DISPLAY_DATA_SLOT", 1);
            Scaleforms.CallFunctionFrontend("DISPLAY_DATA_SLOT", 3); //Display

            finalTime = Game.GameTime + 100;
            while (Game.GameTime < finalTime)
            {
                HideFrontend();
                Script.Wait(0);
            }

            if (MissionDetails != null)
            {
                MissionDetails.Add();
            }
            else
            {
                Scaleforms.CallFunctionFrontend("SET_DATA_SLOT_EMPTY", 1);
                Scaleforms.CallFunctionFrontend("SET_COLUMN_FOCUS", 0, false, false, false);
            }

            finalTime = Game.GameTime + 100;
            while (Game.GameTime < finalTime)
            {
                HideFrontend();
                Script.Wait(0);
            }

            Scaleforms.CallFunctionFrontend("PAGE_FADE_IN");
        }

        /// <summary>
        /// Highlights the row at index in the given column; the parameters are pushed only if the
        /// frontend method could be begun, otherwise nothing happens.
        /// </summary>
        public void selectFunc(int column, int index)
        {
            if (Function.Call<bool>(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, "SET_COLUMN_HIGHLIGHT"))
            {
                Function.Call(Hash.PUSH_SCALEFORM_MOVIE_FUNCTION_PARAMETER_INT, column);
                Function.Call(Hash.PUSH_SCALEFORM_MOVIE_FUNCTION_PARAMETER_INT, index);
                Function.Call(Hash.PUSH_SCALEFORM_MOVIE_FUNCTION_PARAMETER_BOOL, false);
                Function.Call(Hash.PUSH_SCALEFORM_MOVIE_FUNCTION_PARAMETER_BOOL, true);
                Function.Call(Hash.POP_SCALEFORM_MOVIE_FUNCTION_VOID);
            }
        }

        /// <summary>
        /// Resets the header movie's image, description shift, highlights and heading details, and
        /// writes every heading. It then sends one SET_HEADER_TITLE call whose arguments are the
        /// title string, false, the description string and false.
        /// </summary>
        public void UpdateMenuHeadings()
        {
            Scaleforms.CallFunctionFrontendHeader("SET_CHAR_IMG", 0);
            Scaleforms.CallFunctionFrontendHeader("SHIFT_CORONA_DESC", false, false);
            Scaleforms.CallFunctionFrontendHeader("SHIFT_CORONA_DESC", true, false);
            Scaleforms.CallFunctionFrontendHeader("SET_ALL_HIGHLIGHTS", 1, 20);
            Scaleforms.CallFunctionFrontendHeader("SET_HEADING_DETAILS", "", "", "", false);
            Scaleforms.CallFunctionFrontendHeader("SHOW_HEADING_DETAILS", false);

            foreach (FrontendLobbyHeadings heading in Headings)
            {
                // Headings go to the header movie used above.
                Scaleforms.CallFunctionFrontendHeader("SET_MENU_HEADER_TEXT_BY_INDEX", heading.Index, heading.Label,
                    heading.Width, true);
            }

            //Set job title
            Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND_HEADER, "SET_HEADER_TITLE");
            // Title is added as a player-name substring after an empty text label, followed by two
            // integer zeros.
            Function.Call(Hash.BEGIN_TEXT_COMMAND_SCALEFORM_STRING, "FMMC_OFFLN_HD");
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_TEXT_LABEL, "");
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, Title);
            Function.Call(Hash.ADD_TEXT_COMPONENT_INTEGER, 0);
            Function.Call(Hash.ADD_TEXT_COMPONENT_INTEGER, 0);
            Function.Call(Hash.END_TEXT_COMMAND_SCALEFORM_STRING);
            Function.Call(Hash.PUSH_SCALEFORM_MOVIE_FUNCTION_PARAMETER_BOOL, false);

            //Set description
            Function.Call(Hash.BEGIN_TEXT_COMMAND_SCALEFORM_STRING, "FMMC_OFFLN_HD");
            // Description is added as a player-name substring, so it is shown as literal text.
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, Description);
            Function.Call(Hash.ADD_TEXT_COMPONENT_INTEGER, 0);
            Function.Call(Hash.ADD_TEXT_COMPONENT_INTEGER, 0);
            Function.Call(Hash.END_TEXT_COMMAND_SCALEFORM_STRING);
            Function.Call(Hash.PUSH_SCALEFORM_MOVIE_FUNCTION_PARAMETER_BOOL, false);
            Function.Call(Hash.POP_SCALEFORM_MOVIE_FUNCTION_VOID);
        }

        /// <summary>
        /// Calls Add on each slot in list order.
        /// </summary>
        public void UpdateMenuSlots()
        {
            foreach (FrontendLobbySlotInterface slot in Slots)
            {
                if (Slots.Contains(slot))
                {
                    slot.Add();
                }
                else
                {
                    slot.Update();
                    selectFunc(0, CurrentSelection);
                }
            }
        }

        /// <summary>
        /// Empties both lists and resets the selection, after which the lists can be refilled
        /// before another Call. It then makes the same menu activation call as Call, fades the
        /// screen in if needed, clears timecycle and post effects, and turns the radar back on.
        /// </summary>
        public void Dispose()
        {
            CurrentSelection = 0;

            if (Slots.Count > 0)
            {
                Slots.Clear();
            }

            if (Headings.Count > 0)
            {
                Headings.Clear();
            }

            Function.Call(Hash.ACTIVATE_FRONTEND_MENU,
                Function.Call<Hash>(Hash.GET_HASH_KEY, "FE_MENU_VERSION_CORONA"), 0, -1);

            if (Function.Call<bool>(Hash.IS_SCREEN_FADED_OUT))
            {
                Function.Call(Hash.DO_SCREEN_FADE_IN, 1.0f);
            }

            Core.Graphics.ClearTimecycleModifier();
            Core.Graphics.StopAllAnimPostFX();

            Function.Call(Hash.DISPLAY_RADAR, true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs only while there is at least one slot. The selection wraps at both ends: with three
        /// slots, pressing down from row 2 gives 3, which resets to 0, and pressing up from row 0
        /// gives -1, which becomes 2. Each change re-highlights column 0.
        /// </summary>
        public void Process()
        {
            if (Slots.Count > 0)
            {
                if (Game.IsControlJustPressed(Control.FrontendDown))
                {
                    CurrentSelection += 1;
                    selectFunc(0, CurrentSelection);
                }

                if (Game.IsControlJustPressed(Control.FrontendUp))
                {
                    CurrentSelection -= 1;
                    selectFunc(0, CurrentSelection);
                }

                if (CurrentSelection < 0)
                {
                    CurrentSelection = Slots.Count - 1;
                    selectFunc(0, CurrentSelection);
                }

                if (CurrentSelection > Slots.Count - 1)
                {
                    CurrentSelection = 0;
                    selectFunc(0, CurrentSelection);
                }

                // Every slot gets Control each frame, but only the slot whose Slot equals
                // CurrentSelection is invoked on accept. Slot values should therefore run from 0
                // to Slots.Count - 1 for every slot to be reachable.
                foreach (FrontendLobbySlotInterface slot in Slots)
                {
                    slot.Control(this);

                    if (Game.IsControlJustPressed(Control.FrontendAccept))
                    {
                        if (CurrentSelection == slot.Slot)
                        {
                            slot?.Invoke(this);
                        }
                    }
                }
            }
        }

        public void PushSlot(FrontendLobbySlotInterface slot)
        {
            Slots.Add(slot);
        }

        /// <summary>
        /// Removes the slot from the list only; nothing here clears its row in the frontend.
        /// </summary>
        public void PopSlot(FrontendLobbySlotInterface slot)
        {
            Slots.Remove(slot);
        }
    }
}
