/*
 * Runs whichever mission is stored in the static CurrentMission, calling its Update each tick;
 * GoochLauncher fills it when the player starts a job. On any exception the mission is cleaned up
 * and dropped, and the error is rethrown to GlobalScriptController.
 */
using LosSantosHeists.Interfaces;
using System;

namespace LosSantosHeists.GlobalScripts
{
    public class MissionController : IGlobalScript
    {
        public static MissionBase CurrentMission { get; set; }

        public ScriptState CurrentState { get; set; } = ScriptState.None;

        public void Aborted()
        {
            CurrentMission?.CleanUp();
            CurrentMission = null;
            GC.Collect();
        }

        public void Run()
        {
            try
            {
                if (CurrentMission != null)
                {
                    if (CurrentMission != null) CurrentMission.Update();
                    else if (CurrentMission == null && CurrentState == ScriptState.Running) CurrentState = ScriptState.None;
                }
            }
            catch (Exception e)
            {
                CurrentMission?.CleanUp();
                CurrentMission = null;
                // The rethrow leaves OnTick's loop, so the scripts after this one skip the rest of
                // that tick.
                throw new Exception($"ERROR: {e}");
            }
        }

        public enum ScriptState
        {
            None,
            Running,
            Paused
        }
    }
}
