/*
 * Builds a PVP link for either a fame milestone or a leaderboard league reward. Each constructor
 * stores one entry and nulls the other, and Populate chooses its text by which entry is set. Both
 * texts take the season name and remaining time from the last active tournament.
 */
using System;
using MisaFen;

public class FindDialoguePVPLinkData : FindDialogueLinkData
{
	// If pvpMilestone provide milestone, if pvpLeaderboard provide leaderboard data
	private PVPMilestoneEntry pvpMilestone;
	private PVPLeaderboardEntry pvpLeaderboard;

	private int FamePoint = 0;
	private string pvpLeaderboardID = string.Empty;
	
	public FindDialoguePVPLinkData(PVPMilestoneEntry _pvpMilestone)
	{
		this.pvpMilestone = _pvpMilestone;
		this.pvpLeaderboard = null;
		this.redirect = new RedirectToPVP();
		this.Populate();
		// LinkType is assigned after Populate, which never sets it.
		this.LinkType = FindDialogueLinkType.PVP;
	}

	public FindDialoguePVPLinkData(PVPLeaderboardEntry _pvpLeaderboard)
	{
		this.pvpMilestone = null;
		this.pvpLeaderboard = _pvpLeaderboard;
		this.Populate();
	}

	public override void Populate()
	{
		if (this.pvpMilestone != null)
		{
			string s = LORNETIALocalization.Get("!!TOKEN_REDIRECT_PVP");
			s = s.Replace("<seasonName>", LORNETIALocalization.Get(ICMultiplayer.lastActiveTournamentEntry.SeasonName));
			// Shows the fame still needed; for example, a milestone needing 500 with 320 fame
			// earned shows 180.
			s = s.Replace("<amount>", (this.pvpMilestone.FamePointRequired - ICMultiplayer.lastTournamentPlayerData.fame).ToString());
			s = s.Replace("<timer>", PlayerInfoScript.BuildSeasonDaysString((int)ICMultiplayer.lastActiveTournamentEntry.GetSecondsUntilTournamentEnd()));

			this.Description = s;
			// The milestone branch keeps the required fame, while the leaderboard branch keeps the
			// leaderboard ID instead.
			this.FamePoint = this.pvpMilestone.FamePointRequired;
		} 
		else if (this.pvpLeaderboard != null)
		{
			string s = LORNETIALocalization.Get("!!TOKEN_REDIRECT_PVP_LEAGUE_REWARD");
			s = s.Replace("<seasonName>", LORNETIALocalization.Get(ICMultiplayer.lastActiveTournamentEntry.SeasonName));
			s = s.Replace("<league>", LORNETIALocalization.Get(this.pvpLeaderboard.LeaderboardLeague.LeagueName));
			s = s.Replace("<timer>", PlayerInfoScript.BuildSeasonDaysString((int)ICMultiplayer.lastActiveTournamentEntry.GetSecondsUntilTournamentEnd()));

			this.Description = s;
			this.pvpLeaderboardID = this.pvpLeaderboard.LeaderboardID;
		}
		
	}
}
