using System.Collections.Generic;
using GTA;

namespace LosSantosHeists.Tests.Prison
{
    /// <summary>The Prison tests' world: a fresh stand-in world with a saved character (so the creator is skipped) and
    /// the save data of a player who owns the apartment and has chosen the Prison strand; the input that starts a
    /// job from the planning board.</summary>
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
    }
}
