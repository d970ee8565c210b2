using System.Linq;
using MisaFen;
using UnityEngine;
using Xunit;

// The feud's brawl: its time left, the rival squads, the token boosts.
public class FeudBrawlTests
{
	// From the feud hub: the rival's lineup tile of that index, its squad, the offensive screen and
	// the pre-match, then the battle, won (every opponent down) or lost (the player's team down),
	// and back to the hub.
	static void FightRivalSquad(int index, bool win)
	{
		ToRivalSquadBattle(index);
		foreach (PlayerState down in win ? WPGame.Instance.OpponentPlayers : WPGame.Instance.UserPlayers)
			down.HP = 0;
		PostMatchUtils.ResetEndMatchResult();
		BattleServerController.OnMatchOver(win);
		GameRun.RunUntil(() => PostMatchUtils.matchWarScore != null);
		GameRun.RunUntil(() => GameObject.Find("ExitButton") != null);
		GameRun.Tap("ExitButton");
		GameRun.RunUntil(() => GameRun.InFrontEnd && UIManager.Instance.TopScreen() is FactionFeudController);
		GameRun.Run(10);
	}

	// The rival member's squad, from its tile to the player's turn in its battle.
	internal static void ToRivalSquadBattle(int index)
	{
		UnityEngine.EventSystems.EventSystem.Tap(GameObject.Find("Enemies").transform.GetChild(index).gameObject);
		GameRun.Run(5);
		GameRun.Tap("Squad");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is PVPOffensiveSSController);
		GameRun.Tap("OffensiveFightButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is PreMatchController);
		GameRun.Tap("FightButton");
		BattleTests.ToPlayerTurn();
	}

	[Fact]
	public void TheBrawlsTimeLeftCountsDownFromItsStart()
	{
		FeudTests.OpenFeudHub();
		FactionFeudManager feud = Singleton<FactionFeudManager>.Instance;
		System.DateTime start = feud.curAllianceMatchup.startTime;
		System.Threading.Thread.Sleep(1100);
		feud.UnifiedUpdate(FactionFeudManager.UnifiedUpdateCallbackFlag.None);
		GameRun.Run(10);

		Assert.Equal(start, feud.curAllianceMatchup.startTime);
		Assert.True(feud.warTimeLeftInFeud < 3599);
	}

	[Fact]
	public void EachRivalSquadFoughtAndBeatenIsCreditedAndKnockedOut()
	{
		FeudTests.OpenFeudHub();
		FactionFeudManager feud = Singleton<FactionFeudManager>.Instance;
		Assert.NotEqual(feud.curOpponentMatchup.members[0].wrestlerTeams[0].Select(w => w.Form.ID), feud.curOpponentMatchup.members[1].wrestlerTeams[0].Select(w => w.Form.ID));

		FightRivalSquad(0, true);
		FightRivalSquad(1, true);

		Assert.Equal(new[] { "Bo", "Cy" }, feud.curLiveFeed.Select(f => f.oppName));
		Assert.True(feud.curOpponentMatchup.members.All(m => m.IsDefeated()));
		Assert.Equal(new[] { "!!FF_DEFEATED", "!!FF_DEFEATED" }, FeudTests.Texts("PlateLine"));
		// A knocked-out squad is not offered to fight again.
		UnityEngine.EventSystems.EventSystem.Tap(GameObject.Find("Enemies").transform.GetChild(0).gameObject);
		GameRun.Run(5);
		Assert.Null(GameObject.Find("Squad"));
	}

	[Fact]
	public void ALostFightScoresForTheRivalSquadsMember()
	{
		FeudTests.OpenFeudHub();
		FightRivalSquad(1, false);

		FactionFeudManager feud = Singleton<FactionFeudManager>.Instance;
		Assert.Equal(0, feud.curPlayerRoster.warScore);
		Assert.Equal(PostMatchUtils.matchWarScore, feud.curOpponentMatchup.members[1].warScore);
		Assert.Equal(0, feud.curOpponentMatchup.members[0].warScore);
		Assert.False(feud.curOpponentMatchup.members[1].IsDefeated());
	}

	[Fact]
	public void ATokenJoinedFromTheLineupAppliesItsBoostInTheFeudFight()
	{
		FeudTests.OpenFeudHub();
		GameRun.Tap("JoinFeudButton");
		GameRun.RunUntil(() => GameObject.Find("JoinBoostButton") != null);
		GameRun.Tap("JoinBoostButton");
		GameRun.RunUntil(() => GameObject.Find("ModalJoinButton") != null);
		GameRun.Tap("ModalJoinButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is FactionFeudController);
		Assert.Equal(0, PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount("FFToken_Boost"));

		ToRivalSquadBattle(0);
		// The token's boost: ten percent more health for each superstar of the player's team.
		Assert.All(WPGame.Instance.UserPlayers, p => Assert.Equal(p.Wrestler.HP * 110 / 100, (int)p.HP));
	}

	static string WarTitle()
	{
		GameRun.RunUntil(() => GameObject.Find("TapToContinueButton") != null);
		GameRun.Run(300);
		return FeudTests.Texts("WarTitle").Single();
	}

	[Fact]
	public void TheFeudsStartAndItsBrawlsStepsShowOnceOverTheHub()
	{
		FeudTests.ToFeudHub();
		Assert.Equal("!!FF_MASS_OPEN", FeudTests.Texts("SimplePopup_Body").Single());
		GameRun.Tap("SimplePopup_OK");
		Assert.Equal("!!FF_OPP_FOUND", WarTitle());
		GameRun.Tap("TapToContinueButton");
		GameRun.Run(30);
		Assert.Null(GameObject.Find("TapToContinueButton"));

		// An hour later, on the next launch, the brawl is over: its end shows, then the next brawl's
		// opponent.
		string server = System.IO.Path.Combine(Application.persistentDataPath, "GameServer.json");
		System.Collections.Generic.Dictionary<string, object> players = (System.Collections.Generic.Dictionary<string, object>)MiniJSON.Json.Deserialize(System.IO.File.ReadAllText(server));
		foreach (System.Collections.Generic.Dictionary<string, object> player in players.Values)
			((System.Collections.Generic.Dictionary<string, object>)player["alliance"])["brawl_start"] = System.Convert.ToInt64(((System.Collections.Generic.Dictionary<string, object>)player["alliance"])["brawl_start"]) - 3600;
		System.IO.File.WriteAllText(server, MiniJSON.Json.Serialize(players));
		// A brawl goes by its start's second: the next one must not start in the second the first did.
		System.Threading.Thread.Sleep(1100);
		GameRun.Relaunch();
		GameRun.RunUntil(() => GameRun.InFrontEnd);
		GameRun.Tap("AllianceButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is FactionHomeController);
		GameRun.Tap("FeudHubButton");
		Assert.Equal("!!FF_BRAWL_ENDED", WarTitle());
		GameRun.Tap("TapToContinueButton");
		Assert.Equal("!!FF_OPP_FOUND", WarTitle());
		GameRun.Tap("TapToContinueButton");
		GameRun.Run(30);
		Assert.Null(GameObject.Find("TapToContinueButton"));
	}
}
