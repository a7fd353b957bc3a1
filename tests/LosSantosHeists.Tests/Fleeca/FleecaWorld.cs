using System.Collections.Generic;
using GTA;
using System.Linq;
using LosSantosHeists.GlobalScripts;

namespace LosSantosHeists.Tests.Fleeca
{
    /// <summary>The Fleeca tests' world: a fresh stand-in world with a saved character (so the creator is skipped)
    /// and the save data of a player who owns the apartment, and the input that plays the program from there.</summary>
    public static class FleecaWorld
    {
        /// <summary>A fresh world and the mod's static state as a fresh load of the scripts has it, a saved character,
        /// and save data: the intro done, the apartment owned, the Fleeca strand chosen, these Fleeca setups done.</summary>
        public static void Fresh(bool scopeOut, bool kuruma)
        {
            TestWorld.Fresh();
            TestWorld.SavedCharacter();
            TestWorld.SaveData(new[]
            {
                "[Intro]", "HeistIntroComplete=True", "[EclipseTowers3]", "Owns=True", "Theme=1", "[Profile]", "State=0",
                "[TheFleecaJob]", "ScopeOut=" + scopeOut, "Kuruma=" + kuruma,
            });
        }

        /// <summary>Plays the input as TestWorld.Play does, with MissionWatch beside the mod's scripts; returns what was printed.</summary>
        public static List<string> Play(params string[] input)
        {
            MissionWatch.Seen.Clear();
            MissionWatch.On = true;
            try { ScriptHost.Host.Run(input, TestWorld.ScriptAssemblies.Concat(new[] { typeof(MissionWatch).Assembly })); }
            finally { MissionWatch.On = false; }
            return StandIn.Lines;
        }

        /// <summary>The input that enters the apartment, goes to the planning board and looks at it.</summary>
        public static readonly string[] ToTheBoard =
        {
            "wait 3000", "goto -777.28 312.86 84.72", "wait 500", "Context", "wait 15000",
            "goto -762.4 332.2 196", "wait 500", "Context", "wait 500",
        };

        /// <summary>The input that confirms the highlighted board slot and plays it from the lobby (Confirm Settings &amp; Play),
        /// and waits until the mission has begun outside the apartment.</summary>
        public static readonly string[] Confirm = { "FrontendAccept", "wait 5000", "FrontendDown", "wait 200", "FrontendAccept", "wait 18000" };
    }

    /// <summary>Records, while On, each change of MissionController.CurrentMission as the program runs: the mission's
    /// type name (or "none") and the blips that exist at that moment. Created by the host only in FleecaWorld.Play's runs
    /// (and in other tests' runs that load this assembly, where it stays off).</summary>
    public class MissionWatch : Script
    {
        public static bool On;
        public static readonly List<(string mission, string[] blips)> Seen = new List<(string, string[])>();

        public MissionWatch()
        {
            Tick += (s, e) =>
            {
                if (!On) return;
                string name = MissionController.CurrentMission?.GetType().Name ?? "none";
                if (Seen.Count > 0 && Seen[Seen.Count - 1].mission == name) return;
                Seen.Add((name, World.GetAllBlips().Select(b => (b.Sprite + " " + b.Name).Trim()).ToArray()));
            };
        }
    }
}
