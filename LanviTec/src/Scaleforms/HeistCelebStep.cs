/*
 * A step gets three integer scaleform handles through one method.
 */
namespace LanviTec.Scaleforms
{
    public interface HeistCelebStep
    {
        void CallFunc(int scaleformBG, int scaleformFG, int scaleform);
    }
}
