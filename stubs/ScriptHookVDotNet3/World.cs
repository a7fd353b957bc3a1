// Part of the stand-in for the game host (ScriptHookVDotNet v3 and the game), which can't be had here.
// World, Game, GameplayCamera and Audio: thin front ends of the stand-in's state (StandIn.*).
using System;
using System.Drawing;
using System.Linq;
using GTA.Math;

namespace GTA
{
	public static class World
	{
		public static TimeSpan CurrentTimeOfDay { get => StandIn.TimeOfDay; set => StandIn.TimeOfDay = value; }
		public static Camera RenderingCamera
		{
			get => StandIn.RenderingCamera ?? StandIn.GameplayCam;
			set { StandIn.RenderingCamera = value; if (value != null) value.IsActive = true; }
		}
		public static Weather Weather { get; set; }

		public static void AddExplosion(Vector3 position, ExplosionType type, float radius, float cameraShake, Ped owner = null, bool aubidble = true, bool invisible = false)
			=> StandIn.Event("explosion: " + type + " at " + position);
		public static Blip CreateBlip(Vector3 position) => new Blip(null, position);
		public static Blip CreateBlip(Vector3 position, float radius) => new Blip(null, position);
		public static Camera CreateCamera(Vector3 position, Vector3 rotation, float fov) => new Camera(position, rotation, fov);
		public static Ped CreatePed(Model model, Vector3 position, float heading = 0f) => new Ped(model, position, heading);
		public static Vehicle CreateVehicle(Model model, Vector3 position, float heading = 0f) => new Vehicle(model, position, heading);
		public static Prop CreateProp(Model model, Vector3 position, Vector3 rotation, bool dynamic, bool placeOnGround) => new Prop(model, position, rotation);
		public static Prop CreateProp(Model model, Vector3 position, bool dynamic, bool placeOnGround) => new Prop(model, position, Vector3.Zero);
		public static Prop CreatePropNoOffset(Model model, Vector3 position, Vector3 rotation, bool dynamic) => new Prop(model, position, rotation);
		public static Prop CreatePropNoOffset(Model model, Vector3 position, bool dynamic) => new Prop(model, position, Vector3.Zero);
		/// <summary>
		/// The body is empty, so nothing is drawn or recorded, unlike ScriptHookVDotNet, where the
		/// call draws the marker for the current frame.
		/// </summary>
		public static void DrawMarker(MarkerType type, Vector3 pos, Vector3 dir, Vector3 rot, Vector3 scale, Color color, bool bobUpAndDown = false, bool faceCamera = false,
			bool rotateY = false, string textueDict = null, string textureName = null, bool drawOnEntity = false) { }
		public static Blip[] GetAllBlips() => StandIn.Objects.Values.OfType<Blip>().ToArray();
		public static Prop GetClosestProp(Vector3 position, float radius, params Model[] models) =>
			GetNearbyProps(position, radius, models).OrderBy(p => p.Position.DistanceTo(position)).FirstOrDefault();
		/// <summary>The props of these models within the radius. The game's map can't be had: for each model
		/// of which the search finds none, a map object of that model is made at the searched point (a prop like the others,
		/// so later searches find the same one). GetClosestProp and GET_CLOSEST_OBJECT_OF_TYPE search through this.</summary>
		public static Prop[] GetNearbyProps(Vector3 position, float radius, params Model[] models)
		{
			Prop[] found = Props(position, radius, models);
			foreach (Model model in models.Distinct().Where(m => m.IsValid && !found.Any(p => p.Model == m))) new Prop(model, position, Vector3.Zero);
			return Props(position, radius, models);
		}
		private static Prop[] Props(Vector3 position, float radius, Model[] models) =>
			StandIn.Objects.Values.OfType<Prop>().Where(p => p.Position.DistanceTo(position) <= radius && models.Contains(p.Model)).ToArray();
		[Obsolete] public static void PauseClock(bool value) { }
	}

	public static class Game
	{
		private static readonly Player player = new Player();

		public static int GameTime => StandIn.GameTime;
		public static bool IsCutsceneActive => StandIn.CutsceneActive;
		/// <summary>
		/// Always false here, unlike the game, which reports whether a loading screen is up.
		/// </summary>
		public static bool IsLoading => false;
		public static bool IsMissionActive { get; set; }
		public static InputMethod LastInputMethod => InputMethod.MouseAndKeyboard;
		public static Player Player => player;

		public static void DisableAllControlsThisFrame() => StandIn.AllControlsDisabled = true;
		public static void DisableControlThisFrame(Control control) => StandIn.Disabled.Add((int)control);

		/// <summary>The game's hash of a name: Jenkins one-at-a-time of the lower-cased string.</summary>
		public static int GenerateHash(string input)
		{
			if (input == null) return 0;
			uint h = 0;
			foreach (char ch in input.ToLowerInvariant())
			{
				h += (byte)ch;
				h += h << 10;
				h ^= h >> 6;
			}
			h += h << 3;
			h ^= h >> 11;
			h += h << 15;
			StandIn.Names[unchecked((int)h)] = input;
			return unchecked((int)h);
		}

		/// <summary>
		/// Gives back the label itself, unlike the game, which returns the text that label stands
		/// for in the current language.
		/// </summary>
		public static string GetLocalizedString(string entry) => entry;

		public static bool IsControlJustPressed(Control control) => StandIn.ControlState((int)control, 1, false);
		public static bool IsControlJustReleased(Control control) => StandIn.ControlState((int)control, 2, false);
		public static bool IsControlPressed(Control control) => StandIn.ControlState((int)control, 0, false);
	}

	public static class GameplayCamera
	{
		public static float RelativeHeading { get; set; }
		public static float RelativePitch { get; set; }
		public static Vector3 Rotation => new Vector3(RelativePitch, 0f, StandIn.PlayerPed.Heading + RelativeHeading);
	}

	public static class Audio
	{
		public static int PlaySoundFrontend(string soundFile, string soundSet)
		{
			StandIn.Event("sound: " + soundFile + " " + soundSet);
			return ++StandIn.LastSoundId;
		}
		public static void ReleaseSound(int id) { }
		public static void SetAudioFlag(AudioFlags flag, bool toggle) { }
		/// <summary>
		/// StopSound does nothing here, whereas the game stops the sound with that id.
		/// </summary>
		public static void StopSound(int id) { }
	}
}
