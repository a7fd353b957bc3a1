/*
 * Holds one phone contact. It writes itself into, or clears itself from, data list 2 of the phone
 * movie given by handle. Dispose releases the contact's streamed texture dictionary and blanks its
 * fields.
 */
using LanviTec.Core;
using GTA.Native;

namespace LanviTec.UI.iFruit.Elements
{
    public class Contact : iFruitPlugin
    {
        public int Slot { get; set; }

        public bool IconEnabled { get; set; }

        public string Name { get; set; }

        public string Txd { get; set; }

        public Contact(int slot, bool iconEnabled, string name, string txd)
        {
            Slot = slot;
            IconEnabled = iconEnabled;
            Name = name;
            Txd = txd;
        }

        /// <summary>
        /// The handle must be a loaded movie. The controller's ShowPhone calls this after it has
        /// filled the home-screen slots.
        /// </summary>
        public void Add(int handle) => Scaleforms.Scaleforms.CallFunction(handle, "SET_DATA_SLOT", 2, Slot, IconEnabled, Name, Txd, Txd);

        public void Remove(int handle) => Scaleforms.Scaleforms.CallFunction(handle, "SET_DATA_SLOT_EMPTY", 2, Slot);

        public void Dispose()
        {
            // An empty or null Txd skips the release, so a second Dispose only resets fields.
            if (!string.IsNullOrEmpty(Txd))
            {
                Streamings.RemoveStreamedTextureDict(Txd);
            }

            Slot = 0;

            IconEnabled = false;

            Name = null;

            Txd = null;

            System.GC.SuppressFinalize(this);
        }
    }
}
