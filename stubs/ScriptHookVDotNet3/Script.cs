// Part of the stand-in for the game host (ScriptHookVDotNet v3 and the game), which can't be had here.
// Script (what the host creates and ticks) and ScriptSettings (INI files).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace GTA
{
	public abstract class Script
	{
		public event EventHandler Tick;
		public event EventHandler Aborted;

		/// <summary>Host side: true once the script was disposed or aborted; such a script is no longer ticked.</summary>
		public bool IsDisposed { get; private set; }

		/// <summary>Lets <paramref name="ms"/> of game time pass (at least one frame): runs the world's frames, not other scripts' ticks.</summary>
		public static void Wait(int ms) => StandIn.Wait(ms);
		public static void Yield() => StandIn.Wait(0);

		/// <summary>A disposed script stops being ticked.</summary>
		public void Dispose() => IsDisposed = true;

		/// <summary>Host side: raises Tick once. What an async void handler throws comes back here and is rethrown.</summary>
		public void RaiseTick()
		{
			if (!IsDisposed) StandIn.Run(() => Tick?.Invoke(this, EventArgs.Empty));
		}

		/// <summary>Host side: raises Aborted once; afterwards the script is no longer ticked. (A Wait in the handler
		/// lets time pass but doesn't throw InputEndedException.)</summary>
		public void RaiseAborted()
		{
			StandIn.Aborting = true;
			try { StandIn.Run(() => Aborted?.Invoke(this, EventArgs.Empty)); }
			finally { IsDisposed = true; StandIn.Aborting = false; }
		}
	}

	/// <summary>An INI file: [section] and key=value lines. Names are matched ignoring case.</summary>
	public sealed class ScriptSettings
	{
		private readonly string fileName;
		private readonly List<KeyValuePair<string, List<string[]>>> sections = new List<KeyValuePair<string, List<string[]>>>();

		private ScriptSettings(string fileName) { this.fileName = fileName; }

		/// <summary>Reads the file if it exists, else starts empty. The path is used as given (a backslash stays part of the name).</summary>
		public static ScriptSettings Load(string filename)
		{
			var settings = new ScriptSettings(filename);
			if (!File.Exists(filename)) return settings;
			List<string[]> current = settings.Section("");
			foreach (string raw in File.ReadAllLines(filename))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("//")) continue;
				if (line.StartsWith("[") && line.EndsWith("]")) { current = settings.Section(line.Substring(1, line.Length - 2).Trim()); continue; }
				int eq = line.IndexOf('=');
				if (eq < 0) continue;
				string key = line.Substring(0, eq).Trim();
				current.RemoveAll(kv => string.Equals(kv[0], key, StringComparison.OrdinalIgnoreCase));
				current.Add(new[] { key, line.Substring(eq + 1).Trim() });
			}
			return settings;
		}

		private List<string[]> Section(string name)
		{
			foreach (var s in sections)
				if (string.Equals(s.Key, name, StringComparison.OrdinalIgnoreCase)) return s.Value;
			var list = new List<string[]>();
			sections.Add(new KeyValuePair<string, List<string[]>>(name, list));
			return list;
		}

		public T GetValue<T>(string section, string name, T defaultvalue)
		{
			string[] entry = Section(section).FirstOrDefault(kv => string.Equals(kv[0], name, StringComparison.OrdinalIgnoreCase));
			if (entry == null) return defaultvalue;
			try
			{
				if (typeof(T).IsEnum) return (T)Enum.Parse(typeof(T), entry[1], true);
				return (T)Convert.ChangeType(entry[1], typeof(T), CultureInfo.InvariantCulture);
			}
			catch (Exception) { return defaultvalue; }
		}

		public void SetValue<T>(string section, string name, T value)
		{
			List<string[]> list = Section(section);
			string text = Convert.ToString(value, CultureInfo.InvariantCulture);
			string[] entry = list.FirstOrDefault(kv => string.Equals(kv[0], name, StringComparison.OrdinalIgnoreCase));
			if (entry != null) entry[1] = text;
			else list.Add(new[] { name, text });
		}

		public bool Save()
		{
			var lines = new List<string>();
			foreach (var s in sections)
			{
				if (s.Value.Count == 0) continue;
				if (s.Key.Length > 0) lines.Add("[" + s.Key + "]");
				lines.AddRange(s.Value.Select(kv => kv[0] + "=" + kv[1]));
				lines.Add("");
			}
			try { File.WriteAllLines(fileName, lines); return true; }
			catch (Exception) { return false; }
		}
	}
}
