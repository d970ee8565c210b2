using System.Linq;
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Issue 17: the feud's leaderboards, live feed and history.
public class FeudBoardTests
{
	// From the front end: the faction home (a new player's name asked first), then its feud button.
	static void OpenFeudHub()
	{
		GameRun.ToFrontEnd();
		GameRun.Tap("AllianceButton");
		GameObject.Find("SimplePopup_Input").GetComponent<InputField>().text = "Ana";
		GameRun.Tap("SimplePopup_OK");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is FactionHomeController);
		GameRun.Tap("FeudHubButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is FactionFeudController);
		GameRun.Run(10);
	}

	static string[] Texts(string name)
	{
		return Object.FindObjectsOfType<LORNETIATextMeshProUGUI>().Where(t => t.gameObject.activeInHierarchy && t.name == name && t.text != "").Select(t => t.text).ToArray();
	}

	[Fact]
	public void TheLeaderboardListsTheFactionsMembersAndOpensThePrizesOfEachRank()
	{
		OpenFeudHub();
		GameRun.Tap("LeaderboardButton");
		GameRun.RunUntil(() => Texts("MemberRowName").Length == 1);
		Assert.Equal("Ana", Texts("MemberRowName")[0]);
		Assert.Equal("0", Texts("MemberRowScore")[0]);

		GameRun.Tap("LeaderboardPrizesButton");
		GameRun.RunUntil(() => Texts("Amount").Length == 2);
		Assert.Equal(new[] { "!!FF_FIRST_PLACE", "!!FF_SECOND_PLACE" }, Texts("PrizeTitle"));
	}

	[Fact]
	public void AFeudFightShowsInTheLiveFeedAndTheBrawlsHistory()
	{
		OpenFeudHub();
		PlayerInfoScript.Instance.StateData.IsFactionFeud = true;
		// A win against a rival's starters: 250 damage and one of three down score 70.
		TFServerOp op = Multiplayer.Multiplayer.EndMatch(SessionManager.Instance.theSession, "ff", string.Empty, string.Empty, string.Empty, true, 0, 0, 0,
			new string[0], new int[0], 3, 0, 0, 196, 196, 0, new[] { 0f, 0.5f, 1f }, new[] { "wrestler_striker", "wrestler_grappler", "wrestler_flyer" }, string.Empty, new System.Collections.Generic.Dictionary<string, int> { { "wrestler_striker", 250 } }, null);
		ICMultiplayer.Instance.BlockTillMessage(8001, null, op);
		op.Execute();
		GameRun.RunUntil(() => PostMatchUtils.matchWarScore != null);

		Singleton<FactionFeudManager>.Instance.UnifiedUpdate(FactionFeudManager.UnifiedUpdateCallbackFlag.None);
		GameRun.RunUntil(() => Texts("FeedAllyName").Length == 1);
		Assert.Equal("Bo", Texts("FeedOppName")[0]);
		Assert.Equal("70", Texts("FeedWarScore")[0]);
		Assert.Equal(new[] { "Faction 1", "Rival Faction 1", "70", "0" }, new[] { Texts("AllyFactionName")[0], Texts("OppFactionName")[0], Texts("AllyFactionScore")[0], Texts("OppFactionScore")[0] });
	}
}
