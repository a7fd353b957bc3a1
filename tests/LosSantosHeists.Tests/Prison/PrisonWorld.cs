using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Native;
using LosSantosHeists.GlobalScripts;

namespace LosSantosHeists.Tests.Prison
{
    /// <summary>The Prison tests' world: a fresh stand-in world with a saved character (so the creator is skipped) and
    /// the save data of a player who owns the apartment and has chosen the Prison strand; the input that starts a
    /// job from the planning board; the program played through the example host, with the MissionWatch beside it.</summary>
    public static class PrisonWorld
    {
        /// <summary>A fresh world and the mod's static state as a fresh load of the scripts has it, a saved character, and
        /// save data: the intro done, the apartment owned, the Prison strand chosen, all four setups done when
        /// <paramref name="setupsDone"/>. GET_RANDOM_INT_IN_RANGE answers <paramref name="random"/> clamped into its range
        /// (1: the first variant and the least of every reward; 2: the second variant).</summary>
        public static void Fresh(int random, bool setupsDone = false)
        {
            TestWorld.Fresh();
            StandIn.FixedRandom = random;
            TestWorld.SavedCharacter();
            TestWorld.SaveData(new[]
            {
                "[Intro]", "HeistIntroComplete=True", "[EclipseTowers3]", "Owns=True", "Theme=1", "[Profile]", "State=1",
                "[ThePrisonBreak]", "PlaneSetup=" + setupsDone, "BusSetup=" + setupsDone, "StationSetup=" + setupsDone, "WetWorkSetup=" + setupsDone,
            });
        }

        /// <summary>The input that enters the apartment, looks at the planning board, moves the highlight from the Plane
        /// (slot 14) up to slot 14 + <paramref name="up"/>, accepts it (with all four setups done any slot starts the
        /// finale) and confirms the lobby; then waits <paramref name="waitMs"/> for the job's start.</summary>
        public static string[] FromBoard(int up, int waitMs)
        {
            var input = new List<string>
            {
                "wait 3000", "goto -777.28 312.86 84.72", "wait 500", "Context", "wait 16000",
                "goto -762.4 332.2 196", "wait 500", "Context", "wait 500",
            };
            for (int i = 0; i < up; i++) input.AddRange(new[] { "MoveUpOnly", "wait 200" });
            input.AddRange(new[] { "FrontendAccept", "wait 5000", "FrontendDown", "wait 200", "FrontendAccept", "wait " + waitMs });
            return input.ToArray();
        }

        /// <summary>Plays the input through the example host, with the MissionWatch among the scripts; returns what was printed.</summary>
        public static List<string> Play(IEnumerable<string> input)
        {
            MissionWatch.Reset();
            try { ScriptHost.Host.Run(input.ToArray(), TestWorld.ScriptAssemblies.Concat(new[] { typeof(MissionWatch).Assembly })); }
            finally { MissionWatch.On = false; }
            return StandIn.Lines;
        }
    }

    /// <summary>A script of the tests' own, created by the host beside the mod's (in PrisonWorld.Play): prints
    /// "test: mission NAME" whenever MissionController.CurrentMission changes ("test: mission none" once it is cleared, after
    /// "test: blips left: none", or the blips made since the mission began that are still there, but the apartment's),
    /// "test: wanted N" whenever the player's wanted level changes,
    /// and, as the game keeps its prison script (re_prison) running, starts it again each tick and prints
    /// "test: re_prison ended" / "test: re_prison running" when something has ended it since its last tick or no longer does.</summary>
    public class MissionWatch : Script
    {
        internal static bool On;
        private static string mission, prisonScript;
        private static int wanted;
        private static HashSet<int> blipsBefore = new HashSet<int>();

        internal static void Reset()
        {
            On = true;
            mission = "none";
            prisonScript = null;
            wanted = 0;
        }

        public MissionWatch()
        {
            Tick += (s, e) =>
            {
                if (!On) return;
                string now = MissionController.CurrentMission?.GetType().Name ?? "none";
                if (now != mission)
                {
                    if (now == "none")
                    {
                        var left = World.GetAllBlips().Where(b => !blipsBefore.Contains(b.Handle) && b.Sprite != BlipSprite.Heist && b.Sprite != BlipSprite.Safehouse)
                            .Select(b => (b.Sprite + " " + b.Name).Trim()).ToList();
                        StandIn.Print("test: blips left: " + (left.Count == 0 ? "none" : string.Join(", ", left)));
                    }
                    else if (mission == "none") blipsBefore = new HashSet<int>(World.GetAllBlips().Select(b => b.Handle));
                    StandIn.Print("test: mission " + (mission = now));
                }
                if (Game.Player.WantedLevel != wanted) StandIn.Print("test: wanted " + (wanted = Game.Player.WantedLevel));
                string script = Function.Call<bool>(Hash.HAS_SCRIPT_LOADED, "re_prison") ? "running" : "ended";
                if (prisonScript != null && script != prisonScript) StandIn.Print("test: re_prison " + script);
                prisonScript = script;
                Function.Call(Hash.REQUEST_SCRIPT, "re_prison");
            };
        }
    }
}
