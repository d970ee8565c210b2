using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MisaFen;

/* Class Overview:
 *		The grid of the match-three board. Row 0 is the top row and blocks fall towards the last
 *	row. It finds lines of three or more gems of one colour, the swaps that would make one,
 *	drops the blocks into the holes, fills the board with new gems and shuffles it so that a move
 *	exists.
 */
public class PZGameBoard : Singleton<PZGameBoard>
{
	public class SavedBlockInfo
	{
		public PZGameBlock block;
		public GemType gemType;
		public GemModifier gemModifier;
		public int ownerPlayerIndex;
		public object param1;
		public object param2;
		public AbilityState abilityState;
		public int counter;
		public float interpolatedParamsValue;
	}

	public int gridWidth = 7;
	public int gridHeight = 7;
	public int topRow = 0;
	public float GridCellWidth = 100f;
	public float GridCellHeight = 100f;
	public float dropSpeed = 0.25f;

	public PZGameGridCell forcedPlayGridCell1;
	public PZGameGridCell forcedPlayGridCell2;
	public GemMatch forcedPotentialMatch;
	public GemType forcePotentialMatchGemType = GemType.None;
	public bool onlyAllowTappingOnFirstGridCell;

	public int VisibleGridHeight
	{
		get { return gridHeight - topRow; }
	}

	PZGameGridCell[,] cells;
	List<List<GemMatch>> possibleMatchList = new List<List<GemMatch>>();
	List<PZGameBlock> blocks = new List<PZGameBlock>();
	List<GemType> spawnQueue = new List<GemType>();
	bool flippingGems;

	#region Setup

	public void Reset()
	{
		possibleMatchList.Clear();
		spawnQueue.Clear();
		CancelForcedMove();
	}

	/* Function Overview:
	 *		Builds the cells of the grid once, as children of the board.
	 */
	public void Setup()
	{
		if (cells != null && cells.GetLength(0) == gridWidth && cells.GetLength(1) == gridHeight)
		{
			return;
		}
		cells = new PZGameGridCell[gridWidth, gridHeight];
		for (int col = 0; col < gridWidth; ++col)
		{
			for (int row = 0; row < gridHeight; ++row)
			{
				// a cell takes the presses on its square of the screen
				GameObject go = new GameObject("GridCell_" + col + "_" + row, typeof(RectTransform));
				((RectTransform)go.transform).sizeDelta = new Vector2(GridCellWidth, GridCellHeight);
				go.transform.SetParent(transform, false);
				PZGameGridCell cell = go.AddComponent<PZGameGridCell>();
				cell.gridColumn = col;
				cell.gridRow = row;
				go.transform.position = CellPosition(col, row);
				cells[col, row] = cell;
			}
		}
	}

	public float GetBlockX(int col)
	{
		return (col - (gridWidth - 1) * 0.5f) * GridCellWidth;
	}

	public float GetBlockY(int row)
	{
		return ((gridHeight - 1) * 0.5f - row) * GridCellHeight;
	}

	Vector3 CellPosition(int col, int row)
	{
		return transform.position + new Vector3(GetBlockX(col), GetBlockY(row), 0f);
	}

	public PZGameGridCell GetGridCell(int col, int row)
	{
		if (cells == null || col < 0 || row < 0 || col >= gridWidth || row >= gridHeight)
		{
			return null;
		}
		return cells[col, row];
	}

	public List<PZGameGridCell> GetGridCells()
	{
		List<PZGameGridCell> list = new List<PZGameGridCell>();
		if (cells != null)
		{
			foreach (PZGameGridCell cell in cells)
			{
				list.Add(cell);
			}
		}
		return list;
	}

	#endregion

	#region Spawning and dropping

	/* Function Overview:
	 *		Picks a gem colour by the weights of db_Gem.json (with this turn's drop-rate boosts),
	 *	leaving out the colours given. Loot and rainbow gems come only when asked for.
	 */
	public static GemData ChooseRandomGemData(bool allowLoot, bool allowRainbow, bool unused, GemType[] gemTypesToExclude)
	{
		GemDataManager manager = GemDataManager.Instance;
		int total = 0;
		List<GemData> choices = new List<GemData>();
		for (int i = 0; i < manager.GetDataCount(); ++i)
		{
			GemData gemData = manager.GetData(i);
			if (gemData.Weight <= 0 ||
				(gemData.BlockColor == GemType.Loot && !allowLoot) ||
				(gemData.BlockColor == GemType.Rainbow && !allowRainbow) ||
				(gemTypesToExclude != null && Array.IndexOf(gemTypesToExclude, gemData.BlockColor) >= 0))
			{
				continue;
			}
			choices.Add(gemData);
			total += gemData.Weight;
		}
		int roll = UnityEngine.Random.Range(0, total);
		foreach (GemData gemData in choices)
		{
			roll -= gemData.Weight;
			if (roll < 0)
			{
				return gemData;
			}
		}
		return null;
	}

	/* Function Overview:
	 *		Puts a new block of the given colour (or of a random colour, or of the gem ID) in the cell,
	 *	starting at the given position and falling into place.
	 */
	public PZGameBlock SpawnBlock(int col, int row, float x, float y, string gemID, GemType? blockColors)
	{
		PZGameGridCell cell = GetGridCell(col, row);
		if (cell == null)
		{
			return null;
		}
		GemType gemType = GemType.None;
		if (blockColors.HasValue && blockColors.Value != GemType.None)
		{
			gemType = blockColors.Value;
		}
		else if (!string.IsNullOrEmpty(gemID) && GemDataManager.Instance.GetData(gemID, true) != null)
		{
			gemType = GemDataManager.Instance.GetData(gemID, true).BlockColor;
		}
		else if (spawnQueue.Count > 0)
		{
			gemType = spawnQueue[0];
			spawnQueue.RemoveAt(0);
		}
		else if (GetForcedSpawnGemType() != GemType.None)
		{
			gemType = GetForcedSpawnGemType();
		}
		else
		{
			GemData gemData = ChooseRandomGemData(true, false, false, null);
			gemType = gemData != null ? gemData.BlockColor : GemType.Red;
		}
		GameObject go = new GameObject();
		go.transform.SetParent(transform, false);
		go.transform.position = new Vector3(x, y, 0f);
		PZGameBlock block = go.AddComponent<PZGameBlock>();
		block.ChangeGemType(gemType);
		block.OriginPos = go.transform.position;
		PlaceBlock(block, cell, dropSpeed);
		blocks.Add(block);
		return block;
	}

	public void QueueBlockRespawn(string gemID, int delay, GemType? blockColors, int col, int row)
	{
		PZGameGridCell cell = GetGridCell(col, row);
		if (cell != null && cell.block != null)
		{
			cell.block.respawnGemType = blockColors.HasValue ? blockColors.Value : GemType.None;
		}
	}

	public void QueueSpawnedGemType(GemType gemType)
	{
		spawnQueue.Add(gemType);
	}

	public void ClearGemSpawnQueue()
	{
		spawnQueue.Clear();
	}

	void PlaceBlock(PZGameBlock block, PZGameGridCell cell, float duration)
	{
		cell.block = block;
		block.gridCell = cell;
		block.MoveTo(CellPosition(cell.gridColumn, cell.gridRow), duration);
	}

	public void MoveBlockTo(PZGameBlock block, PZGameGridCell cell, float duration)
	{
		if (block != null && cell != null)
		{
			PlaceBlock(block, cell, duration);
		}
	}

	public bool NeedsToBeFilled()
	{
		foreach (PZGameGridCell cell in GetGridCells())
		{
			if (cell.block == null)
			{
				return true;
			}
		}
		return false;
	}

	/* Function Overview:
	 *		Fills every empty cell with a new gem that falls in from above the board. With
	 *	dontCreateMatches no new gem completes a line of three.
	 */
	public void FillBoard(bool firstFill = false, bool dontCreateMatches = false, Action doneCallback = null)
	{
		for (int col = 0; col < gridWidth; ++col)
		{
			int missing = 0;
			for (int row = 0; row < gridHeight; ++row)
			{
				if (cells[col, row].block == null)
				{
					++missing;
				}
			}
			for (int row = gridHeight - 1; row >= 0; --row)
			{
				if (cells[col, row].block != null)
				{
					continue;
				}
				float x = transform.position.x + GetBlockX(col);
				float y = transform.position.y + GetBlockY(row - missing);
				GemType? colour = null;
				if (dontCreateMatches)
				{
					colour = ChooseColourWithoutMatch(col, row);
				}
				SpawnBlock(col, row, x, y, null, colour);
			}
		}
		if (doneCallback != null)
		{
			StartCoroutine(WaitForDropCoroutine(doneCallback));
		}
	}

	GemType? ChooseColourWithoutMatch(int col, int row)
	{
		List<GemType> exclude = new List<GemType>();
		for (int tries = 0; tries < 8; ++tries)
		{
			GemData gemData = ChooseRandomGemData(false, false, false, exclude.ToArray());
			if (gemData == null)
			{
				break;
			}
			if (!WouldMatchAt(col, row, gemData.BlockColor))
			{
				return gemData.BlockColor;
			}
			exclude.Add(gemData.BlockColor);
		}
		return null;
	}

	bool WouldMatchAt(int col, int row, GemType gemType)
	{
		return CountSame(col, row, -1, 0, gemType) + CountSame(col, row, 1, 0, gemType) >= 2 ||
			CountSame(col, row, 0, -1, gemType) + CountSame(col, row, 0, 1, gemType) >= 2;
	}

	int CountSame(int col, int row, int dx, int dy, GemType gemType)
	{
		int count = 0;
		for (PZGameGridCell cell = GetGridCell(col + dx, row + dy); cell != null && cell.block != null &&
			PZGameBlock.DoBlockColorsMatch(cell.block.gemType, gemType, PZGameBlock.BlockColorMatchType.MatchAny);
			cell = GetGridCell(cell.gridColumn + dx, cell.gridRow + dy))
		{
			++count;
		}
		return count;
	}

	IEnumerator WaitForDropCoroutine(Action doneCallback)
	{
		while (!IsDoneDroppingBlocks())
		{
			yield return null;
		}
		doneCallback();
	}

	/* Function Overview:
	 *		Lets the blocks above each hole fall down into it, column by column.
	 */
	public void DropBlocks(bool silent = false, bool runAsCoroutine = false, bool spawnAboveBoard = false, bool fill = false)
	{
		if (cells == null)
		{
			return;
		}
		for (int col = 0; col < gridWidth; ++col)
		{
			int target = gridHeight - 1;
			for (int row = gridHeight - 1; row >= 0; --row)
			{
				PZGameBlock block = cells[col, row].block;
				if (block == null || block.isBeingDestroyed)
				{
					continue;
				}
				if (row != target)
				{
					cells[col, row].block = null;
					PlaceBlock(block, cells[col, target], silent ? 0f : dropSpeed);
				}
				--target;
			}
		}
		if (fill)
		{
			FillBoard(false, false, null);
		}
	}

	public bool IsDoneMovingBlocks()
	{
		blocks.RemoveAll(b => b == null);
		foreach (PZGameBlock block in blocks)
		{
			if (block.IsMoving())
			{
				return false;
			}
		}
		return true;
	}

	public bool IsDoneDroppingBlocks()
	{
		return IsDoneMovingBlocks();
	}

	public void OnBlockDestroyed(PZGameBlock block, PZGameBlock.DestroyType destroyType, bool silent)
	{
		blocks.Remove(block);
	}

	public int GetBlockCount(GemType gemType = GemType.None, PZGameBlock.BlockColorMatchType matchType = PZGameBlock.BlockColorMatchType.MatchAll, bool ignoreDestroyed = true, int ownerPlayerIndex = -1)
	{
		int count = 0;
		foreach (PZGameGridCell cell in GetGridCells())
		{
			PZGameBlock block = cell.block;
			if (block != null && (!ignoreDestroyed || !block.isBeingDestroyed) &&
				(gemType == GemType.None || PZGameBlock.DoBlockColorsMatch(block.gemType, gemType, matchType)) &&
				(ownerPlayerIndex < 0 || block.ownerPlayerIndex == ownerPlayerIndex))
			{
				++count;
			}
		}
		return count;
	}

	public List<PZGameBlock> GetModifiedGems(GemModifier modifier, int ownerPlayerIndex = -1)
	{
		List<PZGameBlock> list = new List<PZGameBlock>();
		foreach (PZGameGridCell cell in GetGridCells())
		{
			PZGameBlock block = cell.block;
			if (block != null && !block.isBeingDestroyed &&
				(modifier == GemModifier.None ? block.gemModifier != GemModifier.None : block.gemModifier == modifier) &&
				(ownerPlayerIndex < 0 || block.ownerPlayerIndex < 0 || block.ownerPlayerIndex == ownerPlayerIndex))
			{
				list.Add(block);
			}
		}
		return list;
	}

	public int GetModifiedGemCount(GemModifier modifier, int ownerPlayerIndex = -1)
	{
		return GetModifiedGems(modifier, ownerPlayerIndex).Count;
	}

	public bool SetGemModifier(int owner, PZGameGridCell cell, GemModifier modifier, object param1, object param2, AbilityState abilityState)
	{
		if (cell == null || cell.block == null || !cell.block.CanReceiveGemModifier(modifier))
		{
			return false;
		}
		cell.block.SetGemModifier(modifier, param1, param2, abilityState, owner);
		return true;
	}

	#endregion

	#region Matches

	/* Function Overview:
	 *		Every line of three or more gems of one colour on the board, rows first, then columns.
	 *	A multi-colour gem joins the line of any colour.
	 */
	public List<GemMatch> FindMatches()
	{
		List<GemMatch> found = new List<GemMatch>();
		FindLines(found, true);
		FindLines(found, false);
		return found;
	}

	void FindLines(List<GemMatch> found, bool horizontal)
	{
		if (cells == null)
		{
			return;
		}
		int lines = horizontal ? gridHeight : gridWidth;
		int length = horizontal ? gridWidth : gridHeight;
		for (int line = 0; line < lines; ++line)
		{
			int start = 0;
			while (start < length)
			{
				PZGameBlock first = LineBlock(horizontal, line, start);
				if (first == null || first.isBeingDestroyed || first.gemType == GemType.None)
				{
					++start;
					continue;
				}
				int colours = (int)first.gemType;
				int end = start + 1;
				while (end < length)
				{
					PZGameBlock next = LineBlock(horizontal, line, end);
					if (next == null || next.isBeingDestroyed || (colours & (int)next.gemType) == 0)
					{
						break;
					}
					colours &= (int)next.gemType;
					++end;
				}
				if (end - start >= PZGame.STANDARD_MATCH_COUNT)
				{
					GemMatch match = new GemMatch();
					for (int i = start; i < end; ++i)
					{
						match.Add(horizontal ? cells[i, line] : cells[line, i]);
					}
					found.Add(match);
					start = end;
				}
				else
				{
					++start;
				}
			}
		}
	}

	PZGameBlock LineBlock(bool horizontal, int line, int index)
	{
		return horizontal ? cells[index, line].block : cells[line, index].block;
	}

	public bool AreThereAnyMatches()
	{
		return FindMatches().Count > 0;
	}

	/* Function Overview:
	 *		Swaps the blocks of two cells in the data only, without moving them.
	 */
	public void SwapBlocks(int col1, int row1, int col2, int row2)
	{
		SwapBlocks(GetGridCell(col1, row1), GetGridCell(col2, row2), false);
	}

	public void SwapBlocks(PZGameGridCell cell1, PZGameGridCell cell2, bool move)
	{
		if (cell1 == null || cell2 == null)
		{
			return;
		}
		PZGameBlock block1 = cell1.block;
		PZGameBlock block2 = cell2.block;
		cell1.block = block2;
		cell2.block = block1;
		if (move)
		{
			MoveBlockTo(block2, cell1, PZGame.Instance.SWAP_GEM_SPEED);
			MoveBlockTo(block1, cell2, PZGame.Instance.SWAP_GEM_SPEED);
		}
	}

	public void OnSwapBlocks(PZGameGridCell cell1, PZGameGridCell cell2)
	{
		possibleMatchList.Clear();
	}

	/* Function Overview:
	 *		Tries every swap of neighbours and keeps those that make a line, each as the list of
	 *	lines it makes, best first.
	 */
	List<List<GemMatch>> FindPotentialMatches(int minCount, int lookaheadLevel, bool pinned, bool inSubmission, PlayerState player, List<PZGameBlock> ignoredBlocks)
	{
		List<List<GemMatch>> list = new List<List<GemMatch>>();
		if (cells == null)
		{
			return list;
		}
		for (int col = 0; col < gridWidth; ++col)
		{
			for (int row = 0; row < gridHeight; ++row)
			{
				TrySwap(list, cells[col, row], GetGridCell(col + 1, row), minCount, lookaheadLevel, pinned, inSubmission, player, ignoredBlocks);
				TrySwap(list, cells[col, row], GetGridCell(col, row + 1), minCount, lookaheadLevel, pinned, inSubmission, player, ignoredBlocks);
			}
		}
		list.Sort((a, b) => b[0].CachedAIPriority.CompareTo(a[0].CachedAIPriority));
		return list;
	}

	void TrySwap(List<List<GemMatch>> list, PZGameGridCell cell1, PZGameGridCell cell2, int minCount, int lookaheadLevel, bool pinned, bool inSubmission, PlayerState player, List<PZGameBlock> ignoredBlocks)
	{
		if (cell1 == null || cell2 == null || !cell1.CanBeSwapped() || !cell2.CanBeSwapped())
		{
			return;
		}
		SwapBlocks(cell1, cell2, false);
		List<GemMatch> made = FindMatches().FindAll(m => m.matches.Count >= minCount && (m.Contains(cell1) || m.Contains(cell2)));
		SwapBlocks(cell1, cell2, false);
		if (made.Count == 0)
		{
			return;
		}
		foreach (GemMatch match in made)
		{
			match.isPotentialMatch = true;
			match.SwappedGridCells[0] = cell1;
			match.SwappedGridCells[1] = cell2;
			match.SwappedGems.Add(cell1.block);
			match.SwappedGems.Add(cell2.block);
			match.destroyedGems.AddRange(match.gems);
			match.CacheAIPriority(false, lookaheadLevel, pinned, inSubmission, ignoredBlocks, null, player);
		}
		made.Sort((a, b) => b.CachedAIPriority.CompareTo(a.CachedAIPriority));
		list.Add(made);
	}

	public List<List<GemMatch>> GetPossibleMatchList()
	{
		return possibleMatchList;
	}

	public void SetPossibleMatchList(List<List<GemMatch>> list)
	{
		possibleMatchList = list ?? new List<List<GemMatch>>();
	}

	public void FillListWithMatches(List<GemMatch> gemMatches, int minCount, bool forOpponent, int lookaheadLevel)
	{
		foreach (List<GemMatch> made in FindPotentialMatches(minCount, lookaheadLevel, false, false, null, null))
		{
			gemMatches.AddRange(made);
		}
		gemMatches.Sort((a, b) => b.CachedAIPriority.CompareTo(a.CachedAIPriority));
	}

	public bool AreThereAnyPotentialMatches(bool dontCreateMatches = false)
	{
		possibleMatchList = FindPotentialMatches(PZGame.STANDARD_MATCH_COUNT, 0, false, false, null, null);
		return possibleMatchList.Count > 0;
	}

	/* Function Overview:
	 *		Finds the possible moves; with ensurePotentialMatch a board without one is shuffled
	 *	until it has one. The callback is called at the end.
	 */
	public IEnumerator AreThereAnyPotentialMatchesCoroutine(bool dontCreateMatches, bool ensurePotentialMatch, bool showStamp, Action callback, int lookaheadLevel = 0, bool pinned = false, bool inSubmission = false, int minCount = PZGame.STANDARD_MATCH_COUNT, PlayerState player = null, List<PZGameBlock> ignoredBlocks = null)
	{
		possibleMatchList = FindPotentialMatches(minCount, lookaheadLevel, pinned, inSubmission, player, ignoredBlocks);
		if (possibleMatchList.Count == 0 && ensurePotentialMatch)
		{
			RandomizeBlocks();
			possibleMatchList = FindPotentialMatches(minCount, lookaheadLevel, pinned, inSubmission, player, ignoredBlocks);
		}
		yield return null;
		if (callback != null)
		{
			callback();
		}
	}

	#endregion

	#region Shuffling

	/* Function Overview:
	 *		Deals the colours of the blocks of the area out again until the area has no ready line
	 *	(with dontCreateMatches) and the board has a move (with ensurePotentialMatch). The whole
	 *	board is the area when no area is given.
	 */
	public void RandomizeBlocks(int areaStartColumn = -1, int areaStartRow = -1, int areaWidth = -1, int areaHeight = -1, bool dontCreateMatches = true, bool ensurePotentialMatch = true)
	{
		if (cells == null)
		{
			return;
		}
		List<PZGameBlock> area = new List<PZGameBlock>();
		int c0 = areaStartColumn < 0 ? 0 : areaStartColumn;
		int r0 = areaStartRow < 0 ? 0 : areaStartRow;
		int c1 = areaWidth < 0 ? gridWidth : Mathf.Min(gridWidth, c0 + areaWidth);
		int r1 = areaHeight < 0 ? gridHeight : Mathf.Min(gridHeight, r0 + areaHeight);
		for (int col = c0; col < c1; ++col)
		{
			for (int row = r0; row < r1; ++row)
			{
				if (cells[col, row].block != null)
				{
					area.Add(cells[col, row].block);
				}
			}
		}
		List<GemType> colours = area.ConvertAll(b => b.gemType);
		for (int attempt = 0; attempt < 100; ++attempt)
		{
			for (int i = colours.Count - 1; i > 0; --i)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				GemType t = colours[i];
				colours[i] = colours[j];
				colours[j] = t;
			}
			for (int i = 0; i < area.Count; ++i)
			{
				area[i].gemType = colours[i];
			}
			bool good = (!dontCreateMatches || !AreThereAnyMatches()) && (!ensurePotentialMatch || AreThereAnyPotentialMatches());
			if (good)
			{
				break;
			}
			// a board that keeps failing gets new colours
			if (attempt % 10 == 9)
			{
				for (int i = 0; i < colours.Count; ++i)
				{
					GemData gemData = ChooseRandomGemData(false, false, false, null);
					colours[i] = gemData != null ? gemData.BlockColor : colours[i];
				}
			}
		}
		foreach (PZGameBlock block in area)
		{
			block.ChangeGemType(block.gemType);
		}
	}

	public void Shuffle(Action doneCallback, int areaStartColumn = -1, int areaStartRow = -1, int areaWidth = -1, int areaHeight = -1, bool dontCreateMatches = true, bool ensurePotentialMatch = true, AbilityState showStampAbility = null)
	{
		StartCoroutine(ShuffleCoroutine(doneCallback, areaStartColumn, areaStartRow, areaWidth, areaHeight, dontCreateMatches, ensurePotentialMatch, showStampAbility));
	}

	public IEnumerator ShuffleCoroutine(Action doneCallback, int areaStartColumn = -1, int areaStartRow = -1, int areaWidth = -1, int areaHeight = -1, bool dontCreateMatches = true, bool ensurePotentialMatch = true, AbilityState showStampAbility = null)
	{
		flippingGems = true;
		RandomizeBlocks(areaStartColumn, areaStartRow, areaWidth, areaHeight, dontCreateMatches, ensurePotentialMatch);
		yield return new WaitForSeconds(0.3f);
		flippingGems = false;
		if (doneCallback != null)
		{
			doneCallback();
		}
	}

	public void Reshuffle(bool ensurePotentialMatch, Action doneCallback)
	{
		Shuffle(doneCallback, -1, -1, -1, -1, true, ensurePotentialMatch, null);
	}

	public bool IsFlippingGems()
	{
		return flippingGems;
	}

	public SavedBlockInfo[] SaveBlocks()
	{
		List<SavedBlockInfo> saved = new List<SavedBlockInfo>();
		foreach (PZGameGridCell cell in GetGridCells())
		{
			saved.Add(cell.block != null ? cell.block.SaveBlock() : null);
		}
		return saved.ToArray();
	}

	public void RestoreBlocks(SavedBlockInfo[] saved)
	{
		List<PZGameGridCell> all = GetGridCells();
		for (int i = 0; saved != null && i < saved.Length && i < all.Count; ++i)
		{
			if (saved[i] != null && saved[i].block != null)
			{
				all[i].block = saved[i].block;
				saved[i].block.gridCell = all[i];
				saved[i].block.RestoreBlock(saved[i]);
			}
		}
	}

	#endregion

	#region Turns and forced moves

	public void OnBeginTurn()
	{
		possibleMatchList.Clear();
	}

	public void OnEndTurn()
	{
		foreach (PZGameGridCell cell in GetGridCells())
		{
			if (cell.block != null)
			{
				cell.block.directionalGemTriggered = false;
			}
		}
	}

	public void EndDrag()
	{
		foreach (PZGameGridCell cell in GetGridCells())
		{
			cell.SetHeld(false);
		}
	}

	public bool IsForcingMove()
	{
		return forcedPlayGridCell1 != null;
	}

	public void CancelForcedMove()
	{
		forcedPlayGridCell1 = null;
		forcedPlayGridCell2 = null;
		forcedPotentialMatch = null;
	}

	#endregion

	#region Turn-start gems

	// True while a countdown or random-colour gem acts, until WPGame has taken its damage.
	public bool isProcessingGems;

	/* Function Overview:
	 *		Adds the amount to the counters of the countdown gems of the players affected, as seen
	 *	from the side whose turn it is.
	 */
	public void AddToCountdownGems(GemModifierData.AffectedPlayer affectedPlayer, int amount, bool animate = true)
	{
		int current = WPGame.Instance.CurrentTeam.IntValue;
		foreach (PZGameBlock block in GetModifiedGems(GemModifier.Countdown))
		{
			bool owner = block.ownerPlayerIndex == current;
			if (affectedPlayer == GemModifierData.AffectedPlayer.Both || affectedPlayer == GemModifierData.AffectedPlayer.Custom ||
				(affectedPlayer == GemModifierData.AffectedPlayer.Owner) == owner)
			{
				block.Counter = Mathf.Max(0, block.Counter + amount);
			}
		}
	}

	/* Function Overview:
	 *		The next countdown gem that has run out hits its owner's target with its strength and
	 *	breaks; false when none is left.
	 */
	public bool ProcessNextCountdownGem()
	{
		PZGameBlock block = GetModifiedGems(GemModifier.Countdown).Find(b => b.Counter <= 0);
		if (block == null)
		{
			return false;
		}
		WPGame game = WPGame.Instance;
		PlayerState owner = game.Players[block.ownerPlayerIndex < 0 ? game.CurrentTeam.IntValue : block.ownerPlayerIndex];
		game.ApplyDamage(owner, game.GetCurrentTarget(owner), Mathf.Max(1, (int)block.GetInterpolatedParamsValue()), true, true);
		block.DestroyBlock(null, -1, null, PZGameBlock.DestroyType.Ability, false);
		DropBlocks(false, false, false, true);
		isProcessingGems = true;
		return true;
	}

	/* Function Overview:
	 *		Each random-colour gem takes a new colour; false when the board has none.
	 */
	public bool ProcessRandomColorGems()
	{
		List<PZGameBlock> gems = GetModifiedGems(GemModifier.RandomColor);
		foreach (PZGameBlock block in gems)
		{
			GemData gemData = ChooseRandomGemData(false, false, false, new GemType[] { block.gemType });
			if (gemData != null)
			{
				block.ChangeGemType(gemData.BlockColor);
			}
		}
		isProcessingGems = gems.Count > 0;
		return isProcessingGems;
	}

	/* Function Overview:
	 *		Puts the cells of the match as they are after the swap of the two cells given: each
	 *	place of one cell now names the other.
	 */
	public static void SwapGridCells(GemMatch match, int col1, int row1, int col2, int row2)
	{
		PZGameGridCell cell1 = Instance.GetGridCell(col1, row1);
		PZGameGridCell cell2 = Instance.GetGridCell(col2, row2);
		for (int i = 0; i < match.matches.Count; ++i)
		{
			match.matches[i] = match.matches[i] == cell1 ? cell2 : (match.matches[i] == cell2 ? cell1 : match.matches[i]);
		}
		for (int i = 0; i < match.SwappedGridCells.Length; ++i)
		{
			match.SwappedGridCells[i] = match.SwappedGridCells[i] == cell1 ? cell2 : (match.SwappedGridCells[i] == cell2 ? cell1 : match.SwappedGridCells[i]);
		}
	}

	#endregion

	#region Abilities on the board

	/* Function Overview:
	 *		The cells whose blocks pass the test, drawn at random (count < 0: all of them). Blocks
	 *	that are being destroyed or are about to change are left out. Cells queued by the tutorial
	 *	are drawn first when they pass the test.
	 */
	List<PZGameGridCell> PickRandomGridCells(int count, Predicate<PZGameBlock> test)
	{
		List<PZGameGridCell> candidates = GetGridCells().FindAll(gc => gc.block != null && !gc.block.isBeingDestroyed &&
			!gc.block.willChangeOrBeDestroyed && test(gc.block));
		List<PZGameGridCell> picked = new List<PZGameGridCell>();
		while (candidates.Count > 0 && (count < 0 || picked.Count < count))
		{
			PZGameGridCell gc = null;
			while (gc == null && forcePickedGridCells.Count > 0)
			{
				gc = candidates.Contains(forcePickedGridCells[0]) ? forcePickedGridCells[0] : null;
				forcePickedGridCells.RemoveAt(0);
			}
			if (gc == null)
			{
				gc = candidates[LORNETIARandom.GetRandomIndex(candidates.Count)];
			}
			candidates.Remove(gc);
			picked.Add(gc);
		}
		return picked;
	}

	// The cells of the area that hold a block, row by row; parts outside the board are left out.
	List<PZGameGridCell> GetAreaGridCells(int startColumn, int startRow, int width, int height)
	{
		List<PZGameGridCell> list = new List<PZGameGridCell>();
		for (int row = startRow; row < startRow + height; ++row)
		{
			for (int col = startColumn; col < startColumn + width; ++col)
			{
				PZGameGridCell gc = GetGridCell(col, row);
				if (gc != null && gc.block != null && !gc.block.isBeingDestroyed)
				{
					list.Add(gc);
				}
			}
		}
		return list;
	}

	/* Function Overview:
	 *		Stamps the cells (unless instant), then hands each cell that still holds a block to the
	 *	action, taking its stamp off first. With dropBlocks the board then drops and refills as
	 *	after a match, which ends the ability's move; the callback is called at the end.
	 */
	void ActOnGridCells(AbilityState abilityState, List<PZGameGridCell> gridCells, bool showStamp, bool instant, bool dropBlocks, Action<PZGameGridCell> action, Action doneCallback = null)
	{
		if (instant)
		{
			ApplyToGridCells(gridCells, action);
			FinishAbility(dropBlocks, doneCallback);
		}
		else
		{
			StartCoroutine(ActOnGridCellsCoroutine(abilityState, gridCells, showStamp, dropBlocks, action, doneCallback));
		}
	}

	IEnumerator ActOnGridCellsCoroutine(AbilityState abilityState, List<PZGameGridCell> gridCells, bool showStamp, bool dropBlocks, Action<PZGameGridCell> action, Action doneCallback)
	{
		BattleHudAbilityEffectsController effects = BattleHudAbilityEffectsController.Instance;
		if (showStamp && gridCells.Count > 0)
		{
			yield return effects.StartCoroutine(effects.StampEffectSequenceCo(abilityState, gridCells, false));
		}
		ApplyToGridCells(gridCells, action);
		FinishAbility(dropBlocks, doneCallback);
	}

	void ApplyToGridCells(List<PZGameGridCell> gridCells, Action<PZGameGridCell> action)
	{
		foreach (PZGameGridCell gc in gridCells)
		{
			if (gc != null && gc.block != null && !gc.block.isBeingDestroyed)
			{
				BattleHudAbilityEffectsController.Instance.DestroyStampsOnBoard(gc.block);
				action(gc);
			}
		}
	}

	void FinishAbility(bool dropBlocks, Action doneCallback)
	{
		if (dropBlocks)
		{
			PZGame.Instance.WaitAndDropBlocks();
		}
		if (doneCallback != null)
		{
			doneCallback();
		}
	}

	bool ShouldChangeGameState(ScriptTriggerType triggerType)
	{
		return LORNETIA.Ability.TriggerScript.AbilityTriggerScript.ShouldChangeGameState(triggerType);
	}

	#endregion

	#region Modifying gems

	// A block can take the owner's modifier when it accepts it and does not carry it for the owner yet.
	static bool CanModify(PZGameBlock block, GemModifier modifier, int owner)
	{
		return block.CanReceiveGemModifier(modifier) && !block.willChangeOrBeDestroyed &&
			(block.gemModifier != modifier || block.GetGemModifier(owner) == GemModifier.None);
	}

	/* Function Overview:
	 *		Puts the owner's modifier on the blocks of the cells; a cell that refuses it shows the
	 *	ability effect instead. A modifier that the owner's side may not see gets no stamp or effect.
	 */
	void ModifyGridCells(int owner, List<PZGameGridCell> gridCells, GemModifier modifier, object param1, object param2, AbilityState abilityState, bool instant = false, bool dropBlocks = true, Action doneCallback = null)
	{
		bool visible = GemModifierDataManager.IsGemModifierVisible(modifier, owner);
		ActOnGridCells(abilityState, gridCells, visible, instant, dropBlocks, gc =>
		{
			if (!SetGemModifier(owner, gc, modifier, param1, param2, abilityState) && visible)
			{
				BattleHudVFXController.Instance.InstantiateGemMatchFX(gc, PZGameBlock.DestroyType.Ability);
			}
		}, doneCallback);
	}

	/* Function Overview:
	 *		Puts the modifier on count random blocks (count < 0: every block that can take it), only
	 *	of gemType when it is not None and never of excludedGemType. With instant (a passive acting
	 *	in the middle of a match) it acts at once without stamps, and with keepPuzzleState the board
	 *	is not set to drop afterwards.
	 */
	public void ModifyRandomGems(int owner, int count, GemModifier modifier, object param1, object param2, AbilityState abilityState, bool instant, GemType gemType, GemType excludedGemType, bool keepPuzzleState = false, Action doneCallback = null)
	{
		List<PZGameGridCell> gridCells = PickRandomGridCells(count, b => CanModify(b, modifier, owner) &&
			(gemType == GemType.None || b.gemType == gemType) && (excludedGemType == GemType.None || b.gemType != excludedGemType));
		ModifyGridCells(owner, gridCells, modifier, param1, param2, abilityState, instant, !keepPuzzleState, doneCallback);
	}

	/* Function Overview:
	 *		Turns count random blocks that carry fromGemModifier (any block when it is None) into
	 *	blocks with the new modifier.
	 */
	public void ModifyRandomGems(int owner, int count, GemModifier modifier, object param1, object param2, AbilityState abilityState, GemModifier fromGemModifier)
	{
		List<PZGameGridCell> gridCells = PickRandomGridCells(count, b => CanModify(b, modifier, owner) &&
			(fromGemModifier == GemModifier.None || b.gemModifier == fromGemModifier));
		ModifyGridCells(owner, gridCells, modifier, param1, param2, abilityState);
	}

	public void ModifyAllGemsOfColor(int owner, GemType gemType, GemModifier modifier, object param1, object param2, AbilityState abilityState)
	{
		ModifyGridCells(owner, GetGridCells().FindAll(gc => gc.block != null && !gc.block.isBeingDestroyed &&
			gc.block.gemType == gemType && CanModify(gc.block, modifier, owner)), modifier, param1, param2, abilityState);
	}

	public void ModifyAllGemsByModifier(int owner, GemModifier fromGemModifier, GemModifier toGemModifier, object param1, object param2, AbilityState abilityState)
	{
		ModifyGridCells(owner, GetGridCells().FindAll(gc => gc.block != null && !gc.block.isBeingDestroyed &&
			gc.block.gemModifier == fromGemModifier && CanModify(gc.block, toGemModifier, owner)), toGemModifier, param1, param2, abilityState);
	}

	public void ModifyGemsInRow(int owner, int row, GemModifier modifier, object param1, object param2, AbilityState abilityState)
	{
		ModifyGemsInArea(owner, 0, row, gridWidth, 1, modifier, param1, param2, abilityState);
	}

	public void ModifyGemsInColumn(int owner, int column, GemModifier modifier, object param1, object param2, AbilityState abilityState)
	{
		ModifyGemsInArea(owner, column, 0, 1, gridHeight, modifier, param1, param2, abilityState);
	}

	/* Function Overview:
	 *		The rowCount rows from startRow down; rows above the board are left out.
	 */
	public void ModifyGemsInRows(int owner, int startRow, int rowCount, GemModifier modifier, object param1, object param2, AbilityState abilityState)
	{
		ModifyGemsInArea(owner, 0, startRow, gridWidth, rowCount, modifier, param1, param2, abilityState);
	}

	void ModifyGemsInArea(int owner, int startColumn, int startRow, int width, int height, GemModifier modifier, object param1, object param2, AbilityState abilityState)
	{
		List<PZGameGridCell> gridCells = GetAreaGridCells(startColumn, startRow, width, height).FindAll(gc => CanModify(gc.block, modifier, owner));
		ModifyGridCells(owner, gridCells, modifier, param1, param2, abilityState);
	}

	/* Function Overview:
	 *		Changes the strength of the gems with the modifier that belong to the player (every
	 *	player's when the index is negative) by the amount; it does not go below zero.
	 */
	public void AddToGemCounter(int playerIndex, GemModifier modifier, int amount, bool animate)
	{
		foreach (PZGameBlock block in GetModifiedGems(modifier))
		{
			if (playerIndex < 0 || block.ownerPlayerIndex == playerIndex)
			{
				SavedBlockInfo info = block.SaveBlock();
				info.interpolatedParamsValue = Mathf.Max(0f, info.interpolatedParamsValue + amount);
				block.RestoreBlock(info);
				if (animate)
				{
					BattleHudVFXController.Instance.InstantiateGemMatchFX(block.gridCell, PZGameBlock.DestroyType.Ability);
				}
			}
		}
	}

	#endregion

	#region Destroying, recolouring and stealing gems

	/* Function Overview:
	 *		Destroys the blocks of the cells for the ability, each as a match of its own whose
	 *	damage and healing go into one group for the ability's owner.
	 */
	void DestroyGridCells(AbilityState abilityState, List<PZGameGridCell> gridCells, string name, bool changeGameState)
	{
		CalculatedDamageAndHealingGroups damageGroup = new CalculatedDamageAndHealingGroups(CalculatedNumberType.AbilityGems + "_" + name);
		ActOnGridCells(abilityState, gridCells, true, false, changeGameState, gc =>
		{
			WPGame.Instance.MatchList.Clear();
			GemMatch gemMatch = new GemMatch();
			gemMatch.Add(gc);
			WPGame.Instance.MatchList.Add(gemMatch);
			BattleHudVFXController.Instance.TriggerMatchEffect(gemMatch, false, PZGameBlock.DestroyType.Ability);
			PZGame.Instance.DestroyBlock(gc.block, gemMatch, damageGroup, null, PZGameBlock.DestroyType.Ability, 0f, PZGame.Instance.DESTROY_BLOCK_DELAY, false);
		}, changeGameState ? null : (Action)(() => StartCoroutine(RefillAfterDestroyCoroutine())));
	}

	// Without a change of game state (traps, countdowns) the holes are filled here.
	IEnumerator RefillAfterDestroyCoroutine()
	{
		while (!PZGame.Instance.IsDoneDestroyingBlocks())
		{
			yield return null;
		}
		DropBlocks(false, false, false, true);
	}

	public void DestroyGemsInRows(AbilityState abilityState, int[] rows)
	{
		List<PZGameGridCell> gridCells = new List<PZGameGridCell>();
		foreach (int row in rows)
		{
			gridCells.AddRange(GetAreaGridCells(0, row, gridWidth, 1));
		}
		DestroyGridCells(abilityState, gridCells, "DestroyGemsInRows", true);
	}

	public void DestroyGemsInColumns(AbilityState abilityState, int[] columns)
	{
		List<PZGameGridCell> gridCells = new List<PZGameGridCell>();
		foreach (int column in columns)
		{
			gridCells.AddRange(GetAreaGridCells(column, 0, 1, gridHeight));
		}
		DestroyGridCells(abilityState, gridCells, "DestroyGemsInColumns", true);
	}

	public void DestroyRandomGems(AbilityState abilityState, int count, ScriptTriggerType triggerType, GemType gemType = GemType.None)
	{
		List<PZGameGridCell> gridCells = PickRandomGridCells(count, b => gemType == GemType.None || b.gemType == gemType);
		DestroyGridCells(abilityState, gridCells, "DestroyRandomGems", ShouldChangeGameState(triggerType));
	}

	/* Function Overview:
	 *		Destroys count random blocks that carry the modifier (any modifier when it is None).
	 */
	public void DestroyModifiedGems(AbilityState abilityState, int count, GemModifier modifier, ScriptTriggerType triggerType)
	{
		List<PZGameGridCell> gridCells = PickRandomGridCells(count, b => b.gemModifier != GemModifier.None &&
			(modifier == GemModifier.None || b.gemModifier == modifier));
		DestroyGridCells(abilityState, gridCells, "DestroyModifiedGems", ShouldChangeGameState(triggerType));
	}

	/* Function Overview:
	 *		Destroys a width by height block of gems at a random place where it fits on the board.
	 */
	public void DestroyRandomArea(AbilityState abilityState, int width, int height, ScriptTriggerType triggerType)
	{
		int col = LORNETIARandom.GetRandomIndex(gridWidth - width + 1);
		int row = LORNETIARandom.GetRandomIndex(gridHeight - height + 1);
		List<PZGameGridCell> gridCells = GetAreaGridCells(col, row, width, height).FindAll(gc => !gc.block.willChangeOrBeDestroyed);
		DestroyGridCells(abilityState, gridCells, "DestroyRandomArea", ShouldChangeGameState(triggerType));
	}

	void RecolourGridCells(AbilityState abilityState, List<PZGameGridCell> gridCells, GemType toGemType, bool changeGameState)
	{
		ActOnGridCells(abilityState, gridCells, true, false, changeGameState, gc =>
		{
			gc.block.ChangeGemType(toGemType);
			BattleHudVFXController.Instance.InstantiateGemMatchFX(gc, PZGameBlock.DestroyType.Ability);
		});
	}

	public void SwapGemColor(AbilityState abilityState, GemType fromGemType, GemType toGemType, ScriptTriggerType triggerType)
	{
		List<PZGameGridCell> gridCells = GetGridCells().FindAll(gc => gc.block != null && !gc.block.isBeingDestroyed &&
			gc.block.gemType == fromGemType && gc.block.gemType != toGemType);
		RecolourGridCells(abilityState, gridCells, toGemType, ShouldChangeGameState(triggerType));
	}

	/* Function Overview:
	 *		Gives count blocks that carry the modifier (every one when count < 0) the new colour.
	 */
	public void SwapModifiedGemColor(AbilityState abilityState, GemModifier modifier, GemType toGemType, int count)
	{
		List<PZGameGridCell> gridCells = PickRandomGridCells(count, b => b.gemModifier == modifier && b.gemType != toGemType);
		RecolourGridCells(abilityState, gridCells, toGemType, true);
	}

	/* Function Overview:
	 *		Gives count random blocks (only of fromGemType when it is not None) the new colour.
	 */
	public void SwapRandomGems(AbilityState abilityState, int count, GemType toGemType, ScriptTriggerType triggerType, GemType fromGemType)
	{
		List<PZGameGridCell> gridCells = PickRandomGridCells(count, b => b.gemType != toGemType &&
			(fromGemType == GemType.None || b.gemType == fromGemType));
		RecolourGridCells(abilityState, gridCells, toGemType, ShouldChangeGameState(triggerType));
	}

	/* Function Overview:
	 *		The owner takes count random modified gems that belong to another player (every one when
	 *	count < 0), of the colour or modifier given (None: any).
	 */
	public void StealRandomGems(int owner, int count, GemType gemType, ScriptTriggerType triggerType)
	{
		StealRandomGems(owner, count, gemType, GemModifier.None, triggerType);
	}

	public void StealRandomGems(int owner, int count, GemModifier modifier, ScriptTriggerType triggerType)
	{
		StealRandomGems(owner, count, GemType.None, modifier, triggerType);
	}

	void StealRandomGems(int owner, int count, GemType gemType, GemModifier modifier, ScriptTriggerType triggerType)
	{
		List<PZGameGridCell> gridCells = PickRandomGridCells(count, b => b.HasOwnership() && b.ownerPlayerIndex != owner &&
			b.gemModifier != GemModifier.None && (gemType == GemType.None || b.gemType == gemType) &&
			(modifier == GemModifier.None || b.gemModifier == modifier));
		AbilityState abilityState = WPGame.Instance.currentAbilityState;
		ActOnGridCells(abilityState, gridCells, true, false, ShouldChangeGameState(triggerType), gc =>
		{
			gc.block.SetGemOwner(owner);
			BattleHudVFXController.Instance.InstantiateGemMatchFX(gc, PZGameBlock.DestroyType.Ability);
		});
	}

	#endregion

	#region Tutorial

	// A colour that the new gems take after the moves of a player until a condition holds.
	class ForcedGemsAfterMove
	{
		public GemType gemType;
		public Func<object, bool> untilCondition;
		public object conditionParam;
		public int playerIndex;
	}

	List<ForcedGemsAfterMove> forcedGemsAfterMoveList = new List<ForcedGemsAfterMove>();
	List<PZGameGridCell> forcePickedGridCells = new List<PZGameGridCell>();

	public List<PZGameGridCell> TutorialHighlightedGridCells { get; private set; } = new List<PZGameGridCell>();
	public bool IsUserActiveTurnColor { get; private set; }

	/* Function Overview:
	 *		From now on the gems that fall in after a move of the player (any player when the index
	 *	is negative) are of the colour, until the condition called with its parameter holds (for
	 *	ever when there is none). GemType.None ends all forcing.
	 */
	public void ForceSpawnGemType(GemType gemType, Func<object, bool> untilCondition, object conditionParam, int playerIndex)
	{
		if (gemType == GemType.None)
		{
			ClearForcedGemsAfterMoveList();
			return;
		}
		ForcedGemsAfterMove forced = new ForcedGemsAfterMove();
		forced.gemType = gemType;
		forced.untilCondition = untilCondition;
		forced.conditionParam = conditionParam;
		forced.playerIndex = playerIndex;
		forcedGemsAfterMoveList.Add(forced);
	}

	// The colour forced on a new gem now, or None; forcing whose condition holds is dropped.
	GemType GetForcedSpawnGemType()
	{
		forcedGemsAfterMoveList.RemoveAll(f => f.untilCondition != null && f.untilCondition(f.conditionParam));
		int current = WPGame.HasInstance ? WPGame.Instance.CurrentTeam.IntValue : 0;
		ForcedGemsAfterMove forced = forcedGemsAfterMoveList.Find(f => f.playerIndex < 0 || f.playerIndex == current);
		return forced != null ? forced.gemType : GemType.None;
	}

	public void ClearForcedGemsAfterMoveList()
	{
		forcedGemsAfterMoveList.Clear();
	}

	/* Function Overview:
	 *		The next random pick of an ability takes this cell (in the order queued).
	 */
	public void QueueForcePickGridCell(int col, int row)
	{
		PZGameGridCell gc = GetGridCell(col, row);
		if (gc != null)
		{
			forcePickedGridCells.Add(gc);
		}
	}

	public void ClearForcePickedGridCells()
	{
		forcePickedGridCells.Clear();
	}

	public void HighlightTutorialGridCells(bool highlight, List<PZGameGridCell> gridCells)
	{
		TutorialHighlightedGridCells = highlight && gridCells != null ? new List<PZGameGridCell>(gridCells) : new List<PZGameGridCell>();
	}

	/* Function Overview:
	 *		Only the swap of the two cells is allowed until it is played (from the second cell when
	 *	inverted); the tutorial hand shows it.
	 */
	public void ForcePlayMove(int x1, int y1, int x2, int y2, bool invert)
	{
		PZGameGridCell cell1 = GetGridCell(x1, y1);
		PZGameGridCell cell2 = GetGridCell(x2, y2);
		if (cell1 == null || cell2 == null)
		{
			return;
		}
		forcedPlayGridCell1 = invert ? cell2 : cell1;
		forcedPlayGridCell2 = invert ? cell1 : cell2;
		SwapBlocks(cell1, cell2, false);
		forcedPotentialMatch = FindMatches().Find(m => m.Contains(cell1) || m.Contains(cell2)) ?? new GemMatch(true);
		SwapBlocks(cell1, cell2, false);
		forcedPotentialMatch.SwappedGridCells[0] = forcedPlayGridCell1;
		forcedPotentialMatch.SwappedGridCells[1] = forcedPlayGridCell2;
		TutorialController.Instance.ShowChevron(new List<PZGameGridCell> { forcedPlayGridCell1, forcedPlayGridCell2 }, onlyAllowTappingOnFirstGridCell);
	}

	/* Function Overview:
	 *		The pinned wrestler kicks out: the pin meter goes back to the middle.
	 */
	public void ForceBreakPin()
	{
		if (PinMeter.Instance != null)
		{
			PinMeter.Instance.Center(true);
		}
	}

	/* Function Overview:
	 *		The board shows whether it is the user's turn (lit) or the opponent's (frozen).
	 */
	public void UpdateUserActiveTurnColor(bool active)
	{
		IsUserActiveTurnColor = active;
	}

	#endregion
}
