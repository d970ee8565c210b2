/*
 * Tests that a quest battle's narrative plays its lines and choices before the fight, that the
 * tapped choice decides the lines that follow, and that the battle goes on once the narrative
 * ends; Log reads the screen's texts again at each call.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Narratives and survivor stories.
public class NarrativeTests
{
	// The texts of the narrative screen's log, in order.
	static string[] Log()
	{
		GameObject content = GameObject.Find("Content");
		// With no "Content" object it returns an empty array rather than null, so the RunUntil
		// polling at the choice keeps waiting instead of throwing.
		return content == null ? new string[0] : content.GetComponentsInChildren<TMPro.LORNETIATextMeshProUGUI>().Select(t => t.text).ToArray();
	}

	[Fact]
	public void QuestNarrativePlaysItsLinesAndTheChoiceTakenLeadsOn()
	{
		BattleTests.StartQuestBattle("Chapter2_Q1");
		GameRun.RunUntil(() => GameObject.Find("Choice1") != null);
		Assert.True(NarrativeController.Instance.IsNarrativeActive());
		Assert.Contains("The road north is blocked.", Log());
		Assert.Contains("Walkers fill the street.", Log());
		Assert.Contains("Find another way", Log());
		// A speaker who is not one of the player's superstars speaks from the left.
		Assert.StartsWith("LineLeft", GameObject.Find("Content").GetComponentsInChildren<TMPro.LORNETIATextMeshProUGUI>().First(t => t.text == "The road north is blocked.").transform.parent.name);

		GameRun.Tap("Choice1");
		GameRun.RunUntil(() => Log().Contains("Stay close."));
		Assert.Contains("The alley, quickly.", Log());
		// A line the test holds to another choice's branch must not show.
		Assert.DoesNotContain("We clear it, then.", Log());
		GameRun.RunUntil(() => !NarrativeController.Instance.IsNarrativeActive());
		// The narrative ends in the entrance state, before play reaches the player's turn.
		Assert.Equal(GameState.WrestlerEntrance, WPGame.Instance.GetCurrentGameState());
		GameRun.RunUntil(() => WPGame.Instance.GetCurrentGameState() == GameState.P1Turn);
		Assert.Null(GameObject.Find("Choice1"));
	}
}
