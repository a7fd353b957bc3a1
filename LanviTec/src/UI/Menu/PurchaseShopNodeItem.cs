/*
 * A shop row with three states checked in order: a locked row shows a lock icon, a purchased row
 * shows a tick, and any other row shows its price and can be bought. PlayerCash is not read from
 * the game here, so the owner must keep it current.
 */
using LanviTec.UI.Elements;
using GTA;
using System.Drawing;
using Alignment = GTA.UI.Alignment;

namespace LanviTec.UI.Menu
{
    public class PurchaseShopNodeItem : ItemNodeBase
    {
        /// <summary>
        /// Hides the base Alpha; only the price text uses this one.
        /// </summary>
        public int Alpha { get; set; } = 255;
        public bool IsLocked { get; set; } = true;
        public PurchaseShopNodeItem(string title, string description, int price, bool isLocked) : base(title, description)
        {
            Price = price;
            IsLocked = isLocked;
        }

        public int SpecialItemID { get; set; }
        public int Price { get; set; }

        public int PlayerCash { get; set; }
        public bool HasBeenPurchased { get; set; }

        public ItemPurchasedEventHandler ItemPurchased;

        public override void Draw()
        {
            if (!IsVisible) return;
            base.Draw();

            var bounds = SafezoneTools.SafezoneBounds;

            if (IsLocked)
            {
                // Lock Image
                CoreSprite s = new CoreSprite("commonmenu", "shop_lock", new PointF((int)bounds.X + 380, PositionY - 10f), new SizeF(50, 50), 0, Color, 255);
                s.Draw();
            }
            else if (HasBeenPurchased)
            {
                CoreSprite s = new CoreSprite("commonmenu", "shop_tick_icon", new PointF((int)bounds.X + 380, PositionY - 10f), new SizeF(50, 50), 0, Color, 255);
                s.Draw();
            }
            else
            {
                // Price Text
                CoreTakeText takeText = new CoreTakeText(Price, new PointF(PositionX + 413, PositionY + 1.5f), Alignment.Right, 0.35f, Color, Alpha);

                takeText.Draw();

                // Buying needs PlayerCash of at least Price. With cash 500 and price 500 the
                // purchase proceeds. With 499 the price is dimmed to alpha 155 and stays dim,
                // since nothing here sets it back.
                if (PlayerCash >= Price)
                {
                    if (IsSelected && !IsLocked && !HasBeenPurchased && Game.IsControlJustPressed(Control.FrontendAccept))
                    {
                        ItemPurchased?.Invoke(this, new ItemPurchasedEventArgs(this, Price));

                        // Set after the event is raised, so from the next frame the tick is drawn
                        // and the purchase cannot fire twice.
                        HasBeenPurchased = true;
                    }
                }
                else
                {
                    Alpha = 155;
                }
            }
        }
    }
}
