/*
 * Runs a one-time setup for the mod on the first tick and then does nothing on later ticks, with
 * the static TriggerEvent acting as the state. The constructor switches the game into multiplayer
 * mode and subscribes OnTick and OnAborted. Setup first checks five content packs: if any is
 * missing, a warning is drawn for ten seconds and the script parks itself in state -1. If all are
 * present, it loads or creates the character data and the save file, adjusts the bunker map data,
 * and hands the list of global scripts to GlobalScriptController.Initialize before moving to state
 * 1.
 */
using LanviTec.Core;
using LanviTec.Scaleforms;
using GTA;
using GTA.Native;
using GTA.UI;
using LosSantosHeists.CharacterCreation;
using LosSantosHeists.GlobalScripts;
using LosSantosHeists.Launchers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LosSantosHeists
{
    public class Startup : Script
    {
        /// <summary>
        /// Holds 0 before setup, -1 when a content pack is missing, and 1 once setup has finished.
        /// The switch in OnTick only has a case for 0, so -1 and 1 make every later tick do
        /// nothing.
        /// </summary>
        public static int TriggerEvent { get; set; }
        public int PWScaleform;
        public BigFeed BigFeedScaleform;
        public Startup()
        {
            Function.Call(Hash.ON_ENTER_MP);
            this.Tick += OnTick;
            this.Aborted += OnAborted;
        }
        private void OnAborted(object sender, EventArgs e)
        {
            TriggerEvent = 0; // in case of "Reload all Scripts" mid-mission. ensures the overall script setup runs again.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gives the player every value of the WeaponHash enum, each with 9999 ammo.
        /// </summary>
        public void GivePlayerWeapons()
        {
            // Enum.GetValues creates an array of the enum's own type, so this pattern match
            // succeeds and `weapons` is typed for the cast to uint below.
            if (Enum.GetValues(typeof(WeaponHash)) is WeaponHash[] weapons)
            {
                foreach (var weapon in weapons)
                {
                    Function.Call(Hash.GIVE_WEAPON_TO_PED, Game.Player.Character, (uint)weapon, 9999, false);
                }
            }
        }
        private async void OnTick(object sender, EventArgs e)
        {
            switch (TriggerEvent)
            {
                case 0: // overall script setup

                    // Collects the name of each content pack that is not present. The list is only
                    // used to build the warning text and is dropped once every pack has been
                    // found.
                    List<string> NotInstalled = new List<string>();
                    if (!Function.Call<bool>(Hash.IS_DLC_PRESENT, Game.GenerateHash("mpheist")))
                    {
                        NotInstalled.Add("mpheist");
                    }
                    if (!Function.Call<bool>(Hash.IS_DLC_PRESENT, Game.GenerateHash("mpheist3")))
                    {
                        NotInstalled.Add("mpheist3");
                    }
                    if (!Function.Call<bool>(Hash.IS_DLC_PRESENT, Game.GenerateHash("mpheist4")))
                    {
                        NotInstalled.Add("mpheist4");
                    }
                    if (!Function.Call<bool>(Hash.IS_DLC_PRESENT, Game.GenerateHash("mpchristmas2017")))
                    {
                        NotInstalled.Add("mpchristmas2017");
                    }
                    if (!Function.Call<bool>(Hash.IS_DLC_PRESENT, Game.GenerateHash("lsheists2024_01")))
                    {
                        NotInstalled.Add("lsheists2024_01");
                    }
                    if (NotInstalled.Count > 0)
                    {
                        // Requests the popup movie with a limit of 5000, the same movie handle
                        // that the draw loop and dispose call use afterwards.
                        PWScaleform = Scaleforms.RequestScaleformMovie("POPUP_WARNING", 5000);

                        LoadingPrompt.Show("Exiting Los Santos Heists", LoadingSpinnerType.RegularClockwise);
                        foreach (var ContentPack in NotInstalled)
                        {
                            // SHOW_POPUP_WARNING is called once for each missing pack, and each
                            // call carries only that pack's name.
                            Scaleforms.CallFunction(PWScaleform, "SHOW_POPUP_WARNING", -1, "alert", "Missing required content pack(s) to play LSH: " + ContentPack, "", true, 0, "");
                        }
                        // Blocks for 10 seconds of game time. Scaleform drawing and
                        // DisableAllControlsThisFrame only last one frame, so both are repeated
                        // every frame, and Wait(0) yields between frames.
                        var time = Game.GameTime + 10000;
                        while (Game.GameTime < time)
                        {
                            Game.DisableAllControlsThisFrame();
                            Scaleforms.DrawScaleformMovieFullscreen(PWScaleform);
                            Wait(0);
                        }
                        LoadingPrompt.Hide();
                        Scaleforms.DisposeScaleformMovie(PWScaleform);
                        PWScaleform = 0;
                        // Leaves the script in state -1. No case handles -1, so the rest of setup
                        // and the global scripts never run in this session unless the script is
                        // aborted and TriggerEvent is set back to 0.
                        TriggerEvent = -1;
                        break;
                    }
                    NotInstalled = null;

                    // Pauses this script for 2.5 seconds before it touches the character or world
                    // state.
                    Wait(2500);
                    if (!File.Exists("scripts\\CharacterData.xml")) // has no character been created?
                    {
                        // A new player only gets this flag. Weapons are handed out only on the
                        // branch where character data already exists.
                        CharacterCreator.scriptRunning = true;
                    }
                    else
                    {
                        CharacterCreator.setCharacterData();
                        GivePlayerWeapons();
                    }

                    // REMOVE BUNKER IMAP SPAWNS
                    if (Function.Call<bool>(Hash.IS_IPL_ACTIVE, "id2_14_pre_no_int"))
                    {
                        // Removes the plain bunker map variants and requests the "during" variant
                        // instead. Each call is guarded by IS_IPL_ACTIVE, so running this again
                        // does not remove or request twice.
                        Function.Call(Hash.REMOVE_IPL, "id2_14_pre_no_int");
                    }
                    if (Function.Call<bool>(Hash.IS_IPL_ACTIVE, "id2_14_post_no_int"))
                    {
                        Function.Call(Hash.REMOVE_IPL, "id2_14_post_no_int");
                    }
                    if (!Function.Call<bool>(Hash.IS_IPL_ACTIVE, "id2_14_during1"))
                    {
                        Function.Call(Hash.REQUEST_IPL, "id2_14_during1");
                    }

                    if (File.Exists(GlobalStats.SaveDataPath))
                    {
                        var scriptSettings = ScriptSettings.Load(GlobalStats.SaveDataPath);
                        // A missing key falls back to false, so an older save without an Intro
                        // section is treated as if the intro is not finished.
                        HeistIntroCutscene.IsComplete = scriptSettings.GetValue("Intro", "HeistIntroComplete", false);
                        // The apartment pool is rebuilt only once the intro is done, and the Owns
                        // flag is read into the apartment's IsOwned.
                        if (HeistIntroCutscene.IsComplete)
                        {
                            Apartments.ApartmentPool._pool = new List<Apartments.IApartment>()
                            {
                                new Apartments.EclipseTowers3()
                            };
                            Apartments.ApartmentPool._pool[0].IsOwned = scriptSettings.GetValue("EclipseTowers3", "Owns", false);
                        }
                        else
                        {
                            // Restarts the intro from its first stage whenever the saved flag says
                            // it is not complete.
                            HeistIntroCutscene.Stage = 0;
                        }
                        // Progress defaults to 0 if the key is absent. SetupAvisa writes 2 to this
                        // key after delivery, so that value is what comes back here on the next
                        // load.
                        GlobalStats.GoochEnterprisesProgress = scriptSettings.GetValue("TheGoochEnterprises", "Progress", 0);
                    }
                    else
                    {
                        File.Create(GlobalStats.SaveDataPath).Close(); // the SHVDN-Runtime's handling isn't consistent for newly made files when accessing them.
                        // Writes default values for every tracked heist flag, the profile state
                        // and the progress counter. The in-memory intro fields are then set to
                        // match those defaults, so the game state agrees with the new file without
                        // reading it back.
                        var scriptSettings = ScriptSettings.Load(GlobalStats.SaveDataPath);
                        scriptSettings.SetValue("Intro", "HeistIntroComplete", false);
                        scriptSettings.SetValue("Profile", "State", (int)Apartments.HeistPlanningController.State.Strand);
                        scriptSettings.SetValue("TheFleecaJob", "ScopeOut", false);
                        scriptSettings.SetValue("TheFleecaJob", "Kuruma", false);
                        scriptSettings.SetValue("ThePrisonBreak", "PlaneSetup", false);
                        scriptSettings.SetValue("ThePrisonBreak", "BusSetup", false);
                        scriptSettings.SetValue("ThePrisonBreak", "StationSetup", false);
                        scriptSettings.SetValue("ThePrisonBreak", "WetWorkSetup", false);
                        scriptSettings.SetValue("TheGoochEnterprises", "Progress", 0);
                        scriptSettings.Save();
                        HeistIntroCutscene.IsComplete = false;
                        HeistIntroCutscene.Stage = 0;
                    }
                    // Registers the seven global scripts with the controller. XmasSnow is among
                    // them, and its Run reduces vehicle grip only while SetupAvisa or another
                    // caller has turned snow on through its static Setup.
                    GlobalScriptController.Initialize(new Interfaces.IGlobalScript[]
                    {
                        new InteractionMenu(),
                        new MissionController(),
                        new GoochLauncher(),
                        new HeistIntroCutscene(),
                        new RestrictedAreas(),
                        new DiscordRichPresense(),
                        new Xmas.XmasSnow(),
                    });
                    TriggerEvent = 1; // essential to prevent script from iterating back to "TriggerEvent == 0" again.
                    break;
            }
        }
    }
}
