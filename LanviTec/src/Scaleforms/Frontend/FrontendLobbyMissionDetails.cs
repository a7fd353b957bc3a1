/*
 * Fills the frontend's details column (column 1) with a mission's title, thumbnail and three text
 * rows, then shows it. Add requests the texture dictionary named by Txd and writes rows 0 to 2 and
 * the column title. It then focuses column 0, displays column 1 and releases the dictionary.
 * Remove empties column 1 again.
 */
using LanviTec.Core;
using GTA.Native;

namespace LanviTec.Scaleforms.Frontend
{
    public class FrontendLobbyMissionDetails
    {
        public FrontendLobbyMissionDetails(string missionName, string creator, int openUpRank, string type, string txd, string txn)
        {
            MissionName = missionName;
            Creator = creator;
            OpenUpRank = openUpRank;
            Type = type;
            Txd = txd;
            Txn = txn;
        }

        public int OpenUpRank { get; set; }
        public string MissionName { get; set; }
        public string Creator { get; set; }
        public string Type { get; set; }
        public string Txd { get; set; }

        public string Txn { get; set; }

        public void Add()
        {
            // Requested before SET_COLUMN_TITLE, which names Txd and Txn as the title image.
            Streamings.RequestStreamedTextureDict(Txd, 120000);
            Scaleforms.CallFunctionFrontend("SET_DATA_SLOT", 1, 0, 0, 0, 0, 3, 0, "From", "Los Santos Heists Team", false, 0);
            Scaleforms.CallFunctionFrontend("SET_DATA_SLOT", 1, 1, 0, 0, 0, 3, 0, "Opens at Rank", OpenUpRank, false, 0);
            Scaleforms.CallFunctionFrontend("SET_DATA_SLOT", 1, 2, 5, 5, 2, 3, 0, "Type", Type, false, 12);
            Scaleforms.CallFunctionFrontend("SET_COLUMN_TITLE", 1, MissionName, MissionName, "", Txd, Txn, "", "", 0, 0, 0, "", "", "", "", "");
            Scaleforms.CallFunctionFrontend("SET_COLUMN_FOCUS", 0, true, true, true);
            // Sent after the rows and title are set, so column 1 appears with its full content.
            Scaleforms.CallFunctionFrontend("DISPLAY_DATA_SLOT", 1);
            // The dictionary is released straight after the title is set; a second Add requests it
            // again.
            Streamings.RemoveStreamedTextureDict(Txd);
        }

        /// <summary>
        /// Clears column 1 only; the texture dictionary was already released at the end of Add.
        /// </summary>
        public void Remove() => Scaleforms.CallFunctionFrontend("SET_DATA_SLOT_EMPTY", 1);
    }
}
