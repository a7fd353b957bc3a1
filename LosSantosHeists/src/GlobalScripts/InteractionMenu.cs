/*
 * Shows a custom interaction menu in place of the game's own one and offers two actions: editing
 * the current character in the character creator and moving all cash into the bank. Run rebuilds
 * the menu on each press of the interaction control, draws it every tick, and cleans it up once
 * hidden. It also refreshes each item's look and handler from mission and cash state. The handlers
 * reach the character creator and ProgressionHandler through static members, so
 * GlobalScriptController must be initialized first.
 */
using LanviTec.GameWorld;
using LanviTec.Scaleforms;
using LanviTec.UI;
using LanviTec.UI.Menu;
using GTA;
using GTA.Native;
using LosSantosHeists.CharacterCreation;
using LosSantosHeists.Interfaces;
using System;
using System.Drawing;

namespace LosSantosHeists.GlobalScripts
{
    public class InteractionMenu : IGlobalScript
    {
        public NodeMenu mainNodeMenu;

        public NormalNodeItem changeAppearance;

        public NormalNodeItem transferCashToBank;

        public enum State
        {
            None = -1,
            Snacks
        }

        public void Run()
        {
            if (!Game.Player.Character.IsAlive || Game.IsCutsceneActive) return;

            // While the character creator runs, including after ChangeAppearanceSelected starts
            // it, the menu is neither drawn nor opened.
            if (CharacterCreator.scriptRunning) return;

            // Every tick terminates any script named "pi_menu", so it never stays running next to
            // this menu.
            Function.Call(Hash.TERMINATE_ALL_SCRIPTS_WITH_THIS_NAME, "pi_menu");

            if (Game.IsControlJustPressed(Control.InteractionMenu))
            {
                // Each press builds a fresh menu with new items, replacing the current menu and
                // its items.
                createMainMenu();
            }

            if (mainNodeMenu != null)
            {
                mainNodeMenu?.Draw();

                // Once hidden, the menu is cleaned up and dropped, but the item fields stay set,
                // so the item updates below still run this tick.
                if (!mainNodeMenu.Visible)
                {
                    mainNodeMenu?.CleanUp();
                    mainNodeMenu = null;
                }

                if (!Mission.IsOnMission)
                {
                    changeAppearance.Alpha = 255;
                    changeAppearance.Description = "Change the appearance of your Los Santos Heists character.";
                    // Removing before adding keeps a single subscription even though this runs
                    // every tick.
                    changeAppearance.ItemSelected -= ChangeAppearanceSelected;
                    changeAppearance.ItemSelected += ChangeAppearanceSelected;
                }
                else
                {
                    changeAppearance.Alpha = 155;
                    changeAppearance.Description = "You can't change your appearance while on Mission.";
                }

                // With no cash, the item gets a red warning badge and dimmed alpha and no handler
                // is attached, so selecting a freshly built item does nothing.
                if (GlobalScriptController.ProgressionHandler.Cash > 0)
                {
                    transferCashToBank.Badge = null;
                    transferCashToBank.Alpha = 255;
                    transferCashToBank.ItemSelected -= TransferCashSelected;
                    transferCashToBank.ItemSelected += TransferCashSelected;
                }
                else
                {
                    transferCashToBank.Badge = new Badge(Badge.BadgeTypes.Warning);
                    transferCashToBank.Badge.Color = Color.Red;
                    transferCashToBank.Alpha = 155;
                }
            }
        }

        public void Aborted()
        {
            mainNodeMenu?.CleanUp();
            mainNodeMenu = null;
            changeAppearance = null;
            GC.SuppressFinalize(this);
        }

        public void createMainMenu()
        {
            mainNodeMenu = new NodeMenu(Game.Player.Name, "INTERACTION MENU");

            mainNodeMenu.Banner.Color = Color.FromArgb(255, 53, 154, 71);
            mainNodeMenu.Banner.Font = GTA.UI.Font.ChaletComprimeCologne;

            changeAppearance = new NormalNodeItem("Change Appearance", "Change the appearance of your Los Santos Heists character.");
            transferCashToBank = new NormalNodeItem("Transfer Cash", "");

            mainNodeMenu?.AddItem(changeAppearance);
            mainNodeMenu?.AddItem(transferCashToBank);

            mainNodeMenu.Visible = true;
            mainNodeMenu.CanCloseMenu = true;
        }

        private void ChangeAppearanceSelected(object sender, ItemSelectedEventArgs e)
        {
            mainNodeMenu.Visible = false;
            CharacterCreator.isEditingExistingCharacter = true;
            CharacterCreator.scriptRunning = true;
        }

        private void TransferCashSelected(object sender, ItemSelectedEventArgs e)
        {
            mainNodeMenu.Visible = false;
            // Cash is read before it is zeroed; swapping these two lines would pass 0 to AddBank.
            // Example: with 500 cash, AddBank receives 500 and Cash ends at 0.
            GlobalScriptController.ProgressionHandler.AddBank(GlobalScriptController.ProgressionHandler.Cash);
            GlobalScriptController.ProgressionHandler.Cash = 0;
        }
    }
}
