using GTA;
using GTA.Native;
using System;
using static LanviTec.Scaleforms.Scaleforms;

namespace LanviTec.Scaleforms
{
	/// <summary>
	/// Plays a blocking 3, 2, 1, GO countdown with the COUNTDOWN movie. Call first frees any movie
	/// still held, loads a new one and waits 500 ms, then plays a beep and shows each step for 1000
	/// ms while drawing every frame, and finally frees the movie, so one call takes about 4.5
	/// seconds. IsMP is sent as the last SET_MESSAGE argument of every step.
	/// </summary>
	public class Countdown : IScaleform
	{
		public void RequestCountdown()
		{
			// Waits one frame at a time until the movie has loaded, with no time limit.
			Handle = Function.Call<int>(Hash.REQUEST_SCALEFORM_MOVIE, "COUNTDOWN");
			while (!HasScaleformMovieLoaded(Handle))
			{
				Script.Wait(0);
			}
		}
		/// <summary>
		/// Called at the start of Call as well, so an earlier movie is released before a new one is
		/// requested.
		/// </summary>
		public void Dispose()
		{
			DisposeScaleformMovie(Handle);
			Handle = 0;
			GC.SuppressFinalize(this);
		}
		public int Handle { get; set; } = 0;
		public bool IsMP { get; set; } = false;
		public void Call()
		{
			Dispose();
			RequestCountdown();

			Script.Wait(500);

			Audio.PlaySoundFrontend("3_2_1", "HUD_MINI_GAME_SOUNDSET");
			CallFunction(Handle, "SET_MESSAGE", 3, 44, 238, 144, IsMP);
			int CurrentTime = Game.GameTime + 1000;
			while (Game.GameTime < CurrentTime)
			{
				DrawScaleformMovieFullscreen(Handle);
				Script.Wait(0);
			}
			Audio.PlaySoundFrontend("3_2_1", "HUD_MINI_GAME_SOUNDSET");
			CallFunction(Handle, "SET_MESSAGE", 2, 44, 238, 144, IsMP);
			CurrentTime = Game.GameTime + 1000;
			while (Game.GameTime < CurrentTime)
			{
				DrawScaleformMovieFullscreen(Handle);
				Script.Wait(0);
			}
			Audio.PlaySoundFrontend("3_2_1", "HUD_MINI_GAME_SOUNDSET");
			CallFunction(Handle, "SET_MESSAGE", 1, 44, 238, 144, IsMP);
			CurrentTime = Game.GameTime + 1000;
			while (Game.GameTime < CurrentTime)
			{
				DrawScaleformMovieFullscreen(Handle);
				Script.Wait(0);
			}
			Audio.PlaySoundFrontend("3_2_1", "HUD_MINI_GAME_SOUNDSET");
			CallFunction(Handle, "SET_MESSAGE", "GO", 44, 238, 144, IsMP);
			CurrentTime = Game.GameTime + 1000;
			while (Game.GameTime < CurrentTime)
			{
				DrawScaleformMovieFullscreen(Handle);
				Script.Wait(0);
			}
			Dispose();
		}
	}
}
