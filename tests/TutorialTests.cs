using MisaFen;
using UnityEngine;
using Xunit;

// Issue 20: the tutorial.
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
		Assert.False(TutorialController.Instance.IsAnyTutorialActive());
		Assert.True(TutorialController.Instance.IsFTUEComplete());
		GameRun.Run(10);

		GameRun.Relaunch();
		GameRun.RunUntil(() => GameRun.InFrontEnd);
		Assert.Null(Dialog());
		Assert.True(TutorialController.Instance.IsBlockComplete("Fight1_v2"));
	}
}
