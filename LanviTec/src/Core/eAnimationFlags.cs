/*
 * Named integer flags. Every value except 0 and 120 is a single bit, so they can be combined.
 */
using GTA.Math;
using GTA.Native;

namespace LanviTec.Core
{
    public enum eAnimationFlags
    {
        ANIM_FLAG_NORMAL = 0,
        ANIM_FLAG_REPEAT = 1,
        ANIM_FLAG_STOP_LAST_FRAME = 2,
        ANIM_FLAG_UPPERBODY = 16,
        ANIM_FLAG_ENABLE_PLAYER_CONTROL = 32,
        ANIM_FLAG_CANCELABLE = 120
    }
}
