/*
 * Draws on-screen text, a formatted integer and sprites through the game's native text and sprite
 * commands. Positions and sizes are in pixels on a virtual canvas that is always 1080 high and
 * whose width follows the screen's aspect ratio. Each Draw converts those pixels to the 0–1 screen
 * fractions the natives take, then applies font, scale, colour and alignment before the begin/end
 * text command pair. CoreSprite streams its texture dictionary on first draw and releases it in
 * Delete, and IsCursorAbove tests the cursor against the same pixel rectangle that Draw uses.
 */
using System.Collections.Generic;
using System.Linq;
using WinFormsColor = System.Drawing.Color;
using WinFormsPointF = System.Drawing.PointF;
using WinFormsRectangleF = System.Drawing.RectangleF;
using WinFormsSizeF = System.Drawing.SizeF;
using GTAUIFont = GTA.UI.Font;
using GTAUIAlignment = GTA.UI.Alignment;
using static GTA.Native.Function;
using GTA;
using GTA.Native;
using System;

namespace LanviTec.UI.Elements
{

    public class CoreTakeText
    {
        /// <summary>
        /// The integer inserted into the text label when drawn.
        /// </summary>
        public int Take { get; set; }
        public WinFormsPointF Position { get; set; }
        public GTAUIAlignment TextAlignment { get; set; }
        public float Scale { get; set; }
        public WinFormsColor Color { get; set; }
        /// <summary>
        /// Opacity sent with Color to SET_TEXT_COLOUR, from 0 (transparent) to 255 (opaque).
        /// </summary>
        public int Alpha { get; set; } = 255;

        public CoreTakeText(int take, WinFormsPointF position, GTAUIAlignment alignment, float scale, WinFormsColor color, int alpha = 255)
        {
            Take = take;
            Position = position;
            TextAlignment = alignment;
            Scale = scale;
            Color = color;
            Alpha = alpha;
        }

        /// <summary>
        /// Draw the <see cref="CoreTakeText"/>
        /// </summary>
        public void Draw()
        {
            // Converts the pixel Position to screen fractions. On a 1920x1080 screen the ratio is
            // 1.777…, so width is 1920 and a point at (960, 540) becomes (0.5, 0.5). Because
            // height is fixed at 1080, the layout scales with vertical resolution and stretches
            // horizontally to fit wider screens.
            int screenw = GTA.UI.Screen.Resolution.Width, screenh = GTA.UI.Screen.Resolution.Height;
            const float height = 1080f;
            float ratio = (float)screenw / screenh;
            float width = height * ratio;
            float x = Position.X / width;
            float y = Position.Y / height;

            // Style settings are issued before the text command they affect, and they are issued
            // again on every Draw.
            Call(Hash.SET_TEXT_FONT, 0);
            Call(Hash.SET_TEXT_SCALE, 1.0f, Scale);
            Call(Hash.SET_TEXT_COLOUR, Color.R, Color.G, Color.B, Alpha);
            switch (TextAlignment)
            {
                case GTAUIAlignment.Center:
                    Call(Hash.SET_TEXT_CENTRE, true);
                    break;
                // Right alignment needs a wrap boundary. SET_TEXT_WRAP from 0 to x makes x the
                // edge the text is justified against, so Position.X marks the right end of the
                // text. Left alignment takes neither branch and adds no calls.
                case GTAUIAlignment.Right:
                    Call(Hash.SET_TEXT_RIGHT_JUSTIFY, true);
                    Call(Hash.SET_TEXT_WRAP, 0, x);
                    break;
            }
            // The label is filled with Take twice, first as a plain integer component and then as
            // a formatted integer component.
            Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "ESDOLLA");
            Call(Hash.ADD_TEXT_COMPONENT_INTEGER, Take);
            Call(Hash.ADD_TEXT_COMPONENT_FORMATTED_INTEGER, Take, 1);
            Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, x, y);
        }
    }

    /// <summary>
    /// A class which draws text
    /// </summary>
    public class CoreText
    {
        public string Text { get; set; }
        public GTAUIFont Font { get; set; }
        public WinFormsPointF Position { get; set; }
        public float Scale { get; set; }
        public WinFormsColor Color { get; set; } = WinFormsColor.White;
        public GTAUIAlignment Alignment { get; set; }

        /// <summary>
        /// Measures the rendered width of Text in virtual pixels. It adds Text as a substring and
        /// applies the same font, scale, colour and alignment that Draw uses. The native returns
        /// the width as a screen fraction, which is multiplied by the virtual canvas width: on a
        /// 16:9 screen, 0.1 becomes 0.1 × 1920 = 192.
        /// </summary>
        public float Width
        {
            get
            {
                // The list holds only Text, so exactly one substring component is added.
                List<String> emptystring = new List<String> { Text };

                Call(Hash.BEGIN_TEXT_COMMAND_GET_SCREEN_WIDTH_OF_DISPLAY_TEXT, "CELL_EMAIL_BCON");
                foreach (var item in emptystring.ToList())
                {
                    Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, item);
                }
                emptystring.Clear();
                Call(Hash.SET_TEXT_FONT, (int)Font);
                Call(Hash.SET_TEXT_SCALE, 1.0f, Scale);
                Call(Hash.SET_TEXT_COLOUR, Color.R, Color.G, Color.B, Alpha);
                switch (Alignment)
                {
                    case GTAUIAlignment.Center:
                        Call(Hash.SET_TEXT_CENTRE, true);
                        break;
                    case GTAUIAlignment.Right:
                        Call(Hash.SET_TEXT_RIGHT_JUSTIFY, true);
                        Call(Hash.SET_TEXT_WRAP, 0, Position.X);
                        break;
                }
                return Call<float>(Hash.END_TEXT_COMMAND_GET_SCREEN_WIDTH_OF_DISPLAY_TEXT, true) * 1.0f * (1080f * GTA.UI.Screen.AspectRatio);
            }
        }

        public int Alpha { get; set; } = 255;

        /// <summary>
        /// Draw applies the shadow fields only when ShadowEnabled is true, and Width ignores them.
        /// </summary>
        public bool ShadowEnabled { get; set; }

        public int ShadowDistance { get; set; }
        public WinFormsColor ShadowColor { get; set; }
        public int ShadowAlpha { get; set; }

        /// <summary>
        /// Create an instance of the <see cref="CoreText"/> class.
        /// </summary>
        /// <param name="text">The text to draw</param>
        /// <param name="position"></param>
        /// <param name="alignment"></param>
        /// <param name="scale"></param>
        /// <param name="font"></param>
        /// <param name="alpha"></param>
        /// <param name="shadowEnabled"></param>
        /// <param name="shadowDistance"></param>
        /// <param name="shadowColor"></param>
        /// <param name="shadowAlpha"></param>
        public CoreText(string text, WinFormsPointF position, GTAUIAlignment alignment, float scale, GTAUIFont font = GTAUIFont.ChaletLondon, int alpha = 255, bool shadowEnabled = false, int shadowDistance = 1, WinFormsColor shadowColor = default, int shadowAlpha = 100)
        {
            this.Text = text;
            this.Position = position;
            this.Alignment = alignment;
            this.Scale = scale;
            this.Font = font;
            this.Alpha = alpha;

            this.ShadowEnabled = shadowEnabled;
            this.ShadowDistance = shadowDistance;
            this.ShadowColor = shadowColor;
            this.ShadowAlpha = shadowAlpha;
        }
        /// <summary>
        /// Sets Color explicitly and leaves the shadow off. The other constructor keeps Color at
        /// its White default instead.
        /// </summary>
        public CoreText(string text, WinFormsPointF position, GTAUIAlignment alignment, float scale, WinFormsColor color, GTAUIFont font = GTAUIFont.ChaletLondon, int alpha = 255)
        {
            this.Text = text;
            this.Position = position;
            this.Alignment = alignment;
            this.Scale = scale;
            this.Color = color;
            this.Font = font;
            this.Alpha = alpha;
        }

        /// <summary>
        /// Draw the <see cref="CoreText"/>
        /// </summary>
        public void Draw(int chunkSize = 90)
        {
            // Uses the same pixel-to-fraction conversion and style order as CoreTakeText.Draw, and
            // adds an optional drop shadow before the text command begins.
            int screenw = GTA.UI.Screen.Resolution.Width, screenh = GTA.UI.Screen.Resolution.Height;
            const float height = 1080f;
            float ratio = (float)screenw / screenh;
            float width = height * ratio;
            float x = Position.X / width;
            float y = Position.Y / height;

            Call(Hash.SET_TEXT_FONT, ((int)Font));
            Call(Hash.SET_TEXT_SCALE, 1.0f, Scale);
            Call(Hash.SET_TEXT_COLOUR, Color.R, Color.G, Color.B, Alpha);
            switch (Alignment)
            {
                case GTAUIAlignment.Center:
                    Call(Hash.SET_TEXT_CENTRE, true);
                    break;
                case GTAUIAlignment.Right:
                    Call(Hash.SET_TEXT_RIGHT_JUSTIFY, true);
                    Call(Hash.SET_TEXT_WRAP, 0, x);
                    break;
            }
            if (ShadowEnabled)
            {
                Call(Hash.SET_TEXT_DROPSHADOW, ShadowDistance, ShadowColor.R, ShadowColor.G, ShadowColor.B, ShadowAlpha);
            }
            Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "jamyfafi");
            // The whole Text string goes in as one player-name substring component of the label.
            Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, Text);
            Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, x, y);
        }
    }
    /// <summary>
    /// A class which draws a sprite
    /// </summary>
    public class CoreSprite
    {
        /// <summary>
        /// The texture dictionary is what Draw streams in and Delete releases. The texture name
        /// selects the image within that dictionary.
        /// </summary>
        public string _textureDict, _textureName;
        public WinFormsPointF Position { get; set; }
        public WinFormsSizeF Size { get; set; }
        /// <summary>
        /// The rotation is passed unchanged to DRAW_SPRITE.
        /// </summary>
        public float Heading;
        public WinFormsColor Color;
        public int Alpha { get; set; } = 255;
        public bool Visible = true;

        public CoreSprite(string textureDict, string textureName, WinFormsPointF position, WinFormsSizeF size, float heading, WinFormsColor color, int alpha = 255)
        {
            this._textureDict = textureDict;
            this._textureName = textureName;

            this.Position = position;
            this.Size = size;
            this.Heading = heading;
            this.Color = color;
            this.Alpha = alpha;
            this.Visible = true;
        }
        public void Draw()
        {
            // Yields with Wait(0) once per frame until the dictionary is loaded. The first Draw
            // for a new dictionary can therefore span several frames and must run in a script that
            // is allowed to yield.
            while (!Call<bool>(Hash.HAS_STREAMED_TEXTURE_DICT_LOADED, _textureDict))
            {
                Call(Hash.REQUEST_STREAMED_TEXTURE_DICT, _textureDict, true);
                Script.Wait(0);
            }
            // Screen width / height
            int screenw = GTA.UI.Screen.Resolution.Width, screenh = GTA.UI.Screen.Resolution.Height;
            const float height = 1080f;
            float ratio = (float)screenw / screenh;
            float width = height * ratio;

            // DRAW_SPRITE places sprites by their centre, so half of the converted size is added
            // to the top-left Position. For a 100x50 sprite at (0, 0) on 1920x1080, w ≈ 0.0521 and
            // h ≈ 0.0463, which gives a centre of about (0.0260, 0.0231).
            float w = Size.Width / width;
            float h = Size.Height / height;

            // Position (converted)
            float x = (Position.X / width) + w * 0.5f;
            float y = (Position.Y / height) + h * 0.5f;

            Call(Hash.DRAW_SPRITE, _textureDict, _textureName, x, y, w, h, Heading, Color.R, Color.G, Color.B, Alpha);
        }

        /// <summary>
        /// Scales the two unbound control values, each a 0–1 fraction, to virtual pixels using the
        /// same canvas as Draw. It then tests them against the sprite's top-left rectangle. The X
        /// test includes both edges, while the Y test excludes both edges.
        /// </summary>
        public bool IsCursorAbove()
        {
            float mouseX = Core.Pads.GetControlUnboundNormal(2, 239) * (1080f * GTA.UI.Screen.AspectRatio);
            float mouseY = Core.Pads.GetControlUnboundNormal(2, 240) * 1080f;

            bool cursorWithinX = mouseX >= Position.X && mouseX <= Position.X + Size.Width;
            bool cursorWithinY = mouseY > Position.Y && mouseY < (Position.Y + Size.Height);

            return cursorWithinX && cursorWithinY;
        }

        /// <summary>
        /// Releases the dictionary only when it is loaded. The object stays usable, and a later
        /// Draw would request and stream the dictionary again.
        /// </summary>
        public void Delete()
        {
            if (Call<bool>(Hash.HAS_STREAMED_TEXTURE_DICT_LOADED, _textureDict))
            {
                Call(Hash.SET_STREAMED_TEXTURE_DICT_AS_NO_LONGER_NEEDED, _textureDict);
            }
        }
    }
}
