using System.Linq;
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The faction feud.
public class FeudTests
{
	// From the front end: the faction home (a new player's name asked first), then its feud button;
	// the feud's start message and the brawl's opponent, shown over the hub first, are tapped away.
	internal static void OpenFeudHub()
	{
		ToFeudHub();
		GameRun.RunUntil(() => GameObject.Find("TapToContinueButton") != null);
		GameRun.Run(300);
		GameRun.Tap("SimplePopup_OK");
		GameRun.Tap("TapToContinueButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is FactionFeudController);
		GameRun.Run(10);
	}

	internal static void ToFeudHub()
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

	internal static string[] Texts(string name)
	{
		return Object.FindObjectsOfType<LORNETIATextMeshProUGUI>().Where(t => t.gameObject.activeInHierarchy && t.name == name && t.text != "").Select(t => t.text).ToArray();
	}

	[Fact]
	public void TheFeudHubShowsTheRunningFeudsMatchupAndLineups()
	{
		OpenFeudHub();

		FactionFeudManager feud = Singleton<FactionFeudManager>.Instance;
		Assert.Equal("FactionWar1", feud.curFactionFeud.ID);
		Assert.Equal("Faction 1", feud.curAllianceMatchup.name);
		Assert.Equal("Rival Faction 1", feud.curOpponentMatchup.name);
		Assert.Equal(new[] { "Ana", "Bo", "Cy" }, Texts("MemberName").OrderBy(n => n).ToArray());
		Assert.All(Texts("Stars"), s => Assert.Equal("3/3", s));
	}

	// The play hub's events tab lists the running feud with its top factions; its tile opens the feud hub.
	[Fact]
	public void TheEventsTabListsTheRunningFeudWhoseTileOpensTheFeudHub()
	{
		OpenFeudHub();
		GameRun.Tap("HomeButton");
		GameRun.RunUntil(() => MainMenuStackRoot.isTop, 300);
		FrontEndTests.TapUntil("PlayButton", "EventsTab");
		FrontEndTests.TapUntil("EventsTab", "WarGamesTile(Clone)");
		GameRun.Run(10);
		Assert.Equal(new[] { "Faction 1", "Rival Faction 1" }, GameObject.Find("WarGamesTile(Clone)").GetComponentsInChildren<LORNETIATextMeshProUGUI>().Where(t => t.name == "Name").Select(t => t.text));
		GameRun.Tap("WarGamesTile(Clone)");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is FactionFeudController);
	}

	// Job 1: the player's own lineup tile opens the fight card with the member's squads; it closes back to the hub.
	[Fact]
	public void TheOwnMemberTileOpensItsFightCardWithItsSquadsSuperstars()
	{
		OpenFeudHub();
		FactionFeudMember me = Singleton<FactionFeudManager>.Instance.curPlayerRoster;
		Transform allies = GameObject.Find("Allies").transform;
		UnityEngine.EventSystems.EventSystem.Tap(Enumerable.Range(0, allies.childCount).Select(i => allies.GetChild(i).gameObject).First(t => t.GetComponent<FactionFeudMemberLineupTileScript>().member.isPlayer));
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is FactionFeudFightCardController);
		GameRun.Run(5);

		Assert.Equal(new[] { "Ana" }, Texts("CardMemberName"));
		Assert.Equal(me.wrestlerTeams.SelectMany(t => t).Select(w => w.Form.Name), Texts("CardStarName"));
		GameRun.Tap("FightCardCloseButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is FactionFeudController);
	}

	[Fact]
	public void TheLeaderboardListsTheFactionsByRankWithTheirMembersOfTheFeudsMaximum()
	{
		OpenFeudHub();
		GameRun.Tap("LeaderboardButton");
		GameRun.RunUntil(() => Texts("FactionName").Length == 2);

		Assert.Equal(new[] { "Faction 1", "Rival Faction 1" }, Texts("FactionName"));
		Assert.Equal(new[] { "1", "2" }, Texts("FactionRank"));
		Assert.Equal(new[] { "1/5", "2/5" }, Texts("FactionMembers"));
	}

	[Fact]
	public void ThePrizePopupShowsEachRanksTrophyBoostsAndRewards()
	{
		OpenFeudHub();
		GameRun.Tap("PrizesButton");
		GameRun.RunUntil(() => Texts("Amount").Length == 2);

		Assert.Equal(new[] { "!!FF_FIRST_PLACE", "!!FF_SECOND_PLACE" }, Texts("PrizeTitle"));
		Assert.EndsWith("Tag team bonus!", Texts("PrizeInfo")[1]);
		Assert.EndsWith("100", Texts("Amount")[0]);
		// The player's faction leads the board: the first place carries its flag.
		Assert.True(GameObject.Find("FirstPrize").transform.Find("MyFaction").gameObject.activeSelf);
		Assert.False(GameObject.Find("SecondPrize").transform.Find("MyFaction").gameObject.activeSelf);
	}

	[Fact]
	public void AFeudFightScoresAsTheScoringDataSaysAndAddsToTheMembersWarScore()
	{
		OpenFeudHub();
		PlayerInfoScript.Instance.StateData.IsFactionFeud = true;
		PostMatchUtils.ResetEndMatchResult();
		// 250 damage (2 x 10), one of three opponents down (50), no gem bonus, talent under 1000 (x1).
		TFServerOp op = Multiplayer.Multiplayer.EndMatch(SessionManager.Instance.theSession, "ff", string.Empty, string.Empty, string.Empty, true, 0, 0, 0,
			new string[0], new int[0], 3, 0, 0, 196, 196, 0, new[] { 0f, 0.5f, 1f }, new[] { "a", "b", "c" }, string.Empty, new System.Collections.Generic.Dictionary<string, int> { { "wrestler_striker", 250 } }, null);
		ICMultiplayer.Instance.BlockTillMessage(8001, null, op);
		op.Execute();
		GameRun.RunUntil(() => PostMatchUtils.matchWarScore != null);
		Assert.Equal(70, PostMatchUtils.matchWarScore);
		Assert.Equal(20, TFUtils.LoadInt(PostMatchUtils.scoreBreakdown, "damage_score", 0));

		Singleton<FactionFeudManager>.Instance.UnifiedUpdate(FactionFeudManager.UnifiedUpdateCallbackFlag.None);
		GameRun.RunUntil(() => Singleton<FactionFeudManager>.Instance.curPlayerRoster.warScore == 70);
		Assert.Equal(70, Singleton<FactionFeudManager>.Instance.curFactionFeudLeaderBoard[0].score);
	}

	// Job 2: a rival squad's fight loads a feud battle against that team; its end scores by the talent's multiplier.
	[Fact]
	public void AttackingARivalSquadStartsAFeudBattleWhoseEndAddsToTheWarScore()
	{
		OpenFeudHub();
		FactionFeudManager feud = Singleton<FactionFeudManager>.Instance;
		UnityEngine.EventSystems.EventSystem.Tap(GameObject.Find("Enemies").transform.GetChild(0).gameObject);
		GameRun.Run(5);
		GameRun.Tap("Squad");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is PVPOffensiveSSController);
		Assert.Equal(new[] { "Bo" }, Texts("OpponentName"));
		GameRun.Tap("OffensiveFightButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is PreMatchController);
		GameRun.Tap("FightButton");
		BattleTests.ToPlayerTurn();

		WPGame game = WPGame.Instance;
		Assert.Equal(MatchMode.FF, PlayerInfoScript.Instance.StateData.GetMatchMode());
		Assert.Equal(feud.curOpponentMatchup.members[0].wrestlerTeams[0].Select(w => w.Form.ID), game.OpponentPlayers.Select(p => p.Wrestler.Form.ID));

		// All three down: 50 each, times the multiplier of the team's talent.
		foreach (PlayerState opponent in game.OpponentPlayers)
			opponent.HP = 0;
		PostMatchUtils.ResetEndMatchResult();
		BattleServerController.OnMatchOver(true);
		GameRun.RunUntil(() => PostMatchUtils.matchWarScore != null);
		float multiplier = FactionFeudMultiplierDataManager.Instance.GetMultiplier(PlayerInfoScript.Instance.SaveData.ResourcesData.GetTotalTalentOfWrestlersOnTeam(true));
		Assert.Equal((int)System.Math.Round(150 * multiplier), PostMatchUtils.matchWarScore);
		feud.UnifiedUpdate(FactionFeudManager.UnifiedUpdateCallbackFlag.None);
		GameRun.RunUntil(() => feud.curPlayerRoster.warScore == PostMatchUtils.matchWarScore);
		// The victory screen counts the war score up.
		GameRun.RunUntil(() => Texts("Total").SequenceEqual(new[] { PostMatchUtils.matchWarScore.ToString() }));
		Assert.NotNull(UIManager.Instance.TryGetScreen<PostMatchVictoryController>());
		PostMatchTests.ToExit();
		GameRun.Tap("ExitButton");
		GameRun.RunUntil(() => GameRun.InFrontEnd && UIManager.Instance.TopScreen() is FactionFeudController);
	}

	// The feud's start message, shown at the first hub visit, is seen for good: the
	// next launch's visit does not show it again.
	[Fact]
	public void TheFeudsStartMessageShowsOnceOverLaunches()
	{
		ToFeudHub();
		Assert.Equal("!!FF_MASS_OPEN", Texts("SimplePopup_Body").Single());
		GameRun.Tap("SimplePopup_OK");
		GameRun.Relaunch();
		GameRun.RunUntil(() => GameRun.InFrontEnd);
		GameRun.Tap("AllianceButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is FactionHomeController);
		GameRun.Tap("FeudHubButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is FactionFeudController);
		GameRun.Run(10);
		Assert.Empty(Texts("SimplePopup_Body"));
	}
}
