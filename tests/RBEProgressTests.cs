using MisaFen;
using UnityEngine;
using Xunit;

// Issue 18: event points from won fights, milestones claimed once.
public class RBEProgressTests
{
	// A won PVE fight, as BattleServerController.OnMatchOver reports it.
	static void WinPveFight()
	{
		Multiplayer.Multiplayer.EndMatch(SessionManager.Instance.theSession, "pve", "Book1", "Chapter1", "Chapter1_Q1", true, 0, 0, 0,
			new string[0], new int[0], 3, 0, 0, 0, 0, 0, new float[0], new string[0], "b1", new System.Collections.Generic.Dictionary<string, int>(), null).Execute();
		GameRun.Run(5);
	}

	static RBEEventListTileScript[] OpenEventList()
	{
		Singleton<UIManager>.Instance.QueuePush(RBEEventListController.prefabName, new UIScreen.ScreenInfo());
		GameRun.RunUntil(() => GameObject.Find("Content") != null && GameObject.Find("Content").GetComponentsInChildren<RBEEventListTileScript>().Length > 0);
		GameRun.Run(35);
		return GameObject.Find("Content").GetComponentsInChildren<RBEEventListTileScript>();
	}

	[Fact]
	public void AWonFightEarnsThePointsOfTheEventsThatCountIt()
	{
		GameRun.ToFrontEnd();
		WinPveFight();
		RBEEventListTileScript[] tiles = OpenEventList();
		// PM_WinPVE: 10 points a win, in both events of the fights group; the player ranks first.
		Assert.Equal("10", tiles[0].eventScoreText.text);
		Assert.Equal(1, Singleton<RBEManager>.Instance.GetRBEUser("RBE_WinFights").Rank);
	}

	[Fact]
	public void AReachedMilestoneGivesItsRewardOnce()
	{
		GameRun.ToFrontEnd();
		WinPveFight();
		OpenEventList();
		RBEUser user = Singleton<RBEManager>.Instance.GetRBEUser("RBE_WinFights");
		Assert.Single(user.ClaimableMilestones);
		int soft = PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount("SoftCurrency");

		user.OnClickClaim(null);
		GameRun.Run(10);
		Assert.Equal(soft + 100, PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount("SoftCurrency"));
		Assert.Empty(Singleton<RBEManager>.Instance.GetRBEUser("RBE_WinFights").ClaimableMilestones);

		// Claimed already: nothing more.
		user.OnClickClaim(null);
		GameRun.Run(10);
		Assert.Equal(soft + 100, PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount("SoftCurrency"));
	}
}
