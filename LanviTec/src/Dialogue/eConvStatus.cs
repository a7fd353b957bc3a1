namespace LanviTec.Dialogue
{
    /// <summary>
    /// Shows whether a conversation is running: Free before any has been run, Active while one
    /// plays, Ended once it has finished or been stopped.
    /// </summary>
    public enum eConvStatus
    {
        Free = 0,
        Active = 1,
        Ended = 2
    }
}
