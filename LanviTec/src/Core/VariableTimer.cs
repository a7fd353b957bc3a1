using LanviTec.GameWorld;

namespace LanviTec.Core
{
    /// <summary>
    /// Counts down from a number of milliseconds while started. Update must be called once a frame:
    /// each call takes the last frame's duration, times the rate given, off Counter, so the first
    /// Update after Start already shows less than the full time (60000 reads as 0:59.98, not 1:00).
    /// </summary>
    public class VariableTimer
    {
        /// <summary>
        /// The duration the timer starts from, in milliseconds.
        /// </summary>
        private readonly int interval;

        /// <summary>
        /// Milliseconds left. It can go slightly below zero on the last frame.
        /// </summary>
        public float Counter { get; private set; }

        private bool started = false;

        public VariableTimer(int interval)
        {
            this.interval = interval;
            Counter = interval;
        }

        /// <summary>
        /// Starts, or restarts, the countdown from the full interval.
        /// </summary>
        public void Start()
        {
            Counter = interval;
            started = true;
        }

        /// <summary>
        /// Takes the last frame's time off Counter; a rate of 1 is real time, 2 runs twice as fast.
        /// Does nothing before Start.
        /// </summary>
        public void Update(float rate)
        {
            if (!started)
                return;
            Counter -= Maths.Timestep() * 1000f * rate;
        }
    }
}
