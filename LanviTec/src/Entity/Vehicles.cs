/*
 * Wraps one spawned vehicle: each constructor loads the model through the inherited RequestModel,
 * creates the vehicle at the given spot and then assigns position and heading again through the
 * properties. Only the matching field is filled: Hash by the VehicleHash constructor, ModelID by
 * the string one. Dispose deletes the vehicle and nulls Handle, after which Position and Heading
 * fail.
 */
using GTA;
using GTA.Math;
using static LanviTec.Entity.EntityBase;

namespace LanviTec.Entity
{
	public class Vehicles : EntityBase
	{
		public int Hash { get; set; }
		public string ModelID { get; set; }
		public Vector3 Position
		{
			get => Handle.Position;
			set => Handle.Position = value;
		}
		public float Heading
		{
			get => Handle.Heading;
			set => Handle.Heading = value;
		}
		public Vehicle Handle;
		public Vehicles(VehicleHash hash, Vector3 position, float heading)
		{
			Hash = (int)hash;
			Handle = World.CreateVehicle(RequestModel(hash), position, heading);
			Position = position;
			Heading = heading;
		}
		public Vehicles(string modelID, Vector3 position, float heading)
		{
			ModelID = modelID;
			Handle = World.CreateVehicle(RequestModel(modelID), position, heading);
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
