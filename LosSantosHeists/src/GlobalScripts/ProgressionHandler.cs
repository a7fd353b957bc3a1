/*
 * Wraps the cash HUD and rank bar objects behind simple money and experience members. Run creates
 * each HUD object on its first call and updates it on later calls. Until then every getter returns
 * 0, and every setter and add or remove call does nothing. GlobalScriptController puts this
 * handler first in its list, so on the first tick the HUD objects exist before later scripts such
 * as InteractionMenu read Cash.
 */
using LanviTec.GameWorld;
using LanviTec.Scaleforms;
using LanviTec.UI;
using GTA;
using GTA.Native;
using LosSantosHeists.Interfaces;
using System;

namespace LosSantosHeists.GlobalScripts
{
    public class ProgressionHandler : IGlobalScript
    {
        public MPCash CashHud { get; set; }

        public MPRank RankBar { get; set; }

        #region Bank Stuff
        public int Bank
        {
            get => CashHud?.Bank ?? 0;
            set { if (CashHud != null) CashHud.Bank = value; }
        }
        public int Cash
        {
            get => CashHud != null ? CashHud.Cash : 0;
            set { if (CashHud != null) CashHud.Cash = value; }
        }

        public void Aborted()
        {
            RankBar?.Dispose();
            RankBar = null;

            CashHud?.Dispose();
            CashHud = null;
        }

        /// <summary>
        /// Creation and update happen on separate calls, so a newly created object is first updated
        /// on the next tick.
        /// </summary>
        public void Run()
        {
            if (RankBar == null) RankBar = new MPRank();
            else RankBar.Update();

            if (CashHud != null) CashHud.Update();
            else CashHud = new MPCash();
        }

        public void AddBank(int cash)
        {
            // Any failure from the HUD call is replaced by a new exception whose message carries
            // the amount. The same wrapping is used by every add, remove and set member below.
            try
            {
                if (CashHud == null) return;
                CashHud.AddBank(cash);
            }
            catch { throw new Exception($"ERROR: Couldn't add the following cash to your bank: ${cash}"); }
        }

        public void RemoveBank(int cash)
        {
            try
            {
                if (CashHud == null) return;
                CashHud.RemoveBank(cash);
            }
            catch { throw new Exception($"ERROR: Couldn't remove the following cash from your bank: ${cash}"); }
        }
        #endregion

        #region XP Stuff
        public int PlayerLevel
        {
            get => RankBar?.PlayerLevel ?? 0;
            set
            {
                try
                {
                    if (RankBar == null) return;
                    // Without a rank bar, setting the level is ignored and reading it returns 0.
                    RankBar.SetRank(value);
                }
                catch { throw new Exception($"ERROR: Unable to save your current Rank: {value}."); }
            }
        }

        public int PreviousRP => RankBar?.PreviousXP ?? 0;

        public int CurrentXP
        {
            get => RankBar?.CurrentXP ?? 0;
            set
            {
                try
                {
                    if (RankBar == null) return;
                    RankBar.SetRP(value);
                }
                catch { throw new Exception($"ERROR: Unable to save your current XP: {value}."); }
            }
        }

        /// <summary>
        /// Both limits fall back to 0 without a rank bar, so a range computed from them is 0 to 0.
        /// </summary>
        public int RPStartLimit => RankBar?.XPStartLimit ?? 0;
        public int RPEndLimit => RankBar?.XPEndLimit ?? 0;

        public void AddRP(int xp)
        {
            try
            {
                if (RankBar == null) return;
                RankBar.AddRP(xp);
            }
            catch { throw new Exception($"ERROR: Couldn't add the following XP: {xp}."); }
        }

        public void RemoveRP(int xp)
        {
            try
            {
                if (RankBar == null) return;
                RankBar.RemoveRP(xp);
            }
            catch { throw new Exception($"ERROR: Couldn't remove the following XP: {xp}."); }
        }
        #endregion
    }
}
