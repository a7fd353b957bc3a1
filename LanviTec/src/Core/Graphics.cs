/*
 * Thin static wrappers that pass their arguments unchanged to the game's natives through
 * Function.Call. They cover script draw order, 3D markers, animated post effects and timecycle
 * modifiers, and they keep no state of their own.
 */
using GTA;
using GTA.Math;
using GTA.Native;

namespace LanviTec.Core
{
    public class Graphics
    {
        public static void SetScriptGfxDrawBehindPauseMenu(bool value) => Function.Call(Hash.SET_SCRIPT_GFX_DRAW_BEHIND_PAUSEMENU, value);

        public static void SetScriptGfxDrawOrder(int order) => Function.Call(Hash.SET_SCRIPT_GFX_DRAW_ORDER, order);

        /// <summary>
        /// Sends the arguments to DRAW_MARKER in the native's order and inserts fixed integers
        /// ahead of x and between facecamera and rotate, so callers can't change those two values.
        /// </summary>
        public static void DrawArrow(float x, float y, float z, float x2, float y2, float z2, float rotx, float roty, float rotz, float scalex, float scaley, float scalez, int r, int g, int b, int alpha, bool bobupanddown, bool facecamera, bool rotate, string texturedict, string texturename, bool drawonents)
        {
            Function.Call(Hash.DRAW_MARKER, 2, x, y, z, x2, y2, z2, rotx, roty, rotz, scalex, scaley, scalez, r, g, b, alpha, bobupanddown, facecamera, 2, rotate, texturedict, texturename, drawonents);
        }

        public static void PlayAnimPostFX(string animpostfxname, int duration, bool looped)
        {
            Function.Call(Hash.ANIMPOSTFX_PLAY, animpostfxname, duration, looped);
        }

        public static void StopAnimPostFX(string animpostfxname)
        {
            Function.Call(Hash.ANIMPOSTFX_STOP, animpostfxname);
        }

        /// <summary>
        /// Reads back the native's boolean for the given name; pair it with PlayAnimPostFX and
        /// StopAnimPostFX using the same name string.
        /// </summary>
        public static bool IsAnimPostFXRunning(string animpostfxname)
        {
            return Function.Call<bool>(Hash.ANIMPOSTFX_IS_RUNNING, animpostfxname);
        }

        public static void StopAllAnimPostFX()
        {
            Function.Call(Hash.ANIMPOSTFX_STOP_ALL);
        }

        public static void SetTimecycleModifier(string modifierName) => Function.Call(Hash.SET_TIMECYCLE_MODIFIER, modifierName);

        /// <summary>
        /// The transition value goes to the native as a float without any scaling or checks.
        /// </summary>
        public static void SetTranstionTimecycleModifier(string modifierName, float transition) => Function.Call(Hash.SET_TRANSITION_TIMECYCLE_MODIFIER, modifierName, transition);

        public static void SetTimecycleModifierStrength(float strength) => Function.Call(Hash.SET_TIMECYCLE_MODIFIER_STRENGTH, strength);

        public static void ClearTimecycleModifier() => Function.Call(Hash.CLEAR_TIMECYCLE_MODIFIER);
    }
}
