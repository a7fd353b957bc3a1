/*
 * Runs a heist setup mission as a stage machine that Update steps through, with MissionIndex
 * picking the current stage. The stages are: intro cutscene and title card, reach a ladder, reach
 * a vantage point, wait while a spawned car with two peds drives to City Hall, kill both peds
 * after they get out, collect a pickup, lose the wanted level, then return to an apartment for the
 * closing cutscene and rewards. Native ped, vehicle, pickup and blip handles are kept as ints,
 * while the ladder, vantage point and apartment markers use Blip objects. Models are requested at
 * the vantage point, and the peds and car are created only after both models report loaded.
 * Several stages block inside Update with Script.Wait loops for fades, cutscenes and failure
 * screens. CleanUp removes the spawned entities, blips and scaleforms and resets every field to
 * its starting value, and it runs on both failure and success.
 */
using LanviTec.Core;
using LanviTec.Dialogue;
using LanviTec.GameWorld;
using LanviTec.Scaleforms;
using GTA;
using GTA.Math;
using GTA.Native;
using LosSantosHeists.GlobalScripts;
using System.Collections.Generic;
using System.Drawing;

namespace LosSantosHeists.ThePrisonBreakHeist.Setups
{
    /// <summary>
    /// Stage progress is read from MissionIndex, and within this class only Update changes it.
    /// </summary>
    public class PrisonWetWorkSetupVar1 : MissionBase
    {
        /// <summary>
        /// Target for stage 1; the player must come within 3 units to move on to stage 2.
        /// </summary>
        Vector3 LadderLocation = new Vector3(228.388f, -296.2288f, 48.6705f);
        /// <summary>
        /// Target for stage 2; coming within 5 units starts model loading and the ped spawn.
        /// </summary>
        Vector3 VantagePointLocation = new Vector3(249.308f, -337.2915f, 62.9245f);
        /// <summary>
        /// Index 0 is the driver's spawn point and index 1 the passenger's. HandleProsecutors reads
        /// both, so the array must keep at least two entries.
        /// </summary>
        Vector3[] ProsecutorSpawnLocations = new Vector3[]
        {
            new Vector3(153.333f, -467.193f, 42.647f),
            new Vector3(154.699f, -466.543f, 42.297f)
        };
        /// <summary>
        /// Both peds use this one model hash, and it is passed to REQUEST_MODEL, HAS_MODEL_LOADED
        /// and CREATE_PED. VehicleModel is used the same way for the car.
        /// </summary>
        int ProsecutorModel = -912318012;
        int VehicleModel = -1255452397;
        /// <summary>
        /// Game time in milliseconds after which the first briefing line plays. Stage 0 sets it to
        /// 10 seconds after the title card.
        /// </summary>
        private int DialogueStartTime;
        /// <summary>
        /// 0 waits for DialogueStartTime, 1 waits for the first conversation to finish, and 2 means
        /// both briefing lines have been started, so nothing more happens.
        /// </summary>
        private int DialogueStage;
        /// <summary>
        /// Native ped handle. 0 means not yet created, which HandleProsecutors checks before
        /// spawning.
        /// </summary>
        private int DriverPed;
        private int PassengerPed;
        private int ProsecutorVehicle;
        /// <summary>
        /// Stage 2 sets this to 15 seconds ahead. While MaskPromptState is -1 and game time is
        /// below this value, stage 3 listens for the mask key.
        /// </summary>
        private int MaskPromptEndTime;
        private int MaskPromptState;
        private int VehicleBlip;
        private int DriverBlip;
        private int PassengerBlip;
        /// <summary>
        /// Handle of the pickup created once both peds are dead. HasCollectedDeposition removes the
        /// pickup when the player reaches it.
        /// </summary>
        private int DepositionPickup;
        private int DepositionBlip;
        private Blip ApartmentBlip;

        /// <summary>
        /// Spawn point for the car, which is created with heading 0.
        /// </summary>
        private Vector3 VehicleSpawnLocation = new Vector3(153.863f, -467.671f, 41.315f);
        /// <summary>
        /// Drive destination for the driver, and also the point the car must come within 4 units of
        /// to end stage 3.
        /// </summary>
        private Vector3 CityHallLocation = new Vector3(235.7095f, -370.8814f, 43.5868f);
        /// <summary>
        /// Both peds are sent to walk here after leaving the car at City Hall.
        /// </summary>
        private Vector3 WalkToLocation = new Vector3(236.9126f, -412.9493f, 47.1368f);
        /// <summary>
        /// X, Y and Z give the pickup position and the fourth component is its heading. The player
        /// collects it by coming within 3 units.
        /// </summary>
        private Vector4 DepositionLocation = new Vector4(239.8548f, -378.5763f, 43.7958f, 173.754f);

        Blip LadderBlip;
        Blip VantagePointBlip;

        /// <summary>
        /// Created and set back to null within the same pass of stage 0, so it is normally null by
        /// the time CleanUp runs.
        /// </summary>
        MissionStartWall IntroWallScaleform = null;
        HeistCeleb HeistCelebScaleform = null;

        public override void CleanUp()
        {
            // The base cleanup runs first, and then this class's own resources are released.
            base.CleanUp();
            IntroWallScaleform?.Dispose();
            IntroWallScaleform = null;
            HeistCelebScaleform?.Dispose();
            HeistCelebScaleform = null;
            LadderBlip?.Delete();
            LadderBlip = null;
            VantagePointBlip?.Delete();
            VantagePointBlip = null;
            RemoveBlip(DriverBlip);
            RemoveBlip(PassengerBlip);
            RemoveBlip(DepositionBlip);
            ApartmentBlip?.Delete();
            ApartmentBlip = null;
            // With true, this deletes each ped and the car that still exist and zeroes their
            // handles.
            HandleProsecutors(true);
            // Restores the positions and model hashes to their initializer values, so a later run
            // starts from the same data.
            LadderLocation = new Vector3(228.388f, -296.2288f, 48.6705f);
            VantagePointLocation = new Vector3(249.308f, -337.2915f, 62.9245f);
            ProsecutorSpawnLocations = new Vector3[2]
            {
                new Vector3(153.333f, -467.193f, 42.647f),
                new Vector3(154.699f, -466.543f, 42.297f)
            };
            VehicleSpawnLocation = new Vector3(153.863f, -467.671f, 41.315f);
            CityHallLocation = new Vector3(235.7095f, -370.8814f, 43.5868f);
            WalkToLocation = new Vector3(236.9126f, -412.9493f, 47.1368f);
            DepositionLocation = new Vector4(239.8548f, -378.5763f, 43.7958f, 173.754f);
            DialogueStartTime = 0;
            DialogueStage = 0;
            ProsecutorModel = -912318012;
            VehicleModel = -1255452397;
            DriverPed = 0;
            PassengerPed = 0;
            ProsecutorVehicle = 0;
            MaskPromptEndTime = 0;
            MaskPromptState = 0;
            VehicleBlip = 0;
            DriverBlip = 0;
            PassengerBlip = 0;
            DepositionPickup = 0;
            DepositionBlip = 0;
            // Both failure paths turn player control off before calling CleanUp, so control is
            // given back here.
            Game.Player.CanControlCharacter = true;
        }

        /// <summary>
        /// With false, requests both models; loading continues over later frames, and stage 2 polls
        /// HaveModelsLoaded. With true, releases whichever of the two models has loaded.
        /// </summary>
        private void HandleModels(bool dispose)
        {
            if (!dispose)
            {
                Function.Call(Hash.REQUEST_MODEL, ProsecutorModel);
                Function.Call(Hash.REQUEST_MODEL, VehicleModel);
            }
            else
            {
                if (Function.Call<bool>(Hash.HAS_MODEL_LOADED, ProsecutorModel))
                {
                    Function.Call(Hash.SET_MODEL_AS_NO_LONGER_NEEDED, ProsecutorModel);
                }
                if (Function.Call<bool>(Hash.HAS_MODEL_LOADED, VehicleModel))
                {
                    Function.Call(Hash.SET_MODEL_AS_NO_LONGER_NEEDED, VehicleModel);
                }
                System.GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Returns true only when both the ped model and the vehicle model report loaded; if either
        /// is still loading, it returns false.
        /// </summary>
        private bool HaveModelsLoaded()
        {
            if (Function.Call<bool>(Hash.HAS_MODEL_LOADED, ProsecutorModel) && Function.Call<bool>(Hash.HAS_MODEL_LOADED, VehicleModel))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// With dispose false, creates each entity whose handle is still 0, adds a blip for the
        /// car, releases the models and seats the peds. With dispose true, deletes them. The delete
        /// natives take a pointer to a handle, so a local copy is passed, and the fields are zeroed
        /// afterwards.
        /// </summary>
        private unsafe void HandleProsecutors(bool dispose)
        {
            if (dispose == true)
            {
                if (Function.Call<bool>(Hash.DOES_ENTITY_EXIST, DriverPed))
                {
                    int driver = DriverPed;
                    // DELETE_PED is given the address of the local copy, not of the field.
                    Function.Call(Hash.DELETE_PED, &driver);
                }
                if (Function.Call<bool>(Hash.DOES_ENTITY_EXIST, PassengerPed))
                {
                    int passenger = PassengerPed;
                    Function.Call(Hash.DELETE_PED, &passenger);
                }
                if (Function.Call<bool>(Hash.DOES_ENTITY_EXIST, ProsecutorVehicle))
                {
                    int vehicle = ProsecutorVehicle;
                    Function.Call(Hash.DELETE_VEHICLE, &vehicle);
                }
                DriverPed = 0;
                PassengerPed = 0;
                ProsecutorVehicle = 0;
                return;
            }
            if (DriverPed == 0)
            {
                // The driver spawns with heading 0. Blocking non-temporary events keeps it from
                // reacting to its surroundings and dropping the scripted drive.
                DriverPed = Function.Call<int>(Hash.CREATE_PED, 26, ProsecutorModel, ProsecutorSpawnLocations[0].X, ProsecutorSpawnLocations[0].Y, ProsecutorSpawnLocations[0].Z, 0f, false, false);
                Function.Call(Hash.SET_BLOCKING_OF_NON_TEMPORARY_EVENTS, DriverPed, true);
            }
            if (PassengerPed == 0)
            {
                // The passenger uses the same model and is set up the same way, at the second
                // spawn point.
                PassengerPed = Function.Call<int>(Hash.CREATE_PED, 26, ProsecutorModel, ProsecutorSpawnLocations[1].X, ProsecutorSpawnLocations[1].Y, ProsecutorSpawnLocations[1].Z, 0f, false, false);
                Function.Call(Hash.SET_BLOCKING_OF_NON_TEMPORARY_EVENTS, PassengerPed, true);
            }
            if (ProsecutorVehicle == 0)
            {
                ProsecutorVehicle = Function.Call<int>(Hash.CREATE_VEHICLE, VehicleModel, VehicleSpawnLocation.X, VehicleSpawnLocation.Y, VehicleSpawnLocation.Z, 0, false, false);
                // This blip follows the car while stage 3 waits for it to reach City Hall.
                VehicleBlip = Function.Call<int>(Hash.ADD_BLIP_FOR_ENTITY, ProsecutorVehicle);
                Function.Call(Hash.SET_BLIP_SPRITE, VehicleBlip, 1);
                Function.Call(Hash.SET_BLIP_COLOUR, VehicleBlip, 3);
                Function.Call(Hash.SET_BLIP_SCALE, VehicleBlip, 0.7f);
            }
            // Both models are released once the entities exist, since nothing else in this class
            // spawns from them.
            HandleModels(true);
            PutProsecutorsInVehicle();
        }

        /// <summary>
        /// Warps and tasks each ped only if it is not already in the car. The driver takes seat -1
        /// and gets a drive task to CityHallLocation at speed 20 in a Schafter2; the passenger
        /// takes seat 1 and has no task.
        /// </summary>
        private void PutProsecutorsInVehicle()
        {
            if (!Function.Call<bool>(Hash.IS_PED_IN_VEHICLE, DriverPed, ProsecutorVehicle, false))
            {
                Function.Call(Hash.SET_PED_INTO_VEHICLE, DriverPed, ProsecutorVehicle, -1);
                Function.Call(Hash.TASK_VEHICLE_DRIVE_TO_COORD, DriverPed, ProsecutorVehicle, CityHallLocation.X, CityHallLocation.Y, CityHallLocation.Z, 20f, 0, VehicleHash.Schafter2, 2883621, 2.5f, 2.5f);
            }
            if (!Function.Call<bool>(Hash.IS_PED_IN_VEHICLE, PassengerPed, ProsecutorVehicle, false))
            {
                Function.Call(Hash.SET_PED_INTO_VEHICLE, PassengerPed, ProsecutorVehicle, 1);
            }
        }

        /// <summary>
        /// Called once, when the car arrives. Each ped still inside is told to exit and made
        /// responsive to events again. After a half-second pause, both get red-styled blips and are
        /// sent to WalkToLocation with SET_PED_KEEP_TASK.
        /// </summary>
        private void MakeProsecutorsLeaveVehicle()
        {
            if (Function.Call<bool>(Hash.IS_PED_IN_VEHICLE, DriverPed, ProsecutorVehicle, false))
            {
                Function.Call(Hash.TASK_LEAVE_VEHICLE, DriverPed, ProsecutorVehicle, 0);
                Function.Call(Hash.SET_BLOCKING_OF_NON_TEMPORARY_EVENTS, DriverPed, false);
            }
            if (Function.Call<bool>(Hash.IS_PED_IN_VEHICLE, PassengerPed, ProsecutorVehicle, false))
            {
                Function.Call(Hash.TASK_LEAVE_VEHICLE, PassengerPed, ProsecutorVehicle, 0);
                Function.Call(Hash.SET_BLOCKING_OF_NON_TEMPORARY_EVENTS, PassengerPed, false);
            }
            // Blocks the script for half a second between the exit tasks and the walk tasks below.
            GTA.Script.Wait(500);

            DriverBlip = Function.Call<int>(Hash.ADD_BLIP_FOR_ENTITY, DriverPed);
            Function.Call(Hash.SET_BLIP_SPRITE, DriverBlip, 270);
            Function.Call(Hash.SET_BLIP_COLOUR, DriverBlip, 1);
            Function.Call(Hash.SET_BLIP_SCALE, DriverBlip, 0.7f);
            PassengerBlip = Function.Call<int>(Hash.ADD_BLIP_FOR_ENTITY, PassengerPed);
            Function.Call(Hash.SET_BLIP_SPRITE, PassengerBlip, 270);
            Function.Call(Hash.SET_BLIP_COLOUR, PassengerBlip, 1);
            Function.Call(Hash.SET_BLIP_SCALE, PassengerBlip, 0.7f);

            Function.Call(Hash.TASK_PED_SLIDE_TO_COORD, DriverPed, WalkToLocation.X, WalkToLocation.Y, WalkToLocation.Z, 0f, 10f);
            Function.Call(Hash.TASK_PED_SLIDE_TO_COORD, PassengerPed, WalkToLocation.X, WalkToLocation.Y, WalkToLocation.Z, 0f, 10f);
            Function.Call(Hash.SET_PED_KEEP_TASK, DriverPed, true);
            Function.Call(Hash.SET_PED_KEEP_TASK, PassengerPed, true);
        }

        private void RemoveProsecutorBlips()
        {
            RemoveBlip(DriverBlip);
            RemoveBlip(PassengerBlip);
        }

        /// <summary>
        /// Returns true only when the player is within 3 units and the pickup still existed and was
        /// removed during this call. Once the pickup is gone, later calls return false.
        /// </summary>
        private bool HasCollectedDeposition()
        {
            if (Game.Player.Character.Position.DistanceTo(DepositionLocation.Position) < 3f)
            {
                if (RemoveDepositionPickup())
                {
                    RemoveBlip(DepositionPickup);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true only if a pickup existed and was removed, which makes collection a one-time
        /// event.
        /// </summary>
        private bool RemoveDepositionPickup()
        {
            if (Function.Call<bool>(Hash.DOES_PICKUP_EXIST, DepositionPickup))
            {
                Function.Call(Hash.REMOVE_PICKUP, DepositionPickup);
                return true;
            }
            return false;
        }

        /// <summary>
        /// REMOVE_BLIP takes a pointer, so the address of the parameter is passed. Nothing happens
        /// when DOES_BLIP_EXIST reports false.
        /// </summary>
        private unsafe void RemoveBlip(int blip)
        {
            if (Function.Call<bool>(Hash.DOES_BLIP_EXIST, blip))
            {
                Function.Call(Hash.REMOVE_BLIP, &blip);
                blip = 0;
            }
        }

        /// <summary>
        /// Runs once per script tick. After the base update, only the branch for the current
        /// MissionIndex runs, and each branch advances MissionIndex once its goal is met.
        /// </summary>
        public override void Update()
        {
            base.Update();
            switch (MissionIndex)
            {
                case 0:
                    // Stage 0 finishes within a single call: a cutscene, a screen transition and
                    // the title card, then it moves to stage 1.
                    GlobalMissionSettings = new Mission(0, "Prison Break - Wet Work (City Hall Team)", 0.3f, 0.3f);
                    if (Apartments.ApartmentPool.CurrentPlayersApartment != null)
                        Apartments.ApartmentPool.CurrentPlayersApartment.PlayHeistCutscene("mph_pri_mid");
                    // Blocks until the cutscene time reaches the total duration minus 1000 ms. For
                    // example, a 60000 ms cutscene releases the wait at 59000 ms.
                    while (Function.Call<int>(Hash.GET_CUTSCENE_TIME) < Function.Call<int>(Hash.GET_CUTSCENE_TOTAL_DURATION) - 1000)
                        GTA.Script.Wait(0);

                    GlobalMissionSettings?.TriggerMusicEvent("MP_MC_START_HEIST_PREP_NEW");
                    GlobalMissionSettings?.TriggerMusicEvent("MP_MC_SUSPENSE_HPREP");
                    // Hides the HUD, flashes, blurs and pauses render phases for a 4-second
                    // transition, then undoes the effects.
                    HudHandler.DisplayHUD = false;
                    HudHandler.DisplayRadar = false;
                    LanviTec.Core.Graphics.PlayAnimPostFX("MP_job_load", 0, false);
                    Audio.PlaySoundFrontend("SCREEN_FLASH", "CELEBRATION_SOUNDSET");
                    Function.Call(Hash.TRIGGER_SCREENBLUR_FADE_IN, 1.0f);
                    Function.Call(Hash.TOGGLE_PAUSED_RENDERPHASES, false);
                    Game.Player.WantedLevel = 0;
                    GTA.Script.Wait(4000);
                    LanviTec.Core.Graphics.StopAllAnimPostFX();
                    Function.Call(Hash.TRIGGER_SCREENBLUR_FADE_OUT, 1.0f);
                    Function.Call(Hash.TOGGLE_PAUSED_RENDERPHASES, true);

                    // The same two music events are triggered again once the transition ends.
                    GlobalMissionSettings?.TriggerMusicEvent("MP_MC_START_HEIST_PREP_NEW");
                    GlobalMissionSettings?.TriggerMusicEvent("MP_MC_SUSPENSE_HPREP");
                    IntroWallScaleform = new MissionStartWall();
                    IntroWallScaleform.Call("Prison Break - Wet Work (City Hall Team)", "FMMC_RSTAR_HP", "HUD_COLOUR_HSHARD", MissionStartWall.TextureID.SHARD_TEXTURE);
                    IntroWallScaleform = null;
                    // The first briefing line is scheduled 10 seconds after the title card.
                    DialogueStartTime = Game.GameTime + 10000;
                    MissionIndex = 1;
                    break;
                case 1:
                    switch (DialogueStage)
                    {
                        case 0:
                            if (Game.GameTime > DialogueStartTime)
                            {
                                // Speaker slot 4 is bound for the conversation. DialogueStage 1
                                // waits until this conversation is no longer ongoing before
                                // starting the next one.
                                DialogueController.RunDialogue("pbuau", new Dictionary<int, string> { { 4, "AGENT14" } }, "PBU_LEAVE", null);
                                DialogueStage = 1;
                            }
                            break;
                        case 1:
                            if (!Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING))
                            {
                                DialogueController.RunDialogue("pbuau", new Dictionary<int, string> { { 4, "AGENT14" } }, "PBU_LBRIEF", null);
                                DialogueStage = 2;
                            }
                            break;
                    }

                    // The blip is created on the first frame. It is styled and checked from the
                    // next frame on, and the marker is drawn only while the player is within 200
                    // units.
                    if (LadderBlip == null)
                    {
                        LadderBlip = World.CreateBlip(LadderLocation);
                    }
                    else if (LadderBlip != null)
                    {
                        LadderBlip.Sprite = BlipSprite.Standard;
                        LadderBlip.Color = BlipColor.Yellow;
                        ShowSubtitle("Go to the ~y~ladder ~w~at the vantage point.", 2500);

                        if (Game.Player.Character.Position.DistanceTo(LadderLocation) < 200)
                            World.DrawMarker(MarkerType.VerticalCylinder, LadderLocation, Vector3.Zero, Vector3.Zero, new Vector3(0.5f, 0.5f, 1f), Color.FromArgb(240, 200, 80));

                        // Arriving deletes the blip, plays the ladder line and moves to the
                        // vantage point stage.
                        if (Game.Player.Character.Position.DistanceTo(LadderLocation) < 3f)
                        {
                            LadderBlip?.Delete();
                            LadderBlip = null;
                            DialogueController.RunDialogue("pbuau", new Dictionary<int, string> { { 4, "AGENT14" } }, "PBU_LADDER", null);
                            MissionIndex = 2;
                        }
                    }
                    break;
                case 2:
                    if (VantagePointBlip == null)
                    {
                        VantagePointBlip = World.CreateBlip(VantagePointLocation);
                    }
                    else if (VantagePointBlip != null)
                    {
                        VantagePointBlip.Sprite = BlipSprite.Standard;
                        VantagePointBlip.Color = BlipColor.Yellow;
                        ShowSubtitle("Go to the ~y~vantage point.", 2500);

                        if (Game.Player.Character.Position.DistanceTo(VantagePointLocation) < 200)
                            World.DrawMarker(MarkerType.VerticalCylinder, VantagePointLocation, Vector3.Zero, Vector3.Zero, new Vector3(0.5f, 0.5f, 1f), Color.FromArgb(240, 200, 80));

                        if (Game.Player.Character.Position.DistanceTo(VantagePointLocation) < 5f)
                        {
                            VantagePointBlip?.Delete();
                            VantagePointBlip = null;
                            // The models are requested and checked only while the player stands
                            // within 5 units. If they have not loaded yet, the blip was already
                            // deleted, so the next frame recreates it and the check repeats the
                            // frame after.
                            HandleModels(false);
                            if (HaveModelsLoaded())
                            {
                                DialogueController.RunDialogue("pbuau", new Dictionary<int, string> { { 4, "AGENT14" } }, "PBU_POSIT", null);
                                HandleProsecutors(false);
                                // The help text and MaskPromptEndTime both last 15 seconds, and
                                // setting MaskPromptState to -1 turns on mask handling in stage 3.
                                GTA.UI.Screen.ShowHelpText("Press ~INPUT_CONTEXT~ to equip a Mask", 15000);
                                MaskPromptEndTime = Game.GameTime + 15000;
                                MaskPromptState = -1;
                                MissionIndex = 3;
                            }
                        }
                    }
                    break;
                case 3:
                    ShowSubtitle("Wait for the prosecutors to arrive at City Hall.", 2500);

                    if (MaskPromptState == -1)
                    {
                        if (Game.GameTime < MaskPromptEndTime)
                        {
                            if (Game.IsControlJustPressed(Control.Context))
                            {
                                // Only the two freemode models get the mask component set; for any
                                // other model the key press only clears the help text.
                                if (Game.Player.Character.Model == PedHash.FreemodeMale01 || Game.Player.Character.Model == PedHash.FreemodeFemale01)
                                {
                                    Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 1, 37, 0, 0);
                                }
                                Function.Call(Hash.CLEAR_ALL_HELP_MESSAGES);
                            }
                        }
                    }
                    // If either ped dies before the car reaches City Hall, the stage freezes
                    // control and hides the HUD for 2 seconds, shows a failed screen with zero
                    // rewards, and calls CleanUp.
                    if (Function.Call<bool>(Hash.IS_ENTITY_DEAD, DriverPed) || Function.Call<bool>(Hash.IS_ENTITY_DEAD, PassengerPed))
                    {
                        Game.Player.CanControlCharacter = false;
                        HudHandler.DisplayHUD = false;
                        HudHandler.DisplayRadar = false;
                        int time1 = Game.GameTime + 2000;
                        while (Game.GameTime < time1)
                        {
                            GTA.Script.Wait(0);
                        }
                        HudHandler.DisplayHUD = true;
                        HudHandler.DisplayRadar = true;
                        HeistCelebScaleform = new HeistCeleb("SETUP", "FAILED");
                        HeistCelebScaleform.Description = "The prosecutors died before reaching City Hall.";
                        HeistCelebScaleform?.Call(0, 0, GlobalScriptController.ProgressionHandler.PreviousRP, GlobalScriptController.ProgressionHandler.RPStartLimit, GlobalScriptController.ProgressionHandler.RPEndLimit, GlobalScriptController.ProgressionHandler.PlayerLevel, new HeistCelebStep[] { new HeistCelebCashStep(0, 0, "TOTAL CASH EARNED") });
                        CleanUp();
                    }
                    // The car's coordinates are read each frame. The stage ends once they are
                    // within 4 units of CityHallLocation.
                    Vector3 vehiclePosition = Function.Call<Vector3>(Hash.GET_ENTITY_COORDS, ProsecutorVehicle, 0);
                    if (Function.Call<float>(Hash.GET_DISTANCE_BETWEEN_COORDS, vehiclePosition.X, vehiclePosition.Y, vehiclePosition.Z, CityHallLocation.X, CityHallLocation.Y, CityHallLocation.Z, false) < 4f)
                    {
                        RemoveBlip(VehicleBlip);
                        DialogueController.RunDialogue("pbuau", new Dictionary<int, string> { { 4, "AGENT14" } }, "PBU_ARRIVE", null);
                        MakeProsecutorsLeaveVehicle();
                        MissionIndex = 4;
                    }
                    break;
                case 4:
                    ShowSubtitle("Take out the ~r~prosecutors.", 2500);

                    // Since && binds tighter than ||, this is true when exactly one ped is dead or
                    // when either ped is running. For example, if the driver is dead and the
                    // passenger is walking, it opens a 5-second window. If both are still walking,
                    // nothing happens.
                    if (!Function.Call<bool>(Hash.IS_ENTITY_DEAD, DriverPed) && Function.Call<bool>(Hash.IS_ENTITY_DEAD, PassengerPed) || Function.Call<bool>(Hash.IS_PED_RUNNING, DriverPed) || Function.Call<bool>(Hash.IS_PED_RUNNING, PassengerPed)
                        || Function.Call<bool>(Hash.IS_ENTITY_DEAD, DriverPed) && !Function.Call<bool>(Hash.IS_ENTITY_DEAD, PassengerPed))
                    {
                        // Keeps the objective subtitle up for 5 seconds of game time while the
                        // player can still finish the second ped.
                        int time = Game.GameTime + 5000;
                        while (Game.GameTime < time)
                        {
                            ShowSubtitle("Take out the ~r~prosecutors.", 2500);
                            GTA.Script.Wait(0);
                        }
                        if (Function.Call<bool>(Hash.IS_ENTITY_DEAD, DriverPed) && Function.Call<bool>(Hash.IS_ENTITY_DEAD, PassengerPed))
                        {
                            // Both dead within the window: return without failing, and the
                            // both-dead check below moves to stage 5 on a later Update.
                            return;
                        }
                        else
                        {
                            Game.Player.CanControlCharacter = false;
                            HudHandler.DisplayHUD = false;
                            HudHandler.DisplayRadar = false;
                            time = Game.GameTime + 2000;
                            while (Game.GameTime < time)
                            {
                                GTA.Script.Wait(0);
                            }
                            HudHandler.DisplayHUD = true;
                            HudHandler.DisplayRadar = true;
                            HeistCelebScaleform = new HeistCeleb("SETUP", "FAILED");
                            HeistCelebScaleform.Description = "You did not kill the prosecutors in time.";
                            HeistCelebScaleform?.Call(0, 0, GlobalScriptController.ProgressionHandler.PreviousRP, GlobalScriptController.ProgressionHandler.RPStartLimit, GlobalScriptController.ProgressionHandler.RPEndLimit, GlobalScriptController.ProgressionHandler.PlayerLevel, new HeistCelebStep[] { new HeistCelebCashStep(0, 0, "TOTAL CASH EARNED") });
                            CleanUp();
                            return;
                        }
                    }
                    // Both dead: the ped blips are removed, the wanted level and its cap are set
                    // to 5, action music starts, and the rotating pickup is created at
                    // DepositionLocation with its heading.
                    if (Function.Call<bool>(Hash.IS_ENTITY_DEAD, DriverPed) && Function.Call<bool>(Hash.IS_ENTITY_DEAD, PassengerPed))
                    {
                        RemoveProsecutorBlips();
                        Mission.MaxWantedLevel = 5;
                        Game.Player.WantedLevel = 5;
                        GlobalMissionSettings?.TriggerMusicEvent("MP_MC_ACTION_HPREP");
                        DepositionPickup = Function.Call<int>(Hash.CREATE_PICKUP_ROTATE, 3463437675u, DepositionLocation.Position.X, DepositionLocation.Position.Y, DepositionLocation.Position.Z, 0f, 0f, DepositionLocation.Heading, 0, -1, 2, 1, 0);
                        MissionIndex = 5;
                    }
                    break;
                case 5:
                    // A handle of 0 means no blip yet, so the blip is created only once.
                    if (DepositionBlip == 0)
                    {
                        DepositionBlip = Function.Call<int>(Hash.ADD_BLIP_FOR_COORD, DepositionLocation.Position.X, DepositionLocation.Position.Y, DepositionLocation.Position.Z);
                        Function.Call(Hash.SET_BLIP_SPRITE, DepositionBlip, 1);
                        Function.Call(Hash.SET_BLIP_COLOUR, DepositionBlip, 2);
                    }
                    if (HasCollectedDeposition())
                    {
                        RemoveBlip(DepositionBlip);
                        // 250 RP are granted right away on pickup, separate from the random reward
                        // at the end.
                        GlobalScriptController.ProgressionHandler.AddRP(250);
                        DialogueController.RunDialogue("pbuau", new Dictionary<int, string> { { 4, "AGENT14" } }, "PBU_LLOSE", null);
                        MissionIndex = 6;
                    }
                    ShowSubtitle("Collect the ~g~deposition.", 2500);
                    break;
                case 6:
                    // Waits for the wanted level to reach 0. If no apartment is set, the loop
                    // assigns each pooled apartment in turn, so the last one enumerated stays
                    // current.
                    if (Game.Player.WantedLevel == 0)
                    {
                        DialogueController.RunDialogue("pbuau", new Dictionary<int, string> { { 4, "AGENT14" } }, "PBU_LOSE", null);
                        if (Apartments.ApartmentPool.CurrentPlayersApartment == null)
                        {
                            foreach (Apartments.IApartment apartment in Apartments.ApartmentPool._pool)
                            {
                                Apartments.ApartmentPool.CurrentPlayersApartment = apartment;
                            }
                        }
                        MissionIndex = 7;
                    }
                    ShowSubtitle("Lose the Cops.", 2500);
                    break;
                case 7:
                    // The destination is always the EclipseTowers3 entrance, while
                    // CurrentPlayersApartment is used for loading and the cutscene.
                    Vector3 apartmentPosition = Apartments.EclipseTowers3.EntrancePosition;
                    if (ApartmentBlip == null)
                    {
                        // The blip is created on the first frame. Later frames show the GPS route
                        // only while the player is in a vehicle.
                        ApartmentBlip = Function.Call<Blip>(Hash.ADD_BLIP_FOR_COORD, apartmentPosition.X, apartmentPosition.Y, apartmentPosition.Z);
                        Function.Call(Hash.SET_BLIP_SPRITE, ApartmentBlip, 1);
                        Function.Call(Hash.SET_BLIP_COLOUR, ApartmentBlip, 66);
                    }
                    else
                    {
                        if (Game.Player.Character.IsInVehicle())
                        {
                            if (!ApartmentBlip.ShowRoute)
                            {
                                ApartmentBlip.ShowRoute = true;
                            }
                        }
                        else
                        {
                            if (ApartmentBlip.ShowRoute)
                            {
                                ApartmentBlip.ShowRoute = false;
                            }
                        }
                    }
                    if (Game.Player.Character.Position.DistanceTo(apartmentPosition) < 200)
                        World.DrawMarker(MarkerType.VerticalCylinder, apartmentPosition, Vector3.Zero, Vector3.Zero, new Vector3(0.5f, 0.5f, 1f), Color.FromArgb(240, 200, 80));

                    // Within 2.5 units, a wanted level above 0 shows a reminder and ends this
                    // Update. Otherwise the finale runs.
                    if (Game.Player.Character.Position.DistanceTo(apartmentPosition) < 2.5)
                    {
                        if (Game.Player.WantedLevel > 0)
                        {
                            Function.Call(Hash.CLEAR_ALL_HELP_MESSAGES);
                            GTA.UI.Screen.ShowHelpText("Lose your Wanted Level before delivering the deposition to the Apartment.", 15000);
                            return;
                        }
                        else
                        {
                            ApartmentBlip?.Delete();
                            ApartmentBlip = null;
                            // Fade out, clear the mission settings and show a loading prompt for 3
                            // seconds. Then load the apartment, start the cutscene, hide the
                            // prompt once it is active, fade in 500 ms into it, and wait until 500
                            // ms before its end.
                            GTA.UI.Screen.FadeOut(500);
                            GTA.Script.Wait(500);
                            GlobalMissionSettings?.StopAndClear();
                            GlobalMissionSettings = null;
                            GTA.UI.LoadingPrompt.Show("Initializing");
                            GTA.Script.Wait(3000);
                            Apartments.ApartmentPool.CurrentPlayersApartment.LoadApartment();
                            Apartments.ApartmentPool.CurrentPlayersApartment.PlayHeistCutscene("mph_pri_unf_ext");
                            while (!Game.IsCutsceneActive)
                                GTA.Script.Wait(0);
                            GTA.UI.LoadingPrompt.Hide();
                            while (Function.Call<int>(Hash.GET_CUTSCENE_TIME) < 500)
                                GTA.Script.Wait(0);
                            GTA.UI.Screen.FadeIn(500);
                            GTA.Script.Wait(500);
                            while (Function.Call<int>(Hash.GET_CUTSCENE_TIME) < Function.Call<int>(Hash.GET_CUTSCENE_TOTAL_DURATION) - 500)
                                GTA.Script.Wait(0);

                            // Completion is saved as the WetWorkSetup key under ThePrisonBreak in
                            // the save file.
                            var SaveData = ScriptSettings.Load(GlobalStats.SaveDataPath);
                            SaveData.SetValue("ThePrisonBreak", "WetWorkSetup", true);
                            SaveData.Save();

                            // Cash, RP and the percentage shown are each drawn from their ranges.
                            // Only cash and RP are applied afterwards, to the bank and to
                            // progression.
                            int HeistTakings = Maths.GetRandomIntInRange(5000, 13000);
                            int RPToAdd = Maths.GetRandomIntInRange(3000, 5000);
                            int PercentageDone = Maths.GetRandomIntInRange(10, 15);

                            HeistCelebScaleform = new HeistCeleb("SETUP", "PASSED");
                            HeistCelebScaleform?.Call(RPToAdd, PercentageDone, GlobalScriptController.ProgressionHandler.PreviousRP, GlobalScriptController.ProgressionHandler.RPStartLimit, GlobalScriptController.ProgressionHandler.RPEndLimit, GlobalScriptController.ProgressionHandler.PlayerLevel, new HeistCelebStep[] { new HeistCelebCashStep(0, HeistTakings, "TOTAL CASH EARNED") });
                            HeistCelebScaleform = null;

                            GlobalScriptController.ProgressionHandler.AddBank(HeistTakings);
                            GlobalScriptController.ProgressionHandler.AddRP(RPToAdd);

                            // Runs only after the rewards are applied, and Update returns right
                            // away.
                            CleanUp();
                            return;
                        }
                    }

                    // This subtitle is refreshed every frame until the player reaches the
                    // entrance.
                    ShowSubtitle("Deliver the ~g~deposition ~w~to the ~y~planning room.", 2500);
                    break;
            }
        }
    }
}
