namespace LanviTec.Scaleforms.Frontend
{
    /// <summary>
    /// An event handler called when an item is selected in the Frontend Lobby scaleform.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void FrontendLobbyItemSelectedHandler(object sender, FrontendLobbyItemSelectedArgs e);
}
