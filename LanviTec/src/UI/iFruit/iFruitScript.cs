namespace LanviTec.UI.iFruit
{
    /// <summary>
    /// An interface for iFruit plugin scripts.
    /// </summary>
    public interface iFruitScript
    {
        /// <summary>
        /// Invoked as the main script body.
        /// </summary>
        void Run();

        /// <summary>
        /// Invoked when the script was terminated.
        /// </summary>
        void Aborted();
    }
}
