using System.Linq;
using MisaFen;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// Issue 5: the battle, from the front end's fight button to the end.
public class BattleTests
{
	readonly ITestOutputHelper output;

	public BattleTests(ITestOutputHelper output)
	{
		this.output = output;
	}

	// What the pre-match screen's fight button does for the quest: the team and the quest's wave in the state data, then the battle scene.
	public static void StartQuestBattle(string questId)
	{
		GameRun.ToFrontEnd();
		GameRunLog.Listen();
		QuestData quest = QuestDataManager.Instance.GetData(questId);
		GameStateData state = PlayerInfoScript.Instance.StateData;
		state.SetActiveQuest(quest, quest.League);
		state.IsPVP = false;
		state.PlayerWrestlers = PreMatchController.BuildDefaultTeam(quest.PlayerTeamSize).ToArray();
		state.OpponentWrestlers = quest.SetLoadouts.Select(l => PVEPrepScreenController.BuildOpponentWrestler(l)).ToArray();
		state.CurrentWave = 0;
		LORNETIASingleton<SceneFlowManager>.Instance.LoadBattleScene(false, false);
	}

	[Fact]
	public void Scratch()
	{
		StartQuestBattle("Chapter1_Q1");
		for (int i = 0; i < 40; i++)
		{
			GameRun.Run(10);
			output.WriteLine(i + " " + (WPGame.HasInstance ? WPGame.Instance.GetCurrentGameState().ToString() : "-") + " " + (PZGame.HasInstance ? PZGame.Instance.GetPuzzleState().ToString() : "-"));
		}
		output.WriteLine(GameRunLog.Text);
	}
}

// The errors that the game logs while a test runs.
public static class GameRunLog
{
	static readonly System.Text.StringBuilder log = new System.Text.StringBuilder();

	public static string Text
	{
		get { return log.ToString(); }
	}

	public static void Listen()
	{
		log.Clear();
		Application.logMessageReceived -= Keep;
		Application.logMessageReceived += Keep;
	}

	static void Keep(string condition, string stackTrace, LogType type)
	{
		log.AppendLine(type + ": " + condition + "\n" + stackTrace);
	}
}
