namespace LanviTec.UI
{
    /// <summary>
    /// The game's HUD colour ids, as passed to scaleforms and feed posts.
    /// </summary>
    public enum HudColors
    {
        Green = 18
    }
}
