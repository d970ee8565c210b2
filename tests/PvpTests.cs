using MisaFen;
using UnityEngine;
using Xunit;

// Issue 14: PVP tournaments and the battle log, entered by the play hub world tab's rivalries
// button.
public class PvpTests
{
	[Fact]
	public void EnteringPvpJoinsTheScheduledTournamentAndFetchesTheBattleLog()
	{
		GameRun.ToFrontEnd();
		PlayerInfoScript.Instance.SaveData.PlayerData.MultiplayerPlayerName = "Tester";
		GameRun.Tap("PlayButton");
		GameRun.RunUntil(() => GameObject.Find("RivalriesButton") != null, 300);
		GameRun.Tap("RivalriesButton");
		GameRun.RunUntil(() => Singleton<PVPHubController>.Instance.BattleLog != null, 60);
		Assert.Equal("Tournament1", Singleton<PVPHubController>.Instance.ActiveTournament?.TournamentID);
		Assert.NotNull(ICMultiplayer.lastTournamentPlayerData);
	}
}
