/*
 * Draws a security camera overlay with a clock, a location and a camera label. Request loads the
 * SECURITY_CAM movie and applies a camera timecycle filter at full strength, and Delete frees the
 * movie and clears that filter again. Call draws only one frame, so it has to run every frame
 * after Request.
 */
using GTA;
using GTA.Native;
using System;
using static LanviTec.Scaleforms.Scaleforms;

namespace LanviTec.Scaleforms
{
	public class CCTV : IScaleform
	{
		public int Handle { get; set; } = 0;
		public void Dispose() => Delete();
		[Obsolete("Use the Dispose() method instead.")]
		public unsafe void Delete()
		{
			int scaleformHandle = Handle;
			Function.Call(Hash.SET_SCALEFORM_MOVIE_AS_NO_LONGER_NEEDED, &scaleformHandle);
			Handle = 0;
			Function.Call(Hash.CLEAR_TIMECYCLE_MODIFIER);
		}
		public void Request()
		{
			Handle = Function.Call<int>(Hash.REQUEST_SCALEFORM_MOVIE, "SECURITY_CAM");
			while (!HasScaleformMovieLoaded(Handle))
			{
				Script.Wait(0);
			}
			Function.Call(Hash.SET_TIMECYCLE_MODIFIER, "CAMERA_secuirity", 0, true);
			Function.Call(Hash.SET_TIMECYCLE_MODIFIER_STRENGTH, 1f);
		}
		public void Call(string location = "INT_ENTR", string cam = "CAM 1")
		{
			// Hours 0 to 11 get "AM" and 12 to 24 get "PM"; the hour is sent in 24-hour form, so
			// 15:30 goes out as 15, 30, "PM".
			if (Function.Call<int>(Hash.GET_CLOCK_HOURS) < 12 && Function.Call<int>(Hash.GET_CLOCK_HOURS) >= 0)
			{
				CallFunction(Handle, "SET_TIME", Function.Call<int>(Hash.GET_CLOCK_HOURS), Function.Call<int>(Hash.GET_CLOCK_MINUTES), "", "AM");
			}
			else if (Function.Call<int>(Hash.GET_CLOCK_HOURS) >= 12 && Function.Call<int>(Hash.GET_CLOCK_HOURS) <= 24)
			{
				CallFunction(Handle, "SET_TIME", Function.Call<int>(Hash.GET_CLOCK_HOURS), Function.Call<int>(Hash.GET_CLOCK_MINUTES), "", "PM");
			}
			CallFunction(Handle, "SET_LOCATION", location);
			CallFunction(Handle, "SET_DETAILS", cam);

			Function.Call(Hash.HIDE_HUD_COMPONENT_THIS_FRAME, 15);

			DrawScaleformMovieFullscreen(Handle);
		}
	}
}
