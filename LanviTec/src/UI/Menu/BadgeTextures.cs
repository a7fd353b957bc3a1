/*
 * Holds two texture dictionary and name pairs. Badge.Draw uses Txd and Txn normally, and Txd2 and
 * Txn2 when the badge is selected.
 */
using System;

namespace LanviTec.UI.Menu
{
    public class BadgeTextures
    {
        public BadgeTextures(string txd, string txn, string txd2, string txn2)
        {
            Txd = txd;
            Txd2 = txd2;
            Txn = txn;
            Txn2 = txn2;
        }

        public string Txd { get; set; }
        public string Txd2 { get; set; }

        public string Txn { get; set; }
        public string Txn2 { get; set; }

        /// <summary>
        /// Only drops the string references; it does not release any texture dictionary.
        /// </summary>
        public void CleanUp()
        {
            Txd = null;
            Txd2 = null;

            Txn = null;
            Txn2 = null;

            GC.SuppressFinalize(this);
        }
    }
}
