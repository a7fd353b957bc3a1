using GTA;
using GTA.Native;

namespace LanviTec.Core
{
    /// <summary>
    /// Loads and plays the game's cutscenes. Load, then register entities, then start: the load
    /// blocks the calling script until the cutscene is ready, so it must run on a script thread.
    /// </summary>
    public static class Cutscenes
    {
        /// <summary>
        /// Requests the cutscene with the default flags (8) and waits until it has loaded.
        /// </summary>
        public static void LoadCutscene(string cutsceneName)
        {
            Function.Call(Hash.REQUEST_CUTSCENE, cutsceneName, 8);
            while (!Function.Call<bool>(Hash.HAS_CUTSCENE_LOADED))
            {
                Script.Wait(0);
            }
        }

        /// <summary>
        /// Requests only the sections set in <paramref name="playbackFlags"/> (one bit a section,
        /// e.g. 60 plays sections 2 to 5) and waits until it has loaded.
        /// </summary>
        public static void LoadCutsceneWithPlaybackList(string cutsceneName, int playbackFlags, int flags)
        {
            Function.Call(Hash.REQUEST_CUTSCENE_WITH_PLAYBACK_LIST, cutsceneName, playbackFlags, flags);
            while (!Function.Call<bool>(Hash.HAS_CUTSCENE_LOADED))
            {
                Script.Wait(0);
            }
        }

        /// <summary>
        /// Lets the cutscene animate an existing script entity under the cutscene's own name for
        /// it. Call after loading and before starting.
        /// </summary>
        public static void RegisterEntityForCutscene(GTA.Entity entity, string cutsceneEntityName)
        {
            Function.Call(Hash.REGISTER_ENTITY_FOR_CUTSCENE, entity, cutsceneEntityName, 0, 0, 0);
        }

        public static void StartCutscene() => Function.Call(Hash.START_CUTSCENE, 0);

        /// <summary>
        /// Moves the whole cutscene so that its origin is at the given position and heading.
        /// </summary>
        public static void SetCutsceneOrigin(float x, float y, float z, float heading)
        {
            Function.Call(Hash.SET_CUTSCENE_ORIGIN, x, y, z, heading, 0);
        }
    }
}
