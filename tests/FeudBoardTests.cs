/*
 * Covers the feud's leaderboard and live feed through FeudTests' hub helper and text reader. One
 * test reads the member board and its prize list. The other reports a feud match end to the
 * server, waits for the result, then refreshes the feud manager and reads the feed and the faction
 * scores.
 */
using System.Linq;
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The feud's leaderboards, live feed and history.
public class FeudBoardTests
{
	[Fact]
	public void TheLeaderboardListsTheFactionsMembersAndOpensThePrizesOfEachRank()
	{
		FeudTests.OpenFeudHub();
		GameRun.Tap("LeaderboardButton");
		// Ana is the only member and starts with a score of 0.
		GameRun.RunUntil(() => FeudTests.Texts("MemberRowName").Length == 1);
		Assert.Equal("Ana", FeudTests.Texts("MemberRowName")[0]);
		Assert.Equal("0", FeudTests.Texts("MemberRowScore")[0]);

		GameRun.Tap("LeaderboardPrizesButton");
		GameRun.RunUntil(() => FeudTests.Texts("Amount").Length == 2);
		// Two prize rows, titled by their localization keys.
		Assert.Equal(new[] { "!!FF_FIRST_PLACE", "!!FF_SECOND_PLACE" }, FeudTests.Texts("PrizeTitle"));
	}

	[Fact]
	public void AFeudFightShowsInTheLiveFeedAndTheBrawlsHistory()
	{
		FeudTests.OpenFeudHub();
		// The state is marked as a feud fight before the match end is reported.
		PlayerInfoScript.Instance.StateData.IsFactionFeud = true;
		// A win against a rival's starters: 250 damage and one of three down score 70.
		TFServerOp op = Multiplayer.Multiplayer.EndMatch(SessionManager.Instance.theSession, "ff", string.Empty, string.Empty, string.Empty, true, 0, 0, 0,
			new string[0], new int[0], 3, 0, 0, 196, 196, 0, new[] { 0f, 0.5f, 1f }, new[] { "wrestler_striker", "wrestler_grappler", "wrestler_flyer" }, string.Empty, new System.Collections.Generic.Dictionary<string, int> { { "wrestler_striker", 250 } }, null);
		// The wait is registered on the op before Execute, and the loop below waits until a war
		// score has been recorded.
		ICMultiplayer.Instance.BlockTillMessage(8001, null, op);
		op.Execute();
		GameRun.RunUntil(() => PostMatchUtils.matchWarScore != null);

		// UnifiedUpdate with no flags refreshes feud data, so the fight reaches the feed.
		Singleton<FactionFeudManager>.Instance.UnifiedUpdate(FactionFeudManager.UnifiedUpdateCallbackFlag.None);
		GameRun.RunUntil(() => FeudTests.Texts("FeedAllyName").Length == 1);
		Assert.Equal("Bo", FeudTests.Texts("FeedOppName")[0]);
		Assert.Equal("70", FeudTests.Texts("FeedWarScore")[0]);
		// The fight's 70 goes to Ana's faction, while the rival faction stays at 0.
		Assert.Equal(new[] { "Faction 1", "Rival Faction 1", "70", "0" }, new[] { FeudTests.Texts("AllyFactionName")[0], FeudTests.Texts("OppFactionName")[0], FeudTests.Texts("AllyFactionScore")[0], FeudTests.Texts("OppFactionScore")[0] });
	}
}
