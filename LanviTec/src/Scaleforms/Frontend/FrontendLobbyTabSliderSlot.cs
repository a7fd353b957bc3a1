/*
 * A lobby row that cycles left and right through a fixed list of values, showing Text and the
 * chosen item in column 0 at row Slot. FrontendLobby calls Add when building the menu and calls
 * Control every frame. Control changes CurrentSelection only while the lobby highlights this row,
 * and redraws the row with Update.
 */
using System;
using System.Collections.Generic;
using GTA;
using GTA.Native;
using Font = GTA.UI.Font;

namespace LanviTec.Scaleforms.Frontend
{
    public class FrontendLobbyTabSliderSlot<T> : FrontendLobbySlotInterface
    {
        public FrontendLobbyTabSliderSlot(int slot, string text, params T[] args)
        {
            Slot = slot;
            Text = text;
            Items = new List<T>();
            Items.AddRange(args);
        }

        public int Slot { get; set; }
        public int CurrentSelection { get; set; }
        public string Text { get; set; }
        public List<T> Items { get; set; }

        /// <summary>
        /// Always shows Items[0] regardless of CurrentSelection; Items must not be empty or the
        /// index throws.
        /// </summary>
        public void Add()
        {
            Scaleforms.CallFunctionFrontend("SET_DATA_SLOT",
                0,
                Slot,
                0,
                0,
                0,
                0,
                1,
                Text,
                "",
                0,
                Items[0],
                0,
                false
            );
        }

        public void Remove()
        {
            Scaleforms.CallFunctionFrontend("SET_DATA_SLOT_EMPTY", 0, Slot);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Redraws the row with the current item, then blocks the script for at least 200 ms of
        /// game time, so repeated presses change the value at most about five times a second.
        /// </summary>
        public void Update()
        {
            Scaleforms.CallFunctionFrontend("UPDATE_SLOT",
                0,
                Slot,
                0,
                0,
                0,
                0,
                1,
                Text,
                "",
                0,
                Items[CurrentSelection],
                0,
                false,
                false,
                true
            );

            int finalTime = Game.GameTime + 200;
            while (Game.GameTime < finalTime)
            {
                Script.Wait(0);
            }
        }

        /// <summary>
        /// Stops at the ends instead of wrapping: with three items, right at index 2 and left at
        /// index 0 do nothing.
        /// </summary>
        public void Control(FrontendLobby frontendLobby)
        {
            if (frontendLobby.CurrentSelection == Slot)
            {
                if (Game.IsControlJustPressed(GTA.Control.FrontendRight))
                {
                    if (CurrentSelection < Items.Count - 1)
                    {
                        CurrentSelection += 1;
                        Update();
                    }
                }

                if (Game.IsControlJustPressed(GTA.Control.FrontendLeft))
                {
                    if (CurrentSelection > 0)
                    {
                        CurrentSelection -= 1;
                        Update();
                    }
                }
            }
        }

        public void Invoke(object sender)
        {
        }
    }
}
