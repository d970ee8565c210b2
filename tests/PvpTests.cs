using MisaFen;
using UnityEngine;
using Xunit;

// Issue 14: PVP tournaments and the battle log. Nothing in the front end's files calls the hub's
// OnClickRivalries, and "frontEnd_pvp_hub" has no screen class, so the hub is entered here as its
// callers would.
public class PvpTests
{
	[Fact]
	public void EnteringPvpJoinsTheScheduledTournamentAndFetchesTheBattleLog()
	{
		GameRun.ToFrontEnd();
		PlayerInfoScript.Instance.SaveData.PlayerData.MultiplayerPlayerName = "Tester";
		Singleton<PVPHubController>.Instance.OnClickRivalries();
		GameRun.RunUntil(() => Singleton<PVPHubController>.Instance.BattleLog != null, 60);
		Assert.Equal("Tournament1", Singleton<PVPHubController>.Instance.ActiveTournament?.TournamentID);
		Assert.NotNull(ICMultiplayer.lastTournamentPlayerData);
	}
}
