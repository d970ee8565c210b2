/*
 * Opens the event list and waits until it fills plus 35 frames. It then checks the two running
 * events in order, the first one's unranked score and timer, and that only the second shows a
 * faction icon.
 */
using MisaFen;
using UnityEngine;
using Xunit;

// Ranked events; the event list opened from the bottom menu.
public class RBETests
{
	[Fact]
	public void TheEventListShowsTheRunningEventsWithTheirTimeLeft()
	{
		GameRun.ToFrontEnd();
		GameRun.Tap("EventsButton");
		GameRun.RunUntil(() => GameObject.Find("Content") != null && GameObject.Find("Content").GetComponentsInChildren<RBEEventListTileScript>().Length > 0);
		GameRun.Run(35);

		RBEEventListTileScript[] tiles = GameObject.Find("Content").GetComponentsInChildren<RBEEventListTileScript>();
		Assert.Equal(new[] { "RBE_WinFights", "RBE_FactionFights" }, System.Array.ConvertAll(tiles, t => t.EventID));
		Assert.Equal("0", tiles[0].eventScoreText.text);
		Assert.Equal(LORNETIALocalization.Get("!!PVP_UNRANKED"), tiles[0].eventRankText.text);
		// The expected timer comes from the seconds left on the first of the manager's last
		// events, passed through the same string builder.
		Assert.Equal(PlayerInfoScript.BuildSeasonDaysString(DataManager<RBEEventDataManager, RBEEventData>.Instance.SecondsUntilEventEnd(Singleton<RBEManager>.Instance.lastRBEEvents[0])), tiles[0].timerText.text);
		Assert.True(tiles[1].factionIcon.activeSelf);
		Assert.False(tiles[0].factionIcon.activeSelf);
	}
}
