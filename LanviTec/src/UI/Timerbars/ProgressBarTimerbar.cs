/*
 * A timer bar that shows a filled bar instead of a value. It draws a faint full-width track and a
 * fill whose width is 150 times Progress, so 0.4 gives 60 units.
 */
using LanviTec.UI.Elements;
using GTA;
using System;
using System.Drawing;
using Font = GTA.UI.Font;

namespace LanviTec.UI.Timerbars
{
    public class ProgressBarTimerbar : TimerbarBase
    {
        public ProgressBarTimerbar(string text, Color barColor, float progress = 1f, Font font = Font.ChaletLondon) : base(text, font)
        {
            // 27 replaces the base height of 37 and sets the bar's thickness.
            Height = 27;
            BarColor = barColor;
            Progress = progress;
        }

        public Color BarColor { get; set; } = Color.White;

        public float Progress { get; set; }

        public override void Draw(int interval)
        {
            base.Draw(interval);

            var res = SafezoneTools.ResolutionMaintainRatio;
            var bounds = SafezoneTools.SafezoneBounds;

            var bar = new PointF((int)res.Width - bounds.X - 160, (int)res.Height - bounds.Y - (34 + 4 * interval));

            new CoreSprite("timerbars", "damagebarfill_128", bar, new SizeF(150 * Progress, Height), 0, BarColor).Draw();
            new CoreSprite("timerbars", "damagebarfill_128", bar, new SizeF(150, Height), 0, BarColor, 50).Draw();

            // Clamping happens after drawing, so a value outside 0 to 1 is drawn once as given and
            // corrected for the next frame.
            if (Progress < 0)
            {
                Progress = 0;
            }

            if (Progress > 1)
            {
                Progress = 1;
            }
        }
    }
}
