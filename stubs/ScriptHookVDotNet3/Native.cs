// Part of the stand-in for the game host (ScriptHookVDotNet v3 and the game), which can't be had here.
// Function.Call: the natives are answered by the stand-in (StandIn.Natives.cs); the result is
// converted to the asked type (bool, int, float, string, Vector3, Hash, or the object of a handle).
using System;
using GTA.Math;

namespace GTA.Native
{
	public static class Function
	{
		public static void Call(Hash hash, params InputArgument[] arguments) => StandIn.Native(hash, arguments ?? new InputArgument[0]);

		public static T Call<T>(Hash hash, params InputArgument[] arguments) => Convert<T>(StandIn.Native(hash, arguments ?? new InputArgument[0]));

		private static T Convert<T>(object result)
		{
			if (result == null) return default;
			if (result is T same) return same;
			Type t = typeof(T);
			if (typeof(PoolObject).IsAssignableFrom(t))
				return StandIn.Objects.TryGetValue(Number(result), out var o) && o is T obj ? obj : default;
			if (t == typeof(bool)) return (T)(object)(Number(result) != 0);
			if (t == typeof(int)) return (T)(object)Number(result);
			if (t == typeof(float)) return (T)(object)(result is double d ? (float)d : result is float f ? f : Number(result));
			if (t == typeof(Hash)) return (T)(object)(Hash)unchecked((uint)Number(result));
			return default;
		}

		private static int Number(object value) => value is bool b ? (b ? 1 : 0) : value is float f ? (int)f : value is double d ? (int)d
			: value is PoolObject p ? p.Handle : value is IConvertible ? unchecked((int)System.Convert.ToInt64(value)) : 0;
	}

	/// <summary>An argument of a native: a number, text, an object (by its handle) or a pointer.</summary>
	public unsafe class InputArgument
	{
		/// <summary>long (integers, bools, enums, handles), double (floats), string, IntPtr (pointers) or null.</summary>
		internal readonly object Value;
		internal readonly PoolObject Object;

		private InputArgument(object value) { Value = value; }
		private InputArgument(PoolObject value) { Object = value; Value = value == null ? 0L : (long)value.Handle; }

		public static implicit operator InputArgument(bool value) => new InputArgument(value ? 1L : 0L);
		public static implicit operator InputArgument(byte value) => new InputArgument((long)value);
		public static implicit operator InputArgument(ushort value) => new InputArgument((long)value);
		public static implicit operator InputArgument(int value) => new InputArgument((long)value);
		public static implicit operator InputArgument(uint value) => new InputArgument((long)unchecked((int)value));
		public static implicit operator InputArgument(float value) => new InputArgument((double)value);
		public static implicit operator InputArgument(double value) => new InputArgument(value);
		public static implicit operator InputArgument(string value) => new InputArgument((object)value);
		public static implicit operator InputArgument(void* value) => new InputArgument(new IntPtr(value));
		public static implicit operator InputArgument(Enum value)
		{
			Type u = Enum.GetUnderlyingType(value.GetType());
			bool unsigned = u == typeof(ulong) || u == typeof(uint) || u == typeof(ushort) || u == typeof(byte);
			return new InputArgument((long)unchecked(unsigned ? (int)System.Convert.ToUInt64(value) : (int)System.Convert.ToInt64(value)));
		}
		public static implicit operator InputArgument(PoolObject value) => new InputArgument(value);

		internal int Int => Value is long l ? (int)l : Value is double d ? (int)d : 0;
		internal float Float => Value is double d ? (float)d : Value is long l ? l : 0f;
		internal bool Bool => Int != 0;
		internal string Text => Value as string ?? (Value is double d ? d.ToString(System.Globalization.CultureInfo.InvariantCulture) : Value?.ToString());
		internal int* Pointer => Value is IntPtr p ? (int*)p : null;

		/// <summary>As the stand-in prints it: numbers plain, strings in quotes.</summary>
		public override string ToString() => Value is string s ? "\"" + s + "\"" : Value is double d ? Vector3.F((float)d) : Value is IntPtr ? "ptr" : Value?.ToString() ?? "null";
	}
}
