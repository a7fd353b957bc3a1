/*
 * Runs one heist setup mission as a per-tick state machine keyed on MissionIndex. Stage 0 plays
 * the intro cutscene, spawns the airfield scenery, the plane and an enemy group with hidden blips,
 * then moves to stage 1, which guides the player to the airfield with timed dialogue. Stage 3
 * handles the fight, the reinforcements and mask prompt that follow an alert, and taking the plane
 * once every enemy is dead. Stage 4 guides delivery to the hangar, plays the closing cutscene,
 * saves completion and pays out. While MissionIndex is positive, losing the plane shows a failure
 * screen and ends the run through CleanUp, which deletes everything the stages create.
 */
namespace LosSantosHeists.ThePrisonBreakHeist.Setups
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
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
    using static GlobalScripts.GlobalScriptController;

    /// <summary>
    /// Update must be called once per tick; stages 0 and 4 block inside it with Script.Wait, so
    /// those ticks stall the script until their waits finish.
    /// </summary>
    public class PrisonPlaneSetup : MissionBase
    {
        /// <summary>
        /// Holds the intro wall only while stage 0 shows it, then the reference is dropped; CleanUp
        /// disposes it only if it is still set.
        /// </summary>
        MissionStartWall IntroWallScaleform;
        /// <summary>
        /// Set just long enough to show the pass or fail screen and nulled right after Call.
        /// </summary>
        HeistCeleb HeistCelebScaleform;

        /// <summary>
        /// 0 until the enemy group is first alerted in stage 3, then 1. This makes the
        /// reinforcement spawn, music cue and mask prompt happen once, and afterwards turns on
        /// per-tick vehicle updates.
        /// </summary>
        int TriggerActionSequence = 0;
        /// <summary>
        /// A Game.GameTime deadline in milliseconds: set 30000 ms after the intro, then reset to
        /// 10000 ms after the first conversation ends.
        /// </summary>
        int SpeechTimer = 0;
        /// <summary>
        /// End of the window for the mask key press, set 15000 ms after the alert while the help
        /// text stays up for 20000 ms.
        /// </summary>
        int MaskEquipTimer = 0;
        /// <summary>
        /// Used for the stage 1 blip and the 200 m arrival check that starts stage 3.
        /// </summary>
        Vector3 AirfieldPosition = new Vector3(2124.629f, 4793.488f, 40.16104f);
        /// <summary>
        /// Used for the stage 4 blip, the 200 m corona range and the 5 m completion check.
        /// </summary>
        Vector3 HangarPosition = new Vector3(-962.3935f, -3002.716f, 12.965f);
        /// <summary>
        /// Dialogue progress in stage 1: 0 waits for the first timer, 1 waits for that conversation
        /// to end, 2 waits for the second timer, 3 means both lines have played.
        /// </summary>
        int SpeechStage = 0;
        /// <summary>
        /// Set when a conversation starts in stages 1 and 3 and zeroed again by CleanUp.
        /// </summary>
        int ActionSpeechStage = 0;
        int DeliverySpeechStage = 0;

        /// <summary>
        /// Each blip is created lazily by the stage that uses it, and null means that stage has not
        /// made it yet. That stage's first tick only creates the blip, so its other logic begins on
        /// the next tick.
        /// </summary>
        Blip AirfieldBlip = null;
        Blip VelumBlip = null;
        Blip LSIABlip = null;

        /// <summary>
        /// Built in stage 0 and updated every tick. Its IsGroupAlerted and IsGroupAllDead flags
        /// drive the reinforcements and the move to stage 4.
        /// </summary>
        EnemyPool EnemyPool = null;

        /// <summary>
        /// Scenery around the airfield. Each prop has its own field so CleanUp can delete and
        /// release it by name.
        /// </summary>
        Prop LargeWoodenBox_01 = null;
        Prop LargeWoodenBox_02 = null;
        Prop LargeWoodenBox_03 = null;
        Prop LargeWoodenBox_04 = null;
        Prop LargeWoodenBox_05 = null;
        Prop LargeWoodenBox_06 = null;
        Prop LargeWoodenBox_07 = null;
        Prop LargeWoodenBox_08 = null;
        Prop LargeWoodenBox_09 = null;
        Prop LargeWoodenBox_10 = null;
        Prop LargeWoodenBox_11 = null;
        Prop LargeWoodenBox_12 = null;
        Prop LargeWoodenBox_13 = null;
        Prop LargeWoodenBox_14 = null;
        Prop LargeWoodenBox_15 = null;
        Prop LargeWoodenBox_16 = null;
        Prop LargeWoodenBox_17 = null;
        Prop LargeWoodenBox_18 = null;
        Prop LargeWoodenBox_19 = null;

        Prop SmallWoodenBox_1 = null;
        Prop SmallWoodenBox_2 = null;
        Prop SmallWoodenBox_3 = null;
        Prop SmallWoodenBox_4 = null;
        Prop SmallWoodenBox_5 = null;

        Prop prop_rub_cont_01b_1 = null;
        Prop prop_rub_cont_01b_2 = null;
        Prop prop_rub_cont_01b_3 = null;
        Prop prop_rub_cont_01b_4 = null;
        Prop prop_rub_cont_01b_5 = null;

        Prop prop_container_ld2_1 = null;
        Prop prop_container_ld2_2 = null;
        Prop prop_container_ld2_3 = null;

        Prop prop_woodpile_01a = null;

        /// <summary>
        /// The plane to steal. Update reads it on every tick where MissionIndex is positive, so
        /// stage 0 has to create it before it sets MissionIndex to 1.
        /// </summary>
        Vehicle Velum = null;
        /// <summary>
        /// Stay null until the enemies are alerted, so the update and dispose calls on them use
        /// null-conditional access.
        /// </summary>
        EnemyVehicle EnemyAttackVehicle1 = null;
        EnemyVehicle EnemyAttackVehicle2 = null;

        /// <summary>
        /// Every release is null-conditional, so CleanUp works at whatever stage the run reached.
        /// For example, a failure before any alert leaves both attack vehicles null, and they are
        /// simply skipped.
        /// </summary>
        public override void CleanUp()
        {
            // The base class cleans up first, then this class releases its own handles.
            base.CleanUp();

            // The global mission is stopped and then nulled, so the next run of stage 0 builds a
            // new Mission.
            GlobalMissionSettings?.StopAndClear();
            GlobalMissionSettings = null;

            IntroWallScaleform?.Dispose();
            IntroWallScaleform = null;

            HeistCelebScaleform?.Dispose();
            HeistCelebScaleform = null;

            // Reset so a later run can trigger the alert sequence and spawn reinforcements again.
            TriggerActionSequence = 0;

            SpeechStage = 0;
            ActionSpeechStage = 0;
            DeliverySpeechStage = 0;

            // Deleting the blips removes them from the map. Nulling them makes each stage recreate
            // its blip if the mission runs again.
            AirfieldBlip?.Delete();
            AirfieldBlip = null;
            VelumBlip?.Delete();
            VelumBlip = null;
            LSIABlip?.Delete();
            LSIABlip = null;

            // Clearing the pool releases the enemy peds. Nulling it means the EnemyPool?.Update at
            // the top of Update does nothing afterwards.
            EnemyPool?.Clear();
            EnemyPool = null;

            // The plane is deleted and then marked as no longer needed, and both calls are skipped
            // when it was never created.
            Velum?.Delete();
            Velum?.MarkAsNoLongerNeeded();
            Velum = null;

            // The enemy vehicles are disposed through their own wrapper rather than deleted
            // directly.
            EnemyAttackVehicle1?.Dispose();
            EnemyAttackVehicle1 = null;

            EnemyAttackVehicle2?.Dispose();
            EnemyAttackVehicle2 = null;

            // Every prop below follows the same steps: delete it, release it, then null the field.
            LargeWoodenBox_01?.Delete();
            LargeWoodenBox_01?.MarkAsNoLongerNeeded();
            LargeWoodenBox_01 = null;

            LargeWoodenBox_02?.Delete();
            LargeWoodenBox_02?.MarkAsNoLongerNeeded();
            LargeWoodenBox_02 = null;

            LargeWoodenBox_03?.Delete();
            LargeWoodenBox_03?.MarkAsNoLongerNeeded();
            LargeWoodenBox_03 = null;

            LargeWoodenBox_04?.Delete();
            LargeWoodenBox_04?.MarkAsNoLongerNeeded();
            LargeWoodenBox_04 = null;

            LargeWoodenBox_05?.Delete();
            LargeWoodenBox_05?.MarkAsNoLongerNeeded();
            LargeWoodenBox_05 = null;

            LargeWoodenBox_06?.Delete();
            LargeWoodenBox_06?.MarkAsNoLongerNeeded();
            LargeWoodenBox_06 = null;

            LargeWoodenBox_07?.Delete();
            LargeWoodenBox_07?.MarkAsNoLongerNeeded();
            LargeWoodenBox_07 = null;

            LargeWoodenBox_08?.Delete();
            LargeWoodenBox_08?.MarkAsNoLongerNeeded();
            LargeWoodenBox_08 = null;

            LargeWoodenBox_09?.Delete();
            LargeWoodenBox_09?.MarkAsNoLongerNeeded();
            LargeWoodenBox_09 = null;

            LargeWoodenBox_10?.Delete();
            LargeWoodenBox_10?.MarkAsNoLongerNeeded();
            LargeWoodenBox_10 = null;

            LargeWoodenBox_11?.Delete();
            LargeWoodenBox_11?.MarkAsNoLongerNeeded();
            LargeWoodenBox_11 = null;

            LargeWoodenBox_12?.Delete();
            LargeWoodenBox_12?.MarkAsNoLongerNeeded();
            LargeWoodenBox_12 = null;

            LargeWoodenBox_13?.Delete();
            LargeWoodenBox_13?.MarkAsNoLongerNeeded();
            LargeWoodenBox_13 = null;

            LargeWoodenBox_14?.Delete();
            LargeWoodenBox_14?.MarkAsNoLongerNeeded();
            LargeWoodenBox_14 = null;

            LargeWoodenBox_15?.Delete();
            LargeWoodenBox_15?.MarkAsNoLongerNeeded();
            LargeWoodenBox_15 = null;

            LargeWoodenBox_16?.Delete();
            LargeWoodenBox_16?.MarkAsNoLongerNeeded();
            LargeWoodenBox_16 = null;

            LargeWoodenBox_17?.Delete();
            LargeWoodenBox_17?.MarkAsNoLongerNeeded();
            LargeWoodenBox_17 = null;

            LargeWoodenBox_18?.Delete();
            LargeWoodenBox_18?.MarkAsNoLongerNeeded();
            LargeWoodenBox_18 = null;

            LargeWoodenBox_19?.Delete();
            LargeWoodenBox_19?.MarkAsNoLongerNeeded();
            LargeWoodenBox_19 = null;

            SmallWoodenBox_1?.Delete();
            SmallWoodenBox_1?.MarkAsNoLongerNeeded();
            SmallWoodenBox_1 = null;

            SmallWoodenBox_2?.Delete();
            SmallWoodenBox_2?.MarkAsNoLongerNeeded();
            SmallWoodenBox_2 = null;

            SmallWoodenBox_3?.Delete();
            SmallWoodenBox_3?.MarkAsNoLongerNeeded();
            SmallWoodenBox_3 = null;

            SmallWoodenBox_4?.Delete();
            SmallWoodenBox_4?.MarkAsNoLongerNeeded();
            SmallWoodenBox_4 = null;

            SmallWoodenBox_5?.Delete();
            SmallWoodenBox_5?.MarkAsNoLongerNeeded();
            SmallWoodenBox_5 = null;

            prop_rub_cont_01b_1?.Delete();
            prop_rub_cont_01b_1?.MarkAsNoLongerNeeded();
            prop_rub_cont_01b_1 = null;

            prop_rub_cont_01b_2?.Delete();
            prop_rub_cont_01b_2?.MarkAsNoLongerNeeded();
            prop_rub_cont_01b_2 = null;

            prop_rub_cont_01b_3?.Delete();
            prop_rub_cont_01b_3?.MarkAsNoLongerNeeded();
            prop_rub_cont_01b_3 = null;

            prop_rub_cont_01b_4?.Delete();
            prop_rub_cont_01b_4?.MarkAsNoLongerNeeded();
            prop_rub_cont_01b_4 = null;

            prop_rub_cont_01b_5?.Delete();
            prop_rub_cont_01b_5?.MarkAsNoLongerNeeded();
            prop_rub_cont_01b_5 = null;

            prop_container_ld2_1?.Delete();
            prop_container_ld2_1?.MarkAsNoLongerNeeded();
            prop_container_ld2_1 = null;

            prop_container_ld2_2?.Delete();
            prop_container_ld2_2?.MarkAsNoLongerNeeded();
            prop_container_ld2_2 = null;

            prop_container_ld2_3?.Delete();
            prop_container_ld2_3?.MarkAsNoLongerNeeded();
            prop_container_ld2_3 = null;

            prop_woodpile_01a?.Delete();
            prop_woodpile_01a?.MarkAsNoLongerNeeded();
            prop_woodpile_01a = null;
        }

        /// <summary>
        /// Each tick runs the base update, calls RestrictedAreas.DisableLSIARestrictions and
        /// updates the enemy pool, then the failure check and the stage switch.
        /// </summary>
        public override void Update()
        {
            base.Update();
            RestrictedAreas.DisableLSIARestrictions();

            // Null-conditional because the pool does not exist until stage 0 has run, and CleanUp
            // nulls it again.
            EnemyPool?.Update();

            // The failure check is skipped in stage 0, where the plane may not exist yet, and
            // after a pass, when MissionIndex is -1.
            if (MissionIndex > 0)
            {
                if (Velum.IsConsideredDestroyed)
                {
                    // The fail screen shows zero RP gained and zero cash, using the current
                    // progression values for the RP bar.
                    HeistCelebScaleform = new HeistCeleb("SETUP", "FAILED");
                    HeistCelebScaleform.Description = "The Velum was destroyed.";
                    HeistCelebScaleform?.Call(0, 0, GlobalScriptController.ProgressionHandler.PreviousRP, GlobalScriptController.ProgressionHandler.RPStartLimit, GlobalScriptController.ProgressionHandler.RPEndLimit, GlobalScriptController.ProgressionHandler.PlayerLevel,
                        new HeistCelebCashStep(0, 0, "TOTAL CASH EARNED"));
                    HeistCelebScaleform = null;

                    // Returning right after CleanUp keeps the stage switch from touching the
                    // deleted entities on this tick.
                    CleanUp();
                    return;
                }
            }

            switch (MissionIndex)
            {
                // Stage 0 runs entirely within one tick and ends by setting MissionIndex to 1.
                case 0:
                    // Sets up the mission with a fixed time of 19:00 and extra sunny weather.
                    GlobalMissionSettings = new Mission(0, "Prison Break - Plane", new TimeSpan(19, 00, 00), Weather.ExtraSunny, true, 1f, 1f);

                    ApartmentPool.CurrentPlayersApartment?.PlayHeistCutscene("mph_pri_int");

                    // Blocks until the heist intro cutscene is within 1000 ms of its total
                    // duration.
                    while (Function.Call<int>(Hash.GET_CUTSCENE_TIME) < Function.Call<int>(Hash.GET_CUTSCENE_TOTAL_DURATION) - 1000)
                        Script.Wait(0);

                    GlobalMissionSettings?.TriggerMusicEvent("MP_MC_START_HEIST_PREP_NEW");
                    GlobalMissionSettings?.TriggerMusicEvent("MP_MC_SUSPENSE_HPREP");

                    // The HUD and radar are hidden while the load effect, screen flash and blur
                    // play.
                    HudHandler.DisplayHUD = false;
                    HudHandler.DisplayRadar = false;

                    Graphics.PlayAnimPostFX("MP_job_load", 0, false);

                    Audio.PlaySoundFrontend("SCREEN_FLASH", "CELEBRATION_SOUNDSET");

                    // Blur fades in and render phases pause for the 4000 ms wait, then both are
                    // undone in reverse.
                    Function.Call(Hash.TRIGGER_SCREENBLUR_FADE_IN, 1f);
                    Function.Call(Hash.TOGGLE_PAUSED_RENDERPHASES, false);

                    // The wanted level is cleared before the 4000 ms wait.
                    Game.Player.WantedLevel = 0;
                    Script.Wait(4000);

                    Graphics.StopAllAnimPostFX();
                    Function.Call(Hash.TRIGGER_SCREENBLUR_FADE_OUT, 1f);
                    Function.Call(Hash.TOGGLE_PAUSED_RENDERPHASES, true);

                    // Shows the mission title wall, then drops the reference.
                    IntroWallScaleform = new MissionStartWall();
                    IntroWallScaleform.Call("Prison Break - Plane", "FMMC_RSTAR_HP", "HUD_COLOUR_HSHARD", MissionStartWall.TextureID.SHARD_TEXTURE);
                    IntroWallScaleform = null;

                    // Spawns the plane beside AirfieldPosition with heading 0.
                    Velum = World.CreateVehicle(EntityBase.RequestModel(VehicleHash.Velum), new Vector3(2132.27f, 4785.604f, 39.97f), 0f);

                    // Each prop is created with position and rotation in degrees. Most use only
                    // yaw, and a few have small pitch and roll.
                    LargeWoodenBox_01 = World.CreateProp(EntityBase.RequestModel("prop_box_wood04a"), new Vector3(2099.71f, 4806.143f, 40.147f), new Vector3(0f, 0f, 39.198f), false, false);
                    LargeWoodenBox_02 = World.CreateProp(EntityBase.RequestModel("prop_box_wood04a"), new Vector3(2124.871f, 4819.532f, 40.311f), new Vector3(0f, 0f, 297.996f), false, false);
                    LargeWoodenBox_03 = World.CreateProp(EntityBase.RequestModel("prop_box_wood04a"), new Vector3(2048.201f, 4781.969f, 40.166f), new Vector3(0f, 0f, 25.598f), false, false);
                    LargeWoodenBox_04 = World.CreateProp(EntityBase.RequestModel("prop_box_wood04a"), new Vector3(2093f, 4803.511f, 40.178f), new Vector3(0f, 0f, 359.597f), false, false);
                    LargeWoodenBox_05 = World.CreateProp(EntityBase.RequestModel("prop_box_wood04a"), new Vector3(2118.083f, 4817.218f, 40.324f), new Vector3(0f, 0f, 359.597f), false, false);
                    LargeWoodenBox_06 = World.CreateProp(EntityBase.RequestModel("prop_box_wood04a"), new Vector3(2131.94f, 4823.569f, 40.374f), new Vector3(0f, 0f, 187.998f), false, false);
                    LargeWoodenBox_07 = World.CreateProp(EntityBase.RequestModel("prop_box_wood04a"), new Vector3(2132.671f, 4820.813f, 40.235f), new Vector3(0f, 0f, 73.999f), false, false);
                    LargeWoodenBox_08 = World.CreateProp(EntityBase.RequestModel("prop_box_wood04a"), new Vector3(2057.645f, 4787.461f, 40.186f), new Vector3(0f, 0f, 284.399f), false, false);
                    LargeWoodenBox_09 = World.CreateProp(EntityBase.RequestModel("prop_box_wood04a"), new Vector3(2143.761f, 4797.542f, 40.056f), new Vector3(0f, 0f, 146.799f), false, false);
                    LargeWoodenBox_10 = World.CreateProp(EntityBase.RequestModel("prop_box_wood04a"), new Vector3(2062.818f, 4759.007f, 40.036f), new Vector3(0f, 0f, 326f), false, false);
                    LargeWoodenBox_11 = World.CreateProp(EntityBase.RequestModel("prop_box_wood04a"), new Vector3(2114.434f, 4767.891f, 40.203f), new Vector3(0f, 0f, 11.6f), false, false);
                    LargeWoodenBox_12 = World.CreateProp(EntityBase.RequestModel("prop_box_wood04a"), new Vector3(2128.414f, 4822.062f, 40.352f), new Vector3(0f, 0f, 41.6f), false, false);
                    LargeWoodenBox_13 = World.CreateProp(EntityBase.RequestModel("prop_box_wood04a"), new Vector3(2151.89f, 4800.528f, 40.075f), new Vector3(0f, 0f, 13.6f), false, false);
                    LargeWoodenBox_14 = World.CreateProp(EntityBase.RequestModel("prop_box_wood04a"), new Vector3(2100.897f, 4777.176f, 40.024f), new Vector3(0f, 0f, 50f), false, false);
                    LargeWoodenBox_15 = World.CreateProp(EntityBase.RequestModel("prop_box_wood04a"), new Vector3(2122.325f, 4817.767f, 40.276f), new Vector3(0f, 0f, 317.996f), false, false);
                    LargeWoodenBox_16 = World.CreateProp(EntityBase.RequestModel("prop_box_wood04a"), new Vector3(2153.541f, 4785.804f, 39.922f), new Vector3(0f, 0f, 121.601f), false, false);
                    LargeWoodenBox_17 = World.CreateProp(EntityBase.RequestModel("prop_box_wood04a"), new Vector3(2152.37f, 4789.769f, 39.931f), new Vector3(358.003f, 5.386f, 191.695f), false, false);
                    LargeWoodenBox_18 = World.CreateProp(EntityBase.RequestModel("prop_box_wood04a"), new Vector3(2102.611f, 4807.175f, 40.159f), new Vector3(0f, 0f, 98.4f), false, false);
                    LargeWoodenBox_19 = World.CreateProp(EntityBase.RequestModel("prop_box_wood04a"), new Vector3(2150.729f, 4769.792f, 40.625f), new Vector3(1.163f, 5.532f, 105.145f), false, false);

                    SmallWoodenBox_1 = World.CreateProp(EntityBase.RequestModel("prop_box_wood01a"), new Vector3(2129.6f, 4819.564f, 40.238f), new Vector3(0f, 0f, 201.999f), false, false);
                    SmallWoodenBox_2 = World.CreateProp(EntityBase.RequestModel("prop_box_wood01a"), new Vector3(2137.758f, 4796.585f, 40.132f), new Vector3(0f, 0f, 196.799f), false, false);
                    SmallWoodenBox_3 = World.CreateProp(EntityBase.RequestModel("prop_box_wood01a"), new Vector3(2110.043f, 4784.587f, 40.28f), new Vector3(0f, 0f, 223.599f), false, false);
                    SmallWoodenBox_4 = World.CreateProp(EntityBase.RequestModel("prop_box_wood01a"), new Vector3(2095.785f, 4803.929f, 40.151f), new Vector3(0f, 0f, 2.4f), false, false);
                    SmallWoodenBox_5 = World.CreateProp(EntityBase.RequestModel("prop_box_wood01a"), new Vector3(2097.63f, 4804.753f, 40.142f), new Vector3(0f, 0f, 25.6f), false, false);

                    prop_rub_cont_01b_1 = World.CreateProp(EntityBase.RequestModel("prop_rub_cont_01b"), new Vector3(2064.248f, 4754.75f, 40.321f), new Vector3(359.376f, 354.831f, 305.572f), false, false);
                    prop_rub_cont_01b_2 = World.CreateProp(EntityBase.RequestModel("prop_rub_cont_01b"), new Vector3(2120.995f, 4827.243f, 40.355f), new Vector3(0f, 0f, 302.8f), false, false);
                    prop_rub_cont_01b_3 = World.CreateProp(EntityBase.RequestModel("prop_rub_cont_01b"), new Vector3(1950.91f, 4698.843f, 40.604f), new Vector3(0f, 0f, 50f), false, false);
                    prop_rub_cont_01b_4 = World.CreateProp(EntityBase.RequestModel("prop_rub_cont_01b"), new Vector3(1966.597f, 4694.368f, 40.606f), new Vector3(0f, 0f, 89.6f), false, false);
                    prop_rub_cont_01b_5 = World.CreateProp(EntityBase.RequestModel("prop_rub_cont_01b"), new Vector3(2055.127f, 4843.289f, 40.854f), new Vector3(0f, 0f, 157.6f), false, false);

                    prop_container_ld2_1 = World.CreateProp(EntityBase.RequestModel("prop_container_ld2"), new Vector3(2104.398f, 4811.721f, 40.388f), new Vector3(359.344f, 5.558f, 290.828f), false, false);
                    prop_container_ld2_2 = World.CreateProp(EntityBase.RequestModel("prop_container_ld2"), new Vector3(2038.835f, 4780.486f, 40.348f), new Vector3(0f, 0f, 279.596f), false, false);
                    prop_container_ld2_3 = World.CreateProp(EntityBase.RequestModel("prop_container_ld2"), new Vector3(2027.231f, 4772.899f, 40.189f), new Vector3(0f, 0f, 281.196f), false, false);

                    prop_woodpile_01a = World.CreateProp(EntityBase.RequestModel("prop_woodpile_01a"), new Vector3(2057.243f, 4756.059f, 39.761f), new Vector3(0f, 0f, 272f), false, false);

                    // Eleven enemies armed with pistols, spread around the airfield, alternating
                    // between two ped models.
                    EnemyPool = new EnemyPool();
                    EnemyPool.AddRange(new EnemyPed[]
                    {
                        new EnemyPed(PedHash.Vagos01GFY, new Vector3(2100.477f, 4779.967f, 40.271f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol),
                        new EnemyPed(PedHash.MexGoon02GMY, new Vector3(2098.642f, 4779.974f, 40.183f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol),
                        new EnemyPed(PedHash.Vagos01GFY, new Vector3(2146.625f, 4798.85f, 40.054f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol),
                        new EnemyPed(PedHash.MexGoon02GMY, new Vector3(2096.718f, 4802.809f, 40.13f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol),
                        new EnemyPed(PedHash.Vagos01GFY, new Vector3(2145.361f, 4798.682f, 40.075f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol),
                        new EnemyPed(PedHash.MexGoon02GMY, new Vector3(2060.166f, 4788.735f, 40.183f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol),
                        new EnemyPed(PedHash.Vagos01GFY, new Vector3(2172.966f, 4787.866f, 40.17f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol),
                        new EnemyPed(PedHash.MexGoon02GMY, new Vector3(2171.879f, 4787.776f, 40.187f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol),
                        new EnemyPed(PedHash.Vagos01GFY, new Vector3(2096.356f, 4807.572f, 40.35f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol),
                        new EnemyPed(PedHash.MexGoon02GMY, new Vector3(2052.19f, 4762.125f, 40.207f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol),
                        new EnemyPed(PedHash.Vagos01GFY, new Vector3(2098.919f, 4754.003f, 40.188f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol)
                    });

                    // ToList takes a snapshot of the pool. Setting Alpha to 0 keeps the enemy
                    // blips on the map but invisible until the player arrives.
                    foreach (EnemyPed Ped in EnemyPool.ToList())
                    {
                        if (Ped.Blip != null)
                            Ped.Blip.Alpha = 0;
                    }

                    // The first dialogue line plays 30000 ms after the intro finishes.
                    SpeechTimer = Game.GameTime + 30000;

                    MissionIndex = 1;
                    break;
                case 1:
                    // The break ends this tick after the blip is made, so the route and speech
                    // logic start on the next tick.
                    if (AirfieldBlip == null)
                    {
                        AirfieldBlip = World.CreateBlip(AirfieldPosition);
                        break;
                    }

                    // The GPS route shows only while the player is in a vehicle, and ShowRoute is
                    // changed only when its value differs.
                    if (Game.Player.Character.IsInVehicle())
                    {
                        if (!AirfieldBlip.ShowRoute)
                            AirfieldBlip.ShowRoute = true;
                    }
                    else
                    {
                        if (AirfieldBlip.ShowRoute)
                            AirfieldBlip.ShowRoute = false;
                    }

                    // Example: if stage 0 ends at GameTime 100000, PBP_GOGET plays after 130000.
                    // If that conversation ends at 140000, PBP_CONTROL plays after 150000.
                    if (SpeechStage == 0)
                    {
                        if (Game.GameTime > SpeechTimer)
                        {
                            DialogueController.RunDialogue("pbpau", new Dictionary<int, string>() { { 4, "AGENT14" } }, "PBP_GOGET");
                            SpeechStage = 1;
                        }
                    }

                    if (SpeechStage == 1)
                    {
                        // Stage 2 starts only after the scripted conversation from stage 1 has
                        // finished.
                        if (!Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING))
                        {
                            SpeechTimer = Game.GameTime + 10000;
                            SpeechStage = 2;
                        }
                    }

                    if (SpeechStage == 2)
                    {
                        if (Game.GameTime > SpeechTimer)
                        {
                            DialogueController.RunDialogue("pbpau", new Dictionary<int, string>() { { 4, "AGENT14" } }, "PBP_CONTROL");
                            SpeechStage = 3;
                        }
                    }

                    // The subtitle is reissued every tick while the player travels.
                    ShowSubtitle("Go to ~y~McKenzie Airfield.");

                    // Arrival within 200 m removes the airfield blip and reveals the enemy blips
                    // at full alpha with their cones turned off. It then cuts off any conversation
                    // so PBP_CLOSE can start, and moves to stage 3.
                    if (Game.Player.Character.Position.DistanceTo(AirfieldPosition) < 200f)
                    {
                        AirfieldBlip?.Delete();
                        AirfieldBlip = null;

                        Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "CHECKPOINT_PERFECT", "HUD_MINI_GAME_SOUNDSET");

                        // Only enemies that still have a blip are changed, using a snapshot taken
                        // with ToList.
                        foreach (EnemyPed Ped in EnemyPool.ToList())
                        {
                            if (Ped.Blip != null)
                            {
                                Ped.PedConeEnabled = false;
                                Ped.Blip.Alpha = 255;
                            }
                        }

                        Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                        DialogueController.RunDialogue("pbpau", new Dictionary<int, string>() { { 4, "AGENT14" } }, "PBP_CLOSE");
                        ActionSpeechStage = 1;

                        // Stage 1 moves directly to stage 3; there is no case 2 in the switch.
                        MissionIndex = 3;
                    }
                    break;
                case 3:
                    // The first tick only attaches the blip to the plane. Its sprite, colour and
                    // name are applied on every later tick.
                    if (VelumBlip == null)
                        VelumBlip = Velum.AddBlip();
                    else
                    {
                        VelumBlip.Sprite = BlipSprite.Plane;
                        VelumBlip.Color = BlipColor.BlueDark;
                        VelumBlip.Name = "Velum";

                        // The objective text switches from clearing enemies to stealing the plane
                        // once the whole group is dead.
                        if (!EnemyPool.IsGroupAllDead)
                            ShowSubtitle("Clear the airfield of ~r~Vagos.");
                        else
                            ShowSubtitle("Steal the ~d~Velum.");

                        if (TriggerActionSequence == 0)
                        {
                            // The first alert starts the action music, spawns two enemy vehicles
                            // at distant fixed points, interrupts dialogue with PBP_CLEAR and
                            // shows the mask help text.
                            if (EnemyPool.IsGroupAlerted)
                            {
                                GlobalMissionSettings.TriggerMusicEvent("MP_MC_ACTION_HPREP");

                                Vector3 AttackVehiclePos1 = new Vector3(2009.056f, 4853.937f, 41.301f);
                                Vector3 AttackVehiclePos2 = new Vector3(1765.405f, 4566.136f, 37.022f);

                                EnemyAttackVehicle1 = new EnemyVehicle(VehicleHash.Emperor, PedHash.MexGoon02GMY, AttackVehiclePos1, 0f);
                                EnemyAttackVehicle2 = new EnemyVehicle(VehicleHash.Emperor, PedHash.MexGoon02GMY, AttackVehiclePos2, 0f);

                                Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                                DialogueController.RunDialogue("pbpau", new Dictionary<int, string>() { { 4, "AGENT14" } }, "PBP_CLEAR");
                                ActionSpeechStage = 3;

                                // The help text stays up for 20000 ms, but a key press counts only
                                // for the first 15000 ms of it.
                                Screen.ShowHelpText(Game.GetLocalizedString("HQE_MASK"), 20000, true);
                                MaskEquipTimer = Game.GameTime + 15000;

                                TriggerActionSequence = 1;
                            }
                        }
                        else if (TriggerActionSequence == 1)
                        {
                            // A Detonate press within the window changes a ped component, but only
                            // on the two freemode models. The help message is cleared either way.
                            if (Game.GameTime < MaskEquipTimer && Game.IsControlJustPressed(Control.Detonate))
                            {
                                if (Game.Player.Character.Model == PedHash.FreemodeMale01 || Game.Player.Character.Model == PedHash.FreemodeFemale01)
                                    Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 1, 37, 0, 0);

                                Function.Call(Hash.CLEAR_ALL_HELP_MESSAGES);
                            }

                            // Once alerted, the attack vehicles update every tick for the rest of
                            // stage 3.
                            EnemyAttackVehicle1?.Update();
                            EnemyAttackVehicle2?.Update();
                        }

                        // Sitting in the plane does nothing while any enemy lives. Stage 4 starts
                        // only when the player is inside and the group is all dead.
                        if (Game.Player.Character.IsInVehicle(Velum))
                        {
                            if (EnemyPool.IsGroupAllDead)
                            {
                                Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                                DialogueController.RunDialogue("pbpau", new Dictionary<int, string>() { { 4, "AGENT14" } }, "PBP_WHERE");
                                DeliverySpeechStage = 1;

                                // The plane's blip is hidden while the player is inside. Stage 4
                                // turns it back on if they get out.
                                VelumBlip.Alpha = 0;

                                MissionIndex = 4;
                            }
                        }
                    }
                    break;
                case 4:
                    // As in stage 3, the first tick only creates the hangar blip.
                    if (LSIABlip == null)
                        LSIABlip = World.CreateBlip(HangarPosition);
                    else
                    {
                        LSIABlip.Sprite = BlipSprite.Standard;
                        LSIABlip.Color = BlipColor.Yellow;
                        LSIABlip.Name = "Hangar";

                        // In the plane, the hangar blip is shown and the plane blip hidden. Out of
                        // it, the two are swapped and the player is told to get back in.
                        if (Game.Player.Character.IsInVehicle(Velum))
                        {
                            VelumBlip.Alpha = 0;
                            LSIABlip.Alpha = 255;

                            ShowSubtitle("Deliver the ~b~Velum ~w~to the ~y~hangar.");

                            // The corona is drawn only within 200 m of the hangar, and reaching 5
                            // m completes the mission.
                            if (Velum.Position.DistanceTo(HangarPosition) < 200f)
                                DrawCorona(HangarPosition, new Vector3(0.5f, 0.5f, 1f));

                            if (Velum.Position.DistanceTo(HangarPosition) < 5f)
                            {
                                LSIABlip?.Delete();
                                LSIABlip = null;

                                // The plane is slowed to a halt and its engine switched off. The
                                // script then waits one frame at a time, hiding the HUD, until the
                                // vehicle reports stopped.
                                Velum?.BringToHalt(2f, -1, false);
                                Velum.IsEngineRunning = false;

                                while (!Function.Call<bool>(Hash.IS_VEHICLE_STOPPED, Velum))
                                {
                                    Function.Call(Hash.HIDE_HUD_AND_RADAR_THIS_FRAME);
                                    Script.Wait(0);
                                }

                                // The mission plane is registered as the PLANE entity of the
                                // closing cutscene. The script waits for the cutscene to become
                                // active, then until it is within 500 ms of its end.
                                Cutscenes.LoadCutscene("mph_pri_pla_ext");
                                Cutscenes.RegisterEntityForCutscene(Velum, "PLANE");
                                Cutscenes.StartCutscene();

                                while (!Game.IsCutsceneActive)
                                    Script.Wait(0);

                                while (Function.Call<int>(Hash.GET_CUTSCENE_TIME) < Function.Call<int>(Hash.GET_CUTSCENE_TOTAL_DURATION) - 500)
                                    Script.Wait(0);

                                // Writes the PlaneSetup flag under the ThePrisonBreak section of
                                // the save file and saves it before the rewards are shown.
                                ScriptSettings MissionSettings = ScriptSettings.Load(GlobalStats.SaveDataPath);
                                MissionSettings.SetValue("ThePrisonBreak", "PlaneSetup", true);
                                MissionSettings.Save();

                                // The cash, the RP and the level value passed to the screen are
                                // each drawn at random from a fixed range.
                                int RewardAmount = Maths.GetRandomIntInRange(10000, 15000);
                                int RPRewardAmount = Maths.GetRandomIntInRange(6000, 7000);
                                int PlayerLevelMock = Maths.GetRandomIntInRange(20, 25);

                                HeistCelebScaleform = new HeistCeleb("SETUP", "PASSED");
                                // The pass screen receives the new RP and PlayerLevelMock along
                                // with the current progression values, and a cash step that starts
                                // at 0 and reaches the reward.
                                HeistCelebScaleform?.Call(RPRewardAmount, PlayerLevelMock, GlobalScriptController.ProgressionHandler.PreviousRP, GlobalScriptController.ProgressionHandler.RPStartLimit, GlobalScriptController.ProgressionHandler.RPEndLimit,
                                    GlobalScriptController.ProgressionHandler.PlayerLevel, new HeistCelebCashStep(0, RewardAmount, "TOTAL CASH EARNED"));
                                HeistCelebScaleform = null;

                                // The bank and RP are credited only after the pass screen has been
                                // called.
                                GlobalScriptController.ProgressionHandler.AddBank(RewardAmount);
                                GlobalScriptController.ProgressionHandler.AddRP(RPRewardAmount);

                                // CleanUp runs first. Setting MissionIndex to -1 afterwards means
                                // no stage case matches and the failure check is skipped on later
                                // ticks.
                                CleanUp();

                                MissionIndex = -1;
                            }
                        }
                        else
                        {
                            // Outside the plane, its blip is made visible again so the player can
                            // find it.
                            VelumBlip.Alpha = 255;
                            LSIABlip.Alpha = 0;

                            ShowSubtitle("Enter the ~d~Velum.");
                        }
                    }
                    break;
            }
        }
    }
}
