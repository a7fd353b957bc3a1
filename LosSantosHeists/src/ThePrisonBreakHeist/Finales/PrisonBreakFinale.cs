/*
 * Runs the finale of a prison-break heist as a staged state machine driven by MissionIndex, which
 * Update reads on every call. Each Update first fails the mission if an escort ped has died or the
 * bus or plane is destroyed, then runs the current stage from 0 to 10; a stage, or a helper method
 * it calls, advances by setting the next index. Entities, blips and timers live in fields and
 * carry over between calls. Several stages block inside one call with Script.Wait loops while
 * synchronized scenes or cutscenes play. CleanUp, reached on failure or after the payout, deletes
 * what the stages spawned and resets the static set through SpawnOrDisposeStaticSet(true).
 */
using System;
using System.Collections.Generic;
using LanviTec.Audios;
using LanviTec.Core;
using LanviTec.Dialogue;
using LanviTec.Entity;
using LanviTec.GameWorld;
using LanviTec.Scaleforms;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using LosSantosHeists.Apartments;
using LosSantosHeists.GlobalScripts;
using Color = System.Drawing.Color;

namespace LosSantosHeists.ThePrisonBreakHeist.Finales
{
    /// <summary>
    /// MissionIndex comes from MissionBase and picks the stage. Every other field here holds state
    /// that must outlive a single Update call, and CleanUp releases it when the mission ends.
    /// </summary>
    public class PrisonBreakFinale : MissionBase
    {
        /// <summary>
        /// X, Y and Z give the spawn point and W gives the heading. The same point is also the 9 m
        /// trigger that starts the stage 4 cutscene, so moving the spawn moves that trigger too.
        /// </summary>
        private Vector4 RashkovskySpawn = new Vector4(1710.0350f, 2521.3120f, 45.56490f, -152.85f);

        /// <summary>
        /// Holds the handle of the synchronized scene currently in use. Stage 0, stage 1 and stage
        /// 2 each create a new scene and overwrite this handle, and the phase-polling loops read it
        /// back.
        /// </summary>
        private int sceneanim;
        /// <summary>
        /// These coordinates match the literal origin that stages 0 and 1 pass to
        /// CREATE_SYNCHRONIZED_SCENE, and the spawn heading 7.720 matches the scene's yaw. If this
        /// field changes without those literals, the guard's animation plays away from his spawn
        /// point.
        /// </summary>
        private Vector3 GateGuardPosition = new Vector3(1831.2980f, 2604.0881f, 45.88900f);
        /// <summary>
        /// The bus and Nik are both created here, and Nik is then warped into the bus. The bus
        /// itself stays in the world until CleanUp, so the bus-destroyed fail check applies in
        /// every stage.
        /// </summary>
        private Vector3 PrisonBusSpawn = new Vector3(2053.8670f, 3180.1140f, 44.14200f);
        /// <summary>
        /// Stage 1 halts the bus when it comes within 9 m of this point. Stages 5 and 6 reuse the
        /// point as the exit blip and as the 14 m exit check for both the player and Rashkovsky.
        /// </summary>
        private Vector3 PrisonGatePosition = new Vector3(1823.6040f, 2608.2205f, 44.60700f);
        /// <summary>
        /// The stage 2 target. When the bus comes within 9 m of this point, the bus-exit scene
        /// begins.
        /// </summary>
        private Vector3 PrisonParkingPosition = new Vector3(1691.9696f, 2602.5244f, 45.82220f);

        /// <summary>
        /// Stage 3 visits these points in order, using GuidePointIndex and a 3 m radius. Reaching
        /// index 1 ends the stage, so GuidePointIndex never goes past 1.
        /// </summary>
        private Vector3[] PrisonGuidePoints =
        {
            new Vector3(1749.600000f, 2614.550800f, 54.575000f), new Vector3(1718.924000f, 2568.905000f, 54.51000f)
        };

        /// <summary>
        /// The plane is created here only when stage 6 finds both the player and Rashkovsky within
        /// 14 m of the gate.
        /// </summary>
        private Vector4 VelumSpawn = new Vector4(1703.8240f, 3250.5625f, 41.92570f, 104.9985f);
        /// <summary>
        /// Serves three purposes: the Buzzard's spawn point and heading, the point Nik parachutes
        /// to, and the 10 m regroup trigger in stage 9.
        /// </summary>
        private Vector4 BeachRegroupPoint = new Vector4(2667.7993f, -918.9196f, 1.870500f, 164.3623f);
        /// <summary>
        /// The final destination. When the Buzzard comes within 100 m, the ending cutscene starts,
        /// and that cutscene's origin is set here with a heading of -90.
        /// </summary>
        private Vector3 CityDropOff = new Vector3(1852.177600f, -959.3f, 149.7869f);
        /// <summary>
        /// Only declared. The gates are worked by model and coordinates through OpenPrisonGates instead.
        /// </summary>
        private int PrisonGate01, PrisonGate02;
        private int StageFlag1;
        private int StageFlag2;
        private int StageFlag3;
        private int StageFlag4;
        private int StageFlag5;
        private int StageFlag6;
        private int StageFlag7;
        private int StageFlag8;
        private int StageFlag9;
        private int StageFlag10;

        //Core
        private int GuidePointIndex;
        /// <summary>
        /// Stage 3 sub-state. At 0, the next stage 3 tick arms Nik and starts the alarm and
        /// dialogue. At 1, that setup is done and each tick manages Nik's combat or follow task.
        /// Stage 2 and CleanUp set it back to 0.
        /// </summary>
        private int AlarmSpeechState;
        /// <summary>
        /// A game-time deadline in milliseconds, set to 10 s after stage 0 finishes. Stage 1 starts
        /// its opening dialogue once Game.GameTime passes it.
        /// </summary>
        private int SpeechTimer;
        /// <summary>
        /// Becomes 1 after stage 1 plays its opening dialogue, so that dialogue starts only once.
        /// </summary>
        private int TripToPrisonVL;

        //Scaleforms
        private MissionStartWall IntroWallScaleform;
        /// <summary>
        /// Holds the pass or fail screen only while its Call runs and is then set back to null.
        /// CleanUp disposes it only when something leaves it set.
        /// </summary>
        private HeistCeleb HeistCelebScaleform;

        //Entities
        private Vehicle PrisonBus;
        /// <summary>
        /// The two riot vans spawned by the stage 4 cutscene. CleanUp deletes them.
        /// </summary>
        private Vehicle NooseVan;
        private Vehicle NooseVan2;
        /// <summary>
        /// Spawned in stage 6 and deleted after the drop-zone cutscene. While it is non-null, its
        /// destruction fails the mission.
        /// </summary>
        private Vehicle Velum2;
        /// <summary>
        /// Spawned at the beach after the drop-zone jump and frozen there until stage 10 brings the
        /// player within 500 m.
        /// </summary>
        private Vehicle Buzzard;
        private Blip PrisonBusBlip;
        private Blip PrisonBlip;
        /// <summary>
        /// A single blip moved between the two PrisonGuidePoints during stage 3, then deleted.
        /// </summary>
        private Blip PrisonGuideBlip;
        private Blip RashkovskyBlip;
        private Blip VelumBlip;
        private Blip DropzoneBlip;
        private Blip RegroupBlip;
        private Blip LeaveCityBlip;
        private Blip BuzzardBlip;
        private Blip NikBlip;
        /// <summary>
        /// Nik is created with the static set and made invincible. He rides with the player
        /// throughout, and his death fails the mission once MissionIndex is above 0.
        /// </summary>
        private Ped Nik;
        private Ped Rashkovsky;
        private Ped GateGuard;
        private Camera DefaultAnimatedCamera;
        /// <summary>
        /// Owned by SpawnOrDisposeStaticSet. The list is created on spawn and set to null on
        /// dispose.
        /// </summary>
        private List<Prop> concProps;
        /// <summary>
        /// Replaced twice: stage 2 fills it with prison guards and stage 4 fills it with NOOSE
        /// units. Update calls EnemyPool.Update only in stages 3 to 5.
        /// </summary>
        private EnemyPool EnemyPool;

        public override void CleanUp()
        {
            // Runs the base cleanup first, then tears down everything this mission owns.
            base.CleanUp();

            // Stopping and clearing the Mission object means the next run of stage 0 builds a new
            // one.
            GlobalMissionSettings?.StopAndClear();
            GlobalMissionSettings = null;

            IntroWallScaleform?.Dispose();
            IntroWallScaleform = null;

            HeistCelebScaleform?.Dispose();
            HeistCelebScaleform = null;

            StageFlag1 = 0;
            StageFlag2 = 0;
            StageFlag3 = 0;
            StageFlag4 = 0;
            StageFlag5 = 0;
            StageFlag6 = 0;
            StageFlag7 = 0;
            StageFlag8 = 0;
            StageFlag9 = 0;
            StageFlag10 = 0;
            // Resetting this makes a new run of stage 3 go through the alarm setup again.
            AlarmSpeechState = 0;

            PrisonBusBlip?.Delete();
            PrisonBusBlip = null;

            PrisonBlip?.Delete();
            PrisonBlip = null;

            RashkovskyBlip?.Delete();
            RashkovskyBlip = null;

            VelumBlip?.Delete();
            VelumBlip = null;

            DropzoneBlip?.Delete();
            DropzoneBlip = null;

            RegroupBlip?.Delete();
            RegroupBlip = null;

            LeaveCityBlip?.Delete();
            LeaveCityBlip = null;

            BuzzardBlip?.Delete();
            BuzzardBlip = null;

            NikBlip?.Delete();
            NikBlip = null;

            NooseVan?.Delete();
            NooseVan?.MarkAsNoLongerNeeded();
            NooseVan = null;

            NooseVan2?.Delete();
            NooseVan2?.MarkAsNoLongerNeeded();
            NooseVan2 = null;

            Rashkovsky?.Delete();
            Rashkovsky?.MarkAsNoLongerNeeded();
            Rashkovsky = null;

            // The pool is cleared before the reference is dropped, so the enemy peds it spawned
            // are released along with it.
            EnemyPool?.Clear();
            EnemyPool = null;

            DefaultAnimatedCamera?.Delete();
            DefaultAnimatedCamera = null;

            // Releases the animation dictionaries that stages 0 to 2 request.
            Function.Call(Hash.REMOVE_ANIM_DICT, "ANIM@HEISTS@PRISON_HEISTIG_2_P1_EXIT_BUS");
            Function.Call(Hash.REMOVE_ANIM_DICT, "ANIM@HEISTS@PRISON_HEISTIG1_P1_GUARD_CHECKS_BUS");
            Function.Call(Hash.REMOVE_ANIM_DICT, "anim@heists@prison_heistig_5_p1_rashkovsky_idle");
            // Stops the prison alarm from stage 3 and clears the ignore-player flags that stage 4
            // sets. A fail between setting and clearing those flags would otherwise leave police
            // and peds ignoring the player after the mission.
            Function.Call(Hash.STOP_ALL_ALARMS);
            Function.Call(Hash.SET_POLICE_IGNORE_PLAYER, Game.Player.Character, false);
            Function.Call(Hash.SET_EVERYONE_IGNORE_PLAYER, Game.Player.Character, false);

            // Update sets this back to true on every call, so it stays false only after the
            // mission has stopped updating.
            PrisonBreakFinaleExt.ScriptRunning = false;
            // Deletes the barriers, the bus, Nik and the gate guard spawned by SpawnOrDisposeStaticSet(false). The
            // bus and Nik are not handled by the earlier block, so without this call they would
            // stay in the world.
            SpawnOrDisposeStaticSet(true);
        }

        /// <summary>
        /// Returns true only when both escorts exist and are alive. After the drop zone deletes
        /// Rashkovsky it returns false, and UpdateEscorts and UpdateVelumBoarding then do nothing.
        /// </summary>
        public bool AreEscortsAlive()
        {
            if (Rashkovsky != null && Rashkovsky.IsAlive && Nik != null && Nik.IsAlive)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Called every tick in stages 5 to 8. It keeps the gates open, hides Rashkovsky's blip
        /// while he is seated, and gives both escorts a task that depends on whether the player is
        /// on foot or in a vehicle. A task is issued only when GET_SCRIPT_TASK_STATUS shows it is
        /// not already performing, so a running follow or enter task is not restarted every frame.
        /// </summary>
        public void UpdateEscorts()
        {
            if (!AreEscortsAlive())
            {
                return;
            }

            OpenPrisonGates();

            // Beyond 40 m the nudge subtitle replaces the stage's own text. Stage 5 also uses that
            // same 40 m distance to skip its combat logic.
            if (Rashkovsky.Position.DistanceTo(Game.Player.Character.Position) > 40.0f)
            {
                ShowSubtitle("Go and collect ~b~Rashkoskvy.");
            }

            // RashkovskyBlip is created in stage 4, and this method runs only from stage 5 onward,
            // so the blip is non-null here.
            if (Rashkovsky.IsInVehicle())
            {
                RashkovskyBlip.Alpha = 0;
            }
            else
            {
                RashkovskyBlip.Alpha = 255;
            }

            // On foot, both escorts follow the player at zero offset. In a vehicle, both are told
            // to enter the player's current vehicle instead.
            if (!Game.Player.Character.IsInVehicle())
            {
                if (Function.Call<int>(Hash.GET_SCRIPT_TASK_STATUS, Rashkovsky,
                        Function.Call<Hash>(Hash.GET_HASH_KEY, "SCRIPT_TASK_FOLLOW_TO_OFFSET_OF_ENTITY")) !=
                    (int) TaskStatus.Performing)
                {
                    Function.Call(Hash.TASK_FOLLOW_TO_OFFSET_OF_ENTITY, Rashkovsky, Game.Player.Character, 0.0f, 0.0f,
                        0.0f, 14.0f, -1, 17.0f, true);
                }

                if (Function.Call<int>(Hash.GET_SCRIPT_TASK_STATUS, Nik,
                        Function.Call<Hash>(Hash.GET_HASH_KEY, "SCRIPT_TASK_FOLLOW_TO_OFFSET_OF_ENTITY")) !=
                    (int) TaskStatus.Performing)
                {
                    Function.Call(Hash.TASK_FOLLOW_TO_OFFSET_OF_ENTITY, Nik, Game.Player.Character, 0.0f, 0.0f, 0.0f,
                        14.0f, -1, 17.0f, true);
                }
            }
            else
            {
                if (Function.Call<int>(Hash.GET_SCRIPT_TASK_STATUS, Rashkovsky,
                        Function.Call<Hash>(Hash.GET_HASH_KEY, "SCRIPT_TASK_ENTER_VEHICLE")) !=
                    (int) TaskStatus.Performing)
                {
                    // The enter-vehicle task times out after 30000 ms. Rashkovsky and Nik get
                    // different seat indices (0 and 2) so they do not compete for the same seat.
                    Function.Call(Hash.TASK_ENTER_VEHICLE, Rashkovsky, Game.Player.Character.CurrentVehicle, 30000, 0,
                        2.0f, 0, 0, 0);
                }

                if (Function.Call<int>(Hash.GET_SCRIPT_TASK_STATUS, Nik,
                        Function.Call<Hash>(Hash.GET_HASH_KEY, "SCRIPT_TASK_ENTER_VEHICLE")) !=
                    (int) TaskStatus.Performing)
                {
                    Function.Call(Hash.TASK_ENTER_VEHICLE, Nik, Game.Player.Character.CurrentVehicle, 30000, 2, 2.0f, 0,
                        0, 0);
                }
            }
        }

        /// <summary>
        /// Passing false spawns the barriers, the bus, Nik and the gate guard. Passing true deletes
        /// them. Any exception is caught and turned into a false return. Stage 0 advances only on
        /// true, so a failed spawn leaves MissionIndex at 0, and the next Update replays the whole
        /// intro.
        /// </summary>
        public bool SpawnOrDisposeStaticSet(bool dispose)
        {
            try
            {
                if (!dispose)
                {
                    concProps = new List<Prop>();
                    // concBarrierPos and concBarrierRot are parallel arrays read with the same
                    // index, and each holds 28 entries.
                    Vector3[] concBarrierPos =
                    {
                        new Vector3(1650.1140f, 2524.5920f, 44.56700f), new Vector3(1653.9100f, 2529.0730f, 44.56700f),
                        new Vector3(1644.4100f, 2517.7980f, 44.56700f), new Vector3(1639.9430f, 2517.5910f, 44.56700f),
                        new Vector3(1629.3270f, 2557.8530f, 44.56700f), new Vector3(1635.2720f, 2557.7260f, 44.56700f),
                        new Vector3(1626.0220f, 2554.7520f, 44.56700f), new Vector3(1759.4100f, 2545.9280f, 44.56700f),
                        new Vector3(1745.5520f, 2530.2030f, 44.56700f), new Vector3(1718.7420f, 2557.4990f, 44.56700f),
                        new Vector3(1655.3090f, 2628.8520f, 44.56700f), new Vector3(1655.6120f, 2623.8860f, 44.56700f),
                        new Vector3(1713.2780f, 2666.0140f, 44.56700f), new Vector3(1716.7920f, 2669.1250f, 44.56700f),
                        new Vector3(1723.7160f, 2668.9460f, 44.56700f), new Vector3(1717.0420f, 2659.0560f, 44.56700f),
                        new Vector3(1683.9080f, 2664.1060f, 44.56700f), new Vector3(1671.0860f, 2660.1500f, 44.56700f),
                        new Vector3(1799.2700f, 2591.1510f, 44.68800f), new Vector3(1805.0710f, 2591.1840f, 44.69900f),
                        new Vector3(1694.2730f, 2515.7500f, 44.56700f), new Vector3(1693.4950f, 2520.8720f, 44.56700f),
                        new Vector3(1712.2740f, 2557.4710f, 44.56700f), new Vector3(1705.5940f, 2557.4980f, 44.56700f),
                        new Vector3(1655.7470f, 2615.0090f, 44.56700f), new Vector3(1645.3240f, 2623.3130f, 44.56700f),
                        new Vector3(1645.1270f, 2614.6380f, 44.56700f), new Vector3(1735.2610f, 3295.7970f, 40.22600f)
                    };
                    // The rotations are in degrees and most turn only about the vertical axis. The
                    // two entries with pitch values near 349 and 350 tilt the barriers by the
                    // gate.
                    Vector3[] concBarrierRot =
                    {
                        new Vector3(0.0f, 0.0f, 50.799f), new Vector3(0.0f, 0.0f, 50.799f),
                        new Vector3(0.0f, 0.0f, 50.799f), new Vector3(0.0f, 0.0f, 318.799f),
                        new Vector3(0.0f, 0.0f, 359.5990f), new Vector3(0.0f, 0.0f, 357.1990f),
                        new Vector3(0.0f, 0.0f, 90.799f), new Vector3(0.0f, 0.0f, 296.0f), new Vector3(0.0f, 0.0f, 28.0f),
                        new Vector3(0.0f, 0.0f, 181.1990f), new Vector3(0.0f, 0.0f, 1.1990f),
                        new Vector3(0.0f, 0.0f, 178.7970f), new Vector3(0.0f, 0.0f, 92.8f),
                        new Vector3(0.0f, 0.0f, 180.3990f), new Vector3(0.0f, 0.0f, 0.3990f),
                        new Vector3(0.0f, 0.0f, 0.7990f), new Vector3(0.0f, 0.0f, 269.999f), new Vector3(0.0f, 0.0f, 49.2f),
                        new Vector3(349.2370f, 0.1140f, 180.4110f), new Vector3(350.5140f, 0.240f, 180.4200f),
                        new Vector3(0.0f, 0.0f, 231.2f), new Vector3(0.0f, 0.0f, 319.6f), new Vector3(0.0f, 0.0f, 359.2f),
                        new Vector3(0.0f, 0.0f, 359.2f), new Vector3(0.0f, 0.0f, 179.2f), new Vector3(0.0f, 0.0f, 182.0f),
                        new Vector3(0.0f, 0.0f, 179.2f), new Vector3(0.0f, 0.0f, 16.0f)
                    };
                    // The bound of 28 must match the length of both arrays. Adding a barrier means
                    // adding a position, a rotation and raising this count together, or the loop
                    // reads past an array.
                    for (int t = 0; t < 28; t++)
                    {
                        concProps.Add(World.CreateProp(EntityBase.RequestModel("prop_barier_conc_05a"), concBarrierPos[t],
                            concBarrierRot[t],
                            false, false));
                        // Freezing the barriers stops vehicles from pushing them out of the
                        // layout.
                        concProps[t].IsPositionFrozen = true;
                    }

                    PrisonBus = World.CreateVehicle(EntityBase.RequestModel(VehicleHash.PBus), PrisonBusSpawn, -116.0f);
                    // Nik is spawned at the bus's spawn point and then warped into a seat.
                    Nik = World.CreatePed(EntityBase.RequestModel(PedHash.FreemodeMale01), PrisonBusSpawn, 0.0f);
                    PrisonFinaleOutfits.setPedAsPrisoner(Nik);
                    // RightRear is seat index 2. Stage 2 reads that same index to find the
                    // prisoner for the bus-exit scene.
                    Nik.SetIntoVehicle(PrisonBus, VehicleSeat.RightRear);
                    // Blocking permanent events keeps Nik from reacting to the world, so he stays
                    // seated until script tasks move him.
                    Nik.BlockPermanentEvents = true;
                    Nik.IsInvincible = true;
                    GateGuard = World.CreatePed(EntityBase.RequestModel(PedHash.Prisguard01SMM), GateGuardPosition, 7.720f);
                    return true;
                }

                // The null-conditional Count gives null when the list was never created, and null
                // > 0 is false, so the loop is skipped before any spawn.
                if (concProps?.Count > 0)
                {
                    foreach (Prop prop in concProps)
                    {
                        prop?.Delete();
                        prop?.MarkAsNoLongerNeeded();
                    }

                    concProps?.Clear();
                }

                concProps = null;

                PrisonBus?.Delete();
                PrisonBus?.MarkAsNoLongerNeeded();
                PrisonBus = null;
                Nik?.Delete();
                Nik?.MarkAsNoLongerNeeded();
                Nik = null;
                GateGuard?.Delete();
                GateGuard.MarkAsNoLongerNeeded();
                GateGuard = null;


                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Does nothing if the blip already exists, so repeat calls do not stack blips on the
        /// plane.
        /// </summary>
        public void AddVelumBlip()
        {
            if (VelumBlip != null)
            {
                return;
            }

            VelumBlip = Velum2.AddBlip();
            VelumBlip.Sprite = BlipSprite.Plane;
            VelumBlip.Color = BlipColor.BlueDark;
            VelumBlip.Name = Velum2.LocalizedName;
        }

        /// <summary>
        /// Also requires the player to be alive. While it returns false, stage 7 shows no subtitle
        /// and cannot advance.
        /// </summary>
        public bool IsVelumUsable()
        {
            if (Game.Player.Character.IsAlive && Velum2 != null && !Velum2.IsConsideredDestroyed && Velum2.IsDriveable)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stage 7 logic. The Velum blip is hidden while the player sits in the plane. Once
        /// Rashkovsky is aboard, Nik is warped into any free seat if he is not already in, so both
        /// ride along, and the mission moves to stage 8.
        /// </summary>
        public void UpdateVelumBoarding()
        {
            if (IsVelumUsable())
            {
                ShowSubtitle("Escort ~b~Rashkoskvy ~w~to the ~d~Velum.");
                if (Game.Player.Character.IsInVehicle(Velum2))
                {
                    VelumBlip.Alpha = 0;
                }
                else
                {
                    VelumBlip.Alpha = 255;
                }

                if (AreEscortsAlive() && Rashkovsky.IsInVehicle(Velum2))
                {
                    if (!Nik.IsInVehicle(Velum2))
                    {
                        Nik.SetIntoVehicle(Velum2, VehicleSeat.Any);
                    }

                    MissionIndex = 8;
                }
            }
        }

        /// <summary>
        /// DropZonePosition to DropZoneMarkerScale supply the drop zone and its marker.
        /// DropZonePosition is the target point in the air. DropZoneMarkerDirection is the marker
        /// direction. DropZoneMarkerRotation is the rotation. DropZoneMarkerScale is a 9 m scale on
        /// every axis.
        /// </summary>
        public Vector3 DropZonePosition()
        {
            return new Vector3(2969.0503f, -787.3865f, 399.268f);
        }

        public Vector3 DropZoneMarkerDirection()
        {
            return new Vector3(0.0f, 0.0f, 10.0f);
        }

        public Vector3 DropZoneMarkerRotation()
        {
            return Vector3.Zero;
        }

        public Vector3 DropZoneMarkerScale()
        {
            return new Vector3(9, 9, 9);
        }

        /// <summary>
        /// A non-null drop-zone blip doubles as the marker that stage 8 has finished its first-tick
        /// setup.
        /// </summary>
        public bool HasDropZoneBlip()
        {
            return DropzoneBlip != null;
        }

        public void CreateDropZoneBlip()
        {
            // Created lazily on the first stage 8 tick that passes the wanted-level check. UpdateDropZone
            // then returns straight away, so the subtitle and distance checks begin on the next
            // tick.
            DropzoneBlip = World.CreateBlip(DropZonePosition());
            DropzoneBlip.Sprite = BlipSprite.Standard;
            DropzoneBlip.Color = BlipColor.Yellow;
            DropzoneBlip.Name = "Drop zone";
        }

        /// <summary>
        /// Removes the drop-zone blip, loads the cutscene and registers the plane, Rashkovsky, the
        /// player and Nik under the handles the cutscene expects. Nik is warped into the RightRear
        /// seat first so he is aboard when it starts. The origin is set after StartCutscene, from
        /// the plane's current position and heading, so the jump plays where the plane actually is.
        /// </summary>
        public void PlayVelumJumpCutscene()
        {
            DeleteDropZoneBlip();
            Cutscenes.LoadCutscene("mph_pri_fin_mcs2");
            Cutscenes.RegisterEntityForCutscene(Velum2, "velum2");
            Cutscenes.RegisterEntityForCutscene(Rashkovsky, "Rashcovski");
            Cutscenes.RegisterEntityForCutscene(Game.Player.Character, "MP_1");
            Cutscenes.RegisterEntityForCutscene(Nik, "MP_2");
            if (!Nik.IsInVehicle(Velum2))
            {
                Nik.SetIntoVehicle(Velum2, VehicleSeat.RightRear);
            }

            Cutscenes.StartCutscene();
            Cutscenes.SetCutsceneOrigin(Velum2.Position.X, Velum2.Position.Y, Velum2.Position.Z, Velum2.Heading);
        }

        /// <summary>
        /// Draws the marker when the player is within 1000 m and starts the jump within 50 m. For
        /// example, at 600 m the marker shows but nothing triggers, and at 40 m the cutscene plays.
        /// </summary>
        public void UpdateDropZone()
        {
            if (!HasDropZoneBlip())
            {
                CreateDropZoneBlip();
                return;
            }

            ShowSubtitle("Fly ~b~Rashkovsky ~w~to the ~y~drop zone.");
            if (Game.Player.Character.Position.DistanceTo(DropZonePosition()) < 1000.0f)
            {
                World.DrawMarker(MarkerType.VerticleCircle, DropZonePosition(), DropZoneMarkerRotation(),
                    DropZoneMarkerDirection(), DropZoneMarkerScale(), Color.FromArgb(155, 240, 200, 80));
            }

            if (Game.Player.Character.Position.DistanceTo(DropZonePosition()) < 50.0f)
            {
                PlayVelumJumpCutscene();
                // The first loop waits until the cutscene has actually started, because it may not
                // be active on the frame StartCutscene returns. Without it, the second loop could
                // exit at once and the clean-up below would run during the cutscene.
                while (!Game.IsCutsceneActive)
                {
                    Script.Wait(0);
                }

                while (Game.IsCutsceneActive)
                {
                    Script.Wait(0);
                }

                // Rashkovsky and the plane are removed once the jump is over. Because the fail
                // checks in Update test for null first, neither can fail the mission from here on.
                Rashkovsky?.Delete();
                Rashkovsky?.MarkAsNoLongerNeeded();
                Rashkovsky = null;
                RashkovskyBlip?.Delete();
                RashkovskyBlip = null;
                Velum2?.Delete();
                Velum2 = null;
                // Spawned frozen with the engine running at the regroup point. Stage 10 unfreezes
                // it once the player comes within 500 m.
                Buzzard = World.CreateVehicle(EntityBase.RequestModel(VehicleHash.Buzzard), BeachRegroupPoint.Position,
                    BeachRegroupPoint.Heading);
                Buzzard.IsPositionFrozen = true;
                Buzzard.IsEngineRunning = true;
                BuzzardBlip = Buzzard.AddBlip();
                BuzzardBlip.Sprite = BlipSprite.HelicopterAnimated;
                BuzzardBlip.Color = BlipColor.BlueDark;
                BuzzardBlip.Name = Buzzard.LocalizedName;
                // Nik either receives a parachute or has an existing one selected, so the
                // parachute task below has equipment to use.
                if (!Nik.Weapons.HasWeapon(WeaponHash.Parachute))
                {
                    Nik.Weapons.Give(WeaponHash.Parachute, 0, true, true);
                }
                else
                {
                    Nik.Weapons.Select(WeaponHash.Parachute);
                }

                // Nik is moved to the player's position and heading, so his descent starts from
                // wherever the player is after the jump cutscene.
                Nik.Position = Game.Player.Character.Position;
                Nik.Heading = Game.Player.Character.Heading;
                Function.Call(Hash.TASK_PARACHUTE_TO_TARGET, Nik, BeachRegroupPoint.X, BeachRegroupPoint.Y,
                    BeachRegroupPoint.Z);
                // Keeps the parachute task alive when other events try to override it. UpdateNikParachute
                // also re-issues it each tick if it stops anyway.
                Function.Call(Hash.SET_PED_KEEP_TASK, Nik, true);
                // Stage 9 starts by re-issuing the parachute task to Nik if it has stopped and by
                // placing the regroup blip.
                MissionIndex = 9;
            }
        }

        /// <summary>
        /// Stage 8 gate. With any wanted level the drop-zone blip is hidden and flying to it is
        /// blocked. At zero the blip shows and UpdateDropZone runs.
        /// </summary>
        public void UpdateDropZoneStage()
        {
            // With no wanted level, the blip is shown and the drop zone is checked. For example,
            // at one star the blip is hidden and only "Lose the cops." shows.
            if (Game.Player.WantedLevel == 0)
            {
                SetDropZoneBlipAlpha(255);
                UpdateDropZone();
                return;
            }

            SetDropZoneBlipAlpha(0);
            ShowSubtitle("Lose the cops.");
        }

        /// <summary>
        /// Does nothing before the blip exists. On the first wanted-free tick, the alpha is set
        /// before UpdateDropZone creates the blip, so the new blip keeps its default alpha until
        /// the next tick.
        /// </summary>
        public void SetDropZoneBlipAlpha(int alpha)
        {
            if (HasDropZoneBlip())
            {
                DropzoneBlip.Alpha = alpha;
            }
        }

        public void DeleteDropZoneBlip()
        {
            if (HasDropZoneBlip())
            {
                DropzoneBlip?.Delete();
                DropzoneBlip = null;
            }
        }

        /// <summary>
        /// Unlocks both prison gates, matched by model hash and world coordinates. Stage 2 and
        /// UpdateEscorts call this on every tick, so the gates stay unlocked while the player
        /// drives in and escorts Rashkovsky out. The first set of coordinates matches the gate that
        /// stage 1 opens when the bus comes within 10 m.
        /// </summary>
        public void OpenPrisonGates()
        {
            Function.Call(Hash.SET_LOCKED_UNSTREAMED_IN_DOOR_OF_TYPE, (uint) joaat("prop_gate_prison_01"), 1845.0f,
                2605.0f, 45.0f, false, 0.0f, 50.0f, 0.0f);

            Function.Call(Hash.SET_LOCKED_UNSTREAMED_IN_DOOR_OF_TYPE, (uint) joaat("prop_gate_prison_01"), 1819.2744f,
                2608.5369f, 44.6195f, false, 0.0f, 50.0f, 0.0f);
        }

        public bool HasRegroupBlip()
        {
            return RegroupBlip != null;
        }

        public void CreateRegroupBlip()
        {
            RegroupBlip = World.CreateBlip(BeachRegroupPoint.Position);
            RegroupBlip.Sprite = BlipSprite.Standard;
            RegroupBlip.Color = BlipColor.Yellow;
        }

        /// <summary>
        /// The first call only creates the blip and returns. Later calls show the subtitle and move
        /// to stage 10 when the player comes within 10 m of the regroup point.
        /// </summary>
        public void UpdateBeachRegroup()
        {
            if (!HasRegroupBlip())
            {
                CreateRegroupBlip();
                return;
            }

            ShowSubtitle("Regroup on the ~y~beach.");
            if (Game.Player.Character.Position.DistanceTo(BeachRegroupPoint.Position) < 10.0f)
            {
                RegroupBlip?.Delete();
                RegroupBlip = null;
                MissionIndex = 10;
            }
        }

        public bool HasNikBlip()
        {
            return NikBlip != null;
        }

        /// <summary>
        /// Reads Nik directly without a null check. It is called only in stage 9, when Nik exists.
        /// </summary>
        public bool IsNikAlive()
        {
            return Nik.IsAlive;
        }

        public void CreateNikBlip()
        {
            NikBlip = Nik.AddBlip();
            NikBlip.Sprite = BlipSprite.Friend;
            NikBlip.Color = BlipColor.Blue;
            NikBlip.Name = "Nik";
        }

        /// <summary>
        /// Creates Nik's blip once, while he is alive. Stage 10 keeps using that blip. The
        /// parachute task is issued again whenever GET_SCRIPT_TASK_STATUS shows it is not
        /// performing.
        /// </summary>
        public void UpdateNikParachute()
        {
            if (!HasNikBlip() && IsNikAlive())
            {
                CreateNikBlip();
            }

            if (Function.Call<int>(Hash.GET_SCRIPT_TASK_STATUS, Nik,
                    Function.Call<Hash>(Hash.GET_HASH_KEY, "SCRIPT_TASK_PARACHUTE_TO_TARGET")) != (int) TaskStatus.Performing)
            {
                Function.Call(Hash.TASK_PARACHUTE_TO_TARGET, Nik, BeachRegroupPoint.X, BeachRegroupPoint.Y,
                    BeachRegroupPoint.Z);
            }
        }

        /// <summary>
        /// Stage 10 logic. Nik is told to board only after the player is in the Buzzard. The method
        /// returns until the player is aboard, and returns once more on the tick it creates the
        /// city blip. After that, the ending waits for Nik to be aboard and for the Buzzard to come
        /// within 100 m of CityDropOff.
        /// </summary>
        public void UpdateBuzzardReturn()
        {
            if (Nik.IsInVehicle(Buzzard))
            {
                NikBlip.Alpha = 0;
            }
            else
            {
                // The enter task is issued only while the player is in the Buzzard and the task is
                // not already performing, with a 30000 ms timeout.
                if (Game.Player.Character.IsInVehicle(Buzzard) &&
                    Function.Call<int>(Hash.GET_SCRIPT_TASK_STATUS, Nik,
                        Function.Call<Hash>(Hash.GET_HASH_KEY, "SCRIPT_TASK_ENTER_VEHICLE")) !=
                    (int) TaskStatus.Performing)
                {
                    Function.Call(Hash.TASK_ENTER_VEHICLE, Nik, Buzzard, 30000, 0, 2.0f, 0, 0, 0);
                }

                NikBlip.Alpha = 255;
            }

            if (!Game.Player.Character.IsInVehicle(Buzzard))
            {
                ShowSubtitle("Enter the ~d~Buzzard.");
                BuzzardBlip.Alpha = 255;
                return;
            }

            // The blip is created on one tick and styled on later ticks. The sprite and colour are
            // then set again on each tick.
            if (LeaveCityBlip == null)
            {
                LeaveCityBlip = World.CreateBlip(CityDropOff);
                return;
            }

            LeaveCityBlip.Sprite = BlipSprite.Standard;
            LeaveCityBlip.Color = BlipColor.Yellow;
            if (Nik.IsInVehicle(Buzzard))
            {
                LeaveCityBlip.Alpha = 255;
                ShowSubtitle("Return to the ~y~city.");
                // For example, at 150 m from CityDropOff only the subtitle shows, and at 90 m the
                // ending starts.
                if (Buzzard.Position.DistanceTo(CityDropOff) < 100.0f)
                {
                    LeaveCityBlip?.Delete();
                    LeaveCityBlip = null;
                    BuzzardBlip?.Delete();
                    BuzzardBlip = null;
                    // The HUD and radar are hidden for the ending, and the one-second wait gives a
                    // short pause before the cutscene loads.
                    HudHandler.DisplayHUD = false;
                    HudHandler.DisplayRadar = false;
                    Script.Wait(1000);
                    Cutscenes.LoadCutscene("mph_pri_fin_ext");
                    Cutscenes.RegisterEntityForCutscene(Buzzard, "MPH_Helicopter");
                    Cutscenes.StartCutscene();
                    Cutscenes.SetCutsceneOrigin(CityDropOff.X, CityDropOff.Y, CityDropOff.Z, -90.0f);
                    // The engine is switched off and the blade speed set to 0 so the helicopter
                    // stays still during the cutscene.
                    Function.Call(Hash.SET_VEHICLE_ENGINE_ON, Buzzard, false, true, false);
                    Function.Call(Hash.SET_HELI_BLADES_SPEED, Buzzard, 0.0f);
                    while (!Game.IsCutsceneActive)
                    {
                        Script.Wait(0);
                    }

                    // Returns about 1000 ms before the cutscene ends, so the HUD, rewards and
                    // celebration screen come in as it finishes.
                    while (Function.Call<int>(Hash.GET_CUTSCENE_TIME) <
                           Function.Call<int>(Hash.GET_CUTSCENE_TOTAL_DURATION) - 1000)
                    {
                        Script.Wait(0);
                    }

                    HudHandler.DisplayHUD = true;
                    HudHandler.DisplayRadar = true;
                    // RP is a random amount between 9000 and 11000, times the heist multiplier.
                    // The bank reward is a flat 500000 times that same multiplier. Each is
                    // truncated after the multiply, so for example Easy (0.75) pays 375000.
                    int payment = (int) (Maths.GetRandomIntInRange(9000, 11000) *
                                         GlobalStats.ThePrisonBreakMultiplier);
                    GlobalScriptController.ProgressionHandler.AddBank((int) (500000 *
                                                                             GlobalStats.ThePrisonBreakMultiplier));
                    GlobalScriptController.ProgressionHandler.AddRP(payment);
                    HeistCelebScaleform = new HeistCeleb("HEIST", "PASSED");
                    // The celebration screen shows the RP and the cash paid above.
                    HeistCelebScaleform?.Call(payment,
                        Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 5, 10),
                        GlobalScriptController.ProgressionHandler.PreviousRP,
                        GlobalScriptController.ProgressionHandler.RPStartLimit,
                        GlobalScriptController.ProgressionHandler.RPEndLimit,
                        GlobalScriptController.ProgressionHandler.PlayerLevel,
                        new HeistCelebCashStep(0, 500000, "POTENTIAL TAKE"),
                        new HeistCelebCashStep((int) (500000 * GlobalStats.ThePrisonBreakMultiplier),
                            (int) (500000 * GlobalStats.ThePrisonBreakMultiplier),
                            "ACTUAL TAKE"),
                        new HeistCelebCashStep((int) (500000 * GlobalStats.ThePrisonBreakMultiplier),
                            (int) (500000 * GlobalStats.ThePrisonBreakMultiplier),
                            "TOTAL CASH EARNED"));
                    HeistCelebScaleform = null;
                    // Turns render phases back on. Stage 0 turned them off and on again around the
                    // intro.
                    Function.Call(Hash.TOGGLE_PAUSED_RENDERPHASES, true);
                    // Writes the four setup flags back to false, so each setup has to be completed
                    // again before another finale. It also stores a new profile state value.
                    ScriptSettings save = ScriptSettings.Load(GlobalStats.SaveDataPath);
                    save.SetValue("ThePrisonBreak", "PlaneSetup", false);
                    save.SetValue("ThePrisonBreak", "BusSetup", false);
                    save.SetValue("ThePrisonBreak", "StationSetup", false);
                    save.SetValue("ThePrisonBreak", "WetWorkSetup", false);
                    save.SetValue("Profile", "State", 69);
                    save.Save();
                    Screen.FadeIn(800);
                    Script.Wait(800);
                    // The return after CleanUp stops the code from reaching the BuzzardBlip line
                    // below. That blip has already been deleted and set to null.
                    CleanUp();
                    return;
                }
            }
            else
            {
                // The player is aboard but Nik is not yet in the Buzzard, so the destination stays
                // hidden.
                LeaveCityBlip.Alpha = 0;
                ShowSubtitle("Wait for your ~d~teammate(s) ~w~to enter.");
            }

            // Runs whenever the player is in the Buzzard and the ending has not fired. The
            // Buzzard's blip stays hidden because the player is already inside it.
            BuzzardBlip.Alpha = 0;
        }

        /// <summary>
        /// Runs the fail checks first, then the current stage. A fail calls CleanUp and returns, so
        /// the switch below does not run on the cleared mission.
        /// </summary>
        public override void Update()
        {
            // The base update runs first. The ScriptRunning flag is set again on every call and
            // stays true only while Update keeps running.
            base.Update();
            PrisonBreakFinaleExt.ScriptRunning = true;
            // Fail checks start only after stage 0 has spawned the set. Each check tests for null
            // first, so an entity not yet spawned, such as Velum2 before stage 6, or already
            // deleted, such as Rashkovsky after the jump, cannot cause a fail.
            if (MissionIndex > 0)
            {
                if (Rashkovsky != null && !Rashkovsky.IsAlive)
                {
                    // A fail shows the heist-failed screen with zero RP and zero cash and a reason
                    // line. It then cleans up and returns.
                    HeistCelebScaleform = new HeistCeleb("HEIST", "FAILED");
                    HeistCelebScaleform.Description = "Rashkovsky died.";
                    HeistCelebScaleform?.Call(0, 0,
                        GlobalScriptController.ProgressionHandler.PreviousRP,
                        GlobalScriptController.ProgressionHandler.RPStartLimit,
                        GlobalScriptController.ProgressionHandler.RPEndLimit,
                        GlobalScriptController.ProgressionHandler.PlayerLevel,
                        new HeistCelebCashStep(0, 0, "TOTAL CASH EARNED"));
                    HeistCelebScaleform = null;
                    CleanUp();
                    return;
                }

                if (Nik != null && !Nik.IsAlive)
                {
                    HeistCelebScaleform = new HeistCeleb("HEIST", "FAILED");
                    HeistCelebScaleform.Description = "Nik died.";
                    HeistCelebScaleform?.Call(0, 0,
                        GlobalScriptController.ProgressionHandler.PreviousRP,
                        GlobalScriptController.ProgressionHandler.RPStartLimit,
                        GlobalScriptController.ProgressionHandler.RPEndLimit,
                        GlobalScriptController.ProgressionHandler.PlayerLevel,
                        new HeistCelebCashStep(0, 0, "TOTAL CASH EARNED"));
                    HeistCelebScaleform = null;
                    CleanUp();
                    return;
                }

                // The bus is never deleted before CleanUp, so this check stays active in every
                // stage, including after the player has left the bus.
                if (PrisonBus != null && PrisonBus.IsConsideredDestroyed)
                {
                    HeistCelebScaleform = new HeistCeleb("HEIST", "FAILED");
                    HeistCelebScaleform.Description = "The Prison Bus was destroyed.";
                    HeistCelebScaleform?.Call(0, 0,
                        GlobalScriptController.ProgressionHandler.PreviousRP,
                        GlobalScriptController.ProgressionHandler.RPStartLimit,
                        GlobalScriptController.ProgressionHandler.RPEndLimit,
                        GlobalScriptController.ProgressionHandler.PlayerLevel,
                        new HeistCelebCashStep(0, 0, "TOTAL CASH EARNED"));
                    HeistCelebScaleform = null;
                    CleanUp();
                    return;
                }

                // Velum2 becomes null after the jump cutscene, so this check applies only from
                // stage 6 through the drop.
                if (Velum2 != null && Velum2.IsConsideredDestroyed)
                {
                    HeistCelebScaleform = new HeistCeleb("HEIST", "FAILED");
                    HeistCelebScaleform.Description = "The Velum was destroyed.";
                    HeistCelebScaleform?.Call(0, 0,
                        GlobalScriptController.ProgressionHandler.PreviousRP,
                        GlobalScriptController.ProgressionHandler.RPStartLimit,
                        GlobalScriptController.ProgressionHandler.RPEndLimit,
                        GlobalScriptController.ProgressionHandler.PlayerLevel,
                        new HeistCelebCashStep(0, 0, "TOTAL CASH EARNED"));
                    HeistCelebScaleform = null;
                    CleanUp();
                    return;
                }
            }

            // The enemy pool is updated only in the combat stages. Guards created in stage 2 do
            // nothing until stage 3.
            if (MissionIndex == 3 || MissionIndex == 4 || MissionIndex == 5)
            {
                EnemyPool?.Update();
            }

            switch (MissionIndex)
            {
                // Intro stage. It builds the Mission object, plays the apartment cutscene, runs
                // the flash-and-blur transition and the start screen, then spawns the static set.
                // Everything happens inside one blocking call.
                case 0:
                    GlobalMissionSettings = new Mission(0, "The Prison Break - Finale");
                    if (ApartmentPool.CurrentPlayersApartment != null)
                    {
                        ApartmentPool.CurrentPlayersApartment.PlayHeistCutscene("mph_pri_fin_int");
                    }

                    // Blocks until the cutscene time is within 1000 ms of its total duration. If
                    // no apartment started a cutscene, the time query decides whether this loop
                    // waits at all.
                    while (Function.Call<int>(Hash.GET_CUTSCENE_TIME) < Function.Call<int>(Hash.GET_CUTSCENE_TOTAL_DURATION) - 1000)
                    {
                        Script.Wait(0);
                    }

                    while (Function.Call<int>(Hash.GET_CUTSCENE_TIME) < Function.Call<int>(Hash.GET_CUTSCENE_TOTAL_DURATION) - 1000)
                    {
                        Script.Wait(0);
                    }

                    GlobalMissionSettings?.TriggerMusicEvent("MP_MC_START_HEIST_PREP_NEW");
                    GlobalMissionSettings?.TriggerMusicEvent("MP_MC_SUSPENSE_HPREP");
                    // The HUD is hidden, render phases are paused behind a screen blur for 4000
                    // ms, and then both effects are undone. The wanted level is cleared before the
                    // pause.
                    HudHandler.DisplayHUD = false;
                    HudHandler.DisplayRadar = false;
                    Graphics.PlayAnimPostFX("MP_job_load", 0, false);
                    Audio.PlaySoundFrontend("SCREEN_FLASH", "CELEBRATION_SOUNDSET");
                    Function.Call(Hash.TRIGGER_SCREENBLUR_FADE_IN, 1.0f);
                    Function.Call(Hash.TOGGLE_PAUSED_RENDERPHASES, false);
                    Game.Player.WantedLevel = 0;
                    Script.Wait(4000);
                    Graphics.StopAllAnimPostFX();
                    Function.Call(Hash.TRIGGER_SCREENBLUR_FADE_OUT, 1.0f);
                    Function.Call(Hash.TOGGLE_PAUSED_RENDERPHASES, true);
                    PrisonFinaleOutfits.setPedAsGuard();
                    IntroWallScaleform = new MissionStartWall();
                    IntroWallScaleform?.Call("The Prison Break", "CELEB_HEIST", "HUD_COLOUR_HSHARD",
                        MissionStartWall.TextureID.SHARD_TEXTURE);
                    IntroWallScaleform = null;
                    // Any prison alarm that is already playing is stopped, so stage 3 starts it
                    // from a known state.
                    if (Function.Call<bool>(Hash.IS_ALARM_PLAYING, "PRISON_ALARMS"))
                    {
                        Function.Call(Hash.STOP_ALARM, "PRISON_ALARMS", false);
                    }

                    // The guard is given a looping idle at the gate through a synchronized scene.
                    // Both blips are placed, and the first dialogue is scheduled 10000 ms after
                    // this tick.
                    if (SpawnOrDisposeStaticSet(false))
                    {
                        Streamings.RequestAnimDict("ANIM@HEISTS@PRISON_HEISTIG1_P1_GUARD_CHECKS_BUS");
                        sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, 1831.2980f, 2604.0881f, 45.88900f,
                            0.0f, 0.0f, 7.720f, 2, false, true, 1.0f, 0.0f, 1.0f);
                        Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, GateGuard, sceneanim,
                            "ANIM@HEISTS@PRISON_HEISTIG1_P1_GUARD_CHECKS_BUS", "loop", 8.0f, -8.0f,
                            64, 0, 4.0f, 0);
                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_LOOPED, sceneanim, true);
                        Streamings.RemoveAnimDict("ANIM@HEISTS@PRISON_HEISTIG1_P1_GUARD_CHECKS_BUS");
                        PrisonBusBlip = PrisonBus.AddBlip();
                        PrisonBusBlip.Sprite = BlipSprite.Standard;
                        PrisonBusBlip.Color = BlipColor.BlueDark;
                        PrisonBusBlip.Name = "Prison Bus";
                        PrisonBlip = World.CreateBlip(PrisonGatePosition);
                        PrisonBlip.Sprite = BlipSprite.Standard;
                        PrisonBlip.Color = BlipColor.Yellow;
                        SpeechTimer = Game.GameTime + 10000;
                        MissionIndex = 1;
                    }

                    break;
                // Stage 1: the player drives the bus to the gate. The bus blip and the gate blip
                // swap visibility depending on whether the player is in the bus.
                case 1:
                    if (Game.GameTime > SpeechTimer && TripToPrisonVL == 0)
                    {
                        Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                        DialogueController.RunDialogue("pbfau", new Dictionary<int, string> {{4, "AGENT14"}},
                            "PBF_ALL");
                        TripToPrisonVL = 1;
                    }

                    if (!Game.Player.Character.IsInVehicle(PrisonBus))
                    {
                        PrisonBusBlip.Alpha = 255;
                        PrisonBlip.Alpha = 0;
                        ShowSubtitle("Get in the ~d~prison bus.");
                    }
                    else
                    {
                        PrisonBusBlip.Alpha = 0;
                        PrisonBlip.Alpha = 255;
                        if (!PrisonBlip.ShowRoute)
                        {
                            PrisonBlip.ShowRoute = true;
                        }

                        ShowSubtitle("Gain access to the ~y~prison.");
                        // Unlocks the first gate once the bus is within 10 m of that gate's
                        // coordinates.
                        if (PrisonBus.Position.DistanceTo(new Vector3(1845f, 2605f, 45f)) < 10f)
                        {
                            Function.Call(Hash.SET_LOCKED_UNSTREAMED_IN_DOOR_OF_TYPE, (uint) joaat("prop_gate_prison_01"), 1845.0f, 2605.0f, 45.0f, false, 0.0f, 50.0f, 0.0f);
                        }

                        // Within 9 m of the gate, the bus is held while the guard's check-the-bus
                        // scene plays. The guard dialogue starts at phase 0.3 and the hold is
                        // released at phase 0.5. The player cannot leave the bus during this.
                        if (PrisonBus.Position.DistanceTo(PrisonGatePosition) < 9.0f)
                        {
                            PrisonBus.BringToHalt(3.0f, -1, false);
                            // The wait ends when the bus stops or after 10000 ms. For example, at
                            // GameTime 50000 the loop gives up at 60000 even if the bus is still
                            // moving.
                            int waittimer = 10000 + Game.GameTime;
                            while (!Function.Call<bool>(Hash.IS_VEHICLE_STOPPED, PrisonBus) &&
                                   Game.GameTime <= waittimer)
                            {
                                // DisableControlThisFrame lasts only one frame, so it is called
                                // again in every loop iteration.
                                Game.DisableControlThisFrame(GTA.Control.VehicleExit);
                                ShowSubtitle("Gain access to the ~y~prison.");
                                Script.Wait(0);
                            }

                            waittimer = 0;
                            PrisonBlip.Alpha = 255;
                            // The same blip is moved to the parking spot instead of creating a new
                            // one, and stage 2 keeps using it.
                            PrisonBlip.Position = PrisonParkingPosition;
                            Streamings.RequestAnimDict("ANIM@HEISTS@PRISON_HEISTIG1_P1_GUARD_CHECKS_BUS");
                            sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, 1831.2980f, 2604.0881f,
                                45.88900f, 0.0f, 0.0f, 7.720f, 2, false, true, 1.0f, 0.0f, 1.0f);
                            Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, GateGuard, sceneanim,
                                "ANIM@HEISTS@PRISON_HEISTIG1_P1_GUARD_CHECKS_BUS", "guard_checks_bus", 8.0f, -8.0f,
                                64, 0, 4.0f, 0);
                            // A synchronized scene's phase runs from 0 to 1. The loops at 0.3 and
                            // 0.5 block this Update call until the guard's animation reaches those
                            // points.
                            while (Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, sceneanim) < 0.3f)
                            {
                                Game.DisableControlThisFrame(GTA.Control.VehicleExit);
                                ShowSubtitle("Park inside the ~y~prison.");
                                Script.Wait(0);
                            }

                            Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                            // Speaker slot 2 of the conversation is tied to the gate guard's ped
                            // handle, so the line plays from him.
                            DialogueController.RunDialogue("pbfau", new Dictionary<int, string> {{2, "GUARD"}},
                                "PBF_GUARD",
                                new Dictionary<int, int> {{2, GateGuard.Handle}}, true);
                            while (Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, sceneanim) < 0.5f)
                            {
                                Game.DisableControlThisFrame(GTA.Control.VehicleExit);
                                ShowSubtitle("Park inside the ~y~prison.");
                                Script.Wait(0);
                            }

                            PrisonBus?.StopBringingToHalt();
                            Function.Call(Hash.PLAY_SOUND_FROM_COORD, Audios.GetSoundID(),
                                "Gate_Alarm_Open", 1845.0f, 2605.0f, 45.0f,
                                "dlc_prison_break_heist_sounds", false, 100f, false);
                            MissionIndex = 2;
                        }
                    }

                    break;
                // Stage 2: the player parks inside. Once parked, the bus-exit scene plays,
                // Rashkovsky is spawned in his cell idle, and the guard pool is armed before stage
                // 3.
                case 2:
                    if (!Game.Player.Character.IsInVehicle(PrisonBus))
                    {
                        PrisonBusBlip.Alpha = 255;
                        PrisonBlip.Alpha = 0;
                        if (PrisonBlip.ShowRoute)
                        {
                            PrisonBlip.ShowRoute = false;
                        }

                        ShowSubtitle("Collect the ~d~prison bus.");
                    }
                    else
                    {
                        PrisonBusBlip.Alpha = 0;
                        PrisonBlip.Alpha = 255;
                        if (!PrisonBlip.ShowRoute)
                        {
                            PrisonBlip.ShowRoute = true;
                        }

                        OpenPrisonGates();
                        Screen.ShowSubtitle("Park inside the ~y~prison.", 2500);
                        if (PrisonBus.Position.DistanceTo(PrisonParkingPosition) < 9.0f)
                        {
                            PrisonBus?.BringToHalt(3.0f, -1, false);
                            PrisonBlip?.Delete();
                            PrisonBlip = null;
                            // The HUD is hidden here through natives rather than HudHandler. The
                            // matching natives turn it back on after the scene.
                            Function.Call(Hash.DISPLAY_HUD, false);
                            Function.Call(Hash.DISPLAY_RADAR, false);
                            int waittimer = 10000 + Game.GameTime;
                            while (!Function.Call<bool>(Hash.IS_VEHICLE_STOPPED, PrisonBus) &&
                                   Game.GameTime <= waittimer)
                            {
                                Script.Wait(0);
                            }

                            waittimer = 0;
                            // The dictionary is requested again on every frame. Loading fails with
                            // an exception after 5000 ms.
                            waittimer = 5000 + Game.GameTime;
                            while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED,
                                "ANIM@HEISTS@PRISON_HEISTIG_2_P1_EXIT_BUS"))
                            {
                                if (Game.GameTime > waittimer)
                                {
                                    throw new Exception(
                                        "ERROR: Timed out while loading anim dict: ANIM@HEISTS@PRISON_HEISTIG_2_P1_EXIT_BUS.");
                                }

                                Function.Call(Hash.REQUEST_ANIM_DICT, "ANIM@HEISTS@PRISON_HEISTIG_2_P1_EXIT_BUS");
                                Script.Wait(0);
                            }

                            DefaultAnimatedCamera =
                                Function.Call<Camera>(Hash.CREATE_CAM, "DEFAULT_ANIMATED_CAMERA", false);
                            // Seat -1 is the driver and seat 2 is the prisoner seat where SpawnOrDisposeStaticSet
                            // placed Nik. The scene assumes the player drives and Nik sits there.
                            Ped driverPed = Function.Call<Ped>(Hash.GET_PED_IN_VEHICLE_SEAT, PrisonBus, -1, false);
                            Ped cuffedPed = Function.Call<Ped>(Hash.GET_PED_IN_VEHICLE_SEAT, PrisonBus, 2, false);
                            Function.Call(Hash.CLEAR_PED_TASKS, driverPed);
                            // Seventeen guards are built up front. Each is set below to face 180
                            // degrees, ignore permanent events and have its cone disabled.
                            EnemyPool = null;
                            EnemyPool = new EnemyPool();
                            EnemyPool.AddRange(new[]
                            {
                                new EnemyPed(PedHash.Prisguard01SMM,
                                    new Vector3(1829.0010f, 2603.7730f, 44.8890f), 0.0f,
                                    7.0f, 7.0f, 7.0f, 0.7f, BlipSprite.Enemy,
                                    BlipColor.Red, true, WeaponHash.Pistol),
                                new EnemyPed(PedHash.Prisguard01SMM,
                                    new Vector3(1742.2970f, 2611.5020f, 44.5650f), 0.0f,
                                    7.0f, 7.0f, 7.0f, 0.7f, BlipSprite.Enemy,
                                    BlipColor.Red, true, WeaponHash.Pistol),
                                new EnemyPed(PedHash.Prisguard01SMM,
                                    new Vector3(1718.8350f, 2605.5380f, 54.4460f), 0.0f,
                                    7.0f, 7.0f, 7.0f, 0.7f, BlipSprite.Enemy,
                                    BlipColor.Red, true, WeaponHash.Pistol),
                                new EnemyPed(PedHash.Prisguard01SMM,
                                    new Vector3(1693.3870f, 2611.9630f, 44.5650f), 0.0f,
                                    7.0f, 7.0f, 7.0f, 0.7f, BlipSprite.Enemy,
                                    BlipColor.Red, true, WeaponHash.Pistol),
                                new EnemyPed(PedHash.Prisguard01SMM,
                                    new Vector3(1717.7550f, 2504.5720f, 44.5650f), 0.0f,
                                    7.0f, 7.0f, 7.0f, 0.7f, BlipSprite.Enemy,
                                    BlipColor.Red, true, WeaponHash.Pistol),
                                new EnemyPed(PedHash.Prisguard01SMM,
                                    new Vector3(1744.6910f, 2528.3720f, 44.5650f), 0.0f,
                                    7.0f, 7.0f, 7.0f, 0.7f, BlipSprite.Enemy,
                                    BlipColor.Red, true, WeaponHash.Pistol),
                                new EnemyPed(PedHash.Prisguard01SMM,
                                    new Vector3(1662.6850f, 2592.4750f, 54.4460f), 0.0f,
                                    7.0f, 7.0f, 7.0f, 0.7f, BlipSprite.Enemy,
                                    BlipColor.Red, true, WeaponHash.Pistol),
                                new EnemyPed(PedHash.Prisguard01SMM,
                                    new Vector3(1696.3720f, 2650.8440f, 44.5650f), 0.0f,
                                    7.0f, 7.0f, 7.0f, 0.7f, BlipSprite.Enemy,
                                    BlipColor.Red, true, WeaponHash.Pistol),
                                new EnemyPed(PedHash.Prisguard01SMM,
                                    new Vector3(1723.5550f, 2495.1920f, 44.5650f), 0.0f,
                                    7.0f, 7.0f, 7.0f, 0.7f, BlipSprite.Enemy,
                                    BlipColor.Red, true, WeaponHash.Pistol),
                                new EnemyPed(PedHash.Prisguard01SMM,
                                    new Vector3(1748.0210f, 2567.7830f, 57.8950f), 0.0f,
                                    7.0f, 7.0f, 7.0f, 0.7f, BlipSprite.Enemy,
                                    BlipColor.Red, true, WeaponHash.Pistol),
                                new EnemyPed(PedHash.Prisguard01SMM,
                                    new Vector3(1695.3650f, 2535.3870f, 53.8820f), 0.0f,
                                    7.0f, 7.0f, 7.0f, 0.7f, BlipSprite.Enemy,
                                    BlipColor.Red, true, WeaponHash.Pistol),
                                new EnemyPed(PedHash.Prisguard01SMM,
                                    new Vector3(1739.335f, 2487.0550f, 54.1480f), 0.0f, 7.0f,
                                    7.0f, 7.0f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol),
                                new EnemyPed(PedHash.Prisguard01SMM,
                                    new Vector3(1743.8140f, 2479.6650f, 54.1480f), 0.0f, 7.0f,
                                    7.0f, 7.0f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol),
                                new EnemyPed(PedHash.Prisguard01SMM,
                                    new Vector3(1780.2940f, 2503.3790f, 54.1480f), 0.0f, 7.0f,
                                    7.0f, 7.0f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol),
                                new EnemyPed(PedHash.Prisguard01SMM,
                                    new Vector3(1700.1600f, 2652.7100f, 44.5650f), 0.0f, 7.0f,
                                    7.0f, 7.0f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol),
                                new EnemyPed(PedHash.Prisguard01SMM,
                                    new Vector3(1721.3640f, 2687.2440f, 54.4160f), 0.0f, 7.0f,
                                    7.0f, 7.0f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol),
                                new EnemyPed(PedHash.Prisguard01SMM,
                                    new Vector3(1694.5380f, 2611.9000f, 44.5650f), 0.0f, 7.0f,
                                    7.0f, 7.0f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol)
                            });
                            foreach (EnemyPed enemy in EnemyPool.ToList())
                            {
                                enemy.Heading = 180.0f;
                                enemy.Handle.BlockPermanentEvents = true;
                                enemy.PedConeEnabled = false;
                            }

                            // The scene is anchored to the bus's actual position and rotation, so
                            // the exit animations line up with wherever the bus stopped.
                            sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, PrisonBus.Position.X,
                                PrisonBus.Position.Y, PrisonBus.Position.Z, PrisonBus.Rotation.X,
                                PrisonBus.Rotation.Y, PrisonBus.Rotation.Z, 2, false, false, 1.0f, 0.0f, 1.0f);
                            Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, driverPed, sceneanim,
                                "ANIM@HEISTS@PRISON_HEISTIG_2_P1_EXIT_BUS", "exit_bus_player_guard", 1000f, -2f,
                                65540,
                                0, 1000f, 0);
                            Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, cuffedPed, sceneanim,
                                "ANIM@HEISTS@PRISON_HEISTIG_2_P1_EXIT_BUS", "exit_bus_player_prisoner", 1000f,
                                -2f, 65540,
                                0, 1000f, 0);
                            Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, PrisonBus, sceneanim,
                                "exit_bus_bus", "ANIM@HEISTS@PRISON_HEISTIG_2_P1_EXIT_BUS", 1f,
                                -1f, 0, 1148846080);
                            Function.Call(Hash.PLAY_SYNCHRONIZED_CAM_ANIM, DefaultAnimatedCamera, sceneanim,
                                "exit_bus_cam", "ANIM@HEISTS@PRISON_HEISTIG_2_P1_EXIT_BUS", 1000f, -8f, 4);
                            // The animated camera drives the view during the scene. The player's
                            // weapon switching is locked, and the carbine is given if missing and
                            // then selected.
                            World.RenderingCamera = DefaultAnimatedCamera;
                            Game.Player.Character.CanSwitchWeapons = false;
                            if (!driverPed.Weapons.HasWeapon(WeaponHash.SpecialCarbine))
                            {
                                driverPed.Weapons.Give(WeaponHash.SpecialCarbine, 1000, true, true);
                            }

                            driverPed.Weapons.Select(WeaponHash.SpecialCarbine);
                            // Waits until phase 0.2, then spawns Rashkovsky while the scene keeps
                            // playing.
                            while (Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, sceneanim) < 0.2f)
                            {
                                Script.Wait(0);
                            }

                            waittimer = 5000 + Game.GameTime;
                            // Creation is attempted again on every frame until it returns a ped.
                            // An exception is thrown after 5000 ms.
                            while (Rashkovsky == null)
                            {
                                if (Game.GameTime > waittimer)
                                {
                                    throw new Exception("ERROR: Timed out while loading Rashkovsky.");
                                }

                                Rashkovsky = World.CreatePed(EntityBase.RequestModel(PedHash.Rashkovsky),
                                    RashkovskySpawn.Position, RashkovskySpawn.Heading);
                                Script.Wait(0);
                            }

                            Rashkovsky.BlockPermanentEvents = true;
                            Script.Wait(1000);
                            waittimer = Game.GameTime + 5000;
                            Function.Call(Hash.REQUEST_ANIM_DICT,
                                "anim@heists@prison_heistig_5_p1_rashkovsky_idle");
                            while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED,
                                "anim@heists@prison_heistig_5_p1_rashkovsky_idle"))
                            {
                                if (Game.GameTime > waittimer)
                                {
                                    throw new Exception(
                                        "ERROR: Timed out while loading anim dict: anim@heists@prison_heistig_5_p1_rashkovsky_idle.");
                                }

                                Script.Wait(0);
                            }

                            // After the idle dictionary loads and a 3000 ms wait, Rashkovsky is
                            // frozen and his ragdoll is blocked. He loops the idle animation until
                            // stage 4 releases him with the same flag value.
                            Script.Wait(3000);
                            Function.Call(Hash.FREEZE_ENTITY_POSITION, Rashkovsky, true);
                            Function.Call(Hash.SET_RAGDOLL_BLOCKING_FLAGS, Rashkovsky, 57360);
                            Function.Call(Hash.TASK_PLAY_ANIM, Rashkovsky,
                                "anim@heists@prison_heistig_5_p1_rashkovsky_idle", "idle_180", 4.0, -4.0, -1, 9, 0,
                                0, 0, 0);
                            // Waits until phase 0.95, so nearly the whole exit scene plays before
                            // control returns.
                            while (Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, sceneanim) < 0.95f)
                            {
                                Script.Wait(0);
                            }

                            Streamings.TakeOwnershipOfSynchronizedScene(sceneanim);
                            Function.Call(Hash.REMOVE_ANIM_DICT, "ANIM@HEISTS@PRISON_HEISTIG_2_P1_EXIT_BUS");
                            GameplayCamera.RelativeHeading = 0.0f;
                            // Switches rendering back to the gameplay camera with a 500 ms ease
                            // before the animated camera is deleted.
                            Function.Call(Hash.RENDER_SCRIPT_CAMS, 0, 1, 500, false, false, false);
                            DefaultAnimatedCamera?.Delete();
                            DefaultAnimatedCamera = null;
                            Function.Call(Hash.DISPLAY_HUD, true);
                            Function.Call(Hash.DISPLAY_RADAR, true);
                            Game.Player.Character.CanSwitchWeapons = true;
                            PrisonBus.StopBringingToHalt();
                            driverPed.Task.ClearAll();
                            cuffedPed.Task.ClearAll();
                            // Setting the state to 0 makes the first stage 3 tick run the alarm
                            // setup. Preparing the alarm here gives it time to load before stage 3
                            // starts it.
                            AlarmSpeechState = 0;
                            Function.Call<bool>(Hash.PREPARE_ALARM, "PRISON_ALARMS");
                            EnemyPool.IsGroupAlerted = true;
                            MissionIndex = 3;
                        }
                    }

                    break;
                // Stage 3: on its first tick it arms Nik, puts him in the player's relationship
                // group, starts the music, turns on the announcer zone, waits 2000 ms and starts
                // the alarm if it is prepared. After that it manages Nik and the two guide points.
                case 3:
                    if (AlarmSpeechState == 0)
                    {
                        Nik.RelationshipGroup = Game.Player.Character.RelationshipGroup;
                        Nik.Weapons.Give(WeaponHash.APPistol, 1000, true, true);
                        Nik.Weapons.Select(WeaponHash.APPistol);
                        Nik.BlockPermanentEvents = true;
                        GlobalMissionSettings?.TriggerMusicEvent("MP_MC_ACTION_HFIN");
                        Function.Call(Hash.SET_AMBIENT_ZONE_STATE,
                            "AZ_COUNTRYSIDE_PRISON_01_ANNOUNCER_ALARM", true);
                        int messagetimer = Game.GameTime + 2000;
                        while (Game.GameTime < messagetimer)
                        {
                            Script.Wait(0);
                        }

                        if (!Function.Call<bool>(Hash.IS_ALARM_PLAYING, "PRISON_ALARMS"))
                        {
                            if (Function.Call<bool>(Hash.PREPARE_ALARM, "PRISON_ALARMS"))
                            {
                                Function.Call(Hash.START_ALARM, "PRISON_ALARMS", false);
                            }
                        }

                        Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                        DialogueController.RunDialogue("pbfau", new Dictionary<int, string> {{4, "AGENT14"}},
                            "PBF_ALARM");
                        AlarmSpeechState = 1;
                    }
                    else if (AlarmSpeechState == 1)
                    {
                        // Within 40 m, Nik is kept in combat. Beyond 40 m, he is told to follow if
                        // not already following. For example, at 50 m the combat branch fails on
                        // distance and the follow task is issued.
                        if (Function.Call<int>(Hash.GET_SCRIPT_TASK_STATUS, Nik,
                                Function.Call<Hash>(Hash.GET_HASH_KEY,
                                    "SCRIPT_TASK_COMBAT_HATED_TARGETS_AROUND_PED_TIMED")) !=
                            (int) TaskStatus.Performing &&
                            Nik.Position.DistanceTo(Game.Player.Character.Position) < 40.0f)
                        {
                            Function.Call(Hash.TASK_COMBAT_HATED_TARGETS_AROUND_PED_TIMED, Nik, 100.0f, -1, 0);
                        }
                        else if (Function.Call<int>(Hash.GET_SCRIPT_TASK_STATUS, Nik,
                                     Function.Call<Hash>(Hash.GET_HASH_KEY, "SCRIPT_TASK_FOLLOW_TO_OFFSET_OF_ENTITY")) !=
                                 (int) TaskStatus.Performing)
                        {
                            if (Nik.Position.DistanceTo(Game.Player.Character.Position) > 40.0f)
                            {
                                Function.Call(Hash.TASK_FOLLOW_TO_OFFSET_OF_ENTITY, Nik, Game.Player.Character, 0.0f,
                                    0.0f, 0.0f, 14.0f, -1, 17.0f, true);
                            }
                        }
                    }

                    // The first pass creates the guide blip and returns, so the distance check
                    // starts on the next tick.
                    if (PrisonGuideBlip == null)
                    {
                        PrisonGuideBlip = World.CreateBlip(PrisonGuidePoints[0]);
                        return;
                    }

                    if (Game.Player.Character.Position.DistanceTo(PrisonGuidePoints[GuidePointIndex]) < 3f)
                    {
                        if (GuidePointIndex == 1)
                        {
                            PrisonGuideBlip?.Delete();
                            PrisonGuideBlip = null;
                            MissionIndex = 4;
                            return;
                        } 
                        else if (GuidePointIndex == 0)
                        {
                            GuidePointIndex++;
                            PrisonGuideBlip.Sprite = BlipSprite.Standard;
                            PrisonGuideBlip.Color = BlipColor.Yellow;
                            PrisonGuideBlip.Position = PrisonGuidePoints[GuidePointIndex];
                        }
                    }
                    else
                    {
                        ShowSubtitle("Make your way through the ~y~prison ~w~to Rashkoskvy.");
                    }

                    break;
                // Stage 4: reach Rashkovsky. The blip is created on one tick, and its sprite and
                // colour are set on each tick after that.
                case 4:
                    if (RashkovskyBlip == null)
                    {
                        RashkovskyBlip = Rashkovsky.AddBlip();
                        return;
                    }

                    RashkovskyBlip.Sprite = BlipSprite.Enemy;
                    RashkovskyBlip.Color = BlipColor.Blue;
                    ShowSubtitle("Collect ~b~Rashkoskvy.");
                    // Within 9 m of his spawn, the player is hidden from police and peds during
                    // the switch. The cutscene plays, the guard pool is replaced with a fresh one,
                    // and NOOSE vans and units are then spawned.
                    if (Game.Player.Character.Position.DistanceTo(RashkovskySpawn.Position) < 9.0f)
                    {
                        Function.Call(Hash.SET_POLICE_IGNORE_PLAYER, Game.Player.Character, true);
                        Function.Call(Hash.SET_EVERYONE_IGNORE_PLAYER, Game.Player.Character, true);
                        HudHandler.DisplayHUD = false;
                        HudHandler.DisplayRadar = false;
                        Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "CHECKPOINT_PERFECT", "HUD_MINI_GAME_SOUNDSET");
                        int movetimer = Game.GameTime + 1000;
                        while (Game.GameTime < movetimer)
                        {
                            Script.Wait(0);
                        }

                        Cutscenes.LoadCutscene("mph_pri_fin_mcs1");
                        Cutscenes.StartCutscene();
                        EnemyPool?.Clear();
                        EnemyPool = null;
                        EnemyPool = new EnemyPool();
                        // Rashkovsky is hidden on every frame while the cutscene is active. He
                        // becomes visible again after it ends.
                        while (Game.IsCutsceneActive)
                        {
                            Rashkovsky.IsVisible = false;
                            Script.Wait(0);
                        }

                        Vector3[] noosevanpos =
                        {
                            new Vector3(1797.762f, 2631.361f, 44.56500f),
                            new Vector3(1862.083f, 2617.498f, 44.67200f)
                        };
                        // Both riot vans get sirens on and two doors opened.
                        NooseVan = World.CreateVehicle(VehicleHash.Riot, noosevanpos[0]);
                        NooseVan.IsSirenActive = true;
                        Function.Call(Hash.SET_VEHICLE_DOOR_OPEN, NooseVan, 2, true, true);
                        Function.Call(Hash.SET_VEHICLE_DOOR_OPEN, NooseVan, 3, true, true);
                        NooseVan2 = World.CreateVehicle(VehicleHash.Riot, noosevanpos[1]);
                        NooseVan2.IsSirenActive = true;
                        Function.Call(Hash.SET_VEHICLE_DOOR_OPEN, NooseVan2, 2, true, true);
                        Function.Call(Hash.SET_VEHICLE_DOOR_OPEN, NooseVan2, 3, true, true);

                        Vector3[] enemypos =
                        {
                            new Vector3(1614.546f, 2594.008f, 54.63400f), new Vector3(1783.429f, 2647.551f, 44.56500f),
                            new Vector3(1756.167f, 2646.897f, 44.56500f), new Vector3(1786.443f, 2675.61f, 54.19800f),
                            new Vector3(1717.957f, 2675.206f, 44.56500f), new Vector3(1655.132f, 2544.368f, 44.56500f),
                            new Vector3(1655.481f, 2553.424f, 44.56500f), new Vector3(1619.133f, 2546.027f, 44.56500f),
                            new Vector3(1631.919f, 2561.033f, 44.56500f), new Vector3(1612.398f, 2561.962f, 44.56500f),
                            new Vector3(1623.747f, 2551.306f, 44.56500f), new Vector3(1592.053f, 2534.97f, 54.19800f),
                            new Vector3(1624.604f, 2569.198f, 44.56500f), new Vector3(1615.656f, 2583.098f, 44.56500f),
                            new Vector3(1716.423f, 2619.296f, 44.56500f), new Vector3(1716.715f, 2641.087f, 44.56500f),
                            new Vector3(1716.737f, 2655.187f, 44.56500f), new Vector3(1669.755f, 2630.987f, 44.56500f),
                            new Vector3(1644.016f, 2664.931f, 54.19800f), new Vector3(1701.097f, 2703.144f, 54.19800f),
                            new Vector3(1784.972f, 2667.915f, 54.14500f), new Vector3(1732.497f, 2707.297f, 54.19800f),
                            new Vector3(1749.426f, 2652.532f, 44.56500f), new Vector3(1660.334f, 2502.552f, 44.56500f),
                            new Vector3(1732.188f, 2702.611f, 54.19800f), new Vector3(1616.514f, 2552.094f, 44.56500f),
                            new Vector3(1856.648f, 2615.425f, 44.67200f), new Vector3(1859.143f, 2612.791f, 44.67200f)
                        };
                        // The bound of 28 matches the enemypos array. ToList()[e] refers to the
                        // enemy just added only because the pool was created empty at the line
                        // above.
                        for (int e = 0; e < 28; e++)
                        {
                            EnemyPool.Add(new EnemyPed(PedHash.Swat01SMY, enemypos[e], 90.0f, 7.0f, 7.0f, 7.0f,
                                0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.SMG));
                            EnemyPool.ToList()[e].PedConeEnabled = false;
                        }

                        EnemyPool.IsGroupAlerted = true;
                        // Rashkovsky is unfrozen and his ragdoll flags cleared with the same value
                        // set in stage 2. He is then made visible, allied to the player and armed.
                        // AlwaysKeepTask and invincibility keep him on task through the firefight.
                        Function.Call(Hash.FREEZE_ENTITY_POSITION, Rashkovsky, false);
                        Function.Call(Hash.CLEAR_RAGDOLL_BLOCKING_FLAGS, Rashkovsky, 57360);
                        Rashkovsky.IsVisible = true;
                        Rashkovsky.RelationshipGroup = Game.Player.Character.RelationshipGroup;
                        Rashkovsky.Weapons.Give(WeaponHash.Pistol, 1000, true, true);
                        Rashkovsky.Weapons.Select(WeaponHash.Pistol);
                        Rashkovsky.Task.ClearAll();
                        Rashkovsky.AlwaysKeepTask = true;
                        Rashkovsky.IsInvincible = true;
                        // The player is healed, the ignore flags are cleared, the HUD returns, and
                        // the wanted cap is raised to 5 for the escape.
                        Game.Player.Character.Health = Game.Player.Character.MaxHealth;
                        Function.Call(Hash.SET_POLICE_IGNORE_PLAYER, Game.Player.Character, false);
                        Function.Call(Hash.SET_EVERYONE_IGNORE_PLAYER, Game.Player.Character, false);
                        HudHandler.DisplayHUD = true;
                        HudHandler.DisplayRadar = true;
                        Mission.MaxWantedLevel = 5;
                        // Nik is placed at a fixed offset from the player so he joins the fight
                        // right away.
                        Nik.Position = Game.Player.Character.Position + new Vector3(5.0f, 4.0f, -1.0f);
                        Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
                        DialogueController.RunDialogue("pbfau", new Dictionary<int, string> {{4, "AGENT14"}},
                            "PBF_CLEAR");
                        MissionIndex = 5;
                    }

                    break;
                // Stage 5: clear the NOOSE. Beyond 40 m from Rashkovsky, only UpdateEscorts runs
                // and the tick returns early, so combat tasks and the all-dead check wait until
                // the player is back with him.
                case 5:
                    if (Game.Player.Character.Position.DistanceTo(Rashkovsky.Position) > 40.0f)
                    {
                        UpdateEscorts();
                        return;
                    }

                    ShowSubtitle("Clear the area of ~r~NOOSE.");
                    if (Function.Call<int>(Hash.GET_SCRIPT_TASK_STATUS, Rashkovsky,
                            Function.Call<Hash>(Hash.GET_HASH_KEY, "SCRIPT_TASK_COMBAT_HATED_TARGETS_AROUND_PED_TIMED")) !=
                        (int) TaskStatus.Performing)
                    {
                        Function.Call(Hash.TASK_COMBAT_HATED_TARGETS_AROUND_PED_TIMED, Rashkovsky, 100.0f, -1, 0);
                    }

                    if (Function.Call<int>(Hash.GET_SCRIPT_TASK_STATUS, Nik,
                            Function.Call<Hash>(Hash.GET_HASH_KEY, "SCRIPT_TASK_COMBAT_HATED_TARGETS_AROUND_PED_TIMED")) !=
                        (int) TaskStatus.Performing)
                    {
                        Function.Call(Hash.TASK_COMBAT_HATED_TARGETS_AROUND_PED_TIMED, Nik, 100.0f, -1, 0);
                    }

                    // Once every pooled enemy is dead, a fresh gate blip is created and stage 6
                    // begins.
                    if (EnemyPool.IsGroupAllDead)
                    {
                        PrisonBlip = World.CreateBlip(PrisonGatePosition);
                        PrisonBlip.Sprite = BlipSprite.Standard;
                        PrisonBlip.Color = BlipColor.Yellow;
                        MissionIndex = 6;
                    }

                    break;
                // Stage 6: leave the prison. The gate blip shows only while the player is within
                // 40 m of Rashkovsky.
                case 6:
                    UpdateEscorts();
                    if (Game.Player.Character.Position.DistanceTo(Rashkovsky.Position) < 40.0f)
                    {
                        PrisonBlip.Alpha = 255;
                        ShowSubtitle("Leave the ~y~prison ~w~with ~b~Rashkoskvy.");
                    }
                    else
                    {
                        PrisonBlip.Alpha = 0;
                    }

                    // Both the player and Rashkovsky must be within 14 m of the gate. Only then
                    // does the Velum spawn and stage 7 begin.
                    if (Game.Player.Character.Position.DistanceTo(PrisonGatePosition) < 14.0f)
                    {
                        if (Rashkovsky.Position.DistanceTo(PrisonGatePosition) < 14.0f)
                        {
                            PrisonBlip?.Delete();
                            PrisonBlip = null;
                            Velum2 = World.CreateVehicle(EntityBase.RequestModel(VehicleHash.Velum2), VelumSpawn.Position,
                                VelumSpawn.Heading);
                            AddVelumBlip();
                            MissionIndex = 7;
                        }
                    }

                    break;
                case 7:
                    UpdateEscorts();
                    UpdateVelumBoarding();
                    break;
                case 8:
                    UpdateEscorts();
                    UpdateDropZoneStage();
                    break;
                case 9:
                    UpdateNikParachute();
                    UpdateBeachRegroup();
                    break;
                // Stage 10: the Buzzard is unfrozen within 500 m. Boarding and the flight back run
                // only while Nik is within 10 m of the player.
                case 10:
                    if (Game.Player.Character.Position.DistanceTo(Buzzard.Position) < 500.0f)
                    {
                        Buzzard.IsPositionFrozen = false;
                    }

                    if (Nik.Position.DistanceTo(Game.Player.Character.Position) > 10.0f)
                    {
                        ShowSubtitle("Wait for your team to regroup.");
                    }
                    else
                    {
                        UpdateBuzzardReturn();
                    }

                    break;
            }
        }
    }
}
