using MisaFen;
using UnityEngine;
using Xunit;

// The typed route from the front end into a PVE battle: the play hub's world tab, the road to mode
// select, a chapter's map, a quest, its pre-match, the fight.
public class RouteTests
{
	// The play hub's world tab, then its road button, up to mode select's chapter tiles.
	public static void ToModeSelect()
	{
		GameRun.ToFrontEnd();
		ToChapterTiles();
	}

	// From the front end: the play hub's world tab, then its road button, up to the chapter tiles.
	public static void ToChapterTiles()
	{
		GameRun.Tap("PlayButton");
		GameRun.RunUntil(() => GameObject.Find("RoadButton") != null, 300);
		GameRun.Tap("RoadButton");
		GameRun.RunUntil(() => GameObject.Find("ChapterTile(Clone)") != null, 300);
	}

	// From the front end to the pre-match of chapter 1's first quest, by taps.
	public static void ToPreMatch()
	{
		ToModeSelect();
		GameRun.Tap("ChapterTile(Clone)");
		GameRun.RunUntil(() => GameObject.Find("Chapter1_Q1") != null, 300);
		GameRun.Tap("Chapter1_Q1");
		GameRun.Tap("GoButton");
		GameRun.RunUntil(() => GameObject.Find("FightButton") != null, 300);
	}

	[Fact]
	public void TheWorldTabsRoadLeadsByTapsToTheBattleOfAQuest()
	{
		ToPreMatch();
		GameRun.Tap("FightButton");
		GameRun.RunUntil(() => GameObject.Find("GridCell_0_0") != null, 300);
		Assert.True(LORNETIASingleton<SceneFlowManager>.Instance.InBattleScene());
		Assert.Equal("Chapter1_Q1", PlayerInfoScript.Instance.StateData.CurrentActiveQuest.ID);
	}
}
