/*
 * Runs a deposit-box drilling minigame as a state machine that Update advances once per frame.
 * Index selects the phase. In phase 0 it spawns the wall, box and door props, waits for the player
 * to press the context control near them, then plays the intro. In phase 1 it runs the drilling
 * loop and feeds Speed, Hole, Position and Temp into the scaleform, and -1 marks the finished
 * state. Several steps block inside Update with Script.Wait until a task or synchronized scene
 * finishes, so one call can span many frames. CompleteCleanUp tears down props, cameras, effects
 * and sound and resets the counters so the next Update starts again from phase 0.
 */
using LanviTec.Core;
using LanviTec.Entity;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using System;

namespace LosSantosHeists.TheFleecaJob
{
    public class FleecaDrilling
    {
        /// <summary>
        /// <para>Index of the main progress.</para>
        /// </summary>
        public int Index = 0;
        /// <summary>
        /// Handle of the latest synchronized scene. Each animation step creates a new scene and
        /// overwrites it, and the phase-wait loops poll whichever handle is current.
        /// </summary>
        public int sceneanim = 0;
        /// <summary>
        /// SoundID is fetched anew on each attack press and is stopped and released when drilling
        /// stops, jams or finishes. Effect holds the looped debris particle started on the drill
        /// and is stopped in the same places.
        /// </summary>
        public int SoundID = 0, Effect = 0;
        public Vector3 AnimEnterPositon = Vector3.Zero;

        /// <summary>
        /// The wall, box and door are frozen scenery spawned in phase 0, and the door's position is
        /// the origin of every synchronized scene. Bag and Drill are created at the player's
        /// position during the intro, driven by the scenes, and deleted by the outro or
        /// CompleteCleanUp.
        /// </summary>
        public Prop DepositBoxWall = null, DepositBox = null, DepositBoxDoor = null, Bag = null, Drill = null;
        /// <summary>
        /// The animated camera follows the camera track of the intro and outro scenes; the scripted
        /// camera is the fixed, hand-shaken view used during the drilling loop.
        /// </summary>
        public Camera DefaultAnimatedCamera = null, DefaultScriptedCamera = null;

        /// <summary>
        /// <para>Gets/Sets stat of drill COMPLETION.</para>
        /// </summary>
        public float Position { get; set; } = 0;
        /// <summary>
        /// <para>Gets/Sets speed of the drill.</para>
        /// </summary>
        public float Speed { get; set; } = 0;
        /// <summary>
        /// Drill progress: set to 0.1 when the loop starts and grown by 0.0004 per frame while
        /// drilling and pushing up. It is checked against the three break thresholds and the
        /// 0.782508 finish.
        /// </summary>
        public float Hole { get; set; } = 0;
        /// <summary>
        /// Heat: rises 0.002 per frame while drilling and pushing up and falls 0.004 per frame
        /// while not drilling, with a floor of 0. Above 0.5 the drill jams and the value is zeroed.
        /// </summary>
        public float Temp { get; set; } = 0;
        /// <summary>
        /// Counts the break thresholds Hole has passed (0 to 3). It is set to 4 at the finish so
        /// the first switch in Update matches no case.
        /// </summary>
        public int Stage { get; set; } = 0;
        /// <summary>
        /// Held state of the push-up control, tracked from just-pressed and just-released events
        /// rather than polled each frame.
        /// </summary>
        public bool IsMovingUp { get; set; } = false;
        /// <summary>
        /// True from an attack press until its release, an overheat or the finish.
        /// </summary>
        public bool IsDrilling { get; set; } = false;
        /// <summary>
        /// Created at the end of the intro and drawn with fresh stats every frame in phase 1;
        /// disposed at the finish or in CompleteCleanUp.
        /// </summary>
        public FleecaDrillingScaleform Scaleform = null;

        /// <summary>
        /// For each of the three props, retries creation every frame while its field is null, then
        /// freezes it in place. Because creation only runs for null fields, phase 0 can call this
        /// every tick and only the first call spawns anything.
        /// </summary>
        public void SpawnNeededMissionProps()
        {
            while (DepositBoxWall == null)
            {
                DepositBoxWall = World.CreatePropNoOffset(EntityBase.RequestModel("hei_prop_heist_safedeposit"), new Vector3(-2952.311f, 484.3046f, 15.9174f), new Vector3(0, 0, -92.1395f), false);
                Script.Wait(0);
            }
            DepositBoxWall.IsPositionFrozen = true;
            while (DepositBox == null)
            {
                DepositBox = World.CreatePropNoOffset(EntityBase.RequestModel("hei_prop_heist_deposit_box"), new Vector3(-2952.311f, 484.6703f, 15.8337f), new Vector3(0, 0, -91.5319f), false);
                Script.Wait(0);
            }
            DepositBox.IsPositionFrozen = true;
            while (DepositBoxDoor == null)
            {
                DepositBoxDoor = World.CreatePropNoOffset(EntityBase.RequestModel("hei_prop_heist_safedepdoor"), new Vector3(-2952.47f, 484.8182f, 15.907f), new Vector3(0, 0, -92.8121f), false);
                Script.Wait(0);
            }
            DepositBoxDoor.IsPositionFrozen = true;
        }

        /// <summary>
        /// Cleans up everything and returns it to its original state.
        /// </summary>
        public void CompleteCleanUp()
        {
            Scaleform?.Dispose();
            Scaleform = null;
            // The looped effect is stopped only if its handle still refers to a live effect, so a
            // handle already stopped on release or jam is not stopped again.
            if (Function.Call<bool>(Hash.DOES_PARTICLE_FX_LOOPED_EXIST, Effect))
            {
                Function.Call(Hash.STOP_PARTICLE_FX_LOOPED, Effect);
            }
            if (Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, "fm_mission_controler"))
            {
                Function.Call(Hash.REMOVE_NAMED_PTFX_ASSET, "fm_mission_controler");
            }
            Audio.StopSound(SoundID); Audio.ReleaseSound(SoundID);
            Streamings.RemoveAnimDict("anim@heists@fleeca_bank@drilling");
            DepositBoxWall?.Delete(); DepositBoxWall?.MarkAsNoLongerNeeded(); DepositBoxWall = null;
            DepositBox?.Delete(); DepositBox?.MarkAsNoLongerNeeded(); DepositBox = null;
            DepositBoxDoor?.Delete(); DepositBoxDoor?.MarkAsNoLongerNeeded(); DepositBoxDoor = null;
            Bag?.Delete(); Bag?.MarkAsNoLongerNeeded(); Bag = null;
            Drill?.Delete(); Drill?.MarkAsNoLongerNeeded(); Drill = null;
            // Returning RenderingCamera to null hands the view back to the gameplay camera before
            // the animated camera is deleted, and the HUD and radar hidden by the intro are shown
            // again.
            World.RenderingCamera = null;
            HudHandler.DisplayHUD = true; HudHandler.DisplayRadar = true;
            DefaultAnimatedCamera?.Delete(); DefaultAnimatedCamera = null;
            // Clearing the player's tasks breaks out of any looping synchronized scene the player
            // was left in.
            Game.Player.Character.Task.ClearAll();
            IsDrilling = false; IsMovingUp = false;
            // With Index back at 0, the next Update respawns the props through
            // SpawnNeededMissionProps and waits for the player again.
            Speed = 0; Position = 0; Hole = 0; Temp = 0; Stage = 0; Index = 0;
        }

        /// <summary>
        /// The first switch plays a break sound as Hole crosses each stage threshold, and the
        /// second runs the current phase. The unsafe modifier is needed because the sequence-task
        /// natives take the address of a local.
        /// </summary>
        public unsafe void Update()
        {
            // Each threshold raises Stage by one per call, and Hole grows by only 0.0004 per
            // frame, so it passes at most one threshold per call. For example, from 0.1 Hole
            // reaches 0.328497 after (0.328497 - 0.1) / 0.0004 ≈ 572 frames of drilling, which
            // plays the first break sound and sets Stage to 1.
            switch (Stage)
            {
                case 0:
                    if (Hole >= 0.328497f)
                    {
                        Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Drill_Pin_Break", "DLC_HEIST_FLEECA_SOUNDSET", true);
                        Stage++;
                    }
                    break;
                case 1:
                    if (Hole >= 0.475490f)
                    {
                        Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Drill_Pin_Break", "DLC_HEIST_FLEECA_SOUNDSET", true);
                        Stage++;
                    }
                    break;
                case 2:
                    if (Hole >= 0.629500f)
                    {
                        Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Drill_Pin_Break", "DLC_HEIST_FLEECA_SOUNDSET", true);
                        Stage++;
                    }
                    break;
                // Stage 3, and the 4 set at the finish, land here, so no more break sounds play.
                default:
                    break;
            }
            switch (Index)
            {
                case 0:
                    #region CASE_0:

                    // Called on every tick of phase 0; after the first call it only re-freezes the
                    // existing props.
                    SpawnNeededMissionProps();

                    #region entering box position

                    // The distance is measured to the wall prop's spawn point. Farther than 1.5
                    // units, the case breaks and nothing else in phase 0 runs this tick.
                    if (Game.Player.Character.Position.DistanceTo(new Vector3(-2952.311f, 484.3046f, 15.9174f)) < 1.5)
                    {
                        Screen.ShowHelpTextThisFrame("Press ~INPUT_CONTEXT~ to start drilling.");
                    }
                    else
                    {
                        break;
                    }

                    #endregion entering box position

                    // Only a fresh press of the context control starts the sequence; holding it
                    // down does nothing more.
                    if (!Game.IsControlJustPressed(Control.Context))
                    {
                        break;
                    }

                    // Loads the drilling animation dictionary that every scene below uses; the
                    // outro and CompleteCleanUp remove it again.
                    Streamings.RequestAnimDict("anim@heists@fleeca_bank@drilling", 5000);
                    // Both offsets are computed for the intro clip from the same origin (the door
                    // position) and the same -90 yaw that the synchronized scenes use below, so
                    // the slide ends where the intro animation begins.
                    var startPos = Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_POSITION, "anim@heists@fleeca_bank@drilling", "intro", DepositBoxDoor.Position.X, DepositBoxDoor.Position.Y, DepositBoxDoor.Position.Z, 0.0f, 0.0f, -90f, 0, 2);
                    var startRot = Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_ROTATION, "anim@heists@fleeca_bank@drilling", "intro", DepositBoxDoor.Position.X, DepositBoxDoor.Position.Y, DepositBoxDoor.Position.Z, 0.0f, 0.0f, -90f, 0, 2);
                    // Tasks given to ped 0 between OPEN_SEQUENCE_TASK and CLOSE_SEQUENCE_TASK are
                    // recorded into the sequence instead of running at once. The sequence is then
                    // handed to the player and the local handle is cleared.
                    var seq = 0;
                    Function.Call(Hash.OPEN_SEQUENCE_TASK, &seq);
                    {
                        Function.Call(Hash.TASK_PED_SLIDE_TO_COORD, 0, startPos.X, startPos.Y, startPos.Z, startRot.Z, 0.75f);
                    }
                    Function.Call(Hash.CLOSE_SEQUENCE_TASK, seq); Function.Call(Hash.TASK_PERFORM_SEQUENCE, Game.Player.Character.Handle, seq);
                    Function.Call(Hash.CLEAR_SEQUENCE_TASK, &seq);

                    // The half-second pause gives the sequence time to start before polling.
                    // GET_SEQUENCE_PROGRESS returns -1 when no sequence is running, so the loop
                    // waits until the slide has ended.
                    Script.Wait(500);
                    while (Function.Call<int>(Hash.GET_SEQUENCE_PROGRESS, Game.Player.Character.Handle) != -1)
                    {
                        Script.Wait(0);
                    }

                    // The player's duffel is removed while the separate bag prop stands in for it
                    // in the scenes; the outro adds the duffel back.
                    DuffelBags.DeleteDuffel();

                    Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "DLC_MPHEIST/HEIST_FLEECA_DRILL");
                    Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "DLC_MPHEIST/HEIST_FLEECA_DRILL_2");
                    Function.Call(Hash.REQUEST_SCRIPT_AUDIO_BANK, "DLC_MPHEIST/HEIST_FLEECA_DRILL");
                    Function.Call(Hash.REQUEST_SCRIPT_AUDIO_BANK, "DLC_MPHEIST/HEIST_FLEECA_DRILL_2");

                    #region create mis props

                    // Bag
                    while (Bag == null)
                    {
                        // Both the bag and the drill retry every frame until creation succeeds.
                        // They are placed at the player only as a starting point before the scenes
                        // drive them.
                        Bag = World.CreateProp(EntityBase.RequestModel("hei_p_m_bag_var22_arm_s"), Game.Player.Character.Position, false, false);
                        Script.Wait(0);
                    }

                    // Drill
                    while (Drill == null)
                    {
                        Drill = World.CreateProp(EntityBase.RequestModel("hei_prop_heist_drilL"), Game.Player.Character.Position, false, false);
                        Script.Wait(0);
                    }

                    #endregion create mis props

                    #region cameras

                    DefaultAnimatedCamera = Function.Call<Camera>(Hash.CREATE_CAM, "DEFAULT_ANIMATED_CAMERA", false);

                    #endregion cameras

                    Function.Call(Hash.ATTACH_ENTITY_TO_ENTITY, Drill, Game.Player.Character, Function.Call<int>(Hash.GET_PED_BONE_INDEX, Game.Player.Character, 28422), 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, false, false, false, false, 0, true);
                    // The intro scene plays the player, bag, drill and camera together from the
                    // door's position at -90 yaw. Every later scene reuses this origin so the
                    // clips line up.
                    sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, DepositBoxDoor.Position.X, DepositBoxDoor.Position.Y, DepositBoxDoor.Position.Z, 0f, 0f, -90f);
                    Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim, "anim@heists@fleeca_bank@drilling", "intro", 1.0f, -1f, 3341, 16, 1148846080, 0);
                    Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Bag, sceneanim, "bag_intro", "anim@heists@fleeca_bank@drilling", 1.0f, -1f, 0, 1148846080);
                    Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Drill, sceneanim, "intro_drill_bit", "anim@heists@fleeca_bank@drilling", 1.0f, -1f, 0, 1148846080);
                    Function.Call(Hash.PLAY_SYNCHRONIZED_CAM_ANIM, DefaultAnimatedCamera, sceneanim, "intro_cam", "anim@heists@fleeca_bank@drilling", 1.0f, -1f, 0, 1148846080);

                    #region destroy gameplay

                    World.RenderingCamera = DefaultAnimatedCamera;
                    // The HUD and radar stay hidden until the outro or CompleteCleanUp turns them
                    // back on.
                    HudHandler.DisplayHUD = false; HudHandler.DisplayRadar = false;

                    #endregion destroy gameplay

                    // Blocks Update until the intro scene reaches phase 0.999. The game keeps
                    // running through Script.Wait(0), but no other phase logic runs in the
                    // meantime.
                    while (Streamings.GetSyncScenePhase(sceneanim) < 0.999f)
                    {
                        Script.Wait(0);
                    }
                    #region anim
                    // A new looped idle scene replaces the intro, and the player stays in it until
                    // the first attack press.
                    sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, DepositBoxDoor.Position.X, DepositBoxDoor.Position.Y, DepositBoxDoor.Position.Z, 0f, 0f, -90f);
                    Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim, "anim@heists@fleeca_bank@drilling", "drill_straight_idle", 1.0f, -1f, 3341, 16, 1148846080, 0);
                    Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Bag, sceneanim, "bag_drill_straight_idle", "anim@heists@fleeca_bank@drilling", 1.0f, -1f, 0, 1148846080);
                    Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Drill, sceneanim, "drill_straight_idle_drill_bit", "anim@heists@fleeca_bank@drilling", 1.0f, -1f, 0, 1148846080);
                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_LOOPED, sceneanim, true);
                    #endregion
                    #region cameras

                    // The fixed drilling view is given hand shake and made the rendering camera
                    // before the intro camera is deleted, so rendering never points at a deleted
                    // camera.
                    DefaultScriptedCamera = World.CreateCamera(new Vector3(-2953.900f, 483.6900f, 16f), new Vector3(0, 0, 308f), 40.00f);
                    DefaultScriptedCamera.Shake(CameraShake.Hand, 0.5f); World.RenderingCamera = DefaultScriptedCamera;
                    DefaultAnimatedCamera?.Delete(); DefaultAnimatedCamera = null;
                    #endregion
                    #region cams setup
                    // A new scaleform is created and requested each time the intro completes.
                    Scaleform = new FleecaDrillingScaleform();
                    Scaleform.Request();
                    #endregion

                    // Position starts at -1, matching the not-pushing value the loop writes each
                    // frame. Hole starts at 0.1, so progress counts from there.
                    Position = -1; Hole = 0.1f;
                    Index = 1;
                    #endregion
                    break;
                case 1:
                    #region CASE_1:
                    // The scaleform is drawn with the counters from the previous tick, because the
                    // input handling and counter changes below are applied afterwards.
                    Scaleform.Draw();
                    Scaleform.SetStats(Speed, Hole, Position, Temp);

                    Screen.ShowHelpTextThisFrame("Use ~INPUT_ATTACK~ to control the drill power. ~n~Use ~INPUT_MOVE_UP_ONLY~ to push the drill up.");

                    if (Game.IsControlJustPressed(Control.MoveUpOnly))
                    {
                        IsMovingUp = true;
                    }
                    if (Game.IsControlJustReleased(Control.MoveUpOnly))
                    {
                        IsMovingUp = false;
                    }

                    #region pos
                    // Position mirrors Hole while the push-up control is held and is -1 otherwise.
                    if (IsMovingUp)
                    {
                        Position = Hole;
                    }
                    else
                    {
                        Position = -1f;
                    }
                    #endregion

                    // Heat and progress grow only while both drilling and pushing up. When
                    // drilling without pushing, neither branch runs, so Speed keeps its last value
                    // and Temp neither rises nor cools. Example: from Temp 0, about 251 frames of
                    // drilling push it past 0.5 and trigger the jam, while Hole gains only about
                    // 0.1 in that time.
                    if (IsDrilling && IsMovingUp)
                    {
                        #region Heat/Boost
                        Speed = 0.1f;
                        Temp = Temp + 0.002f;
                        Hole = Hole + 0.0004f;

                        #endregion
                    }
                    else if (!IsDrilling)
                    {
                        // Cooling happens only while the attack control is up; dropping from 0.5
                        // to 0 takes 0.5 / 0.004 = 125 frames.
                        Speed = 0;
                        Temp = Temp - 0.004f;
                        if (Temp < 0)
                        {
                            Temp = 0f;
                        }
                    }

                    #region Boost
                    // A fresh attack press starts drilling: it takes a new sound id for the drill
                    // sound on the drill prop, starts the debris effect and begins a looped
                    // drilling scene.
                    if (Game.IsControlJustPressed(Control.Attack))
                    {
                        IsDrilling = true;

                        SoundID = Function.Call<int>(Hash.GET_SOUND_ID);
                        Function.Call(Hash.PLAY_SOUND_FROM_ENTITY, SoundID, "Drill", Drill, "DLC_HEIST_FLEECA_SOUNDSET", true, 0);

                        // Waits frame by frame until the particle asset is loaded. The
                        // USE_PARTICLE_FX_ASSET call right before starting the effect makes the
                        // next effect come from this asset.
                        while (!Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, "fm_mission_controler"))
                        {
                            Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, "fm_mission_controler");
                            Script.Wait(0);
                        }
                        Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, "fm_mission_controler");
                        if (Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, "fm_mission_controler"))
                        {
                            Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, "fm_mission_controler");
                            Function.Call(Hash.USE_PARTICLE_FX_ASSET, "fm_mission_controler");
                            Function.Call(Hash.USE_PARTICLE_FX_ASSET, "fm_mission_controler");
                        }
                        // The effect handle is kept in Effect so that release, jam, finish and
                        // CompleteCleanUp can stop it; its power evolution is set to 6.
                        Effect = Function.Call<int>(Hash.START_NETWORKED_PARTICLE_FX_LOOPED_ON_ENTITY, "scr_drill_debris", Drill, 0.00f, -0.550f, 0.010f, 90f, 90f, 90f, 0.800f, 0, 0, 0);
                        Function.Call(Hash.SET_PARTICLE_FX_LOOPED_EVOLUTION, Effect, "power", 6f, false);

                        #region Animations

                        sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, DepositBoxDoor.Position.X, DepositBoxDoor.Position.Y, DepositBoxDoor.Position.Z, 0f, 0f, -90f);
                        Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim, "anim@heists@fleeca_bank@drilling", "drill_straight_start", 1.0f, -1f, 3341, 16, 1148846080, 0);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Bag, sceneanim, "bag_drill_straight_start", "anim@heists@fleeca_bank@drilling", 1.0f, -1f, 0, 1148846080);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Drill, sceneanim, "drill_straight_start_drill_bit", "anim@heists@fleeca_bank@drilling", 1.0f, -1f, 0, 1148846080);
                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim, 1.0f);
                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_LOOPED, sceneanim, true);
                        #endregion
                    }
                    // Releasing attack stops the effect, unloads the asset, stops and frees the
                    // sound, and returns the player to the looped idle scene.
                    if (Game.IsControlJustReleased(Control.Attack))
                    {
                        IsDrilling = false;
                        Function.Call(Hash.STOP_PARTICLE_FX_LOOPED, Effect);
                        if (Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, "fm_mission_controler"))
                        {
                            Function.Call(Hash.REMOVE_NAMED_PTFX_ASSET, "fm_mission_controler");
                        }
                        Audio.StopSound(SoundID);
                        Audio.ReleaseSound(SoundID);
                        sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, DepositBoxDoor.Position.X, DepositBoxDoor.Position.Y, DepositBoxDoor.Position.Z, 0f, 0f, -90f);
                        Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim, "anim@heists@fleeca_bank@drilling", "drill_straight_idle", 1.0f, -1f, 3341, 16, 1148846080, 0);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Bag, sceneanim, "bag_drill_straight_idle", "anim@heists@fleeca_bank@drilling", 1.0f, -1f, 0, 1148846080);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Drill, sceneanim, "drill_straight_idle_drill_bit", "anim@heists@fleeca_bank@drilling", 1.0f, -1f, 0, 1148846080);
                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_LOOPED, sceneanim, true);
                    }

                    #endregion Boost
                    // The overheat check runs after input handling, so effects started by a press
                    // in this frame are stopped here at once. Both IsDrilling and IsMovingUp are
                    // cleared, so a still-held control must be pressed again to resume.
                    if (Temp > 0.500f)
                    {
                        IsDrilling = false;

                        #region Effect
                        if (Function.Call<bool>(Hash.DOES_PARTICLE_FX_LOOPED_EXIST, Effect))
                        {
                            Function.Call(Hash.STOP_PARTICLE_FX_LOOPED, Effect);
                        }
                        if (Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, "fm_mission_controler"))
                        {
                            Function.Call(Hash.REMOVE_NAMED_PTFX_ASSET, "fm_mission_controler");
                        }
                        #endregion

                        #region Anim

                        IsMovingUp = false;
                        Audio.StopSound(SoundID);
                        Audio.ReleaseSound(SoundID);
                        Function.Call(Hash.PLAY_SOUND_FROM_ENTITY, -1, "Drill_Jam", Drill, "DLC_HEIST_FLEECA_SOUNDSET", true, 20);

                        #region Animations
                        sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, DepositBoxDoor.Position.X, DepositBoxDoor.Position.Y, DepositBoxDoor.Position.Z, 0f, 0f, -90f);
                        Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim, "anim@heists@fleeca_bank@drilling", "drill_straight_fail", 1.0f, -1f, 3341, 16, 1148846080, 0);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Bag, sceneanim, "bag_drill_straight_fail", "anim@heists@fleeca_bank@drilling", 1.0f, -1f, 0, 1148846080);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Drill, sceneanim, "drill_straight_fail_drill_bit", "anim@heists@fleeca_bank@drilling", 1.0f, -1f, 0, 1148846080);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, DepositBoxDoor, sceneanim, "drill_straight_fail_door", "anim@heists@fleeca_bank@drilling", 1.0f, -1f, 0, 1148846080);
                        #endregion
                        // Blocks until the fail scene is half through before zeroing Temp and
                        // returning to idle, so the jam holds the player for that long.
                        while (Streamings.GetSyncScenePhase(sceneanim) < 0.5f)
                        {
                            Script.Wait(0);
                        }
                        Temp = 0;

                        #region Animations

                        sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, DepositBoxDoor.Position.X, DepositBoxDoor.Position.Y, DepositBoxDoor.Position.Z, 0f, 0f, -90f);
                        Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim, "anim@heists@fleeca_bank@drilling", "drill_straight_idle", 1.0f, -1f, 3341, 16, 1148846080, 0);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Bag, sceneanim, "bag_drill_straight_idle", "anim@heists@fleeca_bank@drilling", 1.0f, -1f, 0, 1148846080);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Drill, sceneanim, "drill_straight_idle_drill_bit", "anim@heists@fleeca_bank@drilling", 1.0f, -1f, 0, 1148846080);
                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_LOOPED, sceneanim, true);
                        #endregion

                        #endregion
                    }

                    #region MinigameEnd
                    // Finish check: counting from 0.1, Hole reaches 0.782508 after about (0.782508
                    // - 0.1) / 0.0004 ≈ 1707 frames of drilling while pushing.
                    if (Hole >= 0.782508f)
                    {
                        Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Drill_Pin_Break", "DLC_HEIST_FLEECA_SOUNDSET", true);
                        IsDrilling = false;
                        IsMovingUp = false;

                        #region Scaleform
                        // The scaleform is disposed before the outro. Index becomes -1 at the end
                        // of this block, so Scaleform.Draw is not reached on later ticks.
                        Scaleform.Dispose();
                        Scaleform = null;
                        #endregion
                        #region Effect
                        if (Function.Call<bool>(Hash.DOES_PARTICLE_FX_LOOPED_EXIST, Effect))
                        {
                            Function.Call(Hash.STOP_PARTICLE_FX_LOOPED, Effect);
                        }
                        if (Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, "fm_mission_controler"))
                        {
                            Function.Call(Hash.REMOVE_NAMED_PTFX_ASSET, "fm_mission_controler");
                        }
                        #endregion

                        Audio.StopSound(SoundID);
                        Audio.ReleaseSound(SoundID);

                        #region cams anim
                        // A fresh animated camera follows the outro's camera track, and the
                        // scripted drilling camera is deleted only after rendering has switched
                        // away from it.
                        DefaultAnimatedCamera = Function.Call<Camera>(Hash.CREATE_CAM, "DEFAULT_ANIMATED_CAMERA", false);
                        sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, DepositBoxDoor.Position.X, DepositBoxDoor.Position.Y, DepositBoxDoor.Position.Z, 0f, 0f, -90f);
                        Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim, "anim@heists@fleeca_bank@drilling", "outro", 1.0f, -1f, 3341, 16, 1148846080, 0);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Bag, sceneanim, "bag_outro", "anim@heists@fleeca_bank@drilling", 1.0f, -1f, 0, 1148846080);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Drill, sceneanim, "outro_drill_bit", "anim@heists@fleeca_bank@drilling", 1.0f, -1f, 0, 1148846080);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, DepositBoxDoor, sceneanim, "outro_door", "anim@heists@fleeca_bank@drilling", 1.0f, -1f, 0, 1148846080);
                        // The outro also animates the door and the deposit box, which stay in the
                        // world after the cleanup below; only the bag and the drill are deleted.
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, DepositBox, sceneanim, "safety_boxoutro", "anim@heists@fleeca_bank@drilling", 1.0f, -1f, 0, 1148846080);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_CAM_ANIM, DefaultAnimatedCamera, sceneanim, "outro_cam", "anim@heists@fleeca_bank@drilling", 1.0f, -1f, 0, 1148846080);
                        World.RenderingCamera = DefaultAnimatedCamera;

                        #endregion
                        DefaultScriptedCamera?.Delete();
                        DefaultScriptedCamera = null;
                        // The duffel is added back at phase 0.9, before the outro ends. Update
                        // then waits for phase 0.999 before deleting the bag and the drill.
                        while (Streamings.GetSyncScenePhase(sceneanim) < 0.9f)
                        {
                            Script.Wait(0);
                        }
                        #region add bag
                        DuffelBags.AddDuffel();
                        #endregion
                        while (Streamings.GetSyncScenePhase(sceneanim) < 0.999f)
                        {
                            Script.Wait(0);
                        }
                        #region clean
                        Streamings.RemoveAnimDict("anim@heists@fleeca_bank@drilling");
                        Bag?.Delete(); Bag?.MarkAsNoLongerNeeded(); Bag = null;
                        Drill?.Delete(); Drill?.MarkAsNoLongerNeeded(); Drill = null;
                        World.RenderingCamera = null;
                        DefaultAnimatedCamera?.Delete(); DefaultAnimatedCamera = null;

                        #region restore gameplay

                        HudHandler.DisplayHUD = true; HudHandler.DisplayRadar = true;

                        #endregion restore gameplay

                        #endregion
                        Game.Player.Character.Task.ClearAll();
                        // Stage 4 and Index -1 leave both switches idle on later calls until
                        // CompleteCleanUp sets Index back to 0 and deletes the remaining props.
                        Speed = 0; Position = 0; Hole = 0; Temp = 0; Stage = 4; Index = -1;
                    }

                    #endregion MinigameEnd
                    #endregion
                    break;
                default:
                    break;
            }


        }
    }
}
