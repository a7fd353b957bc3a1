/*
 * Holds a pair of synchronized scenes at fixed phase marks and applies a capped playback rate to
 * both. Each call reads the first scene's phase and, while the speed is 0.5, freezes both scenes
 * when that phase lands near a mark, flagging the pause through index. The caller's speed and
 * index are passed by reference and can be rewritten here, so they act as state shared across
 * calls.
 */
using System;
using GTA.Native;
namespace LanviTec.Anims
{
    public class SpeedControl
    {
        /// <summary>
        /// sceneanim drives the phase checks, and sceneanim2 is only ever given the same rate as
        /// sceneanim. Nothing here sets index back from 2; that is left to the caller.
        /// </summary>
        public static void Update(ref float speed, int sceneanim, int sceneanim2, ref int index)
        {
            // A mark matches within 0.001 of phase. At speed 0.5, a phase of 0.2090 is 0.0003 from
            // 0.2093 and pauses both scenes, while 0.2110 is 0.0017 away and does not. The phase
            // is read again for each of the seven marks.
            if (Math.Abs(speed - 0.5f) < 0.001f && Math.Abs(Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, sceneanim) - 0.0919f) < 0.001f)
            {
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim, 0.0f);
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, 0.0f);
                index = 2;
            }
            if (Math.Abs(speed - 0.5f) < 0.001f && Math.Abs(Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, sceneanim) - 0.2093f) < 0.001f)
            {
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim, 0.0f);
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, 0.0f);
                index = 2;
            }
            if (Math.Abs(speed - 0.5f) < 0.001f && Math.Abs(Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, sceneanim) - 0.2971f) < 0.001f)
            {
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim, 0.0f);
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, 0.0f);
                index = 2;
            }
            if (Math.Abs(speed - 0.5f) < 0.001f && Math.Abs(Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, sceneanim) - 0.3761f) < 0.001f)
            {
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim, 0.0f);
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, 0.0f);
                index = 2;
            }
            if (Math.Abs(speed - 0.5f) < 0.001f && Math.Abs(Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, sceneanim) - 0.416f) < 0.001f)
            {
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim, 0.0f);
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, 0.0f);
                index = 2;
            }

            if (Math.Abs(speed - 0.5f) < 0.001f && Math.Abs(Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, sceneanim) - 0.6172f) < 0.001f)
            {
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim, 0.0f);
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, 0.0f);
                index = 2;
            }

            if (Math.Abs(speed - 0.5f) < 0.001f && Math.Abs(Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, sceneanim) - 0.8015f) < 0.001f)
            {
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim, 0.0f);
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, 0.0f);
                index = 2;
            }

            // The cap comes before the rate check below, so a speed of 1.5 becomes 1.2 and is
            // still never sent to the scenes.
            if (speed > 1.2f) speed = 1.2f;

            // Only rates of 0.5 or lower are sent to the scenes; 0.3 sets both to 0.3, while 0.8
            // leaves their current rates unchanged. A pause at a mark (index 2) keeps its rate 0.
            if (speed <= 0.5f && index != 2)
            {
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim, speed);
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, speed);
                // After a rate is applied, speed is put back to 0.5, which re-arms the mark checks
                // on the next call.
                speed = 0.5f;
            }

        }
    }
}
