/*
 * Runs the Avisa prep mission as a per-frame state machine driven by MissionIndex, with its
 * entities and blips held in fields. Stage 0 spawns a frozen barge, three valve objects with
 * hidden blips, the Avisa and five patrolling guards, then turns on snow and plays an intro line.
 * The player then reaches the barge, turns all three valves and waits while the barge sinks. After
 * that the Avisa must be stolen and driven to a delivery point, with an optional trip skip on the
 * way. Delivery saves progress 2 for TheGoochEnterprises and calls CleanUp, which deletes whatever
 * the stages left behind.
 */
using LanviTec.Anims;
using LanviTec.Core;
using LanviTec.Entity;
using LanviTec.GameWorld;
using LanviTec.Scaleforms;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using LosSantosHeists.GlobalScripts;
using LosSantosHeists.Xmas;
using System.Collections.Generic;
using System.Linq;

namespace LosSantosHeists.TheYetiRaid.Setups
{
    public class SetupAvisa : MissionBase
    {
        /// <summary>
        /// Spawn point and target of the barge. Stage 1 measures the player's distance to this
        /// point, and stage 3 clamps the sunken barge to its X and Y.
        /// </summary>
        private Vector3 bargePosition = new Vector3(-2832.32f, -2227.8f, 0.62f);
        private Vector3 deliverAvisaPosition = new Vector3(-1223.83f, -947.353f, -0f);
        /// <summary>
        /// Valve positions and valveHeadings line up by index. Both hold three entries, matching
        /// the fixed loop bound of 3 used wherever ValveTurns is built or disposed.
        /// </summary>
        private Vector3[] valvePositions = new Vector3[]
        {
            new Vector3(-2809.145f, -2231.301f, 2.35f),
            new Vector3(-2812.4f, -2216.581f, 2.35f),
            new Vector3(-2835.53f, -2235.921f, 2.35f)
        };
        private float[] valveHeadings = new float[]
        {
            -170f,
            10f,
            -170f
        };
        private float bargeHeading = 10.25f;
        private MidsizedShard MidsizedShard;
        private Blip GoToBargeBlip;
        private Blip AvisaBlip;
        private Blip DeliverAvisaBlip;
        private Vehicle Avisa;
        private Prop Barge;
        private ValveTurn[] ValveTurns;
        private EnemyPed[] _peds;
        private EnemyPool _pool;
        /// <summary>
        /// Sub-state of the trip skip in stage 4: 0 offers the skip, 1 runs it, and 2 (the default
        /// branch) means it has already been used.
        /// </summary>
        private int fastTravelIndex;
        private int fastTravelTimer;
        /// <summary>
        /// Calls the base cleanup first, then disposes or deletes every field and sets it to null,
        /// so calling this again or from any stage is harmless. The valve loop assumes exactly
        /// three entries whenever the array is non-null. Stage 2 sets ValveTurns to null after
        /// disposing the valves, so this loop is skipped after that point.
        /// </summary>
        public override void CleanUp()
        {
            base.CleanUp();
            MidsizedShard?.Dispose();
            MidsizedShard = null;
            GoToBargeBlip?.Delete();
            GoToBargeBlip = null;
            AvisaBlip?.Delete();
            AvisaBlip = null;
            DeliverAvisaBlip?.Delete();
            DeliverAvisaBlip = null;
            Avisa?.Delete();
            Avisa?.MarkAsNoLongerNeeded();
            Avisa = null;

            Barge?.Delete();
            Barge?.MarkAsNoLongerNeeded();
            Barge = null;

            // The null-conditional comparison gives false when ValveTurns is null, so the loop
            // only runs while the valves still exist.
            if (ValveTurns?.Length > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    ValveTurns[i].Dispose();
                }
            }
            ValveTurns = null;
            _pool?.Clear();
            _pool = null;
            _peds = null;

            // Resets the skip state, so a later run of the mission offers the trip skip again.
            fastTravelIndex = 0;
            fastTravelTimer = 0;
        }
        public override void Update()
        {
            base.Update();
            _pool?.Update(); // Use at the beginning to account for damage tasks when peds have been targeted.
            switch (MissionIndex)
            {
                default:
                    break;
                case 0:
                    // Stage 0 does all spawning in a single frame and then moves straight to stage
                    // 1.
                    GlobalMissionSettings = new Mission(0, "The Yeti Raid - Avisa", 1.0f, 1.0f);
                    GlobalMissionSettings?.TriggerMusicEvent("MP_MC_242_START_MUSIC_STA");
                    GlobalMissionSettings?.TriggerMusicEvent("MP_MC_242_SUSPENSE");

                    // Sets persistent snow weather and turns on XmasSnow.Enabled, which makes the
                    // global XmasSnow script reduce the grip of the player's vehicle every tick.
                    XmasSnow.Setup();

                    this.Barge = World.CreatePropNoOffset(LanviTec.Entity.EntityBase.RequestModel("m23_1_prop_m31_barge_01"), this.bargePosition, false);
                    this.Barge.Heading = this.bargeHeading;
                    // The barge is frozen so physics cannot move it. Stage 3 lowers it only by
                    // setting its position directly.
                    this.Barge.IsPositionFrozen = true;

                    this.ValveTurns = new ValveTurn[3];
                    for (int i = 0; i < 3; i++)
                    {
                        // Packs each valve's position and heading into one Vector4, with the
                        // heading in W.
                        ValveTurns[i] = new ValveTurn(new Vector4(this.valvePositions[i].X, this.valvePositions[i].Y, this.valvePositions[i].Z, this.valveHeadings[i]));
                        this.ValveTurns[i].Create();
                        // Valve blips start fully transparent and are only shown once the player
                        // comes within 100 units of the barge.
                        this.ValveTurns[i].Blip.Alpha = 0;
                    }
                    this.Avisa = World.CreateVehicle(LanviTec.Entity.EntityBase.RequestModel("avisa"), new Vector3(-2826.462f, -2227.762f, 6.454f), 0f);
                    this._peds = new EnemyPed[]
                    {
                        new EnemyPed("S_M_M_SubCrew_01", new Vector3(-2832.742f, -2223.973f, 3.571f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol),
                        new EnemyPed("S_M_M_SubCrew_01", new Vector3(-2814.519f, -2223.296f, 3.571f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol),
                        new EnemyPed("S_M_M_SubCrew_01", new Vector3(-2821.57f, -2228.712f, 3.571f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol),
                        new EnemyPed("S_M_M_SubCrew_01", new Vector3(-2839.32f, -2234.286f, 3.571f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol),
                        new EnemyPed("S_M_M_SubCrew_01", new Vector3(-2845.034f, -2223.654f, 3.569f), 0f, 7f, 7f, 7f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol)
                    };
                    _pool = new EnemyPool();
                    _pool?.AddRange(_peds);
                    // Evaluates to false when _pool is null, so the scenario loop is skipped
                    // instead of throwing.
                    if (_pool?.ToList()?.Count > 0)
                    {
                        foreach (var ped in _pool.ToList())
                        {
                            // Starts the guard patrol scenario on each pooled ped, passing -1 as
                            // the time argument.
                            Function.Call(Hash.TASK_START_SCENARIO_IN_PLACE, ped.Handle, "WORLD_HUMAN_GUARD_PATROL", -1, false);
                        }
                    }

                    this.MidsizedShard = new MidsizedShard();
                    this.MidsizedShard?.ShardIn("PREP WORK: AVISA", "Steal an Avisa for the Raid Finale.", 2, 0.5f, 1);
                    // Only the reference is dropped here, so CleanUp later finds null and has
                    // nothing of this shard to dispose.
                    this.MidsizedShard = null;

                    // Stops any conversation already playing, builds a new one with the player as
                    // speaker 0 under the given voice, queues two lines and starts it.
                    Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                    Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                    Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, Game.Player.Character, "lsh24josh");
                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "yrav_aaaa", "lsh24josh", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "yrav_aaab", "lsh24josh", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                    Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);

                    MissionIndex = 1;
                    break;
                case 1:
                    // The barge blip is created on one frame and only styled and range-checked
                    // from the next frame on, so the 100-unit check starts one frame after stage 1
                    // begins.
                    if (GoToBargeBlip == null)
                    {
                        GoToBargeBlip = World.CreateBlip(bargePosition);
                    }
                    else
                    {
                        GoToBargeBlip.Sprite = BlipSprite.Standard;
                        GoToBargeBlip.Color = BlipColor.Yellow;
                        ShowSubtitle("Go to the ~y~barge.", 2500);
                        if (Game.Player.Character.Position.DistanceTo(bargePosition) < 100f)
                        {
                            GoToBargeBlip?.Delete();
                            GoToBargeBlip = null;

                            if (ValveTurns?.Length > 0)
                            {
                                for (int i = 0; i < 3; i++)
                                {
                                    HudHandler.FlashMinimap();
                                    ValveTurns[i].Blip.Alpha = 255;
                                    ValveTurns[i].Blip.IsFlashing = true;
                                    ValveTurns[i].Blip.FlashTimeLeft = 5000;
                                }
                                // The stage only advances inside the ValveTurns check, so if the
                                // valves were missing the mission would stay in stage 1 after its
                                // blip is gone.
                                MissionIndex = 2;
                            }
                        }
                    }
                    break;
                case 2:
                    ShowSubtitle("Turn all the ~g~oil head valves.", 2500);
                    if (ValveTurns?.Length > 0)
                    {
                        foreach (ValveTurn p in this.ValveTurns)
                        {
                            // Each valve is updated every frame until its HasBeenTurned becomes
                            // true.
                            p.Update();
                        }

                        if (ValveTurns.All(p => p.HasBeenTurned))
                        {
                            foreach (var p in this.ValveTurns)
                            {
                                World.AddExplosion(p.PositionAndHeading.Position, ExplosionType.Steam, 2f, 5f, null, true);
                            }
                            // Blocks Update for 6 seconds while the steam plays. The subtitle is
                            // redrawn every frame and Wait(0) yields, but _pool.Update and the
                            // other stages do not run during this time.
                            var time1 = Game.GameTime + 6000;
                            while (Game.GameTime < time1)
                            {
                                ShowSubtitle("Wait for the oil head valves to break.", 2500);
                                Script.Wait(0);
                            }
                            foreach (var p in this.ValveTurns)
                            {
                                p?.Dispose();
                            }
                            this.ValveTurns = null;
                            // Once the valves break, the guards are cleared and the pool is
                            // dropped, so the _pool?.Update at the top of Update does nothing from
                            // here on.
                            if (_pool?.Count > 0)
                            {
                                _pool?.Clear();
                            }
                            _pool = null;
                            _peds = null;

                            this.Avisa.HasGravity = true;
                            this.GlobalMissionSettings?.TriggerMusicEvent("MP_MC_242_ACTION");
                            MissionIndex = 3;
                        }
                    }
                    break;
                case 3:
                    ShowSubtitle("Wait for the barge to sink.", 2500);
                    // Lowers the barge 0.002 units each frame. Starting at Z 0.62, it passes -10
                    // after about 5310 frames, roughly 88 seconds at 60 fps. It is then clamped to
                    // exactly -10.
                    this.Barge.Position -= new Vector3(0f, 0f, 0.002f);
                    if (Barge.Position.Z < -10f)
                    {
                        this.Barge.Position = new Vector3(this.bargePosition.X, this.bargePosition.Y, -10f);
                        MissionIndex = 4;
                    }
                    break;
                case 4:
                    // Stage 4 builds its blips over two frames: the Avisa blip on the first, then
                    // the delivery blip, and only after that does the player-in-vehicle logic run.
                    if (AvisaBlip == null)
                    {
                        AvisaBlip = this.Avisa.AddBlip();
                    }
                    else
                    {
                        AvisaBlip.Sprite = BlipSprite.Minisub;
                        AvisaBlip.Color = BlipColor.Blue;
                        if (DeliverAvisaBlip == null)
                        {
                            DeliverAvisaBlip = World.CreateBlip(deliverAvisaPosition);
                        }
                        else
                        {
                            DeliverAvisaBlip.Sprite = BlipSprite.Standard;
                            DeliverAvisaBlip.Color = BlipColor.Yellow;
                            // The two blips swap visibility depending on whether the player is
                            // inside the Avisa, so exactly one of them is visible at a time.
                            if (Game.Player.Character.IsInVehicle(Avisa))
                            {
                                AvisaBlip.Alpha = 0;
                                DeliverAvisaBlip.Alpha = 255;
                                ShowSubtitle("Deliver the ~b~Avisa ~w~to the ~y~marked location.", 2500);
                                switch (fastTravelIndex)
                                {
                                    default:
                                        break;
                                    case 0:
                                        Screen.ShowHelpText("Press ~INPUT_CONTEXT~ to skip trip.", 15000);
                                        if (Game.IsControlJustPressed(Control.Context))
                                        {
                                            // Sets fastTravelTimer to 15 seconds ahead, though the
                                            // skip sequence that follows uses its own fixed waits.
                                            fastTravelTimer = Game.GameTime + 15000;
                                            fastTravelIndex = 1;
                                        }
                                        break;
                                    case 1:
                                        HudHandler.DisplayHUD = false;
                                        HudHandler.DisplayRadar = false;
                                        Graphics.PlayAnimPostFX("HeistTripSkipFade", 0, false);
                                        // The skip blocks Update for about 6.5 seconds in total: a
                                        // 4 s effect, a 250 ms fade, and two 1 s waits around the
                                        // teleport.
                                        var time2 = Game.GameTime + 4000;
                                        while (Game.GameTime < time2)
                                        {
                                            Script.Wait(0);
                                        }
                                        Screen.FadeOut(250);
                                        Script.Wait(250);
                                        // The teleport target lies about 560 units from the
                                        // delivery point (dx 559, dy 26), so the player still has
                                        // to drive the last part, and the corona at 200 units is
                                        // not shown yet on arrival.
                                        Avisa.Position = new Vector3(-1783.068f, -973.795f, 00.000f);
                                        Avisa.Heading = -69f;
                                        Script.Wait(1000);
                                        HudHandler.DisplayHUD = true;
                                        HudHandler.DisplayRadar = true;
                                        Graphics.StopAllAnimPostFX();
                                        Script.Wait(1000);
                                        Screen.FadeIn(250);
                                        // Moving to 2 falls into the default branch, so the skip
                                        // can be used only once per run.
                                        fastTravelIndex = 2;
                                        break;
                                }
                                // The corona appears within 200 units, and delivery only counts
                                // within 4 units of the same point.
                                if (Avisa.Position.DistanceTo(deliverAvisaPosition) < 200f)
                                {
                                    DrawCorona(deliverAvisaPosition, new Vector3(1.0f, 1.0f, 0.5f));
                                }
                                if (Avisa.Position.DistanceTo(deliverAvisaPosition) < 4f)
                                {
                                    DeliverAvisaBlip?.Delete();
                                    DeliverAvisaBlip = null;
                                    this.MidsizedShard = new MidsizedShard();
                                    this.MidsizedShard?.ShardIn("PREP WORK COMPLETE", "You acquired the Avisa for the Raid.", 2, 0.5f, 1);
                                    this.MidsizedShard = null;

                                    Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                                    Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                                    Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, Game.Player.Character, "lsh24josh");
                                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "yrav_aaac", "lsh24josh", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                                    Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);

                                    // Reloads the save file from disk, writes progress 2 and saves
                                    // it. It also updates GlobalStats so the in-memory value
                                    // matches without a reload.
                                    ScriptSettings scriptSettings = ScriptSettings.Load(GlobalStats.SaveDataPath);
                                    scriptSettings.SetValue("TheGoochEnterprises", "Progress", 2);
                                    scriptSettings.Save();
                                    GlobalStats.GoochEnterprisesProgress = 2;

                                    // CleanUp also deletes the delivered Avisa and resets the
                                    // trip-skip state.
                                    CleanUp();
                                }
                            }
                            else
                            {
                                AvisaBlip.Alpha = 255;
                                DeliverAvisaBlip.Alpha = 0;
                                ShowSubtitle("Steal the ~b~Avisa.", 2500);
                            }
                        }
                    }
                    break;
            }
        }
    }
}
