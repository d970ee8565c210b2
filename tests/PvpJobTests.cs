/*
 * Enters the PVP hub, records a won PVP fight through the multiplayer end-match call, and checks
 * that the battle log's attack tab lists it as a win with its fame change. The second test opens a
 * superstar's RPS popup and closes it with the back button.
 */
using MisaFen;
using UnityEngine;
using Xunit;

// The battle log screen, opened from the hub, and the rock-paper-scissors popup.
public class PvpJobTests
{
	[Fact]
	public void TheBattleLogListsAPastFightWithItsResult()
	{
		GameRun.ToFrontEnd();
		PvpHubTests.EnterHub();
		// Executed before the log opens, so the log is built with this fight in it.
		Multiplayer.Multiplayer.EndMatch(SessionManager.Instance.theSession, "pvp", string.Empty, string.Empty, string.Empty, true, 0, 0, 0,
			new[] { "wrestler_striker" }, new int[0], 0, 0, 0, 0, 0, 0, new float[0], new string[0], "b1", new System.Collections.Generic.Dictionary<string, int>(), null).Execute();

		GameRun.Tap("BattleLogButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is PVPBattleLogController, 300);
		// The defence tab opens first and has no fight; the attack tab has the won one.
		Assert.True(GameObject.Find("Empty").activeSelf);
		GameRun.Tap("OffTab");
		GameRun.RunUntil(() => GameObject.Find("LogTile(Clone)") != null, 60);
		PVPBattleLogTileScript tile = GameObject.Find("LogTile(Clone)").GetComponent<PVPBattleLogTileScript>();
		Assert.True(tile.WinGroup.activeSelf);
		Assert.False(tile.LoseGroup.activeSelf);
		// The win's fame change, the same 5 points the rival shows in the ranking test.
		Assert.Equal("+5", tile.FamePointDelta.text);
	}

	[Fact]
	public void TheSuperstarScreensRPSButtonShowsTheRPSPopup()
	{
		RosterTests.OpenSuperstar("wrestler_striker");
		GameRun.Tap("RPSButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is RPSPopupController, 300);
		Assert.Equal(LORNETIALocalization.Get("!!RPS_TITLE"), ((RPSPopupController)Singleton<UIManager>.Instance.TopScreen()).TitleText.text);
		GameRun.Tap("BackButton");
		GameRun.Run(30);
		// After 30 frames the popup must no longer be the top screen.
		Assert.False(Singleton<UIManager>.Instance.TopScreen() is RPSPopupController);
	}
}
