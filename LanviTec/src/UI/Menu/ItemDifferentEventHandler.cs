namespace LanviTec.UI.Menu
{
    /// <summary>
    /// Represents the method that will handle the NodeItemDifferentEvent or NodeItemChangedEvent event raised when an item has been selected, but is not on this node.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void ItemDifferentEventHandler<T>(object sender, ItemDifferentEventArgs<T> e);
}
