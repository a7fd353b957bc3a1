/*
 * Draws the black strip under the banner, with a caption on the left and a "position / count"
 * indicator on the right. The owner keeps SelectorIndex and ItemCount current.
 */
using LanviTec.UI.Elements;
using System;
using System.Drawing;
using Alignment = GTA.UI.Alignment;

namespace LanviTec.UI.Menu
{
    public class Header
    {
        public Header(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
        /// <summary>
        /// The default of 98 equals Banner.Height, which places the strip directly below the
        /// banner.
        /// </summary>
        public float Offset { get; set; } = 98;
        public float Height { get; set; } = 37.5f;

        public int SelectorIndex { get; set; }
        public int ItemCount { get; set; }

        public void Draw()
        {
            var bounds = SafezoneTools.SafezoneBounds;

            CoreRect rect = new CoreRect(new PointF(bounds.X - 2, bounds.Y + (Offset)), new SizeF(435, Height), Color.Black, 255);
            rect.Draw();

            // SelectorIndex is zero-based, so index 0 of 5 items shows "1 / 5".
            CoreText numberText = new CoreText((SelectorIndex + 1).ToString() + " / " + ItemCount.ToString(), new PointF(bounds.X + 420, bounds.Y + (Offset + 5f)), Alignment.Right, 0.35f, Color.White);
            CoreText text = new CoreText(Text, new PointF(bounds.X + 9, bounds.Y + (Offset + 5f)), Alignment.Left, 0.35f, Color.White);

            numberText.Draw(90);
            text.Draw(90);
        }

        /// <summary>
        /// Resets state only; this class holds no textures.
        /// </summary>
        public void Dispose()
        {
            Text = null;

            SelectorIndex = 0;
            ItemCount = 0;

            GC.SuppressFinalize(this);
        }
    }
}
