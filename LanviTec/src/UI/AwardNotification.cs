/*
 * Posts an award-style message to the game's notification feed with a texture, an RP value and a
 * colour, and keeps the returned feed handle so Remove can take the item down again.
 */
using System;
using GTA;
using GTA.Native;

namespace LanviTec.UI
{
    public class AwardNotification : NotificationInterface
    {
        public AwardNotification(
            string title,
            string text,
            string txd,
            string txn,
            int rp,
            HudColors awardColor
        )
        {
            Title = title;
            Text = text;
            Txd = txd;
            Txn = txn;
            RP = rp;
            AwardColor = (int)awardColor;
        }

        /// <summary>
        /// Leaves Text null, so Show posts the title alone; the colour is taken as a raw int
        /// instead of a HudColors value.
        /// </summary>
        public AwardNotification(
            string title,
            string txd,
            string txn,
            int rp,
            int awardColor
        )
        {
            Title = title;
            Txd = txd;
            Txn = txn;
            RP = rp;
            AwardColor = awardColor;
        }

        public string Title { get; set; }
        public string Text { get; set; }

        public string Txd { get; set; }
        public string Txn { get; set; }

        public int RP { get; set; }
        public int AwardColor { get; set; }
        public int Handle { get; set; }

        public int Show()
        {
            Function.Call(Hash.BEGIN_TEXT_COMMAND_THEFEED_POST, "STRING");
            // The ~n~ token puts Text on a second line when Text is present.
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME,
                string.IsNullOrEmpty(Text) ? Title : Title + "~n~" + Text);

            return Handle = Function.Call<int>(
                Hash.END_TEXT_COMMAND_THEFEED_POST_AWARD,
                Txd,
                Txn,
                RP,
                AwardColor,
                "FM_GEN_UNLOCK"
            );
        }

        /// <summary>
        /// Any exception from the native call is replaced by a new Exception with a fixed message
        /// and no inner exception.
        /// </summary>
        public void Remove()
        {
            try
            {
                Function.Call(Hash.THEFEED_REMOVE_ITEM, Handle);
                System.GC.Collect();
            }
            catch
            {
                throw new Exception(
                    $"Error: LanviTec.UI.FeedNotification failed to remove the item.");
            }
        }
    }
}
