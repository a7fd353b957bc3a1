using GTA.Native;
using LanviTec.GameWorld;

namespace LanviTec.Core
{
    /// <summary>
    /// How the game restarts the player after death or arrest. Missions call SetRespawnStat(false)
    /// when they start and SetRespawnStat(true) when they stop (see <see cref="GameWorld.Mission"/>).
    /// </summary>
    public static class Respawn
    {
        /// <summary>
        /// true: the game fades the screen out after death or arrest before it restarts the player,
        /// as usual; false (while a mission runs): no fade, so the mission's own failure screens
        /// follow the death in view. The restart itself stays automatic either way.
        /// </summary>
        public static void SetRespawnStat(bool toggle)
        {
            Function.Call(Hash.SET_FADE_OUT_AFTER_DEATH, toggle);
            Function.Call(Hash.SET_FADE_OUT_AFTER_ARREST, toggle);
        }

        /// <summary>
        /// Where the game restarts the player instead of a hospital or police station. Setting
        /// default (all zero) clears it, so the game picks the place again.
        /// </summary>
        public static Vector4 CustomSpawn
        {
            set
            {
                if (value.Equals(default(Vector4)))
                {
                    Function.Call(Hash.CLEAR_RESTART_COORD_OVERRIDE);
                    return;
                }
                Function.Call(Hash.SET_RESTART_COORD_OVERRIDE, value.X, value.Y, value.Z, value.Heading);
            }
        }
    }
}
