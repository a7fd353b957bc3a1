/*
 * Passed with ItemPurchased; Price is the item's price copied at the moment of purchase.
 */
namespace LanviTec.UI.Menu
{
    public class ItemPurchasedEventArgs
    {
        public PurchaseShopNodeItem Item;
        public int Price;
        public ItemPurchasedEventArgs(PurchaseShopNodeItem item, int price)
        {
            Item = item;
            Price = price;
        }

    }
}
