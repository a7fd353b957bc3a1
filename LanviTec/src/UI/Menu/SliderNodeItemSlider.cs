/*
 * A menu row with a horizontal slider: a 200-wide track, a 100-wide marker placed by CurrentValue,
 * a fixed white notch, and optional gender icons at both ends. While the row is selected, left and
 * right presses move the value by 1 with a sound, and the value is kept within 0 to 100.
 */
using LanviTec.UI.Elements;
using GTA;
using GTA.Native;
using System.Drawing;

namespace LanviTec.UI.Menu
{
    public class SliderNodeItemSlider : ItemNodeBase
    {
        public float CurrentValue { get; set; } = 50;
        public bool ShowGenderIcons { get; set; } = true;
        public Color SliderColor { get; set; } = Color.FromArgb(47, 92, 115);

        public SliderNodeItemSlider(string title, string description) : base(title, description)
        {
        }

        public override void Draw()
        {
            base.Draw();

            // Checked again because base.Draw's early return only leaves base.Draw itself. Without
            // this check, a hidden slider would still draw and take input.
            if (!IsVisible)
                return;

            var bounds = SafezoneTools.SafezoneBounds;

            // Background Slider
            new CoreRect(new PointF((int)bounds.X + 200, PositionY - 10f), new SizeF(200, 9), Color.FromArgb(47, 92, 115), 155).Draw();

            // The marker's left edge is the track start plus CurrentValue. A value of 0 puts the
            // marker over the first half of the track, 100 over the second half, and 50 centres
            // it.
            new CoreRect(new PointF((int)bounds.X + 200 + CurrentValue, PositionY - 10f), new SizeF(100, 9), Color.FromArgb(93, 182, 229), 255).Draw();

            new CoreRect(new PointF((int)bounds.X + 295, PositionY - 1), new SizeF(6, 15), Color.White, 255).Draw();

            // Gender Icons
            if (ShowGenderIcons)
            {
                new CoreSprite("mpleaderboard", "leaderboard_male_icon", new PointF((int)bounds.X + 215 + 180, PositionY - 10f), new SizeF(40, 40), 0f, Color, 255).Draw();
                new CoreSprite("mpleaderboard", "leaderboard_female_icon", new PointF((int)bounds.X + 215 - 50, PositionY - 10f), new SizeF(40, 40), 0f, Color, 255).Draw();
            }

            if (IsSelected)
            {
                if (Game.IsControlJustPressed(Control.FrontendRight))
                {
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_LEFT_RIGHT", "HUD_FRONTEND_DEFAULT_SOUNDSET");
                    CurrentValue += 1;
                }
                else if (Game.IsControlJustPressed(Control.FrontendLeft))
                {
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_LEFT_RIGHT", "HUD_FRONTEND_DEFAULT_SOUNDSET");
                    CurrentValue -= 1;
                }

                // Clamping only runs while the row is selected, so a value set outside 0 to 100 by
                // code is drawn as given until the row is selected.
                if (CurrentValue < 0)
                {
                    CurrentValue = 0;
                }

                if (CurrentValue > 100)
                {
                    CurrentValue = 100;
                }
            }
        }
    }
}
