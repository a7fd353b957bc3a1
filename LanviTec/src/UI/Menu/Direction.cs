namespace LanviTec.UI.Menu
{
    /// <summary>
    /// Enumerates directions of inputs.
    /// </summary>
    /// <remarks>
    /// Normally used for menu navigation.
    /// </remarks>
    public enum Direction
    {
        // Horizontal on the D-Pad.
        Left = 0,
        Right = 1,

        // Vertical on the D-Pad.
        Up = 188,
        /// <summary>
        /// Down (187) is below Up (188), so never order directions by value.
        /// </summary>
        Down = 187,
    }
}
