using System.Linq;
using MisaFen;
using TMPro;
using UnityEngine;
using Xunit;

// Issue 8: after the match. A new player's first battle is the tutorial one, which the client
// rewards itself; it ends here as BattleServerController.OnMatchOver ends it.
public class PostMatchTests
{
	static void EndTutorialBattle(bool win)
	{
		GameRun.ToFrontEnd();
		PlayerInfoScript.Instance.StateData.SetActiveQuest(QuestDataManager.Instance.GetData("Chapter1_Q1", true), null);
		PostMatchUtils.StartPostMatch(win);
		RewardManager.TutorialPVERewards("Chapter1_Q1");
		PostMatchUtils.resultReceived = true;
	}

	[Fact]
	public void WinningShowsTheStarsAndRewardsAndGivesThem()
	{
		EndTutorialBattle(true);
		int soft = PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount("SoftCurrency");
		GameRun.RunUntil(() => GameObject.Find("ExitButton") != null && !InputLock.IsLocked());

		PostMatchVictoryController screen = UIManager.Instance.TryGetScreen<PostMatchVictoryController>();
		Assert.NotNull(screen);
		// No loot gems matched: the one star of a win.
		Assert.Equal(1, screen.GetComponentsInChildren<PostMatchVictoryStarScript>().Count(s => s.ShowWinStarTween.GetComponent<TweenAlpha>().tweenFactor >= 1f));
		// One loot box a star, though the quest has a loot table for each of the three.
		Assert.Single(RewardManager.mQuestRewards.GetLootBoxRewardsOnly());
		string[] texts = screen.GetComponentsInChildren<LORNETIATextMeshProUGUI>().Select(t => t.text).ToArray();
		Assert.Contains("!!SOFT_CURRENCY x100", texts);
		Assert.Contains("+50", texts);
		Assert.True(soft >= 100 + 1000 && PlayerInfoScript.Instance.SaveData.PlayerData.RankXP == 50);
	}

	[Fact]
	public void LeavingThePostMatchScreenReturnsToTheFrontEnd()
	{
		EndTutorialBattle(true);
		GameRun.RunUntil(() => GameObject.Find("ExitButton") != null && !InputLock.IsLocked());

		GameRun.Tap("ExitButton");

		GameRun.RunUntil(() => GameRun.InFrontEnd && UIManager.Instance.TryGetScreen<PostMatchVictoryController>() == null);
	}
}
