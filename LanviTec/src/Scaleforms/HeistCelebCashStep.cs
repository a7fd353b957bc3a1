/*
 * Describes one cash step of the heist celebration screen. CallFunc sends the same
 * ADD_INCREMENTAL_CASH_WON_STEP call, with the previous cash, the next cash and the title, to the
 * background, foreground and main movie handles, so all three layers get the same step.
 */
namespace LanviTec.Scaleforms
{
	public class HeistCelebCashStep : HeistCelebStep
	{
		public int PreviousCash { get; set; }
		public int NextCash { get; set; }
		public string Title { get; set; }
		public HeistCelebCashStep(int previousCash, int nextCash, string title)
		{
			PreviousCash = previousCash;
			NextCash = nextCash;
			Title = title;
		}
		public void CallFunc(int scaleformBG, int scaleformFG, int scaleform)
		{
			Scaleforms.CallFunction(scaleformBG, "ADD_INCREMENTAL_CASH_WON_STEP", "CELEB_HEIST", "SUMMARY", this.PreviousCash, this.NextCash, this.Title, "", "", "", 3, 3);
			Scaleforms.CallFunction(scaleformFG, "ADD_INCREMENTAL_CASH_WON_STEP", "CELEB_HEIST", "SUMMARY", this.PreviousCash, this.NextCash, this.Title, "", "", "", 3, 3);
			Scaleforms.CallFunction(scaleform, "ADD_INCREMENTAL_CASH_WON_STEP", "CELEB_HEIST", "SUMMARY", this.PreviousCash, this.NextCash, this.Title, "", "", "", 3, 3);
		}
	}
}
