// The example: a small console program that does the game host's part (ScriptHookVDotNet's), with the stand-in as the game.
// It loads LanviTec.dll and LosSantosHeists.dll from its own folder, creates every public non-abstract GTA.Script
// subclass in them, and then each frame advances the world (StandIn.Frame: time, input) and raises Tick on every live
// script. As in the real host each script runs on a thread of its own (Script.RaiseTick hands over to it, one thread
// at a time): a script in Script.Wait is skipped until its time has passed and then resumed, while the others go on
// being ticked. A tick that throws is printed, that script's Aborted is raised and it is ticked no more. At the end of
// the input (and StandIn.IdleLimitMs of game time after it) Aborted is raised on every live script (a script suspended
// in Wait is unwound first).
//
//   mono ScriptHost.exe [--packs a,b,c] [--script X.dll]... [INPUT-FILE]
//   (input from the file, else from standard input until its end; --script loads one more script DLL, as the host loads
//   every DLL in its scripts folder)
//
// Input lines (the player's actions; StandIn.cs's header says more, with the peds' task rules): the name of a
// GTA.Control (pressed for one frame), "goto X Y Z" (with the vehicle the player is in), "wait MS", "enter" (the nearest
// vehicle within 10 m), "leave", "kill R" (the peds within R m die), "destroy R" (the vehicles within R m),
// "damage R" (the props within R m), "die" (respawned 5 s later), "lose" (the cops: wanted level 0),
// "vehicle M" (a vehicle of model M where the player stands, to "enter"), "type TEXT" (typed into the open on-screen
// keyboard and confirmed); # starts a comment.
// "hold C" / "release C" hold a control down over many frames and let it go.
// Run it in a folder of its own: the mod reads and writes scripts\SaveData.ini there. Don't set MONO_IOMAP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GTA;

namespace ScriptHost
{
	public class Host
	{
		/// <summary>The script DLLs, loaded from the host's own folder.</summary>
		public static readonly string[] ScriptFiles = { "LanviTec.dll", "LosSantosHeists.dll" };

		public static int Main(string[] args)
		{
			string file = null;
			var assemblies = new List<Assembly>(LoadScriptFiles());
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--packs" && i + 1 < args.Length)
				{
					StandIn.ContentPacks.Clear();
					foreach (string pack in args[++i].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) StandIn.ContentPacks.Add(pack.Trim());
				}
				else if (args[i] == "--script" && i + 1 < args.Length) assemblies.Add(Assembly.LoadFrom(args[++i]));
				else file = args[i];
			}
			IEnumerable<string> input = file != null ? File.ReadAllLines(file) : ReadAll(Console.In);
			Run(input, assemblies);
			return 0;
		}

		private static IEnumerable<string> ReadAll(TextReader reader)
		{
			var lines = new List<string>();
			for (string line; (line = reader.ReadLine()) != null;) lines.Add(line);
			return lines;
		}

		/// <summary>Queues the input, creates the scripts (from <paramref name="assemblies"/>, else from the DLLs beside the host)
		/// and runs frames until the input has ended. Returns the scripts created.</summary>
		public static List<Script> Run(IEnumerable<string> input, IEnumerable<Assembly> assemblies = null)
		{
			foreach (string line in input) StandIn.Input(line);
			var scripts = new List<Script>();
			foreach (Assembly assembly in assemblies ?? LoadScriptFiles()) scripts.AddRange(CreateScripts(assembly));

			var live = new List<Script>(scripts);
			while (!StandIn.InputEnded && live.Count > 0)
			{
				StandIn.Frame();
				foreach (Script script in live.ToList())
				{
					if (script.IsDisposed) { live.Remove(script); continue; }
					try { script.RaiseTick(); }
					catch (Exception e)
					{
						Report(script, e);
						Abort(script);
						live.Remove(script);
					}
				}
			}
			foreach (Script script in scripts.Where(s => !s.IsDisposed)) Abort(script);
			return scripts;
		}

		private static IEnumerable<Assembly> LoadScriptFiles()
		{
			string folder = Path.GetDirectoryName(typeof(Host).Assembly.Location);
			foreach (string name in ScriptFiles)
			{
				string path = Path.Combine(folder, name);
				if (File.Exists(path)) yield return Assembly.LoadFrom(path);
				else StandIn.Print("host: no " + name);
			}
		}

		/// <summary>Creates every public non-abstract Script subclass of the assembly, as the host does.</summary>
		public static List<Script> CreateScripts(Assembly assembly)
		{
			var scripts = new List<Script>();
			foreach (Type type in assembly.GetTypes().Where(t => t.IsPublic && !t.IsAbstract && typeof(Script).IsAssignableFrom(t)))
			{
				Script script = null;
				try { StandIn.Run(() => script = (Script)Activator.CreateInstance(type)); }
				catch (Exception e) { Report(type.FullName, e); continue; }
				StandIn.Print("host: started " + type.FullName);
				scripts.Add(script);
			}
			return scripts;
		}

		private static void Abort(Script script)
		{
			try { script.RaiseAborted(); }
			catch (Exception e) { Report(script, e); }
		}

		private static void Report(Script script, Exception e) => Report(script.GetType().FullName, e);

		private static void Report(string name, Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			StandIn.Print("host: " + name + " threw " + e.GetType().FullName + ": " + e.Message);
			Console.Error.WriteLine(e);
		}
	}
}
