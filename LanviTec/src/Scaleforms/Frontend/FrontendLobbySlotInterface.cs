namespace LanviTec.Scaleforms.Frontend
{
    /// <summary>
    /// An interface for a Frontend Lobby slot.
    /// </summary>
    public interface FrontendLobbySlotInterface
    {
        /// <summary>
        /// The slot index of the item in the Frontend Lobby scaleform.
        /// </summary>
        int Slot { get; set; }

        /// <summary>
        /// Adds the item to the Frontend Lobby scaleform.
        /// </summary>
        void Add();

        /// <summary>
        /// Updates the item in the Frontend Lobby scaleform.
        /// </summary>
        void Update();

        /// <summary>
        /// Removes the item from the Frontend Lobby scaleform.
        /// </summary>
        void Remove();

        /// <summary>
        /// Allows the user to control this item in the Frontend Lobby scaleform.
        /// </summary>
        /// <param name="frontendLobby"></param>
        void Control(FrontendLobby frontendLobby);

        /// <summary>
        /// Invokes this item in the Frontend Lobby scaleform.
        /// </summary>
        /// <param name="sender"></param>
        void Invoke(object sender);
    }
}
