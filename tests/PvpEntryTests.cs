using System.Collections.Generic;
using MisaFen;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// Choosing a PVP opponent, the entry rules, the battle log, rank points, the rules popup
// and a knocked-out team.
public class PvpEntryTests
{
	static PVPHubController Hub
	{
		get { return Singleton<PVPHubController>.Instance; }
	}

	// Taps the opponent tile at that place of the list, as "tap" does on the first one.
	static void TapOpponent(int index)
	{
		EventSystem.Tap(GameObject.Find("Opponents").transform.GetChild(index).gameObject);
		GameRun.Run(5);
	}

	[Fact]
	public void TheTappedOpponentIsTheOneFought()
	{
		GameRun.ToFrontEnd();
		PvpHubTests.EnterHub();
		PvpHubTests.FindOpponents();
		TapOpponent(1);
		GameRun.Tap("OffensiveFightButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is PreMatchController, 300);
		WPOpponentData second = Hub.RequestedOpponents[1];
		Assert.Same(second, Hub.SelectedOpponent);
		GameRun.Tap("FightButton");
		GameRun.RunUntil(() => WPGame.HasInstance && WPGame.Instance.GetCurrentGameState() == GameState.P1Turn, 900);
		Assert.Equal(System.Array.ConvertAll(second.wrestlerData, w => w.ID), System.Array.ConvertAll(WPGame.Instance.OpponentPlayers, p => p.Wrestler.Form.ID));
	}

	[Fact]
	public void AFightAfterTheFreePlaysWaitsForTheCooldown()
	{
		GameRun.ToFrontEnd();
		PvpHubTests.EnterHub();
		PvpHubTests.FindOpponents();
		// The tournament's one free play: the fight starts, and is lost.
		PvpHubTests.FightChosenOpponent();
		PvpHubTests.EndFightToHub(false);
		// The next fight is refused while the cooldown runs, and says why.
		PvpHubTests.FindOpponents();
		GameRun.Tap("OffensiveFightButton");
		GameRun.Run(30);
		Assert.Equal(1, ICMultiplayer.lastTournamentPlayerData.usedFreePlays);
		Assert.False(Singleton<UIManager>.Instance.TopScreen() is PreMatchController);
		Assert.Matches("^Free plays used: 1/1. Your next fight is in (10m 0s|9m [0-9]+s).$", GameObject.Find("SimplePopup_Body").GetComponent<TMPro.TMP_Text>().text);
		// Once the cooldown is over, the fight starts.
		GameRun.Tap("SimplePopup_OK");
		try
		{
			TFUtils.serverTimeDiff = System.TimeSpan.FromSeconds(PVPScheduleDataManager.Instance.GetDatabase()[0].Tournaments[0].CooldownTimeInSeconds + 1);
			GameRun.Tap("OffensiveFightButton");
			GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is PreMatchController, 300);
		}
		finally
		{
			TFUtils.serverTimeDiff = System.TimeSpan.Zero;
		}
	}

	[Fact]
	public void TheBattleLogNamesTheOpponentAndItsSuperstarsOnBothSides()
	{
		GameRun.ToFrontEnd();
		PvpHubTests.EnterHub();
		// A rival registers its defence, joins, and attacks the player and wins.
		RivalAttacks(true);

		// The player attacks the rival (listed first) and wins.
		PvpHubTests.FindOpponents();
		PvpHubTests.FightChosenOpponent();
		foreach (PlayerState opponent in WPGame.Instance.OpponentPlayers)
			opponent.HP = 0;
		PvpHubTests.EndFightToHub(true);

		GameRun.Tap("BattleLogButton");
		GameRun.RunUntil(() => GameObject.Find("LogTile(Clone)") != null, 300);
		Assert.Equal("Rival lost rival's 2 superstars", Tile());
		GameRun.Tap("OffTab");
		GameRun.Run(30);
		Assert.Equal("Rival won rival's 2 superstars +10", Tile() + " " + GameObject.Find("LogTile(Clone)").GetComponent<PVPBattleLogTileScript>().FamePointDelta.text);
	}

	// A battle log tile shows the player's own rank points at the fight and the opponent's
	// division then.
	[Fact]
	public void TheBattleLogShowsThePlayersPointsAndTheOpponentsDivisionAtTheFight()
	{
		GameRun.ToFrontEnd();
		PvpHubTests.EnterHub();
		// A first rival wins its attack (Bronze), a second loses its own: the player has the fame bonus.
		RivalAttacks(true);
		RivalAttacks(false);

		// The player attacks the first rival (listed first) and loses.
		PvpHubTests.FindOpponents();
		PvpHubTests.FightChosenOpponent();
		PvpHubTests.EndFightToHub(false);

		GameRun.Tap("BattleLogButton");
		GameRun.Tap("OffTab");
		GameRun.RunUntil(() => GameObject.Find("LogTile(Clone)") != null, 300);
		PVPBattleLogTileScript tile = GameObject.Find("LogTile(Clone)").GetComponent<PVPBattleLogTileScript>();
		Assert.Equal(PVPConfigDataManager.Instance.fameBonus.ToString(), tile.UserRankPoint.text);
		Assert.Equal("Rival <color=#878888>" + LORNETIALocalization.Get("!!PVP_DIVISION_BRONZE") + "</color>", tile.PlayerName.text);
	}

	// A defence's entry offers a revenge against the attacker's team.
	[Fact]
	public void ADefenceEntrysRevengeFightsTheAttackersTeam()
	{
		GameRun.ToFrontEnd();
		PvpHubTests.EnterHub();
		RivalAttacks(true);
		GameRun.Tap("BattleLogButton");
		GameRun.RunUntil(() => GameObject.Find("LogTile(Clone)") != null, 300);
		GameRun.Tap("Revenge");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is PreMatchController, 300);
		Assert.Equal(PreMatchController.PVPMode.Revenge, ((PreMatchController)Singleton<UIManager>.Instance.TopScreen()).Mode);
		GameRun.Tap("FightButton");
		GameRun.RunUntil(() => WPGame.HasInstance && WPGame.Instance.GetCurrentGameState() == GameState.P1Turn, 900);
		Assert.Equal("Rival", PlayerInfoScript.Instance.StateData.PVPOpponent.playerName);
		Assert.Equal(new[] { "wrestler_striker", "wrestler_grappler" }, System.Array.ConvertAll(WPGame.Instance.OpponentPlayers, p => p.Wrestler.Form.ID));
	}

	// A revenge that the server refuses (its attacker unknown) leaves the battle log,
	// and the client waits on nothing after it: the store lists its bags.
	[Fact]
	public void ARefusedRevengeLeavesTheBattleLogAndNoWaitBehind()
	{
		GameRun.ToFrontEnd();
		PvpHubTests.EnterHub();
		RivalAttacks(true);
		string file = System.IO.Path.Combine(Application.persistentDataPath, "GameServer.json");
		System.IO.File.WriteAllText(file, System.Text.RegularExpressions.Regex.Replace(System.IO.File.ReadAllText(file), "\"revenge_id\":\"\\w+\"", "\"revenge_id\":\"nobody\""));
		GameServer.GameServer.Reload();
		GameRun.Tap("BattleLogButton");
		GameRun.RunUntil(() => GameObject.Find("LogTile(Clone)") != null, 300);
		Assert.Equal("", GameRun.Exceptions(() =>
		{
			GameRun.Tap("Revenge");
			GameRun.Run(30);
		}));
		Assert.NotNull(GameObject.Find("LogTile(Clone)"));
		Assert.IsNotType<PreMatchController>(Singleton<UIManager>.Instance.TopScreen());
		GameRun.Tap("HomeButton");
		GameRun.RunUntil(() => MainMenuStackRoot.isTop, 300);
		FrontEndTests.TapUntil("StoreButton", "OfferTile_bag_basic");
	}

	[Fact]
	public void AWonDefenceGainsTheFameBonusAndTheDivisionItReaches()
	{
		GameRun.ToFrontEnd();
		PvpHubTests.EnterHub();
		Assert.Equal("Unranked", ICMultiplayer.lastTournamentPlayerData.leagueID);
		// A rival with no points attacks the player's defence and loses: the config's fame_bonus.
		RivalAttacks(false);

		// The player's next fight is in the division the points reach.
		PvpHubTests.FindOpponents();
		GameRun.Tap("OffensiveFightButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is PreMatchController, 300);
		Assert.Equal(PVPConfigDataManager.Instance.fameBonus, ICMultiplayer.lastTournamentPlayerData.rankpoint);
		GameRun.Tap("FightButton");
		GameRun.RunUntil(() => WPGame.HasInstance && WPGame.Instance.GetCurrentGameState() == GameState.P1Turn, 900);
		BattleServerController.OnMatchOver(false);
		GameRun.RunUntil(() => GameObject.Find("NodeSubTitle") != null);
		Assert.Equal(LORNETIALocalization.Get("!!PVP_DIVISION_BRONZE").ToUpper(), GameObject.Find("NodeSubTitle").GetComponent<TMPro.TMP_Text>().text);
	}

	[Fact]
	public void AKnockedOutTeamIsToldWhyItCannotFight()
	{
		// The whole team is knocked out.
		PvpHubTests.FightAnOpponentWithTheTeamAt(0);
		PvpHubTests.EndFightToHub(false);
		GameRun.Relaunch();
		GameRun.RunUntil(() => GameRun.InFrontEnd);

		// The quest's pre-match: the team would be the healthy superstars.
		RouteTests.ToChapterTiles();
		GameRun.Tap("ChapterTile(Clone)");
		GameRun.RunUntil(() => GameObject.Find("Chapter1_Q1") != null, 300);
		GameRun.Tap("Chapter1_Q1");
		GameRun.Tap("GoButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is PreMatchController, 300);
		GameRun.Tap("FightButton");
		GameRun.RunUntil(() => GameObject.Find("SimplePopup_Body") != null, 60);
		Assert.StartsWith("All your superstars are knocked out.", GameObject.Find("SimplePopup_Body").GetComponent<TMPro.TMP_Text>().text);
		Assert.False(WPGame.HasInstance);
	}

	[Fact]
	public void ThePacificTimeZoneOfTheScheduleKeepsDaylightTime()
	{
		GameRun.ToFrontEnd();
		// The zone the schedule's times fall back on where the system has none, from the shipped rules.
		System.TimeZoneInfo pacific = Singleton<PVPHubController>.Instance.GetPacificTimeZone();
		Assert.Equal(System.TimeSpan.FromHours(-7), pacific.GetUtcOffset(new System.DateTime(2027, 7, 1, 12, 0, 0, System.DateTimeKind.Utc)));
		Assert.Equal(System.TimeSpan.FromHours(-8), pacific.GetUtcOffset(new System.DateTime(2027, 1, 15, 12, 0, 0, System.DateTimeKind.Utc)));
	}

	// Another player (below) attacks the player's defence and wins or loses, as the server has it.
	internal static void RivalAttacks(bool rivalWins)
	{
		Dictionary<string, object> args = Multiplayer.Multiplayer.EndMatch(null, "pvp", "", "", "", rivalWins, 0, 0, 0, new[] { "wrestler_striker", "wrestler_grappler" }, new int[0], 0, 0, 0, 0, 0, 0,
			new float[0], new string[0], "b1", new Dictionary<string, int>(), null).Args;
		args["opponent_id"] = PlayerInfoScript.Instance.SaveData.PlayerData.ID;
		Server(8001, Rival(), args);
	}

	// Another player who registers a defence of two superstars, joins and searches opponents.
	static string Rival()
	{
		string rival = (string)Server(1, null, new Dictionary<string, object> { { "player_id", "" } })["ID"];
		Server(2040, rival, new Dictionary<string, object> { { "name", "Rival" }, { "wrestlers", new List<object> { "wrestler_striker", "wrestler_grappler" } } });
		Server(2003, rival, null);
		Server(2005, rival, null);
		return rival;
	}

	// The battle log's tile: the opponent's name, the result and its superstars' tiles.
	static string Tile()
	{
		PVPBattleLogTileScript tile = GameObject.Find("LogTile(Clone)").GetComponent<PVPBattleLogTileScript>();
		Transform portraits = tile.OppPortraitBladeGroup.transform;
		bool rivals = portraits.childCount == 2 && portraits.GetChild(0).GetComponent<PVPBattleLogTileCharacterTileScript>().Val_Power.text.EndsWith(new WrestlerItem("wrestler_striker", 1).Talent.ToString());
		return tile.PlayerName.text.Split(' ')[0] + (tile.WinGroup.activeSelf ? " won " : " lost ") + (rivals ? "rival's " : "other ") + portraits.childCount + " superstars";
	}

	static Dictionary<string, object> Server(int op, string player, Dictionary<string, object> args)
	{
		Dictionary<string, object> request = new Dictionary<string, object> { { "op", op }, { "player", player }, { "args", args } };
		Dictionary<string, object> answer = (Dictionary<string, object>)MiniJSON.Json.Deserialize(GameServer.GameServer.Handle(MiniJSON.Json.Serialize(request)));
		List<object> data = (List<object>)((Dictionary<string, object>)((List<object>)answer["messages"])[0])["data"];
		return data.Count > 0 ? data[0] as Dictionary<string, object> : null;
	}
}
