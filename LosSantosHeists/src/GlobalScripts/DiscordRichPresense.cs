/*
 * Keeps a Discord rich presence status in step with what the player is doing. The first Run call
 * creates and initializes the client, posts an "Initializing Scripts" status and records
 * StartTime. Every later call rebuilds the presence from the character creator, mission and
 * apartment state, reusing StartTime so the shown elapsed time counts from boot rather than
 * restarting each tick.
 */
using DiscordRPC;
using GTA;
using LosSantosHeists.CharacterCreation;
using LosSantosHeists.Interfaces;
using System;

namespace LosSantosHeists.GlobalScripts
{
    public class DiscordRichPresense : IGlobalScript
    {
        public DiscordRpcClient Client;

        public DateTime StartTime;

        /// <summary>
        /// 0 means the client has not been created yet and 1 means booted, so Run boots exactly
        /// once and then only updates.
        /// </summary>
        int scriptBooted = 0;

        public void _ScriptBootup()
        {
            Client = new DiscordRpcClient("YOUR_DISCORD_APPLICATION_ID");
            Client?.Initialize();
            Client?.SetPresence(new RichPresence()
            {
                State = "Initializing Scripts",
                Timestamps = new Timestamps(DateTime.Now),
                Assets = new Assets()
                {
                    LargeImageKey = "lsh_logo"
                }
            });
            StartTime = DateTime.Now;
            scriptBooted = 1;
        }

        public void Run()
        {
            if (scriptBooted == 0)
            {
                _ScriptBootup();
                return;
            }

            if (scriptBooted == 1)
            {
                var message = string.Empty;

                // The checks run in priority order, so the character creator wins over a mission.
                // When an apartment is set but not loaded, message stays empty.
                if (CharacterCreator.scriptRunning) message = "Character Creator";
                else if (LanviTec.GameWorld.Mission.IsOnMission) message = $"On Job: {LanviTec.GameWorld.Mission.Name}";
                else if (Apartments.ApartmentPool.CurrentPlayersApartment != null)
                {
                    if (Apartments.ApartmentPool.CurrentPlayersApartment.HasApartmentLoaded) message = "Inside their Apartment";
                }
                else message = "Freemode";

                Client?.SetPresence(new RichPresence()
                {
                    State = message,
                    Timestamps = new Timestamps(StartTime),
                    Assets = new Assets()
                    {
                        LargeImageKey = "lsh_logo"
                    }
                });
            }
        }

        public void Aborted()
        {
            // Client is null after this, so the null-conditional calls in Run skip any further
            // presence updates.
            Client?.Dispose();
            Client = null;
            GC.Collect();
        }
    }
}
