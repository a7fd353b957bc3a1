using LanviTec.Core;
using GTA.Native;
using System.Drawing;

namespace LanviTec.UI
{
    /// <summary>
    /// Layout helpers in the library's 1080-high virtual screen, whose width follows the aspect
    /// ratio (1920 at 16:9).
    /// </summary>
    public static class SafezoneTools
    {
        /// <summary>
        /// The virtual screen size: 1080 high, 1080 times the aspect ratio wide.
        /// </summary>
        public static SizeF ResolutionMaintainRatio
        {
            get
            {
                int screenw = GTA.UI.Screen.Resolution.Width, screenh = GTA.UI.Screen.Resolution.Height;
                const float height = 1080f;
                float ratio = (float)screenw / screenh;
                return new SizeF(height * ratio, height);
            }
        }

        /// <summary>
        /// The top-left corner of the player's safezone (the inset on each side) in virtual
        /// units. The safezone size runs from 0.9 to 1.0: 0.9 at 16:9 gives (96, 54), 1.0 gives
        /// (0, 0).
        /// </summary>
        public static PointF SafezoneBounds
        {
            get
            {
                float size = Function.Call<float>(Hash.GET_SAFE_ZONE_SIZE);
                float inset = (1f - size) / 2f;
                SizeF res = ResolutionMaintainRatio;
                return new PointF(res.Width * inset, res.Height * inset);
            }
        }

        /// <summary>
        /// Whether the mouse cursor is inside the area with the given top-left corner and size,
        /// both in virtual units. Same edge rules as CoreSprite.IsCursorAbove: X includes both
        /// edges, Y excludes both.
        /// </summary>
        public static bool IsCursorInArea(PointF position, SizeF size)
        {
            SizeF res = ResolutionMaintainRatio;
            float mouseX = Pads.GetControlUnboundNormal(2, 239) * res.Width;
            float mouseY = Pads.GetControlUnboundNormal(2, 240) * res.Height;

            bool cursorWithinX = mouseX >= position.X && mouseX <= position.X + size.Width;
            bool cursorWithinY = mouseY > position.Y && mouseY < (position.Y + size.Height);

            return cursorWithinX && cursorWithinY;
        }
    }
}
