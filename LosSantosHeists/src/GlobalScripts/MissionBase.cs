using LanviTec.Entity;
using LanviTec.GameWorld;
using LosSantosHeists.Xmas;
using GTA;
using GTA.Math;
using GTA.Native;
using System;
using System.Drawing;

namespace LosSantosHeists.GlobalScripts
{
    /// <summary>
    /// Base for every mission; MissionController calls Update each tick until CleanUp clears
    /// CurrentMission.
    /// </summary>
    public abstract class MissionBase
    {
        public int MissionIndex { get; set; } = 0;

        public Mission GlobalMissionSettings { get; set; }

        public virtual void Update()
        {
            GlobalMissionSettings?.Update();
        }

        public virtual void CleanUp()
        {
            // Cleared first so MissionController stops calling Update even if a later step throws.
            MissionController.CurrentMission = null;

            //If snow is enabled, disable it.
            if (XmasSnow.Enabled) XmasSnow.Clear();

            // Tasks are cleared before the duffel is removed and the outfit component reset, so no
            // running animation still holds them.
            Game.Player.Character.Task.ClearAllImmediately();

            DuffelBags.DeleteDuffel();

            // Component slot 1 is reset to drawable 0, texture 0, undoing what a mission put on
            // the player.
            Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 1, 0, 0, 0);

            GlobalMissionSettings?.StopAndClear();
            GlobalMissionSettings = null;
            // Reset so a reused instance starts again from its first stage.
            MissionIndex = 0;

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Draw the subtitle only if the <see cref="Conversation"/> isn't already drawing one. If it is don't draw.
        /// </summary>
        /// <param name="text">The text to draw.</param>
        /// <param name="duration">The duration of how long the subtitle stays on the screen.</param>
        public void ShowSubtitle(string text, int duration = 2500)
        {
            //Stops subtitles from stacking with other subtitles that are already taking place.
            if ((Function.Call<bool>(Hash.IS_SUBTITLE_PREFERENCE_SWITCHED_ON) && 
                Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING)) || 
                !Function.Call<bool>(Hash.IS_SUBTITLE_PREFERENCE_SWITCHED_ON))
                return;

            GTA.UI.Screen.ShowSubtitle(text, duration);
        }

        public void DrawCorona(Vector3 position, Vector3 size)
        {
            // Alpha 155 keeps the corona partly see-through.
            World.DrawMarker(MarkerType.VerticalCylinder, position, Vector3.Zero, Vector3.Zero, size, Color.FromArgb(155, 189, 156, 9), false, false, false, null, null, false);
        }

        /// <summary>
        /// Gets the hash key of an unhashed value.
        /// </summary>
        /// <param name="hashKey">The value to convert to a hashkey.</param>
        /// <returns>The value converted to a hashkey.</returns>
        public Hash joaat(string hashKey) => CoreWorld.GetHashKey(hashKey);
    }
}
