using System.Collections.Generic;
using System.Linq;
using MisaFen;
using TMPro;
using UnityEngine;
using Xunit;

// A match after the tutorial ends as BattleServerController.OnMatchOver ends it: the
// post-match screen opens and the server's answer to 8001 (rewards rolled and added) completes it.
public class PostMatchServerTests
{
	static void EndQuestBattle(string questId, bool win)
	{
		GameRun.ToFrontEnd();
		PlayerInfoScript.Instance.StateData.SetActiveQuest(QuestDataManager.Instance.GetData(questId, true), null);
		// The battle's teams, as WPGame sets them up (no wrestler of them was standing).
		WPGame.Instance.Teams[0].players = WPGame.Instance.UserPlayers;
		PostMatchUtils.ResetEndMatchResult();
		PostMatchUtils.StartPostMatch(win);
		TFServerOp op = Multiplayer.Multiplayer.EndMatch(SessionManager.Instance.theSession, "pve", "Default", "Chapter1", questId, win, 0, 0, 0,
			new string[0], new int[0], RewardManager.GetStarCount(win), 0, 0, 0, 0, 0, new float[0], new string[0], string.Empty, new Dictionary<string, int>(), null);
		ICMultiplayer.Instance.BlockTillMessage(8001, null, op);
		op.Execute();
	}

	[Fact]
	public void AWonQuestShowsTheServersRewardsAndTheyAreAdded()
	{
		EndQuestBattle("Chapter1_Q2", true);
		int soft = PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount("SoftCurrency");
		PostMatchTests.ToExit();

		PostMatchVictoryController screen = UIManager.Instance.TryGetScreen<PostMatchVictoryController>();
		string[] texts = screen.GetComponentsInChildren<LORNETIATextMeshProUGUI>().Select(t => t.text).ToArray();
		Assert.Contains("coins x150", texts);
		Assert.Contains("+75", texts);
		Assert.Equal(75, PlayerInfoScript.Instance.SaveData.PlayerData.RankXP);
		Assert.True(PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount("SoftCurrency") >= soft + 150);
	}
}
