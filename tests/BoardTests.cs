using System.Linq;
using UnityEngine;
using Xunit;

// The puzzle board, played by dragging the mouse from one cell to its neighbour.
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

	// Job 5: the prototype board names its 49 tiles by row and column on its first frame, gives three
	// neighbours in a line (vertical on the edge columns) and a line of three around a tile of a colour.
	[Fact]
	public void ThePrototypeBoardFillsItsGridAndFindsNeighboursAndAMatch()
	{
		GameRun.ToFrontEnd();
		PrototypePuzzleBoard board = Object.Instantiate(Resources.Load<GameObject>("Prototype/PuzzleBoard")).GetComponent<PrototypePuzzleBoard>();
		GameRun.Run(2);

		Assert.True(board.IsInitialized);
		Assert.All(board.GemBoardObjects, row => Assert.Equal(7, row.Count));
		Assert.Equal("Gem_R3C2", board.GemBoardObjects[3][2].name);
		Assert.Equal(new[] { "Gem_R3C1", "Gem_R3C2", "Gem_R3C3" }, board.GetNeighborGems(3, 2).Select(g => g.name));
		Assert.Equal(new[] { "Gem_R2C0", "Gem_R3C0", "Gem_R4C0" }, board.GetNeighborGems(3, 0).Select(g => g.name));
		var match = board.GetFakeMatch(ProtoGemEnum.Heal);
		Assert.Equal(3, match.Count);
		Assert.Contains(match, g => g.GemType == ProtoGemEnum.Heal);
	}

	// Job 3: a board dealt with no possible move (diagonal stripes of four colours) is reshuffled when
	// the player's turn begins, into one with a move and no ready line.
	[Fact]
	public void ABoardWithNoMoveIsReshuffledIntoOneWithAMove()
	{
		BattleTests.StartQuestBattle("Chapter1_Q1");
		GameRun.RunUntil(() => PZGameBoard.HasInstance && PZGameBoard.Instance.GetGridCells().Count > 0 && PZGameBoard.Instance.GetGridCells().All(c => c.block != null));
		PZGameBoard board = PZGameBoard.Instance;
		GemType[] stripes = { GemType.Red, GemType.Blue, GemType.Green, GemType.Yellow };
		foreach (PZGameGridCell cell in board.GetGridCells())
		{
			cell.block.ChangeGemType(stripes[(cell.gridColumn + 2 * cell.gridRow) % 4]);
		}
		Assert.False(board.AreThereAnyPotentialMatches());

		bool reshuffled = false;
		GameRun.RunUntil(() =>
		{
			reshuffled |= PZGame.Instance.GetPuzzleState() == PZGame.PuzzleState.Reshuffling;
			return WPGame.Instance.GetCurrentGameState() == GameState.P1Turn && PZGame.Instance.GetPuzzleState() == PZGame.PuzzleState.Play;
		});

		Assert.True(reshuffled);
		Assert.True(board.AreThereAnyPotentialMatches());
		Assert.False(board.AreThereAnyMatches());
	}

	// Job 4: heal gems (the blueprint's Heal modifier, which only green gems take) heal the player
	// who matches them instead of dealing damage.
	[Fact]
	public void MatchingHealGemsHealsThePlayer()
	{
		BattleTests.StartQuestBattle("Chapter1_Q1");
		BattleTests.ToPlayerTurn();
		PZGameBoard board = PZGameBoard.Instance;
		PlayerState player = WPGame.Instance.UserPlayers[0];
		player.HP = player.MaxHP / 2;
		// a move whose line can turn green without making a ready line
		GemMatch move = board.GetPossibleMatchList().SelectMany(l => l).First(m =>
		{
			GemType[] before = m.gems.Select(b => b.gemType).ToArray();
			m.gems.ForEach(b => b.ChangeGemType(GemType.Green));
			if (!board.AreThereAnyMatches())
			{
				return true;
			}
			for (int i = 0; i < before.Length; i++)
			{
				m.gems[i].ChangeGemType(before[i]);
			}
			return false;
		});
		Assert.False(board.SetGemModifier(0, board.GetGridCells().First(c => c.block.gemType != GemType.Green), GemModifier.Heal, null, null, null));
		foreach (PZGameBlock gem in move.gems)
		{
			Assert.True(board.SetGemModifier(0, gem.gridCell, GemModifier.Heal, null, null, null));
		}

		BattleTests.Drag(move.SwappedGridCells[0].gameObject, move.SwappedGridCells[1].gameObject);
		GameRun.RunUntil(() => player.HP > player.MaxHP / 2, 600);
	}
}
