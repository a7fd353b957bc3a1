/*
 * Something with a settable integer handle that can be disposed.
 */
namespace LanviTec.Scaleforms
{
    public interface IScaleform
    {
        int Handle { get; set; }

        void Dispose();
    }
}
