/*
 * The tests open the interaction menu with its control after a 4000 ms wait, then move through it
 * with FrontendDown and FrontendAccept. Timed Hook actions read the menu and the progression
 * handler. The Menu property finds the live InteractionMenu among the registered global scripts,
 * so it only works once startup has registered them.
 */
using System.Linq;
using LosSantosHeists.CharacterCreation;
using LosSantosHeists.GlobalScripts;
using Xunit;

namespace LosSantosHeists.Tests.ModStart
{
    /// <summary>Job 2: the interaction control opens the menu; Change Appearance starts the creator,
    /// Transfer Cash moves the cash to the bank.</summary>
    public class InteractionMenuTests
    {
        /// <summary>
        /// First() throws if no InteractionMenu is registered.
        /// </summary>
        private static InteractionMenu Menu => GlobalScriptController._scripts.OfType<InteractionMenu>().First();

        [Fact]
        public void TransferCash_MovesTheCashToTheBank_AndClosesTheMenu()
        {
            TestWorld.Fresh();
            TestWorld.SavedCharacter();
            int bank = -1, cash = -1;
            bool closed = false;
            var lines = ModWorld.Play(new (int, System.Action)[]
            {
                (3500, () => GlobalScriptController.ProgressionHandler.Cash = 500),
                (6000, () => { bank = GlobalScriptController.ProgressionHandler.Bank; cash = GlobalScriptController.ProgressionHandler.Cash; closed = Menu.mainNodeMenu == null; }),
            }, "wait 4000", "InteractionMenu", "wait 500", "FrontendDown", "FrontendAccept", "wait 2000");

            Assert.Equal(500, bank);
            Assert.Equal(0, cash);
            Assert.True(closed);
            Assert.Contains("scaleform HUD21.SET_PLAYER_MP_CASH(500, 0)", lines);
            Assert.Contains("scaleform HUD21.SET_PLAYER_MP_CASH(0, 500)", lines);
        }

        [Fact]
        public void ChangeAppearance_StartsTheCreatorOnTheSavedCharacter()
        {
            TestWorld.Fresh();
            TestWorld.SavedCharacter();
            bool running = false;
            // With no FrontendDown, the single Accept lands on the first item, Change Appearance.
            var lines = ModWorld.Play(new (int, System.Action)[] { (5000, () => running = CharacterCreator.scriptRunning) },
                "wait 4000", "InteractionMenu", "wait 500", "FrontendAccept", "wait 2000");

            Assert.True(running);
            Assert.True(CharacterCreator.isEditingExistingCharacter);
            // Exactly one loading line is expected. The saved character skips the creator at
            // startup, so only the menu's Change Appearance can produce it.
            Assert.Equal(1, lines.Count(l => l == "loading: Loading Character Creator"));
        }

        [Fact]
        public void TransferCash_AtZeroCash_IsDimmedWithAWarning_AndDoesNothing()
        {
            TestWorld.Fresh();
            TestWorld.SavedCharacter();
            bool open = false, badge = false;
            int alpha = 0, bank = -1;
            ModWorld.Play(new (int, System.Action)[]
            {
                (6000, () => { open = Menu.mainNodeMenu != null; badge = Menu.transferCashToBank.Badge != null; alpha = Menu.transferCashToBank.Alpha; bank = GlobalScriptController.ProgressionHandler.Bank; }),
            }, "wait 4000", "InteractionMenu", "wait 500", "FrontendDown", "FrontendAccept", "wait 2000");

            // Unlike the 500-cash test, where mainNodeMenu ends up null, selecting the item with
            // zero cash leaves the menu open.
            Assert.True(open);
            Assert.True(badge);
            Assert.Equal(155, alpha);
            Assert.Equal(0, bank);
        }
    }
}
