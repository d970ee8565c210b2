using System.Linq;
using MisaFen;
using UnityEngine;
using Xunit;

// The battle, from the pre-match screen's fight button on.
public class BattleTests
{
	// What the pre-match screen's fight button does for the quest: the team and the quest's wave in the state data, then the battle scene.
	public static void StartQuestBattle(string questId)
	{
		GameRun.ToFrontEnd();
		QuestData quest = QuestDataManager.Instance.GetData(questId);
		GameStateData state = PlayerInfoScript.Instance.StateData;
		state.SetActiveQuest(quest, quest.League);
		state.IsPVP = false;
		state.PlayerWrestlers = PreMatchController.BuildDefaultTeam(quest.PlayerTeamSize).ToArray();
		state.OpponentWrestlers = quest.SetLoadouts.Select(l => PVEPrepScreenController.BuildOpponentWrestler(l)).ToArray();
		state.CurrentWave = 0;
		LORNETIASingleton<SceneFlowManager>.Instance.LoadBattleScene(false, false);
	}

	// The host's drag: the mouse goes down on one object, moves to the other over four frames and comes up there.
	public static void Drag(GameObject from, GameObject to)
	{
		Program.Drag(from, to);
	}

	public static void ToPlayerTurn()
	{
		GameRun.RunUntil(() => WPGame.HasInstance && WPGame.Instance.GetCurrentGameState() == GameState.P1Turn && PZGame.Instance.GetPuzzleState() == PZGame.PuzzleState.Play);
	}

	// As far as the HUD lets it run: the quest's battle loads both teams, the turn
	// machine reaches the player's turn, and a matching swap damages the opponent and ends the turn.
	[Fact]
	public void QuestBattleReachesThePlayersTurnAndAMatchDamagesTheOpponent()
	{
		StartQuestBattle("Chapter1_Q1");
		ToPlayerTurn();
		WPGame game = WPGame.Instance;
		Assert.Single(game.UserPlayers);
		Assert.Equal("wrestler_grappler", game.OpponentPlayers[0].Wrestler.Form.ID);
		int hp = game.OpponentPlayers[0].HP;

		GemMatch move = PZGameBoard.Instance.GetPossibleMatchList()[0][0];
		Drag(move.SwappedGridCells[0].gameObject, move.SwappedGridCells[1].gameObject);

		GameRun.RunUntil(() => game.OpponentPlayers[0].HP < hp, 600);
		Assert.NotEqual(GameState.P1Turn, game.GetCurrentGameState());
	}

	// Plays the board's first swap on each of the player's turns (a 4-gem line gives another) until the opponent's turn comes.
	public static void PlayUntilTheOpponentsTurn()
	{
		for (int turn = 0; turn < 10 && WPGame.Instance.GetCurrentGameState() != GameState.P2AI; turn++)
		{
			ToPlayerTurn();
			GemMatch move = PZGameBoard.Instance.GetPossibleMatchList()[0][0];
			Drag(move.SwappedGridCells[0].gameObject, move.SwappedGridCells[1].gameObject);
			GameRun.RunUntil(() => WPGame.Instance.GetCurrentGameState() == GameState.P2AI || WPGame.Instance.GetCurrentGameState() == GameState.P1Turn, 3000);
		}
		Assert.Equal(GameState.P2AI, WPGame.Instance.GetCurrentGameState());
	}

	// Job 2: on the opponent's turn its AI picks a swap on the board (or a ready ability), hurts the player and hands the turn back.
	[Fact]
	public void TheOpponentsAIPlaysItsTurnAndHandsItBack()
	{
		StartQuestBattle("Chapter1_Q1");
		ToPlayerTurn();
		PlayerState user = WPGame.Instance.UserPlayers[0], opponent = WPGame.Instance.OpponentPlayers[0];
		// Sturdy wrestlers, so that neither turn ends the battle.
		user.MaxHP = user.HP = 10000;
		opponent.MaxHP = opponent.HP = 10000;
		PlayUntilTheOpponentsTurn();
		GameRun.RunUntil(() => WPGame.Instance.GetCurrentGameState() == GameState.P2PlayingMove, 300);
		GameRun.RunUntil(() => user.HP < 10000, 900);
		ToPlayerTurn();
	}

	// Job 3: when the opponent's team falls and a wave is left, the next wave's wrestlers come in and the player fights on.
	[Fact]
	public void ClearingAWaveBringsInTheNextOne()
	{
		StartQuestBattle("Chapter1_Q3");
		ToPlayerTurn();
		WPGame game = WPGame.Instance;
		Assert.Equal("wrestler_striker", game.OpponentPlayers[0].Wrestler.Form.ID);
		game.UserPlayers[0].MaxHP = game.UserPlayers[0].HP = 10000;
		game.OpponentPlayers[0].HP = 1;
		GemMatch move = PZGameBoard.Instance.GetPossibleMatchList()[0][0];
		Drag(move.SwappedGridCells[0].gameObject, move.SwappedGridCells[1].gameObject);

		GameRun.RunUntil(() => game.GetCurrentGameState() == GameState.P1WaveDefeated, 900);
		GameRun.RunUntil(() => game.OpponentPlayers[0].Wrestler.Form.ID == "wrestler_champion", 900);
		Assert.Equal(1, PlayerInfoScript.Instance.StateData.CurrentWave);
		Assert.True(game.OpponentPlayers[0].HP > 1);
		GameRun.RunUntil(() => game.GetCurrentGameState() == GameState.P1Turn || game.GetCurrentGameState() == GameState.P2AI, 1500);
	}

	// A quest battle played until the opponent's turn defeats the player (at 1 HP, against a sturdy opponent) and the popup offers resurrection.
	internal static PlayerState ToResurrectionPopup()
	{
		StartQuestBattle("Chapter1_Q1");
		ToPlayerTurn();
		PlayerState user = WPGame.Instance.UserPlayers[0], opponent = WPGame.Instance.OpponentPlayers[0];
		opponent.MaxHP = opponent.HP = 10000;
		user.HP = 1;
		PlayUntilTheOpponentsTurn();
		GameRun.RunUntil(() => GameObject.Find("YesButton") != null, 1500);
		return user;
	}

	// Declining the resurrection ends the match in the opponent's victory.
	[Fact]
	public void DecliningTheResurrectionLosesTheMatch()
	{
		ToResurrectionPopup();
		GameRun.Tap("NoButton");
		GameRun.RunUntil(() => WPGame.Instance.GetCurrentGameState() == GameState.P2Victory, 300);
		Assert.Null(GameObject.Find("YesButton"));
	}

	// Too little hard currency for the cost: Yes offers a gem pack instead of reviving.
	[Fact]
	public void ResurrectingWithoutEnoughHardCurrencyOffersAPack()
	{
		PlayerState user = ToResurrectionPopup();
		PlayerInfoScript.Instance.SaveData.ResourcesData.SetCurrencyToInventoryLocal("HardCurrency", 5, null);
		GameRun.Tap("YesButton");
		GameRun.RunUntil(() => Object.FindObjectOfType<StorePackOfferPopup>() != null, 300);
		Assert.Equal(0, (int)user.HP);
		Assert.NotNull(GameObject.Find("YesButton"));
	}

	// Job 5: a defeated player is offered the resurrection popup; Yes pays its cost in hard currency and brings the team back to its turn.
	[Fact]
	public void ADefeatedPlayerPaysToBeResurrectedAndFightsOn()
	{
		PlayerState user = ToResurrectionPopup();
		int cash = PlayerInfoScript.Instance.SaveData.ResourcesData.HardCurrency;
		Assert.Equal(0, (int)user.HP);
		Assert.Equal("10", GameObject.Find("Cost").GetComponent<TMPro.LORNETIATextMeshProUGUI>().text);
		GameRun.Tap("YesButton");
		ToPlayerTurn();
		Assert.Equal((int)user.MaxHP, (int)user.HP);
		Assert.Equal(cash - 10, PlayerInfoScript.Instance.SaveData.ResourcesData.HardCurrency);
		Assert.Null(GameObject.Find("YesButton"));
	}

	// Job 4: with AI against AI and its settings, both sides are played by the AI with the settings' wrestlers until one wins, and the match logs its stats.
	[Fact]
	public void AIAgainstAIPlaysItselfOutAndLogsItsStats()
	{
		System.Collections.Generic.List<string> logs = new System.Collections.Generic.List<string>();
		Application.LogCallback keep = (condition, trace, type) => logs.Add(condition);
		// What the battle scene's WPGame would carry for AI against AI, set as the scene loads.
		UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode> loaded = (scene, mode) =>
		{
			if (WPGame.HasInstance)
			{
				WPGame.Instance.useAIvsAISettings = WPGame.Instance.enableAIvsAILogging = true;
				WPGame.Instance.SetAIvsAI(true);
			}
		};
		Application.logMessageReceived += keep;
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += loaded;
		try
		{
			StartQuestBattle("Chapter1_Q1");
			GameRun.RunUntil(() => WPGame.HasInstance, 300);
			WPGame game = WPGame.Instance;
			Assert.True(game.useAIvsAISettings);
			GameRun.RunUntil(() => game.GetCurrentGameState() == GameState.P1AI, 900);
			Assert.Equal("wrestler_striker", game.UserPlayers[0].Wrestler.Form.ID);
			Assert.Equal("wrestler_grappler", game.OpponentPlayers[0].Wrestler.Form.ID);
			GameRun.RunUntil(() => game.GetCurrentGameState() == GameState.P1Victory || game.GetCurrentGameState() == GameState.P2Victory, 20000);
			GameRun.Run(30);
			Assert.Contains(logs, l => l.StartsWith("AIvsAI Wrestler1ID") && l.Contains("\nwrestler_striker,"));
		}
		finally
		{
			Application.logMessageReceived -= keep;
			UnityEngine.SceneManagement.SceneManager.sceneLoaded -= loaded;
		}
	}
}
