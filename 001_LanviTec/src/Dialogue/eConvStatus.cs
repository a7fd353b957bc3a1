namespace LanviTec.Dialogue
{
    /// <summary>
    /// Shows whether a conversation is running.
    /// </summary>
    public enum eConversationStatus
    {
        Free = 0,
        Active = 1
    }
}
