/*
 * Base for menu rows. Draw renders the title and an optional badge at the row position, and raises
 * ItemSelected when the selected row is accepted or clicked. The subclasses here call base.Draw
 * and then add their own right-hand content.
 */
using LanviTec.UI.Elements;
using GTA;
using System;
using System.Drawing;
using Alignment = GTA.UI.Alignment;

namespace LanviTec.UI.Menu
{
    public abstract class ItemNodeBase
    {
        public float PositionX { get; set; }
        public float PositionY { get; set; }
        public float Height { get; private set; } = 36.5f;

        public bool ShowDescWarning { get; set; } = false;

        public Color Color { get; set; }

        public string Title { get; set; }
        public string Description { get; set; }

        public float Offset { get; set; }

        public float ExtraDescRectHeight { get; set; }

        public int Alpha { get; set; } = 255;
        public bool IsVisible { get; set; } = true;
        public bool IsSelected { get; set; }

        public event ItemSelectedEventHandler ItemSelected;

        public ItemColorTheme Theme { get; set; }
        public Badge Badge { get; set; }

        public ItemNodeBase(string title, string description)
        {
            Title = title;
            Description = description;
            Color = Color.White;
        }

        public virtual void Draw()
        {
            if (!IsVisible)
                return;

            var bounds = SafezoneTools.SafezoneBounds;

            // The title is drawn at PositionY minus Offset, while the badge uses PositionY
            // unchanged.
            var itemText = new CoreText(Title, new PointF(PositionX, PositionY - Offset), Alignment.Left, 0.35f, Color, GTA.UI.Font.ChaletLondon, Alpha);
            itemText.Draw(90);

            if (Badge != null)
            {
                Badge.Draw(PositionY);
            }

            // There are two triggers. One is a fresh FrontendAccept press while selected. The
            // other is a fresh Attack press while selected with the cursor inside the 435x37.5
            // area starting at the title position.
            if ((IsSelected && Game.IsControlJustPressed(Control.FrontendAccept)) || IsSelected && SafezoneTools.IsCursorInArea(itemText.Position, new SizeF(435, 37.5f)) && Game.IsControlJustPressed(Control.Attack))
            {
                ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this));
            }
        }

        public virtual void Dispose() => GC.SuppressFinalize(this);
    }
}
