using System.Linq;
using MisaFen;
using UnityEngine;
using Xunit;

// Issue 20 job 4: survivor stories.
public class SurvivorStoriesTests
{
	[Fact]
	public void TheStoryTilesListTheChaptersWithThePlayersStars()
	{
		GameRun.ToFrontEnd();
		Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.AddQuestToCompList(0, "Story1_Q1", 2);
		Singleton<UIManager>.Instance.QueuePush(SurvivorStoriesController.PREFAB_NAME, new UIScreen.ScreenInfo());
		GameRun.RunUntil(() => Object.FindObjectsOfType<SurvivorStoriesTileScript>().Length > 0);
		GameRun.Run(30);

		SurvivorStoriesTileScript tile = Object.FindObjectsOfType<SurvivorStoriesTileScript>().Single();
		Assert.Equal("Story1", tile.cell.League.ID);
		Assert.Equal(LORNETIALocalization.Get("!!LEAGUE_STORY1"), tile.val_StoryNameText.text);
		Assert.Equal("2 / 6", tile.val_ProgressText.text);
		Assert.True(tile.unlockedGroupObj.activeSelf);
		Assert.False(tile.newGroupObj.activeSelf);
		Assert.False(tile.checkmarkObj.activeSelf);
		Assert.Equal("1 / 1", GameObject.Find("Count").GetComponent<TMPro.LORNETIATextMeshProUGUI>().text);
	}
}
