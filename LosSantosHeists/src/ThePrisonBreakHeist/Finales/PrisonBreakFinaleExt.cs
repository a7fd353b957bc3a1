/*
 * While the static ScriptRunning flag is true, each script tick re-disables the prison's
 * restricted-area handling.
 */
using System;

using GTA;
using GTA.Math;
using GTA.UI;
using GTA.Native;

using LosSantosHeists.GlobalScripts;

namespace LosSantosHeists.ThePrisonBreakHeist.Finales
{
    public class PrisonBreakFinaleExt : Script
    {
        public static bool ScriptRunning { get; set; }

        public PrisonBreakFinaleExt()
        {
            Tick += OnTick;
        }

        private void OnTick(object sender, EventArgs e)
        {

            if (! ScriptRunning)
            {
                return;
            }

            // Called on every tick rather than once, so the restriction stays off for as long as
            // the flag is set.
            RestrictedAreas.DisablePrisonRestrictions(true);

        }

    }
}
