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
}
