/*
 * Starts the post-match flow from code for a lost match and waits for the defeat screen, then
 * checks its texts, its stat-loss tiles and, for a faction war, the war score. Texts gathers every
 * text under a screen, so the assertions test presence and not position. In both tests the quest
 * and match mode are set before StartPostMatch, and the result is supplied only after it.
 */
using System.Collections.Generic;
using System.Linq;
using MisaFen;
using TMPro;
using UnityEngine;
using Xunit;

// Losing a match, and a faction war match's war score.
public class PostMatchDefeatTests
{
	static string[] Texts(Component screen)
	{
		return screen.GetComponentsInChildren<LORNETIATextMeshProUGUI>().Select(t => t.text).ToArray();
	}

	[Fact]
	public void LosingAPvpMatchShowsTheDefeatTipAndTheStatLosses()
	{
		GameRun.ToFrontEnd();
		PlayerInfoScript.Instance.StateData.SetActiveQuest(QuestDataManager.Instance.GetData("Chapter1_Q1", true), null);
		PlayerInfoScript.Instance.StateData.SetMatchMode(MatchMode.PVP);
		PostMatchUtils.StartPostMatch(false);
		// Rewards are set up before the result is marked as received.
		RewardManager.TutorialPVERewards("Chapter1_Q1");
		PostMatchUtils.resultReceived = true;
		// Waits for the PVP loss text as well as the screen, so the texts are checked only once it
		// has been filled in.
		GameRun.RunUntil(() => UIManager.Instance.TryGetScreen<PostMatchDefeatController>() != null && Texts(UIManager.Instance.TryGetScreen<PostMatchDefeatController>()).Contains("!!LOST_PVP_PRIZE_PROGRESS"));

		PostMatchDefeatController screen = UIManager.Instance.TryGetScreen<PostMatchDefeatController>();
		string[] texts = Texts(screen);
		Assert.Contains("!!MATCH_DEFEAT_DESC", texts);
		Assert.Contains("!!LOST_PVP_PRIZE_PROGRESS", texts);
		Assert.NotEmpty(screen.GetComponentsInChildren<PostMatchDefeatStatLossTileScript>());
	}

	[Fact]
	public void ALostFactionWarMatchShowsTheServersWarScoreByMetric()
	{
		GameRun.ToFrontEnd();
		// Gives the feud manager an active feud id before the match is set up.
		Singleton<FactionFeudManager>.Instance.ProcessUnifiedUpdate(new Dictionary<string, object> { { "feud_id", "FactionWar1" } });
		PlayerInfoScript.Instance.StateData.SetActiveQuest(QuestDataManager.Instance.GetData("Chapter1_Q2", true), null);
		PlayerInfoScript.Instance.StateData.SetMatchMode(MatchMode.FF);
		WPGame.Instance.Teams[0].players = WPGame.Instance.UserPlayers;
		// Clears any earlier end-match result before the new post-match starts.
		PostMatchUtils.ResetEndMatchResult();
		PostMatchUtils.StartPostMatch(false);
		// 250 damage, one opponent down, two four-gem matches: 20 + 50 + 10 by the Default scoring.
		TFServerOp op = Multiplayer.Multiplayer.EndMatch(SessionManager.Instance.theSession, "ff", "Default", "Chapter1", "Chapter1_Q2", false, 0, 2, 0,
			new string[0], new int[0], 0, 0, 0, 0, 0, 0, new float[] { 0f, 30f }, new string[0], string.Empty, new Dictionary<string, int> { { "wrestler_striker", 250 } }, null);
		// Placed before op.Execute() so the wait is in place when the op is sent.
		ICMultiplayer.Instance.BlockTillMessage(8001, null, op);
		op.Execute();
		PostMatchTests.ToExit();

		PostMatchWarScoreRewardsScript war = UIManager.Instance.TryGetScreen<PostMatchDefeatController>().GetComponentInChildren<PostMatchWarScoreRewardsScript>();
		// Tiles named Metric are left out; the rest read 20, 50 and 10 in order, which sum to the
		// total of 80 below.
		Assert.Equal(new[] { "20", "50", "10" }, war.GetComponentsInChildren<WarScoreMetricTileScript>().Where(t => t.name != "Metric").Select(t => t.val_scoringMetricScore.text).ToArray());
		Assert.Equal("80", war.val_TotalAmt.text);
		Assert.Equal(80, PostMatchUtils.matchWarScore);
	}
}
