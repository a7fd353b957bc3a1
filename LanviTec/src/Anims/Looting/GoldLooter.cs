/*
 * Drives one lootable gold stack through a per-tick state machine. Create spawns the stack prop
 * and its blip. Update, called every tick, moves Case from the proximity prompt (0) through the
 * enter step (69), tap-driven grabbing (1), and a pause at set marks (2, 3), to an exit that ends
 * at -1, or back at 0 if the player stops early. sceneanim animates the player and bag, and its
 * phase drives the take counter, the pause marks and the exit; sceneanim2 animates only the gold
 * prop. Several steps block inside Update with Script.Wait until a clip finishes, and Delete
 * releases the props, blip and audio bank.
 */
using LanviTec;
using LanviTec.Anims;
using LanviTec.Entity;
using LanviTec.GameWorld;
using LanviTec.Core;
using GTA;
using GTA.Math;
using GTA.Native;
using System;

namespace LanviTec.Anims.Looting
{
    public class GoldLooter : ILooter
    {
        #region Fields
        /// <summary>
        /// Created lazily by Update when null and stepped each tick only while CameraBool is true;
        /// both exit paths dispose it and set it to null.
        /// </summary>
        public OrbitCamera _camera;
        /// <summary>
        /// Update dereferences this prop in states 0, 1, 2, 3 and 69 and uses its position and
        /// rotation as the origin of every scene, so Create must run before the first Update.
        /// </summary>
        public Props Gold;
        /// <summary>
        /// Exists only from the enter step (69) until an exit path disposes it; the grab, idle and
        /// exit scenes all animate it, so states 1 to 3 rely on it being set.
        /// </summary>
        public Props Bag;
        public Blip Blip;
        /// <summary>
        /// Scene for the player and bag, replaced by a new scene at every step; its phase is what
        /// the take counter, the pause marks and the completion check read.
        /// </summary>
        public int sceneanim;
        /// <summary>
        /// Scene for the gold prop alone; pauses and exits set its rate to 0 instead of replacing
        /// it, so the stack holds the pose it reached.
        /// </summary>
        public int sceneanim2;
        /// <summary>
        /// Set by the constructor and read only by Create.
        /// </summary>
        public Vector3 Position;
        public float Heading;

        /// <summary>
        /// Game-time deadline in milliseconds for the next decay step in state 1. Example: a tap at
        /// 10000 sets it to 10400, so without more input Speed first drops once game time passes
        /// 10400.
        /// </summary>
        public int GameTimer;
        /// <summary>
        /// Playback rate shared by both scenes while grabbing: each tap adds 0.1, each decay step
        /// removes 0.1, and SpeedControl caps the field at 1.2 and holds a floor of 0.5.
        /// </summary>
        public float Speed;

        /// <summary>
        /// Stage counter for this stack. Delete resets it to 0.
        /// </summary>
        public int AddTakeIndex = 0;

        /// <summary>
        /// Accumulated take: 13500 is added per stage, so all eleven stages (AddTakeIndex 0 to 10)
        /// give 148500.
        /// </summary>
        public int Value { get; set; }

        /// <summary>
        /// State read by Update: 0 prompt, 69 enter, 1 grabbing, 2 start of a pause, 3 paused, -1
        /// finished; a value with no case leaves Update only handling the camera.
        /// </summary>
        public int Case = 0;

        /// <summary>
        /// Phase of the grab scene saved when a pause starts; both the enter step and the resume
        /// from state 3 restart the grab at this phase.
        /// </summary>
        public float LastAnimPhase = 0f;
        #endregion

        #region Setup
        /// <summary>
        /// Set by the enter step and cleared by both exit paths; Update steps _camera only while it
        /// is true.
        /// </summary>
        public bool CameraBool = false;

        /// <summary>
        /// Only stores the location; nothing is spawned until Create is called.
        /// </summary>
        public GoldLooter(Vector3 position, float heading)
        {
            Position = position;
            Heading = heading;
        }

        /// <summary>
        /// Spawns the gold stack at the stored position and heading and marks it on the map with a
        /// yellow blip.
        /// </summary>
        public void Create()
        {
            Gold = new Props("h4_prop_h4_gold_stack_01a", Position, Heading, true, false, false);
            Blip = Gold.Handle.AddBlip();
            Blip.Sprite = BlipSprite.HumaneLabs;
            Blip.Color = BlipColor.Yellow;
            Blip.Name = "Gold";
        }

        /// <summary>
        /// Forwards to Delete, so both names release the same state.
        /// </summary>
        [Obsolete("Use the Dispose() method instead.")]
        public void Dispose() => Delete();

        /// <summary>
        /// Resets all per-stack state, including the stage counter.
        /// </summary>
        public void Delete()
        {
            // Releases the audio bank requested by the enter step; the null-conditional calls let
            // Delete run before Create or after an exit has already removed the bag and blip.
            Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "DLC_HEI4/DLCHEI4_GENERIC_01", false);
            Gold?.Dispose();
            Bag?.Dispose();
            Blip?.Delete();
            Blip = null;
            Position = new Vector3(0, 0, 0);
            Heading = 0;
            Case = 0;
            Value = 0;
            AddTakeIndex = 0;
            LastAnimPhase = 0;
            Speed = 0;
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Main Functions       
        /// <summary>
        /// Tests the grab scene against seven pause marks, then clamps Speed; Update calls it every
        /// tick of state 1 before reading input.
        /// </summary>
        public void SpeedControl()
        {
            // A pause triggers only when Speed sits at the 0.5 floor, meaning the player has
            // stopped tapping, and the phase is within 0.001 of a mark. Example: at phase 0.2095
            // the 0.2093 mark matches, both scenes get rate 0 and Case becomes 2, which Update
            // handles on the next tick because its switch already read Case this tick.
            if (Math.Abs(Speed - 0.5f) < 0.001f && Math.Abs(Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, sceneanim) - 0.0919f) < 0.001f)
            {
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim, 0);
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, 0);
                Case = 2;
            }
            // Each later block repeats the test for another mark; the marks rise from 0.0919 to
            // 0.8015, so pauses can only fall within that span.
            if (Math.Abs(Speed - 0.5f) < 0.001f && Math.Abs(Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, sceneanim) - 0.2093f) < 0.001f)
            {
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim, 0);
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, 0);
                Case = 2;
            }
            if (Math.Abs(Speed - 0.5f) < 0.001f && Math.Abs(Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, sceneanim) - 0.2971f) < 0.001f)
            {
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim, 0);
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, 0);
                Case = 2;
            }
            if (Math.Abs(Speed - 0.5f) < 0.001f && Math.Abs(Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, sceneanim) - 0.3761f) < 0.001f)
            {
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim, 0);
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, 0);
                Case = 2;
            }
            if (Math.Abs(Speed - 0.5f) < 0.001f && Math.Abs(Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, sceneanim) - 0.416f) < 0.001f)
            {
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim, 0);
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, 0);
                Case = 2;
            }
            if (Math.Abs(Speed - 0.5f) < 0.001f && Math.Abs(Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, sceneanim) - 0.6172f) < 0.001f)
            {
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim, 0);
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, 0);
                Case = 2;
            }
            if (Math.Abs(Speed - 0.5f) < 0.001f && Math.Abs(Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, sceneanim) - 0.8015f) < 0.001f)
            {
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim, 0);
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, 0);
                Case = 2;
            }


            // Caps the field only; the rate is set at the next tap. Example: at the 1.2 cap a tap
            // applies 1.3, and a decay step from the cap applies 1.1.
            if (Speed > 1.2)
            {
                Speed = 1.2f;
            }
            // Below the floor, the lower Speed is applied to both scenes first, and only then is
            // the field raised back to 0.5. Example: a decay step from 0.5 leaves 0.4, so the
            // scenes run at 0.4 until the next tap takes Speed from 0.5 to 0.6. A pause at a mark
            // (Case 2) keeps its rate 0.
            if (Speed <= 0.5 && Case != 2)
            {
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim, Speed);
                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, Speed);
                Speed = 0.5f;
            }
        }

        /// <summary>
        /// Runs once per tick: it keeps the camera, credits take stages while grabbing, then runs
        /// the handler for the current Case. unsafe is needed for the sequence handle passed by
        /// pointer in state 0.
        /// </summary>
        public unsafe void Update()
        {
            // A null camera is recreated here even after an exit has disposed it; it is only
            // stepped once CameraBool is set again.
            if (_camera == null)
            {
                _camera = new OrbitCamera();
            }
            else if (_camera != null && CameraBool) 
            {
                _camera.Update();
            }

            // Selecting -1 outside state 1 matches no case, so stages are credited only while the
            // grab scene plays, not during the enter step or a pause. At most one stage advances
            // per tick, and once AddTakeIndex reaches 11 nothing more is added.
            switch (Case == 1 ? AddTakeIndex : -1)
            {
                // Thresholds rise from case to case, so stage n cannot be credited before stage
                // n-1. Example: a fresh grab credits stage 0 once the phase passes 0.1; after a
                // resume at 0.3761 with AddTakeIndex 4, case 4 waits for 0.409.
                case 0:
                    if (Streamings.GetSyncScenePhase(sceneanim) > 0.1f)
                    {
                        Value += 13500;
                        AddTakeIndex++;
                    }
                    break;
                case 1:
                    if (Streamings.GetSyncScenePhase(sceneanim) > 0.18f)
                    {
                        Value += 13500;
                        AddTakeIndex++;
                    }
                    break;
                case 2:
                    if (Streamings.GetSyncScenePhase(sceneanim) > 0.2f)
                    {
                        Value += 13500;
                        AddTakeIndex++;
                    }
                    break;
                case 3:
                    if (Streamings.GetSyncScenePhase(sceneanim) > 0.29f)
                    {
                        Value += 13500;
                        AddTakeIndex++;
                    }
                    break;
                case 4:
                    if (Streamings.GetSyncScenePhase(sceneanim) > 0.409f)
                    {
                        Value += 13500;
                        AddTakeIndex++;
                    }
                    break;
                case 5:
                    if (Streamings.GetSyncScenePhase(sceneanim) > 0.522f)
                    {
                        Value += 13500;
                        AddTakeIndex++;
                    }
                    break;
                case 6:
                    if (Streamings.GetSyncScenePhase(sceneanim) > 0.615f)
                    {
                        Value += 13500;
                        AddTakeIndex++;
                    }
                    break;
                case 7:
                    if (Streamings.GetSyncScenePhase(sceneanim) > 0.761f)
                    {
                        Value += 13500;
                        AddTakeIndex++;
                    }
                    break;
                case 8:
                    if (Streamings.GetSyncScenePhase(sceneanim) > 0.797f)
                    {
                        Value += 13500;
                        AddTakeIndex++;
                    }
                    break;
                case 9:
                    if (Streamings.GetSyncScenePhase(sceneanim) > 0.931f)
                    {
                        Value += 13500;
                        AddTakeIndex++;
                    }
                    break;
                case 10:
                    if (Streamings.GetSyncScenePhase(sceneanim) > 0.988f)
                    {
                        Value += 13500;
                        AddTakeIndex++;
                    }
                    break;
            }

            switch (Case)
            {
                case 0:
                    // The prompt and the key check apply only within 2 units of the stack.
                    if (Game.Player.Character.Position.DistanceTo(Gold.Handle.Position) < 2f)
                    {
                        GTA.UI.Screen.ShowHelpTextThisFrame("Press ~INPUT_CONTEXT~ to start looting.");

                        if (Game.IsControlJustPressed(Control.Context))
                        {
                            Streamings.RequestAnimDict("anim@scripted@heist@ig1_table_grab@gold@male@", 5000);

                            // Asks for the position where the enter clip starts, relative to the
                            // stack's position and heading, so the player slides to the spot the
                            // animation expects.
                            Vector3 coordinates = Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_POSITION,
                                "anim@scripted@heist@ig1_table_grab@gold@male@",
                                "enter",
                                Gold.Handle.Position.X,
                                Gold.Handle.Position.Y,
                                Gold.Handle.Position.Z,
                                0,
                                0,
                                Gold.Handle.Heading,
                                2);

                            int timer;
                            int handle = 0;
                            // Builds a one-step sequence in which ped 0 stands for whoever
                            // performs it, hands it to the player, then clears the local handle.
                            Function.Call(Hash.OPEN_SEQUENCE_TASK, (void*)&handle);
                            Function.Call(Hash.TASK_PED_SLIDE_TO_COORD, 0, coordinates.X, coordinates.Y, coordinates.Z, Gold.Handle.Heading, 0.75f);
                            Function.Call(Hash.CLOSE_SEQUENCE_TASK, handle);
                            Function.Call(Hash.TASK_PERFORM_SEQUENCE, Game.Player.Character, handle);
                            Function.Call(Hash.CLEAR_SEQUENCE_TASK, (void*)&handle);

                            Script.Wait(500);
                            timer = Game.GameTime + 5000;
                            // The loop ends only when the sequence has finished (progress -1) and
                            // the deadline has passed, so the enter step starts no sooner than 5.5
                            // s after the key press: 500 ms above plus 5000 ms. Script.Wait(0)
                            // yields one tick per pass, so Update blocks for the whole approach.
                            while (Function.Call<int>(Hash.GET_SEQUENCE_PROGRESS, Game.Player.Character) != -1 || Game.GameTime < timer) { Script.Wait(0); }
                            Case = 69;
                        }
                    }

                    break;

                case 1:
                    GTA.UI.Screen.ShowHelpTextThisFrame("Repeatedly tap ~INPUT_ATTACK~ to quickly grab the gold.");
                    // SpeedControl runs before input handling, so a pause mark is caught only
                    // while Speed is already at its floor from earlier ticks.
                    SpeedControl();

                    if (Game.IsControlJustPressed(Control.Attack))
                    {
                        // A tap also pushes the decay deadline 400 ms out, so steady tapping keeps
                        // Speed rising instead of falling.
                        GameTimer = Game.GameTime + 400;
                        Speed += 0.1f;

                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim, Speed);
                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, Speed);
                    }

                    // While Attack is held without new taps, no decay happens, so holding keeps
                    // the current rate.
                    if (!Game.IsControlPressed(Control.Attack))
                    {
                        if (Game.GameTime > GameTimer)
                        {
                            // Decay step. Example: from 0.9 with no input, Speed goes 0.8, 0.7,
                            // 0.6, 0.5 over 1.6 s, after which SpeedControl keeps restoring the
                            // field to 0.5.
                            Speed -= 0.1f;

                            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim, Speed);
                            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, Speed);

                            GameTimer = Game.GameTime + 400;
                        }
                    }
                    // When the grab scene completes, the gold scene is stopped where it ended and
                    // a new scene plays the exit clip on the player and bag.
                    if (Streamings.GetSyncScenePhase(sceneanim) > 0.999f)
                    {
                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, 0f);
                        sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Gold.Handle.Position.X, Gold.Handle.Position.Y, Gold.Handle.Position.Z, Gold.Handle.Rotation.X, Gold.Handle.Rotation.Y, Gold.Handle.Rotation.Z);

                        Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim, "anim@scripted@heist@ig1_table_grab@gold@male@", "exit", 1f, -1f, 3341, 16, 1148846080, 0);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Bag.Handle, sceneanim, "exit_bag", "anim@scripted@heist@ig1_table_grab@gold@male@", 1f, -1f, 0, 1148846080);

                        // Switches rendering back from script cameras with a 2000 ms blend while
                        // the exit plays.
                        Function.Call(Hash.RENDER_SCRIPT_CAMS, 0, 1, 2000, 0, 0, 0);
                        CameraBool = false;
                        // Blocks Update until the exit clip finishes, so the cleanup below runs
                        // after its last frame.
                        while (Streamings.GetSyncScenePhase(sceneanim) < 0.999f) { Script.Wait(0); }

                        Bag?.Dispose();
                        Bag = null;

                        // Pairs with the DuffelBags.DeleteDuffel call in the enter step.
                        DuffelBags.AddDuffel();

                        Game.Player.Character.Task.ClearAll();
                        Function.Call(unchecked((Hash)0x8EEDA153AD141BA4), Game.Player.Character, false);
                        Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "DLC_HEI4/DLCHEI4_GENERIC_01", false);

                        Blip?.Delete();
                        Blip = null;

                        _camera.Dispose();
                        _camera = null;

                        // -1 matches no case, so later calls do nothing for this stack beyond
                        // recreating the camera; Gold and Value are left in place.
                        Case = -1;
                    }
                    break;

                // Reached the tick after SpeedControl stops both scenes at a mark. It saves the
                // phase for the resume, keeps the gold scene frozen and loops grab_idle on the
                // player and bag in a new scene.
                case 2:
                    LastAnimPhase = Streamings.GetSyncScenePhase(sceneanim);
                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, 0f);
                    sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Gold.Handle.Position.X, Gold.Handle.Position.Y, Gold.Handle.Position.Z, Gold.Handle.Rotation.X, Gold.Handle.Rotation.Y, Gold.Handle.Rotation.Z);

                    Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim, "anim@scripted@heist@ig1_table_grab@gold@male@", "grab_idle", 1f, -1f, 3341, 16, 1148846080, 0);
                    Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Bag.Handle, sceneanim, "grab_idle_bag", "anim@scripted@heist@ig1_table_grab@gold@male@", 1f, -1f, 0, 1148846080);

                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_LOOPED, sceneanim, 1);
                    Case = 3;
                    break;


                case 3:
                    GTA.UI.Screen.ShowHelpTextThisFrame("Repeatedly tap ~INPUT_ATTACK~ to quickly grab the gold. Press ~INPUT_MELEE_ATTACK_LIGHT~ to stop grabbing the gold.");
                    if (Game.IsControlJustPressed(Control.Attack))
                    {
                        // Resume: both scenes are recreated at LastAnimPhase, so the grab
                        // continues from the mark where it paused at rate 0.6, one step above the
                        // floor.
                        Speed = 0.6f;

                        sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Gold.Handle.Position.X, Gold.Handle.Position.Y, Gold.Handle.Position.Z, Gold.Handle.Rotation.X, Gold.Handle.Rotation.Y, Gold.Handle.Rotation.Z);
                        sceneanim2 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Gold.Handle.Position.X, Gold.Handle.Position.Y, Gold.Handle.Position.Z, Gold.Handle.Rotation.X, Gold.Handle.Rotation.Y, Gold.Handle.Rotation.Z);
                        Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim, "anim@scripted@heist@ig1_table_grab@gold@male@", "grab", 1f, -1f, 3341, 16, 1148846080, 0);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Bag.Handle, sceneanim, "grab_bag", "anim@scripted@heist@ig1_table_grab@gold@male@", 1f, -1f, 0, 1148846080);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Gold.Handle, sceneanim2, "grab_gold", "anim@scripted@heist@ig1_table_grab@gold@male@", 1f, -1f, 0, 1148846080);

                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, sceneanim, LastAnimPhase);
                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, sceneanim2, LastAnimPhase);
                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim, Speed);
                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, Speed);

                        // 800 ms instead of 400 gives a longer grace period before the first decay
                        // after a resume.
                        GameTimer = Game.GameTime + 800;
                        Case = 1;
                    }
                    // Stopping early runs the same exit as a completed grab but returns to state
                    // 0. The blip is gone, but Gold, Value, AddTakeIndex and LastAnimPhase are
                    // kept, so pressing Context near the stack again resumes from the saved phase.
                    if (Game.IsControlJustPressed(Control.MeleeAttackLight))
                    {
                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, 0f);
                        sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Gold.Handle.Position.X, Gold.Handle.Position.Y, Gold.Handle.Position.Z, Gold.Handle.Rotation.X, Gold.Handle.Rotation.Y, Gold.Handle.Rotation.Z);

                        Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim, "anim@scripted@heist@ig1_table_grab@gold@male@", "exit", 1f, -1f, 3341, 16, 1148846080, 0);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Bag.Handle, sceneanim, "exit_bag", "anim@scripted@heist@ig1_table_grab@gold@male@", 1f, -1f, 0, 1148846080);

                        Function.Call(Hash.RENDER_SCRIPT_CAMS, 0, 1, 2000, 0, 0, 0);
                        CameraBool = false;
                        while (Streamings.GetSyncScenePhase(sceneanim) < 0.999f) { Script.Wait(0); }

                        Bag?.Dispose();
                        Bag = null;

                        DuffelBags.AddDuffel();

                        Game.Player.Character.Task.ClearAll();
                        Function.Call(unchecked((Hash)0x8EEDA153AD141BA4), Game.Player.Character, false);
                        Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "DLC_HEI4/DLCHEI4_GENERIC_01", false);

                        Blip?.Delete();
                        Blip = null;

                        _camera.Dispose();
                        _camera = null;

                        Case = 0;
                    }
                    break;

                // Runs once after the approach: it gives the player the bag prop, loads audio,
                // turns the orbit camera on, plays the enter clip to its end and then starts the
                // grab.
                case 69:
                    Streamings.RequestAnimDict("anim@scripted@heist@ig1_table_grab@gold@male@", 5000);

                    Function.Call(unchecked((Hash)0x8EEDA153AD141BA4), Game.Player.Character, true);

                    Bag = new Props("h4_p_h4_m_bag_var22_arm_s", Game.Player.Character.Position, 0, true, false, false);
                    Bag.Handle.IsCollisionEnabled = false;

                    // The bank is released and then requested again, so a fresh request is made on
                    // every entry, including re-entry after an early stop.
                    Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "DLC_HEI4/DLCHEI4_GENERIC_01", false);

                    Function.Call(Hash.REQUEST_SCRIPT_AUDIO_BANK, "DLC_HEI4/DLCHEI4_GENERIC_01", false);
                    DuffelBags.DeleteDuffel();

                    CameraBool = true;

                    sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Gold.Handle.Position.X, Gold.Handle.Position.Y, Gold.Handle.Position.Z, Gold.Handle.Rotation.X, Gold.Handle.Rotation.Y, Gold.Handle.Rotation.Z);
                    sceneanim2 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Gold.Handle.Position.X, Gold.Handle.Position.Y, Gold.Handle.Position.Z, Gold.Handle.Rotation.X, Gold.Handle.Rotation.Y, Gold.Handle.Rotation.Z);

                    Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim, "anim@scripted@heist@ig1_table_grab@gold@male@", "enter", 1f, -1f, 3341, 16, 1148846080, 0);
                    Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Bag.Handle, sceneanim, "enter_bag", "anim@scripted@heist@ig1_table_grab@gold@male@", 1f, -1f, 0, 1148846080);

                    // Blocks Update until the enter clip finishes, before the grab scenes replace
                    // it.
                    while (Streamings.GetSyncScenePhase(sceneanim) < 0.999f) { Script.Wait(0); }


                    // New scenes for the grab: the player and bag share sceneanim and the gold
                    // gets sceneanim2, both starting at LastAnimPhase, which is 0 on a first loot.
                    sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Gold.Handle.Position.X, Gold.Handle.Position.Y, Gold.Handle.Position.Z, Gold.Handle.Rotation.X, Gold.Handle.Rotation.Y, Gold.Handle.Rotation.Z);
                    sceneanim2 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Gold.Handle.Position.X, Gold.Handle.Position.Y, Gold.Handle.Position.Z, Gold.Handle.Rotation.X, Gold.Handle.Rotation.Y, Gold.Handle.Rotation.Z);

                    Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim, "anim@scripted@heist@ig1_table_grab@gold@male@", "grab", 1f, -1f, 3341, 16, 1148846080, 0);
                    Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Bag.Handle, sceneanim, "grab_bag", "anim@scripted@heist@ig1_table_grab@gold@male@", 1f, -1f, 0, 1148846080);
                    Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Gold.Handle, sceneanim2, "grab_gold", "anim@scripted@heist@ig1_table_grab@gold@male@", 1f, -1f, 0, 1148846080);

                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, sceneanim, LastAnimPhase);
                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, sceneanim2, LastAnimPhase);
                    // The same rate and grace period as a resumed grab.
                    Speed = 0.6f;
                    GameTimer = Game.GameTime + 800;

                    Case = 1;
                    break;

            }
        }
        #endregion
    }
}
