/*
 * Shows the online big-feed news panel with a headline, subtitle, description and image, and
 * blocks the calling script until the whole show ends. Call loads the movie, fills it, draws it
 * every frame for the given time, fades it out, ends it and then frees it with Delete. Handle is 0
 * whenever no movie is held, which CleanUp checks before freeing.
 */
using GTA;
using GTA.Native;
using System;

namespace LanviTec.Scaleforms
{
	public class BigFeed : IScaleform
	{
		public string Headline { get; set; }
		public string Subtitle { get; set; }
		public string Description { get; set; }
		public string ImageURL { get; set; }
		public int Handle { get; set; } = 0;
		public BigFeed(string headline, string subtitle, string description, string imageURL)
		{
			Headline = headline;
			Subtitle = subtitle;
			Description = description;
			ImageURL = imageURL;
		}
		public void CleanUp()
		{
			if (Handle != 0)
			{
				Delete();
			}
		}

		[Obsolete("Use the Dispose() method instead.")]
		public void Dispose() => Delete();
		/// <summary>
		/// The handle is copied into a local so its address can be passed to the native, and Handle
		/// is then reset to 0.
		/// </summary>
		public unsafe void Delete()
		{
			int scaleformHandle = Handle;
			Function.Call(Hash.SET_SCALEFORM_MOVIE_AS_NO_LONGER_NEEDED, &scaleformHandle);
			Handle = 0;
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Waits one frame at a time until the movie has loaded, with no time limit.
		/// </summary>
		public void Request()
		{
			Handle = Function.Call<int>(Hash.REQUEST_SCALEFORM_MOVIE, "GTAV_ONLINE");
			while (!Function.Call<bool>(Hash.HAS_SCALEFORM_MOVIE_LOADED, Handle))
			{
				Script.Wait(0);
			}
		}
		public void Call(int ms = 10000)
		{
			Request();
			Scaleforms.CallFunction(Handle, "SETUP_BIGFEED", false);
			Scaleforms.CallFunction(Handle, "HIDE_ONLINE_LOGO");
			// The calls between BEGIN_SCALEFORM_MOVIE_METHOD and END_SCALEFORM_MOVIE_METHOD supply
			// the arguments of SET_BIGFEED_INFO, so their order must stay as it is.
			Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, Handle, "SET_BIGFEED_INFO");
			Function.Call((Hash)0xE83A3E3557A56640, "");
			Function.Call((Hash)0x77FE3402004CD1B0, Description);
			Function.Call((Hash)0xC3D0841A0CC546A6, 0);
			Function.Call((Hash)0xBA7148484BD90365, "");
			Function.Call((Hash)0xBA7148484BD90365, "");
			Function.Call((Hash)0x77FE3402004CD1B0, Subtitle);
			Function.Call((Hash)0xE83A3E3557A56640, "");
			Function.Call((Hash)0x77FE3402004CD1B0, Headline);
			Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
			Scaleforms.CallFunction(Handle, "SET_BIGFEED_IMAGE", ImageURL, ImageURL);
			Scaleforms.CallFunction(Handle, "SET_NEWS_CONTEXT", 0);
			Scaleforms.CallFunction(Handle, "FADE_IN_BIGFEED");

			// Game.GameTime counts milliseconds; with the default ms of 10000 the panel is drawn
			// for 10 s, then there are 2 s of fade-out with no drawing and 2 s more of drawing
			// after END_BIGFEED, about 14 s in all.
			int CurrentTime = Game.GameTime + ms;
			while (Game.GameTime < CurrentTime)
			{
				Scaleforms.DrawScaleformMovieFullscreen(Handle);
				Script.Wait(0);
			}
			Scaleforms.CallFunction(Handle, "FADE_OUT_BIGFEED");
			CurrentTime = Game.GameTime + 2000;
			while (Game.GameTime < CurrentTime)
			{
				Script.Wait(0);
			}
			Scaleforms.CallFunction(Handle, "END_BIGFEED");
			CurrentTime = Game.GameTime + 2000;
			while (Game.GameTime < CurrentTime)
			{
				Scaleforms.DrawScaleformMovieFullscreen(Handle);
				Script.Wait(0);
			}
			Delete();
		}
	}
}
