/*
 * Draws a menu item icon from the commonmenu texture dictionary, picked by Type and tinted by
 * Color, and switches to an alternate texture while IsSelected is true. Callers draw it each frame
 * at the item's Y position.
 */
using LanviTec.UI.Elements;
using GTA.Native;
using System;
using System.Drawing;

namespace LanviTec.UI.Menu
{
    public class Badge
    {
        public bool IsSelected { get; set; }

        public BadgeTypes Type { get; set; }
        public Color Color { get; set; } = Color.FromArgb(255, 255, 255);

        public enum BadgeTypes
        {
            Warning,
            Locked,
            Ticked,
            Barber
        }

        /// <summary>
        /// Indexed by (int)Type, so the entries must keep the BadgeTypes order. Only Barber has a
        /// distinct second pair, which is used while the badge is selected.
        /// </summary>
        public BadgeTextures[] textures = new BadgeTextures[]{
            new BadgeTextures("commonmenu", "mp_alerttriangle", "commonmenu", "mp_alerttriangle"), // Warning
            new BadgeTextures("commonmenu", "shop_lock", "commonmenu", "shop_lock"), // Locked
            new BadgeTextures("commonmenu", "shop_tick_icon", "commonmenu", "shop_tick_icon"), // Ticked
            new BadgeTextures("commonmenu", "shop_barber_icon_a", "commonmenu", "shop_barber_icon_b"), // Barber Shop
        };

        public Badge(BadgeTypes badgeType)
        {
            Type = badgeType;
        }

        public void Draw(float positionY)
        {
            var bounds = SafezoneTools.SafezoneBounds;

            string txd = textures[(int)Type].Txd;
            string txn = textures[(int)Type].Txn;

            if (IsSelected)
            {
                txd = textures[(int)Type].Txd2;
                txn = textures[(int)Type].Txn2;
            }

            // X sits 380 units right of the safezone edge, inside the 435-wide menu column; Y is
            // raised 9 units to line up with the item's row.
            CoreSprite s = new CoreSprite(txd, txn, new PointF((int)bounds.X + 380, positionY - 9f), new SizeF(50, 50), 0, Color, 255);
            s.Draw();
        }

        public void Dispose()
        {
            if (Function.Call<bool>(Hash.HAS_STREAMED_TEXTURE_DICT_LOADED, "commonmenu"))
            {
                Function.Call(Hash.SET_STREAMED_TEXTURE_DICT_AS_NO_LONGER_NEEDED, "commonmenu");
            }

            GC.SuppressFinalize(this);
        }
    }
}
