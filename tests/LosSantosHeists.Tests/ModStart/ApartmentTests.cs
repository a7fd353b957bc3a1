/*
 * Runs the mod's scripts with ModWorld.Play and uses hooks timed in milliseconds to read the mod's
 * state partway through the run. The purchase test gives the player cash in hand first, which is
 * refused, then bank money, which the purchase takes, with Theme 2 picked in the menu. The entry
 * test starts owning the apartment with Theme 3. It checks the interior, the planning board and
 * the presence state once inside, and that all of it is gone after stepping out.
 */
using System.Linq;
using GTA;
using GTA.Native;
using LosSantosHeists.Apartments;
using LosSantosHeists.GlobalScripts;
using Xunit;

namespace LosSantosHeists.Tests.ModStart
{
    /// <summary>Job 5: buying the Eclipse Towers apartment (EclipseTowers3's own price and check) saves Owns and
    /// Theme; entering loads the interior and the planning board; leaving unloads it.</summary>
    public class ApartmentTests
    {
        [Fact]
        public void Purchase_IsRefusedWithoutTheBank_ThenAccepted_AndSaved()
        {
            TestWorld.Fresh();
            TestWorld.SavedCharacter();
            // The intro is marked complete and no apartment is owned yet.
            TestWorld.SaveData("[Intro]", "HeistIntroComplete=True");
            bool refusedMenuOpen = false, refusedSaved = true;
            int bank = -1;
            // Each pair is a time in milliseconds and the check to run then, reading state that
            // the printed lines don't show.
            var lines = ModWorld.Play(new (int, System.Action)[]
            {
                (3100, () => GlobalScriptController.ProgressionHandler.Cash = 500000), // cash in hand doesn't pay: the bank does
                (4400, () => { refusedMenuOpen = ModWorld.Apartment.apartmentNodeMenu.Visible; refusedSaved = TestWorld.Saved("EclipseTowers3", "Owns", false); }),
                (4500, () => GlobalScriptController.ProgressionHandler.AddBank(600000)),
                (5500, () => bank = GlobalScriptController.ProgressionHandler.Bank),
            }, "wait 3000", "goto -777.28 312.86 84.72", "wait 300", "Context", "wait 300",
                "FrontendRight", "FrontendDown", "FrontendAccept", "wait 1000", "FrontendAccept", "wait 1000");

            Assert.Contains("help: Press ~INPUT_CONTEXT~ to purchase this Apartment.", lines);
            Assert.True(refusedMenuOpen);
            Assert.False(refusedSaved);
            // Exactly one purchase sound: the refused first accept plays none.
            Assert.Equal(1, lines.Count(l => l == "sound: PROPERTY_PURCHASE_MEDIUM HUD_PROPERTY_SOUNDSET"));
            Assert.True(TestWorld.Saved("EclipseTowers3", "Owns", false));
            Assert.Equal(2, TestWorld.Saved("EclipseTowers3", "Theme", 0)); // Moody
            // 600000 was added at 4500 ms and 100000 remains at 5500 ms, so the purchase drew on
            // the bank.
            Assert.Equal(100000, bank);
            // The enter prompt appears only after the purchase sound.
            Assert.Contains(lines.Skip(lines.IndexOf("sound: PROPERTY_PURCHASE_MEDIUM HUD_PROPERTY_SOUNDSET")), l => l.StartsWith("help: Press ~INPUT_CONTEXT~ to enter your Apartment."));
        }

        [Fact]
        public void Entering_LoadsTheThemesInteriorAndTheBoard_LeavingUnloadsIt()
        {
            TestWorld.Fresh();
            TestWorld.SavedCharacter();
            TestWorld.SaveData("[Intro]", "HeistIntroComplete=True", "[EclipseTowers3]", "Owns=True", "Theme=3");
            bool loaded = false, unloaded = false;
            string presence = null;
            var lines = ModWorld.Play(new (int, System.Action)[]
            {
                (20000, () =>
                {
                    // At 20000 ms the player is inside: the apartment is loaded, current and has a
                    // planning controller, and the player is in the interior expected for the
                    // saved theme.
                    loaded = ModWorld.Apartment.HasApartmentLoaded && ApartmentPool.CurrentPlayersApartment == ModWorld.Apartment && ModWorld.Apartment.PlanningController != null
                        && Function.Call<int>(Hash.GET_INTERIOR_FROM_ENTITY, Game.Player.Character) == 229121; // Vibrant
                    // Reads the state shown by the DiscordRichPresense global script's client.
                    presence = GlobalScriptController._scripts.OfType<DiscordRichPresense>().First().Client.CurrentPresence.State;
                }),
                (21500, () => unloaded = !ModWorld.Apartment.HasApartmentLoaded && ApartmentPool.CurrentPlayersApartment == null && ModWorld.Apartment.PlanningController == null),
            }, "wait 3000", "goto -777.28 312.86 84.72", "wait 300", "Context", "wait 17000", "goto -774.64 310.67 84.7", "wait 1000");

            Assert.True(loaded);
            Assert.Equal("Inside their Apartment", presence);
            Assert.Contains("blip added: Heist Planning Board at -764.19 332.48 195.11", lines);
            Assert.True(unloaded);
            // The last board line is its removal, so leaving did not leave the blip behind.
            Assert.Equal("blip removed: Heist Planning Board", lines.Last(l => l.Contains("Planning Board")));
        }
    }
}
