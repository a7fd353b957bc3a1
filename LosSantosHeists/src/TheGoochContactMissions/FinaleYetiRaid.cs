/*
 * Runs a heist mission as a state machine that advances one step per call to Update. MissionIndex
 * moves through eight stages: setup, reaching Paleto Cove, boarding the sub with the Avisa,
 * filling the sub interior, the tasks inside the sub, driving the sub to the beach, leaving in the
 * vehicle, and delivering it to the garage. From stage 4 onward, a guard block before the switch
 * updates the enemy pool, raises the alarm after an alert and handles the sealed doors. Several
 * stages hold the script thread in Script.Wait loops during fades and synchronized scenes. CleanUp
 * removes the blips, entities, props, sounds and interior map that the stages create.
 */
namespace LosSantosHeists.TheGoochContactMissions
{
    using System.Linq;

    using LanviTec.Anims;
    using LanviTec.Audios;
    using LanviTec.Core;
    using LanviTec.Entity;
    using LanviTec.GameWorld;
    using LanviTec.Scaleforms;
    using LanviTec.UI.Timerbars;

    using GlobalStats = GlobalScripts.GlobalStats;
    using GlobalScriptController = GlobalScripts.GlobalScriptController;

    // ReSharper disable once ClassNeverInstantiated.Global
    public class FinaleYetiRaid : GlobalScripts.MissionBase
    {
        /// <summary>
        /// State of the alarm sequence run by the guard block. At 0 it waits for the crew to be
        /// alerted, at 1 it waits for KosatkaAlarmDelay to pass, and -1 means the alarm loop has
        /// started and neither branch runs again.
        /// </summary>
        private int TriggerActionSequence = 0;
        /// <summary>
        /// GameTime in milliseconds after which the alarm loop starts. It is set to the alert time
        /// plus 2000, so the alarm sounds about two seconds after the crew is alerted.
        /// </summary>
        private int KosatkaAlarmDelay = 0;
        /// <summary>
        /// Step counter that is read only while MissionIndex is 4. The steps are: 0 reach the
        /// engine room, 1 damage the consoles, 2 reach the bridge, 3 kill the Yeti, 4 search the
        /// Yeti, 5 use the control chair.
        /// </summary>
        private int InsideSubMissionIndex = 0;

        /// <summary>
        /// Interior handle of the sub, found from the moonpool coordinates during stage 2. Stage 3
        /// uses it to force every prop it spawns into the right interior room.
        /// </summary>
        private int InteriorID = 0;
        /// <summary>
        /// Handle of the synchronized scene that is currently playing. It is reused for each scene
        /// in stages 2 to 6 and reset to 0 wherever a scene is disposed.
        /// </summary>
        private int sceneanim = 0;
        private int sceneanim2 = 0;
        /// <summary>
        /// Sound id of the depth alarm that plays from the Kosatka, from the end of stage 4 until
        /// the sub reaches the beach. It is 0 while no alarm is held.
        /// </summary>
        private int DepthAlarmSoundID = 0;
        /// <summary>
        /// Sound id of the alarm loop that the guard block starts at the moonpool coordinates after
        /// the alert delay.
        /// </summary>
        private int AlarmLoopSoundID = 0;
        /// <summary>
        /// Fallback radius for SetModelHide, used when the caller passes a radius that is not
        /// positive.
        /// </summary>
        private float ModelHideRadius = 0f;

        #region --- BLIPS & ENTITIES ************************************************************************************************************************************

        /// <summary>
        /// Mid-sized shard that shows the mission title in stage 0 and the result message in stage
        /// 7.
        /// </summary>
        private LanviTec.Scaleforms.MidsizedShard _scaleform;

        /// <summary>
        /// Each blip is created on the first frame of its stage, while the field is still null, and
        /// styled on later frames. When a stage completes, its blip is deleted and the field set
        /// back to null, so the null check is how a stage knows it is on its first frame.
        /// </summary>
        private GTA.Blip GoToPaletoCoveBlip;
        private GTA.Blip AvisaBlip;
        private GTA.Blip KosatkaBlip;
        private GTA.Blip GetToEngineRoomBlip;
        private GTA.Blip GetToBridgeBlip;
        private GTA.Blip BeachSubBlip;
        private GTA.Blip GoochGarageBlip;

        /// <summary>
        /// Avisa and Kosatka are spawned in stage 0. YetisPersonalVehicle is created inside the sub
        /// during the stage 2 entry, and it stays locked until stage 5 unlocks it.
        /// </summary>
        private GTA.Vehicle Avisa;
        private GTA.Vehicle Kosatka;
        private GTA.Vehicle YetisPersonalVehicle;

        /// <summary>
        /// Scripted copies of the moonpool hatches. They are created in stage 2 and animated by the
        /// Avisa entry scene, while the map's own hatch models at that spot are hidden.
        /// </summary>
        private GTA.Prop HatchL; private GTA.Prop HatchR;
        /// <summary>
        /// The three sealed doors built by spawnSubDoors. Door 0 being opened is what completes the
        /// engine room step.
        /// </summary>
        private System.Collections.Generic.List<SubDoor> SubDoors;
        /// <summary>
        /// The three navigation consoles. Each one must be damaged below 640 health to complete
        /// step 1 of stage 4.
        /// </summary>
        private System.Collections.Generic.List<GTA.Prop> ConsoleProps;
        /// <summary>
        /// Props for the turret-control scenes. They are placed from the initial offsets of the
        /// animations, so they line up with the player at the shared scene origin.
        /// </summary>
        private GTA.Prop Chair; private GTA.Prop ControlConsole;

        /// <summary>
        /// Holds the 15 sub crew members and, later, the Yeti. It is null until stage 3, and the
        /// guard block returns early while it is null.
        /// </summary>
        private EnemyPool EnemyPool;
        private EnemyPed Yeti;

        /// <summary>
        /// Scripted camera driven by a synchronized camera animation. It is used for the moonpool
        /// entry in stage 2 and for the lift exit in stage 6.
        /// </summary>
        private GTA.Camera DefaultAnimatedCamera;

        #endregion

        /// <summary>
        /// Each Vector4 packs a position and a heading, which are read out through Position and
        /// Heading.
        /// </summary>
        private Vector4 PaletoCoveSpawn = new Vector4(-962.3905f, 5614.5137f, 0f, 41.6211f);
        private Vector4 KosatkaSpawn = new Vector4(-1207.907f, 7064.272f, 0f, -134f);
        private Vector4 YetiSpawn = new Vector4(1559.491f, 387.753f, -49.6868f, 0f);
        /// <summary>
        /// Crew spawn points inside the sub. Each point is paired by index with an entry in
        /// SubCrewSpawnRotations, and only the Z value of that rotation is passed as the spawn
        /// heading.
        /// </summary>
        private GTA.Math.Vector3[] SubCrewSpawnPoints = new GTA.Math.Vector3[] { new GTA.Math.Vector3(1557.6997f, 420.5833f, -54.1799f), new GTA.Math.Vector3(1558.851f, 420.4325f, -54.1799f), new GTA.Math.Vector3(1564.318f, 437.776f, -53.241f), new GTA.Math.Vector3(1558.093f, 427.689f, -53.241f), new GTA.Math.Vector3(1561.149f, 438.259f, -52.871f), new GTA.Math.Vector3(1559.489f, 409.408f, -49.667f), new GTA.Math.Vector3(1558.153f, 423.475f, -49.858f), new GTA.Math.Vector3(1561.161f, 408.881f, -49.667f), new GTA.Math.Vector3(1561.285f, 368.171f, -56.089f), new GTA.Math.Vector3(1560.574f, 381.855f, -56.104f), new GTA.Math.Vector3(1560.796f, 383.23f, -56.095f), new GTA.Math.Vector3(1558.78f, 382.145f, -49.7f), new GTA.Math.Vector3(1564.027f, 376.22f, -49.683f), new GTA.Math.Vector3(1563.115f, 376.998f, -49.683f), new GTA.Math.Vector3(1563.805f, 376.895f, -49.69f) };
        private GTA.Math.Vector3[] SubCrewSpawnRotations = new GTA.Math.Vector3[] { new GTA.Math.Vector3(0f, 0f, -101.7177f), new GTA.Math.Vector3(0f, 0f, 88.642f), new GTA.Math.Vector3(0f, 0f, -177.085f), new GTA.Math.Vector3(0f, 0f, -172.732f), new GTA.Math.Vector3(0f, 0f, -83.423f), new GTA.Math.Vector3(0f, 0f, -44.432f), new GTA.Math.Vector3(0f, 0f, 0f), new GTA.Math.Vector3(-0.005f, 0.001f, 0.181f), new GTA.Math.Vector3(0f, 0f, 3.941f), new GTA.Math.Vector3(0f, 0f, -7.678f), new GTA.Math.Vector3(0f, 0f, -177.956f), new GTA.Math.Vector3(0f, 0f, -9.321f), new GTA.Math.Vector3(-0.003f, 0f, 0.134f), new GTA.Math.Vector3(0f, 0f, -0.577f), new GTA.Math.Vector3(0f, 0f, 0.653f) };
        private GTA.Math.Vector3 iLocal11 = new GTA.Math.Vector3(1561.545f, 437.322f, -53.8455f);
        /// <summary>
        /// Position and heading of each navigation console. The heading becomes the Z rotation of
        /// the prop.
        /// </summary>
        private Vector4[] ConsolePropSpawns = new Vector4[] { new Vector4(1563.885f, 435.54f, -54.2327f, 90.668f), new Vector4(1558.379f, 440.51f, -54.2325f, 90f), new Vector4(1561.165f, 439.3f, -53.8625f, 0f) };
        /// <summary>
        /// Target of the bridge blip in step 2 of stage 4.
        /// </summary>
        private GTA.Math.Vector3 BridgePosition = new GTA.Math.Vector3(1561.1565f, 385.55f, -50.673f);
        /// <summary>
        /// Target of the beach blip in stage 5. The Kosatka counts as beached once it is within 200
        /// units of this point.
        /// </summary>
        private GTA.Math.Vector3 BeachSubPosition = new GTA.Math.Vector3(-564.761f, 6408.942f, 1.673f);
        /// <summary>
        /// Spawn point of the vehicle inside the sub. Stages 5 and 6 also move the vehicle back
        /// here before the exit scene plays.
        /// </summary>
        private Vector4 YetisVehicleSpawn = new Vector4(1561.6f, 412.5f, -50.3445f, 180f);
        /// <summary>
        /// Delivery point for stage 7. A corona is drawn within 200 units of it and the mission
        /// completes within 10 units.
        /// </summary>
        private GTA.Math.Vector3 GoochGaragePosition = new GTA.Math.Vector3(-193.9015f, 6268.271f, 30.5092f);

        /// <summary>
        /// Tears the mission down after base.CleanUp has run. Every call uses a null-conditional
        /// operator or a guard, so this can run at any stage whether or not that stage has created
        /// a given object. Each field is set back to null or 0 after it is released.
        /// </summary>
        public override void CleanUp()
        {
            base.CleanUp();

            InteriorID = 0;
            sceneanim = 0;
            InsideSubMissionIndex = 0;
            ModelHideRadius = 0f;

            _scaleform?.Dispose(); _scaleform = null;

            GoToPaletoCoveBlip?.Delete(); GoToPaletoCoveBlip = null;
            AvisaBlip?.Delete(); AvisaBlip = null;
            KosatkaBlip?.Delete(); KosatkaBlip = null;
            GetToEngineRoomBlip?.Delete(); GetToEngineRoomBlip = null;
            GetToBridgeBlip?.Delete(); GetToBridgeBlip = null;
            BeachSubBlip?.Delete(); BeachSubBlip = null;
            GoochGarageBlip?.Delete(); GoochGarageBlip = null;

            Avisa?.MarkAsNoLongerNeeded(); Avisa?.Delete(); Avisa = null;
            Kosatka?.MarkAsNoLongerNeeded(); Kosatka?.Delete(); Kosatka = null;
            YetisPersonalVehicle?.MarkAsNoLongerNeeded(); YetisPersonalVehicle?.Delete(); YetisPersonalVehicle = null;

            // Removes the sub interior map only while it is loaded. Stage 2 uses the same check
            // before it requests the map.
            if (GTA.Native.Function.Call<bool>(GTA.Native.Hash.IS_IPL_ACTIVE, "h4_int_sub_h4"))
            {
                GTA.Native.Function.Call(GTA.Native.Hash.REMOVE_IPL, "h4_int_sub_h4");
            }
            HatchL?.Delete(); HatchL?.MarkAsNoLongerNeeded(); HatchL = null;
            HatchR?.Delete(); HatchR?.MarkAsNoLongerNeeded(); HatchR = null;
            // Lifts the model hides placed in stage 2, so the map's own hatches can show again
            // once the scripted hatch props are deleted.
            SetMoonpoolHatchesHidden(false);

           // Each SubDoor is disposed of through its own Dispose before the list is cleared and
           // dropped.
           if (SubDoors?.Count > 0)
            {
                foreach (SubDoor p in SubDoors) { p?.Dispose(); }
                SubDoors?.Clear();
            }
            SubDoors = null;

            if (ConsoleProps?.Count > 0)
            {
                foreach (GTA.Prop p in ConsoleProps) { p?.Delete(); p?.MarkAsNoLongerNeeded(); p.AttachedBlip?.Delete(); }
                ConsoleProps?.Clear();
            }
            ConsoleProps = null;

            ControlConsole?.Delete(); ControlConsole?.MarkAsNoLongerNeeded(); ControlConsole = null;
            Chair?.Delete(); Chair?.MarkAsNoLongerNeeded(); Chair = null;

            // Clears the pool, which holds the crew and the Yeti, before both references are
            // dropped.
            if (EnemyPool?.Count > 0)
            {
                EnemyPool?.Clear();
            }
            EnemyPool = null; Yeti = null;

            DefaultAnimatedCamera?.Delete(); DefaultAnimatedCamera = null;

            // Both alarm sounds are stopped and their ids released, then the ids are reset to 0.
            GTA.Native.Function.Call(GTA.Native.Hash.STOP_SOUND, DepthAlarmSoundID);
            GTA.Native.Function.Call(GTA.Native.Hash.RELEASE_SOUND_ID, DepthAlarmSoundID);
            DepthAlarmSoundID = 0;

            GTA.Native.Function.Call(GTA.Native.Hash.STOP_SOUND, AlarmLoopSoundID);
            GTA.Native.Function.Call(GTA.Native.Hash.RELEASE_SOUND_ID, AlarmLoopSoundID);
            AlarmLoopSoundID = 0;

            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Adds or removes a model hide at a point: hide true hides instances of the model
        /// within the radius, false removes that hide again.
        /// </summary>
        private void SetModelHide(GTA.Math.Vector3 position, GTA.Native.Hash model, bool hide, float radius, int bParam6)
        {
			// radius overrides the stored radius only when positive; zero or a negative value
			// falls back to ModelHideRadius.
			float hideRadius = ModelHideRadius;
			// A positive radius wins. For example, a radius of 4 hides within 4 units, while 0
			// uses the stored ModelHideRadius instead.
			if (radius > 0.0f)
			{
				hideRadius = radius;
			}

			// Per the native's name, hiding excludes script objects. This lets HatchL and HatchR,
			// which this script creates with the same models, stay visible inside the hidden area.
			// Passing false removes the hide again using the same position, radius and model.
			if (hide)
			{
				GTA.Native.Function.Call(GTA.Native.Hash.CREATE_MODEL_HIDE_EXCLUDING_SCRIPT_OBJECTS, position.X, position.Y, position.Z, hideRadius, model, bParam6);
			}
			else
			{
				GTA.Native.Function.Call(GTA.Native.Hash.REMOVE_MODEL_HIDE, position.X, position.Y, position.Z, hideRadius, model, bParam6);
			}
		}

		/// <summary>
		/// Hides or unhides both hatch models around one centre with a radius of 4. The centre x of
		/// 1561.487 lies between HatchR at 1563.666 and HatchL at 1559.302, whose average is
		/// 1561.484, so both hatch positions fall within the radius.
		/// </summary>
		private void SetMoonpoolHatchesHidden(bool hide)
        {
			SetModelHide(new GTA.Math.Vector3(1561.487f, 410.6379f, -55.4424f), joaat("h4_prop_sub_pool_hatch_l_01a"), hide, 4f, 1);
			SetModelHide(new GTA.Math.Vector3(1561.487f, 410.6379f, -55.4424f), joaat("h4_prop_sub_pool_hatch_r_01a"), hide, 4f, 1);
		}

        /// <summary>
        /// Disables a fixed set of control ids in control group 0. A disable lasts only for the
        /// current frame, so stage 5 calls this on every frame it runs.
        /// </summary>
        private void DisableKosatkaControls()
        {
            GTA.Native.Function.Call(GTA.Native.Hash.DISABLE_CONTROL_ACTION, 0, 81, true);
            GTA.Native.Function.Call(GTA.Native.Hash.DISABLE_CONTROL_ACTION, 0, 82, true);
            GTA.Native.Function.Call(GTA.Native.Hash.DISABLE_CONTROL_ACTION, 0, 83, true);
            GTA.Native.Function.Call(GTA.Native.Hash.DISABLE_CONTROL_ACTION, 0, 84, true);
            GTA.Native.Function.Call(GTA.Native.Hash.DISABLE_CONTROL_ACTION, 0, 85, true);
            GTA.Native.Function.Call(GTA.Native.Hash.DISABLE_CONTROL_ACTION, 0, 74, true);
            GTA.Native.Function.Call(GTA.Native.Hash.DISABLE_CONTROL_ACTION, 0, 68, true);
            GTA.Native.Function.Call(GTA.Native.Hash.DISABLE_CONTROL_ACTION, 0, 71, true);
            GTA.Native.Function.Call(GTA.Native.Hash.DISABLE_CONTROL_ACTION, 0, 72, true);
            GTA.Native.Function.Call(GTA.Native.Hash.DISABLE_CONTROL_ACTION, 0, 76, true);
            GTA.Native.Function.Call(GTA.Native.Hash.DISABLE_CONTROL_ACTION, 0, 63, true);
            GTA.Native.Function.Call(GTA.Native.Hash.DISABLE_CONTROL_ACTION, 0, 278, true);
            GTA.Native.Function.Call(GTA.Native.Hash.DISABLE_CONTROL_ACTION, 0, 59, true);
            GTA.Native.Function.Call(GTA.Native.Hash.DISABLE_CONTROL_ACTION, 0, 64, true);
            GTA.Native.Function.Call(GTA.Native.Hash.DISABLE_CONTROL_ACTION, 0, 279, true);
        }

        /// <summary>
        /// Safe to call more than once: the early return keeps a second call from building
        /// duplicate doors. Each door is given a position and a heading of 180 or -180 degrees.
        /// </summary>
        private void spawnSubDoors()
        {
            if (SubDoors != null) { return; }
            SubDoors = new System.Collections.Generic.List<SubDoor>() { new SubDoor(new Vector4(1562.257f, 426.7282f, -55.99f, -180f)), new SubDoor(new Vector4(1563.9f, 403.3285f, -49.55f, -180f)), new SubDoor(new Vector4(1563.559f, 422.728f, -56f, 180f)) };
        }

        /// <summary>
        /// Creates the boss ped at YetiSpawn on the bridge and adds it to the pool, so the guard
        /// block and the step 3 death check can see it.
        /// </summary>
        private void spawnYeti()
        {
            // The audio bank is released and then requested again before the spawn roar plays.
            // Once that sound has started, the bank is released.
            GTA.Native.Function.Call(GTA.Native.Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "DLC_23_2/DLC_23_2_Freemode_1");
            GTA.Native.Function.Call(GTA.Native.Hash.REQUEST_SCRIPT_AUDIO_BANK, "DLC_23_2/DLC_23_2_Freemode_1", -1, false);

            // The ped is created with a pistol. The snowball launcher is then given with 1000
            // rounds and selected, so that is the weapon it fights with.
            Yeti = new EnemyPed(
                GTA.PedHash.YetiUMM, YetiSpawn.Position, YetiSpawn.Heading,
                7f, 7f, 7f, 0.7f,
                GTA.BlipSprite.Enemy, GTA.BlipColor.Red,
                true,
                GTA.WeaponHash.Pistol);
            Yeti?.GiveWeapon(GTA.WeaponHash.SnowballLauncher, 1000);
            Yeti?.SelectWeapon(GTA.WeaponHash.SnowballLauncher);
            // A long block of natives sets combat, flee, damage, health and config settings on the
            // ped handle. The raw ids and values are passed exactly as they stand.
            GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_DEFAULT_COMPONENT_VARIATION, Yeti.Handle);
            GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMBAT_ATTRIBUTES, Yeti.Handle, 46, true);
            GTA.Native.Function.Call(GTA.Native.Hash.SET_ENTITY_ONLY_DAMAGED_BY_PLAYER, Yeti.Handle, true);
            GTA.Native.Function.Call(GTA.Native.Hash.SET_ENTITY_HEALTH, Yeti.Handle, 1300);
            GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_DROPS_WEAPONS_WHEN_DEAD, Yeti.Handle, false);
            GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_MONEY, Yeti.Handle, 0);
            GTA.Native.Function.Call(GTA.Native.Hash.SET_RAGDOLL_BLOCKING_FLAGS, Yeti.Handle, 8339);
            GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_AS_ENEMY, Yeti.Handle, true);
            GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_SEEING_RANGE, Yeti.Handle, 200f);
            GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_HEARING_RANGE, Yeti.Handle, 200f);
            GTA.Native.Function.Call(GTA.Native.Hash.SET_ENTITY_MAX_HEALTH, Yeti.Handle, 1000);
            GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_CONFIG_FLAG, Yeti.Handle, 281, true);
            GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_CONFIG_FLAG, Yeti.Handle, 434, true);
            GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_CONFIG_FLAG, Yeti.Handle, 392, true);
            GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_DIES_WHEN_INJURED, Yeti.Handle, false);
            GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_CONFIG_FLAG, Yeti.Handle, 430, true);
            GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_DIES_IN_WATER, Yeti.Handle, false);
            GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_CONFIG_FLAG, Yeti.Handle, 443, true);
            GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_CONFIG_FLAG, Yeti.Handle, 42, true);
            GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_CONFIG_FLAG, Yeti.Handle, 326, true);
            GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_CONFIG_FLAG, Yeti.Handle, 109, true);
            GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_FLEE_ATTRIBUTES, Yeti.Handle, 512, true);
            GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMBAT_ATTRIBUTES, Yeti.Handle, 43, true);
            GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_TARGET_LOSS_RESPONSE, Yeti.Handle, 1);
            GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_HELMET, Yeti.Handle, false);
            GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_SUFFERS_CRITICAL_HITS, Yeti.Handle, false);
            GTA.Native.Function.Call(GTA.Native.Hash.STOP_PED_SPEAKING, Yeti.Handle, true);

            // The sound id of -1 plays the roar without keeping a handle, so this sound is never
            // stopped or released later.
            GTA.Native.Function.Call(GTA.Native.Hash.PLAY_SOUND_FROM_ENTITY, -1, "Spawn_Roar", Yeti.Handle, "DLC_23_2_Xmas_Collectables_Sounds", false, 0);

            GTA.Native.Function.Call(GTA.Native.Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "DLC_23_2/DLC_23_2_Freemode_1");

            // Once added to the pool, the Yeti is updated by EnemyPool.Update each frame and is
            // part of the group alert check.
            EnemyPool?.Add(Yeti);
        }

        /// <summary>
        /// Called on every tick. It first runs the guard block, from stage 4 onward, and then the
        /// switch for the current MissionIndex. Both parts read and write the shared fields.
        /// </summary>
        public override void Update()
        {
            base.Update();

            #region - [Early Exits] ---------------------------------------------------------------------------------

            // Stages 0 to 3 skip the guard block. The empty statement only exists to fill the if
            // branch.
            if (MissionIndex <= 3) {; }
            else
            {
                #region - [Guarding] ----------------------------------------------------------------------------------

                // This return also skips the switch, so stages 4 and later depend on stage 3
                // having built the pool.
                if (EnemyPool == null) { return; }
                EnemyPool.Update();

                // Runs on the first frame the pool reports the group as alerted. It starts the
                // action music, makes every enemy blip fully opaque and schedules the alarm for
                // 2000 ms later. For example, an alert at GameTime 50000 starts the alarm on the
                // first frame after 52000.
                if (TriggerActionSequence == 0 & EnemyPool.IsGroupAlerted)
                {
                    GlobalMissionSettings?.TriggerMusicEvent("MP_MC_242_ACTION");

                    // Loops over a ToList copy of the pool. Enemies without a blip are skipped.
                    foreach (EnemyPed Enemy in EnemyPool.ToList())
                    {
                        if (Enemy.Blip != null)
                        {
                            Enemy.Blip.Alpha = 255;
                        }
                    }

                    KosatkaAlarmDelay = GTA.Game.GameTime + 2000; TriggerActionSequence = 1;
                }

                // The strict greater-than means the alarm starts on the first frame after the
                // delay, not on the frame where the time equals it.
                if ((TriggerActionSequence == 1 & GTA.Game.GameTime > KosatkaAlarmDelay))
                {
                    AlarmLoopSoundID = Audios.GetSoundID();
                    GTA.Native.Function.Call(GTA.Native.Hash.PLAY_SOUND_FROM_COORD, AlarmLoopSoundID, "Alarm_Loop_01", 1561.562f, 410.45f, -48f, "Submarine_Robbery_Finale_Sounds", false, 0, false);

                    // Setting the state to -1 stops both alarm branches from ever matching again.
                    TriggerActionSequence = -1;
                }

                // Each door is updated every frame. Then the door blips are hidden beyond 4 units
                // and shown within 4 units. A door at exactly 4 units matches neither check and
                // keeps the alpha it already had.
                if (SubDoors?.Count > 0)
                {
                    foreach (SubDoor SubDoor in SubDoors) { SubDoor?.Update(); }

                    foreach (SubDoor SubDoor in SubDoors)
                    {
                        var pos = SubDoor.Handle.Position;
                        if (pos.DistanceTo(GTA.Game.Player.Character.Position) > 4f)
                        {
                            if (SubDoor.Blip != null) { SubDoor.Blip.Alpha = 0; };
                        }
                    }

                    // The door prompt appears while any closed door is within 4 units. The stage 4
                    // steps check the same condition and stay silent while it holds, so their
                    // subtitles do not replace this one.
                    if (SubDoors.Any(p => p.Handle.Position.DistanceTo(GTA.Game.Player.Character.Position) < 4f & p.IsOpened == false))
                    {
                        foreach (SubDoor SubDoor in SubDoors)
                        {
                            var pos = SubDoor.Handle.Position;
                            if (pos.DistanceTo(GTA.Game.Player.Character.Position) < 4f)
                            {
                                if (SubDoor.Blip != null) { SubDoor.Blip.Alpha = 255; };
                            }
                        }

                        ShowSubtitle("Open the ~r~sealed door.", 2500);
                    }
                }

                #endregion - --------------------------------------------------------------------------------------
            }
            
            #endregion - ------------------------------------------------------------------------------------------------------------------------------------------------

            // Each case handles one stage and ends by setting the next MissionIndex. Blocking
            // stages can hold the thread for several seconds inside a single Update call.
            switch (MissionIndex)
            {
                #region - [Set-up] --------------------------------------------------------------------------------------------------------------------------

                // Stage 0 runs exactly once. It creates the mission settings, the snow setup and
                // both vehicles, then starts the music and shows the title shard.
                case 0:
                    {
                        GlobalMissionSettings = new Mission(0, "The Yeti Raid - Finale", GTA.World.CurrentTimeOfDay, GTA.World.Weather, false, 1.0f, 1.0f);

                        // Snow/Christmas Store.
                        LosSantosHeists.Xmas.XmasSnow.Setup();

                        // World Spawn(s).
                        Avisa = GTA.World.CreateVehicle(LanviTec.Entity.EntityBase.RequestModel(GTA.VehicleHash.Avisa), PaletoCoveSpawn.Position, PaletoCoveSpawn.Heading);
                        // Both vehicles are spawned up front, because stage 2 reads the positions
                        // of both the Avisa and the Kosatka.
                        Kosatka = GTA.World.CreateVehicle(LanviTec.Entity.EntityBase.RequestModel(GTA.VehicleHash.Kosatka), KosatkaSpawn.Position, KosatkaSpawn.Heading);

                        GlobalMissionSettings?.TriggerMusicEvent("MP_MC_242_START_MUSIC_STA");
                        GlobalMissionSettings?.TriggerMusicEvent("MP_MC_242_SUSPENSE");
                        // Any wanted level the player has is cleared at the start of the mission.
                        GTA.Game.Player.WantedLevel = 0;

                        _scaleform = new MidsizedShard(); 
                        _scaleform?.ShardIn(
                            "RAID FINALE", 
                            "Beach his Sub and steal his Personal Vehicle.", 
                            18, 0.5f, 0);

                        // A one-line conversation: stop any current one, create a new one, add the
                        // player as speaker 0, add a single line and start it. Stages 3, 5 and 6
                        // repeat this pattern with the next line label.
                        GTA.Native.Function.Call(GTA.Native.Hash.STOP_SCRIPTED_CONVERSATION);
                        GTA.Native.Function.Call(GTA.Native.Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                        GTA.Native.Function.Call(GTA.Native.Hash.ADD_PED_TO_CONVERSATION, 0, (GTA.Entity)GTA.Game.Player.Character, "lsh24josh");
                        GTA.Native.Function.Call(GTA.Native.Hash.ADD_LINE_TO_CONVERSATION, 0, "yrsf_aaaa", "lsh24josh", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                        GTA.Native.Function.Call(GTA.Native.Hash.START_SCRIPT_CONVERSATION, 0, 0);

                        MissionIndex = 1;
                        break;
                    }

                #endregion - ------------------------------------------------------------------------------------------------------------------------------

                // Stage 1 only creates the blip on its first frame and then breaks, so the
                // distance check begins on the following frame.
                case 1:
                    {
                        if (GoToPaletoCoveBlip == null)
                        {
                            GoToPaletoCoveBlip = GTA.World.CreateBlip(PaletoCoveSpawn.Position);
                            break;
                        }

                        ShowSubtitle("Go to ~y~Paleto Cove.", 2500);

                        // Coming within 200 units of PaletoCoveSpawn is enough to clear the blip and move
                        // to the Avisa stage.
                        if (GTA.Game.Player.Character.Position.DistanceTo(PaletoCoveSpawn.Position) < 200f)
                        {
                            GoToPaletoCoveBlip?.Delete();
                            GoToPaletoCoveBlip = null;

                            MissionIndex = 2;
                        }
                        break;
                    }

                #region - [Enter the Avisa] ------------------------------------------------------------------------------------------------------------------
            
                // Stage 2 guides the player into the Avisa and then to a point below the Kosatka,
                // where pressing Context plays the moonpool entry. The Avisa and Kosatka blips are
                // shown in turn depending on whether the player is in the Avisa.
                case 2:
                    {
                        if (AvisaBlip == null)
                        {
                            AvisaBlip = Avisa.AddBlip();
                        }
                        else
                        {
                            AvisaBlip.Sprite = GTA.BlipSprite.Minisub;
                            AvisaBlip.Color = GTA.BlipColor.Blue;
                            AvisaBlip.Name = "Avisa";

                            if (GTA.Game.Player.Character.IsInVehicle(Avisa))
                            {
                                ShowSubtitle("Drive to the Yeti's ~y~sub.", 2500);
                                AvisaBlip.Alpha = 0;

                                // The target point is 20 units below the Kosatka. For example,
                                // with the Kosatka at z 0, the Avisa has to be within 20 units of
                                // the point at z -20.
                                if (Avisa.Position.DistanceTo(Kosatka.Position - new GTA.Math.Vector3(0f, 0f, 20f)) < 20f)
                                {
                                    GTA.UI.Screen.ShowHelpTextThisFrame("Press ~INPUT_CONTEXT~ to enter the Yeti's Sub.");
                                    if (GTA.Game.IsControlJustPressed(GTA.Control.Context))
                                    {
                                        // The whole entry sequence runs inside this one Update
                                        // call. The HUD is hidden and the screen is faded out
                                        // before the interior is loaded.
                                        HudHandler.DisplayHUD = false;
                                        HudHandler.DisplayRadar = false;

                                        GTA.UI.Screen.FadeOut(250); GTA.Script.Wait(250);

                                        // Removing the map first, if it is loaded, and then
                                        // requesting it makes the interior load from scratch.
                                        if (GTA.Native.Function.Call<bool>(GTA.Native.Hash.IS_IPL_ACTIVE, "h4_int_sub_h4"))
                                        {
                                            GTA.Native.Function.Call(GTA.Native.Hash.REMOVE_IPL, "h4_int_sub_h4");
                                        }
                                        GTA.Native.Function.Call(GTA.Native.Hash.REQUEST_IPL, "h4_int_sub_h4");

                                        // The interior handle is looked up by coordinates. Entity
                                        // sets are then activated on it, and a refresh applies
                                        // them.
                                        int subInteriorID = GTA.Native.Function.Call<int>(GTA.Native.Hash.GET_INTERIOR_AT_COORDS, 1561.562f, 410.45f, -48f);
                                        GTA.Native.Function.Call(GTA.Native.Hash.ACTIVATE_INTERIOR_ENTITY_SET, subInteriorID, "entity_set_acetylene");
                                        GTA.Native.Function.Call(GTA.Native.Hash.ACTIVATE_INTERIOR_ENTITY_SET, subInteriorID, "entity_set_brig");
                                        GTA.Native.Function.Call(GTA.Native.Hash.ACTIVATE_INTERIOR_ENTITY_SET, subInteriorID, "entity_set_hatch_lights_off");
                                        GTA.Native.Function.Call(GTA.Native.Hash.REFRESH_INTERIOR, subInteriorID);

                                        InteriorID = subInteriorID;

                                        // The player is put back in the driver seat if needed,
                                        // before the Avisa is moved into the moonpool.
                                        if (GTA.Game.Player.Character.IsInVehicle(Avisa) == false) { GTA.Game.Player.Character.SetIntoVehicle(Avisa, GTA.VehicleSeat.Driver); }
                                        Avisa.Position = new GTA.Math.Vector3(1563.666f, 413.979f, -54.9424f);

                                        GTA.Native.Function.Call(GTA.Native.Hash.REQUEST_ANIM_DICT, "anim@scripted@submarine@vehicle_trans@moonpool");
                                        // The script waits frame by frame until the animation
                                        // dictionary has loaded. Vehicle exit stays disabled each
                                        // frame so the player cannot leave the Avisa while it
                                        // loads.
                                        while (GTA.Native.Function.Call<bool>(GTA.Native.Hash.HAS_ANIM_DICT_LOADED, "anim@scripted@submarine@vehicle_trans@moonpool") == false) { GTA.Game.DisableControlThisFrame(GTA.Control.VehicleExit); GTA.Script.Wait(0); }

                                        GTA.UI.LoadingPrompt.Show("Initializing", GTA.UI.LoadingSpinnerType.RegularClockwise);

                                        // The map hatches are hidden and the 5000 ms loading
                                        // prompt is held before the replacement hatch props are
                                        // created at the two hatch positions.
                                        SetMoonpoolHatchesHidden(true);
                                        GTA.Script.Wait(5000);
                                        GTA.UI.LoadingPrompt.Hide();

                                        HatchR = GTA.World.CreateProp(LanviTec.Entity.EntityBase.RequestModel("h4_prop_sub_pool_hatch_r_01a"), new GTA.Math.Vector3(1563.666f, 410.6379f, -56f), false, false);
                                        HatchL = GTA.World.CreateProp(LanviTec.Entity.EntityBase.RequestModel("h4_prop_sub_pool_hatch_l_01a"), new GTA.Math.Vector3(1559.302f, 410.6379f, -56f), false, false);

                                        // The vehicle is created inside the sub, halted, locked so
                                        // it cannot be entered, and made invincible. Stage 5 later
                                        // unlocks it.
                                        YetisPersonalVehicle = GTA.World.CreateVehicle(LanviTec.Entity.EntityBase.RequestModel(GTA.VehicleHash.Deveste), YetisVehicleSpawn.Position, YetisVehicleSpawn.Heading);
                                        YetisPersonalVehicle.BringToHalt(0f, -1, false);
                                        YetisPersonalVehicle.LockStatus = GTA.VehicleLockStatus.CannotEnter;
                                        YetisPersonalVehicle.IsInvincible = true;

                                        // Forcing each entity into its room of the sub interior
                                        // keeps it rendered there. The room key is read from the
                                        // entity itself.
                                        GTA.Native.Function.Call(GTA.Native.Hash.FORCE_ROOM_FOR_ENTITY, HatchR, subInteriorID, GTA.Native.Function.Call<GTA.Native.Hash>(GTA.Native.Hash.GET_ROOM_KEY_FROM_ENTITY, HatchR));
                                        GTA.Native.Function.Call(GTA.Native.Hash.FORCE_ROOM_FOR_ENTITY, HatchL, subInteriorID, GTA.Native.Function.Call<GTA.Native.Hash>(GTA.Native.Hash.GET_ROOM_KEY_FROM_ENTITY, HatchL));
                                        GTA.Native.Function.Call(GTA.Native.Hash.FORCE_ROOM_FOR_ENTITY, Avisa, subInteriorID, GTA.Native.Function.Call<GTA.Native.Hash>(GTA.Native.Hash.GET_ROOM_KEY_FROM_ENTITY, Avisa));
                                        GTA.Native.Function.Call(GTA.Native.Hash.FORCE_ROOM_FOR_ENTITY, YetisPersonalVehicle, subInteriorID, GTA.Native.Function.Call<GTA.Native.Hash>(GTA.Native.Hash.GET_ROOM_KEY_FROM_ENTITY, YetisPersonalVehicle));
                                        
                                        DefaultAnimatedCamera = GTA.Native.Function.Call<GTA.Camera>(GTA.Native.Hash.CREATE_CAM, "DEFAULT_ANIMATED_CAMERA", 0);

                                        // The hatches, the Avisa and the camera all play one
                                        // shared scene. The rendering camera switches to the scene
                                        // camera at phase 0 and the screen fades back in. Stage 3
                                        // waits for this scene to finish.
                                        sceneanim = GTA.Native.Function.Call<int>(GTA.Native.Hash.CREATE_SYNCHRONIZED_SCENE, 1563.613f, 414.233f, -55.175f, 0f, 0f, 0f, 2);

                                        GTA.Native.Function.Call(GTA.Native.Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, HatchR, sceneanim, "avisa_enter_hatch_01r", "anim@scripted@submarine@vehicle_trans@moonpool", 1000f, -1000f, 0, 1000f);
                                        GTA.Native.Function.Call(GTA.Native.Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, HatchL, sceneanim, "avisa_enter_hatch_01l", "anim@scripted@submarine@vehicle_trans@moonpool", 1000f, -1000f, 0, 1000f);
                                        GTA.Native.Function.Call(GTA.Native.Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Avisa, sceneanim, "avisa_enter_avisa", "anim@scripted@submarine@vehicle_trans@moonpool", 1000f, -1000f, 0, 1000f);
                                        GTA.Native.Function.Call(GTA.Native.Hash.PLAY_SYNCHRONIZED_CAM_ANIM, DefaultAnimatedCamera, sceneanim, "avisa_enter_cam", "anim@scripted@submarine@vehicle_trans@moonpool", 1000f, -1000f, 0, 1000f);
                                        GTA.World.RenderingCamera = DefaultAnimatedCamera;
                                        GTA.Native.Function.Call(GTA.Native.Hash.SET_SYNCHRONIZED_SCENE_PHASE, sceneanim, 0f);

                                        GTA.UI.Screen.FadeIn(250);
                                        MissionIndex = 3;
                                    }
                                }
                            }
                            else
                            {
                                ShowSubtitle("Enter the ~b~Avisa.", 2500);
                                AvisaBlip.Alpha = 255;
                            }
                        }

                        // The Kosatka blip is visible only while the player is in the Avisa, which
                        // is the opposite of the Avisa blip.
                        if (KosatkaBlip == null)
                        {
                            KosatkaBlip = Kosatka.AddBlip();
                        }
                        else
                        {
                            KosatkaBlip.Sprite = GTA.BlipSprite.Kosatka;
                            KosatkaBlip.Color = GTA.BlipColor.Yellow;
                            KosatkaBlip.Name = "Kosatka";

                            if (GTA.Game.Player.Character.IsInVehicle(Avisa) == true)
                            {
                                KosatkaBlip.Alpha = 255;
                            }
                            else
                            {
                                KosatkaBlip.Alpha = 0;
                            }
                        }

                        break;
                    }
                
                #endregion - --------------------------------------------------------------------------------------------------------------------------------

                #region - [Inside the Sub] ------------------------------------------------------------------------------------------------------------------

                // Stage 3 blocks until the entry scene reaches phase 0.999. It then frees the
                // scene and restores the player's view and HUD before filling the sub.
                case 3:
                    {
                        while (GTA.Native.Function.Call<float>(GTA.Native.Hash.GET_SYNCHRONIZED_SCENE_PHASE, sceneanim) < 0.999f) { GTA.Script.Wait(0); }

                        LanviTec.Core.Streamings.RemoveAnimDict("anim@scripted@submarine@vehicle_trans@moonpool");
                        LanviTec.Core.Streamings._DisposeSynchronizedScene(sceneanim); sceneanim = 0;

                        // The player leaves the Avisa inside the moonpool, and the view returns to
                        // the gameplay camera.
                        GTA.Game.Player.Character.Task.LeaveVehicle();
                        GTA.World.RenderingCamera = null;
                        HudHandler.DisplayHUD = true; HudHandler.DisplayRadar = true;

                        // A fresh pool is created here, so the guard block starts working from the
                        // next frame once MissionIndex becomes 4.
                        EnemyPool = new EnemyPool();

                        // The loop is driven by the pool count rather than the index, so it stops
                        // once 15 crew exist; SubCrewSpawnPoints and SubCrewSpawnRotations each hold 15 entries, and
                        // yetSpots indexes both, so the arrays must stay the same length and hold
                        // at least as many entries as the target count.
                        for (int yetSpots = 0; EnemyPool?.Count < 15; yetSpots++)
                        {
                            EnemyPool?.Add(new LanviTec.Entity.EnemyPed(
                                "S_M_M_SubCrew_01", SubCrewSpawnPoints[yetSpots], SubCrewSpawnRotations[yetSpots].Z,
                                7f, 7f, 7f, 0.7f,
                                GTA.BlipSprite.Enemy, GTA.BlipColor.Red,
                                true,
                                GTA.WeaponHash.Pistol));
                            // The crew member at index yetSpots is given a MicroSMG with 2000
                            // rounds and it is selected. Every member except the first two is
                            // tasked to stand guard here.
                            EnemyPool?.ToList()[yetSpots].GiveWeapon(GTA.WeaponHash.MicroSMG, 2000);
                            EnemyPool?.ToList()[yetSpots].SelectWeapon(GTA.WeaponHash.MicroSMG);
                            if (EnemyPool.ToList()[yetSpots] != EnemyPool.ToList()[0] && EnemyPool.ToList()[yetSpots] != EnemyPool.ToList()[1])
                            {
                                GTA.Native.Function.Call(GTA.Native.Hash.TASK_START_SCENARIO_IN_PLACE, EnemyPool.ToList()[yetSpots].Handle, "WORLD_HUMAN_GUARD_STAND", -1, false);
                            }
                        }

                        // The first two crew members get their scenarios only after the loop: one
                        // drinks coffee and the other stands guard.
                        GTA.Native.Function.Call(GTA.Native.Hash.TASK_START_SCENARIO_IN_PLACE, EnemyPool.ToList()[0].Handle, "WORLD_HUMAN_AA_COFFEE", -1, false);
                        GTA.Native.Function.Call(GTA.Native.Hash.TASK_START_SCENARIO_IN_PLACE, EnemyPool.ToList()[1].Handle, "WORLD_HUMAN_GUARD_STAND", -1, false);

                        // The doors are built only once the interior exists. spawnSubDoors does
                        // nothing if the list is already present.
                        spawnSubDoors();

                        ConsoleProps = new System.Collections.Generic.List<GTA.Prop>();
                        // The loop is bounded by ConsoleProps.Count, so ConsolePropSpawns must hold at least
                        // three entries or the index runs past its end.
                        for (int consoleProps = 0; ConsoleProps.Count < 3; consoleProps++)
                        {
                            ConsoleProps?.Add(GTA.World.CreateProp(
                                LanviTec.Entity.EntityBase.RequestModel("m23_2_prop_m32_sub_console_01a"), ConsolePropSpawns[consoleProps].Position, new GTA.Math.Vector3(0f,0f, ConsolePropSpawns[consoleProps].Heading), true, false));
                        }
                        // Each console is forced into its interior room, using InteriorID stored
                        // in stage 2.
                        GTA.Native.Function.Call(GTA.Native.Hash.FORCE_ROOM_FOR_ENTITY, ConsoleProps[0], InteriorID, GTA.Native.Function.Call<GTA.Native.Hash>(GTA.Native.Hash.GET_ROOM_KEY_FROM_ENTITY, ConsoleProps[0]));
                        GTA.Native.Function.Call(GTA.Native.Hash.FORCE_ROOM_FOR_ENTITY, ConsoleProps[1], InteriorID, GTA.Native.Function.Call<GTA.Native.Hash>(GTA.Native.Hash.GET_ROOM_KEY_FROM_ENTITY, ConsoleProps[1]));
                        GTA.Native.Function.Call(GTA.Native.Hash.FORCE_ROOM_FOR_ENTITY, ConsoleProps[2], InteriorID, GTA.Native.Function.Call<GTA.Native.Hash>(GTA.Native.Hash.GET_ROOM_KEY_FROM_ENTITY, ConsoleProps[2]));

                        // The console is placed at the initial offset of the base_console
                        // animation, relative to the scene origin (1559.421, 381.4, -50.105). This
                        // is the same origin the turret-control scenes use later.
                        ControlConsole = GTA.World.CreateProp(
                            LanviTec.Entity.EntityBase.RequestModel("h4_prop_h4_console_01a"), Streamings.GetAnimIntialOffsetPosition("anim@scripted@submarine@ig28_submarine_turret_control@male@", "base_console", new GTA.Math.Vector3(1559.421f, 381.4f, -50.105f), GTA.Math.Vector3.Zero, 1f).Result, false, false);
                        GTA.Native.Function.Call(GTA.Native.Hash.FORCE_ROOM_FOR_ENTITY, ControlConsole, InteriorID, GTA.Native.Function.Call<GTA.Native.Hash>(GTA.Native.Hash.GET_ROOM_KEY_FROM_ENTITY, ControlConsole));
                        
                        Chair = GTA.World.CreateProp(
                            LanviTec.Entity.EntityBase.RequestModel("h4_int_lev_sub_chair_02"), Streamings.GetAnimIntialOffsetPosition("anim@scripted@submarine@ig28_submarine_turret_control@male@", "base_chair", new GTA.Math.Vector3(1559.421f, 381.4f, -50.105f), GTA.Math.Vector3.Zero, 1f).Result, false, false);
                        // The chair keeps the x and y from its animation offset, but its z is
                        // pinned to -50.144 and its position is frozen.
                        Chair.Position = new GTA.Math.Vector3(Chair.Position.X, Chair.Position.Y, -50.144f);                        
                        Chair.IsPositionFrozen = true;
                        GTA.Native.Function.Call(GTA.Native.Hash.FORCE_ROOM_FOR_ENTITY, Chair, InteriorID, GTA.Native.Function.Call<GTA.Native.Hash>(GTA.Native.Hash.GET_ROOM_KEY_FROM_ENTITY, Chair));


                        // Both stage 2 blips are removed, along with any blip still attached to
                        // either vehicle.
                        KosatkaBlip?.Delete(); KosatkaBlip = null;
                        AvisaBlip?.Delete(); AvisaBlip = null;

                        if (Kosatka.AttachedBlip != null) { Kosatka.AttachedBlip.Delete(); }
                        if (Avisa.AttachedBlip != null) { Avisa.AttachedBlip.Delete(); }

                        GTA.Native.Function.Call(GTA.Native.Hash.STOP_SCRIPTED_CONVERSATION);
                        GTA.Native.Function.Call(GTA.Native.Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                        GTA.Native.Function.Call(GTA.Native.Hash.ADD_PED_TO_CONVERSATION, 0, (GTA.Entity)GTA.Game.Player.Character, "lsh24josh");
                        GTA.Native.Function.Call(GTA.Native.Hash.ADD_LINE_TO_CONVERSATION, 0, "yrsf_aaab", "lsh24josh", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                        GTA.Native.Function.Call(GTA.Native.Hash.START_SCRIPT_CONVERSATION, 0, 0);

                        // Moving to stage 4 turns on the guard block from the next Update.
                        MissionIndex = 4;
                        break;
                    }

                #endregion - -------------------------------------------------------------------------------------------------------------------------------

                #region - [Mission Activities] --------------------------------------------------------------------------------------------------------------

                // Stage 4 steps through InsideSubMissionIndex, handling one step per frame. The
                // whole stage does nothing if the door list is missing or empty.
                case 4:
                    {
                        #region - [Events] -----------------------------------------------------------------------------------------------

                        if (SubDoors?.Count > 0)
                        {
                            #region - [Get to the Engine Room] ---------------------------------------------------------

                            // Step 0 shows its subtitle only when no closed door is nearby. The
                            // step is complete as soon as door 0 reports it is opened.
                            if (InsideSubMissionIndex == 0)
                            {
                                if (!SubDoors.Any(p => p.Handle.Position.DistanceTo(GTA.Game.Player.Character.Position) < 4f & p.IsOpened == false))
                                {
                                    ShowSubtitle("Get to the ~y~engine room", 2500);
                                }

                                if (SubDoors[0].IsOpened == true)
                                {
                                    // This notification fires once, because the step moves to 1 on
                                    // the same frame.
                                    GTA.UI.Notification.Show("You got access to the engine room.", false);

                                    // A turret-station blip is added to each console that does not
                                    // already have one.
                                    if (ConsoleProps?.Count > 0)
                                    {
                                        foreach (var ConsoleProp in ConsoleProps)
                                        {
                                            if (ConsoleProp.AttachedBlip == null)
                                            {
                                                var b = ConsoleProp.AddBlip();
                                                b.Sprite = GTA.BlipSprite.TurretStation;
                                                b.Color = GTA.BlipColor.Red;
                                            }
                                        }
                                    }

                                    InsideSubMissionIndex = 1;
                                }
                            }

                            #endregion --------------------------------------------------------------------------------

                            #region - [Disable Navigation/Hint for the Bridge] -----------------------------------------

                            else if (InsideSubMissionIndex == 1)
                            {
                                // The empty branch hands the subtitle over to the door prompt
                                // while a closed door is near.
                                if (SubDoors.Any(p => p.Handle.Position.DistanceTo(GTA.Game.Player.Character.Position) < 4f & p.IsOpened == false)) { }
                                else
                                {
                                    ShowSubtitle("Disable the ~r~navigation systems.", 2500);

                                    // The step requires exactly three consoles. Any console below
                                    // 640 health loses its blip, and the step ends only when all
                                    // three are below 640. For example, with healths of 600, 700
                                    // and 500, two blips are removed and the step stays at 1.
                                    if (ConsoleProps?.Count == 3)
                                    {
                                        foreach (var ConsoleProp in ConsoleProps)
                                        {
                                            if (ConsoleProp.Health < 640 & ConsoleProp.AttachedBlip != null)
                                            {
                                                ConsoleProp.AttachedBlip?.Delete();
                                            }
                                        }

                                        if (ConsoleProps.All(p => p.Health < 640))
                                        {
                                            InsideSubMissionIndex = 2;
                                        }
                                    }
                                }
                            }

                            #endregion ------------------------------------------------------------------------------------

                            #region - [Get to the Bridge] -------------------------------------------------------------------

                            else if (InsideSubMissionIndex == 2)
                            {
                                // The bridge blip is created on the first frame of step 2. The
                                // distance check starts on the next frame.
                                if (GetToBridgeBlip == null)
                                {
                                    GetToBridgeBlip = GTA.World.CreateBlip(BridgePosition);
                                }
                                else
                                {
                                    if (SubDoors.Any(p => p.Handle.Position.DistanceTo(GTA.Game.Player.Character.Position) < 4f & p.IsOpened == false)) { }
                                    else
                                    {
                                        ShowSubtitle("Get to the ~y~bridge.", 2500);

                                        // Arriving within 20 units of BridgePosition spawns the Yeti, so
                                        // it is created only once the player is near the bridge.
                                        if (GTA.Game.Player.Character.Position.DistanceTo(BridgePosition) < 20f)
                                        {
                                            // The bridge blip is removed and the minimap flashes
                                            // before the Yeti is spawned.
                                            GetToBridgeBlip?.Delete(); GetToBridgeBlip = null;
                                            HudHandler.FlashMinimap();

                                            spawnYeti();

                                            InsideSubMissionIndex = 3;
                                        }
                                    }
                                }
                            }

                            #endregion ------------------------------------------------------------------------------------

                            #region - [Kill Yeti] ---------------------------------------------------------------------------

                            else if (InsideSubMissionIndex == 3)
                            {
                                if (SubDoors.Any(p => p.Handle.Position.DistanceTo(GTA.Game.Player.Character.Position) < 4f & p.IsOpened == false)) { }
                                else
                                {
                                    ShowSubtitle("Kill the ~r~Yeti.", 2500);

                                    // The step waits until the Yeti exists and is dead.
                                    if (Yeti != null)
                                    {
                                        if (Yeti.IsDead)
                                        {
                                            InsideSubMissionIndex = 4;
                                        }
                                    }
                                }    
                            }

                            #endregion ------------------------------------------------------------------------------------

                            #region - [Grab Control Codes] ------------------------------------------------------------------

                            else if (InsideSubMissionIndex == 4)
                            {
                                if (SubDoors.Any(p => p.Handle.Position.DistanceTo(GTA.Game.Player.Character.Position) < 4f & p.IsOpened == false)) { }
                                else
                                {
                                    ShowSubtitle("Steal the ~g~control codes ~w~from the Yeti.", 2500);
                                    // The search prompt appears only within 1.5 units of the
                                    // Yeti's body.
                                    if (GTA.Game.Player.Character.Position.DistanceTo(Yeti.Position) < 1.5f)
                                    {
                                        GTA.UI.Screen.ShowHelpTextThisFrame("Press ~INPUT_CONTEXT~ to search the Yeti.");

                                        if (GTA.Game.IsControlJustPressed(GTA.Control.Context))
                                        {
                                            // The body is made visible, and the player switches to
                                            // unarmed and plays a 4000 ms grab animation before
                                            // step 5 begins.
                                            Yeti.Handle.IsVisible = true;
                                            GTA.Game.Player.Character.Weapons.Select(GTA.WeaponHash.Unarmed);
                                            GTA.Game.Player.Character.Task.PlayAnimation("anim@scripted@player@freemode@tun_prep_ig1_grab_low@male@", "grab_low", 1000f, 4000, GTA.AnimationFlags.None);

                                            InsideSubMissionIndex = 5;
                                        }
                                    }
                                }
                            }

                            #endregion ------------------------------------------------------------------------------------

                            #region - [Activate Control Console] ------------------------------------------------------------

                            else if (InsideSubMissionIndex == 5)
                            {
                                // Step 5 does not check the doors. It waits for the player to come
                                // within 2 units of the chair and press Context.
                                ShowSubtitle("Take control of the Yeti's sub.", 2500);

                                if (GTA.Game.Player.Character.Position.DistanceTo(Chair.Position) < 2f)
                                {
                                    GTA.UI.Screen.ShowHelpTextThisFrame("Press ~INPUT_CONTEXT~ to override control codes.");

                                    if (GTA.Game.IsControlJustPressed(GTA.Control.Context))
                                    {
                                        // The turret-control dictionary is loaded for all the
                                        // chair scenes that follow, and it is removed after the
                                        // computer scene.
                                        LanviTec.Core.Streamings.RequestAnimDict("anim@scripted@submarine@ig28_submarine_turret_control@male@", 5000);

                                        // Each chair scene is created at the same origin that was
                                        // used to place the chair and console, so the props line
                                        // up with the player.
                                        sceneanim = GTA.Native.Function.Call<int>(GTA.Native.Hash.CREATE_SYNCHRONIZED_SCENE, 1559.421f, 381.4f, -50.105f, 0f, 0f, 0f, 2);

                                        GTA.Native.Function.Call(GTA.Native.Hash.TASK_SYNCHRONIZED_SCENE, GTA.Game.Player.Character, sceneanim, "anim@scripted@submarine@ig28_submarine_turret_control@male@", "enter", 1f, -1f, 3341, 16, 1148846080, 0);
                                        GTA.Native.Function.Call(GTA.Native.Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Chair, sceneanim, "enter_chair", "anim@scripted@submarine@ig28_submarine_turret_control@male@", 1.0f, -1f, 0, 1148846080);
                                        
                                        // The script blocks until the enter animation reaches
                                        // phase 0.999.
                                        while (GTA.Native.Function.Call<float>(GTA.Native.Hash.GET_SYNCHRONIZED_SCENE_PHASE, sceneanim) < 0.999f) { GTA.Script.Wait(0); }

                                        // The activation bar is drawn by a timer bar pool that
                                        // exists only for the length of this sequence.
                                        var Timerbarpool = new TimerbarPool();

                                        var b = new ProgressBarTimerbar("ACTIVATING", System.Drawing.Color.FromArgb(240, 240, 240), 0.0f, GTA.UI.Font.ChaletLondon);
                                        Timerbarpool.Add(b);

                                        // A new scene plays the idle animations and is set to
                                        // loop, so the player stays seated while the bar fills.
                                        sceneanim = GTA.Native.Function.Call<int>(GTA.Native.Hash.CREATE_SYNCHRONIZED_SCENE, 1559.421f, 381.4f, -50.105f, 0f, 0f, 0f, 2);

                                        GTA.Native.Function.Call(GTA.Native.Hash.TASK_SYNCHRONIZED_SCENE, GTA.Game.Player.Character, sceneanim, "anim@scripted@submarine@ig28_submarine_turret_control@male@", "idle_a", 1f, -1f, 3341, 16, 1148846080, 0);
                                        GTA.Native.Function.Call(GTA.Native.Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Chair, sceneanim, "idle_a_chair", "anim@scripted@submarine@ig28_submarine_turret_control@male@", 1.0f, -1f, 0, 1148846080);
                                        
                                        Streamings.SetSyncSceneLooped(sceneanim);

                                        // The bar gains 0.001 times SceneRate each frame. At a
                                        // rate of 1 it needs about 1000 frames to fill, roughly
                                        // 16.7 seconds at 60 fps. It turns green once the progress
                                        // passes 0.8, after about 800 frames.
                                        var SceneRate = 1.0f;
                                        while (b.Progress < 1.0f)
                                        {
                                            Timerbarpool.Draw();
                                            b.Progress += ((0.001f * SceneRate));
                                            if (b.Progress > .8f)
                                            {
                                                b.BarColor = System.Drawing.Color.FromArgb(114, 204, 114);
                                            }                        
                                            GTA.Script.Wait(0);
                                        }

                                        // The full bar stays on screen for another 2000 ms before
                                        // the pool is disposed of.
                                        var EndTime = GTA.Game.GameTime + 2000;
                                        while (GTA.Game.GameTime < EndTime)
                                        {
                                            Timerbarpool.Draw();
                                            GTA.Script.Wait(0);
                                        }

                                        Timerbarpool.Dispose();
                                        Timerbarpool = null;
                                        b = null;

                                        // The computer scene also animates the console. It runs
                                        // for a fixed 2000 ms wait rather than waiting on the
                                        // scene phase.
                                        sceneanim = GTA.Native.Function.Call<int>(GTA.Native.Hash.CREATE_SYNCHRONIZED_SCENE, 1559.421f, 381.4f, -50.105f, 0f, 0f, 0f, 2);

                                        GTA.Native.Function.Call(GTA.Native.Hash.TASK_SYNCHRONIZED_SCENE, GTA.Game.Player.Character, sceneanim, "anim@scripted@submarine@ig28_submarine_turret_control@male@", "computer_enter", 1f, -1f, 3341, 16, 1148846080, 0);
                                        GTA.Native.Function.Call(GTA.Native.Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Chair, sceneanim, "computer_enter_chair", "anim@scripted@submarine@ig28_submarine_turret_control@male@", 1.0f, -1f, 0, 1148846080);
                                        GTA.Native.Function.Call(GTA.Native.Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, ControlConsole, sceneanim, "computer_enter_console", "anim@scripted@submarine@ig28_submarine_turret_control@male@", 1.0f, -1f, 0, 1148846080);

                                        GTA.Script.Wait(2000);
                                        
                                        // The dictionary is removed and the scene disposed before
                                        // the fade. sceneanim is set back to 0.
                                        Streamings.RemoveAnimDict("anim@scripted@submarine@ig28_submarine_turret_control@male@");
                                        Streamings._DisposeSynchronizedScene(sceneanim); sceneanim = 0;

                                        GTA.Script.Wait(1000);
                                        GTA.UI.Screen.FadeOut(250); GTA.Script.Wait(250);

                                        // The sub is moved back to KosatkaSpawn, its spawn point,
                                        // before the player is seated in it.
                                        Kosatka.Position = KosatkaSpawn.Position;
                                        // The Kosatka takes KosatkaSpawn's heading as well as its
                                        // position, and then the player is put in the driver seat.
                                        Kosatka.Heading = KosatkaSpawn.Heading;
                                        GTA.Game.Player.Character.SetIntoVehicle(Kosatka, GTA.VehicleSeat.Driver);

                                        GTA.Script.Wait(1000);
                                        GTA.UI.Screen.FadeIn(250);

                                        // The help text stays up for 15000 ms and explains that
                                        // the sub only moves forward. This matches the controls
                                        // disabled in stage 5.
                                        GTA.UI.Screen.ShowHelpText("The navigation systems were disabled (duh) so Yeti's submarine can only move in one direction. Hold ~INPUT_VEH_ACCELERATE~ to propel it forward.", 15000, true, false);

                                        // The depth alarm is attached to the Kosatka. It is
                                        // stopped and released once the sub reaches the beach.
                                        DepthAlarmSoundID = LanviTec.Audios.Audios.GetSoundID();
                                        GTA.Native.Function.Call(GTA.Native.Hash.PLAY_SOUND_FROM_ENTITY, DepthAlarmSoundID, "Depth_Alarm_Loop", Kosatka, "Submarine_Robbery_Finale_Sounds", 0, 0);

                                        MissionIndex = 5;
                                    }
                                }
                            }

                            #endregion ------------------------------------------------------------------------------------
                        }

                        #endregion ------------------------------------------------------------------------------------------------------
                        break;
                    }
                #endregion - -----------------------------------------------------------------------------------------------------------------------------------

                #region - [Get to the Beach] ----------------------------------------------------------------------------------------------------------------

                // Stage 5 keeps the player in the Kosatka's driver seat with a set of controls
                // disabled until the sub is within 200 units of the beach point. It then plays the
                // cutscene and moves the player back into the sub.
                case 5:
                    {
                        if (BeachSubBlip == null)
                        {
                            BeachSubBlip = GTA.World.CreateBlip(BeachSubPosition);
                        }
                        else
                        {
                            BeachSubBlip.Sprite = GTA.BlipSprite.Standard;
                            BeachSubBlip.Color = GTA.BlipColor.Yellow;
                            ShowSubtitle("Crash Yeti's submarine on the ~y~beach.", 2500);

                            // The controls have to be disabled again on every frame of this stage,
                            // since each disable lasts only one frame.
                            DisableKosatkaControls();

                            // If the player is out of the sub, they are put back in the driver
                            // seat. Otherwise the distance check runs.
                            if (GTA.Game.Player.Character.IsInVehicle(Kosatka) == false)
                            {
                                GTA.Game.Player.Character.SetIntoVehicle(Kosatka, GTA.VehicleSeat.Driver);
                            }
                            else
                            {
                                // Reaching within 200 units of BeachSubPosition counts as beaching the sub.
                                if (Kosatka.Position.DistanceTo(BeachSubPosition) < 200f)
                                {
                                    BeachSubBlip?.Delete(); BeachSubBlip = null;

                                    GTA.Native.Function.Call(GTA.Native.Hash.STOP_SOUND, DepthAlarmSoundID);
                                    GTA.Native.Function.Call(GTA.Native.Hash.RELEASE_SOUND_ID, DepthAlarmSoundID); DepthAlarmSoundID = 0;

                                    // The script waits for the cutscene to start, then hides the
                                    // Kosatka on every frame while it plays.
                                    Cutscenes.LoadCutscene("xm4_rob_sub_mcs1");
                                    Cutscenes.StartCutscene();
                                    while (!GTA.Game.IsCutsceneActive) { GTA.Script.Wait(0); }
                                    while (GTA.Game.IsCutsceneActive) { Kosatka.IsVisible = false; GTA.Script.Wait(0); }

                                    GTA.UI.Screen.FadeOut(250); 
                                    GTA.Script.Wait(250);

                                    // The Kosatka is shown again, moved to a fixed beach position,
                                    // frozen and locked so it cannot be entered. The player is
                                    // also made to leave it.
                                    Kosatka.IsVisible = true;
                                    Kosatka.Position = new GTA.Math.Vector3(-496.328f, 6443.229f, 1.642f); 
                                    Kosatka.IsPositionFrozen = true;
                                    Kosatka.LockStatus = GTA.VehicleLockStatus.CannotEnter;
                                    if (GTA.Game.Player.Character.IsInVehicle(Kosatka))
                                    {
                                        GTA.Game.Player.Character.Task.LeaveVehicle(GTA.LeaveVehicleFlags.None);
                                    }

                                    // The player is put back at the chair inside the sub by
                                    // playing the base and then exit turret-control animations at
                                    // the same scene origin as stage 4. The screen fades in
                                    // between the two.
                                    Streamings.RequestAnimDict("anim@scripted@submarine@ig28_submarine_turret_control@male@", 5000);
                                    sceneanim = GTA.Native.Function.Call<int>(GTA.Native.Hash.CREATE_SYNCHRONIZED_SCENE, 1559.421f, 381.4f, -50.105f, 0f, 0f, 0f, 2);

                                    GTA.Native.Function.Call(GTA.Native.Hash.TASK_SYNCHRONIZED_SCENE, GTA.Game.Player.Character, sceneanim, "anim@scripted@submarine@ig28_submarine_turret_control@male@", "base", 1.0f, -1f, 3341, 16, 1148846080, 0);
                                    GTA.Native.Function.Call(GTA.Native.Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Chair, sceneanim, "base_chair", "anim@scripted@submarine@ig28_submarine_turret_control@male@", 1.0f, -1f, 0, 1148846080);

                                    GTA.Script.Wait(1000);
                                    GTA.UI.Screen.FadeIn(250); GTA.Script.Wait(250);

                                    sceneanim = GTA.Native.Function.Call<int>(GTA.Native.Hash.CREATE_SYNCHRONIZED_SCENE, 1559.421f, 381.4f, -50.105f, 0f, 0f, 0f, 2);

                                    GTA.Native.Function.Call(GTA.Native.Hash.TASK_SYNCHRONIZED_SCENE, GTA.Game.Player.Character, sceneanim, "anim@scripted@submarine@ig28_submarine_turret_control@male@", "exit", 1.0f, -1f, 3341, 16, 1148846080, 0);
                                    GTA.Native.Function.Call(GTA.Native.Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Chair, sceneanim, "exit_chair", "anim@scripted@submarine@ig28_submarine_turret_control@male@", 1.0f, -1f, 0, 1148846080);
                                    
                                    // The script blocks until the exit animation reaches phase
                                    // 0.999. The dictionary is removed afterwards, but sceneanim
                                    // still holds the exit scene's handle.
                                    while (GTA.Native.Function.Call<float>(GTA.Native.Hash.GET_SYNCHRONIZED_SCENE_PHASE, sceneanim) < 0.999f) { GTA.Script.Wait(0); }

                                    Streamings.RemoveAnimDict("anim@scripted@submarine@ig28_submarine_turret_control@male@");

                                    Chair.IsPositionFrozen = true;

                                    GTA.Game.Player.Character.Task.ClearAll();
                                    // The vehicle is reset to its spawn point and unlocked so the
                                    // player can enter it in stage 6. It was set invincible in
                                    // stage 2.
                                    YetisPersonalVehicle.Position = YetisVehicleSpawn.Position;
                                    YetisPersonalVehicle.Heading = YetisVehicleSpawn.Heading;
                                    YetisPersonalVehicle.LockStatus = GTA.VehicleLockStatus.Unlocked;

                                    GTA.Native.Function.Call(GTA.Native.Hash.STOP_SCRIPTED_CONVERSATION);
                                    GTA.Native.Function.Call(GTA.Native.Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                                    GTA.Native.Function.Call(GTA.Native.Hash.ADD_PED_TO_CONVERSATION, 0, (GTA.Entity)GTA.Game.Player.Character, "lsh24josh");
                                    GTA.Native.Function.Call(GTA.Native.Hash.ADD_LINE_TO_CONVERSATION, 0, "yrsf_aaac", "lsh24josh", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    GTA.Native.Function.Call(GTA.Native.Hash.START_SCRIPT_CONVERSATION, 0, 0);

                                    MissionIndex = 6;
                                }
                            }
                        }

                        break;
                    }

                #endregion - -------------------------------------------------------------------------------------------------------------------------------

                #region - [Yeti's Car] ----------------------------------------------------------------------------------------------------------------------

                // Stage 6 waits for the player to sit in the vehicle and press Attack. It then
                // plays the lift exit scene and moves the vehicle to the beach.
                case 6:
                    {
                        ShowSubtitle("Steal the Yeti's ~b~" + YetisPersonalVehicle.LocalizedName, 2500);
                        if (GTA.Game.Player.Character.IsInVehicle(YetisPersonalVehicle))
                        {
                            GTA.UI.Screen.ShowHelpTextThisFrame("Press ~INPUT_ATTACK~ to leave the submarine.");

                            if (GTA.Game.IsControlJustPressed(GTA.Control.Attack))
                            {
                                // Any halt still applied to the vehicle is released before it is
                                // repositioned for the lift scene.
                                if (YetisPersonalVehicle.IsBeingBroughtToHalt)
                                {
                                    YetisPersonalVehicle.StopBringingToHalt();
                                }

                                YetisPersonalVehicle.Position = YetisVehicleSpawn.Position;
                                YetisPersonalVehicle.Heading = YetisVehicleSpawn.Heading;

                                Streamings.RequestAnimDict("anim@scripted@submarine@vehicle_trans@helipad", 5000);

                                // The lift platform and both lift doors are looked up by model
                                // within 5 units of fixed points. A result of 0 means the object
                                // was not found, and each animation plays only on the objects that
                                // were found.
                                int platformID = GTA.Native.Function.Call<int>(GTA.Native.Hash.GET_CLOSEST_OBJECT_OF_TYPE, 1561.562f, 412.5084f, -50.66686f, 5.0f, joaat("h4_prop_sub_lift_platfom"), 0, 0, 0);
                                int lDoorID = GTA.Native.Function.Call<int>(GTA.Native.Hash.GET_CLOSEST_OBJECT_OF_TYPE, 1561.5829f, 412.508f, -47.3105f, 5.0f, joaat("h4_int_sub_lift_doors_l"), 0, 0, 0);
                                int rDoorID = GTA.Native.Function.Call<int>(GTA.Native.Hash.GET_CLOSEST_OBJECT_OF_TYPE, 1561.5829f, 412.508f, -47.3105f, 5.0f, joaat("h4_int_sub_lift_doors_r"), 0, 0, 0);

                                DefaultAnimatedCamera = GTA.Native.Function.Call<GTA.Camera>(GTA.Native.Hash.CREATE_CAM, "DEFAULT_ANIMATED_CAMERA", 0);

                                sceneanim = GTA.Native.Function.Call<int>(GTA.Native.Hash.CREATE_SYNCHRONIZED_SCENE, 1559.509f, 410.52f, -50.666f, 0f, 0f, 0f, 3);

                                if(platformID != 0) { GTA.Native.Function.Call(GTA.Native.Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, platformID, sceneanim, "exit_platform", "anim@scripted@submarine@vehicle_trans@helipad", 1000f, -1000f, 0, 1000f); }
                                if(lDoorID != 0) { GTA.Native.Function.Call(GTA.Native.Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, lDoorID, sceneanim, "exit_l_door", "anim@scripted@submarine@vehicle_trans@helipad", 1000f, -1000f, 0, 1000f); }
                                if(rDoorID != 0) { GTA.Native.Function.Call(GTA.Native.Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, rDoorID, sceneanim, "exit_r_door", "anim@scripted@submarine@vehicle_trans@helipad", 1000f, -1000f, 0, 1000f); }
                                GTA.Native.Function.Call(GTA.Native.Hash.PLAY_SYNCHRONIZED_CAM_ANIM, DefaultAnimatedCamera, sceneanim, "exit_cam", "anim@scripted@submarine@vehicle_trans@helipad", 1000f, -1000f, 0, 1000f);

                                GTA.World.RenderingCamera = DefaultAnimatedCamera;
                                GTA.Native.Function.Call(GTA.Native.Hash.SET_SYNCHRONIZED_SCENE_PHASE, sceneanim, 0f);

                                // The script waits only until phase 0.8 before fading out, with
                                // vehicle exit disabled each frame. The rest of the scene plays
                                // under the fade.
                                while (GTA.Native.Function.Call<float>(GTA.Native.Hash.GET_SYNCHRONIZED_SCENE_PHASE, sceneanim) < 0.8f) { GTA.Game.DisableControlThisFrame(GTA.Control.VehicleExit); GTA.Script.Wait(0); }
                                GTA.UI.Screen.FadeOut(250); GTA.Script.Wait(250);

                                Streamings.RemoveAnimDict("anim@scripted@submarine@vehicle_trans@helipad");
                                // The dictionary is removed and the scene passed to
                                // TakeOwnershipOfSynchronizedScene. The scene camera is then
                                // deleted and the view restored.
                                Streamings.TakeOwnershipOfSynchronizedScene(sceneanim);

                                DefaultAnimatedCamera?.Delete(); DefaultAnimatedCamera = null;
                                GTA.World.RenderingCamera = null;

                                if (GTA.Game.Player.Character.IsInVehicle(YetisPersonalVehicle) == false)
                                {
                                    GTA.Game.Player.Character.SetIntoVehicle(YetisPersonalVehicle, GTA.VehicleSeat.Driver);
                                }
                                // The vehicle is placed at the beached Kosatka's x and y at z
                                // 16.5, about 14.9 units above the Kosatka's z of 1.642.
                                YetisPersonalVehicle.Position = new GTA.Math.Vector3(-496.328f, 6443.229f, 16.5f);

                                GTA.Script.Wait(2000); GTA.UI.Screen.FadeIn(250);


                                GTA.Native.Function.Call(GTA.Native.Hash.STOP_SCRIPTED_CONVERSATION);
                                GTA.Native.Function.Call(GTA.Native.Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                                GTA.Native.Function.Call(GTA.Native.Hash.ADD_PED_TO_CONVERSATION, 0, (GTA.Entity)GTA.Game.Player.Character, "lsh24josh");
                                GTA.Native.Function.Call(GTA.Native.Hash.ADD_LINE_TO_CONVERSATION, 0, "yrsf_aaad", "lsh24josh", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                GTA.Native.Function.Call(GTA.Native.Hash.START_SCRIPT_CONVERSATION, 0, 0);

                                MissionIndex = 7;
                            }
                        }

                        break;
                    }

                #endregion - -------------------------------------------------------------------------------------------------------------------------------

                #region - [To the Gooch Garage] -------------------------------------------------------------------------------------------------------------

                // Stage 7 guides the vehicle to the garage. The blip and its route show only while
                // the player is inside the vehicle.
                case 7:
                    {
                        if (GoochGarageBlip == null)
                        {
                            GoochGarageBlip = GTA.World.CreateBlip(GoochGaragePosition);
                        }
                        else
                        {
                            GoochGarageBlip.Sprite = GTA.BlipSprite.Garage;
                            GoochGarageBlip.Color = GTA.BlipColor.Yellow;
                            GoochGarageBlip.Name = "The Gooch Garage";

                            if (GTA.Game.Player.Character.IsInVehicle(YetisPersonalVehicle) == true)
                            {
                                GoochGarageBlip.Alpha = 255;
                                if(GoochGarageBlip.ShowRoute == false) { GoochGarageBlip.ShowRoute = true; }

                                // A corona marks the garage once the vehicle is within 200 units.
                                // Delivery triggers within 10 units.
                                if(YetisPersonalVehicle.Position.DistanceTo(GoochGaragePosition) < 200f) { DrawCorona(GoochGaragePosition, new GTA.Math.Vector3(0.5f, 0.5f, 1f)); }

                                if (YetisPersonalVehicle.Position.DistanceTo(GoochGaragePosition) < 10.0f)
                                {
                                    GoochGarageBlip?.Delete(); GoochGarageBlip = null;

                                    _scaleform = new MidsizedShard();

                                    // Both rewards are random within ranges scaled by
                                    // GoochMultiplier and cast to int. For example, a multiplier
                                    // of 1.5 gives a bank range of 375000 to 750000 and an RP
                                    // range of 7500 to 15000.
                                    var bank = GTA.Native.Function.Call<int>(GTA.Native.Hash.GET_RANDOM_INT_IN_RANGE, (int)(250000f * GlobalStats.GoochMultiplier), (int)(500000f * GlobalStats.GoochMultiplier));
                                    var score = GTA.Native.Function.Call<int>(GTA.Native.Hash.GET_RANDOM_INT_IN_RANGE, (int)(5000f * GlobalStats.GoochMultiplier), (int)(10000f * GlobalStats.GoochMultiplier));

                                    // The bank and RP are credited before the result shard is
                                    // shown.
                                    GlobalScriptController.ProgressionHandler.AddBank(bank);
                                    GlobalScriptController.ProgressionHandler.AddRP(score);

                                    _scaleform = new MidsizedShard();
                                    _scaleform?.ShardIn(
                                        "RAID FINALE PASSED",
                                        "You earned LSH$" + bank + " and " + score + " XP.", 18, 0.5f, 0);
                                    _scaleform = null;

                                    // CleanUp tears the mission down. The saved Progress in
                                    // section TheGoochEnterprises is then set to 0, and
                                    // GlobalStats mirrors the same value.
                                    CleanUp();

                                    var settingsSet = GTA.ScriptSettings.Load(GlobalStats.SaveDataPath);
                                    settingsSet.SetValue("TheGoochEnterprises", "Progress", 0);
                                    settingsSet.Save();
                                    GlobalStats.GoochEnterprisesProgress = 0;
                                    // The break leaves the switch, so the delivery subtitle below
                                    // is not shown on the frame the mission completes.
                                    break;
                                }

                                ShowSubtitle("Deliver the Yeti's ~b~" + YetisPersonalVehicle.LocalizedName + " ~w~to ~y~The Gooch Garage.", 2500);
                            }
                            else 
                            {
                                // While the player is outside the vehicle, the garage blip is
                                // hidden and its route turned off.
                                GoochGarageBlip.Alpha = 0;
                                if (GoochGarageBlip.ShowRoute == true) { GoochGarageBlip.ShowRoute = false; }

                                ShowSubtitle("Enter the Yeti's ~b~" + YetisPersonalVehicle.LocalizedName + ".", 2500); 
                            }
                        }

                        break;
                    }
                #endregion - -------------------------------------------------------------------------------------------------------------------------------

                // Any MissionIndex outside 0 to 7 does nothing on this tick.
                default: return;
            }
        }
    }
}
