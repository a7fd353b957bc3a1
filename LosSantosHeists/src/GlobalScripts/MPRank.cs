using GTA.Native;
using LanviTec.Scaleforms;
using LanviTec.UI;
using System;

namespace LosSantosHeists.GlobalScripts
{
    /// <summary>
    /// The player's RP and the rank that follows from it on the freemode rank table, shown on the
    /// game's rank bar whenever the RP changes.
    /// </summary>
    public class MPRank
    {
        /// <summary>
        /// RP needed for ranks 1 to 99 (index = rank - 1), as in the game's freemode rank table.
        /// Higher ranks follow the game's formula in GetXPForRank.
        /// </summary>
        private static readonly int[] RankXP =
        {
            0, 800, 2100, 3800, 6100, 9500, 12500, 16000, 19800, 24000,
            28500, 33400, 38700, 44200, 50200, 56400, 63000, 69900, 77100, 84700,
            92500, 100700, 109200, 118000, 127100, 136500, 146200, 156200, 166500, 177100,
            188000, 199200, 210700, 222400, 234500, 246800, 259400, 272300, 285500, 299000,
            312700, 326800, 341000, 355600, 370500, 385600, 401000, 416600, 432600, 448800,
            465200, 482000, 499000, 516300, 533800, 551600, 569600, 588000, 606500, 625400,
            644500, 663800, 683400, 703300, 723400, 743800, 764500, 785400, 806600, 828000,
            849700, 871600, 893800, 916200, 938900, 961900, 985100, 1008600, 1032300, 1056300,
            1080600, 1105100, 1129900, 1154900, 1180200, 1205700, 1231500, 1257600, 1283800, 1310400,
            1337200, 1364200, 1391500, 1419000, 1446800, 1474800, 1503100, 1531600, 1560400
        };

        private const int MaxRank = 8000;

        /// <summary>
        /// HUD_COLOUR_FREEMODE, the colour of the freemode rank bar.
        /// </summary>
        private const int RankBarColour = 116;

        public int CurrentXP { get; private set; }

        /// <summary>
        /// The RP before the last change; it catches up with CurrentXP once the rank bar has shown
        /// the change.
        /// </summary>
        public int PreviousXP { get; private set; }

        public int PlayerLevel { get; private set; } = 1;

        /// <summary>
        /// RP at which the current rank starts.
        /// </summary>
        public int XPStartLimit => GetXPForRank(PlayerLevel);

        /// <summary>
        /// RP at which the next rank starts.
        /// </summary>
        public int XPEndLimit => GetXPForRank(PlayerLevel + 1);

        /// <summary>
        /// True so the first Update shows the starting rank.
        /// </summary>
        private bool changed = true;

        public void SetRP(int xp)
        {
            PreviousXP = CurrentXP;
            CurrentXP = xp;
            PlayerLevel = GetRankFromXP(CurrentXP);
            changed = true;
        }

        public void AddRP(int xp)
        {
            SetRP(CurrentXP + xp);
        }

        public void RemoveRP(int xp)
        {
            SetRP(CurrentXP - xp);
        }

        public void SetRank(int rank)
        {
            SetRP(GetXPForRank(rank));
        }

        public void Update()
        {
            int hud = (int)ScriptHUDComponents.HUD_RANK_BAR;

            if (!Scaleforms.HasHudScaleformMovieLoaded(hud))
            {
                Function.Call(Hash.REQUEST_SCALEFORM_SCRIPT_HUD_MOVIE, hud);
                return;
            }

            if (!changed) return;

            // After a rank up the bar starts at the new rank's limit rather than below it.
            Scaleforms.CallFunctionHud(hud, "SET_COLOUR", RankBarColour);
            Scaleforms.CallFunctionHud(hud, "SET_RANK_SCORES", XPStartLimit, XPEndLimit, Math.Max(PreviousXP, XPStartLimit), CurrentXP, PlayerLevel);
            PreviousXP = CurrentXP;
            changed = false;
        }

        public void Dispose()
        {
            Scaleforms.DisposeScaleformHudMovie((int)ScriptHUDComponents.HUD_RANK_BAR);
        }

        private static int GetXPForRank(int rank)
        {
            if (rank <= 1) return 0;
            if (rank <= RankXP.Length) return RankXP[rank - 1];
            return 25 * rank * rank + 23575 * rank - 1023150;
        }

        private static int GetRankFromXP(int xp)
        {
            int rank = 1;
            while (rank < MaxRank && GetXPForRank(rank + 1) <= xp) rank++;
            return rank;
        }
    }
}
