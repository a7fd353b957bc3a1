/*
 * Runs one player-owned apartment: an entrance marker and prompt for buying it or picking a theme,
 * an animated walk through the front and bedroom doors into the interior, and a planning board
 * that passes heist selection to a planning controller and starts the chosen mission through a
 * lobby screen. Update is the per-frame entry point. It keeps the map blip, advances the
 * mission-start state machine, and then either runs PlanningControl when the player's interior
 * matches the current theme's interior ID or runs Enter and the entrance-door lookup when outside.
 * The theme and ownership are written to the save file through ScriptSettings, and the theme,
 * cameras, door props and scene handle are static fields shared by every instance. LoadApartment
 * and UnloadApartment are a pair that create and tear down the board prop, board blip, planning
 * controller, lobby and instructional buttons, and Update calls each once as the player crosses
 * into or out of the interior.
 */
using System;
using System.Drawing;
using System.Linq;
using LanviTec;
using LanviTec.Core;
using LanviTec.Entity;
using LanviTec.GameWorld;
using LanviTec.Scaleforms;
using LanviTec.Scaleforms.Frontend;
using LanviTec.UI;
using LanviTec.UI.Menu;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using LosSantosHeists.GlobalScripts;

namespace LosSantosHeists.Apartments
{
    /// <summary>
    /// Eclipse Towers Penthouse #3.
    /// </summary>
    public class EclipseTowers3 : IApartment
    {
        /// <summary>
        /// Read by Enter to choose between the purchase prompt and the enter/change-style prompt,
        /// and to decide whether Context opens the purchase menu or starts the entry sequence.
        /// PurchaseSelected sets it true on a successful purchase and false when the bank balance
        /// is too low.
        /// </summary>
        public bool IsOwned
        {
            get;
            set;
        }

        /// <summary>
        /// Step of PlanningControl's board flow: 0 waits near the board for Context, 1 sets up the
        /// camera and buttons, 2 shows the board until exit. Values above 1 re-enable the
        /// controller's own input. UnloadApartment and the exit branch reset it to 0.
        /// </summary>
        public int PlanningIndex;

        /// <summary>
        /// Door on entry
        /// </summary>
        public static Prop apa_prop_ss1_mpint_door_l;

        /// <summary>
        /// Door on entry
        /// </summary>
        public static Prop apa_prop_ss1_mpint_door_r;

        /// <summary>
        /// Bedroom door
        /// </summary>
        public Prop InsideApartmentDoor;

        /// <summary>
        /// prop_boogiefront
        /// </summary>
        public Prop PlanningBoard;

        /// <summary>
        /// prop_amb_phone
        /// </summary>
        public static Prop MissionStartProp;

        /// <summary>
        /// Default animated camera
        /// </summary>
        public static Camera DefaultAnimatedCamera;

        /// <summary>
        /// Default scripted camera
        /// </summary>
        public static Camera DefaultScriptedCamera;

        /// <summary>
        /// Default scripted camera 2
        /// </summary>
        public static Camera DefaultScriptedCamera2;

        /// <summary>
        /// Price of the apartment
        /// </summary>
        public int Price { get; set; }

        /// <summary>
        /// Created lazily on the first Update and only hidden or shown through Alpha afterwards;
        /// UnloadApartment leaves it alone and only Dispose deletes it.
        /// </summary>
        public Blip ApartmentBlip;
        /// <summary>
        /// Created by LoadApartment over the board and deleted by UnloadApartment, so it exists
        /// only while the interior is loaded.
        /// </summary>
        public Blip HeistBoardBlip;
        /// <summary>
        /// Built in MissionStartState 1, driven each frame in state 2, and disposed on confirm, on
        /// cancel or by UnloadApartment.
        /// </summary>
        public LanviTec.Scaleforms.Frontend.FrontendLobby _Lobby;
        public LanviTec.Scaleforms.Frontend.FrontendLobbyMissionDetails _MissionDetails;
        /// <summary>
        /// Its CurrentSelection (0 to 2) indexes the multiplier array used when the player
        /// confirms, so the three labels must stay in the same order as that array.
        /// </summary>
        public LanviTec.Scaleforms.Frontend.FrontendLobbyTabSliderSlot<string> _Difficulty;
        public LanviTec.Scaleforms.Frontend.FrontendLobbyTabSlot _PurchaseSnacks;
        /// <summary>
        /// Built with slot index 1; the accept handler in Update starts the mission when the
        /// lobby's CurrentSelection equals 1.
        /// </summary>
        public LanviTec.Scaleforms.Frontend.FrontendLobbyTabSlot _ConfirmSettings;
        /// <summary>
        /// Rebuilt by ShowApartmentMenu every time it opens; Enter draws it each frame while
        /// MenuState is 0 and cleans it up once it is no longer visible.
        /// </summary>
        public NodeMenu apartmentNodeMenu;
        /// <summary>
        /// Theme picker whose CurrentSelection (0 to 7) maps to ApartmentTheme by adding 1, and
        /// also chooses the price and the preview texture name.
        /// </summary>
        public ListNodeItem<string> themesNodeMenuItem;
        /// <summary>
        /// Its ItemSelected handler is PurchaseSelected, attached from Enter while the menu is
        /// open.
        /// </summary>
        public NormalNodeItem purchaseNodeMenuItem;
        public FrontendLobby FrontendLobby;
        public FrontendLobbyTabSliderSlot<string> ModeTab;
        public FrontendLobbyTabSlot StartMissionTab;
        public FrontendLobbyTabSlot ExitTab;
        /// <summary>
        /// Stored by triggerMission. Update's state 0 drops back to idle when it is null, and the
        /// confirm branch reads its Mission and BeginsWithCutscene.
        /// </summary>
        public MissionSelectedArgs MissionSelectedArgs;
        /// <summary>
        /// Set by LoadApartment and cleared by UnloadApartment. Update uses it to load once on the
        /// first frame inside the interior and to unload once after leaving.
        /// </summary>
        public bool HasApartmentLoaded { get; set; }
        /// <summary>
        /// Created in LoadApartment and disposed in UnloadApartment; PlanningControl reloads the
        /// apartment when it finds this null.
        /// </summary>
        public HeistPlanningController PlanningController { get; set; }
        /// <summary>
        /// Holds 0 when no movie is loaded. Each place that requests a new movie disposes the old
        /// handle first, so only one instructional_buttons movie is held at a time.
        /// </summary>
        public int InstructionalButtons; // _scaleformMovie
        /// <summary>
        /// Begins idle (-1); Update's switch reads it every frame and UnloadApartment resets it.
        /// </summary>
        public int MissionStartState = -1;
        public int MenuState = -1; // iAptState

        /// <summary>
        /// Handle of the most recent synchronized scene. Enter and Update's state 0 overwrite it
        /// for each new scene and poll its phase to time waits.
        /// </summary>
        public static int sceneanim = 0;

        /// <summary>
        /// Indexes InteriorIDs, ApartmentDoorModels and InsideDoorPositions, and supplies the digit
        /// in the interior IPL name. Enter reloads it from the save file before entering, and
        /// PurchaseSelected sets it.
        /// </summary>
        public static ApartmentTheme PlayersApartmentTheme = ApartmentTheme.Modern;

        /// <summary>
        /// InteriorIDs for apartment state
        /// </summary>
        public static int[] InteriorIDs = {
            0, // None
            227585, // Modern
            228353, // Moody
            229121, // Vibrant
            229889, // Sharp
            230657, // Monochrome
            231425, // Seductive
            232193, // Regal
            232961 // Aqua
        };

        /// <summary>
        /// Apartment door models
        /// </summary>
        public static string[] ApartmentDoorModels = {
            "", // None
            "apa_p_mp_door_apartfrt_door", // Modern
            "apa_p_mp_door_mpa2_frnt", // Moody
            "apa_p_mp_door_stilt_doorfrnt", // Vibrant
            "apa_p_mp_door_mpa2_frnt", // Sharp
            "apa_p_mp_door_apartfrt_door_black", // Monochrome
            "apa_p_mp_door_mpa2_frnt", // Seductive
            "apa_p_mp_door_stilt_doorfrnt", // Regal
            "", // Aqua
        };

        /// <summary>
        /// Indexed by theme value, with entry 0 as a zero placeholder for None. Enter teleports the
        /// player to the entry for the current theme, then searches within 0.5 units of it for that
        /// theme's door model.
        /// </summary>
        public static Vector3[] InsideDoorPositions = {
            new Vector3( 0f, 0f, 0f ),
            new Vector3( -778.5566f, 340.2328f, 196.8354f), // MODERN
            new Vector3(-778.5568f, 340.2256f, 196.8354f), // MOODY
            new Vector3(-778.5568f, 340.2256f, 196.8354f), // VIBRANT
            new Vector3(-778.5568f, 340.2332f, 196.8362f), // SHARP
            new Vector3(-778.5566f, 340.2328f, 196.8354f), // MONOCHROME
            new Vector3(-778.5568f, 340.2256f, 196.8354f), // SEDUCTIVE
            new Vector3(-778.5568f, 340.2225f, 196.8354f), // REGAL
        };
        /// <summary>
        /// Used as the marker centre (drawn within 200 units), the prompt trigger (within 3 units),
        /// the range check for the door lookup (within 100 units) and the blip position.
        /// </summary>
        public static Vector3 EntrancePosition = new Vector3(-777.2805f, 312.86f, 84.71805f);

        /// <summary>
        /// Numbering starts at 1 so that each value lines up with the non-zero slot of the theme
        /// arrays and with the IPL suffix. For example, Moody = 2 requests "apa_v_mp_h_02_b". The
        /// menu index is always the value minus 1.
        /// </summary>
        public enum ApartmentTheme
        {
            Modern = 1,
            Moody,
            Vibrant,
            Sharp,
            Monochrome,
            Seductive,
            Regal,
            Aqua
        }

        /// <summary>
        /// Moves the player into the bedroom area and, after a one-second wait, finds the bedroom
        /// door prop and hides the office chair near the board. It then loads the named cutscene.
        /// Three names use a playback list, are started first, and then get origins for indices 2
        /// to 6 before returning. Any other name is loaded plainly, gets an origin for index 0
        /// only, and is started afterwards. The door is registered in both paths so the cutscene
        /// animates the existing prop.
        /// </summary>
        public void PlayHeistCutscene(string cutscene)
        {
            // Teleport player
            Game.Player.Character.Position = new Vector3(-767.0649f, 333.1606f, 196.2355f);
            // Gives the world a second to stream around the new position before the prop and
            // object lookups below search it.
            Script.Wait(1000);

            // Easier to get prop than native handle
            Prop bedroomDoor = World.GetClosestProp(new Vector3(-767.0649f, 333.1606f, 196.2355f), 5.0f, "apa_p_mp_door_apart_door");
            // Get Chair native
            int cloneChair = Function.Call<int>(Hash.GET_CLOSEST_OBJECT_OF_TYPE, -763.7079f, 335.7027f, 195.095f, 5.0f, CoreWorld.joaat("prop_off_chair_01"), false, false, false);
            // GET_CLOSEST_OBJECT_OF_TYPE yields 0 when nothing matches within 5 units, so the
            // visibility call runs only on a real handle.
            if (cloneChair != 0)
            {
                Function.Call(Hash.SET_ENTITY_VISIBLE, cloneChair, false, false);
            }

            // Initialize cloned props from cutscenes
            if (cutscene == "mph_pri_int" || cutscene == "apa_pri_int" || cutscene == "mph_pri_mid")
            {
                // Load cutscene with correct playback list
                LanviTec.Core.Cutscenes.LoadCutsceneWithPlaybackList(cutscene, 60, 8);

                // Door registration for inside
                if (bedroomDoor != null)
                {
                    // Registering under the "bedroom_door" name binds the world's door prop to the
                    // cutscene's door entity.
                    LanviTec.Core.Cutscenes.RegisterEntityForCutscene(bedroomDoor, "bedroom_door");
                }

                // Start cutscene
                Cutscenes.StartCutscene();

                // The same position and heading 273.048 are applied to indices 2 through 6 one by
                // one; index 0 is set only in the other branch.
                Function.Call(Hash.SET_CUTSCENE_ORIGIN, -771.3888f, 322.205f, 188.9085f, 273.048f, 2);
                Function.Call(Hash.SET_CUTSCENE_ORIGIN, -771.3888f, 322.205f, 188.9085f, 273.048f, 3);
                Function.Call(Hash.SET_CUTSCENE_ORIGIN, -771.3888f, 322.205f, 188.9085f, 273.048f, 4);
                Function.Call(Hash.SET_CUTSCENE_ORIGIN, -771.3888f, 322.205f, 188.9085f, 273.048f, 5);
                Function.Call(Hash.SET_CUTSCENE_ORIGIN, -771.3888f, 322.205f, 188.9085f, 273.048f, 6);

                return;
            }
            else
            {
                // Normal general cutscene setup

                // Load cutscene
                LanviTec.Core.Cutscenes.LoadCutscene(cutscene);

                // Door registration for inside
                if (bedroomDoor != null)
                {
                    LanviTec.Core.Cutscenes.RegisterEntityForCutscene(bedroomDoor, "bedroom_door");
                }

                // Unlike the playback-list branch, the origin is set here before StartCutscene.
                Function.Call(Hash.SET_CUTSCENE_ORIGIN, -771.3888f, 322.205f, 188.9085f, 273.048f, 0);

                // Start cutscene
                Cutscenes.StartCutscene();
            }
        }

        /// <summary>
        /// Load apartment
        /// </summary>
        public void LoadApartment()
        {
            // Prevent weapon switch using scroll wheel
            Game.Player.Character.CanSwitchWeapons = false;

            // Load interior
            Function.Call(Hash.REQUEST_IPL, "apa_v_mp_h_0" + ((int)PlayersApartmentTheme) + "_b");

            // Wait for prop to load
            while (PlanningBoard == null)
            {
                // Creation is retried once per frame until it returns a prop, so the board exists
                // before it is frozen and referenced below.
                PlanningBoard = World.CreateProp(EntityBase.RequestModel("hei_prop_dlc_heist_board"), new Vector3(-760.951f, 332.204f, 195.7285f), new Vector3(0, 0, 90), false, false);
                // Yields a frame between attempts so the model request can finish.
                Script.Wait(0);
            }

            // Freeze position
            PlanningBoard.IsPositionFrozen = true;

            // Create blip
            HeistBoardBlip = World.CreateBlip(new Vector3(-764.19f, 332.4785f, 195.106f));
            while (HeistBoardBlip == null)
            {
                Script.Wait(0);
            }
            // The sprite, colour and name are applied after the blip exists and do not change
            // while the apartment is loaded.
            HeistBoardBlip.Sprite = BlipSprite.Heist;
            HeistBoardBlip.Color = BlipColor.Green;
            HeistBoardBlip.Name = "Planning Board";
            
            // Create Heist Planning module
            PlanningController = new HeistPlanningController();
            // Request comes before CreateSetupBoard on the new controller.
            PlanningController?.Request();
            // The board state is read from the save file's "Profile" section, key "State", and
            // falls back to Strand when no entry exists.
            PlanningController?.CreateSetupBoard((HeistPlanningController.State)GTA.ScriptSettings.Load(GlobalStats.SaveDataPath).GetValue<int>("Profile", "State", (int)HeistPlanningController.State.Strand));
            // PlanningController is assigned just above, so this line dereferences it without a null check.
            PlanningController.CurrentState = (HeistPlanningController.State)GTA.ScriptSettings.Load(GlobalStats.SaveDataPath).GetValue<int>("Profile", "State", (int)HeistPlanningController.State.Strand);
            // Registers this instance as the player's current apartment for code that reads
            // ApartmentPool.
            ApartmentPool.CurrentPlayersApartment = this;
            // Marks the load as done, so Update stops calling LoadApartment while the player stays
            // inside.
            HasApartmentLoaded = true;
        }

        /// <summary>
        /// Unload apartment
        /// </summary>
        public void UnloadApartment()
        {
            // Remove blip
            HeistBoardBlip?.Delete();
            // Nulled after deletion so the next LoadApartment creates a fresh blip.
            HeistBoardBlip = null;
            // Clears the global reference set by LoadApartment.
            ApartmentPool.CurrentPlayersApartment = null;

            // Reset states
            Game.Player.Character.IsVisible = true;
            // Undoes the hidden, frozen player state left by PlanningControl's board view or the
            // mission intro.
            Game.Player.CanControlCharacter = true;
            Game.Player.Character.CanSwitchWeapons = true;

            // Reset camera
            DefaultAnimatedCamera?.Delete();
            // Only the animated and first scripted camera are released here; Enter releases the
            // second scripted camera itself.
            DefaultAnimatedCamera = null;
            DefaultScriptedCamera?.Delete();
            DefaultScriptedCamera = null;

            // Prop
            PlanningBoard?.Delete();
            // Deletes the board prop, then nulls the field so the next load's creation loop runs
            // again.
            PlanningBoard?.MarkAsNoLongerNeeded();
            PlanningBoard = null;

            // Lobby
            _Lobby?.Dispose();
            _Lobby = null;

            // Planning controller
            PlanningController?.Dispose();
            PlanningController = null;
            // Disposes the button movie and zeroes the handle so later code does not reuse it.
            Scaleforms.DisposeScaleformMovie(InstructionalButtons);
            InstructionalButtons = 0;
            // Both state machines return to idle and the board flow to its first step, so the next
            // visit starts cleanly.
            MissionStartState = -1;
            MenuState = -1;
            PlanningIndex = 0;
            // Cleared last so Update reloads the apartment on the next frame spent inside the
            // interior.
            HasApartmentLoaded = false;

            // Clean up class
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Handle key pressing to enter apartment
        /// </summary>
        public void Enter()
        {
            // IsOwned holds whether the apartment is owned; PurchaseSelected sets it.

            
            if (Game.Player.Character.Position.DistanceTo(EntrancePosition) < 200.0f)
            {
                // Drawn every frame while within 200 units, whether or not the apartment is owned.
                World.DrawMarker(MarkerType.VerticalCylinder, EntrancePosition, Vector3.Zero, Vector3.Zero, new Vector3(0.5f, 0.5f, 1.0f), Color.FromArgb(3, 152, 252));
            }

            // The prompt and its key handling run only within 3 units and while no purchase or
            // style menu is open (MenuState -1).
            if (Game.Player.Character.Position.DistanceTo(EntrancePosition) < 3.0f && MenuState == -1)
            {
                string helpText = "Press ~INPUT_CONTEXT~ to enter your Apartment. " +
                    "~n~Press ~INPUT_CONTEXT_SECONDARY~ to change the Apartment style.";

                if (!IsOwned)
                {
                    // When not owned, only the purchase line is shown.
                    helpText = "Press ~INPUT_CONTEXT~ to purchase this Apartment.";
                }

                Screen.ShowHelpTextThisFrame(helpText);

                // Context either opens the purchase menu (not owned) or runs the whole blocking
                // entry sequence below (owned).
                if (Game.IsControlJustPressed(GTA.Control.Context))
                {
                    if (!IsOwned)
                    {
                        // Open the preview menu
                        ShowApartmentMenu(isChange: false);
                        // Setting MenuState to 0 hides the prompt and makes the switch below draw
                        // the menu from this frame on.
                        MenuState = 0;
                        return;
                    }

                    // Enter apartment
                    ScriptSettings settings = ScriptSettings.Load(GlobalStats.SaveDataPath);
                    // The stored theme defaults to 1 (Modern) when the save file has no entry,
                    // keeping the index into InteriorIDs and InsideDoorPositions above zero.
                    PlayersApartmentTheme = (ApartmentTheme)settings.GetValue("EclipseTowers3", "Theme", (int)ApartmentTheme.Modern);

                    // Use our custom cutscene handler
                    // First config cinematic mode
                    LanviTec.Core.Graphics.ClearTimecycleModifier();
                    // Clears screen effects so the cinematic cameras show an unfiltered picture.
                    Function.Call(Hash.ANIMPOSTFX_STOP_ALL);

                    // Stop any kind of HUD and radar
                    HudHandler.DisplayHUD = false;
                    // The HUD and radar stay hidden until the end of the sequence turns them back
                    // on.
                    HudHandler.DisplayRadar = false;

                    // Wait for door to load model
                    while (apa_prop_ss1_mpint_door_l == null)
                    {
                        // Searches a 0.5-unit radius at the left entrance door. The loop repeats
                        // each frame until the prop is found; it is skipped when Update's door
                        // lookup has already filled the static field.
                        Prop[] doorProps = World.GetNearbyProps(new Vector3(-778.3578f, 313.5395f, 86.14334f), 0.5f, new Model("apa_prop_ss1_mpint_door_l"));

                        if (doorProps.Length > 0)
                        {
                            for (int i = 0; i < doorProps.Length; i++)
                            {
                                // The model is checked again even though the search was already
                                // filtered by the same model.
                                if (doorProps[i].Model == new Model("apa_prop_ss1_mpint_door_l"))
                                {
                                    apa_prop_ss1_mpint_door_l = doorProps[i];
                                    apa_prop_ss1_mpint_door_l.IsPositionFrozen = true;
                                }
                            }
                        }

                        // Yields a frame so the door can stream in before the next search.
                        Script.Wait(0);
                    }

                    // Setup for synchronized enter
                    // Setup animated camera
                    DefaultAnimatedCamera = Function.Call<Camera>(GTA.Native.Hash.CREATE_CAM, "DEFAULT_ANIMATED_CAMERA", false);

                    // Preload dict before synchronizing
                    Streamings.RequestAnimDict("anim@door_trans@hinge_l@", 5000);

                    // Handle synchronized scene creation on FRONT DOOR
                    sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, -778.3578f, 313.5395f, 86.14334f, 0.0f, 0.0f, 0.0f);
                    // The player, door and camera animations are all bound to the same scene
                    // handle, so they stay in step as the scene's phase advances.
                    Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim, "anim@door_trans@hinge_l@", "walk_player1", 1.0f, -1.0f, 3341, 16, 1148846080, 0);
                    // Animates the left entrance door prop found above so it swings open as the
                    // player walks through.
                    Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, apa_prop_ss1_mpint_door_l, sceneanim, "walk_door", "anim@door_trans@hinge_l@", 1.0f, -1.0f, 0, 1148846080);
                    // The camera follows the scene's "walk_cam_left" track and takes over
                    // rendering on the next line.
                    Function.Call(Hash.PLAY_SYNCHRONIZED_CAM_ANIM, DefaultAnimatedCamera, sceneanim, "walk_cam_left", "anim@door_trans@hinge_l@", 1.0f, -1.0f, 0, 1148846080);

                    // Change rendering cam
                    World.RenderingCamera = DefaultAnimatedCamera;

                    // Wait for progress
                    while (Streamings.GetSyncScenePhase(sceneanim) < 0.7f)
                    {
                        // Holds the script until the scene is 70% done, then cuts to the scripted
                        // pan.
                        Script.Wait(0);
                    }

                    // Setup scripted camera
                    DefaultScriptedCamera = World.CreateCamera(new Vector3(-769.5285f, 294.25f, 87.18f), new Vector3(8.0f, 0.0f, 30.0f), 50.0f);
                    // The two cameras share a position and differ only in pitch (8 versus 63) and
                    // get the same hand shake, so the pan below tilts the view upward without
                    // moving it.
                    DefaultScriptedCamera.Shake(CameraShake.Hand, 0.4f);
                    DefaultScriptedCamera2 = World.CreateCamera(new Vector3(-769.5285f, 294.25f, 87.18f), new Vector3(63.0f, 0.0f, 30.0f), 50.0f);
                    DefaultScriptedCamera2.Shake(CameraShake.Hand, 0.4f);

                    // Rendering starts on the first camera; InterpTo then blends it toward the
                    // second over 5000 ms with sine ease on both ends.
                    World.RenderingCamera = DefaultScriptedCamera;
                    DefaultScriptedCamera.InterpTo(DefaultScriptedCamera2, 5000, CamFrameInterpolatorCurveType.SinAccelDecel, CamFrameInterpolatorCurveType.SinAccelDecel);
                    // Switches rendering to the pan's target camera once the interpolation has
                    // been started.
                    World.RenderingCamera = DefaultScriptedCamera2;

                    // Wait another 5 seconds before loading interior
                    var panEndTime = Game.GameTime + 5000;
                    // Blocks for 5000 ms of game time, matching the interpolation length, so the
                    // pan finishes before the interior loads.
                    while (Game.GameTime < panEndTime)
                    {
                        Script.Wait(0);
                    }

                    // Wait for loading screen
                    Script.Wait(1000);

                    // Teleport player
                    LoadApartment();
                    // InsideDoorPositions has entries only for indices 0 to 7, so the Aqua theme (8) indexes
                    // past the end of this array here and in the bedroom door lookups below.
                    Game.Player.Character.Position = InsideDoorPositions[(int)PlayersApartmentTheme];

                    // Show loading prompt
                    LoadingPrompt.Show(null, LoadingSpinnerType.RegularClockwise);
                    // Leaves the spinner up for two seconds while the interior streams around the
                    // player.
                    Script.Wait(2000);
                    LoadingPrompt.Hide();

                    // Load bedroom door
                    while (InsideApartmentDoor == null)
                    {
                        // Searches within 0.5 units of the current theme's inside door position
                        // for that theme's door model. Like the entrance loop, it waits frame by
                        // frame until a match is found.
                        Prop[] doorProps1 = World.GetNearbyProps(InsideDoorPositions[(int)PlayersApartmentTheme], 0.5f, new Model(ApartmentDoorModels[(int)PlayersApartmentTheme]));

                        if (doorProps1.Length > 0)
                        {
                            for (int i = 0; i < doorProps1.Length; i++)
                            {
                                if (doorProps1[i].Model == new Model(ApartmentDoorModels[(int)PlayersApartmentTheme]))
                                {
                                    InsideApartmentDoor = doorProps1[i];
                                    // The door is frozen and its heading reset to 0 so the
                                    // synchronized scene starts from a known pose.
                                    InsideApartmentDoor.IsPositionFrozen = true;
                                    InsideApartmentDoor.Heading = 0;
                                }
                            }
                        }

                        Script.Wait(0);
                    }

                    Streamings.RemoveAnimDict("anim@door_trans@hinge_r@");

                    // Requests the mp_doorbell dictionary, which holds the bedroom-door enter
                    // animations used below, allowing up to 5000 ms.
                    Streamings.RequestAnimDict("mp_doorbell", 5000);

                    // Handle synchronized scene creation on BEDROOM DOOR
                    sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, InsideDoorPositions[(int)PlayersApartmentTheme].X, InsideDoorPositions[(int)PlayersApartmentTheme].Y, InsideDoorPositions[(int)PlayersApartmentTheme].Z, 0f, 0f, 0f);
                    // The scene is anchored at the inside door position. The player, door and the
                    // camera reused from the entrance scene are all bound to it.
                    Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim, "mp_doorbell", "player_enter_l_peda", 1.0f, 1.0f, 0, 1148846080, 0);
                    Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, InsideApartmentDoor, sceneanim, "player_enter_l_door", "mp_doorbell", 1.0f, -1.0f, 0, 1148846080);
                    Function.Call(Hash.PLAY_SYNCHRONIZED_CAM_ANIM, DefaultAnimatedCamera, sceneanim, "player_enter_l_cam", "mp_doorbell", 1.0f, -1.0f, 0, 1148846080);
                    // Forces an immediate update so the player snaps into the first frame of the
                    // scene instead of blending from the previous pose.
                    Function.Call(Hash.FORCE_PED_AI_AND_ANIMATION_UPDATE, Game.Player.Character);

                    // Rendering camera
                    World.RenderingCamera = DefaultAnimatedCamera;

                    // Unarm the player
                    Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);

                    // Wait to play unlock sound
                    while (Streamings.GetSyncScenePhase(sceneanim) < 0.5f)
                    {
                        // At half the scene's phase the door "PUSH" sound is played, timed to the
                        // door opening.
                        Script.Wait(0);
                    }
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "PUSH", "GTAO_APT_DOOR_DOWNSTAIRS_GENERIC_SOUNDS", true);

                    // Wait for fade
                    while (Streamings.GetSyncScenePhase(sceneanim) < 0.8f)
                    {
                        // At 80% phase the script cameras begin a 1000 ms blend back to the
                        // gameplay camera.
                        Script.Wait(0);
                    }

                    // Fade the rendering cam
                    Function.Call(Hash.RENDER_SCRIPT_CAMS, 0, 1, 1000, 1, 0, 0);

                    // Wait for render script cams
                    var fadeEndTime = Game.GameTime + 1000;
                    // Waits out the 1000 ms blend before tearing down the cameras it was blending
                    // from.
                    while (Game.GameTime < fadeEndTime)
                    {
                        Script.Wait(0);
                    }

                    // Unload dicts
                    Streamings.RemoveAnimDict("mp_doorbell");

                    // Prepare player exit
                    Game.Player.Character.Task.ClearAll();
                    // Faces the player at heading 180 once control returns inside the apartment.
                    Game.Player.Character.Heading = 180.0f;
                    // Rendering goes back to the gameplay camera before the scripted cameras are
                    // deleted.
                    World.RenderingCamera = null;
                    DefaultAnimatedCamera?.Delete();
                    DefaultAnimatedCamera = null;
                    DefaultScriptedCamera?.Delete();
                    DefaultScriptedCamera = null;
                    DefaultScriptedCamera2?.Delete();
                    DefaultScriptedCamera2 = null;

                    // Exit from cinematic
                    HudHandler.DisplayHUD = true;
                    // Restores the HUD and radar hidden at the start of the sequence.
                    HudHandler.DisplayRadar = true;
                }

                // Wait for user to decide to change style
                if (Game.IsControlJustPressed(GTA.Control.ContextSecondary))
                {
                    // The secondary control opens the same menu with a "change style" subtitle.
                    // Purchase and price handling do not change, so a style change also charges
                    // the theme price.
                    ShowApartmentMenu(isChange: true);
                    MenuState = 0;
                }
            }

            // MenuState is -1 when idle and 0 while the purchase or style menu is open; the prompt
            // above is only shown in the idle state.
            switch (MenuState)
            {
                case 0:
                    // Selection 0 (Modern) costs 0 and every other theme 500000. For example,
                    // picking Regal (selection 6) shows "Confirm Purchase (LSH$500000)".
                    // PurchaseSelected repeats this rule when charging.
                    int iPrice;
                    if (themesNodeMenuItem.CurrentSelection == 0)
                    {
                        iPrice = 0;
                    }
                    else
                    {
                        iPrice = 500000;
                    }

                    purchaseNodeMenuItem.Title = $"Confirm Purchase (LSH${iPrice})";
                    // Removing before adding keeps exactly one PurchaseSelected subscription even
                    // though this runs every frame.
                    purchaseNodeMenuItem.ItemSelected -= PurchaseSelected;
                    purchaseNodeMenuItem.ItemSelected += PurchaseSelected;
                    // The preview texture name is built from the selection, so selection 3 shows
                    // "et3_3" from the "lsh_apartment_previews" dictionary.
                    apartmentNodeMenu.Window = new TextureWindow("lsh_apartment_previews", $"et3_{themesNodeMenuItem.CurrentSelection}");
                    apartmentNodeMenu.Draw();

                    // Exit
                    if (!apartmentNodeMenu.Visible)
                    {
                        // Once the menu is hidden, either by the player closing it or by a
                        // successful purchase, it is cleaned up and the entrance prompt becomes
                        // available again.
                        apartmentNodeMenu?.CleanUp();
                        MenuState = -1;
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds a new two-item menu (theme list, confirm) and shows it. isChange only changes the
        /// subtitle text; the caller sets MenuState to 0 so Enter draws the menu each frame.
        /// </summary>
        private void ShowApartmentMenu(bool isChange)
        {
            // Clears the entrance help text so it does not sit on top of the menu.
            Function.Call(Hash.CLEAR_ALL_HELP_MESSAGES);

            string s = "PURCHASE APARTMENT";
            if (isChange)
            {
                s = "CHANGE APARTMENT STYLE";
            }

            apartmentNodeMenu = new NodeMenu("Eclipse Towers 3", s);
            apartmentNodeMenu.Banner.Font = GTA.UI.Font.HouseScript;
            // The names are listed in enum order, so list index i is the theme with value i + 1.
            themesNodeMenuItem = new ListNodeItem<string>("Theme", "", new string[]
            {
                "Modern",
                "Moody",
                "Vibrant",
                "Sharp",
                "Monochrome",
                "Seductive",
                "Regal",
                "Aqua"
            });
            purchaseNodeMenuItem = new NormalNodeItem("Confirm Purchase", "");
            apartmentNodeMenu.AddItem(themesNodeMenuItem);
            apartmentNodeMenu.AddItem(purchaseNodeMenuItem);

            // Only makes the menu visible; Enter's MenuState 0 branch does the drawing and input.
            apartmentNodeMenu.Visible = true;
        }

        /// <summary>
        /// Teleport the player to the world
        /// </summary>
        private void teleportOutside()
        {
            // Releases the animated camera and gives rendering and control back to the player
            // before moving them.
            DefaultAnimatedCamera?.Delete();
            DefaultAnimatedCamera = null;
            World.RenderingCamera = null;
            Game.Player.Character.IsVisible = true;
            Game.Player.CanControlCharacter = true;
            Game.Player.Character.CanSwitchWeapons = true;
            // Places the player just outside the entrance at heading -170 and recentres the
            // gameplay camera behind them.
            Game.Player.Character.Position = new Vector3(-774.6355f, 310.672f, 84.698f);
            Game.Player.Character.Heading = -170f;
            GameplayCamera.RelativeHeading = 0f;
            GameplayCamera.RelativePitch = 0f;
            // Re-enables the board scaleform, which the confirm branch turns off for the Fleeca
            // scope-out mission.
            PlanningController.CanDrawBoardScaleform = true;

            // Wait for render phases update
            int gameTime = Game.GameTime + 10000;
            while (!Function.Call<bool>(Hash.GET_TOGGLE_PAUSED_RENDERPHASES_STATUS))
            {
                if (Game.GameTime > gameTime)
                {
                    Function.Call(Hash.TOGGLE_PAUSED_RENDERPHASES, true);
                }

                Script.Wait(0);
            }

            // Cleanup cinematic
            Function.Call(Hash.CLEAR_TIMECYCLE_MODIFIER);
            // Clears screen effects and restores the HUD and radar once the render-phase wait
            // ends.
            Function.Call(Hash.ANIMPOSTFX_STOP_ALL);
            HudHandler.DisplayHUD = true;
            HudHandler.DisplayRadar = true;
        }

        /// <summary>
        /// Update the Apartment with the current Character Position
        /// </summary>
        public void Update()
        {
            // Handle Apartment blip
            if (ApartmentBlip == null)
            {
                // The first call only creates the blip and returns; on every later frame the
                // sprite, colour and name below are applied.
                ApartmentBlip = World.CreateBlip(EntrancePosition);
                return;
            }
            else
            {
                ApartmentBlip.Sprite = BlipSprite.Safehouse;
                ApartmentBlip.Color = BlipColor.Green;
                ApartmentBlip.Name = "Eclipse Towers";
            }
            
            // MissionStartState drives the mission start flow: -1 idle, 0 intro animation, 1 build lobby, 2
            // run lobby; triggerMission sets it to 0.
            switch (MissionStartState)
            {
                // Intro step of the mission-start flow. It plays one blocking animation and then
                // moves to state 1 in the same call.
                case 0:
                    // Shows the player and hides the HUD and radar for the intro animation.
                    Game.Player.Character.IsVisible = true;
                    HudHandler.DisplayHUD = false;
                    HudHandler.DisplayRadar = false;

                    // Without a selection there is nothing to start, so the flow returns to idle.
                    if (MissionSelectedArgs == null)
                    {
                        MissionStartState = -1;
                        return;
                    }

                    // The upper bound is exclusive, so this yields 0 or 1 and picks either the
                    // phone intro or the window intro.
                    int randomAnim = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 2);
                    switch (randomAnim)
                    {
                        case 0:
                            // Standard animation
                            Function.Call(Hash.REQUEST_ANIM_DICT, "anim@heists@heist_safehouse_intro@phone");
                            // Busy-waits one frame at a time until the phone dictionary has
                            // loaded.
                            while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, "anim@heists@heist_safehouse_intro@phone"))
                            {
                                Script.Wait(0);
                            }

                            // Setup animated camera
                            DefaultAnimatedCamera = Function.Call<Camera>(GTA.Native.Hash.CREATE_CAM, "DEFAULT_ANIMATED_CAMERA", false);

                            // Handle phone creation
                            MissionStartProp = World.CreateProp(EntityBase.RequestModel("prop_amb_phone"), Game.Player.Character.Position, false, false);

                            // Handle synchronized scene creation
                            sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, -763.7095f, 332.249f, 196.0853f, 0.0f, 0.0f, 220.0f, 2);
                            // The player, the phone prop created at the player's position, and the
                            // animated camera all share this scene, so the phone follows the
                            // player's hands.
                            Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim, "anim@heists@heist_safehouse_intro@phone", "phone_intro", 1.0f, 1.0f, 0, 1148846080, 0);
                            Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, MissionStartProp, sceneanim, "phone_intro_phone", "anim@heists@heist_safehouse_intro@phone", 1.0f, -1.0f, 0, 1148846080);
                            Function.Call(Hash.PLAY_SYNCHRONIZED_CAM_ANIM, DefaultAnimatedCamera, sceneanim, "phone_intro_cam1", "anim@heists@heist_safehouse_intro@phone", 1.0f, -1.0f, 0, 1148846080);
                            // Forces an immediate update so the player snaps into the first frame
                            // of the phone intro.
                            Function.Call(Hash.FORCE_PED_AI_AND_ANIMATION_UPDATE, Game.Player.Character);

                            // Rendering camera
                            World.RenderingCamera = DefaultAnimatedCamera;

                            // Plays the scene to 0.999 phase and ticks the planning controller
                            // each frame so the board keeps updating during the intro.
                            while (Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, sceneanim) < 0.999f)
                            {
                                PlanningController?.Controller();
                                Script.Wait(0);
                            }
                            // The phone branch falls through to the shared cleanup with the phone
                            // prop still present; the cleanup deletes it.
                            break;
                        // The window variant plays a one-shot part, then starts a second scene
                        // with the loop clip, marks it looped and leaves it running behind the
                        // lobby.
                        case 1:
                            // Window animation
                            Function.Call(Hash.REQUEST_ANIM_DICT, "anim@heists@heist_safehouse_intro@variations@male@window");
                            while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, "anim@heists@heist_safehouse_intro@variations@male@window"))
                            {
                                // Clears help messages on every frame of the wait so no prompt
                                // shows over the intro.
                                Function.Call(Hash.CLEAR_ALL_HELP_MESSAGES);
                                Script.Wait(0);
                            }

                            // Setup animated camera
                            DefaultAnimatedCamera = Function.Call<Camera>(GTA.Native.Hash.CREATE_CAM, "DEFAULT_ANIMATED_CAMERA", false);

                            // Handle synchronized scene creation
                            sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, -774.4f, 317.9f, 195.8862f, 0.0f, 0.0f, 79.0f, 2);
                            Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim, "anim@heists@heist_safehouse_intro@variations@male@window", "window_part_one", 1.0f, 1.0f, 0, 1148846080, 0);
                            Function.Call(Hash.PLAY_SYNCHRONIZED_CAM_ANIM, DefaultAnimatedCamera, sceneanim, "window_part_one_cam", "anim@heists@heist_safehouse_intro@variations@male@window", 1.0f, -1.0f, 0, 1148846080);
                            Function.Call(Hash.FORCE_PED_AI_AND_ANIMATION_UPDATE, Game.Player.Character);

                            // Rendering camera
                            World.RenderingCamera = DefaultAnimatedCamera;

                            // Unlike the phone branch, this wait does not tick the planning
                            // controller.
                            while (Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, sceneanim) < 0.999f)
                            {
                                Script.Wait(0);
                            }

                            sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, -774.4f, 317.9f, 195.8862f, 0.0f, 0.0f, 79.0f, 2);
                            Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim, "anim@heists@heist_safehouse_intro@variations@male@window", "window_part_one_loop", 1.0f, 1.0f, 0, 1148846080, 0);
                            Function.Call(Hash.PLAY_SYNCHRONIZED_CAM_ANIM, DefaultAnimatedCamera, sceneanim, "window_part_one_loop_cam", "anim@heists@heist_safehouse_intro@variations@male@window", 1.0f, -1.0f, 0, 1148846080);
                            Function.Call(Hash.FORCE_PED_AI_AND_ANIMATION_UPDATE, Game.Player.Character);
                            // Looping keeps the player animating at the window while the lobby
                            // stays open.
                            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_LOOPED, sceneanim, true);
                            break;
                    }

                    // Clean up after animation phase is done
                    Function.Call(Hash.TOGGLE_PAUSED_RENDERPHASES, false);
                    // Both dictionaries are removed whichever variant ran.
                    Function.Call(GTA.Native.Hash.REMOVE_ANIM_DICT, "anim@heists@heist_safehouse_intro@phone");
                    Function.Call(GTA.Native.Hash.REMOVE_ANIM_DICT, "anim@heists@heist_safehouse_intro@variations@male@window");

                    // Delete phone prop
                    MissionStartProp?.Delete();
                    // The phone prop is deleted and released; in the window path it is already
                    // null and these calls are skipped.
                    MissionStartProp?.MarkAsNoLongerNeeded();
                    MissionStartProp = null;

                    // Show lobby
                    MissionStartState = 1;
                    // The lobby is built on the next Update call.
                    break;
                // Runs once: builds the lobby from the controller's mission strings (0 for the
                // title, 1 for the subtitle, 2 for the description), pushes the slots and shows
                // it, then moves to state 2.
                case 1:
                    // Create lobby
                    _Lobby = new FrontendLobby(PlanningController.GetMissionString(0), PlanningController.GetMissionString(1));
                    // Initial mission details
                    _Lobby.MissionDetails = new FrontendLobbyMissionDetails(PlanningController.GetMissionString(0), "", 1, "Mission", PlanningController.GetMissionString(2), PlanningController.GetMissionString(2));
                    // "Select difficulty"
                    _Difficulty = new FrontendLobbyTabSliderSlot<string>(0, "Difficulty", new string[] { "Easy (0.75x LSH$ & RP)", "Normal (1x LSH$ & RP)", "Hard (1.25x LSH$ & RP)" });
                    // "Confirm settings" slot
                    _ConfirmSettings = new FrontendLobbyTabSlot(1, HudColors.Green, "Confirm Settings & Play");
                    // Push slots
                    _Lobby.PushSlot(new FrontendLobbyPlayerSlot(0, FrontendLobbyPlayerSlot.IsInSession.Yes, GlobalScriptController.ProgressionHandler.PlayerLevel, Game.Player.Name, FrontendLobbyPlayerSlot.RightIconTypes.FREEMODE_RANK, "YOU", HudColors.Green));
                    // Slots are pushed in the order player, difficulty, confirm.
                    _Lobby.PushSlot(_Difficulty);
                    _Lobby.PushSlot(_ConfirmSettings);
                    // Call lobby, which shows the Scaleform
                    _Lobby.Call(true);

                    // Handle instructional_scaleform
                    Scaleforms.DisposeScaleformMovie(InstructionalButtons);
                    // The old button movie is released before a new one is requested, so handles
                    // are not leaked between visits.
                    InstructionalButtons = 0;
                    InstructionalButtons = Scaleforms.RequestScaleformMovie("instructional_buttons");

                    // Set state that we don't want to do anything for player side
                    MissionStartState = 2;
                    // From now on Update only runs the lobby's per-frame handling.
                    break;
                // Runs every frame while the lobby is open: processes the lobby, rebuilds and
                // draws the instructional buttons, then checks for accept and cancel.
                case 2:
                    _Lobby?.Process();
                    Scaleforms.CallFunction(InstructionalButtons, "CLEAR_ALL");
                    Scaleforms.CallFunction(InstructionalButtons, "TOGGLE_MOUSE_BUTTONS", 0);
                    Scaleforms.CallFunction(InstructionalButtons, "CREATE_CONTAINER");
                    // Each slot pairs the button glyph string from
                    // GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING with a label; slot 1 has an empty
                    // label.
                    Scaleforms.CallFunction(InstructionalButtons, "SET_DATA_SLOT", 0, Function.Call<string>(Hash.GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING, 0, 201, 0), "Select");
                    Scaleforms.CallFunction(InstructionalButtons, "SET_DATA_SLOT", 1, Function.Call<string>(Hash.GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING, 0, 188, 0), "");
                    Scaleforms.CallFunction(InstructionalButtons, "SET_DATA_SLOT", 2, Function.Call<string>(Hash.GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING, 0, 187, 0), "Navigate");
                    Scaleforms.CallFunction(InstructionalButtons, "SET_DATA_SLOT", 3, Function.Call<string>(Hash.GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING, 0, 202, 0), "Exit");
                    Scaleforms.CallFunction(InstructionalButtons, "DRAW_INSTRUCTIONAL_BUTTONS", -1);
                    // Draws the button bar behind the pause menu, then resets script graphics
                    // alignment for later drawing.
                    Function.Call(Hash.SET_SCRIPT_GFX_DRAW_BEHIND_PAUSEMENU, true);
                    Scaleforms.DrawScaleformMovieFullscreen(InstructionalButtons);
                    Function.Call(Hash.RESET_SCRIPT_GFX_ALIGN);

                    // Check for menu press state
                    if (Game.IsControlJustPressed(GTA.Control.FrontendAccept))
                    {
                        // Get the current selection
                        int currentSelection = _Lobby.CurrentSelection;

                        // Check
                        if (currentSelection == 1)
                        {
                            // Records whether teleportOutside has already run, so the cutscene
                            // path does not teleport twice.
                            bool telportedAlready = false;

                            // The Difficulty row's selection (Easy, Normal, Hard) sets the pay
                            // multiplier of the heist being played.
                            float multiplier = new float[] { 0.75f, 1f, 1.25f }[_Difficulty.CurrentSelection];
                            // For example, Hard (selection 2) gives 1.25. It is stored only for
                            // the Fleeca or Prison state; any other board state leaves both
                            // globals unchanged.
                            if (PlanningController.CurrentState == HeistPlanningController.State.Fleeca)
                            {
                                GlobalStats.TheFleecaJobMultiplier = multiplier;
                            }
                            else if (PlanningController.CurrentState == HeistPlanningController.State.Prison)
                            {
                                GlobalStats.ThePrisonBreakMultiplier = multiplier;
                            }

                            // Dispose everything
                            _Lobby?.Dispose();
                            // The lobby and button movie are disposed before the fade so nothing
                            // from the lobby remains on screen.
                            _Lobby = null;
                            Scaleforms.DisposeScaleformMovie(InstructionalButtons);
                            InstructionalButtons = 0;

                            // Fade out
                            Screen.FadeOut(500);
                            // Waits out the 500 ms fade.
                            Script.Wait(500);

                            // Initialize mission
                            LoadingPrompt.Show("Initializing", LoadingSpinnerType.RegularClockwise);

                            // Disable mural
                            if (MissionSelectedArgs.Mission.GetType() == typeof(TheFleecaJob.FleecaScopeOut))
                            {
                                // Hides the board scaleform for the scope-out mission;
                                // teleportOutside turns it back on.
                                PlanningController.CanDrawBoardScaleform = false;
                            }

                            // Check for cutscene
                            if (MissionSelectedArgs.BeginsWithCutscene)
                            {
                                // Call intro cutscene
                                MissionController.CurrentMission = MissionSelectedArgs.Mission;

                                // Wait for cutscene to start
                                while (!Game.IsCutsceneActive)
                                {
                                    // This loop exits only once a cutscene is active, so the
                                    // mission set just above is relied on to start one.
                                    Script.Wait(0);
                                }

                                // With the cutscene running, the loading prompt is removed and the
                                // screen fades back in.
                                Function.Call(GTA.Native.Hash.TOGGLE_PAUSED_RENDERPHASES, true);
                                LoadingPrompt.Hide();
                                Screen.FadeIn(500);

                                // Stay on this until the cutscene ends
                                while (Game.IsCutsceneActive)
                                {
                                    // The board controller keeps ticking every frame until the
                                    // cutscene ends.
                                    PlanningController?.Controller();
                                    Script.Wait(0);
                                }
                            }
                            else
                            {
                                // teleport player now
                                teleportOutside();
                                // The non-cutscene path teleports before assigning the mission, so
                                // the player is already outside when it starts.
                                telportedAlready = true;

                                // Main thread processes the outro when we're no longer on a cutscene
                                Script.Wait(500);

                                // Call mission anyways
                                MissionController.CurrentMission = MissionSelectedArgs.Mission;
                            }

                            // Fades in and hides the prompt if the screen is still faded, which is
                            // the case on the non-cutscene path.
                            if (!Screen.IsFadedIn)
                            {
                                LoadingPrompt.Hide();
                                Screen.FadeIn(500);
                            }

                            // Teleport player for cutscene case
                            if (!telportedAlready)
                            {
                                // The cutscene path reaches this point with the player still
                                // inside, so they are teleported now.
                                teleportOutside();
                                telportedAlready = true;
                            }

                            if (MissionController.CurrentMission == null)
                            {
                                // If the mission is still unset after assignment, the player is
                                // shown a failure notice for 15 seconds.
                                Screen.ShowHelpText("Failed to initialize Mission. If this issue persists, please report it via our Discord Server: ~b~https://discord.gg/example.", 15000);
                            }

                            // Update states
                            ApartmentPool.CurrentPlayersApartment = this;
                            // Returns the flow to idle; the confirm path keeps this instance as
                            // the current apartment.
                            MissionStartState = -1;
                        }
                    }



                    // Check cancel button state
                    if (Game.IsControlJustPressed(GTA.Control.FrontendCancel))
                    {
                        // Dispose all
                        _Lobby?.Dispose();
                        // Cancel disposes the same lobby resources as confirm, but then exits the
                        // apartment without starting a mission.
                        _Lobby = null;
                        Scaleforms.DisposeScaleformMovie(InstructionalButtons);
                        InstructionalButtons = 0;

                        // Fade out
                        Screen.FadeOut(500);
                        // Waits out the 500 ms fade before showing the exit prompt.
                        Script.Wait(500);

                        // Show loading prompt
                        LoadingPrompt.Show("Exiting Apartment", LoadingSpinnerType.RegularClockwise);

                        // Tp outside
                        teleportOutside();
                        // A short pause after teleporting before the fade-in.
                        Script.Wait(500);

                        // Fade in
                        Screen.FadeIn(500);
                        // Hides the exit prompt once the screen is fading back in.
                        LoadingPrompt.Hide();

                        // Show help text
                        Screen.ShowHelpText("Continue planning your Heist again at any time at ~HUD_COLOUR_GREEN~~BLIP_SAFEHOUSE~.", 15000);

                        // Update states
                        ApartmentPool.CurrentPlayersApartment = null;
                        // Unlike confirm, cancel clears the current apartment reference before
                        // returning to idle.
                        MissionStartState = -1;
                    }
                    break;
            }

            // Update HUD
            if (Function.Call<int>(GTA.Native.Hash.GET_INTERIOR_FROM_ENTITY, Game.Player.Character) == InteriorIDs[(int)PlayersApartmentTheme])
            {
                // Inside the theme's interior the blip is hidden, jump and attack are blocked for
                // the frame, and the player is switched to unarmed if holding anything else.
                ApartmentBlip.Alpha = 0;
                Game.DisableControlThisFrame(GTA.Control.Jump);
                Game.DisableControlThisFrame(GTA.Control.Attack);
                if ((WeaponHash)Game.Player.Character.Weapons.Current != WeaponHash.Unarmed)
                {
                    Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);
                }

                // Load Planning Board apartment
                if (!HasApartmentLoaded)
                {
                    // The first frame inside only loads the board and controller; planning begins
                    // on the next frame.
                    LoadApartment();
                    return;
                }

                // Planning process
                if (MissionStartState == -1)
                {
                    // The board can be used only while no mission-start flow is running.
                    PlanningControl();
                }
            }
            else
            {
                // Outside and off-mission, the entrance prompt runs and the blip is visible; on a
                // mission the blip is hidden and Enter is skipped.
                if (!Mission.IsOnMission)
                {
                    Enter();
                    ApartmentBlip.Alpha = 255;
                }
                else
                {
                    ApartmentBlip.Alpha = 0;
                }

                if (HasApartmentLoaded)
                {
                    // Tears down the interior state once after the player leaves it.
                    UnloadApartment();
                }

                // Handle doors
                if (Game.Player.Character.Position.DistanceTo(EntrancePosition) < 100.0f)
                {
                    // Check for doors
                    Prop[] DoorProps = World.GetNearbyProps(new Vector3(-778.3578f, 313.5395f, 86.14334f), 0.5f, new Model("apa_prop_ss1_mpint_door_l"));
                    // While within 100 units, both entrance doors are looked up each frame and
                    // frozen. The static fields also let Enter's door wait loop exit straight
                    // away.
                    if (DoorProps.Length > 0)
                    {
                        for (int i = 0; i < DoorProps.Length; i++)
                        {
                            if (DoorProps[i].Model == new Model("apa_prop_ss1_mpint_door_l"))
                            {
                                apa_prop_ss1_mpint_door_l = DoorProps[i];
                                apa_prop_ss1_mpint_door_l.IsPositionFrozen = true;
                            }
                        }
                    }

                    // Same lookup for the right-hand door, at its own position and with its own
                    // model.
                    Prop[] DoorProps2 = World.GetNearbyProps(new Vector3(-776.1967f, 313.5395f, 86.1433f), 0.5f, new Model("apa_prop_ss1_mpint_door_r"));
                    if (DoorProps2.Length > 0)
                    {
                        for (int i = 0; i < DoorProps2.Length; i++)
                        {
                            if (DoorProps2[i].Model == new Model("apa_prop_ss1_mpint_door_r"))
                            {
                                apa_prop_ss1_mpint_door_r = DoorProps2[i];
                                apa_prop_ss1_mpint_door_r.IsPositionFrozen = true;
                            }
                        }
                    }
                }
            }

            
        }

        /// <summary>
        /// Returns a text label key, which PlanningControl turns into the board prompt through
        /// GetLocalizedString.
        /// </summary>
        private string GetPlanningHelpText()
        {
            // A heist reports done only when all of its setups are complete; states other than
            // Fleeca and Prison get the view prompt.
            switch (PlanningController.CurrentState)
            {
                case HeistPlanningController.State.Fleeca:
                    // Fleeca counts as done when both ScopeOut and KurumaSetup are set; with only
                    // one set, the background prompt is used.
                    if (PlanningController.ScopeOut && PlanningController.KurumaSetup)
                    {
                        return "HEIST_PRE_DONE";
                    }
                    return "HEIST_PRE_BG";
                case HeistPlanningController.State.Prison:
                    // Prison needs all four setups (plane, bus, station, wet work) for the done
                    // prompt.
                    if (PlanningController.PlaneSetup && PlanningController.BusSetup && PlanningController.StationSetup && PlanningController.WetWorkSetup)
                    {
                        return "HEIST_PRE_DONE";
                    }
                    return "HEIST_PRE_BG";
            }

            // Reached for every board state other than Fleeca and Prison.
            return "HEIST_PRE_VIEW";
        }

        public void PlanningControl()
        {
            // With no controller present, the apartment is loaded instead and planning waits until
            // the next call.
            if (PlanningController == null)
            {
                LoadApartment();
                return;
            }

            PlanningController?.Controller();
            // Unsubscribing before subscribing keeps a single triggerMission handler even though
            // this runs every frame.
            PlanningController.MissionSelected -= triggerMission;
            PlanningController.MissionSelected += triggerMission;

            // Switch thru state
            if (PlanningIndex > 1)
            {
                // The controller's own input is enabled only at step 2, when the board is on
                // screen.
                PlanningController.DisableControls = false;
            }
            else
            {
                PlanningController.DisableControls = true;
            }

            switch (PlanningIndex)
            {
                case 0:
                    // Beyond 1.5 units from the board nothing is shown or handled.
                    if (Game.Player.Character.Position.DistanceTo(PlanningBoard.Position) > 1.5)
                    {
                        return;
                    }

                    // Disable texts and controls
                    if (Mission.IsOnMission)
                    {
                        // On a mission the board is refused with a 15-second notice.
                        Screen.ShowHelpText("The planning board is unavailable while on Mission.", 15000);
                        return;
                    }

                    // Show wall text
                    Screen.ShowHelpTextThisFrame(Game.GetLocalizedString(GetPlanningHelpText()));

                    if (Game.IsControlJustPressed(GTA.Control.Context))
                    {
                        // Hides and freezes the player while the board view is open; the exit
                        // branch of step 2 restores both.
                        Game.Player.Character.IsVisible = false;
                        Game.Player.CanControlCharacter = false;
                        PlanningIndex = 1;
                    }
                    break;

                case 1:
                    // Setup scripted camera
                    if (DefaultScriptedCamera == null)
                    {
                        // The camera is created only once and aims at the board at yaw -90 with a
                        // 30 field of view.
                        DefaultScriptedCamera = World.CreateCamera(new Vector3(-766f, 332.089f, 197f), new Vector3(0f, 0f, -90f), 30f);
                    }

                    // Applies a hand shake to the board camera before it becomes the rendering
                    // camera.
                    DefaultScriptedCamera.Shake(CameraShake.Hand, 0.4f);

                    // Rendering camera
                    World.RenderingCamera = DefaultScriptedCamera;

                    // Prepare menu buttons
                    Scaleforms.DisposeScaleformMovie(InstructionalButtons);
                    // Swaps in a fresh button movie before step 2 starts drawing it.
                    InstructionalButtons = 0;
                    InstructionalButtons = Scaleforms.RequestScaleformMovie("instructional_buttons");
                    // The next call draws the board view at step 2.
                    PlanningIndex = 2;
                    break;
                case 2:
                    // Stops the phone scripts and hides the HUD and radar on every frame while the
                    // board is open.
                    Function.Call(Hash.TERMINATE_ALL_SCRIPTS_WITH_THIS_NAME, "cellphone_controller");
                    Function.Call(Hash.TERMINATE_ALL_SCRIPTS_WITH_THIS_NAME, "cellphone_flashhand");
                    Function.Call(Hash.HIDE_HUD_AND_RADAR_THIS_FRAME);
                    Scaleforms.CallFunction(InstructionalButtons, "CLEAR_ALL");
                    Scaleforms.CallFunction(InstructionalButtons, "TOGGLE_MOUSE_BUTTONS", 0);
                    Scaleforms.CallFunction(InstructionalButtons, "CREATE_CONTAINER");
                    // The buttons are redrawn each frame with labels for selecting a heist,
                    // exiting and navigating.
                    Scaleforms.CallFunction(InstructionalButtons, "SET_DATA_SLOT", 0, Function.Call<string>(Hash.GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING, 0, 201, 0), "Select Heist");
                    Scaleforms.CallFunction(InstructionalButtons, "SET_DATA_SLOT", 1, Function.Call<string>(Hash.GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING, 0, 214, 0), "Exit");
                    Scaleforms.CallFunction(InstructionalButtons, "SET_DATA_SLOT", 2, Function.Call<string>(Hash.GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING, 2, 8), "Navigate");
                    Scaleforms.CallFunction(InstructionalButtons, "DRAW_INSTRUCTIONAL_BUTTONS", -1);
                    Function.Call(Hash.SET_SCRIPT_GFX_DRAW_BEHIND_PAUSEMENU, true);
                    Scaleforms.DrawScaleformMovieFullscreen(InstructionalButtons);
                    Function.Call(Hash.RESET_SCRIPT_GFX_ALIGN);

                    // The view closes on FrontendDelete, when a cutscene starts, or when the
                    // player dies, and restores visibility, control, weapon switching, the button
                    // movie and the camera.
                    if (Game.IsControlJustPressed(GTA.Control.FrontendDelete) || Game.IsCutsceneActive || !Game.Player.Character.IsAlive)
                    {
                        Game.Player.Character.IsVisible = true;
                        Game.Player.CanControlCharacter = true;
                        Game.Player.Character.CanSwitchWeapons = true;
                        Scaleforms.DisposeScaleformMovie(InstructionalButtons);
                        InstructionalButtons = 0;
                        World.RenderingCamera = null;
                        DefaultScriptedCamera?.Delete();
                        DefaultScriptedCamera = null;
                        // Returns to step 0 so the player must press Context again to reopen the
                        // board.
                        PlanningIndex = 0;
                    }
                    break;
            }
        }

        /// <summary>
        /// Does the full unload and also deletes the entrance blip, which UnloadApartment leaves in
        /// place.
        /// </summary>
        public void Dispose()
        {
            UnloadApartment();
            ApartmentBlip?.Delete();
            ApartmentBlip = null;
        }

        /// <summary>
        /// Handler for the controller's MissionSelected event, attached in PlanningControl. It
        /// stores the selection and moves the start flow to its intro state for the next Update.
        /// </summary>
        public void triggerMission(object sender, MissionSelectedArgs e)
        {
            MissionSelectedArgs = e;
            MissionStartState = 0;
        }

        private void PurchaseSelected(object sender, ItemSelectedEventArgs e)
        {
            int iPrice;
            // Uses the same price rule as the menu title: 0 for the first theme, 500000 for every
            // other.
            if (themesNodeMenuItem.CurrentSelection == 0)
            {
                iPrice = 0;
            }
            else
            {
                iPrice = 500000;
            }

            // Owned themes are charged to the bank only. The first theme costs 0, so any
            // non-negative bank balance buys it.
            if (GlobalScriptController.ProgressionHandler.Bank >= iPrice)
            {
                // On success it plays the purchase sound, takes the price from the bank and sets
                // the chosen theme.
                Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "PROPERTY_PURCHASE_MEDIUM", "HUD_PROPERTY_SOUNDSET");
                GlobalScriptController.ProgressionHandler.RemoveBank(iPrice);
                // The list index plus 1 gives the theme value; for example, selection 4 becomes
                // Monochrome (5).
                PlayersApartmentTheme = (ApartmentTheme)(themesNodeMenuItem.CurrentSelection + 1);

                var settings = ScriptSettings.Load(GlobalStats.SaveDataPath);
                // The theme and the owned flag go to the "EclipseTowers3" section of the save
                // file, which Enter reads the theme back from.
                settings.SetValue("EclipseTowers3", "Theme", (int)PlayersApartmentTheme);
                settings.SetValue("EclipseTowers3", "Owns", true);
                settings.Save();
                // Ownership switches the entrance prompt to the enter/change-style text from the
                // next frame.
                IsOwned = true;
            }
            else
            {
                // When the balance is short the menu stays open with nothing charged, so the
                // player can pick a cheaper theme.
                IsOwned = false;
                return;
            }

            // Hiding the menu lets the state 0 branch in Enter see it as closed, clean it up and
            // return MenuState to -1.
            apartmentNodeMenu.Visible = false;
        }
    }
}
