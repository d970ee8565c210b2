using System.Linq;
using MisaFen;
using UnityEngine;
using Xunit;

// Issue 6: abilities, buffs and status effects, in a battle started as the pre-match screen's fight button does.
public class AbilityTests
{
	// The quest battle, with the player's first wrestler carrying the given move in its first slot.
	public static void StartBattleWithMove(string moveId)
	{
		GameRun.ToFrontEnd();
		QuestData quest = QuestDataManager.Instance.GetData("Chapter1_Q1");
		GameStateData state = PlayerInfoScript.Instance.StateData;
		state.SetActiveQuest(quest, quest.League);
		state.IsPVP = false;
		state.PlayerWrestlers = PreMatchController.BuildDefaultTeam(quest.PlayerTeamSize).ToArray();
		state.PlayerWrestlers[0].AbilitySet[0] = new AbilityItem(AbilityDataManager.Instance.GetData(moveId), false, false);
		state.OpponentWrestlers = quest.SetLoadouts.Select(l => PVEPrepScreenController.BuildOpponentWrestler(l)).ToArray();
		state.CurrentWave = 0;
		LORNETIASingleton<SceneFlowManager>.Instance.LoadBattleScene(false, false);
		BattleTests.ToPlayerTurn();
		GameRun.Run(30);
	}

	// Fills the player's first move and taps its portrait, as the player does once the meter is full.
	public static AbilityState UseChargedMove()
	{
		AbilityState move = WPGame.Instance.UserPlayers[0].AbilitySet[0];
		BattleHUDControllerATL.Instance.FillAbilityMeter(move, move.GetMaxFillAmount());
		GameRun.Tap("PlayerPortrait(Clone)");
		return move;
	}

	static string Board()
	{
		return string.Join(",", PZGameBoard.Instance.GetGridCells().Select(c => c.block == null ? "-" : c.block.gemType + ":" + c.block.gemModifier));
	}

	// Job 1: a charged move runs its trigger script on the board or the players and empties its meter.
	[Theory]
	[InlineData("Move_Shatter")]
	[InlineData("Move_Brand")]
	[InlineData("Move_Swap")]
	[InlineData("Move_Shuffle")]
	[InlineData("Move_Leech")]
	public void AChargedMoveRunsItsTriggerScriptAndEmptiesItsMeter(string moveId)
	{
		StartBattleWithMove(moveId);
		PlayerState user = WPGame.Instance.UserPlayers[0], opponent = WPGame.Instance.OpponentPlayers[0];
		user.HP = user.MaxHP / 2;
		string board = Board();
		int userHp = user.HP, opponentHp = opponent.HP;

		AbilityState move = UseChargedMove();
		GameRun.RunUntil(() => WPGame.Instance.GetCurrentGameState() == GameState.P1Turn && PZGame.Instance.GetPuzzleState() == PZGame.PuzzleState.Play, 900);

		Assert.Equal(0, (int)move.CostFilled);
		if (moveId == "Move_Leech")
		{
			Assert.Equal(opponentHp - 20, (int)opponent.HP);
			Assert.Equal(userHp + 20, (int)user.HP);
		}
		else
		{
			Assert.NotEqual(board, Board());
		}
	}

	// Job 2: a bleed lands on the opponent for one turn, takes its health on its turn, and runs out.
	[Fact]
	public void ABleedTicksOnTheOpponentsTurnsAndRunsOut()
	{
		StartBattleWithMove("Move_Lacerate");
		PlayerState user = WPGame.Instance.UserPlayers[0], opponent = WPGame.Instance.OpponentPlayers[0];
		UseChargedMove();
		BattleTests.ToPlayerTurn();
		HealthEffectInfo bleed = Assert.IsType<HealthEffectInfo>(Assert.Single(opponent.GetStatusEffects()));
		Assert.Equal(-10, bleed.hp);

		// Up to the opponent's turn (a line of four gives the player another move first).
		for (int move = 0; move < 6 && opponent.GetStatusEffects().Count > 0; move++)
		{
			user.HP = 10000;
			opponent.HP = 10000;
			GemMatch match = PZGameBoard.Instance.GetPossibleMatchList()[0][0];
			BattleTests.Drag(match.SwappedGridCells[0].gameObject, match.SwappedGridCells[1].gameObject);
			BattleTests.ToPlayerTurn();
		}
		Assert.Equal(0, bleed.turnsLeft);
		Assert.Empty(opponent.GetStatusEffects());
	}
}
