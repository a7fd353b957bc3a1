using GTA.Native;
using LanviTec.Scaleforms;
using LanviTec.UI;

namespace LosSantosHeists.GlobalScripts
{
    /// <summary>
    /// The player's cash and bank balances (LSH$), shown on the game's cash HUD whenever one of
    /// them changes.
    /// </summary>
    public class MPCash
    {
        public int Cash { get; set; }

        public int Bank { get; set; }

        /// <summary>
        /// The balances the HUD shows; -1 so the first Update shows the starting balances.
        /// </summary>
        private int shownCash = -1, shownBank = -1;

        public void AddBank(int cash)
        {
            Bank += cash;
        }

        public void RemoveBank(int cash)
        {
            Bank -= cash;
        }

        public void Update()
        {
            int hud = (int)ScriptHUDComponents.HUD_CASH;

            if (!Scaleforms.HasHudScaleformMovieLoaded(hud))
            {
                Function.Call(Hash.REQUEST_SCALEFORM_SCRIPT_HUD_MOVIE, hud);
                return;
            }

            if (Cash == shownCash && Bank == shownBank) return;

            Scaleforms.CallFunctionHud(hud, "SET_PLAYER_MP_CASH", Cash, Bank);
            shownCash = Cash;
            shownBank = Bank;
        }

        public void Dispose()
        {
            Scaleforms.DisposeScaleformHudMovie((int)ScriptHUDComponents.HUD_CASH);
        }
    }
}
