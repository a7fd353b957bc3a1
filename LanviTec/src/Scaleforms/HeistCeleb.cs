/*
 * Plays a full-screen heist celebration. Call hides the HUD and radar, sets up the celebration
 * audio and reloads three linked scaleform movies. It builds one "CELEB_HEIST" stat wall in each
 * movie with the same commands, then draws them every frame until its display time runs out, and
 * finally restores the HUD. The background and foreground movies are drawn as a masked pair, and
 * the third movie is drawn fullscreen on top. Handle, Handle2 and Handle3 are the shared state:
 * RequestScaleforms fills them, and DeleteScaleforms releases them and sets them back to 0.
 */
using System;
using System.Linq;
using GTA;
using GTA.Math;
using GTA.Native;
using LanviTec.Core;
namespace LanviTec.Scaleforms;

public class HeistCeleb : IScaleform {

    public string SmallText { get; set; }

    /// <summary>
    /// Holds the "HEIST_CELEBRATION_BG" movie, which is drawn masked by Handle2; 0 means no movie
    /// is held.
    /// </summary>
    public int Handle { get; set; } = 0;
    /// <summary>
    /// Holds the "HEIST_CELEBRATION_FG" movie, which serves as the mask layer for Handle when
    /// drawing.
    /// </summary>
    public int Handle2 = 0;
    /// <summary>
    /// Holds the "HEIST_CELEBRATION" movie, which is drawn fullscreen over the masked pair.
    /// </summary>
    public int Handle3 = 0;
    /// <summary>
    /// Colour name that CREATE_STAT_WALL receives for all three movies.
    /// </summary>
    public string BackgroundColor { get; set; } = "HUD_COLOUR_HSHARD";
    /// <summary>
    /// Alpha that ADD_BACKGROUND_TO_WALL receives for all three movies.
    /// </summary>
    public int BackgroundAlpha { get; set; } = 70;
    public string BigText { get; set; } = "PASSED";
    public string Description { get; set; } = "";

    /// <summary>
    /// Only the two texts are set here; Description, BackgroundColor and BackgroundAlpha keep their
    /// defaults unless assigned before Call.
    /// </summary>
    public HeistCeleb(string smallText, string bigText) {
        SmallText = smallText;
        BigText = bigText;
    }

    /// <summary>
    /// Loads the three movies in a fixed order and yields one frame per check until each reports
    /// loaded. There is no timeout, so a movie that never loads keeps the calling script in this
    /// loop.
    /// </summary>
    public void RequestScaleforms() {
        Handle = Function.Call<int>(Hash.REQUEST_SCALEFORM_MOVIE,"HEIST_CELEBRATION_BG");
        while (!Scaleforms.HasScaleformMovieLoaded(Handle)) {
            Script.Wait(0);
        }


        Handle2 = Function.Call<int>(Hash.REQUEST_SCALEFORM_MOVIE,"HEIST_CELEBRATION_FG");
        while (!Scaleforms.HasScaleformMovieLoaded(Handle2)) {
            Script.Wait(0);
        }

        Handle3 = Function.Call<int>(Hash.REQUEST_SCALEFORM_MOVIE,"HEIST_CELEBRATION");
        while (!Scaleforms.HasScaleformMovieLoaded(Handle3)) {
            Script.Wait(0);
        }
    }

    public void Dispose() => DeleteScaleforms();
    
    [Obsolete("Use the Dispose() method instead.")]
    public void DeleteScaleforms() {
        Scaleforms.DisposeScaleformMovie(Handle);
        Scaleforms.DisposeScaleformMovie(Handle2);
        Scaleforms.DisposeScaleformMovie(Handle3);

        Handle = 0;
        Handle2 = 0;
        Handle3 = 0;
        
        GC.SuppressFinalize(this);
    }
    /// <summary>
    /// rp feeds the rank bar and job feeds the job points. PreviousXP, XPStartLimit and XPEndLimit
    /// position the bar, while PlayerLevel and PlayerLevel+1 label its two ends. The method blocks
    /// for about one second of setup plus the whole display time.
    /// </summary>
    public void Call(int rp, int job, int PreviousXP, int XPStartLimit, int XPEndLimit, int PlayerLevel, params HeistCelebStep[] steps) {
        Graphics.StopAllAnimPostFX();

        HudHandler.DisplayHUD = false;
        HudHandler.DisplayRadar = false;

        Audio.SetAudioFlag(AudioFlags.LoadMPData, true);

        Function.Call(Hash.START_AUDIO_SCENE, "CREATOR_SCENES_AMBIENCE");
        Function.Call(Hash.TRIGGER_MUSIC_EVENT, "GTA_ONLINE_STOP_SCORE");
        Function.Call(Hash.TRIGGER_MUSIC_EVENT, "HEIST_STATS_SCREEN_START");
        Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "HUD_321_GO");
        Function.Call(Hash.REQUEST_SCRIPT_AUDIO_BANK, "HUD_321_GO");
        Function.Call((Hash)0xA328A24AAA6B7FDC, 1.0f);
        Function.Call((Hash)0xDFC252D8A3E15AB7, false);
        
        // Deleting before requesting makes a repeated Call start from freshly loaded movies rather
        // than from a wall built by an earlier Call.
        DeleteScaleforms();
        RequestScaleforms();

        Script.Wait(500);

        Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "HUD_321_GO");
        Function.Call(Hash.REQUEST_SCRIPT_AUDIO_BANK, "HUD_321_GO");
        
        Script.Wait(500);
        
        // Every wall command from here on goes to all three movies with the same "CELEB_HEIST" id,
        // so the layers stay in step.
        Scaleforms.CallFunction(Handle, "CLEANUP", "CELEB_HEIST");
        Scaleforms.CallFunction(Handle2, "CLEANUP", "CELEB_HEIST");
        Scaleforms.CallFunction(Handle3, "CLEANUP", "CELEB_HEIST");
        Graphics.PlayAnimPostFX("HeistCelebPass", 0, true);
        
        
        Scaleforms.CallFunction(Handle, "CREATE_STAT_WALL", "CELEB_HEIST", BackgroundColor);
        Scaleforms.CallFunction(Handle2, "CREATE_STAT_WALL", "CELEB_HEIST", BackgroundColor);
        Scaleforms.CallFunction(Handle3, "CREATE_STAT_WALL", "CELEB_HEIST", BackgroundColor);

        Scaleforms.CallFunction(Handle, "ADD_MISSION_RESULT_TO_WALL", "CELEB_HEIST", SmallText, BigText, Description, true, true, true);
        Scaleforms.CallFunction(Handle2, "ADD_MISSION_RESULT_TO_WALL", "CELEB_HEIST", SmallText, BigText, Description, true, true, true);
        Scaleforms.CallFunction(Handle3, "ADD_MISSION_RESULT_TO_WALL", "CELEB_HEIST", SmallText, BigText, Description, true, true, true);

        
        Scaleforms.CallFunction(Handle, "CREATE_STAT_TABLE", "CELEB_HEIST", "CELEB_PSCORE");
        Scaleforms.CallFunction(Handle2, "CREATE_STAT_TABLE", "CELEB_HEIST", "CELEB_PSCORE");
        Scaleforms.CallFunction(Handle3, "CREATE_STAT_TABLE", "CELEB_HEIST", "CELEB_PSCORE");

        Scaleforms.CallFunction(Handle, "ADD_STAT_TABLE_TO_WALL", "CELEB_HEIST", "CELEB_PSCORE");
        Scaleforms.CallFunction(Handle2, "ADD_STAT_TABLE_TO_WALL", "CELEB_HEIST", "CELEB_PSCORE");
        Scaleforms.CallFunction(Handle3, "ADD_STAT_TABLE_TO_WALL", "CELEB_HEIST", "CELEB_PSCORE");

        Scaleforms.CallFunction(Handle, "CREATE_INCREMENTAL_CASH_ANIMATION", "CELEB_HEIST", "SUMMARY");
        Scaleforms.CallFunction(Handle2, "CREATE_INCREMENTAL_CASH_ANIMATION", "CELEB_HEIST", "SUMMARY");
        Scaleforms.CallFunction(Handle3, "CREATE_INCREMENTAL_CASH_ANIMATION", "CELEB_HEIST", "SUMMARY");
        
        // Steps run after the cash animation is created and before it is added to the wall, and
        // each step receives all three handles.
        if (steps.Length > 0) {
            foreach (var step in steps) {
                step.CallFunc(Handle, Handle2, Handle3);
            }
        }
        
        Scaleforms.CallFunction(Handle, "ADD_INCREMENTAL_CASH_ANIMATION_TO_WALL", "CELEB_HEIST", "SUMMARY");
        Scaleforms.CallFunction(Handle2, "ADD_INCREMENTAL_CASH_ANIMATION_TO_WALL", "CELEB_HEIST", "SUMMARY");
        Scaleforms.CallFunction(Handle3, "ADD_INCREMENTAL_CASH_ANIMATION_TO_WALL", "CELEB_HEIST", "SUMMARY");


        Scaleforms.CallFunction(Handle, "PAUSE", "CELEB_HEIST", 2);
        Scaleforms.CallFunction(Handle2, "PAUSE", "CELEB_HEIST", 2);
        Scaleforms.CallFunction(Handle3, "PAUSE", "CELEB_HEIST", 2);
       
        
        Scaleforms.CallFunction(Handle, "ADD_JOB_POINTS_TO_WALL", "CELEB_HEIST", job, 0);
        Scaleforms.CallFunction(Handle2, "ADD_JOB_POINTS_TO_WALL", "CELEB_HEIST", job, 0);
        Scaleforms.CallFunction(Handle3, "ADD_JOB_POINTS_TO_WALL", "CELEB_HEIST", job, 0);

        Scaleforms.CallFunction(Handle, "ADD_REP_POINTS_AND_RANK_BAR_TO_WALL", "CELEB_HEIST", rp, PreviousXP, XPStartLimit, XPEndLimit, PlayerLevel, PlayerLevel+1, "Rank", "Up");
        Scaleforms.CallFunction(Handle2, "ADD_REP_POINTS_AND_RANK_BAR_TO_WALL", "CELEB_HEIST", rp, PreviousXP, XPStartLimit, XPEndLimit, PlayerLevel, PlayerLevel+1, "Rank", "Up");
        Scaleforms.CallFunction(Handle3, "ADD_REP_POINTS_AND_RANK_BAR_TO_WALL", "CELEB_HEIST", rp, PreviousXP, XPStartLimit, XPEndLimit, PlayerLevel, PlayerLevel+1, "Rank", "Up");

        Scaleforms.CallFunction(Handle, "ADD_BACKGROUND_TO_WALL", "CELEB_HEIST", BackgroundAlpha, 2);
        Scaleforms.CallFunction(Handle2, "ADD_BACKGROUND_TO_WALL", "CELEB_HEIST", BackgroundAlpha, 2);
        Scaleforms.CallFunction(Handle3, "ADD_BACKGROUND_TO_WALL", "CELEB_HEIST", BackgroundAlpha, 2);

        
        Scaleforms.CallFunction(Handle, "SHOW_STAT_WALL", "CELEB_HEIST");
        Scaleforms.CallFunction(Handle2, "SHOW_STAT_WALL", "CELEB_HEIST");
        Scaleforms.CallFunction(Handle3, "SHOW_STAT_WALL", "CELEB_HEIST");
        
        // Each step adds 5 seconds of display time; with three steps the wall is drawn for 17000 +
        // 3 * 5000 = 32000 ms of game time.
        var time = (Game.GameTime + 17000 + ((steps.Count()) * 5000));
        while (Game.GameTime < time) {
            // The masked pair and the top movie must be redrawn every frame, and Script.Wait(0)
            // lets the game advance between frames.
            Function.Call(Hash.DRAW_SCALEFORM_MOVIE_FULLSCREEN_MASKED, Handle, Handle2, 255, 255, 255, 255);
            Function.Call(Hash.DRAW_SCALEFORM_MOVIE_FULLSCREEN, Handle3, 255, 255, 255, 255, 0);

            Script.Wait(0);
        }



        // After the display time ends, the movies are released and the post effect, audio scenes
        // and HUD are restored, which undoes the setup at the start of Call.
        Function.Call(Hash.TRIGGER_MUSIC_EVENT, "GTA_ONLINE_STOP_SCORE");

        DeleteScaleforms();
        Graphics.StopAllAnimPostFX();

        Function.Call(Hash.STOP_AUDIO_SCENES);
        Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "HUD_321_GO");
        Function.Call((Hash)0xEFACC8AEF94430D5, 1.0f);
        Function.Call((Hash)0xDFC252D8A3E15AB7, true);

        HudHandler.DisplayHUD = true;
        HudHandler.DisplayRadar = true;
    }
}
