using System.Linq;
using MisaFen;
using UnityEngine;
using Xunit;

// Issue 27: after a quest battle, back to the map; progress across launches, stars, wave quests.
public class QuestProgressTests
{
	// From the front end by taps: chapter 1's map, the quest (by its go button), its pre-match and
	// fight, then the board's first swap on each of the player's turns (a tutorial dialog's continue
	// first), the opponents left at 1 HP (and the loot gems matched so far at least lootGems), until
	// the post-match's exit can be tapped.
	public static void WinQuest(string questId, int lootGems = 0, string goButton = "GoButton")
	{
		ToChapter1Map();
		GameRun.Tap(questId);
		GameRun.Tap(goButton);
		GameRun.RunUntil(() => GameObject.Find("FightButton") != null, 300);
		GameRun.Tap("FightButton");
		while (!WPGame.HasInstance || WPGame.Instance.GetCurrentGameState() != GameState.P1Victory)
		{
			GameRun.RunUntil(() => WPGame.HasInstance && (WPGame.Instance.GetCurrentGameState() == GameState.P1Victory
				|| (WPGame.Instance.GetCurrentGameState() == GameState.P1Turn && PZGame.Instance.GetPuzzleState() == PZGame.PuzzleState.Play)));
			if (GameObject.Find("ContinueButton") != null)
			{
				GameRun.Tap("ContinueButton");
			}
			else if (WPGame.Instance.GetCurrentGameState() == GameState.P1Turn)
			{
				WPGame.Instance.UserPlayers[0].HP = WPGame.Instance.UserPlayers[0].MaxHP;
				WPGame.Instance.Teams[0].lootGemCount = System.Math.Max(WPGame.Instance.Teams[0].lootGemCount, lootGems);
				foreach (PlayerState opponent in WPGame.Instance.OpponentPlayers)
				{
					opponent.HP = 1;
				}
				GemMatch move = PZGameBoard.Instance.GetPossibleMatchList()[0][0];
				BattleTests.Drag(move.SwappedGridCells[0].gameObject, move.SwappedGridCells[1].gameObject);
				GameRun.Run(30);
			}
		}
		GameRun.RunUntil(() => GameObject.Find("ExitButton") != null && !InputLock.IsLocked());
	}

	// From the front end by taps: the play hub's road, mode select, chapter 1's map.
	static void ToChapter1Map()
	{
		GameRun.Tap("PlayButton");
		GameRun.RunUntil(() => GameObject.Find("RoadButton") != null, 300);
		GameRun.Tap("RoadButton");
		GameRun.RunUntil(() => GameObject.Find("ChapterTile(Clone)") != null, 300);
		GameRun.Tap("ChapterTile(Clone)");
		GameRun.RunUntil(() => GameObject.Find("Chapter1_Q1") != null, 300);
		GameRun.Run(30);
	}

	static bool Locked(string questId)
	{
		return GameObject.Find(questId).GetComponent<MapCylinderNodeScript>().LockedObj.activeSelf;
	}

	[Fact]
	public void LeavingAWonQuestsPostMatchOpensItsChapterMapWithTheNextQuestOpen()
	{
		GameRun.ToFrontEnd();
		WinQuest("Chapter1_Q1");
		GameRun.Tap("ExitButton");
		GameRun.RunUntil(() => GameRun.InFrontEnd && Singleton<UIManager>.Instance.TopScreen() is MapCylinderStackController && GameObject.Find("Chapter1_Q2") != null);
		GameRun.Run(30);
		Assert.False(Locked("Chapter1_Q2"));
		Assert.True(Locked("Chapter1_Q3"));
	}

	[Fact]
	public void ARelaunchShowsTheProgressThatTheServerKeeps()
	{
		GameRun.ToFrontEnd();
		WinQuest("Chapter1_Q1");
		GameRun.Relaunch();
		GameRun.RunUntil(() => GameRun.InFrontEnd);
		ToChapter1Map();
		Assert.True(GameObject.Find("Chapter1_Q1").GetComponent<MapCylinderNodeScript>().CompletedObj.activeSelf);
		Assert.False(Locked("Chapter1_Q2"));
	}

	// Stars: one per loot-drop requirement (5, 10, 15 loot gems) that the matched loot gems reach, at least one.
	[Fact]
	public void AWinEarnsAStarPerLootDropRequirementReached()
	{
		GameRun.ToFrontEnd();
		WinQuest("Chapter1_Q1", MiscParams.TwoLootDropReq);
		PostMatchVictoryController screen = UIManager.Instance.TryGetScreen<PostMatchVictoryController>();
		Assert.Equal(2, screen.GetComponentsInChildren<PostMatchVictoryStarScript>().Count(s => s.ShowWinStarTween.GetComponent<TweenAlpha>().tweenFactor >= 1f));
		GameRun.Tap("ExitButton");
		GameRun.RunUntil(() => GameRun.InFrontEnd && GameObject.Find("Chapter1_Q2") != null);
		int stars;
		PlayerInfoScript.Instance.SaveData.PVEProgressionData.GetQuestStarCount(0, QuestDataManager.Instance.GetData("Chapter1_Q1", true), out stars);
		Assert.Equal(2, stars);
	}

	[Fact]
	public void AWonQuestsInfoOpensWithItsStars()
	{
		GameRun.ToFrontEnd();
		WinQuest("Chapter1_Q1");
		GameRun.Tap("ExitButton");
		GameRun.RunUntil(() => GameRun.InFrontEnd && GameObject.Find("Chapter1_Q2") != null);
		GameRun.Run(30);
		GameRun.Tap("Chapter1_Q1");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is PVEQuestInfoTileScript, 300);
		GameRun.Run(30);
		Assert.NotNull(GameObject.Find("StarFilled1"));
		Assert.Null(GameObject.Find("StarFilled2"));
		Assert.NotNull(GameObject.Find("StarEmpty2"));
	}
}
