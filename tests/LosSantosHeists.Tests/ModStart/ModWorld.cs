using System;
using System.Collections.Generic;
using System.Linq;
using GTA;

namespace LosSantosHeists.Tests.ModStart
{
    /// <summary>What the tests of the mod's start files write before playing: a saved character
    /// (so the creator is skipped) and save data of their own.</summary>
    public static class ModWorld
    {
        /// <summary>Plays the input as TestWorld.Play does, with the Hook script beside the mod's scripts;
        /// each action runs in the hook's first tick at or after its game time (ms).</summary>
        public static List<string> Play(IEnumerable<(int ms, Action act)> actions, params string[] input)
        {
            Hook.Actions.Clear();
            Hook.Actions.AddRange(actions);
            ScriptHost.Host.Run(input, TestWorld.ScriptAssemblies.Concat(new[] { typeof(Hook).Assembly }));
            return StandIn.Lines;
        }

        /// <summary>Input from the start: to the Eclipse Towers door, in (the entry scenes take about 16 s), and up to the
        /// planning board, whose view the context control opens.</summary>
        public static readonly string[] ToTheBoard =
        {
            "wait 3000", "goto -777.28 312.86 84.72", "wait 300", "Context", "wait 17000",
            "goto -760.95 331.0 195.73", "wait 500", "Context", "wait 500",
        };

        /// <summary>The apartment of the pool (the save data has the intro complete).</summary>
        public static LosSantosHeists.Apartments.EclipseTowers3 Apartment => (LosSantosHeists.Apartments.EclipseTowers3)LosSantosHeists.Apartments.ApartmentPool._pool[0];
    }

    /// <summary>A script of the tests' own: acts on the mod's state at a game time, as the mod's own
    /// code would (a reward, a mission's end). Created by the host only in ModWorld.Play.</summary>
    public class Hook : Script
    {
        public static readonly List<(int ms, Action act)> Actions = new List<(int ms, Action act)>();

        public Hook()
        {
            Tick += (s, e) =>
            {
                foreach (var due in Actions.Where(a => a.ms <= Game.GameTime).ToList())
                {
                    Actions.Remove(due);
                    due.act();
                }
            };
        }
    }
}
