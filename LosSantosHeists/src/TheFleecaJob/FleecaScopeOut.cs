/*
 * Runs a scripted heist setup mission as a state machine keyed on MissionIndex. Update is called
 * repeatedly; after the failure checks it runs one stage: 0 spawns and shows the intro, 1 drives
 * Lester to the bank and plays the CCTV sequence, 2 drives him to the factory, and 3 delivers the
 * Granger, saves progress and plays the closing cutscene. Many steps block inside a single Update
 * call by looping on Script.Wait(0). In-car dialogue moves through separate counters that share
 * the GameTimer deadline. CleanUp deletes the spawned entities, blips and cameras after a failure
 * or a success.
 */
using System;
using System.Threading.Tasks;
using GTA;
using GTA.Math;
using GTA.Native;
using LosSantosHeists.GlobalScripts;
using Graphics = LanviTec.Core.Graphics;
using LosSantosHeists.Apartments;
using LanviTec.Core;
using LanviTec.Entity;
using LanviTec.GameWorld;
using LanviTec.Scaleforms;
using System.Drawing;

namespace LosSantosHeists.TheFleecaJob
{
    /// <summary>
    /// Stage 0 must run first, because it creates Lester, his car and the bank peds that every
    /// later stage uses directly. The Granger, Equipment and Paige used by stages 2 and 3 are
    /// created near the end of stage 1's bank sequence.
    /// </summary>
    public class FleecaScopeOut : MissionBase
    {
        public FleecaScopeOut()
        {
        }
        /// <summary>
        /// Exists only during stage 0: it is created, shown once and then released.
        /// </summary>
        private MissionStartWall IntroWallScaleform;
        /// <summary>
        /// Only assigned when the mission fails, to show the failure result screen.
        /// </summary>
        private HeistCeleb HeistCelebScaleform;
        private CCTV CCTVScaleform;
        /// <summary>
        /// The vehicle for stages 1 and 2. Both stages test whether the player is inside it, and
        /// its destruction fails the mission while MissionIndex is above 0.
        /// </summary>
        private Vehicle LesterCar;
        /// <summary>
        /// Spawned at the end of the bank sequence near FactoryPosition and carrying Equipment.
        /// Lester and Paige are sent into it in stage 2, and the player drives it in stage 3.
        /// </summary>
        private Vehicle Granger;
        private Prop Equipment;
        /// <summary>
        /// Lives only from the bank arrival, where it is attached to Lester's left hand, to the end
        /// of CCTVSection, which detaches and deletes it.
        /// </summary>
        private Prop LesterPhone;
        private Ped Lester;
        private Ped Busicas01AMY;
        private Ped Hipster02AFY;
        private Ped Paige;
        /// <summary>
        /// Blips are made by retry loops that call the create method until it returns non-null,
        /// waiting a frame between tries. To hide or show a blip the code sets Alpha to 0 or 255,
        /// so the blip keeps its sprite, colour and name.
        /// </summary>
        private Blip LesterCarBlip;
        private Blip LesterBlip;
        private Blip PaigeBlip;
        private Blip FleecaBlip;
        private Blip FactoryBlip;
        private Blip GrangerBlip;
        private Blip DeliverBlip;
        /// <summary>
        /// Hand-shaken camera used while Lester's in-car animation plays at the bank. CCTVSection
        /// deletes it together with the CCTV cameras.
        /// </summary>
        private Camera ScriptedCamera;
        /// <summary>
        /// Cameras for the CCTV shots. Each Part1/Part2 pair is the start and end of one
        /// interpolated pan, and the other fields are fixed shots.
        /// </summary>
        private Camera Cam01Part1;
        private Camera Cam01Part2;
        private Camera Cam02;
        private Camera Cam03Part1;
        private Camera Cam03Part2;
        private Camera Cam04;
        private Camera Cam05;
        private Camera Cam06;
        private Camera Cam07;
        /// <summary>
        /// Handle returned by CREATE_SYNCHRONIZED_SCENE. The player's task and Lester's task both
        /// take it, so their animations play on one shared timeline.
        /// </summary>
        private int sceneanim;
        /// <summary>
        /// Absolute Game.GameTime deadline in milliseconds, shared across stages. For example, the
        /// bank sequence sets it to now + 10000, and the first factory dialogue step waits for it.
        /// If the player regains control at 200000 ms, that dialogue can start at 210000 ms at the
        /// earliest.
        /// </summary>
        private int GameTimer;
        /// <summary>
        /// Holds the most recent frontend sound ID. Each CCTV shot fetches a fresh ID into this
        /// field, overwriting the previous one.
        /// </summary>
        private int CCTVSoundID;
        /// <summary>
        /// Step counters for the three dialogue sequences. -1 means inactive: before stage 0 arms
        /// them, after the last line set starts, and after CleanUp. Values from 0 upward are the
        /// next step to run.
        /// </summary>
        private int DriveToBankVoicelines = -1;
        private int DriveToFactoryVoicelines = -1;
        private int DeliverApartmentVoicelines = -1;
        /// <summary>
        /// Each destination drives one blip, a marker drawn within a radius, and a 5 m arrival
        /// trigger. The bank's marker radius is 300 m, and the factory and garage use 200 m. The
        /// factory also uses a 50 m radius for its last dialogue line.
        /// </summary>
        private Vector3 BankPosition = new Vector3(-2974.804f, 482.0016f, 14.27723f);
        private Vector3 FactoryPosition = new Vector3(710.1364f, -979.1141f, 23.12853f);
        private Vector3 DeliveryGaragePosition = new Vector3(-796.1212f, 311.7817f, 84.72735f);

        /// <summary>
        /// Plays the fake security-camera montage of the bank and blocks for its full length. The
        /// wait loops add up to 3000 + 3500 + 5000 + 3500 + 3500 + 4000 + 4000 = 26500 ms, not
        /// counting the frame yields. It ends with Lester in the right rear seat and the player at
        /// the wheel of LesterCar. It also deletes every camera created here and in stage 1, and
        /// gives back the HUD.
        /// </summary>
        private void CCTVSection()
        {
            // The HUD and radar stay hidden for the whole montage and are turned back on only as
            // the last step of this method.
            HudHandler.DisplayHUD = false;
            HudHandler.DisplayRadar = false;
            CCTVScaleform = new CCTV();
            CCTVScaleform?.Request();
            // The audio scene started here is stopped in the teardown. Any early exit added
            // between the two points would leave it running.
            Function.Call(Hash.START_AUDIO_SCENE, "DLC_HEIST_BANK_CCTV_SCENE");
            // All eight Lester lines are queued into one conversation and started once. The camera
            // shots below run on their own timers and do not wait for the speech.
            Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
            Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, (Entity)Lester, "lester");
            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_afaa", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_afac", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_afad", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_afae", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_afaf", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_afag", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_afai", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_afaj", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
            Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
            // First shot: the camera pans from yaw 150 to 170 on the same position. InterpTo gets
            // a duration of 3000 ms, the same length as the wait loop that follows, so the pan
            // finishes as the shot cuts.
            Cam01Part1 = World.CreateCamera(new Vector3(-2962.176f, 486.5187f, 17.8f), new Vector3(-20f, 0f, 150f), 45f);
            World.RenderingCamera = Cam01Part1;
            Cam01Part2 = World.CreateCamera(new Vector3(-2962.176f, 486.5187f, 17.8f), new Vector3(-20f, 0f, 170f), 45f);
            Cam01Part1.InterpTo(Cam01Part2, 3000, 1000, 1000);
            World.RenderingCamera = Cam01Part2;
            // Each shot takes a new sound ID, plays a sound from the CCTV soundset, and later
            // stops and releases it. A "Pan" sound matches the interpolated shots and "Change_Cam"
            // matches the hard cuts.
            CCTVSoundID = Function.Call<int>(Hash.GET_SOUND_ID);
            Function.Call(Hash.PLAY_SOUND_FRONTEND, CCTVSoundID, "Pan", "DLC_Arena_CCTV_SOUNDSET", false);
            // GameTimerPool is a local deadline. Inside the loop the scaleform gets the location
            // label and camera label on every frame until the deadline passes, and Script.Wait(0)
            // gives one frame back to the game on each pass.
            int GameTimerPool = Game.GameTime + 3000;
            while (Game.GameTime < GameTimerPool)
            {
                CCTVScaleform.Call("INT ENTR", "CAM: 01");
                Script.Wait(0);
            }
            Function.Call(Hash.STOP_SOUND, CCTVSoundID);
            Function.Call(Hash.RELEASE_SOUND_ID, CCTVSoundID);
            // Camera 2 is a hard cut. The cut sound plays for 500 ms and is then stopped and
            // released, and the same labels are held for 3000 ms more, 3500 ms for the shot in
            // total.
            Cam02 = World.CreateCamera(new Vector3(-2960.8f, 486.1245f, 18.18f), new Vector3(-30f, 0f, 171.8258f), 45f);
            World.RenderingCamera = Cam02;
            CCTVSoundID = Function.Call<int>(Hash.GET_SOUND_ID);
            Function.Call(Hash.PLAY_SOUND_FRONTEND, CCTVSoundID, "Change_Cam", "DLC_Arena_CCTV_SOUNDSET", false);
            GameTimerPool = Game.GameTime + 500;
            while (Game.GameTime < GameTimerPool)
            {
                CCTVScaleform.Call("INT CNTR", "CAM: 02");
                Script.Wait(0);
            }
            Function.Call(Hash.STOP_SOUND, CCTVSoundID);
            Function.Call(Hash.RELEASE_SOUND_ID, CCTVSoundID);
            GameTimerPool = Game.GameTime + 3000;
            while (Game.GameTime < GameTimerPool)
            {
                CCTVScaleform.Call("INT CNTR", "CAM: 02");
                Script.Wait(0);
            }
            // Camera 3 pans from yaw 330.805 to 290.3575 over 5000 ms, the longest shot, and its
            // wait loop uses the same 5000 ms.
            Cam03Part1 = World.CreateCamera(new Vector3(-2965.391f, 477.2743f, 17.57478f), new Vector3(-24f, 0f, 330.805f), 45f);
            World.RenderingCamera = Cam03Part1;
            Cam03Part2 = World.CreateCamera(new Vector3(-2965.391f, 477.2743f, 17.57478f), new Vector3(-24f, 0f, 290.3575f), 45f);
            Cam03Part1.InterpTo(Cam03Part2, 5000, 1000, 1000);
            World.RenderingCamera = Cam03Part2;
            CCTVSoundID = Function.Call<int>(Hash.GET_SOUND_ID);
            Function.Call(Hash.PLAY_SOUND_FRONTEND, CCTVSoundID, "Pan", "DLC_Arena_CCTV_SOUNDSET", false);
            GameTimerPool = Game.GameTime + 5000;
            while (Game.GameTime < GameTimerPool)
            {
                CCTVScaleform.Call("INT HALL", "CAM: 03");
                Script.Wait(0);
            }
            Function.Call(Hash.STOP_SOUND, CCTVSoundID);
            Function.Call(Hash.RELEASE_SOUND_ID, CCTVSoundID);
            // Camera 4 is a hard cut with a narrower field of view of 50. Like camera 2, it has a
            // 500 ms sound phase followed by a 3000 ms hold.
            Cam04 = World.CreateCamera(new Vector3(-2958.42f, 478.9f, 17.34299f), new Vector3(-25f, 0f, -28f), 50f);
            World.RenderingCamera = Cam04;
            CCTVSoundID = Function.Call<int>(Hash.GET_SOUND_ID);
            Function.Call(Hash.PLAY_SOUND_FRONTEND, CCTVSoundID, "Change_Cam", "DLC_Arena_CCTV_SOUNDSET", false);
            GameTimerPool = Game.GameTime + 500;
            while (Game.GameTime < GameTimerPool)
            {
                CCTVScaleform.Call("INT VLT DR", "CAM: 04");
                Script.Wait(0);
            }
            Function.Call(Hash.STOP_SOUND, CCTVSoundID);
            Function.Call(Hash.RELEASE_SOUND_ID, CCTVSoundID);
            GameTimerPool = Game.GameTime + 3000;
            while (Game.GameTime < GameTimerPool)
            {
                CCTVScaleform.Call("INT VLT DR", "CAM: 04");
                Script.Wait(0);
            }
            Function.Call(Hash.STOP_SOUND, CCTVSoundID);
            Function.Call(Hash.RELEASE_SOUND_ID, CCTVSoundID);
            // Camera 5 is another 500 ms plus 3000 ms cut, keeping the same location label as
            // camera 4.
            Cam05 = World.CreateCamera(new Vector3(-2952.688f, 486.0753f, 17.62609f), new Vector3(-30f, 0f, 138.3222f), 50f);
            World.RenderingCamera = Cam05;
            CCTVSoundID = Function.Call<int>(Hash.GET_SOUND_ID);
            Function.Call(Hash.PLAY_SOUND_FRONTEND, CCTVSoundID, "Change_Cam", "DLC_Arena_CCTV_SOUNDSET", false);
            GameTimerPool = Game.GameTime + 500;
            while (Game.GameTime < GameTimerPool)
            {
                CCTVScaleform.Call("INT VLT DR", "CAM: 05");
                Script.Wait(0);
            }
            Function.Call(Hash.STOP_SOUND, CCTVSoundID);
            Function.Call(Hash.RELEASE_SOUND_ID, CCTVSoundID);
            GameTimerPool = Game.GameTime + 3000;
            while (Game.GameTime < GameTimerPool)
            {
                CCTVScaleform.Call("INT VLT DR", "CAM: 05");
                Script.Wait(0);
            }
            // Camera 6 is the first exterior shot, with the widest field of view at 60. Its hold
            // is 3500 ms after the 500 ms sound phase.
            Cam06 = World.CreateCamera(new Vector3(-2966.874f, 475.0475f, 18), new Vector3(-20f, 0f, 33f), 60f);
            World.RenderingCamera = Cam06;
            CCTVSoundID = Function.Call<int>(Hash.GET_SOUND_ID);
            Function.Call(Hash.PLAY_SOUND_FRONTEND, CCTVSoundID, "Change_Cam", "DLC_Arena_CCTV_SOUNDSET", false);
            GameTimerPool = Game.GameTime + 500;
            while (Game.GameTime < GameTimerPool)
            {
                CCTVScaleform.Call("EXT NRTH", "CAM: 06");
                Script.Wait(0);
            }
            Function.Call(Hash.STOP_SOUND, CCTVSoundID);
            GameTimerPool = Game.GameTime + 3500;
            while (Game.GameTime < GameTimerPool)
            {
                CCTVScaleform.Call("EXT NRTH", "CAM: 06");
                Script.Wait(0);
            }
            // Camera 7 is the last shot. The overlay keeps the "CAM: 06" label and the exterior
            // location label here, for the same 500 ms plus 3500 ms timing.
            Cam07 = World.CreateCamera(new Vector3(-2968.352f, 489.8861f, 17.68f), new Vector3(-20f, 0f, 172f), 50f);
            World.RenderingCamera = Cam07;
            CCTVSoundID = Function.Call<int>(Hash.GET_SOUND_ID);
            Function.Call(Hash.PLAY_SOUND_FRONTEND, CCTVSoundID, "Change_Cam", "DLC_Arena_CCTV_SOUNDSET", false);
            GameTimerPool = Game.GameTime + 500;
            while (Game.GameTime < GameTimerPool)
            {
                CCTVScaleform.Call("EXT NRTH", "CAM: 06");
                Script.Wait(0);
            }
            Function.Call(Hash.STOP_SOUND, CCTVSoundID);
            Function.Call(Hash.RELEASE_SOUND_ID, CCTVSoundID);
            GameTimerPool = Game.GameTime + 3500;
            while (Game.GameTime < GameTimerPool)
            {
                CCTVScaleform.Call("EXT NRTH", "CAM: 06");
                Script.Wait(0);
            }
            // Teardown order: stop the audio scene, clear the timecycle modifier and delete the
            // overlay scaleform. The phone is then detached before it is deleted, so the prop is
            // no longer held by Lester when it goes.
            Function.Call(Hash.STOP_AUDIO_SCENE, "DLC_HEIST_BANK_CCTV_SCENE");
            Graphics.ClearTimecycleModifier();
            CCTVScaleform?.Delete(); CCTVScaleform = null;
            if(LesterPhone.IsAttachedTo(Lester))
            {
                LesterPhone.Detach();
            }
            LesterPhone?.Delete(); LesterPhone?.MarkAsNoLongerNeeded(); LesterPhone = null;
            // Clearing all tasks at once ends the synchronized-scene animations started at the
            // bank, so the direct seat placement that follows is not fighting them. Seating the
            // player as driver and Lester in the rear makes stage 1's "both in LesterCar" checks
            // true on the next tick.
            Lester.Task?.ClearAllImmediately();
            Lester?.SetIntoVehicle(LesterCar, VehicleSeat.RightRear);
            Game.Player.Character.Task.ClearAllImmediately();
            Game.Player.Character.SetIntoVehicle(LesterCar, VehicleSeat.Driver);
            // Setting RenderingCamera to null hands the view back to the gameplay camera before
            // the scripted cameras are deleted.
            World.RenderingCamera = null;
            ScriptedCamera?.Delete(); ScriptedCamera = null;
            Cam01Part1?.Delete(); Cam01Part1 = null;
            Cam01Part2?.Delete(); Cam01Part2 = null;
            Cam02?.Delete(); Cam02 = null;
            Cam03Part1?.Delete(); Cam03Part1 = null;
            Cam03Part2?.Delete(); Cam03Part2 = null;
            Cam04?.Delete(); Cam04 = null;
            Cam05?.Delete(); Cam05 = null;
            Cam06?.Delete(); Cam06 = null;
            Cam07?.Delete(); Cam07 = null;
            HudHandler.DisplayHUD = true;
            HudHandler.DisplayRadar = true;
        }
        /// <summary>
        /// Tears down the mission after a failure or a success. The dialogue counters go back to -1
        /// so that any dialogue switch still reached later in the same Update call matches no case.
        /// Every entity and blip is removed through ?., so objects never created are skipped.
        /// Nulling the fields switches off the null-guarded failure checks in Update. MissionIndex
        /// is not changed here.
        /// </summary>
        public override void CleanUp()
        {
            base.CleanUp();
            DriveToBankVoicelines = -1;
            DriveToFactoryVoicelines = -1;
            DeliverApartmentVoicelines = -1;
            // DESTROY_ALL_CAMS destroys every script camera in one call, so the camera fields
            // below only need their references dropped.
            Function.Call(Hash.DESTROY_ALL_CAMS);
            Cam01Part1 = null;
            Cam01Part2 = null;
            Cam02 = null;
            Cam03Part1 = null;
            Cam03Part2 = null;
            Cam04 = null;
            Cam05 = null;
            Cam06 = null;
            Cam07 = null;
            // Each ped, vehicle and prop is deleted, released with MarkAsNoLongerNeeded and then
            // nulled, in that order on one line.
            Lester?.Delete(); Lester?.MarkAsNoLongerNeeded(); Lester = null;
            Busicas01AMY?.Delete(); Busicas01AMY?.MarkAsNoLongerNeeded(); Busicas01AMY = null;
            Hipster02AFY?.Delete(); Hipster02AFY?.MarkAsNoLongerNeeded(); Hipster02AFY = null;
            Paige?.Delete(); Paige?.MarkAsNoLongerNeeded(); Paige = null;
            LesterCar?.Delete(); LesterCar?.MarkAsNoLongerNeeded(); LesterCar = null;
            Granger?.Delete(); Granger?.MarkAsNoLongerNeeded(); Granger = null;
            LesterPhone?.Delete(); LesterPhone?.MarkAsNoLongerNeeded(); LesterPhone = null;
            Equipment?.Delete(); Equipment?.MarkAsNoLongerNeeded(); Equipment = null;
            // Blips are deleted and nulled without a release step.
            LesterBlip?.Delete(); LesterBlip = null;
            PaigeBlip?.Delete(); PaigeBlip = null;
            LesterCarBlip?.Delete(); LesterCarBlip = null;
            FleecaBlip?.Delete(); FleecaBlip = null;
            FactoryBlip?.Delete(); FactoryBlip = null;
            GrangerBlip?.Delete(); GrangerBlip = null;
            DeliverBlip?.Delete(); DeliverBlip = null;
        }
        /// <summary>
        /// Runs once per call. While MissionIndex is above 0, it first checks the failure
        /// conditions and returns early if one is hit. It then runs the current stage from the
        /// switch. Several stages block inside this call for seconds at a time through Script.Wait
        /// loops.
        /// </summary>
        public override void Update()
        {
            // The failure checks need the entities from stage 0, so they are skipped while
            // MissionIndex is 0. They are also skipped at -1, the value set after success.
            if (MissionIndex > 0)
            {
                // GlobalMissionSettings is created in stage 0, so it is only updated from stage 1
                // onward.
                GlobalMissionSettings?.Update();
                if (Lester != null && LesterBlip != null)
                {
                    // Lester's blip is hidden while he sits in any vehicle and shown again when he
                    // is on foot. The car's own blip covers the in-vehicle case.
                    if (Lester.IsInVehicle())
                    {
                        LesterBlip.Alpha = 0;
                    }
                    else
                    {
                        LesterBlip.Alpha = 255;
                    }
                    if (!Lester.IsAlive)
                    {
                        // If the player died at the same time, they are brought back first. The
                        // loop then blocks until they are alive, so the failure screen never
                        // appears over a dead player.
                        if (!Game.Player.Character.IsAlive)
                        {
                            Game.Player.Character.Resurrect();
                        }
                        while (!Game.Player.Character.IsAlive)
                        {
                            Script.Wait(0);
                        }
                        // The failure screen reports zero cash and passes through the current RP
                        // and level values from ProgressionHandler unchanged.
                        HeistCelebScaleform = new HeistCeleb("THE FLEECA JOB - SCOPE OUT", "SCOPE OUT FAILED");
                        HeistCelebScaleform.Description = "Lester died";
                        HeistCelebScaleform?.Call(0, 0, GlobalScriptController.ProgressionHandler.PreviousRP, GlobalScriptController.ProgressionHandler.RPStartLimit, GlobalScriptController.ProgressionHandler.RPEndLimit, GlobalScriptController.ProgressionHandler.PlayerLevel,
                    new HeistCelebCashStep(0, 0, "TOTAL CASH EARNED"));
                        // CleanUp nulls Lester and LesterBlip, so this failure block cannot fire
                        // again on the next tick.
                        CleanUp();
                        return;
                    }
                }
                // The car check is kept apart from the Lester check, so a destroyed car fails the
                // mission even when Lester is still alive.
                if (LesterCar != null && LesterCar.IsConsideredDestroyed)
                {
                    if (!Game.Player.Character.IsAlive)
                    {
                        Game.Player.Character.Resurrect();
                    }
                    while (!Game.Player.Character.IsAlive)
                    {
                        Script.Wait(0);
                    }
                    HeistCelebScaleform = new HeistCeleb("THE FLEECA JOB - SCOPE OUT", "SCOPE OUT FAILED");
                    HeistCelebScaleform.Description = "Lester's car was destroyed";
                    HeistCelebScaleform?.Call(0, 0, GlobalScriptController.ProgressionHandler.PreviousRP, GlobalScriptController.ProgressionHandler.RPStartLimit, GlobalScriptController.ProgressionHandler.RPEndLimit, GlobalScriptController.ProgressionHandler.PlayerLevel,
                    new HeistCelebCashStep(0, 0, "TOTAL CASH EARNED"));
                    CleanUp();
                    return;
                }
                // Paige's blip only exists from the factory arrival in stage 2. Because this check
                // needs both Paige and PaigeBlip, her death fails the mission only from that
                // point, even though she is spawned during stage 1.
                if (Paige != null && PaigeBlip != null)
                {
                    if (Paige.IsInVehicle())
                    {
                        PaigeBlip.Alpha = 0;
                    }
                    else
                    {
                        PaigeBlip.Alpha = 255;
                    }
                    if (!Paige.IsAlive)
                    {
                        if (!Game.Player.Character.IsAlive)
                        {
                            Game.Player.Character.Resurrect();
                        }
                        while (!Game.Player.Character.IsAlive)
                        {
                            Script.Wait(0);
                        }
                        HeistCelebScaleform = new HeistCeleb("THE FLEECA JOB - SCOPE OUT", "SCOPE OUT FAILED");
                        HeistCelebScaleform.Description = "Paige died";
                        HeistCelebScaleform?.Call(0, 0, GlobalScriptController.ProgressionHandler.PreviousRP, GlobalScriptController.ProgressionHandler.RPStartLimit, GlobalScriptController.ProgressionHandler.RPEndLimit, GlobalScriptController.ProgressionHandler.PlayerLevel,
                    new HeistCelebCashStep(0, 0, "TOTAL CASH EARNED"));
                        CleanUp();
                        return;
                    }
                }
            }
            // MissionIndex -1 matches no case, so after success Update does nothing further.
            switch (MissionIndex)
            {
                case 0:
                    {
                        // The Mission object is built from the world's current time of day and
                        // weather before those two values are overwritten further down this stage.
                        GlobalMissionSettings = new Mission(0, "The Fleeca Job - Scope Out", World.CurrentTimeOfDay, World.Weather, false, 1f, 1f);
                        Game.Player.WantedLevel = 0;
                        if (ApartmentPool.CurrentPlayersApartment != null)
                        {
                            // The intro cutscene only plays when an apartment is set.
                            ApartmentPool.CurrentPlayersApartment.PlayHeistCutscene("mph_tut_int");
                        }
                        // Blocks until the cutscene is within 1000 ms of its end. For a 60000 ms
                        // cutscene, the script resumes once the cutscene time reaches 59000.
                        while (Function.Call<int>(Hash.GET_CUTSCENE_TIME) < Function.Call<int>(Hash.GET_CUTSCENE_TOTAL_DURATION) - 1000)
                        {
                            Script.Wait(0);
                        }

                        GlobalMissionSettings?.TriggerMusicEvent("MP_MC_START_HEIST_PREP_NEW");
                        GlobalMissionSettings?.TriggerMusicEvent("MP_MC_SUSPENSE_HPREP");
                        HudHandler.DisplayHUD = false;
                        HudHandler.DisplayRadar = false;
                        // Screen flash, job-load postfx, blur and paused render phases cover the
                        // spawning below. The fixed 4000 ms wait keeps them up before they are
                        // undone in reverse order.
                        Graphics.PlayAnimPostFX("MP_job_load", 0, false);
                        Audio.PlaySoundFrontend("SCREEN_FLASH", "CELEBRATION_SOUNDSET");
                        Function.Call(Hash.TRIGGER_SCREENBLUR_FADE_IN, 1f);
                        Function.Call(Hash.TOGGLE_PAUSED_RENDERPHASES, false);
                        // Lester's car spawns about 28 m from DeliveryGaragePosition, so the
                        // mission's final drive ends close to where it starts.
                        LesterCar = World.CreateVehicle(EntityBase.RequestModel(VehicleHash.Asea), new Vector3(-775.2979f, 293.0519f, 85.21857f), 96.84224f);
                        LesterCar.Mods.PrimaryColor = VehicleColor.MetallicBlue;
                        LesterCar.Mods.SecondaryColor = VehicleColor.MetallicBlue;
                        Lester = World.CreatePed(EntityBase.RequestModel(PedHash.LesterCrest), new Vector3(-777.0479f, 294.1298f, 85.60568f), 296.1308f);
                        // Lester ignores ambient events, cannot be targeted and is made
                        // invincible.
                        Lester.BlockPermanentEvents = true;
                        Lester.CanBeTargetted = false;
                        Lester.IsInvincible = true;
                        // Lester's blip is created here, which turns on his part of the failure
                        // checks from stage 1 onward.
                        while (LesterBlip == null)
                        {
                            LesterBlip = Lester.AddBlip();
                            Script.Wait(0);
                        }
                        LesterBlip.Sprite = BlipSprite.Enemy;
                        LesterBlip.Color = BlipColor.Blue;
                        LesterBlip.Name = "Lester Crest";
                        LesterBlip.Scale = 0.7f;
                        LesterBlip.IsShortRange = true;
                        // The cashier and customer are spawned now at the bank, but they only get
                        // their looping animations when the player arrives there in stage 1.
                        Busicas01AMY = World.CreatePed(EntityBase.RequestModel(PedHash.Busicas01AMY), new Vector3(-2960.961f, 482.9686f, 14.69701f), 86.53592f);
                        Hipster02AFY = World.CreatePed(EntityBase.RequestModel(PedHash.Hipster02AFY), new Vector3(-2962.612f, 483.085f, 14.708f), 270f);
                        // Weather is forced to extra sunny and the clock is set to noon and paused
                        // for the rest of the mission.
                        World.Weather = Weather.ExtraSunny;
                        World.CurrentTimeOfDay = new TimeSpan(12, 0, 0);
                        World.PauseClock(true);
                        Script.Wait(4000);
                        Graphics.StopAllAnimPostFX();
                        Function.Call(Hash.TRIGGER_SCREENBLUR_FADE_OUT, 1f);
                        Function.Call(Hash.TOGGLE_PAUSED_RENDERPHASES, true);
                        // The intro wall is shown once through Call, and the reference is then
                        // dropped.
                        IntroWallScaleform = new MissionStartWall();
                        IntroWallScaleform.Call("The Fleeca Job - Scope Out", "FMMC_RSTAR_HP", "HUD_COLOUR_HSHARD", MissionStartWall.TextureID.SHARD_TEXTURE);
                        IntroWallScaleform = null;
                        HudHandler.DisplayHUD = true;
                        HudHandler.DisplayRadar = true;
                        Game.Player.Character.Task.ClearAll();
                        // Setting all three counters to 0 arms the dialogue sequences for stages 1
                        // to 3.
                        DriveToBankVoicelines = 0;
                        DriveToFactoryVoicelines = 0;
                        DeliverApartmentVoicelines = 0;
                        MissionIndex++;
                    }
                    break;
                // Stage 1 runs every tick until the player reaches the bank with Lester. The bank
                // arrival then runs the whole bank sequence, including CCTVSection, inside one
                // call before moving to stage 2.
                case 1:
                    {
                        // These retry loops only run on the first tick of the stage. After that,
                        // the blips exist and only their properties are set again.
                        while (LesterCarBlip == null)
                        {
                            LesterCarBlip = LesterCar.AddBlip();
                            Script.Wait(0);
                        }
                        LesterCarBlip.Sprite = BlipSprite.Standard;
                        LesterCarBlip.Color = BlipColor.BlueDark;
                        LesterCarBlip.Name = "Lester's Car";
                        while (FleecaBlip == null)
                        {
                            FleecaBlip = World.CreateBlip(BankPosition);
                            Script.Wait(0);
                        }
                        FleecaBlip.Sprite = BlipSprite.Standard;
                        FleecaBlip.Color = BlipColor.Yellow;
                        FleecaBlip.Name = "Fleeca Bank";
                        // While the player is in LesterCar, the bank route and blip are shown.
                        // Otherwise the else branch further down shows only the car blip.
                        if (Game.Player.Character.IsInVehicle(LesterCar))
                        {
                            GTA.UI.Screen.ShowSubtitle("Take ~b~Lester ~w~to the ~y~Fleeca Bank.", 2500);
                            if (!FleecaBlip.ShowRoute)
                            {
                                FleecaBlip.ShowRoute = true;
                            }
                            LesterCarBlip.Alpha = 0;
                            FleecaBlip.Alpha = 255;
                            // The marker is drawn only within 300 m, measured from the player to
                            // the bank blip's position.
                            if (Game.Player.Character.Position.DistanceTo(FleecaBlip.Position) < 300f)
                            {
                                World.DrawMarker(MarkerType.VerticalCylinder, BankPosition,
                                                           Vector3.Zero, Vector3.Zero, new Vector3(0.5f, 0.5f, 1f), Color.FromArgb(189, 156, 9));
                            }
                            // The arrival trigger uses only the player's distance, under 5 m from
                            // BankPosition. It does not check Lester here.
                            if (Game.Player.Character.Position.DistanceTo(BankPosition) < 5f)
                            {
                                // The animation dictionaries are requested, both looping
                                // animations are started, and the dictionaries are then released.
                                Streamings.RequestAnimDict("anim@heists@fleeca_bank@scope_out@cashier_loop");
                                Streamings.RequestAnimDict("amb@world_human_hang_out_street@female_hold_arm@idle_a");
                                Busicas01AMY.Task.PlayAnimation("anim@heists@fleeca_bank@scope_out@cashier_loop", "cashier_loop", 500f, -1, AnimationFlags.Loop);
                                Hipster02AFY.Task.PlayAnimation("amb@world_human_hang_out_street@female_hold_arm@idle_a", "idle_b", 500f, -1, AnimationFlags.Loop);
                                Streamings.RemoveAnimDict("anim@heists@fleeca_bank@scope_out@cashier_loop");
                                Streamings.RemoveAnimDict("amb@world_human_hang_out_street@female_hold_arm@idle_a");
                                FleecaBlip.Alpha = 0;
                                // Brings the car to a halt and blocks until the game reports it
                                // stopped, so the camera hint and scene below start from a still
                                // car.
                                LesterCar?.BringToHalt(1f, -1, false);
                                while (!Function.Call<bool>(Hash.IS_VEHICLE_STOPPED, LesterCar))
                                {
                                    Script.Wait(0);
                                }
                                // Any drive dialogue still playing is cut off so that the single
                                // arrival line can start.
                                if (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING))
                                {
                                    Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                                }
                                Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                                Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, (Entity)Lester, "lester");
                                Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_afal", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
                                // The gameplay camera is hinted at a point by the bank for 5000
                                // ms. The FocusIn effect and a matching 5000 ms wait run alongside
                                // it.
                                Function.Call(Hash.SET_GAMEPLAY_COORD_HINT, -2968.198f, 482.134f, 15.464f, 5000, 1000, 1000, 0);
                                Graphics.PlayAnimPostFX("FocusIn", 0, false);
                                GameTimer = Game.GameTime + 5000;
                                while (Game.GameTime < GameTimer)
                                {
                                    Script.Wait(0);
                                }
                                Graphics.PlayAnimPostFX("FocusOut", 0, false);
                                Graphics.StopAllAnimPostFX();
                                // The car is frozen, the HUD is hidden and control is locked for
                                // the in-car scene. These are undone after CCTVSection returns.
                                LesterCar.IsPositionFrozen = true;
                                HudHandler.DisplayHUD = false;
                                HudHandler.DisplayRadar = false;
                                Game.Player.CanControlCharacter = false;
                                Game.Player.Character.CanSwitchWeapons = false;
                                ScriptedCamera = World.CreateCamera(new Vector3(-2973.51f, 483.96f, 15.5f), new Vector3(0f, 0f, 170.9f), 40f);
                                ScriptedCamera?.Shake(CameraShake.Hand, 1f);
                                World.RenderingCamera = ScriptedCamera;
                                // The car is moved to a fixed spot and heading first, because the
                                // synchronized scene is created at the car's position and
                                // rotation. Moving the car after creating the scene would shift
                                // the animation's origin away from the seats.
                                LesterCar.Position = new Vector3(-2973.606f, 482.1817f, 14.82429f);
                                LesterCar.Heading = 357.4489f;
                                LesterPhone = World.CreateProp("prop_amb_phone", Lester.Position, false, false);
                                LesterPhone?.AttachTo(Lester.Bones[Bone.PHLeftHand], new Vector3(), new Vector3());
                                Streamings.RequestAnimDict("ANIM@HEISTS@FLEECA_BANK@SCOPE_OUT@LESTER_IN_CAR");
                                // The scene's origin is copied from the car's current position and
                                // rotation. The player plays the driver animation and Lester plays
                                // his animation on the same scene handle. The remaining numeric
                                // arguments are passed unchanged.
                                sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, LesterCar.Position.X, LesterCar.Position.Y, LesterCar.Position.Z, 
                                    LesterCar.Rotation.X, LesterCar.Rotation.Y, LesterCar.Rotation.Z);
                                Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, (Entity)Game.Player.Character, sceneanim, "ANIM@HEISTS@FLEECA_BANK@SCOPE_OUT@LESTER_IN_CAR",
                                    "driver_intro", 1f, -1f, 3341, 16, 1148846080, 0);
                                Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, (Entity)Lester, sceneanim, "ANIM@HEISTS@FLEECA_BANK@SCOPE_OUT@LESTER_IN_CAR",
                                    "lester_intro", 1f, -1f, 3341, 16, 1148846080, 0);
                                // The arrival line may still be playing and is stopped here before
                                // the next line starts.
                                if (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING))
                                {
                                    Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                                }
                                // The dictionary is released once both scene tasks have been
                                // given.
                                Streamings.RemoveAnimDict("ANIM@HEISTS@FLEECA_BANK@SCOPE_OUT@LESTER_IN_CAR");
                                Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                                Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, (Entity)Lester, "lester");
                                Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_afak", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
                                // Blocks until Lester's line finishes, with the hand-shaken camera
                                // still rendering.
                                while (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING))
                                {
                                    Script.Wait(0);
                                }
                                // With the bank reached, its blip is deleted. The factory-side
                                // entities for stages 2 and 3 are then spawned while the screen is
                                // still under script control.
                                FleecaBlip?.Delete(); FleecaBlip = null;
                                // The Granger spawns about 13 m from FactoryPosition, where stage
                                // 2 ends.
                                Granger = World.CreateVehicle(EntityBase.RequestModel(VehicleHash.Granger), new Vector3(716.752f, -989.831f, 23.067f), 276.7847f);
                                Granger.Mods.PrimaryColor = VehicleColor.MetallicBlack;
                                Granger.Mods.SecondaryColor = VehicleColor.MetallicBlack;
                                Granger.Mods?.InstallModKit();
                                Equipment = World.CreateProp(EntityBase.RequestModel("hei_prop_hei_ammo_pile_02"), Granger.Position, Vector3.Zero, false, false);
                                // The equipment prop sits 2 m behind the Granger's origin and 0.25
                                // m up, rotated 90 degrees about Z. The loop blocks until the
                                // attachment is reported.
                                Equipment?.AttachTo(Granger, new Vector3(0f, -2f, 0.25f), new Vector3(0f, 0f, 90f));
                                while (!Equipment.IsAttachedTo(Granger))
                                {
                                    Script.Wait(0);
                                }
                                // Paige is set up like Lester: she ignores events, cannot be
                                // targeted and is invincible. Her blip and failure check only
                                // start at the factory arrival.
                                Paige = World.CreatePed(PedHash.Paige, new Vector3(724.8343f, -988.7752f, 24.11827f), 0f);
                                Paige.BlockPermanentEvents = true;
                                Paige.CanBeTargetted = false;
                                Paige.IsInvincible = true;
                                // Blocks for the 26.5 s CCTV montage and returns with both men
                                // seated in LesterCar.
                                CCTVSection();
                                // The halt, freeze and control lock from the arrival are released,
                                // in that order.
                                LesterCar?.StopBringingToHalt();
                                LesterCar.IsPositionFrozen = false;
                                Game.Player.CanControlCharacter = true;
                                Game.Player.Character.CanSwitchWeapons = true;
                                Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                                Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, (Entity)Lester, "lester");
                                Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_afak", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
                                // The HUD and radar are hidden on each frame while this line
                                // plays.
                                while (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING))
                                {
                                    Function.Call(Hash.HIDE_HUD_AND_RADAR_THIS_FRAME);
                                    Script.Wait(0);
                                }
                                // The 10 s deadline set here is read by the first factory dialogue
                                // step in stage 2.
                                GameTimer = Game.GameTime + 10000;
                                MissionIndex++;
                            }
                            // Sends Lester to the car when the player is in it and he is not. The
                            // status query for the enter-vehicle task stops the task being issued
                            // again on any tick where it returns 1. The seat argument of 2 is the
                            // same one stage 2 uses for the Granger.
                            if(Game.Player.Character.IsInVehicle(LesterCar) && !Lester.IsInVehicle(LesterCar) && Function.Call<int>(Hash.GET_SCRIPT_TASK_STATUS, Lester, Function.Call<Hash>(Hash.GET_HASH_KEY, "SCRIPT_TASK_ENTER_VEHICLE")) != 1)
                            {
                                Function.Call(Hash.TASK_ENTER_VEHICLE, Lester, LesterCar, - 1, 2, 1f, 1, 0);
                            }
                            // The drive dialogue only advances while both are in the car. Its step
                            // is kept in DriveToBankVoicelines, so leaving the car pauses it
                            // rather than restarting it.
                            if (Game.Player.Character.IsInVehicle(LesterCar) && Lester.IsInVehicle(LesterCar))
                            {
                                switch (DriveToBankVoicelines)
                                {
                                    // Step 0 blocks 4000 ms inside this call, then stops any
                                    // ongoing conversation and starts the first set of nine lines.
                                    case 0:
                                        GameTimer = Game.GameTime + 4000;
                                        while (Game.GameTime < GameTimer)
                                        {
                                            Script.Wait(0);
                                        }
                                        if (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING))
                                        {
                                            Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                                        }
                                        Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                                        Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, (Entity)Lester, "lester");
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_abaa", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_asad", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_asae", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_acaa", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_acab", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_acae", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_acac", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_acad", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_acaf", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
                                        DriveToBankVoicelines++;
                                        break;
                                    // Step 1 waits, tick by tick, for the first set to end, then
                                    // blocks 5000 ms before starting the second set.
                                    case 1:
                                        if (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING))
                                        {
                                            break;
                                        }
                                        GameTimer = Game.GameTime + 5000;
                                        while (Game.GameTime < GameTimer)
                                        {
                                            Script.Wait(0);
                                        }
                                        Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                                        Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, (Entity)Lester, "lester");
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_adaa", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_adab", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_adac", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_adad", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_adae", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_adaf", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
                                        DriveToBankVoicelines++;
                                        break;
                                    // Step 2 waits for the second set to end, then only records a
                                    // deadline 5000 ms ahead without blocking.
                                    case 2:
                                        if (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING))
                                        {
                                            break;
                                        }
                                        GameTimer = Game.GameTime + 5000;
                                        DriveToBankVoicelines++;
                                        break;
                                    // Step 3 starts the last set once that deadline has passed and
                                    // sets the counter to -1, so no further drive dialogue runs in
                                    // this stage.
                                    case 3:
                                        if (Game.GameTime < GameTimer)
                                        {
                                            break;
                                        }
                                        Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                                        Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, (Entity)Lester, "lester");
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_arab", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_arac", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_arad", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_arae", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_araf", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_arag", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_arah", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_araj", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_arak", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
                                        DriveToBankVoicelines = -1;
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // Out of the car, the player sees a prompt and the car blip, and the
                            // bank route and blip are hidden.
                            GTA.UI.Screen.ShowSubtitle("Get in ~d~Lester's car.", 2500);
                            if (FleecaBlip.ShowRoute)
                            {
                                FleecaBlip.ShowRoute = false;
                            }
                            LesterCarBlip.Alpha = 255;
                            FleecaBlip.Alpha = 0;
                        }
                    }
                    break;
                // Stage 2 drives Lester to the factory. Arrival hands Lester and Paige over to the
                // Granger and advances to stage 3 without blocking.
                case 2:
                    {
                        while (FactoryBlip == null)
                        {
                            FactoryBlip = World.CreateBlip(FactoryPosition);
                            Script.Wait(0);
                        }
                        FactoryBlip.Sprite = BlipSprite.Standard;
                        FactoryBlip.Color = BlipColor.Yellow;
                        FactoryBlip.Name = "Lester's Factory";
                        if (Game.Player.Character.IsInVehicle(LesterCar))
                        {
                            GTA.UI.Screen.ShowSubtitle("Take ~b~Lester ~w~to his ~y~Factory.", 2500);
                            if (!FactoryBlip.ShowRoute)
                            {
                                FactoryBlip.ShowRoute = true;
                            }
                            LesterCarBlip.Alpha = 0;
                            FactoryBlip.Alpha = 255;
                            // Both the marker and the arrival need the player and Lester in
                            // LesterCar, and the distance is measured from the car's position. The
                            // marker appears within 200 m and the arrival triggers under 5 m.
                            if (LesterCar.Position.DistanceTo(FactoryPosition) < 200f && Game.Player.Character.IsInVehicle(LesterCar) && Lester.IsInVehicle(LesterCar))
                            {
                                World.DrawMarker(MarkerType.VerticalCylinder, FactoryPosition,
                                                           Vector3.Zero, Vector3.Zero, new Vector3(0.5f, 0.5f, 1f), Color.FromArgb(189, 156, 9));
                            }
                            if (LesterCar.Position.DistanceTo(FactoryPosition) < 5f && Game.Player.Character.IsInVehicle(LesterCar) && Lester.IsInVehicle(LesterCar))
                            {
                                if (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING))
                                {
                                    Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                                }
                                // The car is told to halt, but the code does not wait for it to
                                // stop here.
                                LesterCar?.BringToHalt(1f, -1, false);
                                FactoryBlip?.Delete(); FactoryBlip = null;
                                // Creating Paige's blip here also switches on her failure check in
                                // Update.
                                while (PaigeBlip == null)
                                {
                                    PaigeBlip = Paige.AddBlip();
                                    Script.Wait(0);
                                }
                                PaigeBlip.Sprite = BlipSprite.Enemy;
                                PaigeBlip.Color = BlipColor.BlueLight;
                                PaigeBlip.Name = "Paige Harris";
                                PaigeBlip.Scale = 0.7f;
                                PaigeBlip.IsShortRange = true;
                                // Lester and Paige are both tasked into the Granger with different
                                // seat indices, 2 and 1. The player has to enter it themselves in
                                // stage 3.
                                Function.Call(Hash.TASK_ENTER_VEHICLE, Lester, Granger, - 1, 2, 1f, 1, 0);
                                Function.Call(Hash.TASK_ENTER_VEHICLE, Paige, Granger, - 1, 1, 1f, 1, 0);
                                MissionIndex++;
                            }
                        }
                        else
                        {
                            GTA.UI.Screen.ShowSubtitle("Get in ~d~Lester's car.", 2500);
                            if (FactoryBlip.ShowRoute)
                            {
                                FactoryBlip.ShowRoute = false;
                            }
                            LesterCarBlip.Alpha = 255;
                            FactoryBlip.Alpha = 0;
                        }
                        // This dialogue block sits outside the arrival branch, so it still runs on
                        // the tick that advances MissionIndex, while both are still seated.
                        if (Game.Player.Character.IsInVehicle(LesterCar) && Lester.IsInVehicle(LesterCar))
                        {
                            switch (DriveToFactoryVoicelines)
                            {
                                // Step 0 waits for the deadline set at the end of the bank
                                // sequence, which is 10 s after the player regained control.
                                case 0:
                                    if (Game.GameTime < GameTimer)
                                    {
                                        break;
                                    }
                                    Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                                    Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, (Entity)Lester, "lester");
                                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_ahaa", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_ahab", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_ahad", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_ahac", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_aiaa", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_aiab", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_aiac", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_aiad", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_aiae", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_aiaf", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_aiag", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
                                    // The next step's deadline counts 15000 ms from the start of
                                    // this set, not from when it ends.
                                    GameTimer = Game.GameTime + 15000;
                                    DriveToFactoryVoicelines++;
                                    break;
                                // Step 1 starts on that deadline alone and does not check whether
                                // the previous set is still playing.
                                case 1:
                                    if (Game.GameTime < GameTimer)
                                    {
                                        break;
                                    }
                                    Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                                    Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, (Entity)Lester, "lester");
                                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_ajaa", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_ajab", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_ajah", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_ajak", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_ajal", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_ajam", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_ajan", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_ajao", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_ajap", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_ajaq", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_ajar", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_ajas", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_ajat", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_ajau", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_ajav", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
                                    DriveToFactoryVoicelines++;
                                    break;
                                // Step 2 waits until the car is within 50 m of the factory. It
                                // then cuts off whatever is playing and starts a single line,
                                // ending the sequence with -1.
                                case 2:
                                    if (LesterCar.Position.DistanceTo(FactoryPosition) > 50f)
                                    {
                                        break;
                                    }
                                    if (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING))
                                    {
                                        Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                                    }
                                    Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                                    Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, (Entity)Lester, "lester");
                                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_akaa", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
                                    DriveToFactoryVoicelines = - 1;
                                    break;
                            }
                        }
                    }
                    break;
                // Stage 3 sends the player in the Granger to DeliveryGaragePosition. Arrival ends
                // the mission by saving, cleaning up and playing the closing cutscene inside this
                // call.
                case 3:
                    {
                        while(DeliverBlip == null)
                        {
                            DeliverBlip = World.CreateBlip(DeliveryGaragePosition);
                            Script.Wait(0);
                        }
                        DeliverBlip.Sprite = BlipSprite.Standard;
                        DeliverBlip.Color = BlipColor.Yellow;
                        // Granger?.AddBlip() gives null if the Granger is gone, and the loop keeps
                        // retrying in that case.
                        while(GrangerBlip == null)
                        {
                            GrangerBlip = Granger?.AddBlip();
                            Script.Wait(0);
                        }
                        GrangerBlip.Sprite = BlipSprite.Standard;
                        GrangerBlip.Color = BlipColor.BlueDark;
                        GrangerBlip.Name = "Setup Equipment";
                        // Three exclusive states: the player is not in the Granger, the player is
                        // in but a teammate is not seated, or everyone is aboard. Only the last
                        // state shows the route and allows delivery.
                        if (!Game.Player.Character.IsInVehicle(Granger))
                        {
                            GrangerBlip.Alpha = 255;
                            GTA.UI.Screen.ShowSubtitle("Get in the ~d~Granger.", 2500);
                            if(DeliverBlip.ShowRoute)
                            {
                                DeliverBlip.ShowRoute = false;
                            }
                            DeliverBlip.Alpha = 0;
                        }
                        else if(!Lester.IsSittingInVehicle(Granger) && Game.Player.Character.IsInVehicle(Granger) || !Paige.IsSittingInVehicle(Granger) && Game.Player.Character.IsInVehicle(Granger))
                        {
                            GrangerBlip.Alpha = 0;
                            GTA.UI.Screen.ShowSubtitle("Wait for your ~b~team ~w~to enter the ~d~Granger.", 2500);
                            if(DeliverBlip.ShowRoute)
                            {
                                DeliverBlip.ShowRoute = false;
                            }
                            DeliverBlip.Alpha = 0;
                        }
                        else
                        {
                            GrangerBlip.Alpha = 0;
                            GTA.UI.Screen.ShowSubtitle("Deliver the ~d~Granger ~w~to the ~y~garage.", 2500);
                            if(!DeliverBlip.ShowRoute)
                            {
                                DeliverBlip.ShowRoute = true;
                            }
                            DeliverBlip.Alpha = 255;
                            // The marker distance is measured from the Granger, within 200 m. The
                            // trigger below uses the player's position instead.
                            if(Granger.Position.DistanceTo(DeliveryGaragePosition) < 200f)
                            {
                                World.DrawMarker(MarkerType.VerticalCylinder, DeliveryGaragePosition,
                                                           Vector3.Zero, Vector3.Zero, new Vector3(0.5f, 0.5f, 1f), Color.FromArgb(189, 156, 9));
                            }
                            // Delivery happens when the player is under 5 m from the garage point.
                            // At that moment both teammates are seated, because this branch only
                            // runs then.
                            if(Game.Player.Character.Position.DistanceTo(DeliveryGaragePosition) < 5f)
                            {
                                // The Granger is halted and both blips are deleted. The closing
                                // line then plays with the HUD hidden frame by frame until it
                                // ends.
                                Granger.BringToHalt(1f, -1, false);
                                DeliverBlip?.Delete(); DeliverBlip = null;
                                GrangerBlip?.Delete(); GrangerBlip = null;
                                if (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING))
                                {
                                    Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                                }
                                Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                                Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, (Entity)Lester, "lester");
                                Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_apaa", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
                                while (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING))
                                {
                                    HudHandler.HideHudAndRadarThisFrame();
                                    Script.Wait(0);
                                }
                                // The screen fades out over 500 ms, and the loop waits the same
                                // 500 ms so the teardown happens behind a black screen.
                                GTA.UI.Screen.FadeOut(500);
                                int GameTimerPool = Game.GameTime + 500;
                                while (Game.GameTime < GameTimerPool)
                                {
                                    HudHandler.HideHudAndRadarThisFrame();
                                    Script.Wait(0);
                                }
                                // The completion flag is written to the save file before CleanUp
                                // and the cutscene, so it is already stored on disk before the
                                // closing scene plays.
                                ScriptSettings saveData = ScriptSettings.Load(GlobalStats.SaveDataPath);
                                saveData.SetValue("TheFleecaJob", "ScopeOut", true);
                                saveData.Save();
                                // CleanUp sets DeliverApartmentVoicelines to -1, so the dialogue
                                // switch below matches no case on this final tick.
                                CleanUp();
                                // When no apartment is current, the loop assigns each pool entry
                                // in turn, leaving the last one as current. That apartment is then
                                // loaded before the cutscene.
                                if(ApartmentPool.CurrentPlayersApartment == null)
                                {
                                    foreach(IApartment apartment in ApartmentPool._pool)
                                    {
                                        ApartmentPool.CurrentPlayersApartment = apartment;
                                    }
                                    ApartmentPool.CurrentPlayersApartment.LoadApartment();
                                }
                                // The planning board scaleform is turned off once the cutscene is
                                // active. After 500 ms of cutscene time the screen fades back in.
                                ApartmentPool.CurrentPlayersApartment.PlayHeistCutscene("mph_tut_mid");
                                while(!Game.IsCutsceneActive)
                                {
                                    Script.Wait(0);
                                }
                                ApartmentPool.CurrentPlayersApartment.PlanningController.CanDrawBoardScaleform = false;
                                while(Function.Call<int>(Hash.GET_CUTSCENE_TIME) < 500)
                                {
                                    Script.Wait(0);
                                }
                                GTA.UI.Screen.FadeIn(500);
                                Script.Wait(500);
                                // The board is turned back on once the cutscene reaches 29000 ms.
                                // Then the planning controller is told the scope-out ended, and
                                // MissionIndex -1 stops all further updates.
                                while(Function.Call<int>(Hash.GET_CUTSCENE_TIME) < 29000)
                                {
                                    Script.Wait(0);
                                }
                                ApartmentPool.CurrentPlayersApartment.PlanningController.CanDrawBoardScaleform = true;
                                ApartmentPool.CurrentPlayersApartment.PlanningController.SetEndFleecaScopeOut();
                                MissionIndex = -1;
                            }
                            // Delivery dialogue. Step 0 starts at once with Lester as speaker 0
                            // and Paige as speaker 1, cutting off any earlier conversation.
                            switch (DeliverApartmentVoicelines)
                            {
                                case 0:
                                    if (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING))
                                    {
                                        Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                                    }
                                    Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                                    Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, (Entity)Lester, "lester");
                                    Function.Call(Hash.ADD_PED_TO_CONVERSATION, 1, (Entity)Paige, "paige");
                                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_alaa", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 1, "tusco_amaa", "paige", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
                                    DeliverApartmentVoicelines++;
                                    break;
                                // Step 1 waits for that exchange to finish, then sets a 10000 ms
                                // deadline without blocking.
                                case 1:
                                    if (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING))
                                    {
                                        break;
                                    }
                                    GameTimer = Game.GameTime + 10000;
                                    DeliverApartmentVoicelines++;
                                    break;
                                // Step 2 starts the long exchange only once GameTime is strictly
                                // past the deadline, then sets the counter to -1 so it is never
                                // queued again.
                                case 2:
                                    if (Game.GameTime > GameTimer)
                                    {
                                        Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                                        Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, (Entity)Lester, "lester");
                                        Function.Call(Hash.ADD_PED_TO_CONVERSATION, 1, (Entity)Paige, "paige");
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_anaa", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_aoaa", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 1, "tusco_aoab", "paige", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 1, "tusco_aoac", "paige", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 1, "tusco_aoad", "paige", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_aoae", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 1, "tusco_aoaf", "paige", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 1, "tusco_aoag", "paige", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 1, "tusco_aoah", "paige", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 1, "tusco_aoai", "paige", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 1, "tusco_aoaj", "paige", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_aoak", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 1, "tusco_aoal", "paige", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 1, "tusco_aoam", "paige", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_aoan", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 1, "tusco_aoao", "paige", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_aoap", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_aoaq", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tusco_aoar", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 1, "tusco_aoas", "paige", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                        Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
                                        DeliverApartmentVoicelines = - 1;
                                    }
                                    break;
                            }

                        }
                    }

                    break;
            }
        }
    }
}
