using GTA;
using GTA.Native;
using LosSantosHeists.Interfaces;

namespace LosSantosHeists.Xmas
{
    /// <summary>
    /// Snow is turned on through static Setup and off through Clear. Registered with the global
    /// scripts in Startup, Run reduces grip on the player's current vehicle while the snow is on.
    /// </summary>
    public class XmasSnow : IGlobalScript
    {
        /// <summary>
        /// A raw native hash with no name in the Hash enum; it gets true in Setup and false in
        /// Clear.
        /// </summary>
        private const Hash SnowFootstepsHash = (Hash)0x6E9EF3A33C8899F8;

        public static bool Enabled { get; set; }
        public static void Setup()
        {
            // The weather persists until Clear, so Aborted must call Clear to put back clear
            // weather.
            Function.Call(Hash.SET_WEATHER_TYPE_NOW_PERSIST, "XMAS");
            Function.Call(SnowFootstepsHash, true);
            Function.Call(Hash.SET_SNOW, 1.0f);
            Enabled = true;
        }
        public static void Clear()
        {
            Function.Call(Hash.SET_WEATHER_TYPE_NOW_PERSIST, "CLEAR");
            Function.Call(SnowFootstepsHash, false);
            Function.Call(Hash.SET_SNOW, 0.0f);
            if (Game.Player.Character.IsInVehicle())
            {
                Function.Call(Hash.SET_VEHICLE_REDUCE_GRIP, Game.Player.Character.CurrentVehicle, false);
            }
            Enabled = false;
        }
        public void Run()
        {
            if (Enabled && Game.Player.Character.IsInVehicle())
            {
                Function.Call(Hash.SET_VEHICLE_REDUCE_GRIP, Game.Player.Character.CurrentVehicle, true);
            }
        }
        public void Aborted()
        {
            Clear();
        }
    }
}
