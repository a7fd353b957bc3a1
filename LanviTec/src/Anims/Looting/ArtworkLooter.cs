/*
 * Runs a scripted scene in which the player cuts a painting out of its frame at a fixed spot.
 * Create places a hidden, frozen cabinet prop as the anchor and spawns the painting where the
 * first clip expects it. Update runs five steps that each show a prompt, wait for one control
 * press and then play synchronized clips for the character, painting, blade, bag and camera, all
 * anchored at the cabinet. Inside a step the method blocks with Script.Wait(0) until the
 * transition clip is nearly done, then starts a looped idle scene and moves Index to the next
 * step. Delete removes the props and the camera and releases the audio bank and animation
 * dictionary. Create must run before Update, and Ver picks the clip set that every animation name
 * is built from.
 */
using LanviTec.Core;
using LanviTec.Entity;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using static LanviTec.Entity.EntityBase;
using static GTA.Native.Function;

namespace LanviTec.Anims.Looting
{
    /// <summary>
    /// Holds looting logic for a painting that is cut out of its frame.
    /// </summary>
    public class ArtworkLooter : ILooter
    {
        /// <summary>
        /// The painting prop spawned by Create and bound to a scene at every step. Unlike Blade and
        /// Bag it is not deleted when the sequence ends; only Delete removes it.
        /// </summary>
        public Prop Painting { get; set; }

        /// <summary>
        /// Anchor prop whose Position and Rotation are the origin of every synchronized scene and
        /// of the painting's start offset. Create makes it hidden, frozen and without collision, so
        /// it neither shows nor blocks anyone, and it lasts until Delete.
        /// </summary>
        public Prop Cabinet { get; set; }

        /// <summary>
        /// Knife prop created at the character's position on the step 1 press and deleted at the
        /// end of step 5 or by Delete, whichever comes first.
        /// </summary>
        public Prop Blade { get; set; }

        /// <summary>
        /// Bag prop with the same lifetime as Blade: created on the step 1 press and removed once
        /// the exit clip has been waited on.
        /// </summary>
        public Prop Bag { get; set; }

        /// <summary>
        /// Animated camera created on the step 1 press and used as the rendering camera for the
        /// whole sequence. Step 5 stops rendering through it but leaves the object in this field,
        /// so it is destroyed only by Delete.
        /// </summary>
        public Camera Camera { get; set; }

        public int Value { get; set; }

        /// <summary>
        /// Set once step 5 completes. After that, step 1 returns at its first check, so this
        /// instance cannot start the sequence again.
        /// </summary>
        public bool IsLooted { get; set; }

        /// <summary>
        /// World position where Create places the anchor cabinet; the scene origin comes from the
        /// cabinet rather than from this value directly.
        /// </summary>
        public Vector3 Position { get; set; }

        /// <summary>
        /// Heading given to both the cabinet and the painting in Create. The cabinet's resulting
        /// rotation then orients every synchronized scene in Update.
        /// </summary>
        public float Heading { get; set; }

        /// <summary>
        /// Clip-set number built into every animation name as "ver_0" + Ver. For example, Ver = 2
        /// gives "ver_02_top_left_enter". Step 5 starts an exit camera clip only when Ver is 1 or
        /// 2.
        /// </summary>
        public int Ver = 1;
        /// <summary>
        /// Current step of Update, from 1 to 5. Each completed step moves it up by one, and step 5
        /// sets it back to 1.
        /// </summary>
        public int Index = 1;
        /// <summary>
        /// Handle of the synchronized scene that Update created most recently. Each new scene
        /// overwrites it, and every phase-wait loop polls this latest handle.
        /// </summary>
        public int syncanim;

        /// <summary>
        /// Only stores the placement and the clip set; no entity exists until Create is called.
        /// </summary>
        public ArtworkLooter(Vector3 position, float heading, int version = 1)
        {
            Position = position;
            Heading = heading;
            Ver = version;
        }

        /// <summary>
        /// Tears down whatever this looter has made and can be called at any step. Each prop is
        /// checked for null and then set to null, so a repeated call skips it. The audio bank
        /// release and dictionary removal run on every call.
        /// </summary>
        public void Delete()
        {
            if (Painting != null)
            {
                Painting.Delete();
                Painting.MarkAsNoLongerNeeded();
                Painting = null;
            }
            if (Cabinet != null)
            {
                Cabinet.Delete();
                Cabinet.MarkAsNoLongerNeeded();
                Cabinet = null;
            }
            // The camera exists only after the step 1 press, and step 5 leaves it in place, so
            // this is where it is destroyed.
            if (Camera != null)
            {
                Camera.Delete();
                Camera = null;
            }
            if (Blade != null)
            {
                Blade.Delete();
                Blade.MarkAsNoLongerNeeded();
                Blade = null;
            }
            if (Bag != null)
            {
                Bag.Delete();
                Bag.MarkAsNoLongerNeeded();
                Bag = null;
            }
            // Released here as well as at the end of step 5, so a looter removed mid-sequence does
            // not keep holding the bank.
            Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, new GTA.Native.InputArgument[]
            {
                "DLC_HEIST3/HEIST_FINALE_STEAL_PAINTINGS"
            });
            // Unloads the dictionary that Create and step 1 request.
            Streamings.RemoveAnimDict("anim_heist@hs3f@ig11_steal_painting@male@");
        }

        /// <summary>
        /// Builds the static setup that Update depends on: the dictionary request, the anchor
        /// cabinet, and the painting placed at the enter clip's starting point.
        /// </summary>
        public void Create()
        {
            // Only requests the dictionary here. Step 1 is where the code polls until it has
            // loaded.
            Call(Hash.REQUEST_ANIM_DICT, new GTA.Native.InputArgument[]
            {
                "anim_heist@hs3f@ig11_steal_painting@male@"
            });
            // The cabinet acts only as an anchor: the lines below freeze it, turn off its
            // collision and hide it, while Update keeps reading its position and rotation.
            Cabinet = World.CreatePropNoOffset(RequestModel("ch_prop_ch_sec_cabinet_02a"), Position, false);
            Cabinet.Heading = Heading;
            Cabinet.IsPositionFrozen = true;
            Cabinet.IsCollisionEnabled = false;
            Cabinet.IsVisible = false;
            // Asks the game where the painting's enter clip begins, given the cabinet's position
            // and heading. The painting then starts exactly where the step 1 scene will first pose
            // it, instead of jumping when the scene begins.
            Vector3 paintingPosition = Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_POSITION, new GTA.Native.InputArgument[]
            {
                "anim_heist@hs3f@ig11_steal_painting@male@",
                "ver_0" + Ver + "_top_left_enter_ch_prop_vault_painting_01a",
                Cabinet.Position.X,
                Cabinet.Position.Y,
                Cabinet.Position.Z,
                0f,
                0f,
                Cabinet.Heading,
                2
            });
            // Spawned at that computed offset; it stays visible and unfrozen because the scenes
            // animate it.
            Painting = World.CreatePropNoOffset(RequestModel("h4_prop_h4_painting_01a"), paintingPosition, false);
            Painting.Heading = Heading;
        }

        /// <summary>
        /// Advances the sequence by at most one step per call. On a call with no matching press it
        /// only shows the step's prompt and returns. On the press frame it plays the step's
        /// transition scene, blocks until the clip is 99.9% through, starts a looped idle scene and
        /// moves Index on. Because of that blocking, one call can last for the whole length of a
        /// clip.
        /// </summary>
        public void Update()
        {
            // Every scene origin below reads this reference, so Update needs Create to have run
            // first.
            Prop cabinet = Cabinet;
            switch (Index)
            {
                // Entry step: waits until the player is close and presses the context control. It
                // then creates the blade, bag and camera, loads the audio bank and plays the enter
                // clip before looping the first idle.
                case 1:
                    // After a finished sequence this returns before any prompt is shown.
                    if (IsLooted) { return; }
                    // The prompt is shown and the press read only within 2 units of the cabinet;
                    // farther away this step does nothing.
                    if (Game.Player.Character.Position.DistanceTo(cabinet.Position) < 2)
                    {
                        Screen.ShowHelpText("Press ~INPUT_CONTEXT~ to cut the painting.", -1, true, false);
                        // IsControlJustPressed is true only on the frame the control goes down, so
                        // holding the key does not start the step again on later calls.
                        if (Game.IsControlJustPressed(Control.Context))
                        {
                            // Requested again and then polled once per frame until loaded, because
                            // every clip below needs the dictionary resident.
                            Call(Hash.REQUEST_ANIM_DICT, new GTA.Native.InputArgument[]
                            {
                                "anim_heist@hs3f@ig11_steal_painting@male@"
                            });
                            while (!Call<bool>(Hash.HAS_ANIM_DICT_LOADED, new GTA.Native.InputArgument[]
                            {
                                "anim_heist@hs3f@ig11_steal_painting@male@"
                            }))
                            {
                                Script.Wait(0);
                            }
                            // Weapon switching stays locked for the whole sequence and is turned
                            // back on at the end of step 5.
                            Game.Player.Character.CanSwitchWeapons = false;
                            Camera = Call<Camera>(Hash.CREATE_CAM, new GTA.Native.InputArgument[]
                            {
                                "DEFAULT_ANIMATED_CAMERA",
                                0
                            });
                            // Both props start at the character's position; binding them to the
                            // scene below moves them to their clip positions.
                            Blade = World.CreateProp(RequestModel("w_me_switchblade"), Game.Player.Character.Position, false, false);
                            Bag = World.CreateProp(RequestModel("hei_p_m_bag_var22_arm_s"), Game.Player.Character.Position, false, false);
                            // Paired with AddDuffel at the end of step 5, so the existing duffel
                            // is removed while the Bag prop is animated.
                            DuffelBags.DeleteDuffel();
                            // Any earlier hold on the bank is released before it is requested
                            // again.
                            Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, new GTA.Native.InputArgument[]
                            {
                                "DLC_HEIST3/HEIST_FINALE_STEAL_PAINTINGS"
                            });
                            Call(Hash.REQUEST_SCRIPT_AUDIO_BANK, new GTA.Native.InputArgument[]
                            {
                                "DLC_HEIST3/HEIST_FINALE_STEAL_PAINTINGS",
                                -1,
                                false
                            });
                            // Enter scene anchored at the cabinet's position and rotation. The
                            // character, painting, blade, bag and camera are all bound to this one
                            // handle so their clips stay in step with each other.
                            syncanim = Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, new GTA.Native.InputArgument[]
                            {
                                cabinet.Position.X,
                                cabinet.Position.Y,
                                cabinet.Position.Z,
                                cabinet.Rotation.X,
                                cabinet.Rotation.Y,
                                cabinet.Rotation.Z,
                                2
                            });
                            // Every TASK_SYNCHRONIZED_SCENE call in this class passes these same
                            // trailing arguments; only the scene handle and clip name change.
                            Call(Hash.TASK_SYNCHRONIZED_SCENE, new GTA.Native.InputArgument[]
                            {
                                Game.Player.Character,
                                syncanim,
                                "anim_heist@hs3f@ig11_steal_painting@male@",
                                "ver_0" + Ver + "_top_left_enter",
                                1f,
                                -1f,
                                3341,
                                16,
                                1148846080,
                                0
                            });
                            // Each prop clip name is the character's clip name plus a prop suffix.
                            // For example, with Ver = 1 the painting plays
                            // "ver_01_top_left_enter_ch_prop_vault_painting_01a".
                            Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, new GTA.Native.InputArgument[]
                            {
                                Painting,
                                syncanim,
                                "ver_0" + Ver + "_top_left_enter_ch_prop_vault_painting_01a",
                                "anim_heist@hs3f@ig11_steal_painting@male@",
                                1f,
                                -1f,
                                0,
                                1148846080
                            });
                            Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, new GTA.Native.InputArgument[]
                            {
                                Blade,
                                syncanim,
                                "ver_0" + Ver + "_top_left_enter_w_me_switchblade",
                                "anim_heist@hs3f@ig11_steal_painting@male@",
                                1f,
                                -1f,
                                0,
                                1148846080
                            });
                            Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, new GTA.Native.InputArgument[]
                            {
                                Bag,
                                syncanim,
                                "ver_0" + Ver + "_top_left_enter_hei_p_m_bag_var22_arm_s",
                                "anim_heist@hs3f@ig11_steal_painting@male@",
                                1f,
                                -1f,
                                0,
                                1148846080
                            });
                            // The camera clip is bound to the same scene, so the view follows the
                            // character's clip frame by frame.
                            Call(Hash.PLAY_SYNCHRONIZED_CAM_ANIM, new GTA.Native.InputArgument[]
                            {
                                Camera,
                                syncanim,
                                "ver_0" + Ver + "_top_left_enter_cam_tre",
                                "anim_heist@hs3f@ig11_steal_painting@male@",
                                1f,
                                -1f,
                                0,
                                1148846080
                            });
                            // From here the view comes from the animated camera until step 5 sets
                            // RenderingCamera back to null.
                            World.RenderingCamera = Camera;
                            // Yields one frame at a time until the enter scene's phase reaches
                            // 0.999. The whole Update call stays inside this loop, and the call
                            // does not return until that phase is reached.
                            while (Streamings.GetSyncScenePhase(syncanim) < 0.999f)
                            {
                                Script.Wait(0);
                            }
                            // Idle scene held while the player chooses the next cut. Unlike the
                            // enter scene, it is created without the trailing argument.
                            syncanim = Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, new GTA.Native.InputArgument[]
                            {
                                cabinet.Position.X,
                                cabinet.Position.Y,
                                cabinet.Position.Z,
                                cabinet.Rotation.X,
                                cabinet.Rotation.Y,
                                cabinet.Rotation.Z
                            });
                            Call(Hash.TASK_SYNCHRONIZED_SCENE, new GTA.Native.InputArgument[]
                            {
                                Game.Player.Character,
                                syncanim,
                                "anim_heist@hs3f@ig11_steal_painting@male@",
                                "ver_0" + Ver + "_cutting_top_left_idle",
                                1f,
                                -1f,
                                3341,
                                16,
                                1148846080,
                                0
                            });
                            Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, new GTA.Native.InputArgument[]
                            {
                                Painting,
                                syncanim,
                                "ver_0" + Ver + "_cutting_top_left_idle_ch_prop_vault_painting_01a",
                                "anim_heist@hs3f@ig11_steal_painting@male@",
                                1f,
                                -1f,
                                0,
                                1148846080
                            });
                            Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, new GTA.Native.InputArgument[]
                            {
                                Blade,
                                syncanim,
                                "ver_0" + Ver + "_cutting_top_left_idle_w_me_switchblade",
                                "anim_heist@hs3f@ig11_steal_painting@male@",
                                1f,
                                -1f,
                                0,
                                1148846080
                            });
                            Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, new GTA.Native.InputArgument[]
                            {
                                Bag,
                                syncanim,
                                "ver_0" + Ver + "_cutting_top_left_idle_hei_p_m_bag_var22_arm_s",
                                "anim_heist@hs3f@ig11_steal_painting@male@",
                                1f,
                                -1f,
                                0,
                                1148846080
                            });
                            Call(Hash.PLAY_SYNCHRONIZED_CAM_ANIM, new GTA.Native.InputArgument[]
                            {
                                Camera,
                                syncanim,
                                "ver_0" + Ver + "_cutting_top_left_idle_cam",
                                "anim_heist@hs3f@ig11_steal_painting@male@",
                                1f,
                                -1f,
                                0,
                                1148846080
                            });
                            // Looping keeps the character and props posed for as many frames as
                            // the player takes to press the next control.
                            Call(Hash.SET_SYNCHRONIZED_SCENE_LOOPED, new GTA.Native.InputArgument[]
                            {
                                syncanim,
                                true
                            });
                            // Later calls go to step 2; IsLooted stays false until the sequence
                            // finishes.
                            Index = 2;
                        }
                    }
                    break;
                // Step 2 has no distance check; each call only shows the prompt and reads the
                // press.
                case 2:
                    Screen.ShowHelpText("Use ~INPUT_MOVE_RIGHT_ONLY~ to cut right.", -1, true, false);
                    // On the press, the transition scene plays the top_left_to_right clips. The
                    // looped idle after it uses the top_right_idle clips.
                    if (Game.IsControlJustPressed(Control.MoveRight))
                    {
                        // The new handle replaces the looped idle in syncanim, so the wait below
                        // follows this cut.
                        syncanim = Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, new GTA.Native.InputArgument[]
                        {
                            cabinet.Position.X,
                            cabinet.Position.Y,
                            cabinet.Position.Z,
                            cabinet.Rotation.X,
                            cabinet.Rotation.Y,
                            cabinet.Rotation.Z
                        });
                        Call(Hash.TASK_SYNCHRONIZED_SCENE, new GTA.Native.InputArgument[]
                        {
                            Game.Player.Character,
                            syncanim,
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            "ver_0" + Ver + "_cutting_top_left_to_right",
                            1f,
                            -1f,
                            3341,
                            16,
                            1148846080,
                            0
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, new GTA.Native.InputArgument[]
                        {
                            Blade,
                            syncanim,
                            "ver_0" + Ver + "_cutting_top_left_to_right_w_me_switchblade",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, new GTA.Native.InputArgument[]
                        {
                            Bag,
                            syncanim,
                            "ver_0" + Ver + "_cutting_top_left_to_right_hei_p_m_bag_var22_arm_s",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_CAM_ANIM, new GTA.Native.InputArgument[]
                        {
                            Camera,
                            syncanim,
                            "ver_0" + Ver + "_cutting_top_left_to_right_cam",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, new GTA.Native.InputArgument[]
                        {
                            Painting,
                            syncanim,
                            "ver_0" + Ver + "_cutting_top_left_to_right_ch_prop_vault_painting_01a",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        // Same blocking wait as in step 1: the call stays here until the cut
                        // reaches phase 0.999.
                        while (Streamings.GetSyncScenePhase(syncanim) < 0.999f)
                        {
                            Script.Wait(0);
                        }
                        // Fresh scene at the same anchor for the idle that follows this cut.
                        syncanim = Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, new GTA.Native.InputArgument[]
                        {
                            cabinet.Position.X,
                            cabinet.Position.Y,
                            cabinet.Position.Z,
                            cabinet.Rotation.X,
                            cabinet.Rotation.Y,
                            cabinet.Rotation.Z
                        });
                        Call(Hash.TASK_SYNCHRONIZED_SCENE, new GTA.Native.InputArgument[]
                        {
                            Game.Player.Character,
                            syncanim,
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            "ver_0" + Ver + "_cutting_top_right_idle",
                            1f,
                            -1f,
                            3341,
                            16,
                            1148846080,
                            0
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, new GTA.Native.InputArgument[]
                        {
                            Painting,
                            syncanim,
                            "ver_0" + Ver + "_cutting_top_right_idle_ch_prop_vault_painting_01a",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, new GTA.Native.InputArgument[]
                        {
                            Blade,
                            syncanim,
                            "ver_0" + Ver + "_cutting_top_right_idle_w_me_switchblade",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, new GTA.Native.InputArgument[]
                        {
                            Bag,
                            syncanim,
                            "ver_0" + Ver + "_cutting_top_right_idle_hei_p_m_bag_var22_arm_s",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_CAM_ANIM, new GTA.Native.InputArgument[]
                        {
                            Camera,
                            syncanim,
                            "ver_0" + Ver + "_cutting_top_right_idle_cam",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        // This idle loops until the step 3 press.
                        Call(Hash.SET_SYNCHRONIZED_SCENE_LOOPED, new GTA.Native.InputArgument[]
                        {
                            syncanim,
                            true
                        });
                        // Later calls go to step 3.
                        Index = 3;
                    }
                    break;
                // Step 3 follows the same pattern as step 2, using the right_top_to_bottom clips
                // for the cut and the bottom_right_idle clips for the loop.
                case 3:
                    Screen.ShowHelpText("Use ~INPUT_MOVE_DOWN_ONLY~ to cut down.", -1, true, false);
                    if (Game.IsControlJustPressed(Control.MoveDown))
                    {
                        // Replaces the looped idle from step 2; all five entities are bound to
                        // this handle.
                        syncanim = Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, new GTA.Native.InputArgument[]
                        {
                            cabinet.Position.X,
                            cabinet.Position.Y,
                            cabinet.Position.Z,
                            cabinet.Rotation.X,
                            cabinet.Rotation.Y,
                            cabinet.Rotation.Z
                        });
                        Call(Hash.TASK_SYNCHRONIZED_SCENE, new GTA.Native.InputArgument[]
                        {
                            Game.Player.Character,
                            syncanim,
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            "ver_0" + Ver + "_cutting_right_top_to_bottom",
                            1f,
                            -1f,
                            3341,
                            16,
                            1148846080,
                            0
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, new GTA.Native.InputArgument[]
                        {
                            Blade,
                            syncanim,
                            "ver_0" + Ver + "_cutting_right_top_to_bottom_w_me_switchblade",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, new GTA.Native.InputArgument[]
                        {
                            Bag,
                            syncanim,
                            "ver_0" + Ver + "_cutting_right_top_to_bottom_hei_p_m_bag_var22_arm_s",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_CAM_ANIM, new GTA.Native.InputArgument[]
                        {
                            Camera,
                            syncanim,
                            "ver_0" + Ver + "_cutting_right_top_to_bottom_cam",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, new GTA.Native.InputArgument[]
                        {
                            Painting,
                            syncanim,
                            "ver_0" + Ver + "_cutting_right_top_to_bottom_ch_prop_vault_painting_01a",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        // Blocks until the cut reaches phase 0.999 before the idle is set up.
                        while (Streamings.GetSyncScenePhase(syncanim) < 0.999f)
                        {
                            Script.Wait(0);
                        }
                        // Scene for the bottom_right_idle loop that holds until the step 4 press.
                        syncanim = Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, new GTA.Native.InputArgument[]
                        {
                            cabinet.Position.X,
                            cabinet.Position.Y,
                            cabinet.Position.Z,
                            cabinet.Rotation.X,
                            cabinet.Rotation.Y,
                            cabinet.Rotation.Z
                        });
                        Call(Hash.TASK_SYNCHRONIZED_SCENE, new GTA.Native.InputArgument[]
                        {
                            Game.Player.Character,
                            syncanim,
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            "ver_0" + Ver + "_cutting_bottom_right_idle",
                            1f,
                            -1f,
                            3341,
                            16,
                            1148846080,
                            0
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, new GTA.Native.InputArgument[]
                        {
                            Painting,
                            syncanim,
                            "ver_0" + Ver + "_cutting_bottom_right_idle_ch_prop_vault_painting_01a",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, new GTA.Native.InputArgument[]
                        {
                            Blade,
                            syncanim,
                            "ver_0" + Ver + "_cutting_bottom_right_idle_w_me_switchblade",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, new GTA.Native.InputArgument[]
                        {
                            Bag,
                            syncanim,
                            "ver_0" + Ver + "_cutting_bottom_right_idle_hei_p_m_bag_var22_arm_s",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_CAM_ANIM, new GTA.Native.InputArgument[]
                        {
                            Camera,
                            syncanim,
                            "ver_0" + Ver + "_cutting_bottom_right_idle_cam",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        Call(Hash.SET_SYNCHRONIZED_SCENE_LOOPED, new GTA.Native.InputArgument[]
                        {
                            syncanim,
                            true
                        });
                        // Later calls go to step 4.
                        Index = 4;
                    }
                    break;
                // Step 4 plays the bottom_right_to_left cut. The idle after it reuses the same
                // "_cutting_top_left_idle" clip names that step 1 looped.
                case 4:
                    Screen.ShowHelpText("Use ~INPUT_MOVE_LEFT_ONLY~ to cut across.", -1, true, false);
                    if (Game.IsControlJustPressed(Control.MoveLeftOnly))
                    {
                        // Replaces the bottom-right idle, so the wait below follows the cut scene.
                        syncanim = Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, new GTA.Native.InputArgument[]
                        {
                            cabinet.Position.X,
                            cabinet.Position.Y,
                            cabinet.Position.Z,
                            cabinet.Rotation.X,
                            cabinet.Rotation.Y,
                            cabinet.Rotation.Z
                        });
                        Call(Hash.TASK_SYNCHRONIZED_SCENE, new GTA.Native.InputArgument[]
                        {
                            Game.Player.Character,
                            syncanim,
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            "ver_0" + Ver + "_cutting_bottom_right_to_left",
                            1f,
                            -1f,
                            3341,
                            16,
                            1148846080,
                            0
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, new GTA.Native.InputArgument[]
                        {
                            Blade,
                            syncanim,
                            "ver_0" + Ver + "_cutting_bottom_right_to_left_w_me_switchblade",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, new GTA.Native.InputArgument[]
                        {
                            Bag,
                            syncanim,
                            "ver_0" + Ver + "_cutting_bottom_right_to_left_hei_p_m_bag_var22_arm_s",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_CAM_ANIM, new GTA.Native.InputArgument[]
                        {
                            Camera,
                            syncanim,
                            "ver_0" + Ver + "_cutting_bottom_right_to_left_cam",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, new GTA.Native.InputArgument[]
                        {
                            Painting,
                            syncanim,
                            "ver_0" + Ver + "_cutting_bottom_right_to_left_ch_prop_vault_painting_01a",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        // Blocks until the cut reaches phase 0.999.
                        while (Streamings.GetSyncScenePhase(syncanim) < 0.999f)
                        {
                            Script.Wait(0);
                        }
                        // Scene for the reused top_left_idle loop; it holds until the step 5
                        // press.
                        syncanim = Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, new GTA.Native.InputArgument[]
                        {
                            cabinet.Position.X,
                            cabinet.Position.Y,
                            cabinet.Position.Z,
                            cabinet.Rotation.X,
                            cabinet.Rotation.Y,
                            cabinet.Rotation.Z
                        });
                        Call(Hash.TASK_SYNCHRONIZED_SCENE, new GTA.Native.InputArgument[]
                        {
                            Game.Player.Character,
                            syncanim,
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            "ver_0" + Ver + "_cutting_top_left_idle",
                            1f,
                            -1f,
                            3341,
                            16,
                            1148846080,
                            0
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, new GTA.Native.InputArgument[]
                        {
                            Painting,
                            syncanim,
                            "ver_0" + Ver + "_cutting_top_left_idle_ch_prop_vault_painting_01a",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, new GTA.Native.InputArgument[]
                        {
                            Blade,
                            syncanim,
                            "ver_0" + Ver + "_cutting_top_left_idle_w_me_switchblade",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, new GTA.Native.InputArgument[]
                        {
                            Bag,
                            syncanim,
                            "ver_0" + Ver + "_cutting_top_left_idle_hei_p_m_bag_var22_arm_s",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_CAM_ANIM, new GTA.Native.InputArgument[]
                        {
                            Camera,
                            syncanim,
                            "ver_0" + Ver + "_cutting_top_left_idle_cam",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        Call(Hash.SET_SYNCHRONIZED_SCENE_LOOPED, new GTA.Native.InputArgument[]
                        {
                            syncanim,
                            true
                        });
                        // Later calls go to step 5, the final cut and exit.
                        Index = 5;
                    }
                    break;
                // Step 5 plays the last cut and then the exit, with no looped idle. It ends by
                // cleaning up, setting IsLooted and returning Index to 1.
                case 5:
                    Screen.ShowHelpText("Use ~INPUT_MOVE_DOWN_ONLY~ to cut down.", -1, true, false);
                    if (Game.IsControlJustPressed(Control.MoveDownOnly))
                    {
                        // Scene for the left_top_to_bottom cut, bound to all five entities like
                        // the earlier cuts.
                        syncanim = Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, new GTA.Native.InputArgument[]
                        {
                            cabinet.Position.X,
                            cabinet.Position.Y,
                            cabinet.Position.Z,
                            cabinet.Rotation.X,
                            cabinet.Rotation.Y,
                            cabinet.Rotation.Z
                        });
                        Call(Hash.TASK_SYNCHRONIZED_SCENE, new GTA.Native.InputArgument[]
                        {
                            Game.Player.Character,
                            syncanim,
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            "ver_0" + Ver + "_cutting_left_top_to_bottom",
                            1f,
                            -1f,
                            3341,
                            16,
                            1148846080,
                            0
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, new GTA.Native.InputArgument[]
                        {
                            Painting,
                            syncanim,
                            "ver_0" + Ver + "_cutting_left_top_to_bottom_ch_prop_vault_painting_01a",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, new GTA.Native.InputArgument[]
                        {
                            Blade,
                            syncanim,
                            "ver_0" + Ver + "_cutting_left_top_to_bottom_w_me_switchblade",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, new GTA.Native.InputArgument[]
                        {
                            Bag,
                            syncanim,
                            "ver_0" + Ver + "_cutting_left_top_to_bottom_hei_p_m_bag_var22_arm_s",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_CAM_ANIM, new GTA.Native.InputArgument[]
                        {
                            Camera,
                            syncanim,
                            "ver_0" + Ver + "_cutting_left_top_to_bottom_cam",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        // Blocks until the last cut reaches phase 0.999 before the exit is set up.
                        while (Streamings.GetSyncScenePhase(syncanim) < 0.999f)
                        {
                            Script.Wait(0);
                        }
                        // Exit scene for the character, blade, bag and camera only; the painting's
                        // exit clip goes on a scene of its own further down.
                        syncanim = Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, new GTA.Native.InputArgument[]
                        {
                            cabinet.Position.X,
                            cabinet.Position.Y,
                            cabinet.Position.Z,
                            cabinet.Rotation.X,
                            cabinet.Rotation.Y,
                            cabinet.Rotation.Z
                        });
                        // The character's exit clip, "_with_painting_exit", is what the later wait
                        // loop measures.
                        Call(Hash.TASK_SYNCHRONIZED_SCENE, new GTA.Native.InputArgument[]
                        {
                            Game.Player.Character,
                            syncanim,
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            "ver_0" + Ver + "_with_painting_exit",
                            1f,
                            -1f,
                            3341,
                            16,
                            1148846080,
                            0
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, new GTA.Native.InputArgument[]
                        {
                            Blade,
                            syncanim,
                            "ver_0" + Ver + "_with_painting_exit_w_me_switchblade",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, new GTA.Native.InputArgument[]
                        {
                            Bag,
                            syncanim,
                            "ver_0" + Ver + "_with_painting_exit_hei_p_m_bag_var22_arm_s",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        // The camera exit clip name depends on the clip set: Ver 1 uses "_cam_re1"
                        // and Ver 2 uses "_cam". For any other Ver no camera clip is bound to this
                        // scene.
                        if (Ver == 1)
                        {
                            Call(Hash.PLAY_SYNCHRONIZED_CAM_ANIM, new GTA.Native.InputArgument[]
                            {
                                Camera,
                                syncanim,
                                "ver_0" + Ver + "_with_painting_exit_cam_re1",
                                "anim_heist@hs3f@ig11_steal_painting@male@",
                                1f,
                                -1f,
                                0,
                                1148846080
                            });
                        }
                        else if (Ver == 2)
                        {
                            Call(Hash.PLAY_SYNCHRONIZED_CAM_ANIM, new GTA.Native.InputArgument[]
                            {
                                Camera,
                                syncanim,
                                "ver_0" + Ver + "_with_painting_exit_cam",
                                "anim_heist@hs3f@ig11_steal_painting@male@",
                                1f,
                                -1f,
                                0,
                                1148846080
                            });
                        }
                        // The painting's exit clip goes on its own scene, paintingScene, not on syncanim, so
                        // that scene alone can be passed to the native called after the wait. paintingScene
                        // is local, so once Update returns nothing holds that handle any more.
                        int paintingScene = Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, new GTA.Native.InputArgument[]
                        {
                            cabinet.Position.X,
                            cabinet.Position.Y,
                            cabinet.Position.Z,
                            cabinet.Rotation.X,
                            cabinet.Rotation.Y,
                            cabinet.Rotation.Z
                        });
                        Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, new GTA.Native.InputArgument[]
                        {
                            Painting,
                            paintingScene,
                            "ver_0" + Ver + "_with_painting_exit_ch_prop_vault_painting_01a",
                            "anim_heist@hs3f@ig11_steal_painting@male@",
                            1f,
                            -1f,
                            0,
                            1148846080
                        });
                        // Only the character's scene, syncanim, is polled here. The painting's
                        // exit runs on the separate scene paintingScene and is not awaited, so the exit ends
                        // when the character's clip is nearly done, whatever phase the painting
                        // has reached.
                        while (Streamings.GetSyncScenePhase(syncanim) < 0.999f)
                        {
                            Script.Wait(0);
                        }
                        // This applies only to paintingScene, the painting's scene, and runs after the
                        // character's exit has nearly finished. The painting is the one scene prop
                        // left in place afterwards, because Blade and Bag are deleted just below.
                        Call((Hash)0x394B9CD12435C981, new GTA.Native.InputArgument[]
                        {
                            paintingScene,
                            true
                        });
                        // The bank and dictionary are released once the last clip has been waited
                        // on; Delete repeats both calls when the looter is removed.
                        Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, new GTA.Native.InputArgument[]
                        {
                            "DLC_HEIST3/HEIST_FINALE_STEAL_PAINTINGS"
                        });
                        Streamings.RemoveAnimDict("anim_heist@hs3f@ig11_steal_painting@male@");
                        // Turns weapon switching back on and clears the character's tasks, taking
                        // it out of the synchronized scene.
                        Game.Player.Character.CanSwitchWeapons = true;
                        Game.Player.Character.Task.ClearAll();
                        // Returns to the normal game camera; the Camera object stays in its field
                        // until Delete.
                        World.RenderingCamera = null;
                        // Blade and Bag are removed here, while Painting and Cabinet remain until
                        // Delete.
                        Blade?.Delete();
                        Blade?.MarkAsNoLongerNeeded();
                        Blade = null;
                        Bag?.Delete();
                        Bag?.MarkAsNoLongerNeeded();
                        Bag = null;
                        // Puts back the duffel removed on the step 1 press.
                        DuffelBags.AddDuffel();
                        // With IsLooted true and Index back at 1, later Update calls stop at step
                        // 1's early return.
                        IsLooted = true;
                        Index = 1;
                    }
                    break;
            }
        }
    }
}
