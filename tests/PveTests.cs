using System.Linq;
using MisaFen;
using UnityEngine;
using Xunit;

// PVE mode select, map, quests, missions.
public class PveTests
{
	// The texts that the active objects show, "name: text" a line, as the host's "show" prints them.
	public static string Shown()
	{
		return string.Join("\n", EngineLoop.AllGameObjects().Where(g => g.activeInHierarchy)
			.SelectMany(g => g.GetComponents<Component>(), (g, c) => g.name + ": " + (c.GetType().GetProperty("text", typeof(string))?.GetValue(c) as string))
			.Where(line => !line.EndsWith(": ")));
	}

	[Fact]
	public void ModeSelectListsTheChaptersAndSaysWhatUnlocksALockedOne()
	{
		RouteTests.ToModeSelect();
		GameRun.Run(30);
		string shown = Shown();
		Assert.Contains("eventNameText: !!BOOK_1", shown);
		Assert.Contains("chapterNameText: Chapter 1", shown);
		Assert.Contains("chapterNameText: Chapter 2", shown);
		// Chapter 2 opens once the boss quest of chapter 1 is won.
		Assert.Contains("lockedReasonText: Win Chapter 1 to unlock", shown);
		PVEChapterTileScript second = System.Array.Find(Object.FindObjectsOfType<PVEChapterTileScript>(), c => c.league != null && c.league.ID == "Chapter2");
		Assert.True(second.lockedGroupObj.activeSelf);
		Assert.False(second.unlockedGroupObj.activeSelf);
	}

	static void OpenChapter1Map()
	{
		RouteTests.ToModeSelect();
		GameRun.Tap("ChapterTile(Clone)");
		GameRun.RunUntil(() => GameObject.Find("Chapter1_Q1") != null, 300);
	}

	static bool Locked(string questId)
	{
		return GameObject.Find(questId).GetComponent<MapCylinderNodeScript>().LockedObj.activeSelf;
	}

	[Fact]
	public void TheMapShowsTheQuestsProgressAndAQuestShowsItsInfoAndOpponents()
	{
		OpenChapter1Map();
		Assert.False(Locked("Chapter1_Q1"));
		Assert.True(Locked("Chapter1_Q2"));

		GameRun.Tap("Chapter1_Q1");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is PVEQuestInfoTileScript, 300);
		string shown = Shown();
		Assert.Contains("MatchName: !!QUEST_CHAPTER1_Q1", shown);
		Assert.Contains("val_Name: !!WRESTLER_GRAPPLER", shown);
	}

	[Fact]
	public void StartingAQuestLoadsItsBattleAndAWinOnTheServerOpensTheNextQuest()
	{
		OpenChapter1Map();
		GameRun.Tap("Chapter1_Q1");
		GameRun.Tap("GoButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is PVEPrepScreenController, 300);
		GameRun.Tap("FightButton");
		Assert.True(LORNETIASingleton<SceneFlowManager>.Instance.InBattleScene());
		Assert.Equal("Chapter1_Q1", PlayerInfoScript.Instance.StateData.CurrentActiveQuest.ID);

		// The end of the match as BattleServerController.OnMatchOver reports it, then the progress.
		Multiplayer.Multiplayer.EndMatch(SessionManager.Instance.theSession, "pve", "Book1", "Chapter1", "Chapter1_Q1", true, 0, 0, 0,
			new string[0], new int[0], 3, 0, 0, 0, 0, 0, new float[0], new string[0], "b1", new System.Collections.Generic.Dictionary<string, int>(), null).Execute();
		bool refreshed = false;
		PlayerInfoScript.Instance.SaveData.PVEProgressionData.RefreshPVEProgress((success, dict) => refreshed = success);
		GameRun.RunUntil(() => refreshed, 30);
		WPPVEProgressionData progress = PlayerInfoScript.Instance.SaveData.PVEProgressionData;
		int stars;
		Assert.True(progress.GetQuestStarCount(0, QuestDataManager.Instance.GetData("Chapter1_Q1", true), out stars) && stars == 3);
		Assert.True(progress.GetQuestStarCount(0, QuestDataManager.Instance.GetData("Chapter1_Q2", true), out stars));
		Assert.False(progress.GetQuestStarCount(0, QuestDataManager.Instance.GetData("Chapter1_Q3", true), out stars));
	}

	// The map's sidebar shows its links (db_SidebarLinks' Map rows) and a link opens
	// its address; going home from the map logs no exception (the chapter tile's height).
	[Fact]
	public void TheMapsSidebarShowsItsLinksAndGoingHomeThrowsNothing()
	{
		Assert.Equal("", GameRun.Exceptions(() =>
		{
			OpenChapter1Map();
			GameRun.RunUntil(() => GameObject.Find("SidebarLink(Clone)") != null, 100);
			Assert.Contains("Title: !!SIDEBAR_NEWS", Shown());
			Assert.Contains("Title: !!SIDEBAR_OFFER", Shown());
			GameRun.Tap("SidebarLink(Clone)");
			Assert.Equal("https://example.com/news", Application.lastOpenedUrl);
			GameRun.Tap("HomeButton");
			GameRun.RunUntil(() => MainMenuStackRoot.isTop, 300);
		}));
	}

	// Backing out of the pre-match by the back key shows the quest's info again,
	// from which the quest is fought; no exception is logged.
	[Fact]
	public void BackingOutOfThePreMatchLeavesTheQuestToBeFoughtAgain()
	{
		Assert.Equal("", GameRun.Exceptions(() =>
		{
			OpenChapter1Map();
			GameRun.Tap("Chapter1_Q1");
			GameRun.Tap("GoButton");
			GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is PVEPrepScreenController, 300);
			GameRun.Run(30);
			StartUpJobTests.Back();
			GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is PVEQuestInfoTileScript, 300);
			GameRun.Run(60);
			GameRun.Tap("GoButton");
			GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is PVEPrepScreenController, 300);
			GameRun.Tap("FightButton");
			Assert.True(LORNETIASingleton<SceneFlowManager>.Instance.InBattleScene());
		}));
	}
}
