/*
 * Base for the timer bars stacked at the bottom right of the screen. Draw places a translucent
 * black background and a right-aligned label on a row chosen by interval, and subclasses call it
 * first and then draw their value on the same row.
 */
using LanviTec.UI.Elements;
using GTA;
using System.Drawing;
using Alignment = GTA.UI.Alignment;
using Font = GTA.UI.Font;

namespace LanviTec.UI.Timerbars
{
    public abstract class TimerbarBase
    {
        public string Text { get; set; }
        public Font Font { get; set; }

        public bool Visible { get; set; } = true;

        public Color Color { get; set; } = Color.White;
        public float Height { get; set; } = 37;

        public TimerbarBase(string text, Font font = Font.ChaletLondon)
        {
            Text = text;
            Font = font;
        }

        public TimerbarBase(string text, Color color, Font font = Font.ChaletLondon)
        {
            Text = text;
            Color = color;
            Font = font;
        }

        public virtual void Draw(int interval)
        {
            // A hidden bar draws nothing; the pool doesn't draw it at all, so subclasses don't add
            // their value either.
            if (!Visible)
                return;

            var res = SafezoneTools.ResolutionMaintainRatio;
            var bounds = SafezoneTools.SafezoneBounds;

            // Rows rise by 4 units per interval step from 40 units above the bottom safezone edge:
            // interval 0 puts the background at 40, and interval 10 puts it at 80.
            new CoreSprite("timerbars", "all_black_bg", new PointF((int)res.Width - bounds.X - 298, (int)res.Height - bounds.Y - (40 + 4 * interval)), new SizeF(300, 37), 0f, Color.FromArgb(255, 255, 255), 150).Draw();

            // Text
            var text = new CoreText(Text, new PointF((int)res.Width - bounds.X - 220, (int)res.Height - bounds.Y - (34 + 4 * interval)), Alignment.Right, 0.3f, Color, Font.ChaletLondon);
            text.Draw(90);
        }
    }
}
