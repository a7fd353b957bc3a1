/*
 * Static helpers that wrap single game natives for string hashing, the game timer, the subtitle
 * preference and creating a positioned scripted camera. Each member makes its native calls
 * directly and keeps no state of its own.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using System;
using LanviTec.Entity;

namespace LanviTec.GameWorld
{
    public class CoreWorld
    {
        [Obsolete(
            "Method isn't very clear unless your're familar with GTAs scripts like me. Use GetHashKey(string hashKey) instead.")]
        public static Hash joaat(string hashKey) => Function.Call<Hash>(Hash.GET_HASH_KEY, hashKey);

        public static Hash GetHashKey(string hashKey) => Function.Call<Hash>(Hash.GET_HASH_KEY, hashKey);
        public static int GameTime => Function.Call<int>(Hash.GET_GAME_TIMER);
        public static bool SubtitlesSwitchedOn => Function.Call<bool>(Hash.IS_SUBTITLE_PREFERENCE_SWITCHED_ON);

        /// <summary>
        /// Position, rotation and field of view are set on the raw camera handle, in that order,
        /// before the handle is wrapped in Cameras.
        /// </summary>
        public static Cameras CreateCamera(Vector3 position, Vector3 rotation, float fov)
        {
            var camHandle = Function.Call<int>(Hash.CREATE_CAM,"DEFAULT_SCRIPTED_CAMERA", 0);
            Function.Call(Hash.SET_CAM_COORD, camHandle, position.X, position.Y, position.Z);
            Function.Call(Hash.SET_CAM_ROT, camHandle, rotation.X, rotation.Y, rotation.Z);
            Function.Call(Hash.SET_CAM_FOV, camHandle, fov);

            return new Cameras(camHandle);
        }
        public static void DrawMarker()
        {
            
        }
    }
}
