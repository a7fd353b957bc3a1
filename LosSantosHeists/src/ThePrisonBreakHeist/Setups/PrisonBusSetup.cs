/*
 * Runs a heist setup mission as a per-frame state machine keyed on MissionIndex. State 0 spawns
 * the bus, its driver, an armed escort car and a hidden voice ped. State 1 plays briefing dialogue
 * and starts the convoy while the player approaches and steals the bus. State 2 makes the player
 * clear the wanted level and reach the drop-off, then finishes with a cutscene, a save flag and
 * rewards. DialogueStage and TaskTrigger advance only inside state 1 and are reset by CleanUp,
 * while GameTimer is re-armed in state 0. Destroying the bus in state 1 or 2 shows a failed
 * screen, pays a small reward and goes through CleanUp so the mission starts over.
 */
using LanviTec.Core;
using LanviTec.Entity;
using LanviTec.GameWorld;
using LanviTec.Scaleforms;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using LosSantosHeists.GlobalScripts;
using System.Drawing;
using static LanviTec.Entity.EntityBase;
using static LosSantosHeists.GlobalScripts.GlobalScriptController;
using static LosSantosHeists.GlobalScripts.GlobalStats;

namespace LosSantosHeists.ThePrisonBreakHeist.Setups
{
    public class PrisonBusSetup : MissionBase
    {

        /// <summary>
        /// Mission intro banner. It is built and called once in case 0, and the field is cleared
        /// right after that call.
        /// </summary>
        private MissionStartWall IntroWallScaleform;

        /// <summary>
        /// Pass or fail celebration screen. It is built only at the moment of failure or
        /// completion.
        /// </summary>
        private HeistCeleb SetupScaleform;

        private Vehicle PrisonBus;
        private Vehicle FIBBuffalo;
        /// <summary>
        /// Drives the bus toward BusDestination once the player comes within 300 m.
        /// </summary>
        private Ped BusDriver;
        /// <summary>
        /// Pistol-armed escort driver. It follows the bus and turns on the player when shots are
        /// fired near the bus.
        /// </summary>
        private Ped FIBDriver;
        /// <summary>
        /// Invisible, invincible, collision-free ped attached below the player in case 0. Every
        /// scripted conversation is registered to it, so the voice lines travel with the player.
        /// </summary>
        private Ped VOPed;

        /// <summary>
        /// Visible from spawn. In case 2 it is hidden while the player is in the bus and shown when
        /// they leave it.
        /// </summary>
        private Blip PrisonBusBlip;
        /// <summary>
        /// Starts at alpha 0, so the escort is hidden on the map until the player opens fire near
        /// the bus. It is deleted and nulled once the car is wrecked or its driver dies.
        /// </summary>
        private Blip FIBBuffaloBlip;
        /// <summary>
        /// Created on the first frame of case 2 because null is the signal to create it. CleanUp
        /// nulls it, so a restarted run builds a new one.
        /// </summary>
        private Blip DeliverBlip;

        /// <summary>
        /// World-coordinate spawn points. Both vehicles spawn with heading -85 and each driver is
        /// warped into its seat, so the ped spawn points only matter until that warp.
        /// </summary>
        private Vector3 PrisonBusSpawn = new Vector3(1926.495f, 2603.275f, 45.356f);
        private Vector3 BusDriverSpawn = new Vector3(1913.261f, 2600.698f, 45.94f);
        /// <summary>
        /// Target of the bus driver's drive task. It is separate from DropOffLocation, which is
        /// where the player must deliver the bus.
        /// </summary>
        private Vector3 BusDestination = new Vector3(-1778.035f, 2703.8115f, 4.9504f);
        /// <summary>
        /// Delivery point. Its marker is drawn within 200 m, and the mission completes when the bus
        /// is under 5 m from it.
        /// </summary>
        private Vector3 DropOffLocation = new Vector3(2056.1855f, 3179.8015f, 44.1888f);
        private Vector3 FIBBuffaloSpawn = new Vector3(1912.377f, 2601.376f, 44.887f);
        private Vector3 FIBDriverSpawn = new Vector3(1928.265f, 2603.597f, 48.387f);

        /// <summary>
        /// Records the last conversation started: 1 opening call, 2 follow-up, 3 briefing near the
        /// bus, 5 and 6 the later calls. Together with the current line index it also selects the
        /// subtitle text.
        /// </summary>
        private int DialogueStage;
        /// <summary>
        /// Convoy state: 0 parked, 1 bus and escort driving, 2 escort alerted. Each step is taken
        /// once per run.
        /// </summary>
        private int TaskTrigger;

        /// <summary>
        /// Deadline in Game.GameTime milliseconds for the next timed dialogue step.
        /// </summary>
        private int GameTimer;

        /// <summary>
        /// Tears the mission down. Base cleanup runs first, then mission settings, scaleforms,
        /// counters, spawned entities and blips. Every reference is null-checked before use and
        /// nulled afterwards, so this can run at any stage, even before case 0 has spawned
        /// anything.
        /// </summary>
        public override void CleanUp()
        {
            base.CleanUp();
            GlobalMissionSettings?.StopAndClear();
            GlobalMissionSettings = null;
            IntroWallScaleform?.DeleteScaleforms();
            IntroWallScaleform = null;
            SetupScaleform?.DeleteScaleforms();
            SetupScaleform = null;
            // Resetting the counters lets a restarted run replay the dialogue and the convoy start
            // from the beginning. GameTimer is left as is because case 0 sets it again.
            TaskTrigger = 0;
            DialogueStage = 0;
            // Each entity is deleted, marked as no longer needed and then nulled, so later
            // null-conditional calls skip it.
            PrisonBus?.Delete();
            PrisonBus?.MarkAsNoLongerNeeded();
            PrisonBus = null;
            FIBBuffalo?.Delete();
            FIBBuffalo?.MarkAsNoLongerNeeded();
            FIBBuffalo = null;
            BusDriver?.Delete();
            BusDriver?.MarkAsNoLongerNeeded();
            BusDriver = null;
            FIBDriver?.Delete();
            FIBDriver?.MarkAsNoLongerNeeded();
            FIBDriver = null;
            VOPed?.Delete();
            VOPed?.MarkAsNoLongerNeeded();
            VOPed = null;
            PrisonBusBlip?.Delete();
            PrisonBusBlip = null;
            FIBBuffaloBlip?.Delete();
            FIBBuffaloBlip = null;
            DeliverBlip?.Delete();
            DeliverBlip = null;
        }

        /// <summary>
        /// Advances the mission by one step per call. The failure check runs before the switch, so
        /// a destroyed bus is caught in either active state. The switch then runs in the same call
        /// with whatever MissionIndex CleanUp has left.
        /// </summary>
        public override void Update()
        {
            // Only states 1 and 2 have a bus to check. At 0 it is not spawned yet, and at -1 it
            // has already been removed.
            if (MissionIndex == 1 || MissionIndex == 2)
            {
                if (PrisonBus.IsConsideredDestroyed)
                {

                    // Keeps the player invincible while the fail screen is set up and the mission
                    // is torn down. It is switched off again right after CleanUp.
                    Game.Player.Character.IsInvincible = true;

                    // Fail payout is cash 500 to 1000 and RP 300 to 600 with no medals, far below
                    // the 8000 to 15000 cash of a pass.
                    var CashReward = Maths.GetRandomIntInRange(500, 1000);
                    var RPReward = Maths.GetRandomIntInRange(300, 600);
                    var MedalReward = 0;

                    SetupScaleform = new HeistCeleb("SETUP", "FAILED");
                    // The progression handler's RP values and level are read here, before AddBank
                    // and AddRP run below.
                    SetupScaleform?.Call(RPReward, MedalReward, GlobalScriptController.ProgressionHandler.PreviousRP, GlobalScriptController.ProgressionHandler.RPStartLimit, GlobalScriptController.ProgressionHandler.RPEndLimit, GlobalScriptController.ProgressionHandler.PlayerLevel,
                        new HeistCelebCashStep(0, CashReward, "TOTAL CASH EARNED"));
                    SetupScaleform = null;

                    // Cash and RP are credited even when the setup fails.
                    GlobalScriptController.ProgressionHandler.AddBank(CashReward);
                    GlobalScriptController.ProgressionHandler.AddRP(RPReward);

                    CleanUp();
                    Game.Player.Character.IsInvincible = false;

                    // CleanUp has set the index back to 0 and cleared CurrentMission; making this
                    // the current mission again lets case 0 respawn the bus and escort, which
                    // restarts the mission.
                    MissionController.CurrentMission = this;
                }
            }

            switch (MissionIndex)
            {
                // Runs for a single call. It spawns everything and then moves to state 1.
                case 0:

                    // The Mission object keeps the current time of day and weather, and its music
                    // events are triggered straight away.
                    GlobalMissionSettings = new Mission(5, "Prison Break - Bus", World.CurrentTimeOfDay, World.Weather, false, 1f, 1f);
                    GlobalMissionSettings.TriggerMusicEvent("MP_MC_START_HEIST_PREP_NEW");
                    GlobalMissionSettings.TriggerMusicEvent("MP_MC_SUSPENSE_HPREP");

                    // Clears any earlier wanted level, so the only one in play is the three stars
                    // set when the bus is taken.
                    Game.Player.WantedLevel = 0;

                    IntroWallScaleform = new MissionStartWall();
                    IntroWallScaleform.Call("Prison Break - Bus", "FMMC_RSTAR_HP", "HUD_COLOUR_HSHARD", MissionStartWall.TextureID.SHARD_TEXTURE);
                    IntroWallScaleform = null;

                    PrisonBus = World.CreateVehicle(EntityBase.RequestModel(GTA.VehicleHash.PBus), PrisonBusSpawn, -85f);

                    BusDriver = World.CreatePed(EntityBase.RequestModel("s_m_m_ciasec_01"), BusDriverSpawn, 0f);
                    BusDriver.SetIntoVehicle(PrisonBus, VehicleSeat.Driver);

                    FIBBuffalo = World.CreateVehicle(EntityBase.RequestModel(GTA.VehicleHash.FBI), FIBBuffaloSpawn, -85f);

                    FIBDriver = World.CreatePed(EntityBase.RequestModel("s_m_m_prisguard_01"), FIBDriverSpawn, 0f);
                    // BlockPermanentEvents keeps the escort on its scripted tasks. The pistol is
                    // given and selected now so FightAgainst has a weapon later.
                    FIBDriver.BlockPermanentEvents = true;
                    FIBDriver.Weapons.Give(WeaponHash.Pistol, 1000, true, true);
                    FIBDriver.Weapons.Select(WeaponHash.Pistol);
                    FIBDriver.SetIntoVehicle(FIBBuffalo, VehicleSeat.Driver);

                    FIBBuffaloBlip = FIBBuffalo.AddBlip();
                    FIBBuffaloBlip.Sprite = BlipSprite.Enemy;
                    FIBBuffaloBlip.Color = BlipColor.Red;
                    FIBBuffaloBlip.Name = "Enemy";
                    // Alpha 0 keeps the escort blip hidden until TaskTrigger reaches 2.
                    FIBBuffaloBlip.Alpha = 0;

                    PrisonBusBlip = PrisonBus.AddBlip();
                    PrisonBusBlip.Sprite = BlipSprite.Standard;
                    PrisonBusBlip.Color = BlipColor.BlueDark;
                    PrisonBusBlip.Name = "Prison Bus";

                    // The conversation natives need a ped to speak the lines. This one spawns at
                    // the player and rides 2 m below them with collision off, so it stays with the
                    // player and out of sight.
                    VOPed = World.CreatePed(PedHash.FreemodeMale01, Game.Player.Character.Position, 0f);
                    VOPed.IsInvincible = true;
                    VOPed.IsVisible = false;
                    VOPed.IsCollisionEnabled = false;
                    VOPed.IsPainAudioEnabled = false;
                    VOPed.BlockPermanentEvents = true;
                    VOPed.AttachTo(Game.Player.Character, new Vector3(0f, 0f, -2f));

                    // The first dialogue waits 10 s. For example, if GameTime is 50000 here, stage
                    // 0 fires on the first frame after 60000.
                    GameTimer = Game.GameTime + 10000;

                    MissionIndex = 1;
                    break;
                case 1:

                    // With the subtitle preference off, only the objective text is shown. With it
                    // on, the current conversation line picks the subtitle, and -1 falls back to
                    // the objective.
                    if (!Function.Call<bool>(Hash.IS_SUBTITLE_PREFERENCE_SWITCHED_ON))
                    {
                        Screen.ShowSubtitle("Steal the ~d~Prison Bus.", 2500);
                    }
                    else
                    {
                        var Conversation = Function.Call<int>(Hash.GET_CURRENT_SCRIPTED_CONVERSATION_LINE);

                        switch (Conversation)
                        {
                            case -1:
                                Screen.ShowSubtitle("Steal the ~d~Prison Bus.", 2500);
                                break;

                            case 0:
                                if (DialogueStage == 1)
                                {
                                    Screen.ShowSubtitle("Okay, it's time to catch the bus. You can have that.", 2500);
                                }
                                else if (DialogueStage == 2)
                                {
                                    Screen.ShowSubtitle("I know what you're thinking. You're thinking it'd be easier to take an old school bus, paint it,", 2500);
                                }
                                else if (DialogueStage == 3)
                                {
                                    Screen.ShowSubtitle("The prison bus is set to move.", 2500);
                                }
                                else if (DialogueStage == 5)
                                {
                                    Screen.ShowSubtitle("Okay. Looks like things are heating up.", 2500);
                                }
                                else if (DialogueStage == 6)
                                {
                                    Screen.ShowSubtitle("The locals are watching the roads. Take the bus onto the dirt and you'll have more chances of losing 'em.", 2500);
                                }
                                break;

                            case 1:
                                if (DialogueStage == 1)
                                {
                                    Screen.ShowSubtitle("It's on the road from the prison to Paleto, and I'm here if you need me.", 2500);
                                }
                                else if (DialogueStage == 2)
                                {
                                    Screen.ShowSubtitle("bar the windows, and make it smell like blood, bowels, and your brother's high school tube sock.", 2500);
                                }
                                else if (DialogueStage == 3)
                                {
                                    Screen.ShowSubtitle("They're holding a grade X inmate classed national security risk.", 2500);
                                }
                                else if (DialogueStage == 5)
                                {
                                    Screen.ShowSubtitle("You'll need to lose the police attention before you come anywhere near us again.", 2500);
                                }
                                break;
                            case 2:
                                if (DialogueStage == 2)
                                {
                                    Screen.ShowSubtitle("Sure, we could do that, but it'd cost money. And this is costing us...", 2500);
                                }
                                else if (DialogueStage == 3)
                                {
                                    Screen.ShowSubtitle("The bad news is that means there's an armed security detail.", 2500);
                                }
                                break;
                            case 3:
                                if (DialogueStage == 2)
                                {
                                    Screen.ShowSubtitle("is costing Rashkovsky enough already.", 2500);
                                }
                                else if (DialogueStage == 3)
                                {
                                    Screen.ShowSubtitle("The good news is, the authorities will think we're trying to break him out", 2500);
                                }
                                break;
                            case 4:
                                if (DialogueStage == 2)
                                {
                                    Screen.ShowSubtitle("So you're hitting the transport, and you're not second guessing us again.", 2500);
                                }
                                else if (DialogueStage == 3)
                                {
                                    Screen.ShowSubtitle("and they'll be distracted from what's really going on. You read me?", 2500);
                                }
                                break;

                            case 5:
                                if (DialogueStage == 3)
                                {
                                    Screen.ShowSubtitle("Okay, so we need the bus intact.", 2500);
                                }
                                break;

                            case 6:
                                if (DialogueStage == 3)
                                {
                                    Screen.ShowSubtitle("Cleanest way to do that would be neutralising the driver, just so you know.", 2500);
                                }
                                break;
                        }
                    }

                    // Each case starts its conversation once its condition holds, then bumps the
                    // stage so the same conversation does not start again next frame.
                    switch (DialogueStage)
                    {
                        case 0:
                            // Stage 0 waits for the 10 s deadline from case 0, starts the two-line
                            // opening call and arms a 20 s deadline.
                            if (Game.GameTime > GameTimer)
                            {
                                Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                                Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, VOPed, "agent14");
                                Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "pbb_aaad", "agent14", 1, 1, 1, 1, 1, 0, 0, 1, 1, 1);
                                Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "pbb_aaae", "agent14", 1, 1, 1, 1, 1, 0, 0, 1, 1, 1);
                                Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
                                GameTimer = Game.GameTime + 20000;
                                DialogueStage = 1;
                            }
                            break;

                        case 1:
                            // Stage 1 starts the follow-up once that 20 s passes, without checking
                            // whether the opening call is still playing. No new deadline is set
                            // because stage 2 is triggered by distance.
                            if (Game.GameTime > GameTimer)
                            {
                                Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                                Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, VOPed, "agent14");
                                Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "pbb_akaa", "agent14", 1, 1, 1, 1, 1, 0, 0, 1, 1, 1);
                                Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "pbb_akab", "agent14", 1, 1, 1, 1, 1, 0, 0, 1, 1, 1);
                                Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "pbb_akac", "agent14", 1, 1, 1, 1, 1, 0, 0, 1, 1, 1);
                                Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "pbb_akad", "agent14", 1, 1, 1, 1, 1, 0, 0, 1, 1, 1);
                                Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "pbb_akae", "agent14", 1, 1, 1, 1, 1, 0, 0, 1, 1, 1);
                                Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
                                DialogueStage = 2;
                            }
                            break;

                        case 2:
                            // Stage 2 fires when the player gets within 300 m of the bus. Any
                            // conversation still playing is stopped first so the seven-line
                            // briefing starts at once.
                            if (Game.Player.Character.Position.DistanceTo(PrisonBus.Position) < 300f)
                            {
                                if (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING))
                                {
                                    Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                                }

                                Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                                Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, VOPed, "agent14");
                                Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "pbb_abaa", "agent14", 1, 1, 1, 1, 1, 0, 0, 1, 1, 1);
                                Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "pbb_abac", "agent14", 1, 1, 1, 1, 1, 0, 0, 1, 1, 1);
                                Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "pbb_abad", "agent14", 1, 1, 1, 1, 1, 0, 0, 1, 1, 1);
                                Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "pbb_abab", "agent14", 1, 1, 1, 1, 1, 0, 0, 1, 1, 1);
                                Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "pbb_abae", "agent14", 1, 1, 1, 1, 1, 0, 0, 1, 1, 1);
                                Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "pbb_abaf", "agent14", 1, 1, 1, 1, 1, 0, 0, 1, 1, 1);
                                Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "pbb_abag", "agent14", 1, 1, 1, 1, 1, 0, 0, 1, 1, 1);
                                Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
                                DialogueStage = 3;
                            }
                            break;

                        // At stage 4, boarding the bus cuts any ongoing line, starts a two-line
                        // call and arms a 10 s deadline for stage 5.
                        case 4:
                            if (Game.Player.Character.IsInVehicle(PrisonBus))
                            {
                                if (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING))
                                {
                                    Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                                }

                                Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                                Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, VOPed, "agent14");
                                Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "pbb_ahaa", "agent14", 1, 1, 1, 1, 1, 0, 0, 1, 1, 1);
                                Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "pbb_ahab", "agent14", 1, 1, 1, 1, 1, 0, 0, 1, 1, 1);
                                Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
                                GameTimer = Game.GameTime + 10000;
                                DialogueStage = 5;
                            }
                            break;

                        case 5:
                            // Stage 5 plays one line after the 10 s deadline. Stage 6 has no case,
                            // so the dialogue stops there.
                            if (Game.GameTime > GameTimer)
                            {
                                Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                                Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, VOPed, "agent14");
                                Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "pbb_aeaa", "agent14", 1, 1, 1, 1, 1, 0, 0, 1, 1, 1);
                                Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
                                DialogueStage = 6;
                            }
                            break;
                    }

                    // The convoy stays parked until the player is within 300 m. Then the bus
                    // drives to BusDestination at cruise speed 10, stopping at traffic lights, and
                    // the escort is told to follow it.
                    if (TaskTrigger == 0)
                    {
                        if (Game.Player.Character.Position.DistanceTo(PrisonBus.Position) < 300f)
                        {
                            BusDriver.Task.StartVehicleMission(PrisonBus, BusDestination, VehicleMissionType.GoTo, 10f, VehicleDrivingFlags.StopAtTrafficLights, 20f, 10f);
                            FIBDriver.Task.VehicleFollow(FIBBuffalo, PrisonBus, 50f, VehicleDrivingFlags.StopAtTrafficLights, 20);
                            TaskTrigger = 1;
                        }
                    }

                    // Shooting within 100 m of the started convoy alerts the escort once: action
                    // music plays, the hidden blip shows, sirens go on and the driver fights the
                    // player. AlwaysKeepTask keeps the driver on that fight task. Shots fired
                    // further away are ignored.
                    if (TaskTrigger == 1 && Game.Player.Character.IsShooting)
                    {
                        if (Game.Player.Character.Position.DistanceTo(PrisonBus.Position) < 100f)
                        {
                            GlobalMissionSettings.TriggerMusicEvent("MP_MC_ACTION_HPREP");

                            // Each part is skipped if the car is already wrecked or the driver is
                            // already dead.
                            if (!FIBBuffalo.IsConsideredDestroyed)
                            {
                                FIBBuffaloBlip.Alpha = 255;
                                FIBBuffalo.IsSirenSilent = false;
                                FIBBuffalo.IsSirenActive = true;
                            }

                            if (FIBDriver.IsAlive)
                            {
                                FIBDriver.Task.FightAgainst(Game.Player.Character);
                                FIBDriver.AlwaysKeepTask = true;
                            }

                            TaskTrigger = 2;
                        }
                    }

                    // && binds tighter than ||, so this reads as (car wrecked or driver dead) with
                    // a blip still present. The null check makes the removal happen only once.
                    if (FIBBuffalo.IsConsideredDestroyed && FIBBuffaloBlip != null
                        || !FIBDriver.IsAlive && FIBBuffaloBlip != null)
                    {
                        FIBBuffaloBlip?.Delete();
                        FIBBuffaloBlip = null;
                    }

                    // Boarding the bus sets three stars and moves to delivery. Because case 1
                    // stops running, any dialogue or convoy step not yet reached is left where it
                    // stopped.
                    if (Game.Player.Character.IsInVehicle(PrisonBus))
                    {
                        Game.Player.WantedLevel = 3;

                        MissionIndex = 2;
                    }
                    break;
                case 2:
                    // DeliverBlip is null only on the first frame of state 2 after a start or
                    // restart. The loop retries once per frame until a blip exists.
                    while (DeliverBlip == null)
                    {
                        DeliverBlip = World.CreateBlip(DropOffLocation);
                        Script.Wait(0);
                    }

                    // Sprite and colour are reapplied every frame.
                    DeliverBlip.Sprite = BlipSprite.Standard;
                    DeliverBlip.Color = BlipColor.Yellow;

                    // The branches are checked in order: in the bus with a wanted level hides both
                    // blips and the route, out of the bus at any wanted level shows the bus blip,
                    // and in the bus with no wanted level shows the drop-off route. The ShowRoute
                    // checks write the property only when it would change.
                    if (Game.Player.WantedLevel != 0 && Game.Player.Character.IsInVehicle(PrisonBus))
                    {
                        DeliverBlip.Alpha = 0;
                        if (DeliverBlip.ShowRoute) { DeliverBlip.ShowRoute = false; }

                        PrisonBusBlip.Alpha = 0;

                        Screen.ShowSubtitle("Lose the Cops.", 2500);
                    }
                    else if (!Game.Player.Character.IsInVehicle(PrisonBus))
                    {
                        DeliverBlip.Alpha = 0;
                        if (DeliverBlip.ShowRoute) { DeliverBlip.ShowRoute = false; }

                        PrisonBusBlip.Alpha = 255;

                        Screen.ShowSubtitle("Enter the ~d~prison bus.", 2500);
                    }
                    else
                    {
                        DeliverBlip.Alpha = 255;
                        if (!DeliverBlip.ShowRoute) { DeliverBlip.ShowRoute = true; }

                        PrisonBusBlip.Alpha = 0;

                        Screen.ShowSubtitle("Deliver the ~d~prison bus ~w~to the ~y~drop off.", 2500);

                        // The marker appears within 200 m. Completion requires the bus itself, not
                        // the player, to be under 5 m from the drop-off while the player is inside
                        // it with no wanted level.
                        if (PrisonBus.Position.DistanceTo(DropOffLocation) <= 200f)
                        {
                            World.DrawMarker(MarkerType.VerticalCylinder, DropOffLocation, Vector3.Zero, Vector3.Zero, new Vector3(0.5f, 0.5f, 0.7f), Color.FromArgb(189, 156, 9));

                            if (PrisonBus.Position.DistanceTo(DropOffLocation) < 5f)
                            {
                                // Mission settings are stopped and help messages cleared before
                                // the cutscene starts.
                                GlobalMissionSettings?.StopAndClear();
                                GlobalMissionSettings = null;
                                Function.Call(Hash.CLEAR_ALL_HELP_MESSAGES);

                                // After the bus is halted, the HUD and radar are hidden for 3 s.
                                // HIDE_HUD_AND_RADAR_THIS_FRAME must be repeated every frame, so
                                // the loop blocks the rest of Update but yields each frame with
                                // Script.Wait(0).
                                PrisonBus.BringToHalt(3f);

                                int timer = Game.GameTime + 3000;

                                while (Game.GameTime < timer)
                                {
                                    Function.Call(Hash.HIDE_HUD_AND_RADAR_THIS_FRAME);
                                    Script.Wait(0);
                                }

                                Cutscenes.LoadCutscene("mph_pri_bus_ext");
                                // Registering the bus under the handle BUS ties this vehicle into
                                // the cutscene.
                                Cutscenes.RegisterEntityForCutscene(PrisonBus, "BUS");
                                Cutscenes.StartCutscene();

                                // Waits first for the cutscene to become active, then until 500 ms
                                // before its end. The outcome is processed during that last half
                                // second.
                                while (!Game.IsCutsceneActive)
                                {
                                    Script.Wait(0);
                                }

                                while (Function.Call<int>(Hash.GET_CUTSCENE_TIME) < Function.Call<int>(Hash.GET_CUTSCENE_TOTAL_DURATION) - 500)
                                {
                                    Script.Wait(0);
                                }

                                // ThePrisonBreak/BusSetup is set to true in the save file before
                                // rewards and cleanup.
                                GTA.ScriptSettings save = GTA.ScriptSettings.Load(GlobalStats.SaveDataPath);

                                save.SetValue("ThePrisonBreak", "BusSetup", true);

                                save.Save();

                                // Pass payout is cash 8000 to 15000, RP 5000 to 6000 and 10 to 15
                                // medals.
                                var CashReward = Maths.GetRandomIntInRange(8000, 15000);
                                var RPReward = Maths.GetRandomIntInRange(5000, 6000);
                                var MedalReward = Maths.GetRandomIntInRange(10, 15);

                                SetupScaleform = new HeistCeleb("SETUP", "PASSED");
                                SetupScaleform?.Call(RPReward, MedalReward, GlobalScriptController.ProgressionHandler.PreviousRP, GlobalScriptController.ProgressionHandler.RPStartLimit, GlobalScriptController.ProgressionHandler.RPEndLimit, GlobalScriptController.ProgressionHandler.PlayerLevel,
                                    new HeistCelebCashStep(0, CashReward, "TOTAL CASH EARNED"));
                                SetupScaleform = null;

                                GlobalScriptController.ProgressionHandler.AddBank(CashReward);
                                GlobalScriptController.ProgressionHandler.AddRP(RPReward);

                                CleanUp();

                                // After CleanUp, -1 matches no case and fails the destroyed-bus
                                // check, so further Update calls do nothing.
                                MissionIndex = -1;
                            }
                        }
                    }
                    break;
            }
        }
    }
}
