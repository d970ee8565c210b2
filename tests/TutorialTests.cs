/*
 * These tests drive the tutorial from a fresh start, the battle module on the first quest after
 * the tutorial, and the loading screen's tip. Dialog and Text return a named text object's string,
 * or null when no such object is found. That lets RunUntil wait for a dialog to appear, and lets
 * an assertion check that none is shown. The first test relaunches the game after the tutorial, to
 * show that the finished block is kept.
 */
using MisaFen;
using UnityEngine;
using Xunit;

// The tutorial.
public class TutorialTests
{
	static string Dialog()
	{
		GameObject go = GameObject.Find("DialogText");
		return go == null ? null : go.GetComponent<TMPro.LORNETIATextMeshProUGUI>().text;
	}

	[Fact]
	public void NewPlayerIsLedThroughTheStepsAndTheFinishedTutorialIsNotShownAgain()
	{
		// Start is used instead of ToFrontEnd, because the tutorial runs before the front end is
		// reached, as the InFrontEnd assertion below confirms.
		GameRun.Start();
		GameRun.RunUntil(() => GameObject.Find("CheckmarkButton") != null);
		GameRun.Tap("CheckmarkButton");
		GameRun.Tap("AcceptButton");
		GameRun.RunUntil(() => Dialog() != null);
		Assert.Equal("Welcome to the ring! Your first match is about to start.", Dialog());
		GameRun.Run(100);
		Assert.True(TutorialController.Instance.IsStateActive("Fight1_v2_IntroStart"));
		Assert.False(GameRun.InFrontEnd);

		GameRun.Tap("ContinueButton");
		Assert.Equal("Match gems to charge your abilities.", Dialog());
		GameRun.Tap("ContinueButton");
		// After the second Continue, no tutorial state is active and the first-time flow counts as
		// complete.
		Assert.False(TutorialController.Instance.IsAnyTutorialActive());
		Assert.True(TutorialController.Instance.IsFTUEComplete());
		GameRun.Run(10);

		// On the relaunch, no dialog should appear, and block Fight1_v2 still counts as complete.
		GameRun.Relaunch();
		GameRun.RunUntil(() => GameRun.InFrontEnd);
		Assert.Null(Dialog());
		Assert.True(TutorialController.Instance.IsBlockComplete("Fight1_v2"));
	}

	static string Text(string name)
	{
		GameObject go = GameObject.Find(name);
		return go == null ? null : go.GetComponent<TMPro.LORNETIATextMeshProUGUI>().text;
	}

	// Job 2: the battle module opens on the first turn of the first quest after the tutorial and
	// closes when its dialog is done; the next battle does not show it again.
	[Fact]
	public void ABattleModuleOpensOnTheFirstPostTutorialQuestAndClosesWhenDone()
	{
		BattleTests.StartQuestBattle("Chapter1_Q2");
		GameRun.RunUntil(() => Dialog() != null);
		Assert.Equal("You and your opponent take turns: one move each.", Dialog());
		Assert.True(TutorialController.Instance.IsStateActive("Battle2_Turns"));

		GameRun.Tap("ContinueButton");
		Assert.False(TutorialController.Instance.IsAnyTutorialActive());
		Assert.True(TutorialController.Instance.IsBlockComplete("Battle2"));
		// A false trigger means the next battle will not open this module again.
		Assert.False(Singleton<TutorialModuleController>.Instance.CheckTrigger("battle"));
	}

	// Job 5: the loading screen shows a tip of the tips data, in the player's language.
	[Fact]
	public void TheLoadingScreenShowsATipFromTheTipsData()
	{
		GameRun.ToFrontEnd();
		// Finds the tip whose number equals the TipNum text on screen. If that text is missing,
		// Text returns null, nothing matches, and NotNull fails.
		TipsData tip = DataManagerCore<TipsDataManager, TipsData>.Instance.GetDatabase().Find(t => t.TipNum.ToString() == Text("TipNum"));
		Assert.NotNull(tip);
		Assert.Equal(LORNETIALocalization.Get(tip.Title), Text("TipTitle"));
		Assert.Equal(LORNETIALocalization.Get(tip.Description), Text("TipDescription"));
		// Localization keys begin with "!!". Any "!!" left in the shown text would mean a key was
		// shown untranslated.
		Assert.DoesNotContain("!!", Text("TipTitle") + Text("TipDescription"));
	}
}
