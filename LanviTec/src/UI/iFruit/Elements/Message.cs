/*
 * Represents a text from a Contact. Show posts it as a feed notification with the contact's
 * picture and plays the text tone. Add and Remove write it into, or clear it from, data list 6 of
 * the phone movie. Show and Remove both release the contact's texture dictionary.
 */
using LanviTec.Core;
using GTA.Native;

namespace LanviTec.UI.iFruit.Elements
{
    public class Message : iFruitPlugin
    {
        public int Slot { get; set; }

        public Contact Contact { get; set; }

        public string _message { get; set; }

        public Message(int slot, Contact contact, string message)
        {
            Slot = slot;

            Contact = contact;

            _message = message;
        }

        public void Show()
        {
            // The dictionary is requested before the feed post so the sender picture can be used,
            // and it is released right after. An empty Txd skips both steps.
            if (!string.IsNullOrEmpty(Contact.Txd))
            {
                Streamings.RequestStreamedTextureDict(Contact.Txd, 120000);
            }
            Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Text_Arrive_Tone", "Phone_SoundSet_Default");

            Function.Call(Hash.BEGIN_TEXT_COMMAND_THEFEED_POST, "STRING");

            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, _message);

            Function.Call<int>(Hash.END_TEXT_COMMAND_THEFEED_POST_MESSAGETEXT, Contact.Txd, Contact.Txd, true, 0, "", Contact.Name);

            if (!string.IsNullOrEmpty(Contact.Txd))
            {
                Streamings.RemoveStreamedTextureDict(Contact.Txd);
            }
        }

        /// <summary>
        /// The time shown in the slot is the in-game clock at the moment Add runs, not when the
        /// Message was built.
        /// </summary>
        public void Add(int handle) => Scaleforms.Scaleforms.CallFunction(handle, "SET_DATA_SLOT", 6, Slot, Function.Call<int>(Hash.GET_CLOCK_HOURS), Function.Call<int>(Hash.GET_CLOCK_MINUTES), Contact.Name, _message);

        public void Remove(int handle)
        {
            if (!string.IsNullOrEmpty(Contact.Txd))
            {
                Streamings.RemoveStreamedTextureDict(Contact.Txd);
            }
            Scaleforms.Scaleforms.CallFunction(handle, "SET_DATA_SLOT_EMPTY", 6, Slot);
        }

        public void Dispose()
        {
            Slot = 0;
            // Disposing the message also disposes its Contact, which releases that contact's
            // texture dictionary and clears its fields.
            Contact?.Dispose();
            Contact = null;
            _message = null;

            System.GC.SuppressFinalize(this);
        }
    }
}
