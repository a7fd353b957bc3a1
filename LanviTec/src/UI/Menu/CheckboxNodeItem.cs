/*
 * A menu item that draws a tick box at the right of its row. It flips IsChecked when the selected
 * item is accepted with the controller or clicked with the mouse, and a 500 ms game-time cooldown
 * limits how often it can flip.
 */
using LanviTec.UI.Elements;
using GTA;
using System.Drawing;

namespace LanviTec.UI.Menu
{
    public class CheckboxNodeItem : ItemNodeBase
    {
        public bool CanBeSelected { get; set; } = true;

        private string Txd = "commonmenu";

        public CheckboxNodeItem(string text, string description) : base(text, description)
        {
        }

        public bool IsChecked { get; set; }

        private int GameTimer;

        /// <summary>
        /// Picks the dark texture variant when the item's Color is exactly Color.Black and the
        /// light one otherwise; the ticked or blank shape follows IsChecked.
        /// </summary>
        private string GetCorrectTxnString(Color color)
        {
            if (color == Color.Black)
            {
                if (IsChecked)
                {
                    return "shop_box_tickb";
                }
                else
                {
                    return "shop_box_blankb";
                }
            }
            else
            {
                if (IsChecked)
                {
                    return "shop_box_tick";
                }
                else
                {
                    return "shop_box_blank";
                }
            }
        }

        public override void Draw()
        {
            base.Draw();

            var res = SafezoneTools.ResolutionMaintainRatio;
            var bounds = SafezoneTools.SafezoneBounds;

            CoreSprite checkbox = new CoreSprite(Txd, GetCorrectTxnString(Color), new PointF((int)bounds.X + 380f, PositionY - 10f), new SizeF(50, 50), 0, Color.FromArgb(255, 255, 255), 255);
            checkbox.Draw();

            if (IsSelected && CanBeSelected)
            {
                // Accept uses IsControlPressed, so holding it flips the box again every 500 ms,
                // while the mouse path needs a fresh Attack press over the sprite. GameTimer
                // starts at 0, so the first press acts at once.
                if ((Game.IsControlPressed(Control.FrontendAccept) && Game.GameTime > GameTimer) || (Game.LastInputMethod == InputMethod.MouseAndKeyboard && checkbox.IsCursorAbove() && Game.IsControlJustPressed(Control.Attack) && Game.GameTime > GameTimer))
                {
                    GameTimer = Game.GameTime + 500;
                    IsChecked = !IsChecked;
                }
            }
        }
    }
}
