/*
 * Draws the menu's top banner each frame: a 435x98 sprite at the safezone corner, the title text
 * placed by Alignment, and optionally a fullscreen glare scaleform fed with the camera heading.
 * Dispose frees the glare movie and the commonmenu dictionary.
 */
using LanviTec.Scaleforms;
using LanviTec.UI.Elements;
using GTA;
using GTA.Native;
using System;
using System.Drawing;
using Alignment = GTA.UI.Alignment;
using Font = GTA.UI.Font;

namespace LanviTec.UI.Menu
{
    public class Banner
    {
        public string TextureDict { get; set; } = "commonmenu";
        public string TextureName { get; set; } = "interaction_bgd";

        public int Alpha { get; set; } = 255;
        public Color Color { get; set; } = Color.FromArgb(255, 255, 255);

        /// <summary>
        /// Handle of the glare movie. It is 0 until Draw loads the movie, and Dispose resets it to
        /// 0 so the next Draw loads it again.
        /// </summary>
        public int MPMenuGlareScaleform = 0;
        public bool HasGlare { get; set; } = true;

        public string Text { get; set; } = "Badass Menu";

        public Font Font { get; set; } = Font.HouseScript;
        public Alignment Alignment { get; set; } = Alignment.Left;

        /// <summary>
        /// Matches the banner sprite height and the default Header.Offset, so a header placed below
        /// starts where the banner ends.
        /// </summary>
        public int Height { get; private set; } = 98;

        public void Draw()
        {
            var bounds = SafezoneTools.SafezoneBounds;

            // Image
            new CoreSprite(TextureDict, TextureName, new PointF(bounds.X - 2, bounds.Y), new Size(435, 98), 0f, Color, Alpha).Draw();

            // The X anchor follows the alignment: 9 units in for left, 418 for right, and 210
            // (about half of 435) for center.
            switch (Alignment)
            {
                case Alignment.Left:
                    new CoreText(Text, new PointF(bounds.X + 9, bounds.Y + 25), Alignment.Left, 0.8f, Color.White, Font).Draw(90);
                    break;
                case Alignment.Right:
                    new CoreText(Text, new PointF(bounds.X + 418, bounds.Y + 25), Alignment.Right, 0.8f, Color.White, Font).Draw(90);
                    break;
                case Alignment.Center:
                    new CoreText(Text, new PointF(bounds.X + 210, bounds.Y + 25), Alignment.Center, 0.8f, Color.White, Font).Draw(90);
                    break;
            }

            if (HasGlare)
            {
                // Draw does not return until the movie reports loaded. Each pass requests the
                // movie again and keeps the latest handle.
                while (!Scaleforms.Scaleforms.HasScaleformMovieLoaded(MPMenuGlareScaleform))
                {
                    MPMenuGlareScaleform = Scaleforms.Scaleforms.RequestScaleformMovie("MP_MENU_GLARE", 5000);
                }

                // The current gameplay camera heading is sent every frame before the movie is
                // drawn.
                Scaleforms.Scaleforms.CallFunction(MPMenuGlareScaleform, "SET_DATA_SLOT", GameplayCamera.RelativeHeading);
                Scaleforms.Scaleforms.DrawScaleformMovieFullscreen(MPMenuGlareScaleform);
            }
        }

        public void Dispose()
        {
            if (Scaleforms.Scaleforms.HasScaleformMovieLoaded(MPMenuGlareScaleform))
            {
                Scaleforms.Scaleforms.DisposeScaleformMovie(MPMenuGlareScaleform);
                MPMenuGlareScaleform = 0;
            }

            if (Function.Call<bool>(Hash.HAS_STREAMED_TEXTURE_DICT_LOADED, "commonmenu"))
            {
                Function.Call(Hash.SET_STREAMED_TEXTURE_DICT_AS_NO_LONGER_NEEDED, "commonmenu");
            }

            GC.SuppressFinalize(this);
        }
    }
}
