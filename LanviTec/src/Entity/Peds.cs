/*
 * Wraps a spawned Ped, creating it from a loaded model and exposing its position and heading as
 * properties that read and write the live ped. Hash keeps the integer model hash given at
 * construction. Dispose deletes the ped and drops the reference, after which these properties
 * throw, because Handle is null.
 */
using GTA;
using GTA.Math;

namespace LanviTec.Entity
{
    public class Peds : EntityBase
    {
        public int Hash { get; set; }
        public string ModelID { get; set; }
        public Vector3 Position
        {
            get { return Handle.Position; }
            set
            {
                Handle.Position = value;
            }
        }
        public float Heading
        {
            get { return Handle.Heading; }
            set
            {
                Handle.Heading = value;
            }
        }
        public Ped Handle;

        public Peds(PedHash pedHash, Vector3 position, float heading)
        {
            Hash = (int)pedHash;
            Handle = World.CreatePed(EntityBase.RequestModel(pedHash), position, heading);
            // Position and heading are set again through the properties after creation, directly
            // on the live ped.
            Position = position;
            Heading = heading;
        }

        public Peds(int modelID, Vector3 position, float heading)
        {
            Hash = modelID;
            Handle = World.CreatePed(EntityBase.RequestModel(modelID), position, heading);
            Position = position;
            Heading = heading;
        }
        public void Dispose()
        {
            Handle?.Delete();
            Handle?.MarkAsNoLongerNeeded();
            Handle = null;
        }
    }
}
