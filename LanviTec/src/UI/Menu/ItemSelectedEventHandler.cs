namespace LanviTec.UI.Menu
{
    /// <summary>
    /// Represents the method that will handle the NodeItemSelectedEvent event raised when an item has been selected.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void ItemSelectedEventHandler(object sender, ItemSelectedEventArgs e);
}
