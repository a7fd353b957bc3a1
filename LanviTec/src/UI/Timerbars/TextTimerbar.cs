/*
 * A timer bar that shows only its label and background, exactly as TimerbarBase draws them.
 */
using LanviTec.UI.Elements;
using GTA;
using System.Drawing;
using Font = GTA.UI.Font;

namespace LanviTec.UI.Timerbars
{
    public class TextTimerbar : TimerbarBase
    {
        public TextTimerbar(string text, Font font = Font.ChaletLondon) : base(text, font)
        {
        }

        public override void Draw(int interval)
        {
            base.Draw(interval);
        }
    }
}
