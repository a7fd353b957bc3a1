// Part of the stand-in for the game host (ScriptHookVDotNet v3 and the game), which can't be had here.
// What the player sees: printed by the stand-in (see StandIn for the line formats).
using System.Drawing;

namespace GTA.UI
{
	public static class Screen
	{
		public static float AspectRatio => 16f / 9f;
		public static Size Resolution => new Size(1920, 1080);
		public static bool IsFadedIn => StandIn.IsFadedIn;

		public static void FadeIn(int time) => StandIn.Fade(false, time);
		public static void FadeOut(int time) => StandIn.Fade(true, time);
		public static void ShowHelpText(string helpText, int duration = -1, bool beep = true, bool looped = false) => StandIn.Show("help: " + helpText);
		public static void ShowHelpTextThisFrame(string helpText) => StandIn.Show("help: " + helpText);
		public static void ShowSubtitle(string message, int duration = 2500) => StandIn.Show("subtitle: " + message);
	}

	public static class Hud
	{
		public static bool IsVisible { get; set; } = true;
	}

	public static class LoadingPrompt
	{
		private static string text;

		public static bool IsActive { get; private set; }

		/// <summary>Printed when it appears (or its text changes), not again while it stays.</summary>
		public static void Show(string loadingText = null, LoadingSpinnerType spinnerType = LoadingSpinnerType.RegularClockwise)
		{
			if (!IsActive || loadingText != text) StandIn.Print("loading: " + loadingText);
			IsActive = true;
			text = loadingText;
		}
		public static void Hide() => IsActive = false;

		internal static void Reset() { IsActive = false; text = null; }
	}

	public static class Notification
	{
		public static int Show(string message, bool blinking = false)
		{
			StandIn.Event("notification: " + message);
			return ++StandIn.LastNotificationId;
		}
	}
}
