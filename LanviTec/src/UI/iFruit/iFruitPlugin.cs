namespace LanviTec.UI.iFruit
{
    /// <summary>
    /// An interface for iFruit plugins.
    /// </summary>
    public interface iFruitPlugin
    {
        /// <summary>
        /// Adds an app to iFruit.
        /// </summary>
        /// <param name="handle"></param>
        void Add(int handle);

        /// <summary>
        /// Removes an app from iFruit.
        /// </summary>
        /// <param name="handle"></param>
        void Remove(int handle);

        /// <summary>
        /// Disposes of the plugin.
        /// </summary>
        void Dispose();
    }
}
