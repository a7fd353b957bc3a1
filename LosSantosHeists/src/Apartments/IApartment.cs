namespace LosSantosHeists.Apartments
{
    /// <summary>
    /// An apartment held in <see cref="ApartmentPool"/>, which updates it every tick and disposes
    /// it on abort.
    /// </summary>
    public interface IApartment
    {
        /// <summary>
        /// Whether the player owns the apartment.
        /// </summary>
        bool IsOwned { set; }

        bool HasApartmentLoaded { get; }

        /// <summary>
        /// The planning board controller of the loaded apartment.
        /// </summary>
        HeistPlanningController PlanningController { get; }

        void Update();

        void Dispose();

        void PlayHeistCutscene(string cutscene);

        void LoadApartment();
    }
}
