using MisaFen;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// Issue 31: choosing a PVP opponent, the entry rules, the battle log, rank points, the rules popup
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
		GameRun.Tap("OffensiveFightButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is PreMatchController, 300);
		GameRun.Tap("FightButton");
		GameRun.RunUntil(() => WPGame.HasInstance && WPGame.Instance.GetCurrentGameState() == GameState.P1Turn, 900);
		BattleServerController.OnMatchOver(false);
		GameRun.RunUntil(() => UIManager.Instance.TryGetScreen<PostMatchDefeatController>() != null && GameObject.Find("ExitButton") != null);
		GameRun.Tap("ExitButton");
		GameRun.RunUntil(() => GameRun.InFrontEnd && UIManager.Instance.TopScreen() is PVPHubScreenController);
		// The next fight is refused while the cooldown runs, and says why.
		PvpHubTests.FindOpponents();
		GameRun.Tap("OffensiveFightButton");
		GameRun.Run(30);
		Assert.Equal(1, ICMultiplayer.lastTournamentPlayerData.usedFreePlays);
		Assert.False(Singleton<UIManager>.Instance.TopScreen() is PreMatchController);
		Assert.Matches("^Free plays used: 1/1. Your next fight is in (10m 0s|9m [0-9]+s).$", GameObject.Find("SimplePopup_Body").GetComponent<TMPro.TMP_Text>().text);
	}
}
