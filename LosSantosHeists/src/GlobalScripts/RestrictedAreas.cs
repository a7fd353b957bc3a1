/*
 * Switches off game-side restrictions around certain areas by terminating named game scripts and
 * clearing ambient alarm and announcer zones. It does this through static methods that callers
 * invoke when needed. Run does nothing, and Aborted requests each of the five terminated scripts
 * that is not currently loaded.
 */
using GTA;
using GTA.Native;
using LosSantosHeists.Interfaces;

namespace LosSantosHeists.GlobalScripts
{
    public class RestrictedAreas : IGlobalScript
    {
        public void Aborted()
        {
            //Restore the restrictions when the script is aborted.
            if (!Function.Call<bool>(Hash.HAS_SCRIPT_LOADED, "re_lossantosintl")) Function.Call(Hash.REQUEST_SCRIPT, "re_lossantosintl");
            if (!Function.Call<bool>(Hash.HAS_SCRIPT_LOADED, "re_prison")) Function.Call(Hash.REQUEST_SCRIPT, "re_prison");
            if (!Function.Call<bool>(Hash.HAS_SCRIPT_LOADED, "re_prisonerlift")) Function.Call(Hash.REQUEST_SCRIPT, "re_prisonerlift");
            if (!Function.Call<bool>(Hash.HAS_SCRIPT_LOADED, "am_prison")) Function.Call(Hash.REQUEST_SCRIPT, "am_prison");
            if (!Function.Call<bool>(Hash.HAS_SCRIPT_LOADED, "re_armybase")) Function.Call(Hash.REQUEST_SCRIPT, "re_armybase");
        }

        public void Run()
        {
        }

        /// <summary>
        /// Only terminates the script; unlike the other two methods, it clears no ambient zones.
        /// </summary>
        public static void DisableLSIARestrictions()
        {
            Function.Call(Hash.TERMINATE_ALL_SCRIPTS_WITH_THIS_NAME, "re_lossantosintl");
        }

        public static void DisableFortZancadoRestrictions()
        {
            Function.Call(Hash.TERMINATE_ALL_SCRIPTS_WITH_THIS_NAME, "re_armybase");

            // All three Fort Zancudo zones are cleared by name, with the same second argument as
            // the prison zones.
            Function.Call(Hash.CLEAR_AMBIENT_ZONE_STATE, "PORT_OF_LS_HEIST_FORT_ZANCUDO_ALARMS", 1);
            Function.Call(Hash.CLEAR_AMBIENT_ZONE_STATE, "PORT_OF_LS_HEIST_FORT_ZANCUDO_ANNOUNCER_GENERAL", 1);
            Function.Call(Hash.CLEAR_AMBIENT_ZONE_STATE, "PORT_OF_LS_HEIST_FORT_ZANCUDO_ANNOUNCER_WARNING", 1);
        }

        public static void DisablePrisonRestrictions(bool enableMinimap)
        {
            // The two radar calls act for a single frame, so with enableMinimap the caller must
            // call this every frame for the radar change to last.
            if (enableMinimap)
            {
                Function.Call(Hash.SET_RADAR_AS_INTERIOR_THIS_FRAME, Function.Call<Hash>(Hash.GET_HASH_KEY, "V_FakePrison"), 1700f, 2580f, 0, 0.0);
                Function.Call(Hash.SET_RADAR_AS_EXTERIOR_THIS_FRAME);
            }

            Function.Call(Hash.TERMINATE_ALL_SCRIPTS_WITH_THIS_NAME, "re_prison");
            Function.Call(Hash.TERMINATE_ALL_SCRIPTS_WITH_THIS_NAME, "re_prisonerlift");
            Function.Call(Hash.TERMINATE_ALL_SCRIPTS_WITH_THIS_NAME, "am_prison");

            Function.Call(Hash.CLEAR_AMBIENT_ZONE_STATE, "AZ_COUNTRYSIDE_PRISON_01_ANNOUNCER_GENERAL", 1);
            Function.Call(Hash.CLEAR_AMBIENT_ZONE_STATE, "AZ_COUNTRYSIDE_PRISON_01_ANNOUNCER_WARNING", 1);
            Function.Call(Hash.CLEAR_AMBIENT_ZONE_STATE, "AZ_COUNTRYSIDE_PRISON_01_ANNOUNCER_ALARM", 1);
        }
    }
}
