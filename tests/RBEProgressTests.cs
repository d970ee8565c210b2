using System.Linq;
using MisaFen;
using UnityEngine;
using Xunit;

// Issue 18: event points from won fights, milestones claimed once; issue 33: shown on the event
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
		GameRun.ToFrontEnd();
		WinPveFight();
		OpenEventDetails();
		GameRun.Tap("LeaderboardTab");
		GameRun.RunUntil(() => !ICMultiplayer.Instance.IsBlocked());
		GameRun.Run(5);

		RBELeaderboardTileScript tile = Object.FindObjectsOfType<RBELeaderboardTileScript>().Single();
		Assert.Equal("1", tile.rankText.text);
		Assert.Equal("10", tile.scoreText.text);
		Assert.True(tile.MySelfGroup.activeSelf);
		Assert.Equal(new[] { "!!RANK 1", "!!RANK 2-10" }.Select(t => t.Replace("!!RANK", LORNETIALocalization.Get("!!RANK"))), Object.FindObjectsOfType<RBELeaderboardRewardsTileScript>().Select(r => r.rankTitleText.text));
	}

	// Issue 37: the faction event's leaderboard names the faction of each player with points, from
	// the server's faction record.
	[Fact]
	public void TheFactionEventsLeaderboardNamesTheFaction()
	{
		GameRun.ToFrontEnd();
		WinPveFight();
		OpenEventDetails(2);
		GameRun.Tap("LeaderboardTab");
		GameRun.RunUntil(() => !ICMultiplayer.Instance.IsBlocked());
		GameRun.Run(5);

		RBELeaderboardTileScript tile = Object.FindObjectsOfType<RBELeaderboardTileScript>().Single();
		Assert.Equal("10", tile.scoreText.text);
		Assert.Equal("Faction 1", tile.primaryNameText.text);
	}
}
