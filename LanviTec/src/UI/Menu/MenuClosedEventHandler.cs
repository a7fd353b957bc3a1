namespace LanviTec.UI.Menu
{
    /// <summary>
    /// Represents the method that will handle the NodeClosedEvent event raised when a node is closed.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void MenuClosedEventHandler(object sender, MenuClosedEventArgs e);
}
