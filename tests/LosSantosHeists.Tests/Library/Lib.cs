using System;
using System.Linq;
using GTA;

namespace LosSantosHeists.Tests.Library
{
    /// <summary>
    /// The library's tests call its code straight from the test thread, as a script's tick would:
    /// a fresh world that doesn't end for lack of input, frames with the caller's tick after each,
    /// and a control pressed for one frame.
    /// </summary>
    internal static class Lib
    {
        public static void Fresh()
        {
            TestWorld.Fresh();
            StandIn.IdleLimitMs = int.MaxValue;
        }

        /// <summary>Runs <paramref name="count"/> frames, calling <paramref name="tick"/> after each.</summary>
        public static void Frames(int count, Action tick = null)
        {
            for (int i = 0; i < count; i++)
            {
                StandIn.Frame();
                tick?.Invoke();
            }
        }

        /// <summary>Presses each control for one frame (a tick in that frame and one in the next).</summary>
        public static void Press(Action tick, params string[] controls)
        {
            foreach (string control in controls)
            {
                StandIn.Input(control);
                Frames(2, tick);
            }
        }

        public static bool Printed(string line) => StandIn.Lines.Contains(line);

        /// <summary>Whether the sprite was drawn (StandIn.Drawn).</summary>
        public static bool DrewSprite(string txd, string txn) => StandIn.Drawn.Any(d => d.StartsWith("sprite " + txd + " " + txn + " "));

        public static int Count(string line) => StandIn.Lines.Count(l => l == line);

        /// <summary>The printed lines that start with <paramref name="prefix"/>.</summary>
        public static string[] Starting(string prefix) => StandIn.Lines.Where(l => l.StartsWith(prefix)).ToArray();
    }
}
