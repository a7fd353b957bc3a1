namespace LanviTec.UI.Menu
{
    /// <summary>
    /// Enumerates possible states of a node.
    /// </summary>
    public enum NodeMenuStateEnum
    {
        OPEN = 0,
        CLOSED = 1,
        /// <summary>
        /// No state uses 2, so states are not contiguous.
        /// </summary>
        IS_CLOSING = 3,
        ERROR = 4,
    }
}
