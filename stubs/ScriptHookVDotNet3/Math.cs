// Part of the stand-in for the game host (ScriptHookVDotNet v3 and the game), which can't be had here.
using System;
using System.Globalization;

namespace GTA.Math
{
	public struct Vector3 : IEquatable<Vector3>
	{
		public float X;
		public float Y;
		public float Z;

		public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

		public static Vector3 Zero => new Vector3(0f, 0f, 0f);

		public float DistanceTo(Vector3 position)
		{
			float dx = X - position.X, dy = Y - position.Y, dz = Z - position.Z;
			return (float)System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
		}

		public static Vector3 operator +(Vector3 left, Vector3 right) => new Vector3(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
		public static Vector3 operator -(Vector3 left, Vector3 right) => new Vector3(left.X - right.X, left.Y - right.Y, left.Z - right.Z);

		public bool Equals(Vector3 other) => X == other.X && Y == other.Y && Z == other.Z;
		public override bool Equals(object obj) => obj is Vector3 v && Equals(v);
		public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() << 2) ^ (Z.GetHashCode() >> 2);

		/// <summary>"X Y Z", each with up to two decimals (the stand-in's output uses it).</summary>
		public override string ToString() => F(X) + " " + F(Y) + " " + F(Z);

		internal static string F(float v) => System.Math.Round(v, 2).ToString("0.##", CultureInfo.InvariantCulture);
	}
}
