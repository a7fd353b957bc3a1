/*
 * A timer bar that shows Number, or "Number/MaxNumber" when ToggleSlash is set; for example, 3 and
 * 5 give "3/5". The bar's Color turns red once Number is 0.
 */
using LanviTec.UI.Elements;
using GTA;
using System.Drawing;
using Alignment = GTA.UI.Alignment;
using Font = GTA.UI.Font;

namespace LanviTec.UI.Timerbars
{
    public class NumberTimerbar : TimerbarBase
    {
        public NumberTimerbar(string text, Font font = Font.ChaletLondon) : base(text, font)
        {
        }

        public bool ToggleSlash { get; set; } = false;
        public bool IsFlashing { get; set; } = false;
        public int Number { get; set; }
        public int MaxNumber { get; set; }

        public override void Draw(int interval)
        {
            base.Draw(interval);

            var res = SafezoneTools.ResolutionMaintainRatio;
            var bounds = SafezoneTools.SafezoneBounds;

            // Set after base.Draw has drawn the label, so the label turns red from the next frame.
            // Nothing here resets the colour when Number rises again.
            if(Number == 0)
            {
                Color = Color.Red;
            }

            // Number
            if (ToggleSlash)
            {
                // No colour is passed here, so the number does not use Color.
                var numberWithSlash = new CoreText(Number.ToString() + "/" + MaxNumber.ToString(), new PointF((int)res.Width - bounds.X - 10, (int)res.Height - bounds.Y - (40 + 4 * interval)), Alignment.Right, 0.46f);
                numberWithSlash.Draw(90);
            }
            else
            {
                var number = new CoreText(Number.ToString(), new PointF((int)res.Width - bounds.X - 10, (int)res.Height - bounds.Y - (40 + 4 * interval)), Alignment.Right, 0.46f);
                number.Draw(90);
            }
        }
    }
}
