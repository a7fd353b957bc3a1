/*
 * Runs the player's cash-grabbing interaction with a cash stack prop at a fixed spot as a
 * frame-driven state machine in Update, with Index as the state. Create must run before Update,
 * because it spawns the stack prop and the orbit camera that later states use. State 0 waits for
 * the player to come near and press Context, then slides them into place and moves to state 69,
 * which spawns a bag, plays the enter animation and starts the grab. State 1 speeds the grab up or
 * slows it down from Attack taps, state 3 idles until a grab resumes or the player quits, and
 * Delete frees the props and resets everything.
 */
using System;
using System.Threading.Tasks;
using GTA;
using GTA.Native;
using GTA.Math;
using GTA.UI;
using LanviTec.Core;
using LanviTec.Entity;
using LanviTec.GameWorld;
namespace LanviTec.Anims.Looting
{
    public class CashLooter : ILooter
    {
        /// <summary>
        /// Cash stack prop spawned by Create; Position and Heading read through it once it exists.
        /// </summary>
        public Props Handle;
        /// <summary>
        /// Bag prop worn during the grab; created in state 69 and disposed when an exit animation
        /// finishes.
        /// </summary>
        public Props Bag;
        public OrbitCamera _camera;
        /// <summary>
        /// Synchronized scene for the player and the bag.
        /// </summary>
        public int sceneanim;
        /// <summary>
        /// Second scene that drives only the cash stack, so its rate can be frozen at 0 while the
        /// player's exit plays on sceneanim.
        /// </summary>
        public int sceneanim2;
        /// <summary>
        /// State of Update: 0 prompt, 69 enter, 1 active grab, 2 pause, 3 idle loop, -1 matches no
        /// case and so stops both the camera and the state machine until Delete resets it to 0.
        /// </summary>
        public int Index = 0;
        private Vector3 _position;
        private float _heading;
        /// <summary>
        /// Before Create, Handle is null, so the constructor's value is kept in _position and later
        /// used as the spawn point.
        /// </summary>
        public Vector3 Position
        {
            get => Handle != null ? Handle.Position : _position;
            set
            {
                _position = value;
                if (Handle != null) Handle.Position = value;
            }
        }
        /// <summary>
        /// Reads Handle directly, so it needs Create to have run.
        /// </summary>
        public Vector3 Rotation
        {
            get => Handle.Rotation;
            set => Handle.Rotation = value;
        }
        public float Heading
        {
            get => Handle != null ? Handle.Heading : _heading;
            set
            {
                _heading = value;
                if (Handle != null) Handle.Heading = value;
            }
        }
        public int Value { get; set; }
        /// <summary>
        /// Grab phase saved by state 2 and used by states 3 and 69 to resume the grab at that
        /// point; 0 on a fresh or deleted looter.
        /// </summary>
        public float LastAnimPhase = 0.0f;
        /// <summary>
        /// Playback rate pushed to both scenes while grabbing.
        /// </summary>
        public float Speed;
        /// <summary>
        /// Game time after which an unheld Attack lowers Speed again.
        /// </summary>
        private int GameTimer;
        public CashLooter(Vector3 position, float heading)
        {
            Position = position;
            Heading = heading;
        }
        /// <summary>
        /// Spawns the stack at the constructor's Position and Heading and makes the camera that
        /// Update drives from state 1 onward.
        /// </summary>
        public void Create()
        {
            Handle = new Props("h4_prop_h4_cash_stack_01a", Position, Heading, true, false, false);
            _camera = new OrbitCamera();
        }
        /// <summary>
        /// Releases the audio bank when the hint call reports true, unloads the animation
        /// dictionary if loaded, and resets all state, so a later Create and Update start again
        /// from the prompt.
        /// </summary>
        public void Delete()
        {
            if (Function.Call<bool>(Hash.HINT_SCRIPT_AUDIO_BANK, "DLC_HEI4/DLCHEI4_GENERIC_01"))
            {
                Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "DLC_HEI4/DLCHEI4_GENERIC_01");
            }
            if (Streamings.HasAnimDictLoaded("anim@scripted@heist@ig1_table_grab@cash@male@"))
            {
                Streamings.RemoveAnimDict("anim@scripted@heist@ig1_table_grab@cash@male@");
            }
            Bag?.Dispose();
            Bag = null;
            Handle?.Dispose();
            Handle = null;
            sceneanim = 0;
            sceneanim2 = 0;
            Index = 0;
            Value = 0;
            LastAnimPhase = 0.0f;
            Speed = 0.0f;
            GC.Collect();
        }
        /// <summary>
        /// Called once per frame; some states block inside it with Script.Wait until an animation
        /// ends.
        /// </summary>
        public unsafe void Update()
        {
            // The camera follows every state above 0, including 69; -1 and 0 leave it alone.
            if (Index > 0)
            {
                _camera.Update();
            }
            switch (Index)
            {
                // Prompts only within 2 units of the stack.
                case 0:
                    if (Game.Player.Character.Position.DistanceTo(Position) < 2.0f)
                    {
                        Screen.ShowHelpTextThisFrame("Press ~INPUT_CONTEXT~ to start looting.");
                        if (Game.IsControlJustPressed(GTA.Control.Context))
                        {
                            // Loads the dictionary, waiting up to 5000, before its enter offset is
                            // queried.
                            Streamings.RequestAnimDict("anim@scripted@heist@ig1_table_grab@cash@male@", 5000);
                            // Start position of the enter animation for a scene placed at the
                            // stack and turned by Heading; the player slides there first so the
                            // animation lines up.
                            Vector3 coords = Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_POSITION, "anim@scripted@heist@ig1_table_grab@cash@male@", "enter", Position.X, Position.Y, Position.Z, 0.0f, 0.0f, Heading, 2);
                            int sequence = 0;
                            // The native writes the new sequence id through this pointer, which is
                            // why Update is unsafe; ped 0 in the next call adds the slide to the
                            // open sequence.
                            Function.Call(Hash.OPEN_SEQUENCE_TASK, (void*)&sequence);
                            Function.Call(Hash.TASK_PED_SLIDE_TO_COORD, 0, coords.X, coords.Y, coords.Z, Heading, 0.75f);
                            Function.Call(Hash.CLOSE_SEQUENCE_TASK, sequence);
                            Function.Call(Hash.TASK_PERFORM_SEQUENCE, Game.Player.Character, sequence);
                            Function.Call(Hash.CLEAR_SEQUENCE_TASK, (void*)&sequence);
                            // Gives the sequence time to start before polling, since progress -1
                            // also means no sequence is running.
                            Script.Wait(500);
                            // Blocks until the slide finishes.
                            while (Function.Call<int>(Hash.GET_SEQUENCE_PROGRESS, Game.Player.Character) != -1)
                            {
                                Script.Wait(0);
                                continue;
                            }
                            sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Position.X, Position.Y, Position.Z, Rotation.X, Rotation.Y, Rotation.Z);
                            sceneanim2 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Position.X, Position.Y, Position.Z, Rotation.X, Rotation.Y, Rotation.Z);
                            Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim, "anim@scripted@heist@ig1_table_grab@cash@male@", "enter", 1.0f, -1.0f, 3341, 16, 1148846080, 0);
                            Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Handle.Handle, sceneanim2, "enter_bag", "anim@scripted@heist@ig1_table_grab@cash@male@", 1f, -1f, 0, 1148846080);
                            Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Bag?.Handle, sceneanim, "enter_bag", "anim@scripted@heist@ig1_table_grab@cash@male@", 1f, -1f, 0, 1148846080);
                            // Hands off to state 69 on the next frame, where the bag is spawned
                            // and the enter animation replayed.
                            Index = 69;
                        }
                    }
                    break;
                // Active grab: Attack taps raise Speed by 0.1, and each 400 ms without Attack held
                // lowers it by 0.1. From 0.6, three quick taps reach 0.9; after release it drops
                // to 0.8 once the timer passes, then 0.7 400 ms later.
                case 1:
                    Screen.ShowHelpTextThisFrame("Repeatedly tap ~INPUT_ATTACK~ to quickly grab the cash.");
                    // Gets Speed, both scenes and Index by reference, so it can change the rate or
                    // the state before the code below runs.
                    SpeedControl.Update(ref Speed, sceneanim, sceneanim2, ref Index);
                    // Each tap also pushes the decay 400 ms forward.
                    if (Game.IsControlJustPressed(GTA.Control.Attack))
                    {
                        this.GameTimer = Game.GameTime + 400;
                        this.Speed += 0.1f;
                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim, Speed);
                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, Speed);
                    }
                    // Decay only runs while Attack is not held.
                    if (!Game.IsControlPressed(GTA.Control.Attack))
                    {
                        if (Game.GameTime > GameTimer)
                        {
                            this.Speed -= 0.1f;
                            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim, Speed);
                            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, Speed);
                            this.GameTimer = Game.GameTime + 400;
                        }
                    }
                    // Grab finished: the exit is played, the bag removed and the state set to -1.
                    if (Streamings.GetSyncScenePhase(sceneanim) > 0.999f)
                    {
                        // Freezes the cash stack while the player's exit plays.
                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, 0f);
                        sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Position.X, Position.Y, Position.Z, Rotation.X, Rotation.Y, Handle.Rotation.Z);
                        Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim, "anim@scripted@heist@ig1_table_grab@cash@male@", "exit", 1.0f, -1.0f, 3341, 16, 1148846080, 0);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Bag.Handle, sceneanim, "exit_bag", "anim@scripted@heist@ig1_table_grab@cash@male@", 1f, -1f, 0, 1148846080);
                        // Hands the view back to the gameplay camera, eased over 2000.
                        Function.Call(Hash.RENDER_SCRIPT_CAMS, false, true, 2000, false, false, 0);
                        while (Streamings.GetSyncScenePhase(sceneanim) < 0.999f)
                        {
                            Script.Wait(0);
                            continue;
                        }
                        Bag?.Dispose();
                        Bag = null;
                        // Puts back the duffel that state 69 removed.
                        DuffelBags.AddDuffel();
                        Game.Player.Character.Task.ClearAll();
                        Function.Call(Hash.SET_PED_GRAVITY, Game.Player.Character, true);
                        Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "DLC_HEI4/DLCHEI4_GENERIC_01");
                        // -1 matches no case, so nothing more happens until Delete.
                        Index = -1;
                    }
                    break;
                // Pause: saves the grab phase, freezes the stack and loops the idle animation,
                // then moves to state 3.
                case 2:
                    LastAnimPhase = Streamings.GetSyncScenePhase(sceneanim);
                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, 0f);
                    sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Position.X, Position.Y, Position.Z, Handle.Rotation.X, Rotation.Y, Rotation.Z);
                    Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim, "anim@scripted@heist@ig1_table_grab@cash@male@", "grab_idle", 1.0f, -1.0f, 3341, 16, 1148846080, 0);
                    Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Bag.Handle, sceneanim, "grab_idle_bag", "anim@scripted@heist@ig1_table_grab@cash@male@", 1f, -1f, 0, 1148846080);
                    // Looped, so the player keeps idling until a key is pressed in state 3.
                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_LOOPED, sceneanim, true);
                    Index = 3;
                    break;
                // Idle: Attack resumes the grab at LastAnimPhase, and MeleeAttackLight exits and
                // returns to the prompt.
                case 3:
                    Screen.ShowHelpTextThisFrame("Repeatedly tap ~INPUT_ATTACK~ to quickly grab the cash. Press ~INPUT_MELEE_ATTACK_LIGHT~ to stop grabbing the Cash.");
                    if (Game.IsControlJustPressed(GTA.Control.Attack))
                    {
                        // Each resume restarts at 0.6, whatever Speed was before the pause.
                        this.Speed = 0.6f;
                        sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Position.X, Position.Y, Position.Z, Rotation.X, Rotation.Y, Handle.Rotation.Z);
                        sceneanim2 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Position.X, Position.Y, Position.Z, Rotation.X, Handle.Rotation.Y, Rotation.Z);
                        Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim, "anim@scripted@heist@ig1_table_grab@cash@male@", "grab", 1.0f, -1.0f, 3341, 16, 1148846080, 0);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Bag.Handle, sceneanim, "grab_bag", "anim@scripted@heist@ig1_table_grab@cash@male@", 1f, -1f, 0, 1148846080);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Handle.Handle, sceneanim2, "grab_cash", "anim@scripted@heist@ig1_table_grab@cash@male@", 1f, -1f, 0, 1148846080);
                        // Both scenes jump to the saved phase so the player, bag and stack stay in
                        // step.
                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, sceneanim, LastAnimPhase);
                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, sceneanim2, LastAnimPhase);
                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim, Speed);
                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, Speed);
                        GameTimer = Game.GameTime + 800;
                        Index = 1;
                    }
                    // Same exit as the finished grab, but it returns to state 0, so the same stack
                    // can be looted again.
                    if (Game.IsControlJustPressed(GTA.Control.MeleeAttackLight))
                    {
                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, 0f);
                        sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Position.X, Position.Y, Position.Z, Rotation.X, Rotation.Y, Handle.Rotation.Z);
                        Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim, "anim@scripted@heist@ig1_table_grab@cash@male@", "exit", 1.0f, -1.0f, 3341, 16, 1148846080, 0);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Bag.Handle, sceneanim, "exit_bag", "anim@scripted@heist@ig1_table_grab@cash@male@", 1f, -1f, 0, 1148846080);
                        Function.Call(Hash.RENDER_SCRIPT_CAMS, false, true, 2000, false, false, 0);
                        while (Streamings.GetSyncScenePhase(sceneanim) < 0.999f)
                        {
                            Script.Wait(0);
                            continue;
                        }
                        Bag?.Dispose();
                        Bag = null;
                        DuffelBags.AddDuffel();
                        Game.Player.Character.Task.ClearAll();
                        Function.Call(Hash.SET_PED_GRAVITY, Game.Player.Character, true);
                        Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "DLC_HEI4/DLCHEI4_GENERIC_01");
                        Index = 0;
                    }
                    break;
                // Enter: runs once, blocking until the enter animation ends, then starts the grab.
                case 69:
                    Streamings.RequestAnimDict("anim@scripted@heist@ig1_table_grab@cash@male@", 5000);
                    Function.Call(Hash.SET_PED_GRAVITY, Game.Player.Character, true);
                    // Spawned at the player with collision off so it can follow the scene without
                    // colliding.
                    Bag = new Props("h4_p_h4_m_bag_var22_arm_s", Game.Player.Character.Position, 0f, true, false, false);
                    Bag.Handle.IsCollisionEnabled = false;
                    // Released and then requested again, so the bank is loaded afresh for this
                    // grab.
                    Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "DLC_HEI4/DLCHEI4_GENERIC_01");
                    Function.Call(Hash.REQUEST_SCRIPT_AUDIO_BANK, "DLC_HEI4/DLCHEI4_GENERIC_01", false);
                    // Removes the duffel for the length of the grab; the exits add it back.
                    DuffelBags.DeleteDuffel();
                    sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Position.X, Position.Y, Position.Z, Rotation.X, Rotation.Y, Rotation.Z);
                    sceneanim2 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Position.X, Position.Y, Position.Z, Rotation.X, Handle.Rotation.Y, Handle.Rotation.Z);
                    Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim, "anim@scripted@heist@ig1_table_grab@cash@male@", "enter", 1f, -1f, 3341, 16, 1148846080, 0);
                    Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Bag.Handle, sceneanim, "enter_bag", "anim@scripted@heist@ig1_table_grab@cash@male@", 1f, -1f, 0, 1148846080);
                    // Blocks the script until the enter animation is done.
                    while (Streamings.GetSyncScenePhase(sceneanim) < 0.999f)
                    {
                        Script.Wait(0);
                    }
                    sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Position.X, Position.Y, Position.Z, Rotation.X, Rotation.Y, Handle.Rotation.Z);
                    sceneanim2 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Position.X, Position.Y, Position.Z, Rotation.X, Handle.Rotation.Y, Rotation.Z);
                    Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim, "anim@scripted@heist@ig1_table_grab@cash@male@", "grab", 1.0f, -1.0f, 3341, 16, 1148846080, 0);
                    Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Bag.Handle, sceneanim, "grab_bag", "anim@scripted@heist@ig1_table_grab@cash@male@", 1f, -1f, 0, 1148846080);
                    Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Handle.Handle, sceneanim2, "grab_cash", "anim@scripted@heist@ig1_table_grab@cash@male@", 1f, -1f, 0, 1148846080);
                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, sceneanim, LastAnimPhase);
                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, sceneanim2, LastAnimPhase);
                    // LastAnimPhase is 0 on a fresh looter, so the first grab starts from the
                    // beginning, with the same rate and grace period as a resumed grab.
                    Speed = 0.6f;
                    // The first decay waits 800 ms, twice the normal 400 ms step, so the grab
                    // holds its starting rate a little longer.
                    GameTimer = Game.GameTime + 800;
                    Index = 1;
                    break;
            }
        }
    }
}
