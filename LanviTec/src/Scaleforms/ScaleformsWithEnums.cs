/*
 * Plays two full-screen announcement scaleforms on the script thread, blocking with Script.Wait
 * until each one finishes. MidsizedShard loads one MIDSIZED_MESSAGE movie and shows a title and
 * description for 8 seconds. It then animates the message out over 2 more seconds and releases the
 * movie. MissionStartWall sends identical calls, keyed by the wall id "intro", to three
 * celebration movies. It draws the first two movies masked together and the third on top, and
 * hides the HUD and radar while the wall is shown.
 */
using LanviTec.Core;
using LanviTec.Scaleforms.Frontend;
using GTA;
using GTA.Native;
using System;

namespace LanviTec.Scaleforms
{
    /// <summary>
    /// Owns one movie handle, where 0 means none is held; ShardIn requests and releases the movie
    /// itself.
    /// </summary>
    public class MidsizedShard : IScaleform
    {
        /// <inheritdoc/>
        public int Handle { get; set; } = 0;

        /// <inheritdoc/>
        public void CleanUp()
        {
            // Skips the release when no handle is held.
            if (Handle != 0)
            {
                Dispose();
                Handle = 0;
            }
        }

        /// <inheritdoc/>
        public unsafe void Dispose()
        {
            // The native takes a pointer, so the handle is copied into a local whose address can
            // be taken.
            int handle = Handle;
            Function.Call(Hash.SET_SCALEFORM_MOVIE_AS_NO_LONGER_NEEDED, &handle);
            Handle = 0;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Requests the Scaleform movie and sets the <see cref="Handle"/> value.
        /// </summary>
        public void RequestShard() => Handle = Scaleforms.RequestScaleformMovieWithIgnoreSuperWidescreen("MIDSIZED_MESSAGE").Result;

        /// <summary>
        /// Plays the disappear sound and starts the out animation; ShardIn keeps drawing for 2000
        /// ms afterwards so the animation is visible.
        /// </summary>
        private void ShardOut(int color, float speed)
        {
            Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Shard_Disappear", "GTAO_FM_Events_Soundset", 0);
            Scaleforms.CallFunction(Handle, "SHARD_ANIM_OUT", color, speed);
        }

        /// <summary>
        /// Shows shard with title <paramref name="ShardName"/> and description <paramref name="ShardDescription"/>
        /// </summary>
        public void ShardIn(string ShardName, string ShardDescription, int shardcolor, float speed = 0.3f, int shardoutcolor = 1)
        {
            // Releases any movie left from an earlier call before a fresh one is requested.
            Dispose();
            // The loader polls every frame and throws after 5000 ms if the movie has not loaded;
            // because it is read through .Result, that error surfaces wrapped in an
            // AggregateException.
            RequestShard();
            Script.Wait(500);
            // Sets the LoadMPData audio flag each frame until the native called by hash returns
            // true, and only then plays the sounds.
            while (!Function.Call<bool>((Hash)0x544810ED9DB6BBE6))
            {
                Audio.SetAudioFlag(AudioFlags.LoadMPData, true);
                Script.Wait(0);
            }
            Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Shard_Appear", "GTAO_FM_Events_Soundset", 0);
            // Arguments go in order: title and description as strings, shardcolor as an int, then
            // two bools.
            Scaleforms.CallFunction(Handle, "SHOW_SHARD_MIDSIZED_MESSAGE", ShardName, ShardDescription, shardcolor, false, true);
            // Draws for 8000 ms of game time; HUD component 19 is hidden again on every frame
            // because the hide lasts one frame.
            int timer = Game.GameTime + 8000;
            while (Game.GameTime < timer)
            {
                Scaleforms.DrawScaleformMovieFullscreen(Handle);
                Function.Call(Hash.HIDE_HUD_COMPONENT_THIS_FRAME, 19);
                Script.Wait(0);
            }
            ShardOut(shardoutcolor, speed);
            timer = Game.GameTime + 2000;
            while (Game.GameTime < timer)
            {
                Scaleforms.DrawScaleformMovieFullscreen(Handle);
                Function.Call(Hash.HIDE_HUD_COMPONENT_THIS_FRAME, 19);
                Script.Wait(0);
            }
            // After this Handle is 0, so a later CleanUp does nothing.
            Dispose();
        }
    }

    /// <summary>
    /// Handle loads MP_CELEBRATION_BG and Handle2 loads MP_CELEBRATION_FG, and the two are drawn as
    /// a masked pair; Handle3 loads MP_CELEBRATION and is drawn over them.
    /// </summary>
    public class MissionStartWall : IScaleform
    {

        /// <summary>
        /// Cast to int for ADD_BACKGROUND_TO_WALL; unnumbered members count up from the previous
        /// one, so VERTICAL_RACE_FLAG is 4 and VERTICAL_REMIX_5 is 19.
        /// </summary>
        public enum TextureID
        {
            BLANK = 0,
            SHARD_TEXTURE = 1,
            SHARD_RACE_FLAG = 3,
            VERTICAL_RACE_FLAG,
            TRANSFORM_RACE_FLAG,
            SHARD_GRID,
            VERTICAL_GRID,
            SHARD_TARGET_ASSAULT,
            VERTICAL_TARGET_ASSAULT,
            SHARD_REMIX_1,
            VERTICAL_REMIX_1,
            SHARD_REMIX_2,
            VERTICAL_REMIX_2,
            SHARD_REMIX_3,
            VERTICAL_REMIX_3,
            SHARD_REMIX_4,
            VERTICAL_REMIX_4,
            SHARD_REMIX_5,
            VERTICAL_REMIX_5,
            SHARD_ARENA_WARS = 20,
            VERTICAL_BANNER_ARENA_WARS,
        }

        /// <inheritdoc/>
        public int Handle { get; set; } = 0;

        public int Handle2 { get; set; } = 0;

        public int Handle3 { get; set; } = 0;

        /// <summary>
        /// Sent as a float in each ADD_BACKGROUND_TO_WALL call, so a change takes effect on the
        /// next Call.
        /// </summary>
        public float WallAlpha { get; set; } = 80f;

        /// <inheritdoc/>
        public void Dispose() => DeleteScaleforms();

        /// <inheritdoc/>
        [Obsolete("Use the Dispose() method instead.")]
        public unsafe void DeleteScaleforms()
        {
            // Releases the three movies in turn through one reused local, because the native needs
            // an address, and sets each handle to 0.
            int handle = Handle;
            Function.Call(Hash.SET_SCALEFORM_MOVIE_AS_NO_LONGER_NEEDED, &handle);
            Handle = 0;
            handle = Handle2;
            Function.Call(Hash.SET_SCALEFORM_MOVIE_AS_NO_LONGER_NEEDED, &handle);
            Handle2 = 0;
            handle = Handle3;
            Function.Call(Hash.SET_SCALEFORM_MOVIE_AS_NO_LONGER_NEEDED, &handle);
            Handle3 = 0;
            GC.SuppressFinalize(this);
        }

        public void Draw()
        {
            // Has to run every frame: Handle and Handle2 are drawn masked together, then Handle3
            // is drawn full-screen after them.
            Function.Call(Hash.DRAW_SCALEFORM_MOVIE_FULLSCREEN_MASKED, Handle, Handle2, 255, 255, 255, 255);
            Function.Call(Hash.DRAW_SCALEFORM_MOVIE_FULLSCREEN, Handle3, 255, 255, 255, 255, false);
        }

        /// <summary>
        /// Creates the <see cref="MissionStartWall"/>
        /// </summary>
        public void RequestScaleforms()
        {
            // Each request waits frame by frame, with no time limit, until that movie has loaded.
            Handle = Function.Call<int>(Hash.REQUEST_SCALEFORM_MOVIE, "MP_CELEBRATION_BG");
            while (!Scaleforms.HasScaleformMovieLoaded(Handle)) Script.Wait(0);
            Handle2 = Function.Call<int>(Hash.REQUEST_SCALEFORM_MOVIE, "MP_CELEBRATION_FG");
            while (!Scaleforms.HasScaleformMovieLoaded(Handle2)) Script.Wait(0);
            Handle3 = Function.Call<int>(Hash.REQUEST_SCALEFORM_MOVIE, "MP_CELEBRATION");
            while (!Scaleforms.HasScaleformMovieLoaded(Handle3)) Script.Wait(0);
        }

        public void Call(string text, string walltype, string colour, TextureID textureID = TextureID.SHARD_TEXTURE)
        {
            //we call these straight away, in case they were being called while this function was running
            DeleteScaleforms();
            RequestScaleforms();
            Script.Wait(500);

            // The second release and request give the three handles that the rest of this method
            // uses.
            DeleteScaleforms();

            RequestScaleforms();

            // Switched back on only at the end of Call, so an exception before then leaves the HUD
            // and radar off.
            HudHandler.DisplayHUD = false;
            HudHandler.DisplayRadar = false;

            //clearing the jazz
            Scaleforms.CallFunction(Handle, "CLEANUP", "intro");
            Scaleforms.CallFunction(Handle2, "CLEANUP", "intro");
            Scaleforms.CallFunction(Handle3, "CLEANUP", "intro");

            // Every movie gets the same wall id "intro", which each later call refers to.
            Scaleforms.CallFunction(Handle, "CREATE_STAT_WALL", "intro", colour, -1);
            Scaleforms.CallFunction(Handle2, "CREATE_STAT_WALL", "intro", colour, -1);
            Scaleforms.CallFunction(Handle3, "CREATE_STAT_WALL", "intro", colour, -1);

            Scaleforms.CallFunction(Handle, "ADD_INTRO_TO_WALL", "intro", walltype, text, "", "", "", "", "", 1, "HUD_COLOUR_PURE_WHITE");
            Scaleforms.CallFunction(Handle2, "ADD_INTRO_TO_WALL", "intro", walltype, text, "", "", "", "", "", 1, "HUD_COLOUR_PURE_WHITE");
            Scaleforms.CallFunction(Handle3, "ADD_INTRO_TO_WALL", "intro", walltype, text, "", "", "", "", "", 1, "HUD_COLOUR_PURE_WHITE");

            // pushArgs sends the float WallAlpha through the float native and textureID as an int.
            Scaleforms.CallFunction(Handle, "ADD_BACKGROUND_TO_WALL", "intro", WallAlpha, (int)textureID);
            Scaleforms.CallFunction(Handle2, "ADD_BACKGROUND_TO_WALL", "intro", WallAlpha, (int)textureID);
            Scaleforms.CallFunction(Handle3, "ADD_BACKGROUND_TO_WALL", "intro", WallAlpha, (int)textureID);

            Scaleforms.CallFunction(Handle, "SHOW_STAT_WALL", "intro");
            Scaleforms.CallFunction(Handle2, "SHOW_STAT_WALL", "intro");
            Scaleforms.CallFunction(Handle3, "SHOW_STAT_WALL", "intro");

            // Draws for 350 ms, plays the sound, then draws for 5000 ms more, about 5.35 s in
            // total.
            int timer = Game.GameTime + 350;
            while (Game.GameTime < timer)
            {
                Draw(); //required to draw the wall
                Script.Wait(0);
            }

            Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Mission_Pass_Notify", "DLC_HEISTS_GENERAL_FRONTEND_SOUNDS", true);
            timer = Game.GameTime + 5000;
            while (Game.GameTime < timer)
            {
                Draw(); //required to draw the wall
                Script.Wait(0);
            }

            //we delete all of these again, we dont need them anymore
            DeleteScaleforms();
            // Restores what was hidden before the wall was shown.
            HudHandler.DisplayHUD = true;
            HudHandler.DisplayRadar = true;
        }
    }
}
