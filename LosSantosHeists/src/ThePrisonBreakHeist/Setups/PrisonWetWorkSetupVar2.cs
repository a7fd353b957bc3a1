/*
 * Runs one mission as a state machine that Update drives, with MissionIndex choosing the stage on
 * each tick. The stages are an intro cutscene with a title wall, a drive to a lookout with timed
 * briefings, a guarded site where the target and guards must die, and a leave-the-area stage that
 * saves progress and pays out. DialogueStep and DialogueTime pace the briefings apart from the
 * stage. EnemyHandler holds the guards and then the target as its last entry, so later stages find
 * the target by taking the final element. CleanUp deletes scene objects and writes the field
 * defaults back.
 */
using System;
using System.Collections.Generic;
using LanviTec.Core;
using LanviTec.Dialogue;
using LanviTec.Entity;
using LanviTec.GameWorld;
using LanviTec.Scaleforms;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using LosSantosHeists.Apartments;
using LosSantosHeists.GlobalScripts;
using LosSantosHeists.ThePrisonBreakHeist.Setups;

// mission names: Prison Break - Wet Work (Mansion Team)
namespace LosSantosHeists.ThePrisonBreakHeist.Setups
{
    /// <summary>
    /// Progress lives only in these fields between Update calls, and several stages block the
    /// script with Script.Wait until a cutscene, vehicle halt or conversation finishes.
    /// </summary>
    public class PrisonWetWorkSetupVar2 : MissionBase
    {
        /// <summary>
        /// Game time in milliseconds after which the first briefing may start; the intro sets it
        /// 10000 ms past the moment the intro ends.
        /// </summary>
        int DialogueTime;
        /// <summary>
        /// Step 0 waits for DialogueTime, and steps 1 and 2 each wait for the previous conversation
        /// to end. Step 3 has no case, so no further briefings play once it is reached.
        /// </summary>
        int DialogueStep;
        Vector3 LookoutPosition = new Vector3(-1684.548f, 485.1476f, 127.8962f);
        /// <summary>
        /// One guard spawns per entry, so with these eight points the target added after them sits
        /// at index 8 of a nine-member pool.
        /// </summary>
        Vector3[] GuardSpawnPoints = new Vector3[] { new Vector3(-1786.392f, 440.36f, 127.108f), new Vector3(-1756.776f, 427.613f, 126.685f), new Vector3(-1809.979f, 412.85f, 127.308f), new Vector3(-1796.462f, 393.835f, 111.786f), new Vector3(-1787.719f, 418.359f, 131.308f), new Vector3(-1780.462f, 422.729f, 121.641f), new Vector3(-1796.273f, 453.849f, 127.308f), new Vector3(-1822.079f, 429.552f, 126.907f) };
        Vector3 TargetSpawnPoint = new Vector3(-1806.29f, 426.697f, 131.307f);
        /// <summary>
        /// Both model values are cast to PedHash at spawn time, and CleanUp writes the same values
        /// back.
        /// </summary>
        int GuardModel = -245247470;
        int TargetModel = 645279998;

        int iParam4;

        MissionStartWall IntroWallScaleform;
        HeistCeleb HeistCelebScaleform;
        Blip OutlookBlip;
        EnemyPool EnemyHandler;

        /// <summary>
        /// The base cleanup runs first, then the wall and lookout blip are released. The positions,
        /// models and dialogue counters are then restored to their initial values.
        /// </summary>
        public override void CleanUp()
        {
            base.CleanUp();
            IntroWallScaleform?.Dispose(); IntroWallScaleform = null;
            OutlookBlip?.Delete(); OutlookBlip = null;

            // Resets all values
            LookoutPosition = new Vector3(-1684.548f, 485.1476f, 127.8962f);
            GuardSpawnPoints = new Vector3[] { new Vector3(-1786.392f, 440.36f, 127.108f), new Vector3(-1756.776f, 427.613f, 126.685f), new Vector3(-1809.979f, 412.85f, 127.308f), new Vector3(-1796.462f, 393.835f, 111.786f), new Vector3(-1787.719f, 418.359f, 131.308f), new Vector3(-1780.462f, 422.729f, 121.641f), new Vector3(-1796.273f, 453.849f, 127.308f), new Vector3(-1822.079f, 429.552f, 126.907f) };
            TargetSpawnPoint = new Vector3(-1806.29f, 426.697f, 131.307f);
            DialogueTime = 0;
            DialogueStep = 0;
            GuardModel = -245247470;
            TargetModel = 645279998;

            // When EnemyHandler is null the lifted comparison is false, so Clear is skipped and
            // the field is still nulled.
            if (EnemyHandler?.Count > 0) EnemyHandler.Clear();
            EnemyHandler = null;
        }

        public override void Update()
        {
            base.Update();
            // Stage 0 runs once and blocks until it is done. Stage 1 polls until arrival, stages 2
            // and 4 poll enemy state, and stage 3 waits for distance before paying out.
            switch (MissionIndex)
            {
                case 0: // Intro
                    {
                        // Mission Settings
                        GlobalMissionSettings = new Mission(0, "Prison Break - Wet Work (Mansion Team)", 0.3f, 0.3f);

                        // Animations
                        ApartmentPool.CurrentPlayersApartment?.PlayHeistCutscene("mph_pri_mid");
                        while (Function.Call<int>(Hash.GET_CUTSCENE_TIME) < Function.Call<int>(Hash.GET_CUTSCENE_TOTAL_DURATION) - 1000) Script.Wait(0);

                        // Raise Heist Tempo (With Mixed Music)
                        GlobalMissionSettings?.TriggerMusicEvent("MP_MC_START_HEIST_PREP_NEW"); GlobalMissionSettings?.TriggerMusicEvent("MP_MC_SUSPENSE_HPREP");

                        // Intro
                        HudHandler.DisplayHUD = false; HudHandler.DisplayRadar = false;
                        Graphics.PlayAnimPostFX("MP_job_load", 0, false); Audio.PlaySoundFrontend("SCREEN_FLASH", "CELEBRATION_SOUNDSET");
                        // The blur plus paused render phases hold a frozen, blurred frame while
                        // the flash effect and the 4000 ms wait below run; the next line reverses
                        // both.
                        Function.Call(Hash.TRIGGER_SCREENBLUR_FADE_IN, 1f); Function.Call(Hash.TOGGLE_PAUSED_RENDERPHASES, false);
                        // Clearing the wanted level here means the player starts the drive with no
                        // police pursuit.
                        Game.Player.WantedLevel = 0; Script.Wait(4000);
                        Graphics.StopAllAnimPostFX(); Function.Call(Hash.TRIGGER_SCREENBLUR_FADE_OUT, 1f); Function.Call(Hash.TOGGLE_PAUSED_RENDERPHASES, true);

                        // Raise Heist Tempo (With Music)
                        GlobalMissionSettings?.TriggerMusicEvent("MP_MC_START_HEIST_PREP_NEW"); GlobalMissionSettings?.TriggerMusicEvent("MP_MC_SUSPENSE_HPREP");

                        // Scaleform Wall
                        IntroWallScaleform = new MissionStartWall();
                        IntroWallScaleform.Call("Prison Break - Wet Work (Mansion Team)", "FMMC_RSTAR_HP", "HUD_COLOUR_HSHARD",
                            MissionStartWall.TextureID.SHARD_TEXTURE);
                        IntroWallScaleform = null;

                        // Intro Done
                        DialogueTime = Game.GameTime + 10000;
                        // Moving to stage 1 on the same tick the intro finishes means the blocking
                        // intro code never runs a second time.
                        MissionIndex = 1;
                        break;
                    }
                case 1: // Checkpoints
                    {
                        // Dialogue
                        switch (DialogueStep)
                        {
                            case 0: // Prologue
                                {
                                    // With the deadline set by the intro, the prologue starts
                                    // about ten seconds after the title wall.
                                    if (Game.GameTime > DialogueTime)
                                    {
                                        DialogueController.RunDialogue("pbuau", new Dictionary<int, string>() { { 4, "AGENT14" } }, "PBU_LEAVE", null, false, false, false, true);
                                        DialogueStep = 1;
                                    }
                                    break;
                                }
                            case 1: // Brief [CELL]
                                {
                                    // Checking that no conversation is ongoing keeps each briefing
                                    // from cutting off the one before it.
                                    if (!Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING))
                                    {
                                        DialogueController.RunDialogue("pbuau", new Dictionary<int, string>() { { 4, "AGENT14" } }, "PBU_LBRIEF", null, false, false, false, true);
                                        DialogueStep = 2;
                                    }
                                    break;
                                }
                            case 2: // Brief [..]
                                {
                                    if (!Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING))
                                    {
                                        DialogueController.RunDialogue("pbuau", new Dictionary<int, string>() { { 4, "AGENT14" } }, "PBU_BBRIEF", null, false, false, false, true);
                                        DialogueStep = 3;
                                    }
                                    break;
                                }
                        }

                        // Checkpoints
                        if (OutlookBlip == null)
                        {
                            // The first tick only creates the blip. Styling, the subtitle and the
                            // distance checks begin on the next tick, when OutlookBlip is no
                            // longer null.
                            OutlookBlip = World.CreateBlip(LookoutPosition);
                        }
                        else
                        {
                            OutlookBlip.Sprite = BlipSprite.Standard;
                            OutlookBlip.Color = BlipColor.Yellow;
                            ShowSubtitle("Go to the ~y~outlook ~w~near the mansion.", 2500);

                            // The marker is drawn only within 200 units of the lookout, and the
                            // stage triggers within 5 units. A player at 150 units sees the
                            // marker, but nothing else happens yet.
                            if (Game.Player.Character.Position.DistanceTo(LookoutPosition) < 200f)
                            {
                                World.DrawMarker(MarkerType.VerticalCylinder, LookoutPosition,
                                    Vector3.Zero, Vector3.Zero, new Vector3(0.5f, 0.5f, 1f), System.Drawing.Color.FromArgb(240, 200, 80));
                            }

                            if (Game.Player.Character.Position.DistanceTo(LookoutPosition) < 5f)
                            {
                                // Stop Vehicle
                                OutlookBlip?.Delete(); OutlookBlip = null;
                                // Control stays off through the vehicle halt, cutscene and
                                // spawning, and is handed back below once the enemies are placed.
                                Game.Player.CanControlCharacter = false;
                                Vehicle localVeh = null;
                                if (Game.Player.Character.IsInVehicle()) { localVeh = Game.Player.Character.CurrentVehicle;
                                    // This polls every frame until the vehicle reports stopped, so
                                    // the cutscene never starts while the car is moving.
                                    localVeh.BringToHalt(1f); while (!Function.Call<bool>(Hash.IS_VEHICLE_STOPPED, localVeh)) Script.Wait(0); }

                                // Cutscene
                                HudHandler.DisplayHUD = false; HudHandler.DisplayRadar = false;
                                Script.Wait(2000);
                                Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "CHECKPOINT_PERFECT", "HUD_MINI_GAME_SOUNDSET", true);
                                // The first wait lets the cutscene actually become active; without
                                // it, the second loop could exit at once before playback began.
                                Cutscenes.LoadCutscene("mph_pri_unf_mcs1"); Cutscenes.StartCutscene(); while (!Game.IsCutsceneActive) Script.Wait(0); while (Game.IsCutsceneActive) Script.Wait(0);

                                // Do Mission Now
                                EnemyHandler = new EnemyPool();
                                // Guards are created in spawn-point order, and each one is
                                // switched to a patrol scenario right after it is added.
                                for (int i = 0; i < GuardSpawnPoints.Length; i++)
                                {
                                    EnemyHandler?.Add(new EnemyPed((PedHash)GuardModel, GuardSpawnPoints[i],
                                       0, 7, 7, 7, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol));
                                    // Indexing by i relies on the pool listing peds in the order
                                    // they were added.
                                    EnemyHandler.ToList()[i].PedConeEnabled = true;
                                    Function.Call(Hash.TASK_START_SCENARIO_IN_PLACE, EnemyHandler.ToList()[i].Handle, "WORLD_HUMAN_GUARD_PATROL", 0, 1);
                                }
                                EnemyHandler?.Add(new EnemyPed((PedHash)TargetModel, TargetSpawnPoint,
                                   0, 7, 7, 7, 1f, BlipSprite.Standard, BlipColor.Red, true, WeaponHash.Pistol));
                                // The target is the entry added last, so Count - 1 addresses it;
                                // with eight guards that is index 8.
                                EnemyHandler.ToList()[EnemyHandler.ToList().Count - 1].PedConeEnabled = false;
                                EnemyHandler.ToList()[EnemyHandler.ToList().Count - 1].Handle.CanSwitchWeapons = false;
                                // The target spawns with a pistol but is set unarmed and cannot
                                // switch weapons. Together with the tablet scenario below, this
                                // keeps it passive until events are unblocked.
                                EnemyHandler.ToList()[EnemyHandler.ToList().Count - 1].SelectWeapon(WeaponHash.Unarmed);
                                Function.Call(Hash.TASK_START_SCENARIO_IN_PLACE, EnemyHandler.ToList()[EnemyHandler.ToList().Count - 1].Handle,
                                    "WORLD_HUMAN_SEAT_WALL_TABLET", 0, 1);
                                // Releasing the halt only when a vehicle was found avoids touching
                                // a null vehicle when the player arrived on foot.
                                if (localVeh != null) localVeh.StopBringingToHalt();
                                Game.Player.CanControlCharacter = true; HudHandler.DisplayHUD = true; HudHandler.DisplayRadar = true;

                                // Done Outside
                                DialogueController.RunDialogue("pbuau", new Dictionary<int, string>() { { 4, "AGENT14" } }, "PBU_CLOSE", null, false, false, false, true);
                                // Guards and target exist from this point on, so stages 2 to 4 can
                                // use EnemyHandler directly.
                                MissionIndex = 2;
                            }
                        }
                        break;
                    }
                case 2: // Carrying Out Mission [OUTSIDE]
                    {
                        // Update
                        EnemyHandler?.Update();

                        // Progress Checker
                        if (EnemyHandler.IsGroupAllDead)
                        {
                            // Killing every member, guards and target alike, completes the hit
                            // quietly and skips the flee stage.
                            DialogueController.RunDialogue("pbuau", new Dictionary<int, string>() { { 4, "AGENT14" } }, "PBU_KILLP3", null, false, false, false, true); MissionIndex = 3;
                        }
                        // Once the group is alerted, the mission switches to stage 4, where only
                        // the target's death matters.
                        if (EnemyHandler.IsGroupAlerted)
                        {
                            // Dialogue
                            GlobalMissionSettings?.TriggerMusicEvent("MP_MC_ACTION_HPREP");
                            DialogueController.RunDialogue("pbuau", new Dictionary<int, string>() { { 4, "AGENT14" } }, "PBU_RUNS", null, false, false, false, true);

                            // Popov Run
                            EnemyHandler.ToList()[EnemyHandler.ToList().Count - 1].Handle.BlockPermanentEvents = false;
                            // The alert branch runs after the all-dead check on the same tick, so
                            // its stage change is the one that holds if both are true.
                            MissionIndex = 4;
                        }

                        // Checkpoints
                        ShowSubtitle("Take out ~r~Popov ~w~and his ~r~guards.", 2500);
                        break;
                    }
                case 3: // Inform [OUTSIDE]
                    {
                        // Checkpoints
                        ShowSubtitle("Leave the area.", 2500);
                        // Distance is measured from the target's spawn point, not its current
                        // position, so the player must get more than 500 units from the site.
                        if (Game.Player.Character.Position.DistanceTo(TargetSpawnPoint) > 500f)
                        {
                            // Dialogue
                            DialogueController.RunDialogue("pbuau", new Dictionary<int, string>() { { 4, "AGENT14" } }, "PBU_EVERY", null, false, false, false, true);
                            while (!Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING)) Script.Wait(0);
                            while (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING)) Script.Wait(0);

                            // XML Stuff To Next Mission
                            ScriptSettings file = ScriptSettings.Load(GlobalStats.SaveDataPath);
                            // The completion flag is stored under the ThePrisonBreak section and
                            // saved to disk before any reward is shown or granted.
                            file.SetValue("ThePrisonBreak", "WetWorkSetup", true);
                            file.Save();

                            // Reward Money
                            int intRewardCashValue = Maths.GetRandomIntInRange(5000, 13000);
                            // RP and the star count are rolled separately from cash. The cash roll
                            // starts at 5000 and the RP roll at 3000.
                            int iIntRPValue = Maths.GetRandomIntInRange(3000, 5000);
                            // The star count is passed only to the celebration scaleform and is
                            // not added to any stat here.
                            int iIntStarsValue = Maths.GetRandomIntInRange(10, 15);

                            // Show Scaleform
                            HeistCelebScaleform = new HeistCeleb("SETUP", "PASSED");
                            // The scaleform receives the new RP together with PreviousRP and the
                            // level limits before AddRP runs, so its display starts from the
                            // values held before this reward.
                            HeistCelebScaleform?.Call(iIntRPValue, iIntStarsValue, GlobalScriptController.ProgressionHandler.PreviousRP,
                                GlobalScriptController.ProgressionHandler.RPStartLimit, GlobalScriptController.ProgressionHandler.RPEndLimit,
                                GlobalScriptController.ProgressionHandler.PlayerLevel, new HeistCelebStep[] { new HeistCelebCashStep(0, intRewardCashValue,
                                "TOTAL CASH EARNED") });
                            HeistCelebScaleform = null;

                            // Increment
                            GlobalScriptController.ProgressionHandler.AddBank(intRewardCashValue);
                            // Cash goes to the bank balance and RP is added after the celebration
                            // has been shown; CleanUp then ends the mission state.
                            GlobalScriptController.ProgressionHandler.AddRP(iIntRPValue);

                            // Out
                            CleanUp();
                        }
                        // Until the distance test passes, each tick only shows the leave-area
                        // subtitle.
                        break;
                    }
                case 4: // Carrying Out Mission [OUTSIDE]
                    {
                        // Update
                        EnemyHandler?.Update();

                        // Progress Checker
                        if (EnemyHandler.ToList()[EnemyHandler.ToList().Count - 1].IsDead)
                        {
                            DialogueController.RunDialogue("pbuau", new Dictionary<int, string>() { { 4, "AGENT14" } }, "PBU_KILLP3", null, false, false, false, true); MissionIndex = 3;
                        }

                        // Checkpoints
                        ShowSubtitle("Take out ~r~Popov.", 2500);
                        // Both completion paths lead to stage 3, so the leave-area stage and
                        // payout run the same way whichever path was taken.
                        break;
                    }
            }
        }
    }
}
