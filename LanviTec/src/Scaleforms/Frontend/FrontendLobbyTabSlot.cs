/*
 * Represents one tab in the lobby's top row (column 0) and raises a selection event for it. The
 * colour can come from a HudColors value or a raw int, and both constructors store it as an int.
 * Add writes the tab with SET_DATA_SLOT, and Update rewrites it with UPDATE_SLOT using the same
 * arguments, so both read the current Text and Color. Invoke calls ItemSelected, if a handler is
 * attached, and passes this slot wrapped in the event args.
 */
using LanviTec.UI;
using System;

namespace LanviTec.Scaleforms.Frontend
{
    public class FrontendLobbyTabSlot : FrontendLobbySlotInterface
    {
        public FrontendLobbyTabSlot(int slot, HudColors tabColor, string text)
        {
            Color = (int)tabColor;
            Slot = slot;
            Text = text;
        }

        public FrontendLobbyTabSlot(int slot, int color, string text)
        {
            Color = color;
            Slot = slot;
            Text = text;
        }

        /// <summary>
        /// The tab slot.
        /// </summary>
        public int Slot { get; set; }

        /// <summary>
        /// The tab color.
        /// </summary>
        public int Color { get; set; }

        /// <summary>
        /// The tab text.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Null until a handler is attached; in that case Invoke does nothing.
        /// </summary>
        public FrontendLobbyItemSelectedHandler ItemSelected;

        public void Add()
        {
            Scaleforms.CallFunctionFrontend("SET_DATA_SLOT", 0, Slot, 0, 0, 2, 3, 1, Text, false, -1, 0, Color, true);
        }

        public void Update()
        {
            Scaleforms.CallFunctionFrontend("UPDATE_SLOT", 0, Slot, 0, 0, 2, 3, 1, Text, false, -1, 0, Color, true);
        }

        public void Remove()
        {
            Scaleforms.CallFunctionFrontend("SET_DATA_SLOT_EMPTY", 0, Slot);
            GC.SuppressFinalize(this);
        }

        public void Invoke(object sender)
        {
            ItemSelected?.Invoke(sender, new FrontendLobbyItemSelectedArgs(this));
        }

        public void Control(FrontendLobby frontendLobby)
        {

        }
    }
}
