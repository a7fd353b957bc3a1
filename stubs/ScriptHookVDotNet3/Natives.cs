// Part of the stand-in for the game host (ScriptHookVDotNet v3 and the game), which can't be had here.
// The natives that this small world answers; every other native does nothing and returns default.
using System;
using System.Collections.Generic;
using System.Linq;
using GTA.Math;
using GTA.Native;

namespace GTA
{
	public static partial class StandIn
	{
		/// <summary>How long a started cutscene plays, in game time: longer than any cutscene time (GET_CUTSCENE_TIME)
		/// that a script waits for.</summary>
		public const int CutsceneMs = 30000;
		/// <summary>How long one line of a scripted conversation plays.</summary>
		public const int ConversationLineMs = 2000;
		/// <summary>How long a synchronized scene takes from phase 0 to 1 at rate 1.</summary>
		public const int SceneMs = 3000;

		private sealed class Scene { public int Start; public float Phase, Rate = 1f; public bool Looped; }

		private static readonly Dictionary<int, string> movies = new Dictionary<int, string>();
		private static readonly Dictionary<int, Scene> scenes = new Dictionary<int, Scene>();
		private static readonly HashSet<int> handles = new HashSet<int>();      // pickups, particle effects, headshots, sequences
		private static readonly HashSet<string> running = new HashSet<string>(); // post effects, doors, render targets
		private static string methodName, textFormat;
		private static readonly List<string> methodArgs = new List<string>(), textParts = new List<string>();
		private static string cutsceneRequested, cutscenePlaying;
		private static int cutsceneStart;
		private static readonly List<string> conversationNext = new List<string>();
		private static List<string> conversation;
		private static int conversationStart, conversationLine;
		private static bool frontendActive, renderPhases;
		private static int frontendMenu, focusedColumn;
		private static readonly Dictionary<int, int> columnRows = new Dictionary<int, int>(), columnHighlight = new Dictionary<int, int>();
		private static readonly Dictionary<int, int> returnValues = new Dictionary<int, int>();
		private static readonly Dictionary<string, string> looks = new Dictionary<string, string>();

		/// <summary>Text labels that exist besides the default rule (see DOES_TEXT_LABEL_EXIST).</summary>
		public static HashSet<string> TextLabels { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		/// <summary>The map's interiors (the game's map can't be had): an entity within Radius metres of an interior's Spot is in it
		/// while its IPL is requested (null: always there); GET_INTERIOR_FROM_ENTITY / GET_INTERIOR_AT_COORDS answer the first
		/// that holds the point, else 0. A fresh world has the eight styles of the Eclipse Towers penthouse (IPL apa_v_mp_h_0N_b)
		/// and the Fleeca bank on the Great Ocean Highway (the hall from its front door to the vault).</summary>
		public static List<Interior> Interiors { get; } = new List<Interior>();

		public sealed class Interior { public int Id; public Vector3 Spot; public float Radius; public string Ipl; }
		/// <summary>The sprites and rectangles drawn, in order, as "sprite TXD TXN X Y W H" and "rect X Y W H R G B A" (DRAW_SPRITE,
		/// DRAW_RECT: centre, size and colour as passed); what the player sees besides text, recorded rather than printed.</summary>
		public static List<string> Drawn { get; } = new List<string>();
		private static int maxWantedLevel = 5;

		internal static bool CutsceneActive => cutscenePlaying != null;

		/// <summary>What the natives last set on a ped's look, as the rest of the native's arguments are printed, or null:
		/// "head blend", "micro morph N", "overlay N", "overlay tint N", "hair tint", "eye colour", "component N"
		/// (e.g. Look(ped, "component 11") = "32 0 0"; GET_PED_DRAWABLE/TEXTURE_VARIATION answer from it).</summary>
		public static string Look(Ped ped, string what) => looks.TryGetValue(ped.Handle + ":" + what, out string v) ? v : null;

		private static void ResetNatives()
		{
			Interiors.Clear();
			foreach (int style in Enumerable.Range(1, 8))
				Interiors.Add(new Interior { Id = 227585 + 768 * (style - 1), Spot = new Vector3(-770f, 335f, 196f), Radius = 20f, Ipl = "apa_v_mp_h_0" + style + "_b" });
			Interiors.Add(new Interior { Id = 174849, Spot = new Vector3(-2958.5f, 482.5f, 15.5f), Radius = 9f });
			movies.Clear(); scenes.Clear(); handles.Clear(); running.Clear(); TextLabels.Clear(); Drawn.Clear();
			maxWantedLevel = 5;
			methodName = textFormat = null; methodArgs.Clear(); textParts.Clear();
			cutsceneRequested = cutscenePlaying = null; cutsceneStart = 0;
			conversationNext.Clear(); conversation = null; conversationStart = conversationLine = 0;
			frontendActive = false; renderPhases = true; frontendMenu = focusedColumn = 0;
			columnRows.Clear(); columnHighlight.Clear(); returnValues.Clear(); looks.Clear();
		}

		/// <summary>What moves on by itself each frame: cutscenes end, conversation lines play, the frontend menu's
		/// highlighted row follows FrontendUp/FrontendDown.</summary>
		private static void FrameNatives()
		{
			MoveFrontendHighlight();
			// Every cutscene ends after the fixed CutsceneMs of game time in this stub, whatever
			// its name. In the game, each cutscene runs for its own length.
			if (cutscenePlaying != null && GameTime - cutsceneStart >= CutsceneMs) StopCutscene();
			if (conversation != null)
			{
				// In this stub each conversation line lasts the fixed ConversationLineMs, while in
				// the game a line lasts as long as its recorded audio. For example, 5000 ms after
				// START_SCRIPT_CONVERSATION the index is 5000 / 2000 = 2, which is the third line.
				int line = (GameTime - conversationStart) / ConversationLineMs;
				if (line >= conversation.Count) conversation = null;
				else if (line != conversationLine) Event("conversation: " + conversation[conversationLine = line]);
			}
		}

		/// <summary>The game's text can't be had: a label exists when it is in TextLabels, or when it is not a numbered
		/// line after the first (NAME_2, NAME_3 …), so that a dialogue root has one line unless TextLabels says more.</summary>
		private static bool LabelExists(string label)
		{
			if (string.IsNullOrEmpty(label)) return false;
			if (TextLabels.Contains(label)) return true;
			int cut = label.LastIndexOf('_');
			return !(cut >= 0 && int.TryParse(label.Substring(cut + 1), out int n) && n > 1);
		}

		private static void StopCutscene()
		{
			if (cutscenePlaying == null) return;
			Event("cutscene ended: " + cutscenePlaying);
			cutscenePlaying = null;
		}

		private static float ScenePhase(int id)
		{
			if (!scenes.TryGetValue(id, out Scene s)) return 0f;
			// The phase moves on by one per SceneMs at rate 1, whatever animations the scene
			// plays, while in the game the scene's length comes from its animations. For example,
			// phase 0 at rate 0.5, 1500 ms later, gives 0 + 1500 * 0.5 / 3000 = 0.25.
			float phase = s.Phase + (GameTime - s.Start) * s.Rate / SceneMs;
			return s.Looped ? (phase > 0f && phase % 1f == 0f ? 1f : phase % 1f) : System.Math.Min(phase, 1f); // a loop reads 1 as it ends
		}

		private static unsafe int HandleOf(InputArgument a) => a.Pointer != null ? *a.Pointer : a.Int;
		private static unsafe void Clear(InputArgument a) { if (a.Pointer != null) *a.Pointer = 0; }
		private static unsafe void Write(InputArgument a, int value) { if (a.Pointer != null) *a.Pointer = value; }
		private static Vector3 V(InputArgument[] a, int i) => new Vector3(a[i].Float, a[i + 1].Float, a[i + 2].Float);
		private static string Key(string kind, InputArgument a) => kind + ":" + (a.Value is string s ? s.ToLowerInvariant() : a.Int.ToString());
		/// <summary>
		/// A request marks the asset loaded at once in this stub, so the matching HAS_..._LOADED
		/// check is true on the next call. In the game, streaming an asset takes frames.
		/// </summary>
		private static bool Request(string kind, InputArgument a) => Loaded.Add(Key(kind, a)) || true;
		private static bool IsLoaded(string kind, InputArgument a) => Loaded.Contains(Key(kind, a));
		private static int New(HashSet<int> set) { int h = NewHandle(); set.Add(h); return h; }

		private static void Delete(InputArgument a)
		{
			int h = HandleOf(a);
			if (Objects.TryGetValue(h, out var o)) o.Delete();
			Clear(a);
		}

		/// <summary>Labels whose text is just their components one after another.</summary>
		private static readonly HashSet<string> concatenations = new HashSet<string> { "", "STRING", "jamyfafi", "CELL_EMAIL_BCON", "TWOSTRINGS", "THREESTRINGS" };

		/// <summary>The text of the current text command: the components, after the label unless it only concatenates them.</summary>
		private static string Text()
		{
			string format = textFormat ?? "";
			textFormat = null;
			string joined = concatenations.Contains(format) ? string.Concat(textParts)
				: textParts.Count == 0 ? format : format + " " + string.Join(" ", textParts);
			textParts.Clear();
			return joined;
		}

		private static void BeginMethod(string movie, InputArgument method)
		{
			methodName = movie + "." + method.Text;
			methodArgs.Clear();
		}

		private static object EndMethod()
		{
			int handle = NewHandle();
			if (methodName != null) Show("scaleform " + methodName + "(" + string.Join(", ", methodArgs) + ")");
			if (methodName != null && methodName.StartsWith("FRONTEND.")) FrontendMethod(methodName.Substring(9), handle);
			methodName = null;
			return handle;
		}

		/// <summary>The frontend menu's columns (a plain model of its column selection): SET_DATA_SLOT adds the
		/// column's row, SET_DATA_SLOT_EMPTY empties the column, SET_COLUMN_HIGHLIGHT highlights a row,
		/// SET_COLUMN_FOCUS (focused) makes the column the one that FrontendUp/FrontendDown move through;
		/// GET_COLUMN_SELECTION returns the column's highlighted row (its return value).</summary>
		private static void FrontendMethod(string method, int handle)
		{
			int column = methodArgs.Count > 0 && int.TryParse(methodArgs[0], out int c) ? c : 0;
			int row = methodArgs.Count > 1 && int.TryParse(methodArgs[1], out int r) ? r : 0;
			switch (method)
			{
				case "SET_DATA_SLOT": columnRows[column] = System.Math.Max(ColumnRows(column), row + 1); break;
				case "SET_DATA_SLOT_EMPTY": columnRows.Remove(column); break;
				case "SET_COLUMN_HIGHLIGHT": columnHighlight[column] = row; break;
				case "SET_COLUMN_FOCUS": if (methodArgs.Count > 1 && methodArgs[1] == "true") focusedColumn = column; break;
				case "GET_COLUMN_SELECTION": returnValues[handle] = columnHighlight.TryGetValue(column, out int h) ? h : 0; break;
			}
		}

		private static void SetLook(InputArgument[] a, string what, int from)
		{
			var p = Get<Ped>(a[0]);
			if (p != null) looks[p.Handle + ":" + what] = string.Join(" ", a.Skip(from));
		}

		private static int Component(InputArgument[] a, int part)
		{
			var p = Get<Ped>(a[0]);
			return p != null && looks.TryGetValue(p.Handle + ":component " + a[1].Int, out string v) ? int.Parse(v.Split(' ')[part]) : 0;
		}

		private static int ColumnRows(int column) => columnRows.TryGetValue(column, out int rows) ? rows : 0;

		/// <summary>While the frontend menu is active, FrontendDown/FrontendUp move the focused column's highlighted
		/// row one down/up through its rows, round from the last to the first and back.</summary>
		private static void MoveFrontendHighlight()
		{
			int rows = ColumnRows(focusedColumn);
			if (!frontendActive || rows == 0) return;
			int step = ControlState((int)Control.FrontendDown, 1, true) ? 1 : ControlState((int)Control.FrontendUp, 1, true) ? -1 : 0;
			if (step == 0) return;
			columnHighlight.TryGetValue(focusedColumn, out int row);
			columnHighlight[focusedColumn] = ((row + step) % rows + rows) % rows;
		}

		private static string Movie(InputArgument a) => movies.TryGetValue(a.Int, out string name) ? name : "movie" + a.Int;

		/// <summary>What the game gives as the rendering camera when no script camera renders: the gameplay camera, which
		/// isn't a script's (outside the registry: setting it changes nothing).</summary>
		internal static Camera GameplayCam { get { var cam = new Camera(Vector3.Zero, Vector3.Zero, 50f); Unregister(cam); return cam; } }

		private static int InteriorAt(Vector3 at) =>
			Interiors.FirstOrDefault(i => at.DistanceTo(i.Spot) <= i.Radius && (i.Ipl == null || Loaded.Contains("ipl:" + i.Ipl.ToLowerInvariant())))?.Id ?? 0;

		private static Camera ActiveCamera() => Objects.Values.OfType<Camera>().LastOrDefault(c => c.IsActive);

		internal static object Native(Hash hash, InputArgument[] a)
		{
			switch (hash)
			{
				// time, numbers, text
				case Hash.GET_GAME_TIMER: return GameTime;
				case Hash.GET_FRAME_TIME: return FrameMs / 1000f;
				case Hash.GET_HASH_KEY: return Game.GenerateHash(a[0].Text);
				case Hash.GET_RANDOM_INT_IN_RANGE: return Random(a[0].Int, a[1].Int);
				case Hash.GET_RANDOM_FLOAT_IN_RANGE: return Random(a[0].Float, a[1].Float);
				case Hash.GET_DISTANCE_BETWEEN_COORDS:
					return a.Length > 6 && !a[6].Bool ? new Vector3(a[0].Float, a[1].Float, 0f).DistanceTo(new Vector3(a[3].Float, a[4].Float, 0f)) : V(a, 0).DistanceTo(V(a, 3));
				case Hash.FLOOR: return (int)System.Math.Floor(a[0].Float);
				case Hash.TO_FLOAT: return (float)a[0].Int;
				case Hash.IS_STRING_NULL_OR_EMPTY: return string.IsNullOrEmpty(a[0].Value as string);
				case Hash.IS_DLC_PRESENT: return ContentPacks.Any(p => Game.GenerateHash(p) == a[0].Int);
				case Hash.GET_CLOCK_HOURS: return TimeOfDay.Hours;
				case Hash.GET_CLOCK_MINUTES: return TimeOfDay.Minutes;
				case Hash.GET_CLOCK_SECONDS: return TimeOfDay.Seconds;
				case Hash.SET_CLOCK_TIME: TimeOfDay = new TimeSpan(a[0].Int, a[1].Int, a[2].Int); return null;
				// These always answer true in this stub, for example IS_VEHICLE_STOPPED for a
				// moving vehicle, IS_DOOR_CLOSED for an open door or HAS_SOUND_FINISHED while a
				// sound plays. The game answers them from its actual state.
				case Hash.GET_IS_WIDESCREEN:
				case Hash.GET_IS_HIDEF:
				case Hash.IS_SUBTITLE_PREFERENCE_SWITCHED_ON:
				case Hash.NETWORK_CAN_ENTER_MULTIPLAYER:
				case Hash.NETWORK_HAS_CONTROL_OF_DOOR:
				case Hash.HAS_ENTITY_CLEAR_LOS_TO_ENTITY_IN_FRONT:
				case Hash.IS_VEHICLE_STOPPED:
				case Hash.HAS_SOUND_FINISHED:
				case Hash.IS_DOOR_CLOSED:
				case Hash.IS_FRONTEND_READY_FOR_CONTROL:
				case Hash.NEW_LOAD_SCENE_START:
				case Hash.NEW_LOAD_SCENE_START_SPHERE:
				case Hash.IS_NEW_LOAD_SCENE_LOADED:
				case Hash.HAS_LOADED_MP_DATA_SET:
				case Hash.DOES_ANIM_DICT_EXIST:
				case Hash.IS_PEDHEADSHOT_READY:
				case Hash.IS_PEDHEADSHOT_VALID:
				case Hash.IS_PED_HAIR_TINT_FOR_CREATOR:
				case Hash.IS_PED_BLUSH_TINT_FOR_CREATOR:
				case Hash.IS_PED_LIPSTICK_TINT_FOR_CREATOR:
				case Hash.IS_SCALEFORM_MOVIE_METHOD_RETURN_VALUE_READY:
				case Hash.BEGIN_TAKE_HIGH_QUALITY_PHOTO:
				case Hash.SAVE_HIGH_QUALITY_PHOTO:
				case Hash.START_AUDIO_SCENE:
				case Hash.IS_NAMED_RENDERTARGET_LINKED:
					return true;
				case Hash.GET_SAFE_ZONE_SIZE: return 1f;
				case Hash.GET_MAX_WANTED_LEVEL: return maxWantedLevel;
				case Hash.SET_MAX_WANTED_LEVEL: maxWantedLevel = a[0].Int; return null;
				case Hash.SET_VEHICLE_REDUCE_GRIP: { var v = Get<Vehicle>(a[0]); if (v != null && a[1].Bool) Show("grip reduced: " + v.LocalizedName); return null; }
				case Hash.DISPLAY_HUD: GTA.UI.Hud.IsVisible = a[0].Bool; return null;
				case Hash.SET_RESTART_COORD_OVERRIDE: RestartOverride = (new Vector3(a[0].Float, a[1].Float, a[2].Float), a[3].Float); return null;
				case Hash.CLEAR_RESTART_COORD_OVERRIDE: RestartOverride = null; return null;
				case Hash.DRAW_SPRITE: Drawn.Add("sprite " + a[0].Text + " " + a[1].Text + " " + string.Join(" ", a.Skip(2).Take(4))); return null;
				case Hash.DRAW_RECT: Drawn.Add("rect " + string.Join(" ", a.Take(8))); return null;
				case Hash.GET_NUM_PED_HAIR_TINTS:
				case Hash.GET_NUM_PED_MAKEUP_TINTS: return 64;
				case Hash.GET_SCRIPT_TASK_STATUS: return TaskStatus(Get<Ped>(a[0]), a[1].Int);
				// a ped going somewhere on foot (its go task running, not driving) runs: the stand-in's peds have no walking pace
				case Hash.IS_PED_RUNNING: { var p = Get<Ped>(a[0]); return p != null && moves.TryGetValue(p.Handle, out Move m) && m.Mover == p; }
				// This stub gives -1 whatever the ped is doing, while the game gives the index of
				// the sequence's current task while the sequence runs.
				case Hash.GET_SEQUENCE_PROGRESS: return -1;
				case Hash.OPEN_SEQUENCE_TASK: Write(a[0], New(handles)); return null;
				case Hash.CLEAR_SEQUENCE_TASK: Clear(a[0]); return null;
				case Hash.DISPLAY_ONSCREEN_KEYBOARD: typed = null; return null;
				case Hash.UPDATE_ONSCREEN_KEYBOARD: return typed == null ? 0 : 1;
				case Hash.GET_ONSCREEN_KEYBOARD_RESULT: return typed;

				// controls
				case Hash.IS_CONTROL_JUST_PRESSED: return ControlState(a[1].Int, 1, false);
				case Hash.GET_CONTROL_NORMAL:
				// This stub gives only 0 or 1, from ControlState's answer, while the game gives an
				// analogue value, from -1 to 1 for axes such as sticks and the mouse.
				case Hash.GET_CONTROL_UNBOUND_NORMAL: return ControlState(a[1].Int, 0, false) ? 1f : 0f;
				case Hash.GET_DISABLED_CONTROL_NORMAL: return ControlState(a[1].Int, 0, true) ? 1f : 0f;
				case Hash.DISABLE_CONTROL_ACTION: Disabled.Add(a[1].Int); return null;
				case Hash.GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING: return "b_" + a[1].Int;

				// entities
				case Hash.CREATE_PED: return new Ped(new Model(a[1].Int), V(a, 2), a[5].Float).Handle;
				case Hash.CREATE_VEHICLE: return new Vehicle(new Model(a[0].Int), V(a, 1), a[4].Float).Handle;
				case Hash.DELETE_PED:
				case Hash.DELETE_VEHICLE: Delete(a[0]); return null;
				case Hash.DOES_ENTITY_EXIST: return Get<Entity>(a[0]) != null;
				case Hash.GET_ENTITY_COORDS: return Get<Entity>(a[0])?.Position ?? Vector3.Zero;
				case Hash.IS_ENTITY_DEAD: return Get<Entity>(a[0])?.IsDead ?? true;
				case Hash.SET_ENTITY_HEALTH: { var e = Get<Entity>(a[0]); if (e != null) e.Health = a[1].Int; return null; }
				case Hash.SET_ENTITY_MAX_HEALTH: { var e = Get<Entity>(a[0]); if (e != null) e.maxHealth = a[1].Int; return null; }
				case Hash.SET_ENTITY_VISIBLE: { var e = Get<Entity>(a[0]); if (e != null) e.IsVisible = a[1].Bool; return null; }
				case Hash.FREEZE_ENTITY_POSITION: { var e = Get<Entity>(a[0]); if (e != null) e.IsPositionFrozen = a[1].Bool; return null; }
				case Hash.ATTACH_ENTITY_TO_ENTITY: Get<Entity>(a[0])?.AttachTo(Get<Entity>(a[1]), V(a, 3)); return null;
				case Hash.ATTACH_VEHICLE_TO_CARGOBOB: Get<Entity>(a[1])?.AttachTo(Get<Entity>(a[0])); return null;
				case Hash.IS_VEHICLE_ATTACHED_TO_CARGOBOB: return Get<Entity>(a[1])?.IsAttachedTo(Get<Entity>(a[0])) ?? false;
				case Hash.IS_PED_IN_VEHICLE: { var p = Get<Ped>(a[0]); return p != null && p.IsInVehicle(Get<Vehicle>(a[1])); }
				case Hash.SET_PED_INTO_VEHICLE: { var p = Get<Ped>(a[0]); if (p != null) SetIntoVehicle(p, Get<Vehicle>(a[1]), (VehicleSeat)a[2].Int); return null; }
				case Hash.TASK_ENTER_VEHICLE: { var p = Get<Ped>(a[0]); if (p != null) SetIntoVehicle(p, Get<Vehicle>(a[1]), (VehicleSeat)a[3].Int); return null; }
				case Hash.TASK_LEAVE_VEHICLE: Get<Ped>(a[0])?.Task.LeaveVehicle(); return null;
				case Hash.CLEAR_PED_TASKS: StopTask(Get<Ped>(a[0])); return null;
				case Hash.TASK_PED_SLIDE_TO_COORD: GoTo(Get<Ped>(a[0]), "SCRIPT_TASK_PED_SLIDE_TO_COORD", null, V(a, 1)); return null;
				case Hash.TASK_PARACHUTE_TO_TARGET: GoTo(Get<Ped>(a[0]), "SCRIPT_TASK_PARACHUTE_TO_TARGET", null, V(a, 1)); return null;
				case Hash.TASK_FOLLOW_TO_OFFSET_OF_ENTITY: GoTo(Get<Ped>(a[0]), "SCRIPT_TASK_FOLLOW_TO_OFFSET_OF_ENTITY", null, V(a, 2), Get<Entity>(a[1])); return null;
				case Hash.TASK_VEHICLE_DRIVE_TO_COORD: GoTo(Get<Ped>(a[0]), "SCRIPT_TASK_VEHICLE_DRIVE_TO_COORD", Get<Vehicle>(a[1]), V(a, 2)); return null;
				case Hash.TASK_VEHICLE_MISSION:
				case Hash.TASK_VEHICLE_MISSION_PED_TARGET: GoTo(Get<Ped>(a[0]), "SCRIPT_TASK_VEHICLE_MISSION", Get<Vehicle>(a[1]), Vector3.Zero, Get<Entity>(a[2])); return null;
				case Hash.TASK_HELI_MISSION: GoTo(Get<Ped>(a[0]), "SCRIPT_TASK_HELI_MISSION", Get<Vehicle>(a[1]), V(a, 4)); return null;
				case Hash.GET_PED_IN_VEHICLE_SEAT: { var v = Get<Vehicle>(a[0]); return v == null ? 0 : PedOnSeat(v, (VehicleSeat)a[1].Int)?.Handle ?? 0; }
				case Hash.SET_PED_HEAD_BLEND_DATA: SetLook(a, "head blend", 1); return null;
				case Hash.SET_PED_MICRO_MORPH: SetLook(a, "micro morph " + a[1].Int, 2); return null;
				case Hash.SET_PED_HEAD_OVERLAY: SetLook(a, "overlay " + a[1].Int, 2); return null;
				case Hash.SET_PED_HEAD_OVERLAY_TINT: SetLook(a, "overlay tint " + a[1].Int, 2); return null;
				case Hash.SET_PED_HAIR_TINT: SetLook(a, "hair tint", 1); return null;
				case Hash.SET_HEAD_BLEND_EYE_COLOR: SetLook(a, "eye colour", 1); return null;
				case Hash.SET_PED_COMPONENT_VARIATION: SetLook(a, "component " + a[1].Int, 2); return null;
				case Hash.SET_PED_DEFAULT_COMPONENT_VARIATION:
				{ var p = Get<Ped>(a[0]); if (p != null) foreach (string k in looks.Keys.Where(k => k.StartsWith(p.Handle + ":component ")).ToList()) looks.Remove(k); return null; }
				case Hash.GET_PED_DRAWABLE_VARIATION: return Component(a, 0);
				case Hash.GET_PED_TEXTURE_VARIATION: return Component(a, 1);
				case Hash.GIVE_WEAPON_TO_PED: Get<Ped>(a[0])?.Weapons.Give((WeaponHash)unchecked((uint)a[1].Int), a[2].Int, a.Length > 4 && a[4].Bool, true); return null;
				case Hash.GET_CLOSEST_OBJECT_OF_TYPE: return World.GetClosestProp(V(a, 0), a[3].Float, new Model(a[4].Int))?.Handle ?? 0;
				// Here a pickup only gets a handle, kept in handles until REMOVE_PICKUP, and
				// nothing is placed in the world. In the game, this creates a pickup that a player
				// can collect.
				case Hash.CREATE_PICKUP_ROTATE: return New(handles);
				case Hash.DOES_PICKUP_EXIST: return handles.Contains(a[0].Int);
				case Hash.REMOVE_PICKUP: handles.Remove(a[0].Int); return null;

				// cameras
				case Hash.CREATE_CAM: return new Camera(Vector3.Zero, Vector3.Zero, 50f) { IsActive = a.Length > 1 && a[1].Bool }.Handle;
				case Hash.CREATE_CAM_WITH_PARAMS: return new Camera(V(a, 1), V(a, 4), a[7].Float) { IsActive = a.Length > 8 && a[8].Bool }.Handle;
				case Hash.DESTROY_CAM: Get<Camera>(a[0])?.Delete(); return null;
				case Hash.DESTROY_ALL_CAMS: foreach (var c in Objects.Values.OfType<Camera>().ToList()) c.Delete(); return null;
				case Hash.DOES_CAM_EXIST: return Get<Camera>(a[0]) != null;
				case Hash.IS_CAM_ACTIVE: return Get<Camera>(a[0])?.IsActive ?? false;
				case Hash.SET_CAM_ACTIVE: { var c = Get<Camera>(a[0]); if (c != null) c.IsActive = a[1].Bool; return null; }
				case Hash.SET_CAM_COORD: { var c = Get<Camera>(a[0]); if (c != null) c.Position = V(a, 1); return null; }
				case Hash.SET_CAM_ROT: { var c = Get<Camera>(a[0]); if (c != null) c.Rotation = V(a, 1); return null; }
				case Hash.SET_CAM_FOV: { var c = Get<Camera>(a[0]); if (c != null) c.FieldOfView = a[1].Float; return null; }
				case Hash.GET_CAM_COORD: return Get<Camera>(a[0])?.Position ?? Vector3.Zero;
				case Hash.GET_CAM_ROT: return Get<Camera>(a[0])?.Rotation ?? Vector3.Zero;
				case Hash.RENDER_SCRIPT_CAMS: RenderingCamera = a[0].Bool ? ActiveCamera() : null; return null;
				case Hash.GET_RENDERING_CAM: return RenderingCamera?.Handle ?? -1;

				// blips
				case Hash.ADD_BLIP_FOR_COORD: return new Blip(null, V(a, 0)).Handle;
				case Hash.ADD_BLIP_FOR_ENTITY: { var e = Get<Entity>(a[0]); return e == null ? 0 : e.AddBlip().Handle; }
				case Hash.DOES_BLIP_EXIST: return Get<Blip>(a[0]) != null;
				case Hash.REMOVE_BLIP: Delete(a[0]); return null;
				case Hash.SET_BLIP_SPRITE: { var b = Get<Blip>(a[0]); if (b != null) b.Sprite = (BlipSprite)a[1].Int; return null; }
				case Hash.SET_BLIP_COLOUR: { var b = Get<Blip>(a[0]); if (b != null) b.Color = (BlipColor)a[1].Int; return null; }
				case Hash.SET_BLIP_SCALE: { var b = Get<Blip>(a[0]); if (b != null) b.Scale = a[1].Float; return null; }

				// streaming: everything loads at once
				case Hash.REQUEST_MODEL: return Request("model", a[0]);
				case Hash.HAS_MODEL_LOADED: return IsLoaded("model", a[0]);
				case Hash.REQUEST_ANIM_DICT: return Request("anim", a[0]);
				case Hash.HAS_ANIM_DICT_LOADED: return IsLoaded("anim", a[0]);
				case Hash.REQUEST_STREAMED_TEXTURE_DICT: return Request("txd", a[0]);
				case Hash.HAS_STREAMED_TEXTURE_DICT_LOADED: return IsLoaded("txd", a[0]);
				case Hash.REQUEST_NAMED_PTFX_ASSET: return Request("ptfx", a[0]);
				case Hash.HAS_NAMED_PTFX_ASSET_LOADED: return IsLoaded("ptfx", a[0]);
				case Hash.REQUEST_SCRIPT: return Request("script", a[0]);
				case Hash.HAS_SCRIPT_LOADED: return IsLoaded("script", a[0]);
				case Hash.TERMINATE_ALL_SCRIPTS_WITH_THIS_NAME: Loaded.Remove(Key("script", a[0])); return null; // ended: loaded no more
				case Hash.REQUEST_IPL: return Request("ipl", a[0]);
				case Hash.IS_IPL_ACTIVE: return IsLoaded("ipl", a[0]);
				case Hash.REMOVE_IPL: Loaded.Remove(Key("ipl", a[0])); return null;
				case Hash.GET_INTERIOR_FROM_ENTITY: { var e = Get<Entity>(a[0]); return e == null ? 0 : InteriorAt(e.Position); }
				case Hash.GET_INTERIOR_AT_COORDS: return InteriorAt(V(a, 0));
				case Hash.REQUEST_SCRIPT_AUDIO_BANK:
				case Hash.REQUEST_MISSION_AUDIO_BANK:
				case Hash.HINT_SCRIPT_AUDIO_BANK: return true;
				case Hash.REQUEST_SCALEFORM_MOVIE:
				case Hash.REQUEST_SCALEFORM_MOVIE_WITH_IGNORE_SUPER_WIDESCREEN:
				case Hash.REQUEST_SCALEFORM_MOVIE_SKIP_RENDER_WHILE_PAUSED:
				{ int h = NewHandle(); movies[h] = a[0].Text; return h; }
				case Hash.HAS_SCALEFORM_MOVIE_LOADED: return movies.ContainsKey(a[0].Int);
				case Hash.HAS_SCALEFORM_SCRIPT_HUD_MOVIE_LOADED: return true;
				case Hash.SET_SCALEFORM_MOVIE_AS_NO_LONGER_NEEDED: movies.Remove(HandleOf(a[0])); Clear(a[0]); return null;

				// scaleform method calls
				case Hash.BEGIN_SCALEFORM_MOVIE_METHOD: BeginMethod(Movie(a[0]), a[1]); return true;
				case Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND: BeginMethod("FRONTEND", a[0]); return true;
				case Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND_HEADER: BeginMethod("FRONTEND_HEADER", a[0]); return true;
				case Hash.BEGIN_SCALEFORM_SCRIPT_HUD_MOVIE_METHOD: BeginMethod("HUD" + a[0].Int, a[1]); return true;
				case Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT: methodArgs.Add(a[0].Int.ToString()); return null;
				case Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_FLOAT: methodArgs.Add(a[0].ToString()); return null;
				case Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL: methodArgs.Add(a[0].Bool ? "true" : "false"); return null;
				case Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_LITERAL_STRING:
				case Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_PLAYER_NAME_STRING:
				case Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING: methodArgs.Add("\"" + a[0].Text + "\""); return null;
				case Hash.END_SCALEFORM_MOVIE_METHOD: EndMethod(); return null;
				case Hash.END_SCALEFORM_MOVIE_METHOD_RETURN_VALUE: return EndMethod();
				case Hash.CALL_SCALEFORM_MOVIE_METHOD: Show("scaleform " + Movie(a[0]) + "." + a[1].Text + "()"); return null;
				case Hash.CALL_SCALEFORM_MOVIE_METHOD_WITH_NUMBER:
					Show("scaleform " + Movie(a[0]) + "." + a[1].Text + "(" + string.Join(", ", a.Skip(2)) + ")"); return null;

				// text commands
				case Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT:
				case Hash.BEGIN_TEXT_COMMAND_GET_SCREEN_WIDTH_OF_DISPLAY_TEXT:
				case Hash.BEGIN_TEXT_COMMAND_SCALEFORM_STRING:
				case Hash.BEGIN_TEXT_COMMAND_THEFEED_POST: textFormat = a[0].Text; textParts.Clear(); return null;
				case Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME:
				case Hash.ADD_TEXT_COMPONENT_SUBSTRING_TEXT_LABEL: textParts.Add(a[0].Text); return null;
				case Hash.ADD_TEXT_COMPONENT_INTEGER:
				case Hash.ADD_TEXT_COMPONENT_FORMATTED_INTEGER: textParts.Add(a[0].Int.ToString()); return null;
				case Hash.END_TEXT_COMMAND_DISPLAY_TEXT: Show("text: " + Text()); return null;
				// The width is a fixed 0.006 of the screen per character, whatever font or scale
				// was set, while the game measures the rendered text. For example, a
				// four-character text gives 0.024.
				case Hash.END_TEXT_COMMAND_GET_SCREEN_WIDTH_OF_DISPLAY_TEXT: return Text().Length * 0.006f;
				case Hash.END_TEXT_COMMAND_SCALEFORM_STRING:
				case Hash.END_TEXT_COMMAND_UNPARSED_SCALEFORM_STRING: methodArgs.Add("\"" + Text() + "\""); return null;
				case Hash.END_TEXT_COMMAND_THEFEED_POST_TICKER: Event("notification: " + Text()); return ++LastNotificationId;
				case Hash.END_TEXT_COMMAND_THEFEED_POST_MESSAGETEXT: Event("notification: " + a[4].Text + ": " + Text()); return ++LastNotificationId;
				case Hash.END_TEXT_COMMAND_THEFEED_POST_AWARD: Event("notification: " + a[2].Text + ": " + Text()); return ++LastNotificationId;

				// fades
				case Hash.DO_SCREEN_FADE_IN: Fade(false, a[0].Int); return null;
				case Hash.IS_SCREEN_FADED_OUT: return IsFadedOut;

				// cutscenes
				case Hash.REQUEST_CUTSCENE:
				case Hash.REQUEST_CUTSCENE_WITH_PLAYBACK_LIST: cutsceneRequested = a[0].Text; return null;
				case Hash.HAS_CUTSCENE_LOADED: return cutsceneRequested != null;
				case Hash.START_CUTSCENE:
					if (cutsceneRequested == null || cutscenePlaying != null) return null;
					cutscenePlaying = cutsceneRequested;
					cutsceneStart = GameTime;
					Event("cutscene started: " + cutscenePlaying);
					return null;
				case Hash.IS_CUTSCENE_PLAYING:
				case Hash.GET_CUTSCENE_TIME: return cutscenePlaying == null ? 0 : GameTime - cutsceneStart;
				case Hash.GET_CUTSCENE_TOTAL_DURATION: return cutscenePlaying == null ? 0 : CutsceneMs;
				case Hash.STOP_CUTSCENE_IMMEDIATELY: StopCutscene(); return null;

				// text labels and conversations
				case Hash.REQUEST_ADDITIONAL_TEXT: return Request("text", a[0]);
				case Hash.HAS_THIS_ADDITIONAL_TEXT_LOADED: return IsLoaded("text", a[0]);
				case Hash.DOES_TEXT_LABEL_EXIST: return LabelExists(a[0].Text);
				case Hash.GET_FILENAME_FOR_AUDIO_CONVERSATION: return a[0].Text;
				case Hash.CREATE_NEW_SCRIPTED_CONVERSATION: conversationNext.Clear(); return null;
				case Hash.ADD_LINE_TO_CONVERSATION: conversationNext.Add(a[2].Text); return null;
				case Hash.START_SCRIPT_CONVERSATION:
					if (conversationNext.Count == 0) return null;
					conversation = conversationNext.ToList();
					conversationStart = GameTime;
					conversationLine = 0;
					Event("conversation: " + conversation[0]);
					return null;
				case Hash.IS_SCRIPTED_CONVERSATION_ONGOING: return conversation != null;
				case Hash.GET_CURRENT_SCRIPTED_CONVERSATION_LINE: return conversation == null ? -1 : conversationLine;
				case Hash.STOP_SCRIPTED_CONVERSATION: conversation = null; return 0;

				// sounds and music
				case Hash.GET_SOUND_ID: return ++LastSoundId;
				case Hash.PLAY_SOUND_FRONTEND:
				case Hash.PLAY_SOUND: Event("sound: " + a[1].Text + " " + a[2].Text); return null;
				case Hash.PLAY_SOUND_FROM_ENTITY: Event("sound: " + a[1].Text + " " + a[3].Text); return null;
				case Hash.PLAY_SOUND_FROM_COORD: Event("sound: " + a[1].Text + " " + a[5].Text); return null;
				case Hash.TRIGGER_MUSIC_EVENT: Event("music: " + a[0].Text); return true;

				// synchronized scenes
				case Hash.CREATE_SYNCHRONIZED_SCENE: { int h = NewHandle(); scenes[h] = new Scene { Start = GameTime }; return h; }
				case Hash.IS_SYNCHRONIZED_SCENE_RUNNING: return scenes.ContainsKey(a[0].Int) && ScenePhase(a[0].Int) < 1f;
				case Hash.GET_SYNCHRONIZED_SCENE_PHASE: return ScenePhase(a[0].Int);
				case Hash.GET_SYNCHRONIZED_SCENE_RATE: return scenes.TryGetValue(a[0].Int, out Scene sr) ? sr.Rate : 0f;
				case Hash.SET_SYNCHRONIZED_SCENE_PHASE:
					if (scenes.TryGetValue(a[0].Int, out Scene sp)) { sp.Phase = a[1].Float; sp.Start = GameTime; }
					return null;
				case Hash.SET_SYNCHRONIZED_SCENE_RATE:
					if (scenes.TryGetValue(a[0].Int, out Scene sq)) { sq.Phase = ScenePhase(a[0].Int); sq.Start = GameTime; sq.Rate = a[1].Float; }
					return null;
				case Hash.SET_SYNCHRONIZED_SCENE_LOOPED: if (scenes.TryGetValue(a[0].Int, out Scene sl)) sl.Looped = a[1].Bool; return null;
				// These offsets are just the origin and rotation passed in (arguments 2 to 4 and 5
				// to 7), while the game adds where the animation starts relative to that origin.
				case Hash.GET_ANIM_INITIAL_OFFSET_POSITION: return V(a, 2);
				case Hash.GET_ANIM_INITIAL_OFFSET_ROTATION: return V(a, 5);
				// Every animation lasts one second in this stub, while the game returns the clip's
				// own length in seconds.
				case Hash.GET_ANIM_DURATION: return 1f;

				// frontend menu, render phases, effects and other things switched on and off
				case Hash.ACTIVATE_FRONTEND_MENU: frontendActive = true; frontendMenu = a[0].Int; return null;
				case Hash.SET_FRONTEND_ACTIVE: frontendActive = a[0].Bool; return null;
				case Hash.IS_PAUSE_MENU_ACTIVE: return frontendActive;
				case Hash.GET_PAUSE_MENU_STATE: return frontendActive ? 15 : 0;
				case Hash.GET_CURRENT_FRONTEND_MENU_VERSION: return frontendActive ? frontendMenu : -1;
				case Hash.TOGGLE_PAUSED_RENDERPHASES: renderPhases = a[0].Bool; return null;
				case Hash.GET_TOGGLE_PAUSED_RENDERPHASES_STATUS: return renderPhases;
				case Hash.ANIMPOSTFX_PLAY: running.Add("fx:" + a[0].Text); return null;
				case Hash.ANIMPOSTFX_STOP: running.Remove("fx:" + a[0].Text); return null;
				case Hash.ANIMPOSTFX_STOP_ALL: running.RemoveWhere(s => s.StartsWith("fx:")); return null;
				case Hash.ANIMPOSTFX_IS_RUNNING: return running.Contains("fx:" + a[0].Text);
				case Hash.ADD_DOOR_TO_SYSTEM: running.Add("door:" + a[0].Int); return null;
				case Hash.REMOVE_DOOR_FROM_SYSTEM: running.Remove("door:" + a[0].Int); return null;
				case Hash.IS_DOOR_REGISTERED_WITH_SYSTEM: return running.Contains("door:" + a[0].Int);
				case Hash.REGISTER_NAMED_RENDERTARGET: return running.Add("rt:" + a[0].Text) || true;
				case Hash.IS_NAMED_RENDERTARGET_REGISTERED: return running.Contains("rt:" + a[0].Text);
				case Hash.RELEASE_NAMED_RENDERTARGET: running.Remove("rt:" + a[0].Text); return null;
				// Every named render target gets the same render ID, 1, in this stub, while the
				// game gives each target its own.
				case Hash.GET_NAMED_RENDERTARGET_RENDER_ID: return 1;
				case Hash.GET_MOBILE_PHONE_RENDER_ID: Write(a[0], 1); return null;
				case Hash.START_PARTICLE_FX_LOOPED_AT_COORD:
				case Hash.START_PARTICLE_FX_LOOPED_ON_ENTITY_BONE:
				case Hash.START_NETWORKED_PARTICLE_FX_LOOPED_ON_ENTITY:
				case Hash.REGISTER_PEDHEADSHOT:
				case Hash.REGISTER_PEDHEADSHOT_TRANSPARENT: return New(handles);
				case Hash.DOES_PARTICLE_FX_LOOPED_EXIST: return handles.Contains(a[0].Int);
				case Hash.STOP_PARTICLE_FX_LOOPED:
				case Hash.UNREGISTER_PEDHEADSHOT: handles.Remove(a[0].Int); return null;
				case Hash.GET_PEDHEADSHOT_TXD_STRING: return "HEADSHOT_" + a[0].Int;
				case Hash.GET_SCALEFORM_MOVIE_METHOD_RETURN_VALUE_STRING: return "";
				case Hash.GET_SCALEFORM_MOVIE_METHOD_RETURN_VALUE_INT: return returnValues.TryGetValue(a[0].Int, out int value) ? value : 0;
				default: return null;
			}
		}
	}
}
