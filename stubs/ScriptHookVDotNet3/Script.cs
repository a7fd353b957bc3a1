// Part of the stand-in for the game host (ScriptHookVDotNet v3 and the game), which can't be had here.
// Script (what the host creates and ticks) and ScriptSettings (INI files).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace GTA
{
	/// <summary>As the host runs scripts: each on a thread of its own, handed over to in turn (one thread runs at a time,
	/// the host's or one script's). RaiseTick runs the script until its tick returns or it calls Wait; a script in Wait
	/// is skipped until its wake time and then resumed where it waits.</summary>
	public abstract class Script
	{
		public event EventHandler Tick;
		public event EventHandler Aborted;

		/// <summary>Thrown by Wait inside a script's thread when the script is aborted while it waits; caught at the thread's top.</summary>
		private sealed class AbortException : Exception { }

		[ThreadStatic] private static Script current; // the script whose thread this is (null on the host's thread)
		private Thread thread;
		private readonly SemaphoreSlim go = new SemaphoreSlim(0), back = new SemaphoreSlim(0);
		private bool waiting, abort;
		private int wakeTime, wakeFrame;
		private Exception error;

		/// <summary>Host side: true once the script was disposed or aborted; such a script is no longer ticked.</summary>
		public bool IsDisposed { get; private set; }

		/// <summary>Lets <paramref name="ms"/> of game time pass (at least one frame). In a script's thread it suspends the
		/// script, as the host does: the host goes on ticking the other scripts and resumes this one once the time has passed.
		/// Called from another thread (library code called directly) it runs the world's frames itself.</summary>
		public static void Wait(int ms)
		{
			if (current != null) current.Suspend(ms);
			else StandIn.Wait(ms);
		}
		public static void Yield() => Wait(0);

		/// <summary>A disposed script stops being ticked.</summary>
		public void Dispose() => IsDisposed = true;

		/// <summary>Host side: runs the tick in the script's thread, or resumes the script from Wait once its wake time has
		/// come, until the tick returns or it waits again. What the tick (or an async void handler) throws is rethrown here.</summary>
		public void RaiseTick()
		{
			if (IsDisposed || waiting && (StandIn.FrameNo < wakeFrame || StandIn.GameTime < wakeTime)) return;
			if (thread == null)
			{
				thread = new Thread(Loop) { IsBackground = true, Name = GetType().FullName };
				thread.Start();
			}
			Resume();
			Exception e = error;
			error = null;
			if (e != null) ExceptionDispatchInfo.Capture(e).Throw();
		}

		/// <summary>Host side: unwinds the script if it is suspended in Wait, ends its thread, then raises Aborted once;
		/// afterwards the script is no longer ticked. (A Wait in the handler lets time pass but doesn't throw InputEndedException.)</summary>
		public void RaiseAborted()
		{
			if (thread != null)
			{
				abort = true;
				Resume();
				thread = null;
			}
			StandIn.Aborting = true;
			try { StandIn.Run(() => Aborted?.Invoke(this, EventArgs.Empty)); }
			finally { IsDisposed = true; StandIn.Aborting = false; }
		}

		/// <summary>Host side: hands over to the script's thread and waits until it hands back.</summary>
		private void Resume()
		{
			go.Release();
			back.Wait();
		}

		/// <summary>Script side (Wait): hands back to the host until resumed.</summary>
		private void Suspend(int ms)
		{
			if (abort) throw new AbortException();
			wakeTime = StandIn.GameTime + System.Math.Max(ms, 0);
			wakeFrame = StandIn.FrameNo + 1;
			waiting = true;
			back.Release();
			go.Wait();
			waiting = false;
			if (abort) throw new AbortException();
		}

		/// <summary>The script's thread: one tick each time the host hands over, until the script is aborted.</summary>
		private void Loop()
		{
			current = this;
			for (go.Wait(); !abort; go.Wait())
			{
				try { StandIn.Run(() => Tick?.Invoke(this, EventArgs.Empty)); }
				catch (Exception e) { if (!abort) error = e; }
				if (abort) break;
				back.Release();
			}
			back.Release();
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
				if (line.Length == 0) continue;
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
			try { return (T)Convert.ChangeType(entry[1], typeof(T), CultureInfo.InvariantCulture); }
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
