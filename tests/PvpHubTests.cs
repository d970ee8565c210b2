using System.Collections.Generic;
using MisaFen;
using UnityEngine;
using Xunit;

// The PVP hub (tournament, rules) and the opponent search that leads to a PVP battle.
public class PvpHubTests
{
	static PVPHubController Hub
	{
		get { return Singleton<PVPHubController>.Instance; }
	}

	internal static void EnterHub()
	{
		PlayerInfoScript.Instance.SaveData.PlayerData.MultiplayerPlayerName = "Tester";
		GameRun.Tap("PlayButton");
		GameRun.RunUntil(() => GameObject.Find("RivalriesButton") != null, 300);
		GameRun.Tap("RivalriesButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is PVPHubScreenController, 300);
	}

	internal static void FindOpponents()
	{
		GameRun.Tap("FindOpponentsButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is PVPOffensiveSSController, 300);
	}

	// The chosen opponent's pre-match, then its battle up to the player's turn.
	internal static void FightChosenOpponent()
	{
		GameRun.Tap("OffensiveFightButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is PreMatchController, 300);
		GameRun.Tap("FightButton");
		GameRun.RunUntil(() => WPGame.HasInstance && WPGame.Instance.GetCurrentGameState() == GameState.P1Turn, 900);
	}

	// A new player's first PVP fight, from the front end, with each of its superstars at hp.
	internal static void FightAnOpponentWithTheTeamAt(int hp)
	{
		GameRun.ToFrontEnd();
		EnterHub();
		FindOpponents();
		FightChosenOpponent();
		foreach (PlayerState player in WPGame.Instance.UserPlayers)
		{
			player.HP = hp;
		}
	}

	// The PVP battle ends, won or lost, and its post-match's exit goes back to the hub.
	internal static void EndFightToHub(bool win)
	{
		BattleServerController.OnMatchOver(win);
		GameRun.RunUntil(() => (win ? UIManager.Instance.TryGetScreen<PostMatchVictoryController>() != null : UIManager.Instance.TryGetScreen<PostMatchDefeatController>() != null) && GameObject.Find("ExitButton") != null);
		GameRun.Tap("ExitButton");
		GameRun.RunUntil(() => GameRun.InFrontEnd && UIManager.Instance.TopScreen() is PVPHubScreenController);
	}

	[Fact]
	public void TheHubShowsTheScheduledTournamentAndItsRules()
	{
		GameRun.ToFrontEnd();
		EnterHub();
		// Entering joined the scheduled tournament and fetched the player's PVP data and battle log.
		Assert.Equal("Tournament1", Hub.ActiveTournament?.TournamentID);
		Assert.NotNull(ICMultiplayer.lastTournamentPlayerData);
		Assert.NotNull(Hub.BattleLog);
		PVPHubScreenController hub = (PVPHubScreenController)Singleton<UIManager>.Instance.TopScreen();
		Assert.Equal(LORNETIALocalization.Get("!!PVP_TOURNAMENT1"), hub.TournamentName.text);
		Assert.Equal(LORNETIALocalization.Get("!!PVP_TOURNAMENT2"), hub.NextTournament.text);
		Assert.Equal(PlayerInfoScript.BuildSeasonDaysString(Hub.SecondsUntilTournamentEnd(Hub.ActiveTournament)), hub.TimeLeft.text);
		Assert.NotEqual("0m 0s", hub.TimeLeft.text);
		GameRun.Tap("RulesButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is PVPTournamentRulesScript, 300);
		// Below the title, the rules: the entry, the rank points and the division.
		Assert.Contains("free fights", GameObject.Find("Rule1").GetComponent<TMPro.TMP_Text>().text);
		Assert.Contains("fame bonus", GameObject.Find("Rule2").GetComponent<TMPro.TMP_Text>().text);
	}

	[Fact]
	public void FindingOpponentsListsBotsAndFightingOneStartsAPvpBattle()
	{
		GameRun.ToFrontEnd();
		EnterHub();
		FindOpponents();
		// No other player registered a defense, so every opponent is a bot of the bot config.
		Assert.Equal(3, Hub.RequestedOpponents.Count);
		foreach (WPOpponentData bot in Hub.RequestedOpponents)
		{
			Assert.StartsWith("Bot", bot.playerName);
			foreach (WPOpponentWrestlerData w in bot.wrestlerData)
			{
				WrestlerData form = w.wrestlerItem.Form;
				Assert.True(PVPBotConfigDataManager.Instance.IsValidForPVP(form.GroupID, form.Rarity));
				Assert.InRange(w.level, 1, PVPBotConfigDataManager.Instance.GetData(form.GroupID).MaxLevel);
			}
		}
		Assert.Equal(3, GameObject.Find("Opponents").transform.childCount);
		FightChosenOpponent();
		Assert.True(PlayerInfoScript.Instance.StateData.IsPVP);
		Assert.Equal(Hub.RequestedOpponents[0].wrestlerData.Length, WPGame.Instance.OpponentPlayers.Length);

		// Won: the post-match opens (its title reads the division), and leaving it goes back to the hub.
		foreach (PlayerState opponent in WPGame.Instance.OpponentPlayers)
			opponent.HP = 0;
		EndFightToHub(true);
	}

	[Fact]
	public void AnotherPlayersDefenseComesBeforeTheBots()
	{
		GameRun.ToFrontEnd();
		// Another player registers a defense of its starters.
		Dictionary<string, object> login = Answer(GameServer.GameServer.Handle(MiniJSON.Json.Serialize(new Dictionary<string, object> { { "op", 1 }, { "player", null }, { "args", new Dictionary<string, object> { { "player_id", "" } } } })));
		Dictionary<string, object> args = new Dictionary<string, object> { { "name", "Rival" }, { "wrestlers", new List<object> { "wrestler_striker", "wrestler_grappler" } }, { "talent", 0 } };
		GameServer.GameServer.Handle(MiniJSON.Json.Serialize(new Dictionary<string, object> { { "op", 2040 }, { "player", login["ID"] }, { "args", args } }));
		EnterHub();
		FindOpponents();
		Assert.Equal(new[] { "Rival", "Bot 2", "Bot 3" }, Hub.RequestedOpponents.ConvertAll(o => o.playerName).ToArray());
		Assert.Equal(new[] { "wrestler_striker", "wrestler_grappler" }, System.Array.ConvertAll(Hub.RequestedOpponents[0].wrestlerData, w => w.ID));
	}

	static Dictionary<string, object> Answer(string json)
	{
		Dictionary<string, object> message = (Dictionary<string, object>)((List<object>)((Dictionary<string, object>)MiniJSON.Json.Deserialize(json))["messages"])[0];
		return (Dictionary<string, object>)((List<object>)message["data"])[0];
	}
}
