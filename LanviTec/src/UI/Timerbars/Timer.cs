using GTA;

namespace LanviTec.UI.Timerbars
{
    /// <summary>
    /// A minutes-and-seconds countdown on game time. It counts only while IsCountdownActive is
    /// being set to true: each set takes off the whole seconds of game time that have passed, and
    /// it stops at 0:00.
    /// </summary>
    public class Timer
    {
        public int Mins { get; set; }
        public int Secs { get; set; }

        /// <summary>
        /// Game time at which the next second is taken off; 0 until the timer first runs.
        /// </summary>
        private int nextSecond;
        private bool active;

        public Timer(bool isCountdownActive)
        {
            active = isCountdownActive;
        }

        /// <summary>
        /// Set it every frame. The first true and each going from false to true start a fresh
        /// second, so a timer first run late starts at its full time and a paused one resumes
        /// where it stood.
        /// </summary>
        public bool IsCountdownActive
        {
            set
            {
                if (value && (!active || nextSecond == 0))
                {
                    nextSecond = Game.GameTime + 1000;
                }
                active = value;
                if (!active)
                    return;

                while (Game.GameTime >= nextSecond && (Mins > 0 || Secs > 0))
                {
                    if (Secs == 0)
                    {
                        Mins--;
                        Secs = 59;
                    }
                    else
                    {
                        Secs--;
                    }
                    nextSecond += 1000;
                }
            }
        }

        /// <summary>
        /// Two digits each, e.g. 1 min 5 s gives "01:05".
        /// </summary>
        public string DisplayMinsAndSecs() => $"{Mins:00}:{Secs:00}";
    }
}
