/*
 * Places a dryer prop with a money prop beside it and runs a looting sequence on it, one step per
 * Update call. Create spawns the props at the stored position; Update then moves through three
 * states kept in Index. In state 0 the player walks in and idle clips start. In state 1 tapping
 * Attack drives the grab clips, and the grab scene reaching its end starts the exit clip. In state
 * 2 the camera blends out, the dryer is swapped for another model, the temporary props are removed
 * and IsLooted is set. Delete removes whatever props still exist.
 */
using System;
using LanviTec.Anims.Looting;
using LanviTec.Core;
using LanviTec.Entity;
using LanviTec.GameWorld;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using Screen = GTA.UI.Screen;

namespace LanviTec.Anims.Looting
{
    /// <summary>
    /// Lifecycle for a looter: Create once to spawn its props, Update every tick while it lives,
    /// Delete to remove what it spawned.
    /// </summary>
    public interface ILooter
    {
        void Create();
        void Update();
        void Delete();
    }


    public class WashingMachineLooter : ILooter
    {
        /// <summary>
        /// Synchronized scene that drives the player, the bag and, outside the grab clip, the
        /// money. A new scene is created each time a clip starts, and this field then holds the new
        /// one.
        /// </summary>
        public int sceneanim;

        /// <summary>
        /// Second synchronized scene at the same origin. It carries the dryer, and the money during
        /// a grab. Its rate is always set together with sceneanim.
        /// </summary>
        public int sceneanim2;

        /// <summary>
        /// Game time in milliseconds after which Speed drops by another 0.1. A tap pushes it 800 ms
        /// ahead and each drop pushes it 400 ms ahead.
        /// </summary>
        public int GameTimer;

        /// <summary>
        /// Created in Create, updated at the start of every Update, and disposed in state 2 once
        /// the script cameras have blended out.
        /// </summary>
        public OrbitCamera _camera;

        /// <summary>
        /// Backing value used while Handle is null or no longer exists, so a position can be set
        /// before Create spawns the prop.
        /// </summary>
        private Vector3 _position;

        private float _heading;

        /// <summary>
        /// Reads from the live dryer prop when there is one, otherwise from the stored value. The
        /// setter updates both.
        /// </summary>
        public Vector3 Position
        {
            get => Handle != null && Handle.Exists() ? Handle.Position : _position;
            set
            {
                _position = value;
                if (Handle != null) Handle.Position = value;
            }
        }

        public float Heading
        {
            get => Handle != null && Handle.Exists() ? Handle.Heading : _heading;
            set
            {
                _heading = value;
                if (Handle != null) Handle.Heading = value;
            }
        }

        /// <summary>
        /// The dryer prop. Scene origins, the distance check and the clip offsets all come from its
        /// position and rotation. State 2 replaces it with a prop of another model.
        /// </summary>
        public Prop Handle;
        /// <summary>
        /// Spawned at the player when looting starts and deleted in state 2.
        /// </summary>
        public Prop Bag;

        /// <summary>
        /// Spawned at the start point of the "enter_dryermoney" clip. Deleted when the grab
        /// finishes or in state 2, whichever runs first.
        /// </summary>
        public Prop Money;

        /// <summary>
        /// Once true, state 0 no longer shows the prompt. Nothing shown sets it back to false.
        /// </summary>
        public bool IsLooted { get; set; }

        /// <summary>
        /// Playback rate for both scenes while grabbing. Each tap adds 0.1 and each timeout takes
        /// 0.1 away. It is clamped to 0..1 at the top of state 1, one tick after it leaves that
        /// range: 1.0 plus a tap gives 1.1 for that tick, then 1.0.
        /// </summary>
        public float Speed;

        /// <summary>
        /// Handle is still null here, so the setters only store the values.
        /// </summary>
        public WashingMachineLooter(Vector3 position, float heading)
        {
            Position = position;
            Heading = heading;
        }


        /// <summary>
        /// Looting state: 0 waits for the prompt, 1 runs the grab minigame, 2 finishes and resets.
        /// </summary>
        public int Index = 0;

        public void Create()
        {
            // Handle is not assigned yet, so Position and Heading return the values stored by the
            // constructor.
            Handle = World.CreateProp(EntityBase.RequestModel("m23_2_prop_m32_prtmachine_dryer_op"), Position,
                false,
                false);
            Handle.Heading = Heading;
            Handle.IsPositionFrozen = true;
            // The clip dictionary is loaded so the two offset queries below can read the clip's
            // start transform.
            Streamings.RequestAnimDict("anim@scripted@cbr1@ig1_washmach_grab_cash@male@", 5000);

            // Start position of the "enter_dryermoney" clip, relative to the dryer's current
            // transform, so the money appears where the clip begins.
            var moneyPosition = Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_POSITION,
                "anim@scripted@cbr1@ig1_washmach_grab_cash@male@",
                "enter_dryermoney", Handle.Position.X, Handle.Position.Y, Handle.Position.Z,
                Handle.Rotation.X, Handle.Rotation.Y,
                Handle.Rotation.Z, 2);
            
            var moneyRotation = Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_ROTATION,
                "anim@scripted@cbr1@ig1_washmach_grab_cash@male@",
                "enter_dryermoney", Handle.Position.X, Handle.Position.Y, Handle.Position.Z,
                Handle.Rotation.X, Handle.Rotation.Y,
                Handle.Rotation.Z, 2);

            Money = World.CreateProp(EntityBase.RequestModel("m23_2_prop_m32_money_dry_01a"),
                moneyPosition,
                moneyRotation, false, false);
            // Released once the offsets are read. Update requests the dictionary again when
            // looting starts.
            Streamings.RemoveAnimDict("anim@scripted@cbr1@ig1_washmach_grab_cash@male@");
            _camera = new OrbitCamera();
        }

        /// <summary>
        /// Each prop is checked for null, so this also works before Create or after state 2 has
        /// already cleared Bag and Money.
        /// </summary>
        public void Delete()
        {
            Handle?.Delete();
            Handle?.MarkAsNoLongerNeeded();
            Handle = null;
            
            Money?.Delete();
            Money?.MarkAsNoLongerNeeded();
            Money = null;
            
            Bag?.Delete();
            Bag?.MarkAsNoLongerNeeded();
            Bag = null;
            
            Streamings.RemoveAnimDict("anim@scripted@cbr1@ig1_washmach_grab_cash@male@");
        }


        /// <summary>
        /// Call once per tick. States 0 and 2 block inside Script.Wait loops, so Update does not
        /// return until the walk-in or the camera blend has finished.
        /// </summary>
        public void Update()
        {
            _camera?.Update();
            switch (Index)
            {
                case 0:
                {
                    // Needs Create to have run, because Handle is read without a null check. The
                    // prompt shows only within 2 units of the dryer.
                    if (Game.Player.Character.Position.DistanceTo(Handle.Position) < 2 && !IsLooted)
                    {
                        Screen.ShowHelpTextThisFrame(
                            "Press ~INPUT_CONTEXT~ to loot the Washing Machine");
                        if (Game.IsControlJustPressed(Control.Context))
                        {
                            Streamings.RequestAnimDict("anim@scripted@cbr1@ig1_washmach_grab_cash@male@", 5000);

                            // Start transform of the player's "enter" clip. The player slides
                            // there first so the clip starts lined up with the dryer.
                            var pedStartPosition = Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_POSITION,
                                "anim@scripted@cbr1@ig1_washmach_grab_cash@male@",
                                "enter", Handle.Position.X, Handle.Position.Y, Handle.Position.Z,
                                Handle.Rotation.X, Handle.Rotation.Y,
                                Handle.Rotation.Z, 0f, 2);
                            var pedStartRotation = Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_ROTATION,
                                "anim@scripted@cbr1@ig1_washmach_grab_cash@male@",
                                "enter", Handle.Position.X, Handle.Position.Y, Handle.Position.Z,
                                Handle.Rotation.X, Handle.Rotation.Y,
                                Handle.Rotation.Z, 0f, 2);
                            unsafe
                            {
                                // The sequence id is written through the pointer by
                                // OPEN_SEQUENCE_TASK. Inside the sequence the slide task takes ped
                                // 0, and it faces the clip's Z rotation at speed 0.75.
                                int sequence = 0;
                                Function.Call(Hash.OPEN_SEQUENCE_TASK, (void*)&sequence);
                                Function.Call(Hash.TASK_PED_SLIDE_TO_COORD, 0, pedStartPosition.X,
                                    pedStartPosition.Y, pedStartPosition.Z, pedStartRotation.Z, 0.75f);
                                Function.Call(Hash.CLOSE_SEQUENCE_TASK, sequence);
                                Function.Call(Hash.TASK_PERFORM_SEQUENCE, Game.Player.Character, sequence);
                                // Clearing after TASK_PERFORM_SEQUENCE only frees the sequence id;
                                // the player keeps running the task.
                                Function.Call(Hash.CLEAR_SEQUENCE_TASK, (void*)&sequence);

                                // GET_SEQUENCE_PROGRESS returns -1 when no sequence is running.
                                // The 500 ms wait lets the sequence begin first, so the loop does
                                // not stop on -1 before the slide has even started.
                                Script.Wait(500);
                                while (!(Function.Call<int>(Hash.GET_SEQUENCE_PROGRESS,
                                       Game.Player.Character) == -1))
                                    Script.Wait(0);

                                // DuffelBags.DeleteDuffel here is matched by DuffelBags.AddDuffel
                                // in state 2, while the bag prop below takes part in the clips.
                                DuffelBags.DeleteDuffel();
                                
                                // bag
                                Bag = World.CreateProp(EntityBase.RequestModel("ch_p_m_bag_var02_arm_s"),
                                    Game.Player.Character.Position,
                                    Game.Player.Character.Rotation,
                                    false,
                                    false);
                                // scene
                                sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE,
                                    Handle.Position.X,
                                    Handle.Position.Y,
                                    Handle.Position.Z, Handle.Rotation.X,
                                    Handle.Rotation.Y,
                                    Handle.Rotation.Z);
                                // sceneanim carries the player, the money and the bag; sceneanim2
                                // carries only the dryer. Both share the dryer's position and
                                // rotation.
                                sceneanim2 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE,
                                    Handle.Position.X,
                                    Handle.Position.Y,
                                    Handle.Position.Z,
                                    Handle.Rotation.X,
                                    Handle.Rotation.Y,
                                    Handle.Rotation.Z);
                                // task synchronized scene
                                Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim,
                                    "anim@scripted@cbr1@ig1_washmach_grab_cash@male@", "idle", 4f, -15f, 3341, 16,
                                    1148846080,
                                    0); // idle
                                Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Handle, sceneanim2, "idle_dryer",
                                    "anim@scripted@cbr1@ig1_washmach_grab_cash@male@", 1f, 1f, 0, 1f); // dryer
                                Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Money, sceneanim, "idle_dryermoney",
                                    "anim@scripted@cbr1@ig1_washmach_grab_cash@male@", 1f, -1f, 0,
                                    1148846080); // money
                                Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Bag, sceneanim, "idle_bag",
                                    "anim@scripted@cbr1@ig1_washmach_grab_cash@male@", 1f, -1f, 0,
                                    1148846080); // bag
                                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_LOOPED, sceneanim, true);
                                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_LOOPED, sceneanim2, true);
                                while (Streamings.GetSyncScenePhase(sceneanim) < 0.999f) Script.Wait(0);
                                // After one full idle pass, the dryer scene is held at its last
                                // frame and the player scene is reset to phase 0 at rate 0.
                                // Nothing moves until the first tap raises Speed.
                                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, 0f);
                                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, sceneanim2, 1f);
                                Speed = 0f;
                                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim, Speed);
                                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, sceneanim, 0f);
                                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, Speed);
                                Index = 1;
                            }
                        }
                    }
                }
                    break;
                case 1:
                    // Runs every tick until the grab finishes.
                    Screen.ShowHelpText("Repeatedly tap ~INPUT_ATTACK~ to quickly grab the cash.", -1, false, false);
                    if (Speed > 1)
                    {
                        Speed = 1;
                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim, Speed);
                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, Speed);
                    }

                    if (Speed < 0)
                    {
                        Speed = 0;
                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim, Speed);
                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, Speed);
                    }

                    // Each tap starts fresh grab scenes from phase 0: the player and bag on
                    // sceneanim, the money on sceneanim2. For example, a tap at game time 10000
                    // sets Speed from 0.3 to 0.4 and delays the next drop until 10800.
                    if (Game.IsControlJustPressed(Control.Attack))
                    {
                        Speed += 0.1f;
                        sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE,
                            Handle.Position.X, Handle.Position.Y,
                            Handle.Position.Z, Handle.Rotation.X, Handle.Rotation.Y, Handle.Rotation.Z);
                        sceneanim2 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE,
                            Handle.Position.X, Handle.Position.Y,
                            Handle.Position.Z, Handle.Rotation.X, Handle.Rotation.Y, Handle.Rotation.Z);
                        Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim,
                            "anim@scripted@cbr1@ig1_washmach_grab_cash@male@", "grab", 4f, -15f, 3341, 16,
                            1148846080, 0); // grab
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Money, sceneanim2, "grab_dryermoney",
                            "anim@scripted@cbr1@ig1_washmach_grab_cash@male@", 1000f, 1000f); // money
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Bag, sceneanim, "grab_bag",
                            "anim@scripted@cbr1@ig1_washmach_grab_cash@male@", 1f, -1f, 0,
                            1148846080); // bag

                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim, Speed);
                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, Speed);
                        GameTimer = Game.GameTime + 800;
                    }

                    // On ticks without a tap, Speed drops by 0.1 once game time passes GameTimer.
                    // With no more taps, a tap at 10000 is followed by drops at about 10801 and
                    // 11201.
                    if (!Game.IsControlJustPressed(Control.Attack))
                    {
                        if (Game.GameTime > GameTimer)
                        {
                            Speed -= 0.1f;
                            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim, Speed);
                            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneanim2, Speed);
                            GameTimer = Game.GameTime + 400;
                        }

                        // Below 0.4 the looped idle scenes are rebuilt, with the dryer back on
                        // sceneanim2. The check on the player's idle clip stops this from
                        // restarting the idle every tick.
                        if (Speed < 0.4f && !Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM,
                                Game.Player.Character, "anim@scripted@cbr1@ig1_washmach_grab_cash@male@", "idle", 3))
                        {
                            sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Handle.Position.X,
                                Handle.Position.Y,
                                Handle.Position.Z, Handle.Rotation.X, Handle.Rotation.Y, Handle.Rotation.Z);
                            sceneanim2 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Handle.Position.X,
                                Handle.Position.Y,
                                Handle.Position.Z, Handle.Rotation.X, Handle.Rotation.Y, Handle.Rotation.Z);
                            Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim,
                                "anim@scripted@cbr1@ig1_washmach_grab_cash@male@", "idle", 4f, -15f, 3341, 16,
                                1148846080, 0);
                            Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Handle, sceneanim2, "idle_dryer",
                                "anim@scripted@cbr1@ig1_washmach_grab_cash@male@", 1f, 1f, 0, 1f);
                            Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Money, sceneanim, "idle_dryermoney",
                                "anim@scripted@cbr1@ig1_washmach_grab_cash@male@", 1f, -1f, 0, 1148846080);
                            Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Bag, sceneanim, "idle_bag",
                                "anim@scripted@cbr1@ig1_washmach_grab_cash@male@", 1f, -1f, 0, 1148846080);
                            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_LOOPED, sceneanim, true);
                            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_LOOPED, sceneanim2, true);
                        }
                    }


                    // The grab scene reaching its end means all the cash is taken: the money prop
                    // is removed and the exit clip plays. Below 0.4 the scene is the idle loop,
                    // whose end is no grab.
                    if (Speed >= 0.4f && Streamings.GetSyncScenePhase(sceneanim) > 0.999f)
                    {
                        if (Money != null)
                        {
                            Money.Delete();
                            Money.MarkAsNoLongerNeeded();
                            Money = null;
                        }

                        // The exit clip plays on a new scene for the player and the bag only.
                        // State 2 starts on the next tick.
                        sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Handle.Position.X,
                            Handle.Position.Y,
                            Handle.Position.Z, Handle.Rotation.X, Handle.Rotation.Y, Handle.Rotation.Z);
                        Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim,
                            "anim@scripted@cbr1@ig1_washmach_grab_cash@male@", "exit", 4f, -15f, 3341, 16,
                            1148846080, 0); // exit
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Bag, sceneanim, "exit_bag",
                            "anim@scripted@cbr1@ig1_washmach_grab_cash@male@", 1f, -1f, 0, 1148846080);
                        Index = 2;
                    }

                    break;
                case 2:
                    // Hands rendering back from the script cameras with a 3000 ms ease. The loop
                    // waits out those 3000 ms of game time so the orbit camera is disposed only
                    // after the blend.
                    Function.Call(Hash.RENDER_SCRIPT_CAMS, false, true, 3000, false, false, 0);
                    int blendEnd = Game.GameTime + 3000;
                    while (Game.GameTime < blendEnd)
                        Script.Wait(0);

                    _camera.Dispose();
                    
                    // After Delete, Handle.Exists() is false, so the Position and Heading used for
                    // the new prop come from the stored fields. The new prop is not frozen, unlike
                    // the one made in Create.
                    Handle.Delete();
                    Handle.MarkAsNoLongerNeeded();
                    
                    Handle = World.CreateProp(
                        EntityBase.RequestModel("m23_2_prop_m32_dryer_op_01a"),
                        Position, false,
                        false);
                    Handle.Heading = Heading;
                    
                    if (Bag != null)
                    {
                        Bag.Delete();
                        Bag.MarkAsNoLongerNeeded();
                        Bag = null;
                    }

                    if (Money != null)
                    {
                        Money.Delete();
                        Money.MarkAsNoLongerNeeded();
                        Money = null;
                    }

                    // Clearing the player's tasks ends the exit clip. Index returns to 0, but
                    // IsLooted keeps state 0 from prompting again.
                    DuffelBags.AddDuffel();
                    Game.Player.Character.Task.ClearAll();
                    IsLooted = true;
                    Index = 0;
                    break;
            }
        }
    }
}
