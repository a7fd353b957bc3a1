/*
 * Sets up and tears down the global game state for a scripted mission. Most settings are static
 * properties that read or write game natives directly, so every instance shares them and the last
 * constructor or StopAndClear to run wins. A constructor turns off respawning, applies the wanted
 * cap, name and densities, hides every blip and marks a mission as active. Update must then run
 * every frame to reapply the per-frame densities and music flags. StopAndClear reverses these
 * settings and resets the clock, weather and wanted level.
 */
using System;
using GTA;
using GTA.Native;

namespace LanviTec.GameWorld
{
    public class Mission
    {
        public static int WantedLevel
        {
            get => Game.Player.WantedLevel;
            set => Game.Player.WantedLevel = value;
        }

        public static int MaxWantedLevel
        {
            get => Function.Call<int>(Hash.GET_MAX_WANTED_LEVEL);
            set => Function.Call(Hash.SET_MAX_WANTED_LEVEL, value);
        }

        public static Weather CurrentWeather
        {
            get => World.Weather;
            set => World.Weather = value;
        }

        /// <summary>
        /// The getter reads the game clock into a TimeSpan. The setter passes only the Hours,
        /// Minutes and Seconds components, so any day part is dropped; for example, 1.02:30:00 sets
        /// the clock to 02:30:00.
        /// </summary>
        public static TimeSpan TimeOfDay
        {
            get
            {
                int hours = Function.Call<int>(Hash.GET_CLOCK_HOURS);
                int minutes = Function.Call<int>(Hash.GET_CLOCK_MINUTES);
                int seconds = Function.Call<int>(Hash.GET_CLOCK_SECONDS);

                return new TimeSpan(hours, minutes, seconds);
            }
            set
            {
                Function.Call(Hash.SET_CLOCK_TIME, value.Hours, value.Minutes, value.Seconds);
            }
        }

        public static string Name { get; set; } = null;

        /// <summary>
        /// These values are only stored here; they take effect when Update passes them to the
        /// this-frame density natives.
        /// </summary>
        public static float PedDensityMultiplier { get; set; } = 1.0f;
        public static float VehicleDensityMultiplier { get; set; } = 1.0f;

        public static bool IsOnMission { get; set; } = false;
        public void FuckOffCops() => Game.Player.WantedLevel = 0;

        public static bool CanStartMission() =>
            Function.Call<bool>(Hash.NETWORK_CAN_ENTER_MULTIPLAYER, Game.Player.Character);

        public void TriggerMusicEvent(string musicEvent) =>
            Function.Call(Hash.TRIGGER_MUSIC_EVENT, musicEvent);

        public void StopGTAOScore() => TriggerMusicEvent("GTA_ONLINE_STOP_SCORE");

        /// <summary>
        /// The density natives apply only to the current frame, so one call has a brief effect;
        /// this must be called every frame while the mission runs.
        /// </summary>
        public void Update()
        {
            GTA.Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, true);
            GTA.Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, true);

            Function.Call(Hash.SET_PED_DENSITY_MULTIPLIER_THIS_FRAME, PedDensityMultiplier);
            Function.Call(Hash.SET_VEHICLE_DENSITY_MULTIPLIER_THIS_FRAME, VehicleDensityMultiplier);
        }

        /// <summary>
        /// Restores what the constructors change: respawning back on, wanted and flight music flags
        /// cleared, every blip fully opaque, wanted level 0 and cap 5. It also sets the clock to
        /// 00:00:00, the weather to ExtraSunny and both density values to 0, which take effect only
        /// if Update is still called.
        /// </summary>
        public void StopAndClear()
        {
            StopGTAOScore();
            GTA.Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, false);
            GTA.Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, false);
            Core.Respawn.SetRespawnStat(true);
            FuckOffCops();
            MaxWantedLevel = 5;
            Name = null;
            TimeOfDay = new TimeSpan();
            CurrentWeather = Weather.ExtraSunny;
            World.PauseClock(false);

            PedDensityMultiplier = 0f;
            VehicleDensityMultiplier = 0f;

            foreach (Blip blip in World.GetAllBlips())
            {
                blip.Alpha = 255;
            }
            Game.IsMissionActive = false;
            IsOnMission = false;
        }

        public Mission(
            int maxWanted,
            string name,
            float pedDensity = 1f,
            float vehicleDensity = 1f
        )
        {
            Core.Respawn.SetRespawnStat(false);
            MaxWantedLevel = maxWanted;
            Name = name;
            PedDensityMultiplier = pedDensity;
            VehicleDensityMultiplier = vehicleDensity;

            foreach (Blip blip in World.GetAllBlips())
            {
                blip.Alpha = 0;
            }

            Game.IsMissionActive = true;
            IsOnMission = true;
        }

        public Mission(
            int maxWanted,
            string name,
            TimeSpan timeSpan,
            Weather weather,
            bool pauseClock,
            float pedDensity = 1f,
            float vehicleDensity = 1f
        )
        {
            Core.Respawn.SetRespawnStat(false);
            MaxWantedLevel = maxWanted;
            Name = name;
            TimeOfDay = timeSpan;
            CurrentWeather = weather;
            World.PauseClock(pauseClock);

            PedDensityMultiplier = pedDensity;
            VehicleDensityMultiplier = vehicleDensity;

            foreach (Blip blip in World.GetAllBlips())
            {
                blip.Alpha = 0;
            }

            Game.IsMissionActive = true;
            IsOnMission = true;
        }
    }
}
