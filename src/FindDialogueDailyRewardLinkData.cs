/*
 * Builds a find-dialogue link to the daily reward screen, with a redirect there and a description
 * that is one localized token with no placeholders filled.
 */
using MisaFen;

public class FindDialogueDailyRewardLinkData : FindDialogueLinkData
{
	protected int targetDay;
	
	public FindDialogueDailyRewardLinkData(int _day)
	{
		this.targetDay = _day;
		this.redirect = new RedirectToDailyReward();
		this.Populate();
	}

	public override void Populate()
	{
		string s = LORNETIALocalization.Get("!!TOKEN_REDIRECT_DAILY_REWARD");

		this.LinkType = FindDialogueLinkType.DailyReward;
		this.Description = s;
	}
}
