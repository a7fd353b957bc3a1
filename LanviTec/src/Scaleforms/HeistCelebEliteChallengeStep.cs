/*
 * Describes the elite challenge step of the heist celebration screen. Its title is always "ELITE
 * CHALLENGE", and the challenge description goes where the cash step puts its subtitle. CallFunc
 * sends the same call to the background, foreground and main handles.
 */
namespace LanviTec.Scaleforms
{
	public class HeistCelebEliteChallengeStep : HeistCelebStep
	{
		public int PreviousCash { get; set; }
		public int NextCash { get; set; }
		public string ChallengeDescription { get; set; }
		public bool HasPassedChallenge { get; set; } = false;
		public int iVar6;

		public HeistCelebEliteChallengeStep(int previousCash, int nextCash, string challengeDesc, bool hasPassed)
		{
			PreviousCash = previousCash;
			NextCash = nextCash;
			ChallengeDescription = challengeDesc;
			HasPassedChallenge = hasPassed;
		}

		public void CallFunc(int scaleformBG, int scaleformFG, int scaleform)
		{
			// iVar6 is 1 when the challenge was passed and 2 when it was not, and is set again on
			// each call before being sent as the last argument.
			iVar6 = 1;
			if (!HasPassedChallenge)
			{
				iVar6 = 2;
			}

			Scaleforms.CallFunction(scaleformBG, "ADD_INCREMENTAL_CASH_WON_STEP", "CELEB_HEIST", "SUMMARY", this.PreviousCash, this.NextCash, "ELITE CHALLENGE", this.ChallengeDescription, "", iVar6);
			Scaleforms.CallFunction(scaleformFG, "ADD_INCREMENTAL_CASH_WON_STEP", "CELEB_HEIST", "SUMMARY", this.PreviousCash, this.NextCash, "ELITE CHALLENGE", this.ChallengeDescription, "", iVar6);
			Scaleforms.CallFunction(scaleform, "ADD_INCREMENTAL_CASH_WON_STEP", "CELEB_HEIST", "SUMMARY", this.PreviousCash, this.NextCash, "ELITE CHALLENGE", this.ChallengeDescription, "", iVar6);
		}
	}
}
