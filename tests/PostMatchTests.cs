using System.Linq;
using MisaFen;
using TMPro;
using UnityEngine;
using Xunit;

// After the match. A new player's first battle is the tutorial one, which the client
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

	// Runs until the post-match's exit can be tapped, closing a rank-up popup on the way.
	internal static void ToExit()
	{
		GameRun.RunUntil(() => GameObject.Find("RankupCloseButton") != null || (GameObject.Find("ExitButton") != null && !InputLock.IsLocked()));
		if (GameObject.Find("RankupCloseButton") != null)
		{
			GameRun.Tap("RankupCloseButton");
			GameRun.RunUntil(() => GameObject.Find("ExitButton") != null && !InputLock.IsLocked());
		}
	}

	// The tutorial's fight, played to its end as its steps lead: the server's result reaches the
	// post-match (the tutorial's battle tracking has no battle id, health or autofill of a quest's
	// start), whose exit leads to the front end.
	[Fact]
	public void TheTutorialsFightPlayedToItsEndLeavesThroughThePostMatch()
	{
		GameRun.ThroughTheTutorial();
		System.Func<bool> won = () => UIManager.Instance.TryGetScreen<PostMatchVictoryController>() != null;
		string exceptions = GameRun.Exceptions(() =>
		{
			for (int turn = 0; turn < 10 && !won(); turn++)
			{
				GameRun.RunUntil(() => won() || (WPGame.HasInstance && WPGame.Instance.GetCurrentGameState() == GameState.P1Turn && PZGame.Instance.GetPuzzleState() == PZGame.PuzzleState.Play));
				if (!won())
				{
					AbilityTests.PlayAMatch();
				}
			}
			ToExit();
			GameRun.Tap("ExitButton");
			GameRun.RunUntil(() => GameRun.InFrontEnd);
		});
		Assert.Equal("", exceptions);
	}

	[Fact]
	public void WinningShowsTheStarsAndRewardsAndGivesThem()
	{
		EndTutorialBattle(true);
		int soft = PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount("SoftCurrency");
		ToExit();

		PostMatchVictoryController screen = UIManager.Instance.TryGetScreen<PostMatchVictoryController>();
		Assert.NotNull(screen);
		// No loot gems matched: the one star of a win.
		Assert.Equal(1, screen.GetComponentsInChildren<PostMatchVictoryStarScript>().Count(s => s.ShowWinStarTween.GetComponent<TweenAlpha>().tweenFactor >= 1f));
		// One loot box a star, though the quest has a loot table for each of the three.
		Assert.Single(RewardManager.mQuestRewards.GetLootBoxRewardsOnly());
		string[] texts = screen.GetComponentsInChildren<LORNETIATextMeshProUGUI>().Select(t => t.text).ToArray();
		Assert.Contains("coins x100", texts);
		Assert.Contains("+50", texts);
		Assert.True(soft >= 100 + 1000 && PlayerInfoScript.Instance.SaveData.PlayerData.RankXP == 50);
	}

	[Fact]
	public void LeavingThePostMatchScreenReturnsToTheFrontEnd()
	{
		EndTutorialBattle(true);
		ToExit();

		GameRun.Tap("ExitButton");

		GameRun.RunUntil(() => GameRun.InFrontEnd && UIManager.Instance.TryGetScreen<PostMatchVictoryController>() == null);
	}

	// The victory's and the defeat's exit show only once their show has ended, and
	// after it the front end answers.
	[Fact]
	public void TheEndScreensExitShowsOnceItsShowHasEndedAndTheFrontEndAnswersAfterIt()
	{
		foreach (bool win in new[] { true, false })
		{
			EndTutorialBattle(win);
			bool early = false;
			GameRun.RunUntil(() =>
			{
				early |= GameObject.Find("ExitButton") != null && InputLock.IsLocked();
				return GameObject.Find("ExitButton") != null && !InputLock.IsLocked();
			});
			Assert.False(early);
			GameRun.Tap("ExitButton");
			GameRun.RunUntil(() => GameRun.InFrontEnd && UIManager.Instance.TryGetScreen<PostMatchVictoryController>() == null && UIManager.Instance.TryGetScreen<PostMatchDefeatController>() == null);
			FrontEndTests.TapUntil("RosterButton", "SuperstarsTab");
		}
	}
}
