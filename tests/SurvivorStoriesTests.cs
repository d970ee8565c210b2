/*
 * Each test first reaches the front end, then opens the stories screen through OpenStories and
 * reads the tiles or taps through them. One test records a finished story quest before opening the
 * screen, so its tile shows that progress. Another test goes from a tile to the story's map, its
 * quest, the pre-match and the battle. A third opens a weapon reward preview and opens it a second
 * time.
 */
using System.Linq;
using MisaFen;
using UnityEngine;
using Xunit;

// Survivor stories; opened from the play hub's world tab.
public class SurvivorStoriesTests
{
	/// <summary>
	/// Needs the front end already shown. It waits, with a limit of 300, for the play hub's stories
	/// button, then waits until at least one story tile exists. The final Run(30) lets the screen
	/// keep running before tests read the tile texts.
	/// </summary>
	static void OpenStories()
	{
		GameRun.Tap("PlayButton");
		GameRun.RunUntil(() => GameObject.Find("StoriesButton") != null, 300);
		GameRun.Tap("StoriesButton");
		GameRun.RunUntil(() => Object.FindObjectsOfType<SurvivorStoriesTileScript>().Length > 0);
		GameRun.Run(30);
	}

	[Fact]
	public void TheStoryTilesListTheChaptersWithThePlayersStars()
	{
		GameRun.ToFrontEnd();
		// Story1_Q1 is recorded as done with 2 stars before the screen is built, so the tile's
		// progress reads "2 / 6" and not a count of zero.
		Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.AddQuestToCompList(0, "Story1_Q1", 2);
		OpenStories();

		// Single also checks that exactly one story tile was built.
		SurvivorStoriesTileScript tile = Object.FindObjectsOfType<SurvivorStoriesTileScript>().Single();
		Assert.Equal("Story1", tile.cell.League.ID);
		Assert.Equal(LORNETIALocalization.Get("!!LEAGUE_STORY1"), tile.val_StoryNameText.text);
		Assert.Equal("2 / 6", tile.val_ProgressText.text);
		Assert.True(tile.unlockedGroupObj.activeSelf);
		Assert.False(tile.newGroupObj.activeSelf);
		Assert.False(tile.checkmarkObj.activeSelf);
		Assert.Equal("1 / 1", GameObject.Find("Count").GetComponent<TMPro.LORNETIATextMeshProUGUI>().text);
	}

	[Fact]
	public void AStorysTileOpensItsMapWhoseQuestStartsItsBattle()
	{
		GameRun.ToFrontEnd();
		OpenStories();
		// The story tile's clone is tapped by name, as the chapter tiles are on the road route.
		GameRun.Tap("Tile(Clone)");
		GameRun.RunUntil(() => GameObject.Find("Story1_Q1") != null, 300);
		GameRun.Tap("Story1_Q1");
		GameRun.Tap("GoButton");
		GameRun.RunUntil(() => GameObject.Find("FightButton") != null, 300);
		GameRun.Tap("FightButton");
		GameRun.RunUntil(() => GameObject.Find("GridCell_0_0") != null, 300);

		Assert.True(LORNETIASingleton<SceneFlowManager>.Instance.InBattleScene());
		Assert.Equal("Story1_Q1", PlayerInfoScript.Instance.StateData.CurrentActiveQuest.ID);
	}

	// The tile's reward preview shows the story's weapon at level 1 and at its max level.
	[Fact]
	public void AStorysWeaponRewardIsPreviewedFromItsTile()
	{
		GameRun.ToFrontEnd();
		OpenStories();
		GameRun.Tap("RewardPreview");

		WeaponRewardPreviewTooltip preview = Object.FindObjectsOfType<WeaponRewardPreviewTooltip>().Single();
		Assert.Equal("Ladder", preview.WeaponPage1.val_WeaponName.text);
		Assert.Equal(LORNETIALocalization.Get("!!MAX_LV"), preview.WeaponPage2.val_WeaponLevel.text);
		Assert.NotEqual(preview.WeaponPage1.val_EffectList.text, preview.WeaponPage2.val_EffectList.text);

		// Tapped again while open, the preview replaces the one in the bubble.
		GameRun.Tap("RewardPreview");
		Assert.Single(Object.FindObjectsOfType<WeaponRewardPreviewTooltip>());
	}
}
