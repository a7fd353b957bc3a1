/*
 * Holds a position plus a heading in one value; Position copies X, Y and Z in and out as a Vector3
 * and leaves Heading unchanged.
 */
using GTA.Math;

namespace LanviTec.GameWorld
{
	public struct Vector4
	{
		public float X;
		public float Y;
		public float Z;
		public float Heading { get; set; }
		
		public static Vector4 Zero => new Vector4(0, 0, 0, 0);
		
		public Vector4(float x, float y, float z, float h)
		{
			X = x;
			Y = y;
			Z = z;
			Heading = h;
		}
		
		public Vector3 Position
		{
			get => new Vector3(X, Y, Z);
			set
			{
				X = value.X;
				Y = value.Y;
				Z = value.Z;
			}
		}
	}
}
