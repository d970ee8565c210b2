using System.Linq;
using MisaFen;
using UnityEngine;
using Xunit;

// Event points from won fights, milestones claimed once; shown on the event
// details screen opened from the event list, claimed by its button, and the event's leaderboard.
public class RBEProgressTests
{
	// A won PVE fight, as BattleServerController.OnMatchOver reports it.
	static void WinPveFight()
	{
		TFServerOp op = Multiplayer.Multiplayer.EndMatch(SessionManager.Instance.theSession, "pve", "Book1", "Chapter1", "Chapter1_Q1", true, 0, 0, 0,
			new string[0], new int[0], 3, 0, 0, 0, 0, 0, new float[0], new string[0], "b1", new System.Collections.Generic.Dictionary<string, int>(), null);
		ICMultiplayer.Instance.BlockTillMessage(8001, null, op);
		op.Execute();
		GameRun.RunUntil(() => !ICMultiplayer.Instance.IsBlocked());
		GameRun.Run(5);
	}

	// After a won quest fight, the index-th event's leaderboard tab: its one row, the player's (or its faction's).
	static RBELeaderboardTileScript WonFightsLeaderboard(int index)
	{
		GameRun.ToFrontEnd();
		WinPveFight();
		OpenEventDetails(index);
		GameRun.Tap("LeaderboardTab");
		GameRun.RunUntil(() => !ICMultiplayer.Instance.IsBlocked());
		GameRun.Run(5);
		return Object.FindObjectsOfType<RBELeaderboardTileScript>().Single();
	}

	// The bottom menu's events button, then an event's tile (the first, else the index-th): its details screen.
	static RBEEventDetailsController OpenEventDetails(int index = 1)
	{
		GameRun.Tap("EventsButton");
		GameRun.RunUntil(() => GameObject.Find("EventTile(Clone)") != null);
		GameRun.Tap("EventTile(Clone)", index);
		GameRun.RunUntil(() => UIManager.Instance.TryGetScreen<RBEEventDetailsController>() != null && !ICMultiplayer.Instance.IsBlocked());
		GameRun.Run(10);
		return UIManager.Instance.TryGetScreen<RBEEventDetailsController>();
	}

	[Fact]
	public void AWonFightEarnsThePointsOfTheEventsThatCountIt()
	{
		GameRun.ToFrontEnd();
		WinPveFight();
		RBEEventDetailsController details = OpenEventDetails();
		// PM_WinPVE: 10 points a win, in both events of the fights group; the player ranks first.
		Assert.Equal("10", details.scoreText.text);
		Assert.Equal(LORNETIALocalization.Get("!!RANK") + " 1", details.rankText.text);
		Assert.Equal("10", GameObject.Find("EventTile(Clone)").GetComponent<RBEEventListTileScript>().eventScoreText.text);
	}

	[Fact]
	public void AReachedMilestoneGivesItsRewardOnce()
	{
		GameRun.ToFrontEnd();
		WinPveFight();
		RBEEventDetailsController details = OpenEventDetails();
		RBEUser user = Singleton<RBEManager>.Instance.GetRBEUser("RBE_WinFights");
		Assert.Single(user.ClaimableMilestones);
		int soft = PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount("SoftCurrency");

		GameRun.Tap("ClaimButton");
		GameRun.Run(10);
		Assert.Equal(soft + 100, PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount("SoftCurrency"));
		Assert.Empty(Singleton<RBEManager>.Instance.GetRBEUser("RBE_WinFights").ClaimableMilestones);
		// The claim button goes; the next milestone (50 points) shows.
		Assert.False(details.claimButton.activeSelf);
		Assert.StartsWith("50: ", details.milestoneText.text);

		// Claimed already: the server gives nothing more.
		user.OnClickClaim(null);
		GameRun.Run(10);
		Assert.Equal(soft + 100, PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount("SoftCurrency"));
	}

	[Fact]
	public void TheLeaderboardRanksThePlayersWithPointsAndListsTheRankRewards()
	{
		RBELeaderboardTileScript tile = WonFightsLeaderboard(1);
		Assert.Equal("1", tile.rankText.text);
		Assert.Equal("10", tile.scoreText.text);
		Assert.True(tile.MySelfGroup.activeSelf);
		Assert.Equal(new[] { "!!RANK 1", "!!RANK 2-10" }.Select(t => t.Replace("!!RANK", LORNETIALocalization.Get("!!RANK"))), Object.FindObjectsOfType<RBELeaderboardRewardsTileScript>().Select(r => r.rankTitleText.text));
	}

	// The faction event's leaderboard names the factions of the players with points, from
	// the server's faction records.
	[Fact]
	public void TheFactionEventsLeaderboardNamesTheFaction()
	{
		RBELeaderboardTileScript tile = WonFightsLeaderboard(2);
		Assert.Equal("10", tile.scoreText.text);
		Assert.Equal("Faction 1", tile.primaryNameText.text);
	}
}
