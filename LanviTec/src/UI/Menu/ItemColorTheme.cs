/*
 * Holds the colours for a menu row and draws the row's gradient_nav background. The background
 * uses the selected tab colour when the row is hovered and the normal tab colour otherwise. Draw
 * uses only the tab colours; the text colours are only stored here.
 */
using LanviTec.UI.Elements;
using GTA.Native;
using System;
using System.Drawing;

namespace LanviTec.UI.Menu
{
    public class ItemColorTheme
    {
        public Color NormalTabColor { get; set; }
        public Color SelectedTabColor { get; set; }

        public Color DefaultTextColor { get; set; }
        public Color SelectedTextColor { get; set; }

        public ItemColorTheme(Color normalTabColor, Color selectedTabColor, Color normalTextColor, Color selectedTextColor)
        {
            NormalTabColor = normalTabColor;
            SelectedTabColor = selectedTabColor;

            DefaultTextColor = normalTextColor;
            SelectedTextColor = selectedTextColor;
        }

        public void Draw(PointF position, bool isHovered)
        {
            var tabColor = NormalTabColor;

            if (isHovered)
            {
                tabColor = SelectedTabColor;
            }

            // The fixed 435x37.5 size matches the menu width and the click area that ItemNodeBase
            // uses. Alpha 200 keeps the gradient partly transparent.
            new CoreSprite("commonmenu", "gradient_nav", position, new SizeF(435, 37.5f), 0f, tabColor, 200).Draw();
        }

        public void Dispose()
        {
            if (Function.Call<bool>(Hash.HAS_STREAMED_TEXTURE_DICT_LOADED, "commonmenu"))
            {
                Function.Call(Hash.SET_STREAMED_TEXTURE_DICT_AS_NO_LONGER_NEEDED, "commonmenu");
            }

            GC.SuppressFinalize(this);
        }
    }
}
