/*
 * Wraps one drilling scaleform movie handle: Request loads it, SetStats pushes four gauge values,
 * Draw renders it fullscreen, and Dispose releases it.
 */
using LanviTec.Scaleforms;
using System;

namespace LosSantosHeists.TheFleecaJob
{
    public class FleecaDrillingScaleform
    {
        /// <summary>
        /// Zero means no movie is held: it is the value before Request and after Dispose.
        /// </summary>
        public int Scaleform = 0;

        public void Request()
        {
            Scaleform = Scaleforms.RequestScaleformMovie("DRILLING", 5000);
        }

        public void Dispose()
        {
            Scaleforms.DisposeScaleformMovie(Scaleform);
            // Resetting to zero returns the object to its pre-Request state.
            Scaleform = 0;
            GC.SuppressFinalize(this);
        }

        public void Draw()
        {
            Scaleforms.DrawScaleformMovieFullscreen(Scaleform);
        }

        public void SetStats(float speed, float hole, float pos, float temp)
        {
            Scaleforms.CallFunction(Scaleform, "SET_SPEED", speed);
            Scaleforms.CallFunction(Scaleform, "SET_HOLE_DEPTH", hole);
            Scaleforms.CallFunction(Scaleform, "SET_DRILL_POSITION", pos);
            Scaleforms.CallFunction(Scaleform, "SET_TEMPERATURE", temp);
        }
    }
}
