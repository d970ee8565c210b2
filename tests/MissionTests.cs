/*
 * Opens the mission list from the front end and checks a daily mission's goal and buttons, then
 * ends a won PVE match through the multiplayer call and reopens the list to see the score and the
 * claim button change. OpenMissions waits up to 300 frames, until the list holds at least one
 * tile.
 */
using MisaFen;
using UnityEngine;
using Xunit;

// Missions, from the server's ranked event progress (3401).
public class MissionTests
{
	/// <summary>
	/// Tiles come back in hierarchy order, so index 0 is the first mission shown.
	/// </summary>
	internal static MissionTileController[] OpenMissions()
	{
		GameRun.Tap("MissionRoot");
		GameRun.RunUntil(() => GameObject.Find("Tiles") != null && GameObject.Find("Tiles").GetComponentsInChildren<MissionTileController>().Length > 0, 300);
		return GameObject.Find("Tiles").GetComponentsInChildren<MissionTileController>();
	}

	[Fact]
	public void MissionsListTheirGoalsAndAReachedOneIsToClaim()
	{
		GameRun.ToFrontEnd();
		MissionTileController tile = OpenMissions()[0];
		Assert.Equal(MissionMainController.MissionTab.Daily, ((MissionMainController)Singleton<UIManager>.Instance.TopScreen()).CurrentTab);
		Assert.Equal("WinPVE", tile.GetCondition());
		Assert.True(tile.GetGoButton().activeSelf);
		Assert.False(tile.GetClaimButton().activeSelf);
		// Closed so the next OpenMissions builds the list again after the match.
		Singleton<UIManager>.Instance.TopScreen().CloseScreen();
		GameRun.Run(30);

		// A won PVE fight reaches the mission's 10 points.
		Multiplayer.Multiplayer.EndMatch(SessionManager.Instance.theSession, "pve", "Book1", "Chapter1", "Chapter1_Q1", true, 0, 0, 0,
			new string[0], new int[0], 3, 0, 0, 0, 0, 0, new float[0], new string[0], "b1", new System.Collections.Generic.Dictionary<string, int>(), null).Execute();
		tile = OpenMissions()[0];
		GameRun.Run(10);
		// Looked up again after ten more frames so the check reads the tiles present at that
		// point.
		tile = GameObject.Find("Tiles").GetComponentsInChildren<MissionTileController>()[0];
		Assert.True(tile.GetClaimButton().activeSelf);
		Assert.Equal(10, MissionMainController.GetCells(MissionMainController.MissionTab.Daily)[0].Score);
	}
}
