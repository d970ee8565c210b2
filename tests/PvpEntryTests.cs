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
}
