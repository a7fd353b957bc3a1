/*
 * Runs a car-theft mission as a state machine keyed on MissionIndex, advancing at most one step
 * per Update call. Step 0 spawns the target car, parked vehicles, barrier props, fifteen wandering
 * guards in an EnemyPool and a hidden speaker ped, then starts a conversation. Step 1 waits for
 * the player to enter the car, revealing guard blips and a timed prompt once the pool reports an
 * alert. Step 2 guides the player to the delivery point, spawns two ambush vehicles on the way,
 * and on arrival plays a cutscene, saves a completion flag, pays out and calls CleanUp. CleanUp
 * leaves MissionIndex at -1, where Update does nothing.
 */
using System;
using System.Drawing;
using System.Linq;

using LanviTec.Core;
using LanviTec.GameWorld;
using LanviTec.Scaleforms;
using LanviTec.Entity;

using GTA;
using GTA.Math;
using GTA.UI;
using GTA.Native;

using LosSantosHeists.GlobalScripts;

namespace LosSantosHeists.TheFleecaJob.Setups
{
    /// <summary>
    /// Script Name: FleecaKurumaSetup
    /// Description: Player has to steal a Kuruma guarded by enemies and deliver it.
    /// </summary>
    public class FleecaKurumaSetup : MissionBase
    {
        /// <summary>
        /// Arrival point for the second conversation, which plays once the player comes within 100
        /// units of it.
        /// </summary>
        private Vector3 ParkingLotPosition = new Vector3(-1218.093f, -637.1066f, 39.37743f);
        /// <summary>
        /// Drop-off target: a marker is drawn within 300 units, and the mission ends within 5 units
        /// while the player is still in the Kuruma.
        /// </summary>
        private Vector3 DeliveryPoint = new Vector3(692.9997f, -1005.743f, 21.87957f);
        /// <summary>
        /// Spawn points for the two ambush vehicles, paired by index with AmbushSpawnHeadings; the
        /// ambush is only held back by distance to index 1.
        /// </summary>
        private Vector3[] AmbushSpawnPoints = new Vector3[2]
        {
            new Vector3(-783.0735f, -839.718f, 20.9961f),
            new Vector3(-789.2011f, -839.6531f, 20.7874f)
        };
        /// <summary>
        /// Headings in degrees, one for each entry of AmbushSpawnPoints at the same index.
        /// </summary>
        private float[] AmbushSpawnHeadings = new float[2]
        {
            87.4835f, 91.0376f
        };

        /// <summary>
        /// Both scaleform fields are created, called and released within a single step; CleanUp
        /// still deletes them if set.
        /// </summary>
        private MissionStartWall IntroWallScaleform;
        private HeistCeleb HeistCelebScaleform;

        /// <summary>
        /// Barrier props placed in step 0 with their positions frozen so traffic cannot push them
        /// aside.
        /// </summary>
        private Prop prop_conc_blocks01a;
        private Prop prop_barier_conc_01a;

        /// <summary>
        /// The target vehicle; steps 1 and 2 both branch on whether the player is inside it.
        /// </summary>
        private Vehicle Kuruma;
        /// <summary>
        /// Shown while the player is out of the Kuruma during delivery and hidden while inside;
        /// step 2 dereferences it without a null check.
        /// </summary>
        private Blip KurumaBlip;

        /// <summary>
        /// Created on the first frame the player enters the Kuruma; its alpha and route are toggled
        /// against KurumaBlip in step 2.
        /// </summary>
        private Blip DeliverBlip;

        /// <summary>
        /// Parked vehicles that set the scene; nothing reads them after step 0, and only CleanUp
        /// deletes them.
        /// </summary>
        private Vehicle Benson;
        private Vehicle Chino2;
        private Vehicle Baller1;
        private Vehicle Baller2;
        private Vehicle Baller3;
        private Vehicle Baller4;
        private Vehicle Minivan2;

        /// <summary>
        /// Invisible, invincible ped attached under the player and registered as conversation
        /// speaker 0, so every scripted line is voiced from the player's position.
        /// </summary>
        private Ped VOPed;

        /// <summary>
        /// The fifteen guards, also held by EnemyHandler; CleanUp clears the pool and then disposes
        /// each of these fields separately.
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

        /// <summary>
        /// Ambush vehicles created in step 2; each is disposed and nulled once it is more than 500
        /// units from the player.
        /// </summary>
        private EnemyVehicle EnemyAttackVehicle1;
        private EnemyVehicle EnemyAttackVehicle2;

        /// <summary>
        /// One-shot flags where 0 means armed and -1 means idle or already fired; step 0 arms them
        /// and CleanUp disarms them.
        /// </summary>
        private int NearCarParkingLotVL = -1;
        private int TriggerActionScore = -1;
        /// <summary>
        /// Ambush sub-state: 0 waits for the player to approach, 1 updates and culls the spawned
        /// vehicles.
        /// </summary>
        private int EnemyVAttackIndex = -1;

        /// <summary>
        /// Groups the guards so one Update call drives them all and IsGroupAlerted reports for the
        /// whole group.
        /// </summary>
        private EnemyPool EnemyHandler;

        /// <summary>
        /// Game time in milliseconds until which the Detonate press in step 1 is accepted.
        /// </summary>
        private int EquipMaskTimer;
        /// <summary>
        /// Deletes and releases every entity, blip and scaleform this mission may have made, using
        /// ?. and then nulling each field, so a second call or a call before step 0 is harmless.
        /// base.CleanUp runs first and MissionIndex is reset to -1 last, which stops Update until
        /// something sets it to 0 again.
        /// </summary>
        public override void CleanUp()
        {
            base.CleanUp();
            GlobalMissionSettings?.StopAndClear();
            GlobalMissionSettings = null;

            // Clears any custom respawn point, so later deaths use the default spawn.
            Respawn.CustomSpawn = default;

            // Disarms the one-shot flags so the checks guarded by them stay off until step 0 arms
            // them again.
            NearCarParkingLotVL = -1;
            TriggerActionScore = -1;
            EnemyVAttackIndex = -1;

            KurumaBlip?.Delete();
            KurumaBlip = null;

            DeliverBlip?.Delete();
            DeliverBlip = null;

            IntroWallScaleform?.DeleteScaleforms();
            IntroWallScaleform = null;

            HeistCelebScaleform?.DeleteScaleforms();
            HeistCelebScaleform = null;

            // Each entity is deleted and then marked as no longer needed; the second ?. call is
            // skipped only when the field was already null.
            prop_conc_blocks01a?.Delete();
            prop_conc_blocks01a?.MarkAsNoLongerNeeded();
            prop_conc_blocks01a = null;

            prop_barier_conc_01a?.Delete();
            prop_barier_conc_01a?.MarkAsNoLongerNeeded();
            prop_barier_conc_01a = null;

            Benson?.Delete();
            Benson?.MarkAsNoLongerNeeded();
            Benson = null;

            Chino2?.Delete();
            Chino2?.MarkAsNoLongerNeeded();
            Chino2 = null;

            Baller1?.Delete();
            Baller1?.MarkAsNoLongerNeeded();
            Baller1 = null;

            Baller2?.Delete();
            Baller2?.MarkAsNoLongerNeeded();
            Baller2 = null;

            Baller3?.Delete();
            Baller3?.MarkAsNoLongerNeeded();
            Baller3 = null;

            Baller4?.Delete();
            Baller4?.MarkAsNoLongerNeeded();
            Baller4 = null;

            Minivan2?.Delete();
            Minivan2?.MarkAsNoLongerNeeded();
            Minivan2 = null;

            Kuruma?.Delete();
            Kuruma?.MarkAsNoLongerNeeded();
            Kuruma = null;

            VOPed?.Delete();
            VOPed?.MarkAsNoLongerNeeded();
            VOPed = null;

            // The pool is cleared before the guards are disposed one by one through their own
            // fields.
            EnemyHandler?.Clear();
            EnemyHandler = null;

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

            EnemyAttackVehicle1?.Dispose();
            EnemyAttackVehicle1 = null;

            EnemyAttackVehicle2?.Dispose();
            EnemyAttackVehicle2 = null;

            // -1 matches no case in Update's switch and fails the > 0 check, so the mission goes
            // inert.
            MissionIndex = -1;
        }

        /// <summary>
        /// Advances the mission one step per call; the blocking loops inside it use Script.Wait(0)
        /// to yield frames without leaving the current step.
        /// </summary>
        public override void Update()
        {
            // Mission settings exist only after step 0 creates them, so they are updated from step
            // 1 onward.
            if (MissionIndex > 0)
            {
                GlobalMissionSettings?.Update();
            }

            switch (MissionIndex)
            {
                // Setup step: everything below runs in one call, and the step ends by moving
                // MissionIndex to 1.
                case 0:
                    // Creates the mission settings object that later steps update and that
                    // delivery and CleanUp stop.
                    GlobalMissionSettings = new Mission(0, "The Fleeca Job - Kuruma", new TimeSpan(0, 0, 0), World.Weather, true, 1f, 1f);

                    GlobalMissionSettings.TriggerMusicEvent("MP_MC_START_HEIST_PREP_NEW");
                    GlobalMissionSettings.TriggerMusicEvent("MP_MC_SUSPENSE_HPREP");

                    // Starts the mission with no wanted level.
                    Game.Player.WantedLevel = 0;

                    // Arms the three one-shot flags that steps 1 and 2 consume.
                    NearCarParkingLotVL = 0;
                    TriggerActionScore = 0;
                    EnemyVAttackIndex = 0;

                    IntroWallScaleform = new MissionStartWall();
                    // Shows the intro wall once; the reference is dropped right after the call.
                    IntroWallScaleform.Call("The Fleeca Job - Kuruma", "FMMC_RSTAR_HP", "HUD_COLOUR_HSHARD", MissionStartWall.TextureID.SHARD_TEXTURE);

                    IntroWallScaleform = null;

                    // Both props are created with their positions frozen so vehicles cannot shove
                    // them.
                    prop_conc_blocks01a = World.CreateProp(EntityBase.RequestModel("prop_conc_blocks01a"), new Vector3(-1176.493f, -696.715f, 39.363f), new Vector3(0f, 0f, 288.401f), false, false);
                    prop_conc_blocks01a.IsPositionFrozen = true;

                    prop_barier_conc_01a = World.CreateProp(EntityBase.RequestModel("prop_barier_conc_01a"), new Vector3(-1173.458f, -697.112f, 39.434f), new Vector3(0f, 0f, 348.000f), false, false);
                    prop_barier_conc_01a.IsPositionFrozen = true;

                    Kuruma = World.CreateVehicle(EntityBase.RequestModel(VehicleHash.Kuruma2), new Vector3(-1242.74f, -642.239f, 39.358f), 39.39205f);
                    while (Kuruma == null)
                    {
                        Script.Wait(0);
                    }

                    // Dark blue standard blip marking the car to steal; step 2 hides and shows it
                    // by alpha.
                    KurumaBlip = Kuruma.AddBlip();
                    KurumaBlip.Sprite = BlipSprite.Standard;
                    KurumaBlip.Color = BlipColor.BlueDark;
                    KurumaBlip.Name = "Kuruma";

                    Benson = World.CreateVehicle(EntityBase.RequestModel(VehicleHash.Benson), new Vector3(-1248.705f, -635.316f, 40.33226f), 39.39205f);

                    Chino2 = World.CreateVehicle(EntityBase.RequestModel(VehicleHash.Chino2), new Vector3(-1220.337f, -655.32f, 39.358f), 310.000f);

                    Baller1 = World.CreateVehicle(EntityBase.RequestModel(VehicleHash.Baller), new Vector3(-1230.848f, -639.724f, 39.358f), 218.000f);

                    Baller2 = World.CreateVehicle(EntityBase.RequestModel(VehicleHash.Baller), new Vector3(-1225.879f, -635.706f, 39.358f), 220.000f);

                    // 310 - 360 gives -50 degrees, which faces the same direction as 310; likewise
                    // 142 - 360 gives -218, the same as 142.
                    Baller3 = World.CreateVehicle(EntityBase.RequestModel(VehicleHash.Baller), new Vector3(-1196.67f, -671.08f, 39.358f), 310.000f - 360.000f);

                    Baller4 = World.CreateVehicle(EntityBase.RequestModel(VehicleHash.Baller), new Vector3(-1205.316f, -660.554f, 39.358f), 142.000f - 360.000f);

                    Minivan2 = World.CreateVehicle(EntityBase.RequestModel(VehicleHash.Minivan2), new Vector3(-1221.866f, -674.6622f, 39.647f), 310.000f);

                    // All fifteen guards share the same model, stats, red enemy blip and pistol;
                    // only their positions differ.
                    Enemy1 = new EnemyPed(PedHash.Korean01GMY, new Vector3(-1249.365f, -644.539f, 39.358f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                    Enemy2 = new EnemyPed(PedHash.Korean01GMY, new Vector3(-1242.259f, -649.156f, 39.358f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                    Enemy3 = new EnemyPed(PedHash.Korean01GMY, new Vector3(-1225.983f, -642.765f, 39.358f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                    Enemy4 = new EnemyPed(PedHash.Korean01GMY, new Vector3(-1237.073f, -654.45f, 39.358f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                    Enemy5 = new EnemyPed(PedHash.Korean01GMY, new Vector3(-1232.128f, -647.484f, 39.358f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                    Enemy6 = new EnemyPed(PedHash.Korean01GMY, new Vector3(-1256.941f, -642.263f, 39.358f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                    Enemy7 = new EnemyPed(PedHash.Korean01GMY, new Vector3(-1241.052f, -644.174f, 39.358f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                    Enemy8 = new EnemyPed(PedHash.Korean01GMY, new Vector3(-1224.851f, -641.664f, 39.358f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                    Enemy9 = new EnemyPed(PedHash.Korean01GMY, new Vector3(-1238.222f, -655.375f, 39.358f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                    Enemy10 = new EnemyPed(PedHash.Korean01GMY, new Vector3(-1223.912f, -669.623f, 39.358f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                    Enemy11 = new EnemyPed(PedHash.Korean01GMY, new Vector3(-1222.486f, -670.08f, 39.358f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                    Enemy12 = new EnemyPed(PedHash.Korean01GMY, new Vector3(-1249.66f, -643.213f, 39.358f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                    Enemy13 = new EnemyPed(PedHash.Korean01GMY, new Vector3(-1248.216f, -643.66f, 39.358f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                    Enemy14 = new EnemyPed(PedHash.Korean01GMY, new Vector3(-1232.148f, -640.987f, 39.358f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                    Enemy15 = new EnemyPed(PedHash.Korean01GMY, new Vector3(-1232.148f, -640.987f, 39.358f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);

                    EnemyHandler = new EnemyPool();
                    // Registers every guard with the pool so one EnemyHandler.Update drives them
                    // all.
                    EnemyHandler.AddRange(new EnemyPed[15] { Enemy1, Enemy2, Enemy3, Enemy4, Enemy5, Enemy6, Enemy7, Enemy8, Enemy9, Enemy10, Enemy11, Enemy12, Enemy13, Enemy14, Enemy15 });
                    // Guard blips start hidden (alpha 0) and are revealed only once the group is
                    // alerted; each guard wanders within 100 units of its spawn and keeps that
                    // task.
                    foreach (EnemyPed enemy in EnemyHandler.ToList())
                    {
                        enemy.Blip.Alpha = 0;
                        enemy.Handle.Task.WanderAround(enemy.Position, 100f);
                        enemy.Handle.AlwaysKeepTask = true;
                    }

                    // Retries creation once per frame until the ped exists, since everything after
                    // this line dereferences VOPed.
                    while (VOPed == null)
                    {
                        VOPed = World.CreatePed(PedHash.FreemodeMale01, Game.Player.Character.Position);
                        Script.Wait(0);
                    }

                    // Makes the speaker ped unseen, unhurt and unreactive so it never interferes
                    // with play.
                    VOPed.IsInvincible = true;
                    VOPed.IsVisible = false;
                    VOPed.IsCollisionEnabled = false;
                    VOPed.IsPainAudioEnabled = false;
                    VOPed.BlockPermanentEvents = true;

                    // Attached 2 units below the player so the voiced lines follow the player
                    // anywhere.
                    VOPed.AttachTo(Game.Player.Character, new Vector3(0f, 0f, -2f), default);

                    // Any running conversation is stopped before a new one is built; the same
                    // stop-build-start pattern repeats at each conversation below.
                    if (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING))
                    {
                        Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                    }
                    // Binds speaker slot 0 to VOPed under the voice name "lester", queues ten
                    // lines, then starts playback.
                    Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                    Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, VOPed, "lester");
                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tucar_aiaa", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tucar_aiab", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tucar_aiac", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tucar_aiad", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tucar_aiae", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tucar_ajaa", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tucar_ajab", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tucar_ajac", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tucar_ajad", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tucar_ajae", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                    Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
                    // Setup runs only once because the index moves on before the next call.
                    MissionIndex++;
                    break;

                case 1:
                    // Re-issued on each call so the objective stays on screen throughout step 1.
                    ShowSubtitle("Steal the ~d~Kuruma.", 2500);

                    // The pool is updated before IsGroupAlerted is read, so the alert test sees
                    // the current call's state.
                    EnemyHandler.Update();
                    // While the group stays alerted, each call re-shows every guard blip that
                    // still exists; the null check skips guards whose blip is gone.
                    if (EnemyHandler.IsGroupAlerted)
                    {
                        foreach (EnemyPed enemy in EnemyHandler.ToList())
                        {
                            if (enemy.Blip != null)
                            {
                                enemy.Blip.Alpha = 255;
                            }
                        }
                    }

                    // Fires once: setting TriggerActionScore to -1 blocks a repeat of the music
                    // cue and help text, and opens the prompt window below.
                    if (EnemyHandler.IsGroupAlerted && TriggerActionScore == 0)
                    {
                        GlobalMissionSettings.TriggerMusicEvent("MP_MC_ACTION_HPREP");

                        Screen.ShowHelpText(Game.GetLocalizedString("HQE_MASK"), 20000);

                        // Example: an alert at game time 100000 accepts the Detonate press until
                        // 120000.
                        EquipMaskTimer = Game.GameTime + 20000;
                        TriggerActionScore = -1;
                    }

                    // A Detonate press inside the window sets a clothing component on the player,
                    // only for the two freemode models, and clears the help text in every case.
                    if (TriggerActionScore == -1 && Game.GameTime < EquipMaskTimer && Game.IsControlJustPressed(GTA.Control.Detonate))
                    {
                        if (Game.Player.Character.Model == PedHash.FreemodeMale01 || Game.Player.Character.Model == PedHash.FreemodeFemale01)
                        {
                            Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 1, 37, 0, 0);
                        }
                        Function.Call(Hash.CLEAR_ALL_HELP_MESSAGES);
                    }

                    // Plays the arrival conversation once; setting NearCarParkingLotVL to -1
                    // prevents it from replaying.
                    if (NearCarParkingLotVL == 0)
                    {
                        if (Game.Player.Character.Position.DistanceTo(ParkingLotPosition) < 100f)
                        {
                            if (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING))
                            {
                                Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                            }
                            Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                            Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, VOPed, "lester");
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tucar_abaa", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tucar_abab", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tucar_akaa", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tucar_akab", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tucar_akac", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tucar_akad", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tucar_alaa", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
                            NearCarParkingLotVL = -1;
                        }
                    }

                    // Entering the Kuruma does all of this in one call and then moves to step 2,
                    // so it runs only once.
                    if (Game.Player.Character.IsInVehicle(Kuruma))
                    {
                        // The delivery blip is retried once per frame until it exists, because
                        // step 2 dereferences it without a null check.
                        while (DeliverBlip == null)
                        {
                            DeliverBlip = World.CreateBlip(DeliveryPoint);
                            Script.Wait(0);
                        }
                        DeliverBlip.Sprite = BlipSprite.Standard;
                        DeliverBlip.Color = BlipColor.Yellow;
                        DeliverBlip.Name = "Lester's Factory";

                        if (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING))
                        {
                            Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                        }
                        Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                        Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, VOPed, "lester");
                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tucar_acaa", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tucar_acab", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tucar_afaa", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                        Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);

                        // Shown for 20000 ms as the player first drives off.
                        Screen.ShowHelpText("Damaging the vehicle will reduce the cash earned for this Heist Setup.", 20000);
                        MissionIndex++;
                    }
                    break;

                // Delivery step: the guard pool keeps updating so guards left behind still act.
                case 2:
                    EnemyHandler.Update();

                    // Inside the Kuruma, the delivery blip and route are shown; the else branch
                    // reverses this so the player is sent back to the car.
                    if (Game.Player.Character.IsInVehicle(Kuruma))
                    {
                        ShowSubtitle("Deliver the ~d~Kuruma ~w~to ~y~Lester's Factory.", 2500);

                        KurumaBlip.Alpha = 0;

                        DeliverBlip.Alpha = 255;
                        // The route is only set when it is not already on, instead of on every
                        // call.
                        if (!DeliverBlip.ShowRoute)
                        {
                            DeliverBlip.ShowRoute = true;
                        }

                        // A yellow cylinder marker is drawn at the drop-off only within 300 units,
                        // on each call.
                        if (Game.Player.Character.Position.DistanceTo(DeliveryPoint) < 300)
                        {
                            World.DrawMarker(MarkerType.VerticalCylinder, DeliveryPoint, Vector3.Zero, Vector3.Zero, new Vector3(0.5f, 0.5f, 1f), Color.FromArgb(189, 156, 9));
                        }

                        // Ambush sub-state machine, run only while the player is in the Kuruma,
                        // which also pauses the ambush while the player is out of the car.
                        switch (EnemyVAttackIndex)
                        {
                            case 0:
                                if (Game.Player.Character.Position.DistanceTo(AmbushSpawnPoints[1]) > 200f)
                                {
                                    // Breaking here holds back the ambush until the player comes
                                    // within 200 units of the second ambush spawn point; the
                                    // delivery check below still runs on every frame.
                                    break;
                                }
                                // Both vehicles spawn at once at their paired point and heading;
                                // incrementing the index keeps them from spawning again.
                                EnemyAttackVehicle1 = new EnemyVehicle(VehicleHash.Fugitive, PedHash.Korean01GMY, AmbushSpawnPoints[0], AmbushSpawnHeadings[0]);
                                EnemyAttackVehicle2 = new EnemyVehicle(VehicleHash.Fugitive, PedHash.Korean01GMY, AmbushSpawnPoints[1], AmbushSpawnHeadings[1]);
                                EnemyVAttackIndex++;
                                break;

                            case 1:
                                // Each surviving ambush vehicle is updated and then dropped beyond
                                // 500 units; the state stays at 1 even after both are null, and
                                // the ?. calls then do nothing.
                                EnemyAttackVehicle1?.Update();
                                EnemyAttackVehicle2?.Update();
                                if (EnemyAttackVehicle1 != null)
                                {
                                    if (Game.Player.Character.Position.DistanceTo(EnemyAttackVehicle1.Handle.Position) > 500f)
                                    {
                                        EnemyAttackVehicle1?.Dispose();
                                        EnemyAttackVehicle1 = null;
                                    }
                                }
                                if (EnemyAttackVehicle2 != null)
                                {
                                    if (Game.Player.Character.Position.DistanceTo(EnemyAttackVehicle2.Handle.Position) > 500f)
                                    {
                                        EnemyAttackVehicle2?.Dispose();
                                        EnemyAttackVehicle2 = null;
                                    }
                                }
                                break;
                        }

                        // Completion needs the player within 5 units of the drop-off and still in
                        // the Kuruma.
                        if (Game.Player.Character.Position.DistanceTo(DeliveryPoint) < 5f && Game.Player.Character.IsInVehicle(Kuruma))
                        {
                            // Blips, the conversation and the mission settings are all stopped
                            // before the cutscene, so none carry into it.
                            DeliverBlip?.Delete();
                            DeliverBlip = null;

                            KurumaBlip?.Delete();
                            KurumaBlip = null;

                            if (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING))
                            {
                                Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                            }

                            GlobalMissionSettings?.StopAndClear();
                            GlobalMissionSettings = null;

                            // Stops the car so the cutscene starts from a standstill.
                            Kuruma?.BringToHalt(1f);

                            // The Kuruma is registered under the cutscene's own entity name so the
                            // cutscene uses the player's car.
                            Cutscenes.LoadCutscene("mph_tut_car_ext");
                            Cutscenes.RegisterEntityForCutscene(Kuruma, "MPH_Car");
                            Cutscenes.StartCutscene();

                            // Blocks in this step until the cutscene is running, hiding the HUD
                            // and radar on each frame.
                            while (!Game.IsCutsceneActive)
                            {
                                Function.Call(Hash.HIDE_HUD_AND_RADAR_THIS_FRAME);
                                Script.Wait(0);
                            }

                            // Saves a completion flag under section "TheFleecaJob", key "Kuruma",
                            // while the cutscene plays.
                            ScriptSettings gtaSettings = ScriptSettings.Load(GlobalStats.SaveDataPath);
                            gtaSettings.SetValue("TheFleecaJob", "Kuruma", true);
                            gtaSettings.Save();

                            // Keeps hiding the HUD until 1000 ms before the cutscene's end; then
                            // the payout and celebration follow.
                            while (Function.Call<int>(Hash.GET_CUTSCENE_TIME) < Function.Call<int>(Hash.GET_CUTSCENE_TOTAL_DURATION) - 1000)
                            {
                                Function.Call(Hash.HIDE_HUD_AND_RADAR_THIS_FRAME);
                                Script.Wait(0);
                            }

                            // The bounds are scaled by the multiplier before truncating, so Hard
                            // (1.25) gives 5000 to 7500 RP.
                            int RP = Maths.GetRandomIntInRange((int)(4000 * GlobalStats.TheFleecaJobMultiplier), (int)(6000 * GlobalStats.TheFleecaJobMultiplier));
                            // XP is drawn from the 10 to 15 range with no multiplier applied.
                            int XP = Maths.GetRandomIntInRange(10, 15);
                            // RP is added before the celebration screen reads PreviousRP and the
                            // level limits from the progression handler.
                            GlobalScriptController.ProgressionHandler.AddRP(RP);
                            // The banked amount is the same 50000 times the multiplier that the
                            // celebration screen shows as total cash, so both must change
                            // together.
                            GlobalScriptController.ProgressionHandler.AddBank((int)(50000 * GlobalStats.TheFleecaJobMultiplier));

                            // The celebration screen gets the RP and XP just awarded plus a single
                            // cash step, and the reference is released right after the call.
                            HeistCelebScaleform = new HeistCeleb("SETUP", "PASSED");
                            HeistCelebScaleform?.Call(RP, XP, GlobalScriptController.ProgressionHandler.PreviousRP, GlobalScriptController.ProgressionHandler.RPStartLimit, GlobalScriptController.ProgressionHandler.RPEndLimit, GlobalScriptController.ProgressionHandler.PlayerLevel,
                                new HeistCelebStep[] { new HeistCelebCashStep(0, (int)(50000 * GlobalStats.TheFleecaJobMultiplier), "TOTAL CASH EARNED") });
                            HeistCelebScaleform = null;

                            // CleanUp runs last, removing the remaining entities and setting
                            // MissionIndex to -1, so later Update calls do nothing.
                            CleanUp();
                        }
                    }
                    else
                    {
                        // Out of the Kuruma: the objective switches to re-entering it, and the
                        // delivery blip and route are hidden until the player is back inside.
                        ShowSubtitle("Enter the ~d~Kuruma.", 2500);

                        KurumaBlip.Alpha = 255;

                        DeliverBlip.Alpha = 0;
                        if (DeliverBlip.ShowRoute)
                        {
                            DeliverBlip.ShowRoute = false;
                        }
                    }
                    break;
            }
        }
    }
}
