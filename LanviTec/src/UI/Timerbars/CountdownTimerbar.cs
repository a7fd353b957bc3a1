/*
 * A timer bar that shows a minutes-and-seconds countdown from TimerController. Each Draw copies
 * IsCountdownRunning into the controller, turns the text red at 0:30 and stops the run at 0:00.
 */
using LanviTec.Core;
using LanviTec.UI.Elements;
using GTA;
using System.Drawing;
using Alignment = GTA.UI.Alignment;
using Font = GTA.UI.Font;

namespace LanviTec.UI.Timerbars
{
    public class CountdownTimerbar : TimerbarBase
    {
        public bool IsCountdownRunning { get; set; } = false;
        public Timer TimerController;

        public CountdownTimerbar(string text, int mins, int secs) : base(text)
        {
            TimerController = new Timer(true);

            TimerController.Mins = mins;
            TimerController.Secs = secs;
        }

        public override void Draw(int interval)
        {
            base.Draw(interval);

            var res = SafezoneTools.ResolutionMaintainRatio;
            var bounds = SafezoneTools.SafezoneBounds;

            // Copied before the checks below, so a stop at 0:00 reaches the controller on the next
            // frame.
            TimerController.IsCountdownActive = IsCountdownRunning;

            if(TimerController.Mins == 0 && TimerController.Secs == 30)
            {
                // Set only when the time is exactly 0:30 and never set back, so the colour stays
                // red from then on.
                Color = Color.Red;
            }

            if(TimerController.Mins == 0 && TimerController.Secs == 0 && IsCountdownRunning)
            {
                IsCountdownRunning = false;
            }

            var name = new CoreText(TimerController.DisplayMinsAndSecs(), new PointF((int)res.Width - bounds.X - 10, (int)res.Height - bounds.Y - (40 + 4 * interval)), Alignment.Right, 0.46f, Color, Font.ChaletLondon);
            name.Draw(90);
        }
    }
}
