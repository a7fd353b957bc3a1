/*
 * Thin numeric helpers, most of which forward to game natives for random integers, frame time and
 * flooring; ToFloat converts the integer through its string form.
 */
using GTA;
using GTA.Native;

namespace LanviTec.GameWorld
{
    public class Maths
    {
        public static int GetRandomIntInRange(int min, int max)
        {
            return Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, min, max);
        }

        public static float ToFloat(int value)
        {
            return float.Parse(value.ToString());
        }

        public static float Timestep()
        {
            return Function.Call<float>(Hash.GET_FRAME_TIME);
        }

        public static int Floor(float value)
        {
            return Function.Call<int>(Hash.FLOOR, value);
        }
    }

}
