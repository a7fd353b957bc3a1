/*
 * Runs a heist finale as a state machine that Update advances one stage per call, switching on
 * MissionIndex from 0 to 8. Each stage creates its blips, peds and props on demand, shows
 * subtitles and starts scripted conversations voiced through an invisible ped attached to the
 * player, and moves MissionIndex on once its goal is met. Several stages block inside Script.Wait
 * loops for cutscenes, the phone hack, the vault camera, the helicopter lift and the celebration
 * wall. The last stage calls CleanUp, which releases every entity, scaleform handle, sound and
 * dialogue flag the class holds, so the mission can run again from stage 0.
 */
namespace LosSantosHeists.TheFleecaJob
{
    using LanviTec.Audios;
    using LanviTec.Core;
    using LanviTec.Entity;
    using LanviTec.GameWorld;
    using LanviTec.Scaleforms;
    using LanviTec.UI.Timerbars;
    using LosSantosHeists.Apartments;
    using LosSantosHeists.GlobalScripts;
    using GTA;
    using GTA.Math;
    using GTA.Native;
    using GTA.UI;
    using System;
    using System.Drawing;
    using System.Linq;
    using Graphics = LanviTec.Core.Graphics;
    /// <summary>
    /// Mission built on MissionBase, whose MissionIndex selects the stage that Update runs. Stages
    /// read and write the shared fields below, so a field created in one stage (the Kuruma, VOPed,
    /// the camera list, the drilling controller) must still exist in every later stage that uses
    /// it.
    /// </summary>
    public class FleecaFinale : MissionBase
    {
        /// <summary>
        /// The ...DialogueStarted fields are one-shot flags, each set to 1 once its stage has started a
        /// conversation, so the dialogue is not restarted every tick. CleanUp sets them back to 0.
        /// </summary>
        private int sceneanim, FactoryDialogueStarted, BankDriveDialogueStarted, VaultPromptDialogueStarted, CCTVDialogueStarted, DrillDialogueStarted, PickupDialogueStarted, iVar6, AlarmSoundID, TrackifyScaleform, HeistCelebScaleform, HeistCelebBGScaleform, HeistCelebFGScaleform;
        /// <summary>
        /// Created and shown once at the end of stage 0, then the reference is dropped at once;
        /// CleanUp only deletes it if it is still set.
        /// </summary>
        public MissionStartWall IntroWallScaleform;
        /// <summary>
        /// Overlay drawn each frame while the scripted camera watches the vault door open in stage
        /// 2; deleted and nulled as soon as that sequence ends.
        /// </summary>
        public CCTV CCTVScaleform;
        /// <summary>
        /// Built in stage 7 to show the pass screen with RP and cash steps, then dropped straight
        /// after its Call.
        /// </summary>
        public HeistCeleb HeistScaleform;
        /// <summary>
        /// Each blip is created in a loop that retries every tick until the create call returns
        /// non-null. Stages hide a blip by setting Alpha to 0 rather than deleting it, so the same
        /// blip can reappear when the player goes back to the car or back inside.
        /// </summary>
        private Blip FactoryBlip, KurumaBlip, BankBlip, DrillBlip, PickupBlip, CargobobBlip;
        /// <summary>
        /// Door props are looked up in the world by model near fixed coordinates rather than
        /// spawned, so CleanUp does not delete them.
        /// </summary>
        private Prop BedroomDoor, BankVault, BankFrontDoor1, BankFrontDoor2;
        /// <summary>
        /// Filled in stage 3 with the CCTV props found near four fixed points. Stage 4 ends once
        /// every prop in this list has been damaged by the player. The props belong to the world,
        /// so only their blips are ever deleted.
        /// </summary>
        private System.Collections.Generic.List<Prop> Cameras;
        /// <summary>
        /// Created in stage 3, ticked in stage 5, and read through its Index and Stage values; a
        /// Stage of 4 ends the drilling stage.
        /// </summary>
        private FleecaDrilling DrillingController;
        /// <summary>
        /// VOPed is an invisible ped attached to the player and serves as the speaker for every
        /// conversation. The bank peds are spawned in stage 1 and told to cower in stage 4. Pilot
        /// flies the helicopter in stages 6 and 7.
        /// </summary>
        private Ped VOPed, BankTeller, BankNPC1, BankNPC2, BankNPC3, Pilot;
        /// <summary>
        /// Kuruma is spawned in stage 0 and used until the end, including the helicopter lift;
        /// Cargobob is spawned in stage 6 when the player nears the pickup point.
        /// </summary>
        private Vehicle Kuruma, Cargobob;
        private Prop Magnet;
        /// <summary>
        /// DefaultScriptedCamera becomes the rendering camera only while the vault opens in stage 2
        /// and is deleted right after.
        /// </summary>
        private Camera DefaultAnimatedCamera, DefaultScriptedCamera;
        /// <summary>
        /// The pool holds the single countdown bar; it is drawn only while the player is inside the
        /// interior checked in stage 4, and disposed once every camera is hit.
        /// </summary>
        private TimerbarPool TimerbarPool;
        /// <summary>
        /// Countdown bar made in stage 3 with a 0 minute, 59 second start, paused until stage 4
        /// finds the player inside.
        /// </summary>
        private CountdownTimerbar TakeOutCCTVBar;
        /// <summary>
        /// Releases everything the stages created, in one pass. Entity and object fields go through
        /// ?. and are nulled, and handles are set to 0 after disposal, so calling it again finds
        /// nothing left to release. The dialogue flags are reset so a later run plays every
        /// conversation again. base.CleanUp runs last, after this class has released its own state.
        /// </summary>
        public override void CleanUp()
        {
            // Mission settings are stopped and dropped first; stage 7 may already have done this,
            // in which case the ?. call does nothing.
            GlobalMissionSettings?.StopAndClear();
            GlobalMissionSettings = null;

            IntroWallScaleform?.DeleteScaleforms();
            IntroWallScaleform = null;

            // Trackify is normally disposed and zeroed at the end of the phone hack; this covers
            // an abort during that sequence.
            Scaleforms.DisposeScaleformMovie(TrackifyScaleform);
            TrackifyScaleform = 0;

            CCTVScaleform?.Delete();
            CCTVScaleform = null;

            // The three celebration movies are normally disposed at the end of stage 8; these
            // calls cover an abort before then.
            Scaleforms.DisposeScaleformMovie(HeistCelebBGScaleform);
            Scaleforms.DisposeScaleformMovie(HeistCelebFGScaleform);
            Scaleforms.DisposeScaleformMovie(HeistCelebScaleform);
            HeistCelebBGScaleform = 0;
            HeistCelebFGScaleform = 0;
            HeistCelebScaleform = 0;

            // Disposing the pool also removes the bar it holds, so only the reference to the bar
            // is cleared here.
            TimerbarPool?.Dispose();
            TimerbarPool = null;
            TakeOutCCTVBar = null;

            // Each spawned ped is deleted, marked no longer needed and its field nulled, so the
            // next run's create loops (which wait for null) spawn fresh ones.
            VOPed?.Delete();
            VOPed?.MarkAsNoLongerNeeded();
            VOPed = null;

            BankTeller?.Delete();
            BankTeller?.MarkAsNoLongerNeeded();
            BankTeller = null;

            BankNPC1?.Delete();
            BankNPC1?.MarkAsNoLongerNeeded();
            BankNPC1 = null;

            BankNPC2?.Delete();
            BankNPC2?.MarkAsNoLongerNeeded();
            BankNPC2 = null;

            BankNPC3?.Delete();
            BankNPC3?.MarkAsNoLongerNeeded();
            BankNPC3 = null;

            Pilot?.Delete();
            Pilot?.MarkAsNoLongerNeeded();
            Pilot = null;

            // The camera props are part of the world, so only the blips attached to them in stage
            // 3 are removed before the list is cleared.
            if (Cameras?.Count > 0)
            {
                foreach (Prop prop in Cameras)
                {
                    prop.AttachedBlip?.Delete();
                }
                Cameras?.Clear();
            }
            Cameras = null;

            Magnet?.Delete();
            Magnet?.MarkAsNoLongerNeeded();
            Magnet = null;

            // Teardown of whatever the drilling controller spawned is left to the controller
            // itself.
            DrillingController?.CompleteCleanUp();
            DrillingController = null;

            // Both vehicles were spawned by the mission and are removed with it, including the
            // Kuruma still attached to the helicopter at the end.
            Kuruma?.Delete();
            Kuruma?.MarkAsNoLongerNeeded();
            Kuruma = null;

            Cargobob?.Delete();
            Cargobob?.MarkAsNoLongerNeeded();
            Cargobob = null;

            DefaultAnimatedCamera?.Delete();
            DefaultAnimatedCamera = null;

            DefaultScriptedCamera?.Delete();
            DefaultScriptedCamera = null;

            // Every blip field is deleted and nulled, whichever stage the mission stopped in.
            FactoryBlip?.Delete();
            FactoryBlip = null;

            KurumaBlip?.Delete();
            KurumaBlip = null;

            BankBlip?.Delete();
            BankBlip = null;

            DrillBlip?.Delete();
            DrillBlip = null;

            PickupBlip?.Delete();
            PickupBlip = null;

            CargobobBlip?.Delete();
            CargobobBlip = null;

            // Resetting these flags to 0 lets each stage start its conversation again on the next
            // run.
            FactoryDialogueStarted = 0;
            BankDriveDialogueStarted = 0;
            VaultPromptDialogueStarted = 0;
            CCTVDialogueStarted = 0;
            DrillDialogueStarted = 0;
            PickupDialogueStarted = 0;

            // The alarm is stopped, its sound ID released and its audio bank released, then the ID
            // is zeroed; before stage 5 starts the alarm the ID is still 0.
            Function.Call(Hash.STOP_SOUND, AlarmSoundID);
            Function.Call(Hash.RELEASE_SOUND_ID, AlarmSoundID);
            Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "ALARM_BELL_01");
            AlarmSoundID = 0;

            base.CleanUp();
        }
        /// <summary>
        /// Matches the EventHandler signature and routes an abort to CleanUp.
        /// </summary>
        private void OnAborted(object sender, EventArgs e)
        {
            CleanUp();
        }
        /// <summary>
        /// Targets of the stage checks: the factory needs 700 m for its dialogue and 10 m to finish
        /// stage 1; the bank stop shows a marker within 200 m and halts the car within 5 m; the
        /// entrance is the stage 4 blip; the deposit box blip sits at a slightly different point
        /// from the 1.5 m drilling check; the pickup point triggers the helicopter within 600 m.
        /// </summary>
        Vector3 FactoryPosition = new Vector3(715.6254f, -984.0611f, 23.15436f);
        Vector3 BankStopPosition = new Vector3(-2974.804f, 482.0016f, 14.27723f);
        Vector3 BankEntrancePosition = new Vector3(-2965.91f, 482.935f, 14.713f);
        Vector3 DepositBoxBlipPosition = new Vector3(-2952.47f, 484.8182f, 15.907f);
        Vector3 PickupPosition = new Vector3(-2680.03f, 2464.771f, 27.0f);
        Vector3 DepositBoxPosition = new Vector3(-2952.311f, 484.3046f, 15.9174f);
        /// <summary>
        /// Runs only the branch for the current MissionIndex on each call; unsafe is needed for the
        /// address of a local passed to the phone render ID native. Branches that call Script.Wait
        /// in a loop hold this call, and so the script, until their wait ends. base.Update runs
        /// before any stage work.
        /// </summary>
        public override unsafe void Update()
        {
            base.Update();

            // Stage 0 creates the mission settings, so they are only ticked from stage 1 on; after
            // stage 7 sets them to null the ?. call skips the tick.
            if (MissionIndex > 0) GlobalMissionSettings?.Update();

            switch (MissionIndex)
            {
                // Any index outside 0 to 8 returns without doing anything.
                default:
                    return;
                case 0:
                    // The current time of day and weather are passed in here, before this stage
                    // forces noon, extra sunny and a paused clock further down.
                    GlobalMissionSettings = new Mission(5, "The Fleeca Job - Heist Finale", World.CurrentTimeOfDay, World.Weather, false);

                    // Chairs are hidden only when the player is inside one of EclipseTowers3's
                    // interiors; each nearby prop is checked against the model again before it is
                    // made invisible.
                    if (EclipseTowers3.InteriorIDs.Any(i => i == Function.Call<int>(Hash.GET_INTERIOR_FROM_ENTITY, Game.Player.Character)))
                    {
                        Prop[] NearbyChairProps = World.GetNearbyProps(Game.Player.Character.Position, 40.0f, new[] { new Model("prop_off_chair_01") });
                        if (NearbyChairProps.Length > 0)
                        {
                            foreach (Prop prop in NearbyChairProps)
                            {
                                if (prop.Model == new Model("prop_off_chair_01"))
                                {
                                    prop.IsVisible = false;
                                }
                            }
                        }
                    }

                    // The intro cutscene plays in the player's current apartment, and the loop
                    // waits until 500 ms before its end before setting up the mission.
                    ApartmentPool.CurrentPlayersApartment?.PlayHeistCutscene("mph_tut_fin_int");
                    while (Function.Call<int>(Hash.GET_CUTSCENE_TIME) < Function.Call<int>(Hash.GET_CUTSCENE_TOTAL_DURATION) - 500)
                    {
                        Script.Wait(0);
                    }

                    // The HUD is hidden and the screen flashed, blurred and frozen while the car,
                    // weather, clock and speaker ped are set up; rendering resumes after the 4000
                    // ms wait.
                    HudHandler.DisplayHUD = false;
                    HudHandler.DisplayRadar = false;
                    Graphics.PlayAnimPostFX("MP_job_load", 0, false);
                    Audio.PlaySoundFrontend("SCREEN_FLASH", "CELEBRATION_SOUNDSET");

                    Function.Call(Hash.TRIGGER_SCREENBLUR_FADE_IN, 1.0f);
                    Function.Call(Hash.TOGGLE_PAUSED_RENDERPHASES, 0);

                    GlobalMissionSettings?.TriggerMusicEvent("MP_MC_START_HEIST_FIN_NEW");
                    GlobalMissionSettings?.TriggerMusicEvent("MP_MC_SUSPENSE_HFIN");

                    // Wanted level is cleared at the start; stage 5 raises it to 4 and stage 7
                    // clears it again.
                    Game.Player.WantedLevel = 0;

                    // The Kuruma is spawned near the factory, where stage 1 puts its blip once the
                    // player arrives.
                    Kuruma = World.CreateVehicle(EntityBase.RequestModel(VehicleHash.Kuruma2), new Vector3(692.7665f, -998.9247f, 23.04696f), 343.0462f);
                    World.Weather = Weather.ExtraSunny;
                    World.CurrentTimeOfDay = new TimeSpan(12, 0, 0);
                    World.PauseClock(true);

                    // Retries each tick until the ped exists. The speaker is invincible,
                    // invisible, without collision or pain audio, and attached 2 m below the
                    // player, so every conversation's lines come from a ped that follows the
                    // player.
                    while (VOPed == null)
                    {
                        VOPed = World.CreatePed(PedHash.FreemodeMale01, Game.Player.Character.Position);
                        Script.Wait(0);
                    }
                    VOPed.IsInvincible = true;
                    VOPed.IsVisible = false;
                    VOPed.IsCollisionEnabled = false;
                    VOPed.IsPainAudioEnabled = false;
                    VOPed.BlockPermanentEvents = true;
                    VOPed.AttachTo(Game.Player.Character, new Vector3(0, 0, -2f));
                    Script.Wait(4000);

                    Graphics.StopAllAnimPostFX();
                    Function.Call(Hash.TRIGGER_SCREENBLUR_FADE_OUT, 1.0f);
                    Function.Call(Hash.TOGGLE_PAUSED_RENDERPHASES, 1);
                    // The intro wall is shown once with its title and colour and then dropped;
                    // stage 1 starts on the next Update.
                    IntroWallScaleform = new MissionStartWall();
                    IntroWallScaleform.Call("The Fleeca Job", "CELEB_HEIST", "HUD_COLOUR_HSHARD", MissionStartWall.TextureID.SHARD_TEXTURE);
                    IntroWallScaleform = null;
                    MissionIndex = 1;
                    break;
                case 1:
                    // Stage 1 sends the player to the factory. The blip's route is switched on
                    // only if it is off, and the subtitle is re-shown each tick.
                    while (FactoryBlip == null)
                    {
                        FactoryBlip = World.CreateBlip(FactoryPosition);
                        Script.Wait(0);
                    }
                    FactoryBlip.Sprite = BlipSprite.Standard;
                    FactoryBlip.Color = BlipColor.Yellow;
                    FactoryBlip.Name = "Lester's Factory";

                    Screen.ShowSubtitle("Go to ~y~Lester's Factory.", 2500);
                    if (!FactoryBlip.ShowRoute)
                        FactoryBlip.ShowRoute = true;

                    // The factory conversation starts once, the first tick the player is within
                    // 700 m; any conversation already running is stopped first, since a new one is
                    // built on top of it.
                    if (FactoryDialogueStarted == 0)
                    {
                        if (Game.Player.Character.Position.DistanceTo(FactoryPosition) < 700.0f)
                        {
                            if (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING)) Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                            Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                            Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, VOPed, "lester");
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_aaac", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_aaad", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_aaae", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_aaaf", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_aaah", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_aaai", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
                            FactoryDialogueStarted = 1;
                        }
                    }

                    // Within 10 m the factory blip is swapped for a flashing Kuruma blip (10000
                    // ms) and the bank peds are spawned, so they are already in place before the
                    // player reaches the bank.
                    if (Game.Player.Character.Position.DistanceTo(FactoryPosition) < 10.0f)
                    {
                        if (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING)) Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                        FactoryBlip?.Delete();
                        FactoryBlip = null;
                        while (KurumaBlip == null)
                        {
                            KurumaBlip = Kuruma.AddBlip();
                            Script.Wait(0);
                        }
                        KurumaBlip.Sprite = BlipSprite.Standard;
                        KurumaBlip.Color = BlipColor.BlueDark;
                        KurumaBlip.Name = "Kuruma";
                        KurumaBlip.IsFlashing = true;
                        KurumaBlip.FlashTimeLeft = 10000;

                        // All four bank peds ignore ambient events until stage 4 tells them to
                        // cower; two are seated with a bench scenario at their spawn spot and
                        // heading, while the teller and the third customer get no task.
                        BankTeller = World.CreatePed(EntityBase.RequestModel(PedHash.Business01AMY), new Vector3(-2960.8f, 482.7f, 15.7f), 90.0f);
                        BankNPC1 = World.CreatePed(EntityBase.RequestModel(PedHash.Tourist01AFY), new Vector3(-2964.2f, 486.7f, 14.2f), 180.0f);
                        BankNPC2 = World.CreatePed(EntityBase.RequestModel(PedHash.Tourist01AFY), new Vector3(-2965.7f, 478.6f, 14.2f), -90.0f);
                        BankNPC3 = World.CreatePed(EntityBase.RequestModel(PedHash.Tourist02AFY), new Vector3(-2963.0f, 481.6f, 14.7f), -90.0f);
                        BankTeller.BlockPermanentEvents = true;
                        BankNPC1.BlockPermanentEvents = true;
                        BankNPC2.BlockPermanentEvents = true;
                        BankNPC3.BlockPermanentEvents = true;
                        Function.Call(Hash.TASK_START_SCENARIO_AT_POSITION, BankNPC1, "PROP_HUMAN_SEAT_BENCH", BankNPC1.Position.X, BankNPC1.Position.Y, BankNPC1.Position.Z, BankNPC1.Heading, -1, 1, 0);
                        Function.Call(Hash.TASK_START_SCENARIO_AT_POSITION, BankNPC2, "PROP_HUMAN_SEAT_BENCH", BankNPC2.Position.X, BankNPC2.Position.Y, BankNPC2.Position.Z, BankNPC2.Heading, -2, 2, 0);
                        MissionIndex = 2;
                    }
                    break;
                case 2:
                    // Stage 2 drives the Kuruma to the bank. The blip is created once, while its
                    // look is set again every tick.
                    while (BankBlip == null)
                    {
                        BankBlip = World.CreateBlip(BankStopPosition);
                        Script.Wait(0);
                    }
                    BankBlip.Sprite = BlipSprite.Standard;
                    BankBlip.Color = BlipColor.Yellow;
                    BankBlip.Name = "Fleeca Bank";

                    // Only a player inside the Kuruma gets the bank route; outside it, the else
                    // branch shows the car blip, hides the bank blip and turns the route off.
                    if (Game.Player.Character.IsInVehicle(Kuruma))
                    {
                        if (!BankBlip.ShowRoute) BankBlip.ShowRoute = true;
                        // The long drive conversation starts once, the first tick the player is in
                        // the car, not when the car is first seen.
                        if (BankDriveDialogueStarted == 0)
                        {
                            if (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING)) Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                            Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                            Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, VOPed, "lester");
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_abad", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_axaa", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_axab", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_axac", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_axad", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_axaf", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_axag", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_axah", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_axai", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_axaj", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_axak", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_axal", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_axam", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_chaa", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_chab", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_chac", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_chad", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_chaf", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_chag", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_chah", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_chai", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_chaj", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_chak", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_chal", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_cham", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
                            BankDriveDialogueStarted = 1;
                        }
                        // The marker is drawn only within 200 m, with a 2 by 2 by 1 size and a
                        // fixed yellow tint.
                        if (Game.Player.Character.Position.DistanceTo(BankStopPosition) < 200.0f)
                        {
                            World.DrawMarker(MarkerType.VerticalCylinder, BankStopPosition, Vector3.Zero, Vector3.Zero, new Vector3(2.0f, 2.0f, 1.0f), Color.FromArgb(189, 156, 9));
                        }
                        // Within 5 m the car is brought to a halt and both blips are hidden. The
                        // help text is a this-frame call, so it is shown again on every tick the
                        // player stays in range.
                        if (Game.Player.Character.Position.DistanceTo(BankStopPosition) < 5.0f)
                        {
                            Screen.ShowSubtitle("Open the vault door.", 2500);
                            Screen.ShowHelpTextThisFrame("Open the VLSI app by pressing ~INPUT_FRONTEND_ACCEPT~.");
                            KurumaBlip.Alpha = 0;
                            BankBlip.Alpha = 0;
                            if (!Kuruma.IsBeingBroughtToHalt) Kuruma.BringToHalt(1.0f, -1, false);
                            // A one-line prompt plays the first tick inside the 5 m range.
                            if (VaultPromptDialogueStarted == 0)
                            {
                                if (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING)) Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                                Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                                Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, VOPed, "lester");
                                Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_ckaa", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
                                VaultPromptDialogueStarted = 1;
                            }
                            // Pressing accept runs a blocking sequence of roughly 11 s: 1 s of the
                            // phone app showing ACTIVATE?, 4 s showing UNLOCKING, 1 s of the CCTV
                            // view, then 5 s while the vault animation plays, after which stage 3
                            // starts.
                            if (Game.IsControlJustPressed(Control.FrontendAccept))
                            {
                                if (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING)) Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                                // The hacking audio bank is released before being requested, so
                                // the request always loads it fresh even if an earlier run left it
                                // loaded.
                                Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "DLC_MPHEIST/HEIST_HACK_SNAKE");
                                Function.Call(Hash.REQUEST_SCRIPT_AUDIO_BANK, "DLC_MPHEIST/HEIST_HACK_SNAKE", false, -1);
                                TrackifyScaleform = Scaleforms.RequestScaleformMovie("APP_TRACKIFY", 5000);
                                Function.Call(Hash.DESTROY_MOBILE_PHONE);
                                Function.Call(Hash.CREATE_MOBILE_PHONE, 0);
                                // Phone placement scales with the safe zone size and differs by
                                // display mode: with a safe zone of 0.9, a hi-def screen puts x at
                                // 0.9 × 117.2 = 105.48 and any other at 0.9 × 85.7 = 77.13.
                                if (Function.Call<bool>(Hash.GET_IS_HIDEF)) Function.Call(Hash.SET_MOBILE_PHONE_POSITION, Function.Call<float>(Hash.GET_SAFE_ZONE_SIZE) * 117.2f, -50.0f, -113.0f);
                                else Function.Call(Hash.SET_MOBILE_PHONE_POSITION, Function.Call<float>(Hash.GET_SAFE_ZONE_SIZE) * 85.7f, -35.0f, -91.5f);
                                // Everything inside the loop is re-issued each frame for 1000 ms;
                                // when the follow camera view mode is 4 the phone is scaled to 0,
                                // otherwise to 500.
                                int Timer1 = Game.GameTime + 1000;
                                while (Game.GameTime < Timer1)
                                {
                                    if (Function.Call<int>(Hash.GET_FOLLOW_PED_CAM_VIEW_MODE) == 4) Function.Call(Hash.SET_MOBILE_PHONE_SCALE, 0.0f);
                                    else Function.Call(Hash.SET_MOBILE_PHONE_SCALE, 500.0f);
                                    Scaleforms.CallFunction(TrackifyScaleform, "showHackingAppState", "ACTIVATE?", false);
                                    // Text and the movie are drawn to the phone's render target,
                                    // whose ID is read into a local each frame; the text render ID
                                    // is then set back to the default so later drawing goes to the
                                    // screen again.
                                    Function.Call(Hash.SET_SCALEFORM_MOVIE_TO_USE_SUPER_LARGE_RT, TrackifyScaleform, 1);
                                    int renderID = 0;
                                    Function.Call(Hash.GET_MOBILE_PHONE_RENDER_ID, &renderID);
                                    Function.Call(Hash.SET_TEXT_RENDER_ID, renderID);
                                    Function.Call(Hash.SET_SCRIPT_GFX_DRAW_ORDER, 4);
                                    Function.Call(Hash.SET_SCRIPT_GFX_DRAW_BEHIND_PAUSEMENU, 1);
                                    Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
                                    Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, "ACTIVATE?");
                                    Function.Call(Hash.SET_TEXT_COLOUR, 255, 0, 0, 255);
                                    Function.Call(Hash.SET_TEXT_SCALE, 0.0f, 0.5f);
                                    Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, 0.30f, 0.73f);
                                    Function.Call(Hash.DRAW_SCALEFORM_MOVIE, TrackifyScaleform, 0.1f, 0.179f, 0.2f, 0.356f, 255, 255, 255, 255);
                                    Function.Call(Hash.SET_TEXT_RENDER_ID, Function.Call<int>(Hash.GET_DEFAULT_SCRIPT_RENDERTARGET_RENDER_ID));
                                    Script.Wait(0);
                                }
                                // The laugh plays between the two phases and the hacking bank is
                                // released, since no more of its sounds are used after this point.
                                Audio.PlaySoundFrontend("Lester_Laugh_Phone", "DLC_HEIST_HACKING_SNAKE_SOUNDS");
                                Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "DLC_MPHEIST/HEIST_HACK_SNAKE");
                                // The second phase repeats the same per-frame drawing for 4000 ms
                                // with UNLOCKING text and the app state flag set to true.
                                Timer1 = Game.GameTime + 4000;
                                while (Game.GameTime < Timer1)
                                {
                                    if (Function.Call<int>(Hash.GET_FOLLOW_PED_CAM_VIEW_MODE) == 4) Function.Call(Hash.SET_MOBILE_PHONE_SCALE, 0.0f);
                                    else Function.Call(Hash.SET_MOBILE_PHONE_SCALE, 500.0f);
                                    Scaleforms.CallFunction(TrackifyScaleform, "showHackingAppState", "UNLOCKING", true);
                                    Function.Call(Hash.SET_SCALEFORM_MOVIE_TO_USE_SUPER_LARGE_RT, TrackifyScaleform, 1);
                                    int renderID = 0;
                                    Function.Call(Hash.GET_MOBILE_PHONE_RENDER_ID, &renderID);
                                    Function.Call(Hash.SET_TEXT_RENDER_ID, renderID);
                                    Function.Call(Hash.SET_SCRIPT_GFX_DRAW_ORDER, 4);
                                    Function.Call(Hash.SET_SCRIPT_GFX_DRAW_BEHIND_PAUSEMENU, 1);
                                    Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
                                    Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, "UNLOCKING");
                                    Function.Call(Hash.SET_TEXT_COLOUR, 255, 0, 0, 255);
                                    Function.Call(Hash.SET_TEXT_SCALE, 0.0f, 0.5f);
                                    Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, 0.27f, 0.73f);
                                    Function.Call(Hash.DRAW_SCALEFORM_MOVIE, TrackifyScaleform, 0.1f, 0.179f, 0.2f, 0.356f, 255, 255, 255, 255);
                                    Function.Call(Hash.SET_TEXT_RENDER_ID, Function.Call<int>(Hash.GET_DEFAULT_SCRIPT_RENDERTARGET_RENDER_ID));
                                    Script.Wait(0);
                                }
                                // The phone is destroyed and the movie disposed; zeroing the
                                // handle keeps CleanUp from disposing it a second time.
                                Function.Call(Hash.DESTROY_MOBILE_PHONE);
                                Scaleforms.DisposeScaleformMovie(TrackifyScaleform);
                                TrackifyScaleform = 0;

                                // Player control, weapon switching and the HUD are off while the
                                // scripted camera shows the vault, and are all restored once it
                                // ends.
                                HudHandler.DisplayHUD = false;
                                HudHandler.DisplayRadar = false;
                                Game.Player.CanControlCharacter = false;
                                Game.Player.Character.CanSwitchWeapons = false;
                                // The vault door bank is released before being requested, so the
                                // request always loads it fresh.
                                Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "vault_door");
                                Function.Call(Hash.REQUEST_SCRIPT_AUDIO_BANK, "vault_door", false, -1);
                                // Searches every tick until a prop of the door model is found
                                // within 2 m of the vault point; if several match, the last one in
                                // the array is kept.
                                while (BankVault == null)
                                {
                                    Prop[] NearbyDoorProps = World.GetNearbyProps(new Vector3(-2958.539f, 482.2706f, 15.83594f), 2.0f, new[] { new Model("hei_prop_heist_sec_door") });
                                    if (NearbyDoorProps.Length > 0)
                                    {
                                        for (int i = 0; i < NearbyDoorProps.Length; i++)
                                        {
                                            if (NearbyDoorProps[i].Model == new Model("hei_prop_heist_sec_door"))
                                            {
                                                BankVault = NearbyDoorProps[i];
                                            }
                                        }
                                    }
                                    Script.Wait(0);
                                }
                                // The heading is reset to 0 before the opening animation; after
                                // the 5 s wait the rotation is set to a yaw of -80 and the door
                                // frozen, so it stays open once the animation ends.
                                BankVault.Heading = 0.0f;
                                DefaultScriptedCamera = World.CreateCamera(new Vector3(-2958.42f, 478.9f, 17.34299f), new Vector3(-25.0f, 0.0f, -28.0f), 50.0f);
                                World.RenderingCamera = DefaultScriptedCamera;
                                CCTVScaleform = new CCTV();
                                CCTVScaleform?.Request();
                                // The CCTV overlay is drawn each frame, 1000 ms before the door
                                // moves and 5000 ms while it opens.
                                int Timer2 = Game.GameTime + 1000;
                                while (Game.GameTime < Timer2)
                                {
                                    CCTVScaleform?.Call("INT VLT DR", "CAM: 04");
                                    Script.Wait(0);
                                }
                                // The unlock sound plays at the door coordinates; the animation
                                // dictionary is requested, the animation started, and the
                                // dictionary removed straight after the play call.
                                Streamings.RequestAnimDict("anim@heists@fleeca_bank@bank_vault_door");
                                Function.Call(Hash.PLAY_SOUND_FROM_COORD, -1, "vault_unlock", -2958.539f, 482.2706f, 15.83594f, "dlc_heist_fleeca_bank_door_sounds", false, 0, false);
                                Function.Call(Hash.PLAY_ENTITY_ANIM, BankVault, "bank_vault_door_opens", "anim@heists@fleeca_bank@bank_vault_door", 4.0f, false, false, false, 0.0f, 8);
                                Streamings.RemoveAnimDict("anim@heists@fleeca_bank@bank_vault_door");
                                Timer2 = Game.GameTime + 5000;
                                while (Game.GameTime < Timer2)
                                {
                                    CCTVScaleform?.Call("INT VLT DR", "CAM: 04");
                                    Script.Wait(0);
                                }
                                BankVault.Rotation = new Vector3(0.0f, 0.0f, -80.0f);
                                BankVault.IsPositionFrozen = true;

                                CCTVScaleform?.Delete();
                                CCTVScaleform = null;
                                // Clearing the rendering camera hands the view back to the
                                // gameplay camera before the scripted camera is deleted.
                                World.RenderingCamera = null;
                                Game.Player.CanControlCharacter = true;
                                Game.Player.Character.CanSwitchWeapons = true;
                                HudHandler.DisplayHUD = true;
                                HudHandler.DisplayRadar = true;

                                DefaultScriptedCamera?.Delete();
                                DefaultScriptedCamera = null;
                                // This follow-up line is queued without stopping a running
                                // conversation first, and stage 3 starts on the next Update.
                                Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                                Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, VOPed, "lester");
                                Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_adab", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0); MissionIndex = 3;
                            }
                        }
                        else if (Game.Player.Character.Position.DistanceTo(BankStopPosition) > 5.0f)
                        {
                            Screen.ShowSubtitle("Go to ~y~Fleeca Bank.", 2500);
                            KurumaBlip.Alpha = 0;
                            BankBlip.Alpha = 255;
                            if (Kuruma.IsBeingBroughtToHalt) Kuruma.StopBringingToHalt();
                        }
                    }
                    else
                    {
                        Screen.ShowSubtitle("Get in the ~d~Kuruma.", 2500);
                        KurumaBlip.Alpha = 255;
                        BankBlip.Alpha = 0;
                        if (BankBlip.ShowRoute) BankBlip.ShowRoute = false;
                    }
                    break;
                case 3:
                    // Stage 3 waits for the context key. The mask component is set only on the two
                    // freemode models; with any other player model the stage still advances
                    // without a mask.
                    Screen.ShowSubtitle("Put on a mask.", 2500);
                    Screen.ShowHelpTextThisFrame("Press ~INPUT_CONTEXT~ to equip a mask.");
                    if (Game.IsControlJustPressed(Control.Context))
                    {
                        if (Game.Player.Character.Model == new Model(PedHash.FreemodeMale01) || Game.Player.Character.Model == new Model(PedHash.FreemodeFemale01))
                        {
                            // Sets component slot 1 to drawable 37, texture 0.
                            Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 1, 37, 0, 0);
                        }
                        Function.Call(Hash.CLEAR_ALL_HELP_MESSAGES);
                        // The drilling controller and its props are set up here, before the player
                        // enters the bank in stage 4.
                        DrillingController = new FleecaDrilling();
                        DrillingController.SpawnNeededMissionProps();
                        // Each front door is searched for every tick until a prop of its model is
                        // found within 5 m of the entrance point; if several match, the last one
                        // in the array is kept. Both doors are then unfrozen.
                        while (BankFrontDoor1 == null)
                        {
                            Prop[] NearbyFrontDoorProps = World.GetNearbyProps(new Vector3(-2965.7f, 482.64f, 15.91f), 5.0f, new[] { new Model("v_ilev_genbankdoor2") });
                            if (NearbyFrontDoorProps.Length > 0)
                            {
                                for (int i = 0; i < NearbyFrontDoorProps.Length; i++)
                                {
                                    if (NearbyFrontDoorProps[i].Model == new Model("v_ilev_genbankdoor2"))
                                    {
                                        BankFrontDoor1 = NearbyFrontDoorProps[i];
                                    }
                                }
                            }
                            Script.Wait(0);
                        }
                        BankFrontDoor1.IsPositionFrozen = false;
                        while (BankFrontDoor2 == null)
                        {
                            Prop[] NearbyFrontDoorProps = World.GetNearbyProps(new Vector3(-2965.7f, 482.64f, 15.91f), 5.0f, new[] { new Model("v_ilev_genbankdoor1") });
                            if (NearbyFrontDoorProps.Length > 0)
                            {
                                for (int i = 0; i < NearbyFrontDoorProps.Length; i++)
                                {
                                    if (NearbyFrontDoorProps[i].Model == new Model("v_ilev_genbankdoor1"))
                                    {
                                        BankFrontDoor2 = NearbyFrontDoorProps[i];
                                    }
                                }
                            }
                            Script.Wait(0);
                        }
                        BankFrontDoor2.IsPositionFrozen = false;

                        // Camera props are gathered from four fixed points, three for one model
                        // and one for the other. The list holds only what was found, so it can be
                        // empty, and stage 4 depends on its contents.
                        Cameras = new System.Collections.Generic.List<Prop>();
                        Prop[] NearbyCameraProps = World.GetNearbyProps(new Vector3(-2962.285f, 486.5173f, 15.69709f), 2.0f, new[] { new Model("hei_prop_bank_cctv_01") });
                        foreach (Prop prop in NearbyCameraProps)
                        {
                            if (prop.Model == new Model("hei_prop_bank_cctv_01")) Cameras.Add(prop);
                        }
                        NearbyCameraProps = World.GetNearbyProps(new Vector3(-2959.599f, 476.3153f, 17.89691f), 0.5f, new[] { new Model("hei_prop_bank_cctv_01") });
                        foreach (Prop prop in NearbyCameraProps)
                        {
                            if (prop.Model == new Model("hei_prop_bank_cctv_01")) Cameras.Add(prop);
                        }
                        NearbyCameraProps = World.GetNearbyProps(new Vector3(-2960.813f, 476.3674f, 17.89693f), 0.5f, new[] { new Model("hei_prop_bank_cctv_01") });
                        foreach (Prop prop in NearbyCameraProps)
                        {
                            if (prop.Model == new Model("hei_prop_bank_cctv_01")) Cameras.Add(prop);
                        }
                        NearbyCameraProps = World.GetNearbyProps(new Vector3(-2963.91f, 478.8936f, 15.69687f), 2.0f, new[] { new Model("hei_prop_bank_cctv_02") });
                        foreach (Prop prop in NearbyCameraProps)
                        {
                            if (prop.Model == new Model("hei_prop_bank_cctv_02")) Cameras.Add(prop);
                        }
                        // Only cameras without a blip get one, red and flashing for 5000 ms; stage
                        // 4 shows or hides these blips with Alpha.
                        foreach (Prop prop in Cameras)
                        {
                            if (prop.AttachedBlip == null)
                            {
                                Blip CameraBlip = prop.AddBlip();
                                CameraBlip.Sprite = BlipSprite.Standard;
                                CameraBlip.Color = BlipColor.Red;
                                CameraBlip.Name = "CCTV";
                                CameraBlip.Scale = 1.0f;
                                CameraBlip.IsFlashing = true;
                                CameraBlip.FlashTimeLeft = 5000;
                            }
                        }

                        // The countdown bar starts at 0:59 with its countdown off; stage 4
                        // switches it on once the player is inside.
                        TimerbarPool = new TimerbarPool();
                        TakeOutCCTVBar = new CountdownTimerbar("TIME", 0, 59);
                        TakeOutCCTVBar.TimerController.IsCountdownActive = false;
                        TakeOutCCTVBar.IsCountdownRunning = false;
                        TimerbarPool.Add(TakeOutCCTVBar);
                        MissionIndex = 4;
                    }
                    break;
                case 4:
                    // Stage 4 waits for the player inside the interior with ID 174849; outside it
                    // the player is told to enter the bank and the camera blips are hidden.
                    while (BankBlip == null)
                    {
                        BankBlip = World.CreateBlip(BankEntrancePosition);
                        Script.Wait(0);
                    }
                    BankBlip.Sprite = BlipSprite.Standard;
                    BankBlip.Color = BlipColor.Yellow;
                    BankBlip.Name = "Fleeca Bank";
                    // While inside, the timer bar is drawn and its countdown switched on each
                    // tick.
                    if (Function.Call<int>(Hash.GET_INTERIOR_FROM_ENTITY, Game.Player.Character) == 174849)
                    {
                        TimerbarPool?.Draw();
                        TakeOutCCTVBar.TimerController.IsCountdownActive = true;
                        TakeOutCCTVBar.IsCountdownRunning = true;
                        // On the first tick inside, all three customers cower with no time limit
                        // and a one-line conversation is queued.
                        if (CCTVDialogueStarted == 0)
                        {
                            Function.Call(Hash.TASK_COWER, BankNPC1, -1);
                            Function.Call(Hash.TASK_COWER, BankNPC2, -1);
                            Function.Call(Hash.TASK_COWER, BankNPC3, -1);
                            Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                            Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, VOPed, "lester");
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_ciaa", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
                            CCTVDialogueStarted = 1;
                        }
                        BankBlip.Alpha = 0;
                        Screen.ShowSubtitle("Take out the ~r~CCTV.", 2500);
                        // Every camera's blip is made visible again, and a camera hit by the
                        // player loses its blip. AttachedBlip is read again on each tick, so a
                        // deleted blip is not touched again.
                        foreach (Prop prop in Cameras)
                        {
                            if (prop.AttachedBlip != null)
                            {
                                prop.AttachedBlip.Alpha = 255;
                            }
                            if (prop.HasBeenDamagedBy(Game.Player.Character))
                            {
                                prop.AttachedBlip?.Delete();
                            }
                        }
                        // All returns true for an empty list, so with no cameras found the stage
                        // ends on the first tick inside. The timer pool is disposed, a line plays
                        // and stage 5 starts.
                        if (Cameras.All(p => p.HasBeenDamagedBy(Game.Player.Character)))
                        {
                            TimerbarPool?.Dispose();
                            TimerbarPool = null;
                            if (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING)) Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                            Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                            Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, VOPed, "lester");
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_afaa", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
                            MissionIndex = 5;
                        }
                    }
                    else
                    {
                        BankBlip.Alpha = 255;
                        Screen.ShowSubtitle("Enter the ~y~Bank.", 2500);
                        foreach (Prop prop in Cameras)
                        {
                            if (prop.AttachedBlip != null)
                            {
                                prop.AttachedBlip.Alpha = 0;
                            }
                        }
                    }
                    break;
                case 5:
                    // Stage 5 lets the drilling controller run. Its Update is called every tick
                    // wherever the player is, before Index and Stage are read below.
                    while (DrillBlip == null)
                    {
                        DrillBlip = World.CreateBlip(DepositBoxBlipPosition);
                        Script.Wait(0);
                    }
                    DrillBlip.Sprite = BlipSprite.Standard;
                    DrillBlip.Color = BlipColor.Green;
                    DrillBlip.Name = "Safety Deposit Box";

                    DrillingController?.Update();
                    if (Function.Call<int>(Hash.GET_INTERIOR_FROM_ENTITY, Game.Player.Character) == 174849)
                    {
                        BankBlip.Alpha = 0;
                        DrillBlip.Alpha = 255;
                        // The drill subtitle and its one-time line are shown when the controller's
                        // Index is 1 or the player is within 1.5 m of the deposit box; otherwise
                        // the player is told to go to it.
                        if (DrillingController.Index == 1 || Game.Player.Character.Position.DistanceTo(DepositBoxPosition) < 1.5f)
                        {
                            if (DrillDialogueStarted == 0)
                            {
                                if (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING)) Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                                Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                                Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, VOPed, "lester");
                                Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_agaa", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
                                DrillDialogueStarted = 1;
                            }
                            Screen.ShowSubtitle("Drill the ~g~safety deposit box.", 2500);
                        }
                        else
                        {
                            Screen.ShowSubtitle("Go to the ~g~safety deposit box.", 2500);
                        }
                        // A drilling Stage of 4 ends the stage: both blips are removed, the alarm
                        // starts, the wanted level goes to 4, action music plays and a line is
                        // queued.
                        if (DrillingController.Stage == 4)
                        {
                            BankBlip?.Delete();
                            BankBlip = null;
                            DrillBlip?.Delete();
                            DrillBlip = null;
                            // The alarm bank is released then requested, and after a 50 ms wait a
                            // new sound ID plays the bell at the deposit box coordinates; CleanUp
                            // stops and releases that ID.
                            Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "ALARM_BELL_01");
                            Function.Call(Hash.REQUEST_SCRIPT_AUDIO_BANK, "ALARM_BELL_01", false, -1);
                            Script.Wait(50);
                            AlarmSoundID = Audios.GetSoundID();
                            Function.Call(Hash.PLAY_SOUND_FROM_COORD, AlarmSoundID, "Bell_01", -2952.311f, 484.3046f, 15.9174f, "ALARMS_SOUNDSET", true, 50.0f, 0);
                            Game.Player.WantedLevel = 4;
                            GlobalMissionSettings?.TriggerMusicEvent("MP_MC_ACTION_HFIN");
                            if (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING)) Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                            Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                            Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, VOPed, "lester");
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_ahaa", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
                            // The halt set on the Kuruma in stage 2 is released so the car can be
                            // driven away.
                            Kuruma.StopBringingToHalt();
                            MissionIndex = 6;
                        }
                    }
                    else
                    {
                        BankBlip.Alpha = 255;
                        DrillBlip.Alpha = 0;
                        Screen.ShowSubtitle("Enter the ~y~Bank.", 2500);
                    }
                    break;
                case 6:
                    // Stage 6 has three cases in order: still inside the interior, outside but not
                    // in the Kuruma, and in the Kuruma; only the last one moves the mission on.
                    while (PickupBlip == null)
                    {
                        PickupBlip = World.CreateBlip(PickupPosition);
                        Script.Wait(0);
                    }
                    PickupBlip.Sprite = BlipSprite.Standard;
                    PickupBlip.Color = BlipColor.Yellow;
                    PickupBlip.Name = "Pickup Point";
                    if (Function.Call<int>(Hash.GET_INTERIOR_FROM_ENTITY, Game.Player.Character) == 174849)
                    {
                        KurumaBlip.Alpha = 0;
                        PickupBlip.Alpha = 0;
                        Screen.ShowSubtitle("Leave the bank.", 2500);
                    }
                    else if (!Game.Player.Character.IsInVehicle(Kuruma))
                    {
                        KurumaBlip.Alpha = 255;
                        PickupBlip.Alpha = 0;
                        Screen.ShowSubtitle("Get in the ~d~Kuruma.", 2500);
                    }
                    else if (Game.Player.Character.IsInVehicle(Kuruma))
                    {
                        // The three-line escape conversation starts once, the first tick the
                        // player is in the car outside.
                        if (PickupDialogueStarted == 0)
                        {
                            if (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING)) Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                            Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                            Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, VOPed, "lester");
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_anaa", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_apaa", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_avaa", "lester", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
                            PickupDialogueStarted = 1;
                        }
                        KurumaBlip.Alpha = 0;
                        PickupBlip.Alpha = 255;
                        Screen.ShowSubtitle("Go to the ~y~pickup point.", 2500);
                        // Within 600 m of the pickup point the blip is removed, and the helicopter
                        // and its pilot are spawned, frozen and invincible, about 84 m south of
                        // that point (offsets of −15.2 and −83.0 in x and y).
                        if (Game.Player.Character.Position.DistanceTo(PickupPosition) < 600.0f)
                        {
                            PickupBlip?.Delete();
                            PickupBlip = null;
                            while (Cargobob == null)
                            {
                                Cargobob = World.CreateVehicle(EntityBase.RequestModel(VehicleHash.Cargobob3), new Vector3(-2695.24f, 2381.744f, 25.6f), 350.0f);
                                Script.Wait(0);
                            }
                            Cargobob.IsPositionFrozen = true;
                            Cargobob.IsInvincible = true;
                            // The pilot is created at the helicopter's spot, retried until
                            // non-null, and then put in the driver seat.
                            while (Pilot == null)
                            {
                                Pilot = World.CreatePed(EntityBase.RequestModel(PedHash.EdToh), new Vector3(-2695.24f, 2381.744f, 25.6f), 0.0f);
                                Script.Wait(0);
                            }
                            Pilot.BlockPermanentEvents = true;
                            Pilot.IsInvincible = true;
                            Pilot.SetIntoVehicle(Cargobob, VehicleSeat.Driver);
                            if (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING)) Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                            Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                            // The same speaker ped is registered under a different speaker label
                            // for the pilot's two lines, and stage 7 starts.
                            Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, VOPed, "eddie");
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_bjaa", "eddie", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_bkaa", "eddie", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
                            MissionIndex = 7;
                        }
                    }
                    break;
                case 7:
                    // Stage 7 has the Kuruma picked up by the helicopter. Its blip is created
                    // once, and the sprite is set only when it differs.
                    while (CargobobBlip == null)
                    {
                        CargobobBlip = Cargobob.AddBlip();
                        Script.Wait(0);
                    }
                    if (CargobobBlip.Sprite != BlipSprite.HelicopterAnimated)
                    {
                        CargobobBlip.Sprite = BlipSprite.HelicopterAnimated;
                    }
                    CargobobBlip.Color = BlipColor.BlueDark;
                    CargobobBlip.Name = "Eddie";

                    // The fly task is issued again whenever the pilot's task status for it is not
                    // 1 and the pilot is still in the helicopter, with a fixed destination and
                    // task values.
                    if (Function.Call<int>(Hash.GET_SCRIPT_TASK_STATUS, Pilot, Function.Call<Hash>(Hash.GET_HASH_KEY, "SCRIPT_TASK_HELI_MISSION")) != 1 && Pilot.IsInVehicle(Cargobob))
                    {
                        Function.Call(Hash.TASK_HELI_MISSION, Pilot, Cargobob, 0, 0, -2597.904f, 3002.862f, 30.42033f, 4, 6.0f, 0.0f, 6.147468, 1.0, -1.0, 5.0, 4096);
                    }
                    if (Game.Player.Character.IsInVehicle(Kuruma))
                    {
                        KurumaBlip.Alpha = 0;
                        CargobobBlip.Alpha = 255;
                        Screen.ShowSubtitle("Drive under the ~d~Cargobob.", 2500);
                    }
                    else
                    {
                        KurumaBlip.Alpha = 255;
                        CargobobBlip.Alpha = 0;
                        Screen.ShowSubtitle("Get in the ~d~Kuruma.", 2500);
                    }
                    // The first tick the Kuruma is within 100 m of the frozen helicopter, the
                    // magnet hook drops with the magnet off and the helicopter is unfrozen; as it
                    // is no longer frozen, this runs only once.
                    if (Cargobob.IsPositionFrozen)
                    {
                        if (Kuruma.Position.DistanceTo(Cargobob.Position) < 100)
                        {
                            Cargobob.DropCargobobHook(CargobobHook.Magnet);
                            Function.Call(Hash.SET_CARGOBOB_PICKUP_MAGNET_ACTIVE, Cargobob, false);
                            Cargobob.IsPositionFrozen = false;
                        }
                    }
                    // The target point is 7 m below the helicopter. Within 10 m of it the magnet
                    // turns on and the Kuruma is attached with a vertical offset equal to its
                    // current distance, so a car 4 m from the point gets an offset of 4.0; the
                    // loop then waits until the attach is confirmed.
                    if (Kuruma.Position.DistanceTo(Cargobob.Position - new Vector3(0, 0, 7)) < 10.0f)
                    {
                        Function.Call(Hash.SET_CARGOBOB_PICKUP_MAGNET_ACTIVE, Cargobob, true);
                        Function.Call(Hash.SET_CARGOBOB_PICKUP_MAGNET_ENSURE_PICKUP_ENTITY_UPRIGHT, Cargobob, true);
                        float HeightFix = Kuruma.Position.DistanceTo(Cargobob.Position - new Vector3(0, 0, 7));
                        Function.Call(Hash.ATTACH_VEHICLE_TO_CARGOBOB, Cargobob, Kuruma, -1, 0.0f, 0.0f, HeightFix);
                        while (!Function.Call<bool>(Hash.IS_VEHICLE_ATTACHED_TO_CARGOBOB, Cargobob, Kuruma))
                        {
                            Script.Wait(0);
                        }
                        Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                        Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, VOPed, "eddie");
                        Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "tufin_auaa", "eddie", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                        Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
                        // After the pilot's line, the HUD is hidden and the pass effect runs for a
                        // fixed 6000 ms before the exit cutscene loads with the car and helicopter
                        // registered in it.
                        HudHandler.DisplayHUD = false;
                        HudHandler.DisplayRadar = false;
                        Graphics.PlayAnimPostFX("HeistCelebPass", 0, true);
                        int Timer4 = Game.GameTime + 6000;
                        while (Game.GameTime < Timer4)
                        {
                            Script.Wait(0);
                        }
                        Cutscenes.LoadCutscene("mph_tut_ext");
                        Cutscenes.RegisterEntityForCutscene(Kuruma, "MPH_Car");
                        Cutscenes.RegisterEntityForCutscene(Cargobob, "MPH_Heli");
                        Cargobob.RetractCargobobHook();
                        Cutscenes.StartCutscene();
                        // The wanted level is cleared and the mission settings stopped and nulled,
                        // so the per-tick update at the top of Update is skipped from here on.
                        Game.Player.WantedLevel = 0;
                        GlobalMissionSettings?.StopAndClear();
                        GlobalMissionSettings = null;
                        while (!Game.IsCutsceneActive)
                        {
                            Script.Wait(0);
                        }
                        Graphics.StopAllAnimPostFX();
                        // Timed on the cutscene clock: the screen fades out at 6000 ms and a scene
                        // load starts around a fixed point with a 300 radius, fades back in at
                        // 17000 ms, and the load stops 1000 ms before the cutscene ends.
                        while (Function.Call<int>(Hash.GET_CUTSCENE_TIME) < 6000)
                        {
                            Script.Wait(0);
                        }
                        Screen.FadeOut(800);
                        Function.Call<bool>(Hash.NEW_LOAD_SCENE_START, 730.853f, -957.4375f, 32.16956f, 0.0f, 0.0f, 0.0f, 300.0f, 0);
                        while (Function.Call<int>(Hash.GET_CUTSCENE_TIME) < 17000)
                        {
                            Script.Wait(0);
                        }
                        Screen.FadeIn(800);
                        while (Function.Call<int>(Hash.GET_CUTSCENE_TIME) < Function.Call<int>(Hash.GET_CUTSCENE_TOTAL_DURATION) - 1000)
                        {
                            Script.Wait(0);
                        }
                        Function.Call(Hash.NEW_LOAD_SCENE_STOP);
                        // RP is drawn at random between 9000 and 11000 and passed both to the
                        // progression handler and to the pass screen.
                        int RPEarned = Maths.GetRandomIntInRange(9000, 11000);

                        // The pay is 120000 times the multiplier, truncated after multiplying, so
                        // Easy (0.75) pays 90000.
                        GlobalScriptController.ProgressionHandler.AddBank((int)(120000 * GlobalStats.TheFleecaJobMultiplier));
                        GlobalScriptController.ProgressionHandler.AddRP(RPEarned);
                        HeistScaleform = new HeistCeleb("HEIST", "PASSED");
                        // The cash steps run from 0 to 150000, then from 150000 times the
                        // multiplier down to 120000 times it, then hold at the pay. With a
                        // multiplier of 1.0 the middle step goes 150000 to 120000; with 0.75 it
                        // goes 112500 to 90000.
                        HeistScaleform?.Call(RPEarned, Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 5, 10), GlobalScriptController.ProgressionHandler.PreviousRP, GlobalScriptController.ProgressionHandler.RPStartLimit, GlobalScriptController.ProgressionHandler.RPEndLimit, GlobalScriptController.ProgressionHandler.PlayerLevel, new HeistCelebCashStep(0, 150000, "POTENTIAL TAKE"), new HeistCelebCashStep((int)(150000 * GlobalStats.TheFleecaJobMultiplier), (int)(120000 * GlobalStats.TheFleecaJobMultiplier), "ACTUAL TAKE"), new HeistCelebCashStep((int)(120000 * GlobalStats.TheFleecaJobMultiplier), (int)(120000 * GlobalStats.TheFleecaJobMultiplier), "TOTAL CASH EARNED"));
                        HeistScaleform = null;
                        // Rendering is paused here and resumed in stage 8 once the celebration
                        // cutscene is active, so the save happens behind a frozen
                        // frame.
                        Function.Call(Hash.TOGGLE_PAUSED_RENDERPHASES, 0);

                        // The save file is loaded, two flags in the job's section are set to
                        // false, the profile state is set to 69, and the file is written.
                        ScriptSettings SaveData = ScriptSettings.Load(GlobalStats.SaveDataPath);
                        SaveData.SetValue("TheFleecaJob", "ScopeOut", false);
                        SaveData.SetValue("TheFleecaJob", "Kuruma", false);
                        SaveData.SetValue("Profile", "State", 69);
                        SaveData.Save();
                        // After the fade in and an 800 ms wait, stage 8 runs on the next Update.
                        Screen.FadeIn(800);
                        Script.Wait(800);
                        MissionIndex = 8;
                    }
                    break;
                case 8:
                    // Stage 8 loads the three celebration movies one at a time, waiting for each,
                    // then starts the celebration cutscene and waits until it is active before
                    // resuming rendering.
                    HeistCelebBGScaleform = Function.Call<int>(Hash.REQUEST_SCALEFORM_MOVIE, "HEIST_CELEBRATION_BG");
                    while (!Scaleforms.HasScaleformMovieLoaded(HeistCelebBGScaleform)) Script.Wait(0);
                    HeistCelebFGScaleform = Function.Call<int>(Hash.REQUEST_SCALEFORM_MOVIE, "HEIST_CELEBRATION_FG");
                    while (!Scaleforms.HasScaleformMovieLoaded(HeistCelebFGScaleform)) Script.Wait(0);
                    HeistCelebScaleform = Function.Call<int>(Hash.REQUEST_SCALEFORM_MOVIE, "HEIST_CELEBRATION");
                    while (!Scaleforms.HasScaleformMovieLoaded(HeistCelebScaleform)) Script.Wait(0);
                    Cutscenes.LoadCutscene("mph_fin_cel_bar");
                    Cutscenes.StartCutscene();
                    while (!Game.IsCutsceneActive)
                    {
                        Script.Wait(0);
                    }
                    Function.Call(Hash.TOGGLE_PAUSED_RENDERPHASES, 1);
                    while (Function.Call<int>(Hash.GET_CUTSCENE_TIME) < 6000)
                    {
                        Script.Wait(0);
                    }
                    // The countdown audio bank is released before being requested, and released
                    // again once the wall is finished.
                    Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "HUD_321_GO");
                    Function.Call(Hash.REQUEST_SCRIPT_AUDIO_BANK, "HUD_321_GO");
                    // All three movies get the same calls in the same order: clear the wall,
                    // create it, add the result line, add the background, then show it.
                    Scaleforms.CallFunction(HeistCelebBGScaleform, "CLEANUP", "CELEB_HEIST");
                    Scaleforms.CallFunction(HeistCelebFGScaleform, "CLEANUP", "CELEB_HEIST");
                    Scaleforms.CallFunction(HeistCelebScaleform, "CLEANUP", "CELEB_HEIST");
                    Scaleforms.CallFunction(HeistCelebBGScaleform, "CREATE_STAT_WALL", "CELEB_HEIST", "HUD_COLOUR_HSHARD");
                    Scaleforms.CallFunction(HeistCelebFGScaleform, "CREATE_STAT_WALL", "CELEB_HEIST", "HUD_COLOUR_HSHARD");
                    Scaleforms.CallFunction(HeistCelebScaleform, "CREATE_STAT_WALL", "CELEB_HEIST", "HUD_COLOUR_HSHARD");
                    Scaleforms.CallFunction(HeistCelebBGScaleform, "ADD_MISSION_RESULT_TO_WALL", "CELEB_HEIST", "THE FLEECA JOB", "COMPLETE", "", true, true, true);
                    Scaleforms.CallFunction(HeistCelebFGScaleform, "ADD_MISSION_RESULT_TO_WALL", "CELEB_HEIST", "THE FLEECA JOB", "COMPLETE", "", true, true, true);
                    Scaleforms.CallFunction(HeistCelebScaleform, "ADD_MISSION_RESULT_TO_WALL", "CELEB_HEIST", "THE FLEECA JOB", "COMPLETE", "", true, true, true);
                    Scaleforms.CallFunction(HeistCelebBGScaleform, "ADD_BACKGROUND_TO_WALL", "CELEB_HEIST", 0, 0);
                    Scaleforms.CallFunction(HeistCelebFGScaleform, "ADD_BACKGROUND_TO_WALL", "CELEB_HEIST", 0, 0);
                    Scaleforms.CallFunction(HeistCelebScaleform, "ADD_BACKGROUND_TO_WALL", "CELEB_HEIST", 0, 0);
                    Scaleforms.CallFunction(HeistCelebBGScaleform, "SHOW_STAT_WALL", "CELEB_HEIST");
                    Scaleforms.CallFunction(HeistCelebFGScaleform, "SHOW_STAT_WALL", "CELEB_HEIST");
                    Scaleforms.CallFunction(HeistCelebScaleform, "SHOW_STAT_WALL", "CELEB_HEIST");
                    // For 500 ms the background is drawn masked by the foreground and the main
                    // movie full screen on top; then the pass effect starts and the same drawing
                    // carries on until 800 ms before the cutscene ends.
                    int Timer3 = Game.GameTime + 500;
                    while (Game.GameTime < Timer3)
                    {
                        Function.Call(Hash.DRAW_SCALEFORM_MOVIE_FULLSCREEN_MASKED, HeistCelebBGScaleform, HeistCelebFGScaleform, 255, 255, 255, 255);
                        Function.Call(Hash.DRAW_SCALEFORM_MOVIE_FULLSCREEN, HeistCelebScaleform, 255, 255, 255, 255, 0);
                        Script.Wait(0);
                    }

                    Graphics.PlayAnimPostFX("HeistCelebPass", 0, true);
                    while (Function.Call<int>(Hash.GET_CUTSCENE_TIME) < Function.Call<int>(Hash.GET_CUTSCENE_TOTAL_DURATION) - 800)
                    {
                        Function.Call(Hash.DRAW_SCALEFORM_MOVIE_FULLSCREEN_MASKED, HeistCelebBGScaleform, HeistCelebFGScaleform, 255, 255, 255, 255);
                        Function.Call(Hash.DRAW_SCALEFORM_MOVIE_FULLSCREEN, HeistCelebScaleform, 255, 255, 255, 255, 0);
                        Script.Wait(0);
                    }
                    Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "HUD_321_GO");
                    // The handles are zeroed after disposal so CleanUp does not dispose them
                    // again.
                    Scaleforms.DisposeScaleformMovie(HeistCelebBGScaleform);
                    Scaleforms.DisposeScaleformMovie(HeistCelebFGScaleform);
                    Scaleforms.DisposeScaleformMovie(HeistCelebScaleform);
                    HeistCelebBGScaleform = 0;
                    HeistCelebFGScaleform = 0;
                    HeistCelebScaleform = 0;
                    // The screen fades out, the effects and the cutscene are stopped, and the
                    // screen fades back in before CleanUp releases the rest of the mission.
                    Screen.FadeOut(800);
                    Script.Wait(800);
                    Graphics.StopAllAnimPostFX();
                    Function.Call(Hash.STOP_CUTSCENE_IMMEDIATELY);
                    Script.Wait(800);
                    Screen.FadeIn(800);
                    CleanUp();
                    break;
            }
        }
    }
}
