using GTA;
using GTA.Math;
using GTA.Native;
using System;
using System.Drawing;
using System.Threading.Tasks;
using Font = GTA.UI.Font;
using Screen = GTA.UI.Screen;

namespace LanviTec.Scaleforms
{
    /// <summary>
    /// Wraps one movie handle requested by name; the constructor blocks until the movie loads or
    /// the request times out.
    /// </summary>
    public class Scaleforms
    {
        public int Handle { get; set; }

        /// <summary>
        /// Returns whether the scaleform movie has been loaded.
        /// </summary>
        public bool IsMovieLoaded
        {
            get
            {
                return HasScaleformMovieLoaded(Handle);
            }
        }

        /// <summary>
        /// Throws if the movie has not loaded within the default 5000 ms of game time, so
        /// construction can fail.
        /// </summary>
        public Scaleforms(string movieName)
        {
            Handle = RequestScaleformMovie(movieName);
        }

        /// <summary>
        /// Disposes of the current <see cref="Scaleforms"/> instance.
        /// </summary>
        public void Dispose()
        {
            // Releasing is skipped when the movie is not loaded, but the handle is still reset to
            // 0 afterwards.
            DisposeScaleformMovie(Handle);
            Handle = 0;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Calls a scaleform method with given arguments.
        /// </summary>
        /// <param name="function">The function to call.</param>
        /// <param name="args">The arguments to pass.</param>
        public void CallFunction(string function, params object[] args) => CallFunction(Handle, function, args);

        /// <summary>
        /// Renders the scaleform fullscreen.
        /// </summary>
        public void RenderFullscreen() => DrawScaleformMovieFullscreen(Handle);

        /// <summary>
        /// Renders the scaleform to the screen.
        /// </summary>
        public void RenderScreenSpace(PointF Position, SizeF Size)
        {
            // Sizes are given in a 1080-high virtual canvas whose width follows the screen aspect
            // ratio.
            int w = Screen.Resolution.Width;
            int h = Screen.Resolution.Height;
            float aspectRatio = w / (float)h;
            // At 2560x1080 the ratio is about 2.37, so the virtual width is 2560; at 1920x1080 it
            // is 1920.
            float virtualWidth = 1080f * aspectRatio;

            // A 960x540 size on a 1920x1080 screen becomes 0.5 by 0.5 in normalised units.
            var width = Size.Width / virtualWidth;
            var height = Size.Height / 1080f;

            // The draw call positions by centre, so half the normalised size is added to the
            // top-left position.
            var x = Position.X / virtualWidth + (width * 0.5f);
            var y = Position.Y / 1080f + (height * 0.5f);
            Function.Call(Hash.DRAW_SCALEFORM_MOVIE, Handle, x, y, width, height, 255, 255, 255, 255, false);
        }

        #region Custom/Native Calls

        /// <summary>
        /// Begins to call a Scaleform method by name.
        /// </summary>
        /// <param name="Handle">The scaleform handle, returned from REQUEST_SCALEFORM_MOVIE</param>
        /// <param name="method">The method you want to call, for example "SLIDE_IN"</param>
        public static void BeginScaleformMovieMethod(int Handle, string method)
        {
            Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, Handle, method);
        }

        /// <summary>
        /// Begins to call a scalform method by name on the frontend header.
        /// </summary>
        /// <param name="function">The method you want to call, for example "SLIDE_IN".</param>
        public static void BeginScaleformMovieMethodOnFrontendHeader(string function)
        {
            Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND_HEADER, function);
        }

        /// <summary>
        /// Begins to call a scalform method by name on the frontend.
        /// </summary>
        /// <param name="function">The method you want to call, for example "SLIDE_IN".</param>
        public static void BeginScaleformMovieMethodOnFrontend(string function)
        {
            Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, function);
        }

        /// <summary>
        /// Adds a boolean parameter to a scalform method. These params get passed from last to first into a method. The following method delcaration: ScaleformMovieMethodAddParamInt(1); ScaleformMovieMethodAddParamInt(2); ScaleformMovieMethodAddParamTextureNameString("foo"); Would resolve in ThisMethod(STRING foo, INT 2, INT 1);
        /// </summary>
        /// <param name="value">The boolean you want to pass.</param>
        public static void ScaleformMovieMethodAddParamBool(bool value)
        {
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL, value);
        }

        /// <summary>
        /// Adds a integer parameter to a scalform method. These params get passed from last to first into a method. The following method delcaration: ScaleformMovieMethodAddParamInt(1); ScaleformMovieMethodAddParamInt(2); ScaleformMovieMethodAddParamTextureNameString("foo"); Would resolve in ThisMethod(STRING foo, INT 2, INT 1);
        /// </summary>
        /// <param name="value">The integer you want to pass.</param>
        public static void ScaleformMovieMethodAddParamInt(int value)
        {
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, value);
        }

        /// <summary>
        /// Adds a texture name string parameter to a scalform method. These params get passed from last to first into a method. The following method delcaration: ScaleformMovieMethodAddParamInt(1); ScaleformMovieMethodAddParamInt(2); ScaleformMovieMethodAddParamTextureNameString("foo"); Would resolve in ThisMethod(STRING foo, INT 2, INT 1);
        /// </summary>
        /// <param name="value">The texture name string you want to pass.</param>
        public static void ScaleformMovieMethodAddParamTextureNameString(string value)
        {
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, value);
        }

        /// <summary>
        /// Ends the current scalform method call.
        /// </summary>
        public static void EndScaleformMovieMethod()
        {
            Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
        }

        /// <summary>
        /// Ends the current method and returns the value.
        /// </summary>
        /// <returns>Integer value</returns>
        public static int EndScaleformMovieMethodReturnValue()
        {
            int result = Function.Call<int>(Hash.END_SCALEFORM_MOVIE_METHOD_RETURN_VALUE);
            return result;
        }

        /// <summary>
        /// Begins and calls a scalform method by name.
        /// </summary>
        /// <param name="Handle">The scaleform handle, returned from REQUEST_SCALEFORM_MOVIE</param>
        /// <param name="method">The method you want to call, for example "SLIDE_IN"</param>
        public static void CallScaleformMovieMethod(int Handle, string method)
        {
            Function.Call(Hash.CALL_SCALEFORM_MOVIE_METHOD, Handle, method);
        }

        /// <summary>
        /// Handles calling a method into Scaleform with the provided <paramref name="args"/>.
        /// </summary>
        public static void CallFunction(int Handle, string function, params object[] args)
        {
            // Begin, arguments and end must stay in this order within one frame; arguments pushed
            // outside a begin/end pair go to no call.
            Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, Handle, function);
            pushArgs(args);
            Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
        }

        /// <summary>
        /// Calls a scaleform movie method on a HUD movie with the given movieID.
        /// </summary>
        public static void CallFunctionHud(int HudID, string name, params object[] args)
        {
            Function.Call(Hash.BEGIN_SCALEFORM_SCRIPT_HUD_MOVIE_METHOD, HudID, name);
            pushArgs(args);
            Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
        }

        /// <summary>
        /// Calls a scaleform method on the frontend.
        /// </summary>
        public static void CallFunctionFrontend(string name, params object[] args)
        {
            Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, name);
            pushArgs(args);
            Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
        }

        /// <summary>
        /// Calls a scaleform method on the frontend header.
        /// </summary>
        public static void CallFunctionFrontendHeader(string name, params object[] args)
        {
            Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND_HEADER, name);
            pushArgs(args);
            Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
        }

        /// <summary>
        /// Calls a function within Scaleform using the provided function. It will be awaited before returning the integer value.
        /// </summary>
        /// <returns>Integer value</returns>
        public static async Task<int> CallFunctionReturnInt(int Handle, string function, params object[] args)
        {
            Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, Handle, function);
            pushArgs(args);
            // The value from the end call is a ticket for the pending result, not the result
            // itself.
            int returnValue = Function.Call<int>(Hash.END_SCALEFORM_MOVIE_METHOD_RETURN_VALUE);
            // Blocks the script with per-frame waits until the movie answers; despite the async
            // signature nothing is awaited, so the caller's frame is held.
            while (!Function.Call<bool>(Hash.IS_SCALEFORM_MOVIE_METHOD_RETURN_VALUE_READY, returnValue))
            {
                Script.Wait(0);
            }
            return Function.Call<int>(Hash.GET_SCALEFORM_MOVIE_METHOD_RETURN_VALUE_INT, returnValue);
        }

        /// <summary>
        /// Calls a function within Scaleform using the provided function. It will be awaited before returning the integer value.
        /// </summary>
        /// <returns>Integer value</returns>
        public static async Task<int> CallFunctionFrontendReturnInt(string function, params object[] args)
        {
            Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, function);
            pushArgs(args);
            int returnValue = Function.Call<int>(Hash.END_SCALEFORM_MOVIE_METHOD_RETURN_VALUE);
            while (!Function.Call<bool>(Hash.IS_SCALEFORM_MOVIE_METHOD_RETURN_VALUE_READY, returnValue))
            {
                Script.Wait(0);
            }
            return Function.Call<int>(Hash.GET_SCALEFORM_MOVIE_METHOD_RETURN_VALUE_INT, returnValue);
        }

        /// <summary>
        /// Calls a function within Scaleform using the provided function. It will be awaited before returning the boolean value.
        /// </summary>
        public static async Task<bool> CallFunctionFrontendReturnBool(string function, params object[] args)
        {
            Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, function);
            pushArgs(args);
            int returnValue = Function.Call<int>(Hash.END_SCALEFORM_MOVIE_METHOD_RETURN_VALUE);
            while (!Function.Call<bool>(Hash.IS_SCALEFORM_MOVIE_METHOD_RETURN_VALUE_READY, returnValue))
            {
                Script.Wait(0);
            }
            return Function.Call<bool>(Hash.GET_SCALEFORM_MOVIE_METHOD_RETURN_VALUE_BOOL, returnValue);

        }

        /// <summary>
        /// Calls a function within Scaleform using the provided function. It will be awaited before returning the boolean value.
        /// </summary>
        public static async Task<bool> CallFunctionReturnBool(int Handle, string function, params object[] args)
        {
            Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, Handle, function);
            pushArgs(args);
            int returnValue = Function.Call<int>(Hash.END_SCALEFORM_MOVIE_METHOD_RETURN_VALUE);
            while (!Function.Call<bool>(Hash.IS_SCALEFORM_MOVIE_METHOD_RETURN_VALUE_READY, returnValue))
            {
                Script.Wait(0);
            }
            return Function.Call<bool>(Hash.GET_SCALEFORM_MOVIE_METHOD_RETURN_VALUE_BOOL, returnValue);

        }

        /// <summary>
        /// Calls a function within Scaleform using the provided function. It will wait and return the string value.
        /// </summary>
        /// <returns>String value</returns>
        public static async Task<string> CallFunctionReturnString(int Handle, string function, params object[] args)
        {
            Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, Handle, function);
            pushArgs(args);
            int returnValue = Function.Call<int>(Hash.END_SCALEFORM_MOVIE_METHOD_RETURN_VALUE);
            while (!Function.Call<bool>(Hash.IS_SCALEFORM_MOVIE_METHOD_RETURN_VALUE_READY, returnValue))
            {
                Script.Wait(0);
            }
            return Function.Call<string>(Hash.GET_SCALEFORM_MOVIE_METHOD_RETURN_VALUE_STRING, returnValue);

        }

        /// <summary>
        /// Returns whethe the Scaleform method value is ready.
        /// </summary>
        public static bool IsScaleformMovieMethodReturnValueReady(int method)
        {
            return Function.Call<bool>(Hash.IS_SCALEFORM_MOVIE_METHOD_RETURN_VALUE_READY, method);
        }

        /// <summary>
        /// Returns the integer value
        /// </summary>
        public static int GetScaleformMovieMethodReturnValueInt(int method)
        {
            return Function.Call<int>(Hash.GET_SCALEFORM_MOVIE_METHOD_RETURN_VALUE_INT, method);
        }

        /// <summary>
        /// Returns whether the Scaleform Movie has been loaded.
        /// </summary>
        public static bool HasScaleformMovieLoaded(int Handle)
        {
            return Function.Call<bool>(Hash.HAS_SCALEFORM_MOVIE_LOADED, Handle);
        }

        /// <summary>
        /// Returns whether the HUD Scaleform Movie has been loaded.
        /// </summary>
        public static bool HasHudScaleformMovieLoaded(int hudID)
        {
            return Function.Call<bool>(Hash.HAS_SCALEFORM_SCRIPT_HUD_MOVIE_LOADED, hudID);
        }

        /// <summary>
        /// Returns whether the HUD Scaleform Movie has been loaded.
        /// </summary>
        public static bool HasHudScaleformMovieLoaded(UI.ScriptHUDComponents hudID)
        {
            return Function.Call<bool>(Hash.HAS_SCALEFORM_SCRIPT_HUD_MOVIE_LOADED, (int)hudID);
        }

        /// <summary>
        /// Arguments are pushed in array order; types other than int, float, double, bool, string
        /// and char are dropped silently, and a null element throws when its type is read.
        /// </summary>
        protected static void pushArgs(object[] args)
        {
            foreach (var arg in args)
            {
                if (arg.GetType() == typeof(int))
                {
                    Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, (int)arg);
                }
                else if (arg.GetType() == typeof(float))
                {
                    Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_FLOAT, (float)arg);
                }
                else if (arg.GetType() == typeof(double))
                {
                    // Doubles are narrowed to float because the movie only takes single-precision
                    // numbers.
                    Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_FLOAT, (float)((double)arg));
                }
                else if (arg.GetType() == typeof(bool))
                {
                    Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL, (bool)arg);
                }
                else if (arg.GetType() == typeof(string))
                {
                    // Strings go through a text command so arbitrary text is sent as a literal
                    // rather than as a label lookup.
                    Function.Call(Hash.BEGIN_TEXT_COMMAND_SCALEFORM_STRING, "STRING");
                    Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, (string)arg);
                    Function.Call(Hash.END_TEXT_COMMAND_SCALEFORM_STRING);
                }
                else if (arg.GetType() == typeof(char))
                {
                    Function.Call(Hash.BEGIN_TEXT_COMMAND_SCALEFORM_STRING, "STRING");
                    Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, ((char)arg).ToString());
                    Function.Call(Hash.END_TEXT_COMMAND_SCALEFORM_STRING);
                }
            }
        }

        /// <summary>
        /// Requests the <paramref name="Movie"/> scaleform movie.
        /// </summary>
        public static int RequestScaleformMovie(string Movie, int timeout = 5000)
        {
            int scaleform = Function.Call<int>(Hash.REQUEST_SCALEFORM_MOVIE, Movie);
            // The deadline is measured in game time, so it does not advance while the game is
            // paused.
            int timer = Game.GameTime + timeout;

            while (!HasScaleformMovieLoaded(scaleform))
            {
                if (Game.GameTime > timer)
                {
                    throw new Exception($"ERROR: Timed out while loading the following Scaleform Movie: {Movie}");
                }

                Script.Wait(0);
            }

            return scaleform;
        }

        /// <summary>
        /// Same as the plain request but with the super-widescreen variant; it never awaits, so it
        /// runs synchronously on the calling script.
        /// </summary>
        public static async Task<int> RequestScaleformMovieWithIgnoreSuperWidescreen(string Movie, int timeout = 5000)
        {
            int scaleform = Function.Call<int>(Hash.REQUEST_SCALEFORM_MOVIE_WITH_IGNORE_SUPER_WIDESCREEN, Movie);
            int timer = Game.GameTime + timeout;

            while (!HasScaleformMovieLoaded(scaleform))
            {
                if (Game.GameTime > timer)
                {
                    throw new Exception($"ERROR: Timed out while loading the following Scaleform Movie: {Movie}");
                }

                Script.Wait(0);
            }

            return scaleform;
        }

        /// <summary>
        /// Disposes of the Scaleform handle and cleans up.
        /// </summary>
        public static unsafe void DisposeScaleformMovie(int Handle)
        {
            // Unloaded handles, including 0, are skipped so the release native never sees them.
            if (!HasScaleformMovieLoaded(Handle))
                return;
            int handle = Handle;
            // The native takes the handle by pointer and may write to it, so a local copy is
            // passed.
            Function.Call(Hash.SET_SCALEFORM_MOVIE_AS_NO_LONGER_NEEDED, &handle);
        }

        /// <summary>
        /// Disposes of the Scaleform HUD Movie laded in the hudID provided.
        /// </summary>
        public static unsafe void DisposeScaleformHudMovie(int HudID)
        {
            if (!HasHudScaleformMovieLoaded(HudID))
                return;
            Function.Call(Hash.REMOVE_SCALEFORM_SCRIPT_HUD_MOVIE, HudID);
        }

        /// <summary>
        /// Draws a fullscreen scaleform style.
        /// </summary>
        public static void DrawScaleformMovieFullscreen(int handle)
        {
            Function.Call(Hash.DRAW_SCALEFORM_MOVIE_FULLSCREEN, handle, 255, 255, 255, 255, 0);
        }

        /// <summary>
        /// Draws a scaleform movie on the screen for the provided <paramref name="ms"/> for the entire duration.
        /// </summary>
        public static async void DrawScaleformMovieFullscreenTimed(int handle, int ms)
        {
            // Draws every frame until the deadline; the movie is shown only while this loop keeps
            // running.
            int timer = Game.GameTime + ms;
            while (Game.GameTime < timer)
            {
                DrawScaleformMovieFullscreen(handle);

                Script.Wait(0);
            }
        }

        public static void DrawScaleformMovie3D(int handle, float posX, float posY, float posZ, float rotX, float rotY, float rotZ, float p7, float p8, float p9, float scaleX, float scaleY, float scaleZ, int rotationOrder)
        {
            // Y and Z rotation are passed to the native in the same order as the parameter list.
            Function.Call(Hash.DRAW_SCALEFORM_MOVIE_3D, handle, posX, posY, posZ, rotX, rotY, rotZ, p7, p8, p9, scaleX, scaleY, scaleZ, rotationOrder);
        }



        #endregion
    }
}
