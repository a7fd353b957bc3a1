/*
 * Runs one heist setup mission as a per-frame state machine keyed on MissionIndex. Stage 0 loads
 * the intact cargo ship map and spawns the containers, a Casco inside a locked container and
 * twenty guards. Stage 1 guides the player to the ship, and stage 2 waits for the player to shoot
 * the lock, then plays the opening cutscene. Stage 3 holds a scripted camera until the car leaves
 * the container, and stage 4 takes the car to the drop off, saves progress and pays out. Update
 * must be called every frame, and most stages create their blip on one frame and configure it from
 * the next. Two checks before the switch end the run on player death or, in stages 3 and 4, on
 * loss of the Casco, and CleanUp deletes what the stages created.
 */
using LanviTec.Audios;
using LanviTec.Core;
using LanviTec.Dialogue;
using LanviTec.Entity;
using LanviTec.GameWorld;
using LanviTec.Scaleforms;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using LosSantosHeists.GlobalScripts;
using System.Collections.Generic;
using Mission = LanviTec.GameWorld.Mission;

namespace LosSantosHeists.ThePrisonBreakHeist.Setups
{
    /// <summary>
    /// Derives from MissionBase, which supplies the Update, CleanUp, MissionIndex,
    /// GlobalMissionSettings, ShowSubtitle and DrawCorona used here. MissionIndex values 0 to 4
    /// select the stage, and -1, set on success, matches no case.
    /// </summary>
    public class PrisonStationSetupVar2 : MissionBase
    {
        /// <summary>
        /// Target of the stage 1 blip and of its two distance checks: the second dialogue line
        /// plays inside 700 m and the stage ends inside 100 m.
        /// </summary>
        private readonly Vector3 CargoShipPosition = new Vector3(962.886f, -2909.472f, 4.922f);
        /// <summary>
        /// Destination of stage 4; the corona is drawn within 300 m of it, and the player getting
        /// within 5 m while in the Casco finishes the mission.
        /// </summary>
        private readonly Vector3 DropOffPosition = new Vector3(2051.79f, 3191.55f, 44.2f);

        /// <summary>
        /// Created and called once in stage 0, then set back to null straight away, so it only
        /// holds a value during that call.
        /// </summary>
        private MissionStartWall IntroWallScaleform;
        /// <summary>
        /// Results screen built on failure or success; each path sets it back to null right after
        /// calling it.
        /// </summary>
        private HeistCeleb SetupScaleform;

        /// <summary>
        /// Ten frozen containers placed near the vehicle container; nothing refers to them again
        /// until CleanUp deletes them.
        /// </summary>
        private Prop Container1;
        private Prop Container2;
        private Prop Container3;
        private Prop Container4;
        private Prop Container5;
        private Prop Container6;
        private Prop Container7;
        private Prop Container8;
        private Prop Container9;
        private Prop Container10;
        /// <summary>
        /// Container the Casco is spawned inside; it also carries the stage 2 blip and is hidden
        /// while the first cutscene plays.
        /// </summary>
        private Prop VehicleContainer;
        /// <summary>
        /// Lock prop on the container door. Stage 2 completes once the player damages it, after
        /// which it is knocked loose and deleted, leaving the field null for the stage 2 null
        /// check.
        /// </summary>
        private Prop ContainerLock;
        /// <summary>
        /// Door halves that are swung apart by the heading loop in stage 2 and then set fully open
        /// at -90 and 90 degrees.
        /// </summary>
        private Prop ContainerR;
        private Prop ContainerL;
        private Ped VOPed;
        /// <summary>
        /// Twenty guards, all created the same way except for position; they are also held in
        /// EnemyHandler, which drives their per-frame update and alert state.
        /// </summary>
        private EnemyPed Enemy1;
        private EnemyPed Enemy2;
        private EnemyPed Enemy3;
        private EnemyPed Enemy4;
        private EnemyPed Enemy5;
        private EnemyPed Enemy6;
        private EnemyPed Enemy7;
        private EnemyPed Enemy8;
        private EnemyPed Enemy9;
        private EnemyPed Enemy10;
        private EnemyPed Enemy11;
        private EnemyPed Enemy12;
        private EnemyPed Enemy13;
        private EnemyPed Enemy14;
        private EnemyPed Enemy15;
        private EnemyPed Enemy16;
        private EnemyPed Enemy17;
        private EnemyPed Enemy18;
        private EnemyPed Enemy19;
        private EnemyPed Enemy20;
        /// <summary>
        /// Pool updated every frame in Update; its IsGroupAlerted flag starts the alarm and reveals
        /// the guard blips in stage 2.
        /// </summary>
        private EnemyPool EnemyHandler;
        /// <summary>
        /// Target vehicle. If it is null or destroyed while MissionIndex is 3 or 4, the mission
        /// fails. Both cutscenes register it under the name CASCO.
        /// </summary>
        private Vehicle Casco;
        /// <summary>
        /// Each stage's blip is null until that stage's first frame creates it; the else branches
        /// that style it only run on later frames.
        /// </summary>
        private Blip GoToShipBlip;
        private Blip ContainerBlip;
        private Blip DropOffBlip;

        /// <summary>
        /// Deadline in Game.GameTime milliseconds for the next timed dialogue: 10 s after setup for
        /// the first ship line, and 30 s after leaving the container for the drop off line.
        /// </summary>
        private int SpeechTimer;
        /// <summary>
        /// Dialogue progress flags; each line plays once because its state moves past the value
        /// that triggers it. ShipDialogueState goes 0, 1, 2, and DropOffDialogueState goes 0, 1,
        /// -1.
        /// </summary>
        private int ShipDialogueState = 0;
        private int ContainerDialogueState = 0;
        private int LockDialogueState = 0;
        private int DropOffDialogueState = 0;

        /// <summary>
        /// 0 until the guards are first alerted in stage 2, then 1, so the music cue, blip reveal
        /// and alarm happen only once.
        /// </summary>
        private int TriggerMissionAction = 0;
        /// <summary>
        /// Sound id from Audios.GetSoundID for the klaxon; CleanUp stops and releases it and sets
        /// it back to 0.
        /// </summary>
        private int AlarmSoundID = 0;

        /// <summary>
        /// Native camera handle for the stage 3 shot out of the container; 0 before it is created
        /// and after stage 3 destroys it.
        /// </summary>
        private int CascoCamera = 0;

        /// <summary>
        /// Calls the base first, then stops and clears the shared Mission settings and disposes the
        /// scaleforms. It resets the dialogue and alarm state and deletes the blips, props, Casco,
        /// camera and guards. Entity and blip releases are null-conditional, so a field that was
        /// never set is skipped. Both failure paths and the success path call it.
        /// </summary>
        public override void CleanUp()
        {
            base.CleanUp();

            GlobalMissionSettings?.StopAndClear();
            GlobalMissionSettings = null;

            IntroWallScaleform?.Dispose();
            IntroWallScaleform = null;

            SetupScaleform?.Dispose();
            SetupScaleform = null;

            ShipDialogueState = 0;
            ContainerDialogueState = 0;
            LockDialogueState = 0;
            DropOffDialogueState = 0;

            TriggerMissionAction = 0;
            // Stops and releases the alarm sound and unloads its bank before the id is returned to
            // 0.
            Function.Call(Hash.STOP_SOUND, AlarmSoundID);
            Function.Call(Hash.RELEASE_SOUND_ID, AlarmSoundID);
            Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "ALARM_KLAXON_03");
            AlarmSoundID = 0;

            GoToShipBlip?.Delete();
            GoToShipBlip = null;

            ContainerBlip?.Delete();
            ContainerBlip = null;

            DropOffBlip?.Delete();
            DropOffBlip = null;

            // Each prop is deleted and then marked as no longer needed before its field is
            // cleared; the same three steps repeat for every prop, the Casco and VOPed.
            Container1?.Delete();
            Container1?.MarkAsNoLongerNeeded();
            Container1 = null;

            Container2?.Delete();
            Container2?.MarkAsNoLongerNeeded();
            Container2 = null;

            Container3?.Delete();
            Container3?.MarkAsNoLongerNeeded();
            Container3 = null;

            Container4?.Delete();
            Container4?.MarkAsNoLongerNeeded();
            Container4 = null;

            Container5?.Delete();
            Container5?.MarkAsNoLongerNeeded();
            Container5 = null;

            Container6?.Delete();
            Container6?.MarkAsNoLongerNeeded();
            Container6 = null;

            Container7?.Delete();
            Container7?.MarkAsNoLongerNeeded();
            Container7 = null;

            Container8?.Delete();
            Container8?.MarkAsNoLongerNeeded();
            Container8 = null;

            Container9?.Delete();
            Container9?.MarkAsNoLongerNeeded();
            Container9 = null;

            Container10?.Delete();
            Container10?.MarkAsNoLongerNeeded();
            Container10 = null;

            VehicleContainer?.Delete();
            VehicleContainer?.MarkAsNoLongerNeeded();
            VehicleContainer = null;

            ContainerLock?.Delete();
            ContainerLock?.MarkAsNoLongerNeeded();
            ContainerLock = null;

            ContainerL?.Delete();
            ContainerL?.MarkAsNoLongerNeeded();
            ContainerL = null;

            ContainerR?.Delete();
            ContainerR?.MarkAsNoLongerNeeded();
            ContainerR = null;

            Casco?.Delete();
            Casco?.MarkAsNoLongerNeeded();
            Casco = null;

            // The camera exists only between the end of the first cutscene and the car leaving the
            // container, so its existence is checked before it is destroyed.
            if (Function.Call<bool>(Hash.DOES_CAM_EXIST, CascoCamera))
            {
                Function.Call(Hash.DESTROY_CAM, CascoCamera, 0);
            }

            VOPed?.Delete();
            VOPed?.MarkAsNoLongerNeeded();
            VOPed = null;

            Enemy1?.Dispose();
            Enemy1 = null;

            Enemy2?.Dispose();
            Enemy2 = null;

            Enemy3?.Dispose();
            Enemy3 = null;

            Enemy4?.Dispose();
            Enemy4 = null;

            Enemy5?.Dispose();
            Enemy5 = null;

            Enemy6?.Dispose();
            Enemy6 = null;

            Enemy7?.Dispose();
            Enemy7 = null;

            Enemy8?.Dispose();
            Enemy8 = null;

            Enemy9?.Dispose();
            Enemy9 = null;

            Enemy10?.Dispose();
            Enemy10 = null;

            Enemy11?.Dispose();
            Enemy11 = null;

            Enemy12?.Dispose();
            Enemy12 = null;

            Enemy13?.Dispose();
            Enemy13 = null;

            Enemy14?.Dispose();
            Enemy14 = null;

            Enemy15?.Dispose();
            Enemy15 = null;

            Enemy16?.Dispose();
            Enemy16 = null;

            Enemy17?.Dispose();
            Enemy17 = null;

            Enemy18?.Dispose();
            Enemy18 = null;

            Enemy19?.Dispose();
            Enemy19 = null;

            Enemy20?.Dispose();
            Enemy20 = null;


            // The pool is cleared after the guards it holds have each been disposed individually
            // above.
            EnemyHandler?.Clear();
            EnemyHandler = null;
        }

        /// <summary>
        /// Per-frame entry point: updates the base and the guard pool, runs the two failure checks,
        /// then runs the stage for the current MissionIndex. Several stages block inside it with
        /// Script.Wait loops (respawn, door swing, cutscenes), so one call can span many frames.
        /// </summary>
        public override void Update()
        {
            base.Update();

            // Null before stage 0 runs and after CleanUp, hence the null-conditional call.
            EnemyHandler?.Update();

            // Death only counts once setup has advanced past stage 0, so dying before the entities
            // spawn is ignored.
            if (MissionIndex > 0) // PLAYER FAILED MISSION
            {
                if (Game.Player.Character.IsDead)
                {
                    // Blocks this script until the game has respawned the player, so CleanUp and
                    // the results screen run with a living character.
                    while (Game.Player.Character.IsDead)
                    {
                        Script.Wait(0);
                    }

                    CleanUp();

                    // Failure still pays: cash drawn from 500 to 2000 and RP from 500 to 1000,
                    // with no points. For example, a roll of 1200 cash appears as the single cash
                    // step on the screen and is then added to the bank.
                    int totalCash = Maths.GetRandomIntInRange(500, 2000);
                    int rpEarned = Maths.GetRandomIntInRange(500, 1000);
                    int pointsEarned = 0;

                    SetupScaleform = new HeistCeleb("SETUP", "FAILED");
                    SetupScaleform.Description = "You ran out of lives.";

                    // The screen receives the RP earned with the handler's previous RP, level
                    // limits and level, plus one cash step from 0 to the total. The bank and RP
                    // are credited only after this call returns.
                    SetupScaleform?.Call(rpEarned,
                            pointsEarned,
                            GlobalScriptController.ProgressionHandler.PreviousRP,
                            GlobalScriptController.ProgressionHandler.RPStartLimit,
                            GlobalScriptController.ProgressionHandler.RPEndLimit,
                            GlobalScriptController.ProgressionHandler.PlayerLevel,
                            new HeistCelebStep[] { new HeistCelebCashStep(0, totalCash, "TOTAL CASH EARNED") });

                    SetupScaleform = null;

                    GlobalScriptController.ProgressionHandler.AddBank(totalCash);
                    GlobalScriptController.ProgressionHandler.AddRP(rpEarned);

                    // Respawn point and heading used by both failure paths.
                    Game.Player.Character.Position = new Vector3(649.1421f, -2747.995f, 6.1629f);
                    Game.Player.Character.Heading = -88.4292f;

                    // Waits 1 s after moving the player, then fades in over 800 ms and waits the
                    // same 800 ms so the fade has finished before control returns.
                    Script.Wait(1000);

                    Screen.FadeIn(800);

                    Script.Wait(800);

                    // CleanUp has set the index back to 0 and cleared CurrentMission; making this
                    // the current mission again lets case 0 respawn the whole mission.
                    MissionController.CurrentMission = this;
                }
            }

            // The car can only be lost once the player has it: leaving the container (3) and the
            // delivery (4). In stages 1 and 2 a destroyed Casco does not fail the mission.
            if (MissionIndex == 3 || MissionIndex == 4)
            {
                // The null test comes first, so IsConsideredDestroyed is only read when the field
                // is set; either case fails the mission.
                if (Casco == null || Casco.IsConsideredDestroyed)
                {
                    // Skipped while the player is alive; if the car was lost with the player dead,
                    // it waits for the respawn as the death path does.
                    while (Game.Player.Character.IsDead)
                    {
                        Script.Wait(0);
                    }

                    CleanUp();

                    int totalCash = Maths.GetRandomIntInRange(500, 2000);
                    int rpEarned = Maths.GetRandomIntInRange(500, 1000);
                    int pointsEarned = 0;

                    SetupScaleform = new HeistCeleb("SETUP", "FAILED");
                    SetupScaleform.Description = "You destroyed the Casco.";

                    SetupScaleform?.Call(rpEarned,
                            pointsEarned,
                            GlobalScriptController.ProgressionHandler.PreviousRP,
                            GlobalScriptController.ProgressionHandler.RPStartLimit,
                            GlobalScriptController.ProgressionHandler.RPEndLimit,
                            GlobalScriptController.ProgressionHandler.PlayerLevel,
                            new HeistCelebStep[] { new HeistCelebCashStep(0, totalCash, "TOTAL CASH EARNED") });

                    SetupScaleform = null;

                    GlobalScriptController.ProgressionHandler.AddBank(totalCash);
                    GlobalScriptController.ProgressionHandler.AddRP(rpEarned);

                    Game.Player.Character.Position = new Vector3(649.1421f, -2747.995f, 6.1629f);
                    Game.Player.Character.Heading = -88.4292f;

                    Script.Wait(1000);

                    Screen.FadeIn(800);

                    Script.Wait(800);

                    // Same hand-back to MissionController as on the death path.
                    MissionController.CurrentMission = this;
                }
            }

            // Each case increments MissionIndex once its condition is met, so stages run in order
            // from 0 to 4; a stage that is not complete just breaks and is re-entered on the next
            // frame.
            switch (MissionIndex)
            {
                case 0: // TRIGGERS MISSION & CREATES ENTITIES
                    {
                        // Mission settings object that carries the music events; the two start
                        // events are triggered here and the action event later in stage 2.
                        GlobalMissionSettings = new Mission(0, "Prison Break - Station", 1f, 1f);
                        GlobalMissionSettings.TriggerMusicEvent("MP_MC_START_HEIST_PREP_NEW");
                        GlobalMissionSettings.TriggerMusicEvent("MP_MC_SUSPENSE_HPREP");

                        // Clears any wanted level the player arrives with.
                        Game.Player.WantedLevel = 0;

                        IntroWallScaleform = new MissionStartWall();
                        // Shows the mission title card; the wall object is dropped right after the
                        // call.
                        IntroWallScaleform.Call("Prison Break - Station", "FMMC_RSTAR_HP", "HUD_COLOUR_HSHARD", MissionStartWall.TextureID.SHARD_TEXTURE);
                        IntroWallScaleform = null;

                        // Removes the sunken-ship and ship-fire map variants if they are loaded.
                        // It then requests the intact cargoship map each frame until the game
                        // reports it active, before anything is placed near CargoShipPosition.
                        if (Function.Call<bool>(Hash.IS_IPL_ACTIVE, "sunkcargoship"))
                        {
                            Function.Call(Hash.REMOVE_IPL, "sunkcargoship");
                        }

                        if (Function.Call<bool>(Hash.IS_IPL_ACTIVE, "SUNK_SHIP_FIRE"))
                        {
                            Function.Call(Hash.REMOVE_IPL, "SUNK_SHIP_FIRE");
                        }

                        while (!Function.Call<bool>(Hash.IS_IPL_ACTIVE, "cargoship"))
                        {
                            Function.Call(Hash.REQUEST_IPL, "cargoship");
                            Script.Wait(0);
                        }

                        // Each container is created at a fixed position and yaw and frozen in
                        // place, so collisions and gunfire cannot move it.
                        Container1 = World.CreateProp(EntityBase.RequestModel("prop_container_ld2"), new Vector3(872.645f, -2866.565f, 18.032f), new Vector3(0f, 0f, 271.2f), false, false);
                        Container1.IsPositionFrozen = true;

                        Container2 = World.CreateProp(EntityBase.RequestModel("prop_container_ld2"), new Vector3(886.407f, -2878.456f, 18.016f), new Vector3(0f, 0f, 89.999f), false, false);
                        Container2.IsPositionFrozen = true;

                        Container3 = World.CreateProp(EntityBase.RequestModel("prop_container_ld2"), new Vector3(858.629f, -2879.489f, 18.016f), new Vector3(0f, 0f, 89.999f), false, false);
                        Container3.IsPositionFrozen = true;

                        Container4 = World.CreateProp(EntityBase.RequestModel("prop_container_ld2"), new Vector3(900.414f, -2873.82f, 18.016f), new Vector3(0f, 0f, 269.199f), false, false);
                        Container4.IsPositionFrozen = true;

                        Container5 = World.CreateProp(EntityBase.RequestModel("prop_container_ld2"), new Vector3(870.266f, -2874.17f, 18.016f), new Vector3(0f, 0f, 1.199f), false, false);
                        Container5.IsPositionFrozen = true;

                        Container6 = World.CreateProp(EntityBase.RequestModel("prop_container_ld2"), new Vector3(875.766f, -2874.022f, 18.016f), new Vector3(0f, 0f, 359.999f), false, false);
                        Container6.IsPositionFrozen = true;

                        Container7 = World.CreateProp(EntityBase.RequestModel("prop_container_ld2"), new Vector3(928.412f, -2888.406f, 18.016f), new Vector3(0f, 0f, 90.399f), false, false);
                        Container7.IsPositionFrozen = true;

                        Container8 = World.CreateProp(EntityBase.RequestModel("prop_container_ld2"), new Vector3(928.506f, -2881.167f, 18.016f), new Vector3(0f, 0f, 89.199f), false, false);
                        Container8.IsPositionFrozen = true;

                        Container9 = World.CreateProp(EntityBase.RequestModel("prop_container_ld2"), new Vector3(956.452f, -2878.595f, 18.016f), new Vector3(0f, 0f, 270.399f), false, false);
                        Container9.IsPositionFrozen = true;

                        Container10 = World.CreateProp(EntityBase.RequestModel("prop_container_ld2"), new Vector3(956.421f, -2868.859f, 18.016f), new Vector3(0f, 0f, 270.45f), false, false);
                        Container10.IsPositionFrozen = true;

                        // The vehicle container shares its X and Y with the Casco spawn below, so
                        // the car sits inside it. Its lock and doors are placed at Y -2880, about
                        // 6 m along from that centre, at the door end.
                        VehicleContainer = World.CreateProp(EntityBase.RequestModel("prop_container_ld"), new Vector3(873.055f, -2873.932f, 18.035f), Vector3.Zero, false, false);
                        VehicleContainer.IsPositionFrozen = true;

                        // Spawned 0.337 m above the container's base Z (18.372 against 18.035),
                        // facing 180 degrees towards the doors at Y -2880, with the engine already
                        // running.
                        Casco = World.CreateVehicle(EntityBase.RequestModel(VehicleHash.Casco), new Vector3(873.055f, -2873.932f, 18.372f), 180f);
                        Casco.Mods.PrimaryColor = VehicleColor.MetallicLavaRed;
                        Casco.Mods.SecondaryColor = VehicleColor.MetallicLavaRed;
                        Casco.IsEngineRunning = true;

                        // The lock the player must shoot, on the door centre line at X 873.05,
                        // between the two door halves.
                        ContainerLock = World.CreateProp(EntityBase.RequestModel("hei_prop_container_lock"), new Vector3(873.0515f, -2880f, 19.5f), Vector3.Zero, false, false);
                        ContainerLock.IsPositionFrozen = true;

                        // Door halves are created without a model offset, 2.59 m apart (871.76 and
                        // 874.35) on either side of the lock.
                        var containerLPos = new Vector3(871.7599f, -2880.006f, 19.44f);
                        ContainerL = World.CreatePropNoOffset(EntityBase.RequestModel("hei_prop_cntrdoor_mph_l"), containerLPos, false);
                        ContainerL.IsPositionFrozen = true;

                        var containerRPos = new Vector3(874.35f, -2880.006f, 19.44f);
                        ContainerR = World.CreatePropNoOffset(EntityBase.RequestModel("hei_prop_cntrdoor_mph_r"), containerRPos, false);
                        ContainerR.IsPositionFrozen = true;


                        // Guards differ only in position. Enemy1 and Enemy10 stand about 1.3 m
                        // apart on the dock, and Enemy5 and Enemy6 flank the container doors at Y
                        // of about -2881.
                        Enemy1 = new EnemyPed(PedHash.Korean01GMY, new Vector3(1002.875f, -2901.55f, 4.901f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                        Enemy2 = new EnemyPed(PedHash.Korean01GMY, new Vector3(949.47f, -2867.924f, 10.265f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                        Enemy3 = new EnemyPed(PedHash.Korean01GMY, new Vector3(1021.102f, -2895.711f, 14.22f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                        Enemy4 = new EnemyPed(PedHash.Korean01GMY, new Vector3(991.295f, -2893.807f, 10.265f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                        Enemy5 = new EnemyPed(PedHash.Korean01GMY, new Vector3(871.322f, -2880.954f, 18.018f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                        Enemy6 = new EnemyPed(PedHash.Korean01GMY, new Vector3(874.993f, -2881.001f, 18.018f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                        Enemy7 = new EnemyPed(PedHash.Korean01GMY, new Vector3(865.824f, -2895.088f, 10.265f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                        Enemy8 = new EnemyPed(PedHash.Korean01GMY, new Vector3(851.579f, -2893.905f, 10.265f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                        Enemy9 = new EnemyPed(PedHash.Korean01GMY, new Vector3(1008.052f, -2894.586f, 10.265f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                        Enemy10 = new EnemyPed(PedHash.Korean01GMY, new Vector3(1001.531f, -2901.52f, 4.901f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                        Enemy11 = new EnemyPed(PedHash.Korean01GMY, new Vector3(829.248f, -2880.659f, 12.697f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                        Enemy12 = new EnemyPed(PedHash.Korean01GMY, new Vector3(886.303f, -2871.625f, 18.018f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                        Enemy13 = new EnemyPed(PedHash.Korean01GMY, new Vector3(970.818f, -2871.984f, 18.018f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                        Enemy14 = new EnemyPed(PedHash.Korean01GMY, new Vector3(851.927f, -2866.945f, 10.265f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                        Enemy15 = new EnemyPed(PedHash.Korean01GMY, new Vector3(949.531f, -2893.302f, 10.265f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                        Enemy16 = new EnemyPed(PedHash.Korean01GMY, new Vector3(921.424f, -2883.516f, 10.265f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                        Enemy17 = new EnemyPed(PedHash.Korean01GMY, new Vector3(851.313f, -2892.626f, 10.265f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                        Enemy18 = new EnemyPed(PedHash.Korean01GMY, new Vector3(893.369f, -2868.334f, 10.265f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                        Enemy19 = new EnemyPed(PedHash.Korean01GMY, new Vector3(893.48f, -2887.21f, 10.265f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                        Enemy20 = new EnemyPed(PedHash.Korean01GMY, new Vector3(907.252f, -2890.768f, 10.265f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);

                        // Pooling the guards lets one IsGroupAlerted flag and one Update call
                        // cover all twenty.
                        EnemyHandler = new EnemyPool();
                        EnemyHandler.AddRange(new EnemyPed[]
                        {
                            Enemy1, Enemy2, Enemy3, Enemy4, Enemy5,
                            Enemy6, Enemy7, Enemy8, Enemy9, Enemy10,
                            Enemy11, Enemy12, Enemy13, Enemy14, Enemy15,
                            Enemy16, Enemy17, Enemy18, Enemy19, Enemy20
                        });

                        foreach (var enemy in EnemyHandler.ToList())
                        {
                            // Blips start invisible and are shown only once the group is alerted
                            // in stage 2; each guard holds its spawn point and keeps that task.
                            enemy.Blip.Alpha = 0;
                            enemy.Handle.Task.GuardCurrentPosition();
                            enemy.Handle.AlwaysKeepTask = true;
                        }

                        // The first ship dialogue is held back 10 s from now.
                        SpeechTimer = Game.GameTime + 10000;

                        // Setup finishes in a single call, so stage 1 starts on the next one.
                        MissionIndex++;
                    }
                    break;

                
                // Stage 1: the blip is created on the first frame. From the second frame on, it is
                // styled, its route follows whether the player is in a vehicle, and the stage ends
                // within 100 m of the ship.
                case 1:
                    {
                        if (GoToShipBlip == null)
                        {
                            GoToShipBlip = World.CreateBlip(CargoShipPosition);
                        }
                        else
                        {
                            GoToShipBlip.Sprite = BlipSprite.Standard;
                            GoToShipBlip.Color = BlipColor.Yellow;
                            GoToShipBlip.Name = "Cargo Ship";

                            // The route shows only while the player is in a vehicle; each check
                            // changes ShowRoute only when it differs from what is wanted.
                            if (Game.Player.Character.IsInVehicle() && !GoToShipBlip.ShowRoute)
                            {
                                GoToShipBlip.ShowRoute = true;
                            }

                            if (!Game.Player.Character.IsInVehicle() && GoToShipBlip.ShowRoute)
                            {
                                GoToShipBlip.ShowRoute = false;
                            }

                            // After the 10 s delay the first line plays. The second waits for
                            // state 1 and for the player to be within 700 m, so it never plays
                            // before the first.
                            if (Game.GameTime > SpeechTimer && ShipDialogueState == 0)
                            {
                                // Conversation set, a map from slot 4 to the voice name, and the
                                // line label last; every line in this class uses the same form.
                                DialogueController.RunDialogue("pbst", new Dictionary<int, string> {
                                    { 4, "AGENT14"}
                                }, "PBST_CLEAVE");
                                ShipDialogueState = 1;
                            }

                            if (ShipDialogueState == 1)
                            {
                                if (Game.Player.Character.Position.DistanceTo(CargoShipPosition) < 700f)
                                {
                                    DialogueController.RunDialogue("pbst", new Dictionary<int, string> {
                                    { 4, "AGENT14"}
                                }, "PBST_CABOUT");
                                    ShipDialogueState = 2;
                                }
                            }

                            // The subtitle is re-shown each frame with a 2500 ms duration, so it
                            // stays up for as long as the stage lasts.
                            ShowSubtitle("Go to the ~y~cargo ship.", 2500);

                            // Leaves the stage early while the player is more than 100 m away; at
                            // 100 m or less, the blip is removed and the stage advances.
                            if (Game.Player.Character.Position.DistanceTo(CargoShipPosition) > 100f)
                            {
                                break;
                            }

                            GoToShipBlip?.Delete();
                            GoToShipBlip = null;

                            MissionIndex++;
                        }
                        break;
                    }
                    
                // Stage 2: puts a blip on the container and guides the player to it and to the
                // lock. It fires the alarm once if the guards are alerted. When the player damages
                // the lock, it runs the door swing and the first cutscene.
                case 2:
                    {
                        if (ContainerBlip == null)
                        {
                            ContainerBlip = VehicleContainer.AddBlip();
                        }
                        else
                        {
                            ContainerBlip.Sprite = BlipSprite.Standard;
                            ContainerBlip.Color = BlipColor.Green;
                            ContainerBlip.Name = "Container";

                            // Plays once, on the second frame of the stage.
                            if (ContainerDialogueState == 0)
                            {
                                DialogueController.RunDialogue("pbst", new Dictionary<int, string> {
                                    { 4, "AGENT14"}
                                }, "PBST_CABOUT3");
                                ContainerDialogueState = 1;
                            }

                            // Within 20 m, the prompt changes from going to the container to
                            // shooting the lock, and the lock line plays once.
                            if (Game.Player.Character.Position.DistanceTo(VehicleContainer.Position) < 20f)
                            {
                                ShowSubtitle("Shoot the lock off the ~g~container.", 2500);

                                if (LockDialogueState == 0)
                                {
                                    DialogueController.RunDialogue("pbst", new Dictionary<int, string> {
                                    { 4, "AGENT14"}
                                }, "PBST_CCONT");
                                    LockDialogueState = 1;
                                }
                            }
                            else
                            {
                                ShowSubtitle("Go to the ~g~container.", 2500);
                            }

                            // Alert handling runs only while TriggerMissionAction is 0; an alert
                            // raised during stage 1 is first acted on here.
                            if (TriggerMissionAction == 0)
                            {
                                if (EnemyHandler.IsGroupAlerted)
                                {
                                    GlobalMissionSettings.TriggerMusicEvent("MP_MC_ACTION_HPREP");

                                    // Only living guards get visible blips; dead ones stay hidden.
                                    foreach (var enemy in EnemyHandler.ToList())
                                    {
                                        if (!enemy.IsDead)
                                        {
                                            enemy.Blip.Alpha = 255;
                                        }
                                    }

                                    // The klaxon bank is released and requested again and a sound
                                    // id is obtained. After a blocking 1 s wait, the klaxon plays
                                    // from a fixed point on the ship with a 200 m range.
                                    Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "ALARM_KLAXON_03");
                                    Function.Call(Hash.REQUEST_SCRIPT_AUDIO_BANK, "ALARM_KLAXON_03", false, -1);
                                    AlarmSoundID = Audios.GetSoundID();
                                    Script.Wait(1000);
                                    Function.Call(Hash.PLAY_SOUND_FROM_COORD, AlarmSoundID, "Klaxon_03", 981.661f, -2869.249f, 10.483f, "ALARMS_SOUNDSET", true, 200f, 0);

                                    TriggerMissionAction = 1;
                                }
                            }

                            // ContainerLock becomes null once the cutscene below has run, so this
                            // check keeps HasBeenDamagedBy from being called on a cleared field.
                            if (ContainerLock == null)
                                break;

                            // Only damage caused by the player character opens the container;
                            // damage from the guards does not.
                            if (ContainerLock.HasBeenDamagedBy(Game.Player.Character))
                            {
                                ContainerBlip?.Delete();
                                ContainerBlip = null;

                                // Plays the door sound from the lock with the heist lock-shoot
                                // bank requested around it. It then unfreezes the lock, makes it
                                // dynamic and pushes it off with a relative force of (30, 30, 15).
                                Function.Call<bool>(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "dlc_mpheist/heist_container_lock_shoot");
                                Function.Call<bool>(Hash.REQUEST_SCRIPT_AUDIO_BANK, "dlc_mpheist/heist_container_lock_shoot", false, -1);
                                Function.Call(Hash.PLAY_SOUND_FROM_ENTITY, -1, "container_door", ContainerLock, "dlc_prison_break_heist_sounds", true, 0);
                                Function.Call<bool>(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "dlc_mpheist/heist_container_lock_shoot");
                                ContainerLock.IsPositionFrozen = false;
                                Function.Call(Hash.SET_ENTITY_DYNAMIC, ContainerLock, true);
                                ContainerLock.ApplyRelativeForceCenterOfMass(new Vector3(30f, 30f, 15f), ForceType.InternalForce, true, false);

                                // Blocking 3 s pause, timed on Game.GameTime, before the doors
                                // start to move.
                                var waitTimer = Game.GameTime + 3000;

                                while (Game.GameTime < waitTimer)
                                {
                                    Script.Wait(0);
                                }

                                // Each frame turns the two halves 0.5 degrees in opposite
                                // directions; the loop ends as soon as either half reaches its
                                // limit of -12 or 12.
                                while (ContainerL.Heading > -12f && ContainerR.Heading < 12f)
                                {
                                    ContainerL.Heading -= 0.5f;
                                    ContainerR.Heading += 0.5f;
                                    Script.Wait(0);
                                }

                                // A further blocking 1 s pause before the cutscene loads.
                                waitTimer = Game.GameTime + 1000;

                                while (Game.GameTime < waitTimer)
                                {
                                    Script.Wait(0);
                                }

                                // Registers the Casco under the cutscene name CASCO before
                                // starting, then waits until the game reports the cutscene active
                                // before changing anything else.
                                Cutscenes.LoadCutscene("mph_pri_sta_mcs1");
                                Cutscenes.RegisterEntityForCutscene(Casco, "CASCO");
                                Cutscenes.StartCutscene();

                                while (!Game.IsCutsceneActive)
                                {
                                    Script.Wait(0);
                                }

                                // While the cutscene plays, the guards, vehicle container and
                                // doors are hidden, and the lock is deleted for good.
                                foreach (var enemy in EnemyHandler.ToList())
                                {
                                    enemy.Handle.IsVisible = false;
                                }

                                VehicleContainer.IsVisible = false;
                                ContainerL.IsVisible = false;
                                ContainerR.IsVisible = false;

                                ContainerLock?.Delete();
                                ContainerLock?.MarkAsNoLongerNeeded();
                                ContainerLock = null;

                                Function.Call<bool>(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "dlc_mpheist/heist_container_lock_shoot");

                                // Blocks with all controls disabled until 100 ms before the
                                // cutscene's total duration, so the lines after it run while the
                                // cutscene is still on screen.
                                while (Function.Call<int>(Hash.GET_CUTSCENE_TIME) < Function.Call<int>(Hash.GET_CUTSCENE_TOTAL_DURATION) - 100)
                                {
                                    Game.DisableAllControlsThisFrame();
                                    Script.Wait(0);
                                }

                                // Visibility is restored and the player is put in the driver seat.
                                // The doors are set straight to -90 and 90, fully open, rather
                                // than left where the swing loop stopped.
                                foreach (var enemy in EnemyHandler.ToList())
                                {
                                    enemy.Handle.IsVisible = true;
                                }

                                Game.Player.Character.SetIntoVehicle(Casco, VehicleSeat.Driver);
                                VehicleContainer.IsVisible = true;
                                ContainerL.Heading = -90f;
                                ContainerL.IsVisible = true;
                                ContainerR.Heading = 90f;
                                ContainerR.IsVisible = true;
                                Casco.IsVisible = true;

                                // Scripted camera about 5.6 m past the doors (Y -2885.57 against
                                // -2880), facing back towards them with a yaw of about -14.6 and a
                                // 39.5 field of view, created active. Stage 3 aims and renders it.
                                CascoCamera = Function.Call<int>(Hash.CREATE_CAM_WITH_PARAMS, "DEFAULT_SCRIPTED_CAMERA", 871.6365f, -2885.569f, 19.007753f, 0.55333f, -0.018307f, -14.566518f, 39.489414f, true, 2);

                                MissionIndex++;
                            }
                        }
                    }
                    break;
                // Stage 3: each frame hides the HUD, keeps the camera aimed at the Casco with a
                // light hand shake and renders it, until the car is more than 15 m from the
                // reference point.
                case 3:
                    {
                        Function.Call(Hash.HIDE_HUD_AND_RADAR_THIS_FRAME);

                        Function.Call(Hash.POINT_CAM_AT_ENTITY, CascoCamera, Casco, 0f, 0f, 0f, true);
                        Function.Call(Hash.SHAKE_CAM, CascoCamera, "HAND_SHAKE", 0.1f);
                        Function.Call(Hash.SET_CAM_CONTROLS_MINI_MAP_HEADING, CascoCamera, true);

                        // RENDER_SCRIPT_CAMS is called every frame with a 3000 ms ease. The help
                        // text shows only while the player is in the Casco and it moves at under 3
                        // m/s.
                        Function.Call(Hash.RENDER_SCRIPT_CAMS, true, false, 3000, true, false, 0);

                        if (Function.Call<float>(Hash.GET_ENTITY_SPEED, Casco) < 3f && Game.Player.Character.IsInVehicle(Casco))
                        {
                            Screen.ShowHelpTextThisFrame(Game.GetLocalizedString("HEIST_HELP_26"));
                        }

                        // The reference point lies between the Casco spawn and the doors. Past 15
                        // m, the view returns to the gameplay camera over 2000 ms, the camera is
                        // destroyed and its handle is reset to 0.
                        if (Casco.Position.DistanceTo(new Vector3(872.91f, -2878.82f, 18.41f)) > 15f)
                        {
                            Function.Call(Hash.SET_FOLLOW_VEHICLE_CAM_VIEW_MODE, 1);
                            Function.Call(Hash.SET_GAMEPLAY_CAM_RELATIVE_HEADING, 0.0f);
                            Function.Call(Hash.RENDER_SCRIPT_CAMS, 0, 1, 2000, true, false, 0);
                            Function.Call(Hash.DESTROY_CAM, CascoCamera, 0);
                            CascoCamera = 0;

                            // The drop off line is due 30 s after leaving, and its state is reset
                            // here so stage 4 starts from 0.
                            SpeechTimer = Game.GameTime + 30000;

                            DropOffDialogueState = 0;

                            MissionIndex++;
                        }

                        // Applied on every stage 3 frame, including the frame that advances to
                        // stage 4.
                        Function.Call(Hash.MODIFY_VEHICLE_TOP_SPEED, Casco, 25f);
                    }
                    break;
                // Stage 4 uses the same create-then-configure blip pattern. The blip and its route
                // show only while the player is in the Casco, and arriving within 5 m of the drop
                // off in the car completes the mission.
                case 4:
                    {
                        if (DropOffBlip == null)
                        {
                            DropOffBlip = World.CreateBlip(DropOffPosition);
                        }
                        else
                        {
                            DropOffBlip.Sprite = BlipSprite.Standard;
                            DropOffBlip.Color = BlipColor.Yellow;
                            DropOffBlip.Name = "Drop Off";

                            // State 0 waits for the 30 s timer and plays the line. State 1 moves
                            // straight to -1, which matches no case, so the line is never
                            // repeated.
                            switch (DropOffDialogueState)
                            {
                                case 0:
                                    {
                                        if (Game.GameTime > SpeechTimer) {
                                            DialogueController.RunDialogue("pbst", new Dictionary<int, string> {
                                                { 4, "AGENT14"}
                                            }, "PBST_CHAVE");
                                            DropOffDialogueState = 1;
                                        }
                                    }
                                    break;

                                case 1:
                                    DropOffDialogueState = -1;
                                    break;
                            }

                            if (Game.Player.Character.IsInVehicle(Casco))
                            {
                                DropOffBlip.Alpha = 255;

                                if (!DropOffBlip.ShowRoute)
                                {
                                    DropOffBlip.ShowRoute = true;
                                }

                                ShowSubtitle("Take the ~d~Casco ~w~to the ~y~drop off.", 2500);

                                // The corona is drawn from 300 m out. Completion uses the player's
                                // position, and this branch is only reached while the player is
                                // inside the Casco.
                                if (Game.Player.Character.Position.DistanceTo(DropOffPosition) < 300f)
                                {
                                    DrawCorona(DropOffPosition, new Vector3(0.5f, 0.5f, 1f));
                                }

                                if (Game.Player.Character.Position.DistanceTo(DropOffPosition) < 5f)
                                {
                                    DropOffBlip?.Delete();
                                    DropOffBlip = null;

                                    // Stops the car within 5 m, with -1 passed as its duration,
                                    // before the closing cutscene.
                                    Casco.BringToHalt(5f, -1, false);

                                    Cutscenes.LoadCutscene("mph_pri_sta_mcs2");
                                    Cutscenes.RegisterEntityForCutscene(Casco, "CASCO");
                                    Cutscenes.StartCutscene();

                                    while (!Game.IsCutsceneActive)
                                    {
                                        Script.Wait(0);
                                    }

                                    // Waits until 500 ms before the end of the closing cutscene;
                                    // unlike the first cutscene, controls are not disabled here.
                                    while (Function.Call<int>(Hash.GET_CUTSCENE_TIME) < Function.Call<int>(Hash.GET_CUTSCENE_TOTAL_DURATION) - 500)
                                    {
                                        Script.Wait(0);
                                    }

                                    // Records completion in the save file under section
                                    // ThePrisonBreak, key StationSetup, before the rewards are
                                    // shown.
                                    var save = GTA.ScriptSettings.Load(GlobalStats.SaveDataPath);
                                    save.SetValue("ThePrisonBreak", "StationSetup", true);
                                    save.Save();

                                    // Success pays 8000 to 15000 cash, 5000 to 6000 RP and 10 to
                                    // 15 points. For example, 12000 cash, 5500 RP and 12 points
                                    // are shown on the PASSED screen and then credited.
                                    int totalCash = Maths.GetRandomIntInRange(8000, 15000);
                                    int rpEarned = Maths.GetRandomIntInRange(5000, 6000);
                                    int pointsEarned = Maths.GetRandomIntInRange(10, 15);

                                    SetupScaleform = new HeistCeleb("SETUP", "PASSED");

                                    SetupScaleform?.Call(rpEarned,
                                            pointsEarned,
                                            GlobalScriptController.ProgressionHandler.PreviousRP,
                                            GlobalScriptController.ProgressionHandler.RPStartLimit,
                                            GlobalScriptController.ProgressionHandler.RPEndLimit,
                                            GlobalScriptController.ProgressionHandler.PlayerLevel,
                                            new HeistCelebStep[] { new HeistCelebCashStep(0, totalCash, "TOTAL CASH EARNED") });

                                    SetupScaleform = null;

                                    GlobalScriptController.ProgressionHandler.AddBank(totalCash);
                                    GlobalScriptController.ProgressionHandler.AddRP(rpEarned);

                                    // CleanUp runs before MissionIndex is set to -1. Since -1
                                    // matches no case and fails the MissionIndex > 0 check, later
                                    // Update calls do only the base update.
                                    CleanUp();
                                    MissionIndex = -1;
                                }
                            }
                            else
                            {
                                // Outside the car, the blip is hidden, its route is switched off,
                                // and the prompt changes to getting back in.
                                DropOffBlip.Alpha = 0;

                                if (DropOffBlip.ShowRoute)
                                {
                                    DropOffBlip.ShowRoute = false;
                                }

                                ShowSubtitle("Get in the ~d~Casco.", 2500);
                            }
                        }
                    }
                    break;
            }
        }
    }
}
