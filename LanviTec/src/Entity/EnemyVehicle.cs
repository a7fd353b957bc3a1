/*
 * Spawns a vehicle with four armed enemy peds seated in it and puts a red enemy blip on the
 * vehicle. A per-frame Update then drives their behavior. The driver is kept on a vehicle mission
 * against the player or the player's vehicle, and the other living occupants are sent to fight the
 * player while the player is in a vehicle. Each ped's own blip is hidden while it sits in this
 * vehicle and removed when it dies, and once all four are dead the vehicle blip goes too. Dispose
 * deletes the vehicle, its blip and every ped.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using System.Linq;

namespace LanviTec.Entity
{
    public class EnemyVehicle
    {
        public Vehicle Handle;
        public Blip Blip;
        public EnemyPed[] Peds;

        /// <summary>
        /// Heading defaults to 0, since new float() is zero.
        /// </summary>
        public EnemyVehicle(VehicleHash vehicleHash, PedHash pedHash,  Vector3 position, float heading = new float())
        {
            Handle = World.CreateVehicle(EntityBase.RequestModel(vehicleHash), position, heading);

            // All four peds are created at the vehicle's position with identical settings and then
            // warped into seats, so the spawn spot only matters until SetIntoVehicle runs.
            Peds = new EnemyPed[] {
            new EnemyPed(pedHash, position, heading, 7.0f, 7.0f, 7.0f, 0.7f, BlipSprite.Enemy, BlipColor.Red,true, WeaponHash.MicroSMG),
            new EnemyPed(pedHash, position, heading, 7.0f, 7.0f, 7.0f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.MicroSMG),
            new EnemyPed(pedHash, position, heading, 7.0f, 7.0f, 7.0f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.MicroSMG),
            new EnemyPed(pedHash, position, heading, 7.0f, 7.0f, 7.0f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.MicroSMG)};
            // Index 0 is seated as the driver, but Update never relies on the index. It finds the
            // driver by comparing each ped against whoever is actually on the driver seat.
            Peds[0].Handle.SetIntoVehicle(Handle, VehicleSeat.Driver);
            Peds[1].Handle.SetIntoVehicle(Handle, VehicleSeat.Passenger);
            Peds[2].Handle.SetIntoVehicle(Handle, VehicleSeat.LeftRear);
            Peds[3].Handle.SetIntoVehicle(Handle, VehicleSeat.RightRear);

            Blip = Handle.AddBlip();
            Blip.Sprite = BlipSprite.Enemy;
            Blip.Color = BlipColor.Red;
            Blip.Name = "Enemy";
        }

        /// <summary>
        /// Same as the other constructor, except that the vehicle model is looked up by a name
        /// string.
        /// </summary>
        public EnemyVehicle(string modelID, PedHash pedHash, Vector3 position, float heading = new float())
        {
            Handle = World.CreateVehicle(EntityBase.RequestModel(modelID), position, heading);

            Peds = new EnemyPed[] {
            new EnemyPed(pedHash, position, heading, 7.0f, 7.0f, 7.0f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.MicroSMG),
            new EnemyPed(pedHash, position, heading, 7.0f, 7.0f, 7.0f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.MicroSMG),
            new EnemyPed(pedHash, position, heading, 7.0f, 7.0f, 7.0f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.MicroSMG),
            new EnemyPed(pedHash, position, heading, 7.0f, 7.0f, 7.0f, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.MicroSMG)};
            Peds[0].Handle.SetIntoVehicle(Handle, VehicleSeat.Driver);
            Peds[1].Handle.SetIntoVehicle(Handle, VehicleSeat.Passenger);
            Peds[2].Handle.SetIntoVehicle(Handle, VehicleSeat.LeftRear);
            Peds[3].Handle.SetIntoVehicle(Handle, VehicleSeat.RightRear);

            Blip = Handle.AddBlip();
            Blip.Sprite = BlipSprite.Enemy;
            Blip.Color = BlipColor.Red;
            Blip.Name = "Enemy";
        }

        public void Update()
        {
            if (Peds?.Length == 0) { return; }
            for (int c = 0; c < Peds.Length; c++)
            {
                if (!Peds[c].IsDead)
                {
                    // The driver role goes to whoever sits on the driver seat now, so a passenger
                    // who ends up there gets the chase task instead.
                    if (Handle.GetPedOnSeat(VehicleSeat.Driver) == Peds[c].Handle)
                    {
                        // A new task is issued only while the status differs from 1, so a mission
                        // that is already running is not restarted every frame.
                        if (Function.Call<int>(Hash.GET_SCRIPT_TASK_STATUS, Peds[c].Handle, Function.Call<Hash>(Hash.GET_HASH_KEY, "SCRIPT_TASK_VEHICLE_MISSION")) != 1)
                        {
                            // Targets the player's vehicle when the player is in one, and the
                            // player ped otherwise; all other arguments are the same in both
                            // calls.
                            if (Game.Player.Character.IsInVehicle())
                            {
                                Function.Call(Hash.TASK_VEHICLE_MISSION, Peds[c].Handle, Handle, Game.Player.Character.CurrentVehicle, 6, 30.0f, 1076642365, 350.0f, -1.0f, true);
                            }
                            else
                            {
                                Function.Call(Hash.TASK_VEHICLE_MISSION_PED_TARGET, Peds[c].Handle, Handle, Game.Player.Character, 6, 30.0f, 1076642365, 350.0f, -1.0f, true);
                            }
                        }
                    }
                    else
                    {
                        if (Function.Call<int>(Hash.GET_SCRIPT_TASK_STATUS, Peds[c].Handle, Function.Call<Hash>(Hash.GET_HASH_KEY, "SCRIPT_TASK_COMBAT_PED")) != 1)
                        {
                            // Non-drivers get no new task while the player is on foot.
                            if (Game.Player.Character.IsInVehicle())
                            {
                                Peds[c].Handle.Task.FightAgainst(Game.Player.Character);
                            }
                        }
                    }

                    // Alpha 0 hides the ped's blip while it rides in this vehicle, so only the
                    // vehicle blip shows; 255 makes it visible again once the ped leaves.
                    if (Peds[c].Handle.IsInVehicle(Handle))
                    {
                        Peds[c].Blip.Alpha = 0;
                    }
                    else
                    {
                        Peds[c].Blip.Alpha = 255;
                    }
                }
                else if (Peds[c].IsDead)
                {
                    Peds[c].Blip?.Delete();
                    Peds[c].Blip = null;
                }
            }
            // The vehicle itself stays in the world after every ped is dead; only the blips are
            // removed here.
            if (Peds.All(p => p.IsDead))
            {
                foreach (EnemyPed x in Peds)
                {
                    x.Blip?.Delete();
                    x.Blip = null;
                }
                Blip?.Delete();
                Blip = null;
            }
        }
        public void Dispose()
        {
            Handle?.Delete();
            Handle?.MarkAsNoLongerNeeded();
            Handle = null;
            Blip?.Delete();
            Blip = null;
            foreach (EnemyPed x in Peds)
            {
                // Null entries are skipped, and each remaining ped handles its own cleanup.
                if(x == null) { continue; }
                x.Dispose();
            }
            System.GC.SuppressFinalize(this);
        }
    }
}
