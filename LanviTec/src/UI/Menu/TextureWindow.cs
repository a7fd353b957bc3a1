/*
 * Draws a 312x162 texture beside the menu, to the right of the 435-wide column and level with its
 * top. Dispose releases the texture dictionary if it is loaded and clears both names, so new names
 * must be set before Draw is called again.
 */
using LanviTec.UI.Elements;
using GTA.Native;
using System;
using System.Drawing;

namespace LanviTec.UI.Menu
{
    public class TextureWindow
    {
        public TextureWindow(string textureDict, string textureName)
        {
            TextureDict = textureDict;
            TextureName = textureName;
        }

        public string TextureDict { get; set; }
        public string TextureName { get; set; }

        public void Draw()
        {
            var bounds = SafezoneTools.SafezoneBounds;

            new CoreSprite(TextureDict, TextureName, new PointF(bounds.X + 435, bounds.Y), new SizeF(312, 162), 0, Color.FromArgb(255, 255, 255), 255).Draw();
        }

        public void Dispose()
        {
            // A null or empty dictionary name skips the native calls.
            if (!string.IsNullOrEmpty(TextureDict))
            {
                if (Function.Call<bool>(Hash.HAS_STREAMED_TEXTURE_DICT_LOADED, TextureDict))
                {
                    Function.Call(Hash.SET_STREAMED_TEXTURE_DICT_AS_NO_LONGER_NEEDED, TextureDict);
                }
            }

            TextureDict = null;
            TextureName = null;

            GC.SuppressFinalize(this);
        }
    }
}
