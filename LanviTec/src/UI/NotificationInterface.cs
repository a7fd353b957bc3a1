namespace LanviTec.UI
{
    /// <summary>
    /// An interface for a scripted notification system.
    /// </summary>
    public interface NotificationInterface
    {
        /// <summary>
        /// Each implementation decides what the returned int means.
        /// </summary>
        int Show();
    }
}
