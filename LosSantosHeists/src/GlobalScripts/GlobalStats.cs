/*
 * Holds shared static settings and progress values, such as the save file path and the Gooch
 * mission progress index.
 */
using System;

namespace LosSantosHeists.GlobalScripts
{
    public class GlobalStats
    {
        public static float Version = 1.1f;

        public static bool Debug { get; set; } = true;

        public static string SaveDataPath = @"scripts\SaveData.ini";

        public static float TheFleecaJobMultiplier = 1f;
        public static float ThePrisonBreakMultiplier = 1f;
        public static float GoochMultiplier = 1f;

        /// <summary>
        /// GoochLauncher uses this as an index into its three mission names, so it must stay
        /// between 0 and 2.
        /// </summary>
        public static int GoochEnterprisesProgress = 0;
    }
}
