namespace LanviTec.UI.Menu
{
    /// <summary>
    /// Represents the method that will handle the NodeItemPurchasedEvent event raised when an item purchase is intended.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void ItemPurchasedEventHandler(object sender, ItemPurchasedEventArgs e);
}
