/*
 * Shows a police mugshot board by loading a scaleform, filling in its text and drawing it into a
 * named render target linked to the police ID prop. Request sets the static movie and render
 * target IDs. The tick then draws while IsDrawing is true. CleanUp, which also runs on abort,
 * frees both IDs and stops drawing. Call Request before setting IsDrawing, because Draw uses
 * whatever IDs are stored.
 */
using System;
using LanviTec.Scaleforms;
using GTA;
using GTA.Native;
using LosSantosHeists.GlobalScripts;

namespace LosSantosHeists.CharacterCreation
{
    public class MugshotScaleform : Script
    {
        public MugshotScaleform()
        {
            Tick += OnTick;
            Aborted += OnAborted;
        }

        public static bool IsDrawing { get; set; }

        public static int ScaleformID;
        public static int RenderTarget;

        private void OnAborted(object sender, EventArgs e)
        {
            CleanUp();
        }

        private void OnTick(object sender, EventArgs e)
        {
            if (IsDrawing) Draw();
        }

        public static void Request()
        {
            // Returning here also skips SET_BOARD, so the name, date and level keep their first
            // values until CleanUp.
            if (Scaleforms.HasScaleformMovieLoaded(ScaleformID)) return;

            ScaleformID = Scaleforms.RequestScaleformMovie("MUGSHOT_BOARD_01", 5000);

            // Fills the board with the player name, today's date in the short local format, two
            // fixed caption lines, the progression level and a trailing 1.
            Scaleforms.CallFunction(ScaleformID, "SET_BOARD", Game.Player.Name,
                DateTime.Today.ToShortDateString(), "LOS SANTOS POLICE DEPT", "LOS SANTOS HEISTS", 
                GlobalScriptController.ProgressionHandler.PlayerLevel, 1);

            // Setup a render target for the mugshot.
            if (!Function.Call<bool>(Hash.IS_NAMED_RENDERTARGET_REGISTERED, "ID_Text"))
                Function.Call(Hash.REGISTER_NAMED_RENDERTARGET, "ID_Text", 0);

            // Links the target to the police ID prop model, so anything drawn into it shows on
            // that prop.
            if (!Function.Call<bool>(Hash.IS_NAMED_RENDERTARGET_LINKED, Game.GenerateHash("prop_police_id_text")))
                Function.Call(Hash.LINK_NAMED_RENDERTARGET, Game.GenerateHash("prop_police_id_text"));

            // If registration failed, RenderTarget keeps its previous value.
            if (Function.Call<bool>(Hash.IS_NAMED_RENDERTARGET_REGISTERED, "ID_Text"))
                RenderTarget = Function.Call<int>(Hash.GET_NAMED_RENDERTARGET_RENDER_ID, "ID_Text");
        }

        public static void Draw()
        {
            Function.Call(Hash.SET_SCALEFORM_MOVIE_TO_USE_SUPER_LARGE_RT, ScaleformID, true);
            // Sends the draw calls that follow into the prop's render target instead of onto the
            // screen.
            Function.Call(Hash.SET_TEXT_RENDER_ID, RenderTarget);
            Function.Call(Hash.SET_SCRIPT_GFX_DRAW_ORDER, 4);
            Function.Call(Hash.SET_SCRIPT_GFX_DRAW_BEHIND_PAUSEMENU, true);
            Function.Call(Hash.DRAW_SCALEFORM_MOVIE, ScaleformID, 0.108f, 0.125f, 0.3f, 0.25f, 255, 255, 255, 255, 0);
            // Restores the default target; without this, later script drawing in the frame would
            // also land on the prop.
            Function.Call(Hash.SET_TEXT_RENDER_ID, Function.Call<int>(Hash.GET_DEFAULT_SCRIPT_RENDERTARGET_RENDER_ID));
        }

        public static void CleanUp()
        {
            if (Scaleforms.HasScaleformMovieLoaded(ScaleformID))
                Scaleforms.DisposeScaleformMovie(ScaleformID);
            // Reset even when nothing was loaded, so the next Request loads the movie again.
            ScaleformID = 0;

            if (Function.Call<bool>(Hash.IS_NAMED_RENDERTARGET_REGISTERED, "ID_Text"))
                Function.Call(Hash.RELEASE_NAMED_RENDERTARGET, "ID_Text");
            RenderTarget = 0;
            // Stops the tick from drawing with the cleared IDs.
            IsDrawing = false;
        }
    }
}
