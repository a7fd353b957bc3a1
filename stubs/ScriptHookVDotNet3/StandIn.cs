// Part of the stand-in for the game host (ScriptHookVDotNet v3 and the game), which can't be had here.
//
// StandIn drives the stand-in's small world: game time, the player's input, fades, cutscenes,
// conversations, the registry of entities, and what is printed. The example host and the tests use it.
// The input is applied only by the frame loop (Frame), so every script ticked in a frame sees that frame's input.
// Script.Wait in a script's thread suspends that script while the host ticks the others (see Script).
//
// Output, one line each, printed once when it appears (a line identical to one printed in the
// previous frame is not printed again); events marked (each) print on every call:
//   subtitle: TEXT                 help: TEXT                  loading: TEXT
//   notification: TEXT (each)      notification: SENDER: TEXT (each; a feed message with a sender)
//   text: TEXT                     (text drawn on screen through the text-command natives)
//   scaleform MOVIE.METHOD(ARG, ARG, ...)   (strings in quotes; FRONTEND / FRONTEND_HEADER / HUD<id> for those movies)
//   blip added: SPRITE [NAME] at X Y Z   (at the end of the frame it was made in, so Name/Sprite set later show)
//   blip removed: SPRITE [NAME]
//   fade out MS / fade in MS (each; a fade already going the same way is not restarted)
//   cutscene started: NAME / cutscene ended: NAME (each)
//   conversation: LABEL (each line as it plays, 2 s a line)
//   sound: NAME SET (each)         music: EVENT (each)         explosion: TYPE at X Y Z (each)
//   grip reduced: MODEL            (SET_VEHICLE_REDUCE_GRIP on a vehicle, while a script sets it every frame)
//   input: unknown LINE            (an input line the parser doesn't know)
//   host: …                         (what the example host says: scripts started, exceptions)
//
// Text: the game's text can't be had, so labels answer with themselves (Game.GetLocalizedString,
// text components, conversation lines). DOES_TEXT_LABEL_EXIST: see StandIn.TextLabels.
//
// Input lines (StandIn.Input), applied in order as game time passes (see ApplyInput):
//   CONTROL     the name of a GTA.Control: pressed for one frame (just pressed / pressed that frame,
//               just released the next); the next line applies in the next frame
//   goto X Y Z  moves the player's ped (with the vehicle it is in)
//   wait MS     lets MS of game time pass before the next line
//   enter       the player's ped gets into the nearest other vehicle within EnterRange (10 m): the driver's
//               seat if no living ped sits there (a dead one is put out), else the first free seat
//               (prints "input: no vehicle within 10 m" when there is none)
//   leave       the player's ped gets out of its vehicle (standing where the vehicle is)
//   kill R      every ped but the player's within R metres dies (health 0; invincible ones too)
//   destroy R   every vehicle within R metres is destroyed (health 0: IsConsideredDestroyed, not driveable)
//   damage R    every prop within R metres is damaged: health DamageHp (500) less
//   (what kill, destroy and damage hit counts as damaged by the player's ped: Entity.HasBeenDamagedBy)
//   die         the player's ped dies; the game respawns it RespawnMs (5 s) later (at the restart override if set)
//   lose        the player loses the cops (wanted level 0)
//   hold C      the control C (a GTA.Control name) is held down: just pressed in this frame, pressed in every frame after
//   release C   the held control C is let go: just released in this frame (hold and release use up their frame too)
//   vehicle M   a vehicle of model M (a GTA.VehicleHash name, else a model name) stands where the player's ped is,
//               as the streets' traffic would have one for the player to take (then "enter" it)
//   type TEXT   the player types TEXT (the rest of the line) into the open on-screen keyboard and confirms it:
//               UPDATE_ONSCREEN_KEYBOARD answers 0 (still editing) from DISPLAY_ONSCREEN_KEYBOARD until such a line,
//               then 1 (confirmed), and GET_ONSCREEN_KEYBOARD_RESULT answers TEXT
//   enter, leave, kill, destroy, damage, die, lose, vehicle and type use up their frame, as a control does: the next line applies
//   in the next frame
//   blank lines and lines starting with # are ignored
//
// The peds' tasks, plainly (no physics, no AI):
//   entering a vehicle (TASK_ENTER_VEHICLE, SET_PED_INTO_VEHICLE, Ped.SetIntoVehicle) seats the ped at once;
//   leaving it (TASK_LEAVE_VEHICLE, Task.LeaveVehicle) puts the ped out at once, where the vehicle is;
//   going or driving somewhere (TASK_PED_SLIDE_TO_COORD, TASK_PARACHUTE_TO_TARGET, TASK_FOLLOW_TO_OFFSET_OF_ENTITY,
//   TASK_VEHICLE_DRIVE_TO_COORD, TASK_VEHICLE_MISSION(_PED_TARGET), TASK_HELI_MISSION, Task.StartVehicleMission,
//   Task.VehicleFollow) arrives TaskMs (3 s) later: the ped, or the vehicle it drives (with everyone in it), is put
//   at the point, or where the target entity is then; a dead ped or a frozen mover doesn't arrive. A new go/drive task,
//   entering/leaving a vehicle or clearing the tasks ends the ped's running one. GET_SCRIPT_TASK_STATUS answers
//   1 (performing) for the running go/drive task's name (SCRIPT_TASK_…), else 7 (finished).
// The player: a dead player's ped is alive again RespawnMs after its death, as the game respawns it.
// The map: its objects can't be had; a search for a model near a point (World.GetNearbyProps, GetClosestProp,
// GET_CLOSEST_OBJECT_OF_TYPE) that finds no prop of it answers a map object of that model made at the searched point,
// a prop like the others, so later searches find the same one (until a script deletes it).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using GTA.Math;
using GTA.UI;

namespace GTA
{
	public static partial class StandIn
	{
		/// <summary>Game time that passes each frame.</summary>
		public const int FrameMs = 50;

		/// <summary>How long a ped's task to go or drive somewhere takes to arrive.</summary>
		public const int TaskMs = 3000;
		/// <summary>How long after its death the player's ped is alive again (the game respawns the player).</summary>
		public const int RespawnMs = 5000;
		/// <summary>How much health the input line "damage" takes from a prop.</summary>
		public const int DamageHp = 500;
		/// <summary>How near a vehicle must be for the input line "enter".</summary>
		public const float EnterRange = 10f;

		/// <summary>Thrown by Script.Wait outside a script's thread once the input is used up and IdleLimitMs more game time has passed.</summary>
		public sealed class InputEndedException : Exception
		{
			public InputEndedException() : base("The player's input has ended.") { }
		}

		/// <summary>Everything printed, in order.</summary>
		public static List<string> Lines { get; } = new List<string>();
		/// <summary>Where printed lines also go (default Console.Out; null = nowhere).</summary>
		public static TextWriter Output { get; set; } = Console.Out;
		/// <summary>The content packs present; IS_DLC_PRESENT answers from it.</summary>
		public static HashSet<string> ContentPacks { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		/// <summary>When set, GET_RANDOM_INT/FLOAT_IN_RANGE answer it (clamped into the range).</summary>
		public static int? FixedRandom { get; set; }
		/// <summary>Game time after the end of the input until InputEnded (the host stops; Script.Wait outside a script's thread throws InputEndedException).</summary>
		public static int IdleLimitMs { get; set; } = 10000;

		/// <summary>True while input lines are queued or a "wait" line is running.</summary>
		public static bool InputPending => input.Count > 0 || GameTime < inputWaitUntil;
		/// <summary>True once the input is used up and IdleLimitMs of game time has passed since.</summary>
		public static bool InputEnded => !InputPending && GameTime - inputUsedUpAt >= IdleLimitMs;

		internal static int GameTime;
		internal static int FrameNo;
		internal static readonly Dictionary<int, PoolObject> Objects = new Dictionary<int, PoolObject>();
		internal static readonly HashSet<string> Loaded = new HashSet<string>();
		internal static readonly Dictionary<int, string> Names = new Dictionary<int, string>();
		internal static Ped PlayerPed;
		internal static Camera RenderingCamera;
		internal static TimeSpan TimeOfDay;
		internal static int LastSoundId, LastNotificationId;
		internal static readonly HashSet<int> Disabled = new HashSet<int>();
		internal static bool AllControlsDisabled;
		internal static bool Aborting;

		private static int nextHandle;
		private static readonly Queue<string> input = new Queue<string>();
		private static int inputWaitUntil, inputUsedUpAt;
		private static string typed; // the text of the last "type" line since the on-screen keyboard was displayed, else null
		private static readonly Dictionary<int, int> pressedFrame = new Dictionary<int, int>();
		private static readonly Dictionary<int, int> heldFrom = new Dictionary<int, int>(); // the controls held down, from the frame "hold" pressed them
		private static HashSet<string> shownThisFrame = new HashSet<string>(), shownLastFrame = new HashSet<string>();
		private static readonly List<Blip> newBlips = new List<Blip>();
		private static Random random = new Random(1);
		private static bool fadedOut;
		private static int fadeEnd;
		private sealed class Move { public Ped Ped; public Entity Mover, Target; public Vector3 To; public int Task, Until; }
		private static readonly Dictionary<int, Move> moves = new Dictionary<int, Move>(); // the running go/drive task of a ped, by handle
		private static int diedAt;
		/// <summary>Where the game restarts the player after death (SET_RESTART_COORD_OVERRIDE); null: where it died.</summary>
		internal static (Vector3 at, float heading)? RestartOverride;

		static StandIn() { Reset(); }

		/// <summary>A fresh world: time 0, only the player's ped, empty log and input, the default packs, all state cleared.</summary>
		public static void Reset()
		{
			GameTime = FrameNo = 0;
			nextHandle = 0;
			Objects.Clear(); Loaded.Clear(); Names.Clear();
			Lines.Clear(); input.Clear(); pressedFrame.Clear(); heldFrom.Clear(); Disabled.Clear(); newBlips.Clear();
			shownThisFrame = new HashSet<string>(); shownLastFrame = new HashSet<string>();
			inputWaitUntil = inputUsedUpAt = 0;
			typed = null;
			AllControlsDisabled = Aborting = false;
			ContentPacks.Clear();
			foreach (string pack in new[] { "mpheist", "mpheist3", "mpheist4", "mpchristmas2017", "lsheists2024_01" }) ContentPacks.Add(pack);
			FixedRandom = null;
			random = new Random(1);
			IdleLimitMs = 10000;
			RenderingCamera = null;
			TimeOfDay = TimeSpan.FromHours(12);
			LastSoundId = LastNotificationId = 0;
			fadedOut = false; fadeEnd = 0;
			moves.Clear(); diedAt = -1; RestartOverride = null;
			World.Weather = Weather.ExtraSunny;
			Game.IsMissionActive = false;
			Game.Player.CanControlCharacter = true;
			Game.Player.WantedLevel = 0;
			GameplayCamera.RelativeHeading = GameplayCamera.RelativePitch = 0f;
			Hud.IsVisible = true;
			LoadingPrompt.Reset();
			ResetNatives();
			PlayerPed = new Ped(PedHash.Franklin, Vector3.Zero, 0f);
		}

		/// <summary>Queues one line of the player's input.</summary>
		public static void Input(string line)
		{
			input.Enqueue(line ?? "");
		}

		/// <summary>Advances the world one frame.</summary>
		public static void Frame()
		{
			EndFrame();
			GameTime += FrameMs;
			FrameNo++;
			Disabled.Clear();
			AllControlsDisabled = false;
			while (input.Count > 0 && GameTime >= inputWaitUntil)
			{
				bool endsFrame = ApplyInput(input.Dequeue().Trim());
				if (input.Count == 0) inputUsedUpAt = System.Math.Max(GameTime, inputWaitUntil);
				if (endsFrame) break;
			}
			FrameTasks();
			Respawn();
			FrameNatives();
		}

		/// <summary>Applies one input line; true when the line uses up this frame. (The one place that knows the input lines.)</summary>
		private static bool ApplyInput(string line)
		{
			if (line.Length == 0 || line.StartsWith("#")) return false;
			string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (w[0] == "wait" && w.Length == 2 && int.TryParse(w[1], out int ms))
			{
				inputWaitUntil = GameTime + ms;
				return true;
			}
			if (w[0] == "goto" && w.Length == 4 && TryFloat(w[1], out float x) && TryFloat(w[2], out float y) && TryFloat(w[3], out float z))
			{
				(PlayerPed.CurrentVehicle ?? (Entity)PlayerPed).Position = new Vector3(x, y, z);
				return false;
			}
			if (w.Length == 1)
				switch (w[0])
				{
					case "enter": Enter(); return true;
					case "leave": PlayerPed.Task.LeaveVehicle(); return true;
					case "die": PlayerPed.Health = 0; return true;
					case "lose": Game.Player.WantedLevel = 0; return true;
				}
			if (w.Length == 2 && w[0] == "kill" && TryFloat(w[1], out float r)) { Hurt<Ped>(r); return true; }
			if (w.Length == 2 && w[0] == "destroy" && TryFloat(w[1], out r)) { Hurt<Vehicle>(r); return true; }
			if (w.Length == 2 && w[0] == "damage" && TryFloat(w[1], out r)) { Hurt<Prop>(r, DamageHp); return true; }
			if (w.Length == 2 && w[0] == "vehicle")
			{
				new Vehicle(Enum.TryParse(w[1], true, out VehicleHash hash) ? new Model(hash) : new Model(w[1]), PlayerPed.Position, PlayerPed.Heading);
				return true;
			}
			if (w[0] == "type" && w.Length > 1)
			{
				typed = line.Substring(4).Trim();
				return true;
			}
			if (w.Length == 2 && (w[0] == "hold" || w[0] == "release") && Enum.TryParse(w[1], true, out Control held) && Enum.IsDefined(typeof(Control), held))
			{
				if (w[0] == "hold") heldFrom[(int)held] = FrameNo;
				else if (heldFrom.Remove((int)held)) pressedFrame[(int)held] = FrameNo - 1;
				return true;
			}
			if (w.Length == 1 && Enum.TryParse(w[0], true, out Control control) && Enum.IsDefined(typeof(Control), control))
			{
				pressedFrame[(int)control] = FrameNo;
				return true;
			}
			Print("input: unknown " + line);
			return false;
		}

		/// <summary>"enter": into the nearest other vehicle within EnterRange, the driver's seat if no living ped sits there, else the first free seat.</summary>
		private static void Enter()
		{
			Vector3 at = PlayerPed.Position;
			Vehicle vehicle = Objects.Values.OfType<Vehicle>().Where(v => v != PlayerPed.CurrentVehicle && v.Position.DistanceTo(at) <= EnterRange)
				.OrderBy(v => v.Position.DistanceTo(at)).FirstOrDefault();
			if (vehicle == null) { Print("input: no vehicle within " + EnterRange + " m"); return; }
			Ped driver = PedOnSeat(vehicle, VehicleSeat.Driver);
			SetIntoVehicle(PlayerPed, vehicle, driver == null || driver.IsDead ? VehicleSeat.Driver : VehicleSeat.Any);
		}

		/// <summary>"kill R" / "destroy R" / "damage R": every ped but the player's / vehicle / prop within R metres of the player's ped
		/// is damaged by it: health 0, or <paramref name="damage"/> less.</summary>
		private static void Hurt<T>(float r, int damage = int.MaxValue) where T : Entity
		{
			foreach (T e in Objects.Values.OfType<T>().Where(e => e != PlayerPed && e.Position.DistanceTo(PlayerPed.Position) <= r).ToList())
			{
				e.Health = System.Math.Max(0, e.Health - damage);
				e.damagedBy = PlayerPed;
			}
		}

		private static bool TryFloat(string s, out float v) => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v);

		/// <summary>kind 0 = pressed, 1 = just pressed, 2 = just released. A control disabled this frame reads false unless asked as disabled.</summary>
		internal static bool ControlState(int control, int kind, bool disabledToo)
		{
			if (!disabledToo && (AllControlsDisabled || Disabled.Contains(control))) return false;
			if (heldFrom.TryGetValue(control, out int from)) return kind == 0 || kind == 1 && from == FrameNo;
			if (!pressedFrame.TryGetValue(control, out int frame)) return false;
			return kind == 2 ? frame == FrameNo - 1 : frame == FrameNo;
		}

		/// <summary>Script.Wait called outside a script's thread (library code called directly): runs the world's frames
		/// (not the scripts' ticks) until <paramref name="ms"/> have passed, at least one frame.</summary>
		internal static void Wait(int ms)
		{
			int end = GameTime + System.Math.Max(ms, 0);
			do
			{
				Frame();
				if (InputEnded && !Aborting) throw new InputEndedException();
			}
			while (GameTime < end);
		}

		// ---- the peds' tasks and the player's respawn ----

		/// <summary>A ped's task to go or drive somewhere (TASK name <paramref name="task"/>): TaskMs later the ped, or the
		/// <paramref name="vehicle"/> it drives, is put at <paramref name="to"/> (an offset from <paramref name="target"/> when one is given).</summary>
		internal static void GoTo(Ped ped, string task, Vehicle vehicle, Vector3 to, Entity target = null)
		{
			if (ped != null) moves[ped.Handle] = new Move { Ped = ped, Mover = (Entity)vehicle ?? ped, Target = target, To = to, Task = Game.GenerateHash(task), Until = GameTime + TaskMs };
		}

		/// <summary>Ends the ped's running go/drive task (a new task, getting in or out of a vehicle, clearing the tasks).</summary>
		internal static void StopTask(Ped ped)
		{
			if (ped != null) moves.Remove(ped.Handle);
		}

		/// <summary>GET_SCRIPT_TASK_STATUS: 1 (performing) while the ped's go/drive task of that name runs, else 7 (finished).</summary>
		internal static int TaskStatus(Ped ped, int task) => ped != null && moves.TryGetValue(ped.Handle, out Move m) && m.Task == task ? 1 : 7;

		/// <summary>The go/drive tasks whose time has come arrive, unless the ped is dead or gone or the mover is frozen.</summary>
		private static void FrameTasks()
		{
			foreach (Move m in moves.Values.Where(m => GameTime >= m.Until).ToList())
			{
				moves.Remove(m.Ped.Handle);
				if (m.Target != null && !m.Target.Exists()) continue;
				if (m.Ped.Exists() && m.Ped.IsAlive && m.Mover.Exists() && !m.Mover.IsPositionFrozen)
					m.Mover.Position = m.Target != null ? m.Target.GetOffsetPosition(m.To) : m.To;
			}
		}

		/// <summary>The game respawns the player: RespawnMs after its death the player's ped is alive again, at the
		/// restart override when one is set (else where it died).</summary>
		private static void Respawn()
		{
			if (PlayerPed.IsAlive) diedAt = -1;
			else if (diedAt < 0) diedAt = GameTime;
			else if (GameTime - diedAt >= RespawnMs)
			{
				PlayerPed.Resurrect();
				if (RestartOverride.HasValue) { PlayerPed.Position = RestartOverride.Value.at; PlayerPed.Heading = RestartOverride.Value.heading; }
			}
		}

		// ---- output ----

		/// <summary>Prints a line (to Output and Lines); the host prints its own messages with it.</summary>
		public static void Print(string line)
		{
			Lines.Add(line);
			Output?.WriteLine(line);
		}

		/// <summary>A one-shot event: printed on every call.</summary>
		internal static void Event(string line) => Print(line);

		/// <summary>Something on screen: printed when it appears, not again while it stays (shown again in the next frame).</summary>
		internal static void Show(string line)
		{
			if (!shownThisFrame.Add(line)) return;
			if (!shownLastFrame.Contains(line)) Print(line);
		}

		private static void EndFrame()
		{
			foreach (Blip blip in newBlips.ToList()) PrintBlipAdded(blip);
			shownLastFrame = shownThisFrame;
			shownThisFrame = new HashSet<string>();
		}

		internal static void BlipAdded(Blip blip) => newBlips.Add(blip);

		internal static void BlipRemoved(Blip blip)
		{
			if (newBlips.Contains(blip)) PrintBlipAdded(blip);
			Print("blip removed: " + BlipText(blip));
		}

		private static void PrintBlipAdded(Blip blip)
		{
			newBlips.Remove(blip);
			Print("blip added: " + BlipText(blip) + " at " + blip.Position);
		}

		private static string BlipText(Blip blip) => blip.Sprite + (string.IsNullOrEmpty(blip.Name) ? "" : " " + blip.Name);

		// ---- fades ----

		internal static bool IsFadedIn => !fadedOut && GameTime >= fadeEnd;
		internal static bool IsFadedOut => fadedOut && GameTime >= fadeEnd;

		internal static void Fade(bool outward, int ms)
		{
			if (fadedOut == outward) return;
			fadedOut = outward;
			fadeEnd = GameTime + System.Math.Max(ms, 0);
			Event((outward ? "fade out " : "fade in ") + ms);
		}

		// ---- the registry of handles ----

		internal static int Register(PoolObject o)
		{
			int handle = ++nextHandle;
			Objects[handle] = o;
			return handle;
		}

		internal static void Unregister(PoolObject o)
		{
			if (Objects.TryGetValue(o.Handle, out var found) && ReferenceEquals(found, o)) Objects.Remove(o.Handle);
		}

		internal static int NewHandle() => ++nextHandle;

		internal static T Get<T>(GTA.Native.InputArgument a) where T : PoolObject =>
			a.Object is T known && known.Exists() ? known : Objects.TryGetValue(a.Int, out var o) ? o as T : null;

		internal static void SetIntoVehicle(Ped ped, Vehicle vehicle, VehicleSeat seat)
		{
			if (vehicle == null) return;
			if (seat == VehicleSeat.Any)
			{
				seat = VehicleSeat.Driver;
				while (PedOnSeat(vehicle, seat) != null) seat++;
			}
			PedOnSeat(vehicle, seat)?.Task.LeaveVehicle();
			StopTask(ped);
			ped.vehicle = vehicle;
			ped.seat = seat;
		}

		internal static Ped PedOnSeat(Vehicle vehicle, VehicleSeat seat) =>
			Objects.Values.OfType<Ped>().FirstOrDefault(p => p.CurrentVehicle != null && p.CurrentVehicle == vehicle && p.seat == seat);

		/// <summary>The name a model was made from, else its enum name, else its hash.</summary>
		internal static string ModelName(int hash)
		{
			if (Names.TryGetValue(hash, out string name)) return name;
			if (Enum.IsDefined(typeof(PedHash), unchecked((uint)hash))) return ((PedHash)unchecked((uint)hash)).ToString();
			if (Enum.IsDefined(typeof(VehicleHash), unchecked((uint)hash))) return ((VehicleHash)unchecked((uint)hash)).ToString();
			return "0x" + hash.ToString("X8");
		}

		internal static int Random(int min, int max) => FixedRandom.HasValue ? System.Math.Max(min, System.Math.Min(max - 1, FixedRandom.Value)) : random.Next(min, System.Math.Max(min, max));

		internal static float Random(float min, float max) => FixedRandom.HasValue ? System.Math.Max(min, System.Math.Min(max, FixedRandom.Value)) : min + (float)random.NextDouble() * (max - min);

		// ---- ticks: exceptions of async void handlers come back to the host ----

		/// <summary>Runs an action (a script's tick) inside the stand-in's SynchronizationContext, runs what was posted
		/// to it (the rest of async void handlers), and rethrows the first exception.</summary>
		public static void Run(Action action)
		{
			SynchronizationContext old = SynchronizationContext.Current;
			var context = new Context();
			SynchronizationContext.SetSynchronizationContext(context);
			Exception first = null;
			try
			{
				try { action(); }
				catch (Exception e) { first = e; }
				while (context.Posted.TryDequeue(out var work))
				{
					try { work(); }
					catch (Exception e) { first = first ?? e; }
				}
			}
			finally { SynchronizationContext.SetSynchronizationContext(old); }
			if (first != null) ExceptionDispatchInfo.Capture(first).Throw();
		}

		private sealed class Context : SynchronizationContext
		{
			internal readonly ConcurrentQueue<Action> Posted = new ConcurrentQueue<Action>();
			public override void Post(SendOrPostCallback d, object state) => Posted.Enqueue(() => d(state));
			public override SynchronizationContext CreateCopy() => this;
		}
	}
}
