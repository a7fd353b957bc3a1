/*
 * Stores a rectangle's position, size, colour and alpha in pixels of a reference canvas 1080 units
 * high. Draw turns those pixels into the screen fractions the DRAW_RECT native expects.
 */
using System.Drawing;
using GTA;
using GTA.Native;

namespace LanviTec.UI.Elements
{
    public class CoreRect
    {
        public PointF Position { get; set; }

        public SizeF Size { get; set; }

        public Color Color { get; set; } = Color.FromArgb(255, 255, 255);

        /// <summary>
        /// Sent to DRAW_RECT in place of the alpha channel of Color, which Draw ignores.
        /// </summary>
        public int Alpha { get; set; } = 255;

        public CoreRect(PointF position, SizeF size)
        {
            Position = position;
            Size = size;
        }

        public CoreRect(PointF position, SizeF size, Color color, int alpha)
        {
            Position = position;
            Size = size;
            Color = color;
            Alpha = alpha;
        }

        public void Draw()
        {
            int width = GTA.UI.Screen.Resolution.Width;
            int height = GTA.UI.Screen.Resolution.Height;
            float aspectRatio = (float)width / height;
            // The canvas width follows the aspect ratio. At 1920x1080 it is 1080 * 1.777… = 1920,
            // so a 192x108 size becomes 0.1 by 0.1, and position (96, 54) gives a centre of (0.1,
            // 0.1).
            float screenWidth = 1080f * aspectRatio;
            const float screenHeight = 1080f;

            float adjustedWidth = Size.Width / screenWidth;
            float adjustedHeight = Size.Height / screenHeight;

            // Get texture xCenter/yCenter from xPos/yPos by adding half the width/height.
            float adjustedXCenter = Position.X / screenWidth + adjustedWidth * 0.5f;
            float adjustedYCenter = Position.Y / screenHeight + adjustedHeight * 0.5f;
            Function.Call(Hash.DRAW_RECT, adjustedXCenter, adjustedYCenter, adjustedWidth, adjustedHeight, Color.R, Color.G, Color.B, Alpha);
        }
    }
}
