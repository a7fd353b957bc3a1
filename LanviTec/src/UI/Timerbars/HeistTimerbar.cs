/*
 * A timer bar that shows Value as take text, with "Take" as the default label. The number is
 * right-aligned 10 units from the right safezone edge on the bar's row.
 */
using LanviTec.UI.Elements;
using GTA;
using System.Drawing;
using Alignment = GTA.UI.Alignment;
using Font = GTA.UI.Font;

namespace LanviTec.UI.Timerbars
{
    public class HeistTimerbar : TimerbarBase
    {
        public HeistTimerbar(string text = "Take", Font font = Font.ChaletLondon) : base(text, font)
        {
        }

        public int Value { get; set; }

        public override void Draw(int interval)
        {
            base.Draw(interval);

            var bounds = SafezoneTools.SafezoneBounds;

            // Number
            var number = new CoreTakeText(Value, new PointF((int)SafezoneTools.ResolutionMaintainRatio.Width - bounds.X - 10, (int)SafezoneTools.ResolutionMaintainRatio.Height - bounds.Y - (40 + 4 * interval)), Alignment.Right, 0.46f, Color);
            number.Draw();
        }
    }
}
