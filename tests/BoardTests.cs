using System.Linq;
using UnityEngine;
using Xunit;

// Issue 4: the puzzle board, played by dragging the mouse from one cell to its neighbour.
public class BoardTests
{
	static GameObject Cell(int col, int row)
	{
		return PZGameBoard.Instance.GetGridCell(col, row).gameObject;
	}

	// Job 1: a swap that makes a line clears it, the gems above drop, new gems fill the board.
	[Fact]
	public void DraggingAGemIntoALineClearsItAndRefillsTheBoard()
	{
		BattleTests.StartQuestBattle("Chapter1_Q1");
		BattleTests.ToPlayerTurn();
		GemMatch move = PZGameBoard.Instance.GetPossibleMatchList()[0][0];

		BattleTests.Drag(move.SwappedGridCells[0].gameObject, move.SwappedGridCells[1].gameObject);

		Assert.Equal(GameState.P1PlayingMove, WPGame.Instance.GetCurrentGameState());
		GameRun.RunUntil(() => PZGame.Instance.GetPuzzleState() == PZGame.PuzzleState.Ready, 600);
		Assert.All(PZGameBoard.Instance.GetGridCells(), c => Assert.NotNull(c.block));
		Assert.NotEmpty(WPGame.Instance.MatchList);
		Assert.All(WPGame.Instance.MatchList, m => Assert.True(m.matches.Count >= 3));
	}

	// Job 2: a swap that makes no line is refused; the gems stay where they were and the turn goes on.
	[Fact]
	public void DraggingWithoutAMatchLeavesTheGemsInPlace()
	{
		BattleTests.StartQuestBattle("Chapter1_Q1");
		BattleTests.ToPlayerTurn();
		PZGameBoard board = PZGameBoard.Instance;
		var moves = board.GetPossibleMatchList().SelectMany(l => l).Select(m => m.SwappedGridCells).ToList();
		PZGameGridCell from = board.GetGridCells().First(c => board.GetGridCell(c.gridColumn + 1, c.gridRow) != null &&
			!moves.Any(m => m.Contains(c) && m.Contains(board.GetGridCell(c.gridColumn + 1, c.gridRow))));
		PZGameGridCell to = board.GetGridCell(from.gridColumn + 1, from.gridRow);
		PZGameBlock a = from.block, b = to.block;

		BattleTests.Drag(from.gameObject, to.gameObject);
		GameRun.Run(30);

		Assert.Same(a, from.block);
		Assert.Same(b, to.block);
		Assert.Equal(GameState.P1Turn, WPGame.Instance.GetCurrentGameState());
	}
}
