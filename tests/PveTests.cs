using System.Linq;
using MisaFen;
using UnityEngine;
using Xunit;

// Issue 15: PVE mode select, map, quests, missions.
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
		GameRun.ToFrontEnd();
		new RedirectToModeSelect(ModeSelectPVEController.Mode.PVE).Go();
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is ModeSelectPVEController, 300);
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
}
