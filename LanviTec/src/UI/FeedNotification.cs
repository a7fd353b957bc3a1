/*
 * Posts a plain ticker message to the game's notification feed, optionally blinking, and stores
 * the handle the post returns so Remove can delete that item later.
 */
using System;
using GTA;
using GTA.Native;

namespace LanviTec.UI
{
    public class FeedNotification : NotificationInterface
    {
        public FeedNotification(string text, bool isBlinking = false)
        {
            Text = text;
            IsBlinking = isBlinking;
        }

        public string Text { get; set; }
        public int Handle { get; set; }

        public bool IsBlinking { get; set; }

        public int Show()
        {
            Function.Call(Hash.BEGIN_TEXT_COMMAND_THEFEED_POST, "STRING");
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, Text);

            return Handle = Function.Call<int>(Hash.END_TEXT_COMMAND_THEFEED_POST_TICKER,
                IsBlinking,
                true
            );
        }

        public void Remove()
        {
            try
            {
                // Handle is 0 until Show has run, so calling Remove before Show passes 0 to the
                // native.
                Function.Call(Hash.THEFEED_REMOVE_ITEM, Handle);
            }
            catch
            {
                throw new Exception(
                    $"Error: LanviTec.UI.FeedNotification failed to remove the item.");
            }
        }
    }
}
