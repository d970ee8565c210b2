/*
 * Implements ability triggers on a gem-matching board, covering both AI scoring and execution.
 * Subclasses supply Trigger and CalcPriority, and the static helpers here do the shared work. The
 * priority helpers walk every grid cell and try a candidate change on a block: they save the
 * block, change it, score it through GemMatch and restore it. They then sum or average those
 * scores. For execution, SelectGridCell sends selection either to the CPU AI or to human input.
 * Each *_SelectGridCellCallback filters the chosen cell and passes it to GridCellSelected, and a
 * *_ConfirmedCallback starts a coroutine that applies the effect to the copied selection and then
 * calls WaitAndDropBlocks. The protected static gem and area fields carry an ability's settings
 * into these parameterless static callbacks, so they must be set before selection starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

namespace LORNETIA.Ability.TriggerScript
{
  /// <summary>
  /// Every field below is static, so all trigger script instances share one set of gem and area
  /// settings; only one choose-style ability can be configured at a time.
  /// </summary>
  public abstract class AbilityTriggerScript
  {
    /// <summary>
    /// Priority bands: PIN_PRIORITY is the largest, SUBMISSION_PRIORITY is in the middle and
    /// BASE_PRIORITY is the smallest, each a multiple of ten million.
    /// </summary>
    public const int BASE_PRIORITY = 10000000;

    public const int PIN_PRIORITY = 30000000;

    public const int SUBMISSION_PRIORITY = 20000000;

    protected static int gemCount;

    /// <summary>
    /// Modifier applied by every Modify confirmed coroutine. StealGems uses it as an alternative
    /// match rule, and the Modify coroutines also use it to decide whether the stamp effect plays.
    /// </summary>
    protected static GemModifier gemModifier = GemModifier.None;

    /// <summary>
    /// Passed unchanged, together with gemModifierParam2, to PZGameBoard.SetGemModifier by the
    /// Modify coroutines.
    /// </summary>
    protected static object gemModifierParam1;

    protected static object gemModifierParam2;

    /// <summary>
    /// Passed as the ability-state argument of PZGameBoard.SetGemModifier; the Modify coroutines
    /// use it rather than the current ability state.
    /// </summary>
    protected static AbilityState gemModifierAbilityState = null;

    /// <summary>
    /// Serves several roles. In ChooseGemsAndSwapColor and ChooseAreaAndSwapColor it is the new
    /// color. In the ByColor callbacks and StealGems it is the color filter.
    /// ChooseGemsAndSwapColor_SelectGridCellCallback also uses it to reject cells that already have
    /// this color.
    /// </summary>
    protected static GemType gemType;

    /// <summary>
    /// Destination color for ChooseGemsByColorAndSwapColor, where gemType selects which gems may be
    /// picked.
    /// </summary>
    protected static GemType gemType2;

    /// <summary>
    /// Width and height (areaXSize, areaYSize) that the ChooseArea* callbacks pass to
    /// AbilityHelp.AddSelectedArea for each chosen anchor cell.
    /// </summary>
    protected static int areaXSize;

    protected static int areaYSize;

    /// <summary>
    /// Subclasses run the ability's effect here, reading their settings from the string-keyed value
    /// bag.
    /// </summary>
    public abstract void Trigger(Dictionary<string, object> values);

    /// <summary>
    /// Subclasses return an integer score here, usually built from the board-simulation helpers
    /// below.
    /// </summary>
    public abstract int CalcPriority(Dictionary<string, object> values);

    /// <summary>
    /// Scores "pick count gems and give them a modifier". The method tries the modifier on each
    /// occupied cell, sorts the scores in descending order and sums the best count of them. It then
    /// adds the cached AI priority of the first possible match on the board. Example: count 2 with
    /// cell scores 50, 30 and -10 gives 80, plus the match bonus. The parameters hide the static
    /// fields of the same names, so the static settings are not read here.
    /// </summary>
    public int _CalcPriorityForChooseGemsAndModify(AbilityState abilityState, int count, GemModifier gemModifier, object gemModifierParam1, object gemModifierParam2, bool specifiedColorOnly = false, GemType specifiedColor = GemType.None)
    {
      PlayerState ownerPlayer = abilityState.OwnerPlayer;
      // The current target is scored as the opponent, so a modifier that hurts them can raise a
      // cell's score.
      PlayerState currentTarget = WPGame.Instance.GetCurrentTarget(abilityState);
      PZGameBoard instance = PZGameBoard.Instance;
      List<SortItem> list = new List<SortItem>();
      for (int i = 0; i < instance.gridWidth; i++)
      {
        for (int j = 0; j < instance.gridHeight; j++)
        {
          PZGameGridCell gridCell = instance.GetGridCell(i, j);
          // Empty cells are skipped. The color filter applies only when specifiedColorOnly is
          // true.
          if (!(gridCell == null) && !(gridCell.block == null) && (!specifiedColorOnly || gridCell.block.gemType == specifiedColor))
          {
            // The block is saved before the trial modifier is applied, so RestoreBlock can put it
            // back. Without the restore, AI scoring would leave real modifiers on the board.
            PZGameBoard.SavedBlockInfo savedBlock = gridCell.block.SaveBlock();
            gridCell.block.SetGemModifier(gemModifier, gemModifierParam1, gemModifierParam2, abilityState, abilityState.Owner.IntValue);
            var item = new SortItem
            {
              priority = CalcGemModifierPriority(ownerPlayer, currentTarget, gridCell, ownerPlayer.pinned, ownerPlayer.inSubmission)
            };
            // The restore happens only after the score is read, so each cell is scored with its
            // modifier and the board ends unchanged.
            gridCell.block.RestoreBlock(savedBlock);
            item.param = gridCell;
            list.Add(item);
          }
        }
      }
      List<SortItem> list2 = list;
      // CompareSortItems orders items from highest to lowest priority, so the first count entries
      // are the best cells.
      Comparison<SortItem> comparison = CompareSortItems;
      list2.Sort(comparison);
      int num = 0;
      int k;
      // If count is larger than the number of cells, the loop stops at the list end. A count of
      // zero or less adds nothing from the cells.
      for (k = 0; k < count; k++)
      {
        if (k >= list.Count)
        {
          break;
        }
        num += list[k].priority;
      }
      // Only the first match of the first inner list counts. A null or empty list, or an empty
      // first entry, gives no bonus.
      List<List<GemMatch>> possibleMatchList = instance.GetPossibleMatchList();
      GemMatch gemMatch = possibleMatchList != null && possibleMatchList.Count > 0 && possibleMatchList[0] != null && possibleMatchList[0].Count > 0 ? possibleMatchList[0][0] : null;
      if (gemMatch != null)
      {
        num += gemMatch.CachedAIPriority;
      }
      return num;
    }

    /// <summary>
    /// Scores a single-cell match holding gc. The player's own score is compared with the negated
    /// opponent score, and the larger one wins. Example: own 40 and opponent 60 gives max(40, -60)
    /// = 40. Own -20 and opponent -50 gives max(-20, 50) = 50, so a cell that mainly hurts the
    /// opponent still scores well.
    /// </summary>
    protected static int CalcGemModifierPriority(PlayerState player, PlayerState opponent, PZGameGridCell gc, bool pinned, bool inSubmission)
    {
      GemMatch gemMatch = new GemMatch();
      gemMatch.Add(gc);
      int num = gemMatch.CalcGemModifierPriority(player, gc.block, null, null, pinned, inSubmission);
      // The int.MinValue default makes Mathf.Max return the player's own score whenever the
      // opponent term is not computed.
      int num2 = int.MinValue;
      // While the player is pinned or in submission, only their own score counts.
      if (!pinned && !inSubmission)
      {
        num2 = -gemMatch.CalcGemModifierPriority(opponent, gc.block, null, null, false, false);
      }
      return Mathf.Max(num, num2);
    }

    /// <summary>
    /// Descending comparer: it returns -1 when i1 has the higher priority. It compares rather than
    /// subtracts, so extreme priorities cannot overflow the result.
    /// </summary>
    protected static int CompareSortItems(SortItem i1, SortItem i2)
    {
      var priority = i1.priority;
      var priority2 = i2.priority;
      return priority > priority2 ? -1 : ((priority < priority2) ? 1 : 0);
    }

    /// <summary>
    /// Scores "pick count gems and recolor them to gemType". Each occupied cell is recolored on
    /// trial, scored as a one-cell match with the player's lookahead, and restored. The best count
    /// scores are then summed. Unlike the modify variant, no possible-match bonus is added, and
    /// cells that already have gemType are still scored.
    /// </summary>
    public static int _CalcPriorityForChooseGemsAndSwapColor(PlayerState player, int count, GemType gemType, bool specifiedColorOnly = false, GemType specifiedColor = GemType.None)
    {
      PZGameBoard instance = PZGameBoard.Instance;
      List<SortItem> list = new List<SortItem>();
      for (int i = 0; i < instance.gridWidth; i++)
      {
        for (int j = 0; j < instance.gridHeight; j++)
        {
          PZGameGridCell gridCell = instance.GetGridCell(i, j);
          if (!(gridCell == null) && !(gridCell.block == null) && (!specifiedColorOnly || gridCell.block.gemType == specifiedColor))
          {
            PZGameBoard.SavedBlockInfo savedBlock = gridCell.block.SaveBlock();
            // The field is set directly rather than through ChangeGemType, and the saved block is
            // restored on the next step after scoring.
            gridCell.block.gemType = gemType;

            GemMatch gemMatch = new GemMatch();
            gemMatch.Add(gridCell);
            gemMatch.CacheAIPriority(false, player.GetAILookaheadLevel(), player.pinned, player.inSubmission, null);
            // The restore comes after CacheAIPriority, so the cached score reflects the trial
            // color while the board returns to its prior state.
            gridCell.block.RestoreBlock(savedBlock);

            var item = new SortItem();
            item.priority = gemMatch.CachedAIPriority;
            item.param = gridCell;
            list.Add(item);
          }
        }
      }

      List<SortItem> list2 = list;
      Comparison<SortItem> comparison = CompareSortItems;
      list2.Sort(comparison);

      int num = 0;
      for (int k = 0; k < count; k++)
      {
        if (k >= list.Count)
        {
          break;
        }

        num += list[k].priority;
      }

      return num;
    }

    /// <summary>
    /// Scores destroying the best count gems as they are, without changing any block. Filters
    /// stack: modifiedGemsOnly keeps blocks whose modifier value is non-zero, a modifier other than
    /// None keeps only that modifier, and specifiedColorOnly keeps only specifiedColor.
    /// </summary>
    protected static int _CalcPriorityForChooseGemsAndDestroy(PlayerState player, int count, bool modifiedGemsOnly, GemModifier modifier = GemModifier.None, bool specifiedColorOnly = false, GemType specifiedColor = GemType.None)
    {
      PZGameBoard instance = PZGameBoard.Instance;
      List<SortItem> list = new List<SortItem>();
      for (int i = 0; i < instance.gridWidth; i++)
      {
        for (int j = 0; j < instance.gridHeight; j++)
        {
          PZGameGridCell gridCell = instance.GetGridCell(i, j);
          if (!(gridCell == null) && !(gridCell.block == null) && (!modifiedGemsOnly || gridCell.block.gemModifier != 0) && (modifier == GemModifier.None || gridCell.block.gemModifier == modifier) && (!specifiedColorOnly || gridCell.block.gemType == specifiedColor))
          {

            GemMatch gemMatch = new GemMatch();
            gemMatch.Add(gridCell);
            // Each candidate is scored alone as a one-cell match, with the player's lookahead and
            // pinned or submission state.
            gemMatch.CacheAIPriority(false, player.GetAILookaheadLevel(), player.pinned, player.inSubmission, null);
            SortItem item = new SortItem();
            item.priority = gemMatch.CachedAIPriority;
            item.param = gridCell;
            list.Add(item);
          }
        }
      }

      List<SortItem> list2 = list;
      Comparison<SortItem> comparison = CompareSortItems;
      list2.Sort(comparison);

      int num = 0;
      // Sums up to count top scores. If fewer cells pass the filters, all of them are summed, and
      // no eligible cells gives 0.
      for (int k = 0; k < count; k++)
      {
        if (k >= list.Count)
        {
          break;
        }

        num += list[k].priority;
      }

      return num;
    }

    /// <summary>
    /// Scores a random destroy. Eligible cells match the color filter (None means any color) and
    /// are not already marked to change or be destroyed. Up to gemCount of them are drawn at
    /// random, and a negative gemCount draws all of them. The drawn cells go into one GemMatch that
    /// is scored once. Example: gemCount 3 with ten eligible cells scores one three-cell match, so
    /// repeated calls can return different values.
    /// </summary>
    protected static int CalcPriorityForDestroyGems(PlayerState player, int gemCount, GemType gemType = GemType.None)
    {
      PZGameBoard instance = PZGameBoard.Instance;
      List<PZGameGridCell> list = new List<PZGameGridCell>();
      for (int i = 0; i < instance.gridWidth; i++)
      {
        for (int j = 0; j < instance.gridHeight; j++)
        {
          PZGameGridCell gridCell = instance.GetGridCell(i, j);
          if (!(gridCell == null) && !(gridCell.block == null) && (gemType == GemType.None || gridCell.block.gemType == gemType) && !gridCell.block.willChangeOrBeDestroyed)
          {
            list.Add(gridCell);
          }
        }
      }

      GemMatch gemMatch = new GemMatch();
      // Each pick is removed from the list, so no cell is drawn twice. The loop stops when
      // gemCount is reached or the list runs out.
      for (int k = 0; list.Count > 0 && (gemCount < 0 || k < gemCount); k++)
      {
        int randomIndex = LORNETIARandom.GetRandomIndex(list.Count);
        PZGameGridCell pZGameGridCell = list[randomIndex];
        list.RemoveAt(randomIndex);
        gemMatch.Add(pZGameGridCell);
      }

      // Scoring happens after all picks, so the result reflects the combined match rather than a
      // sum of single cells.
      gemMatch.CacheAIPriority(false, player.GetAILookaheadLevel(), player.pinned, player.inSubmission, null);

      return gemMatch.CachedAIPriority;
    }

    /// <summary>
    /// Scores a random recolor to toGemType. Eligible cells match the from-color and modifier
    /// filters (None means any), are not pending change or destruction, and do not already have the
    /// target color. Up to gemCount random cells (negative means all) are each recolored, scored
    /// and restored on their own, and the scores are summed.
    /// </summary>
    protected static int CalcPriorityForChangeGemColor(PlayerState player, int gemCount, GemType toGemType, GemType fromGemType, GemModifier gemModifier)
    {
      PZGameBoard instance = PZGameBoard.Instance;
      int num = 0;
      List<PZGameGridCell> list = new List<PZGameGridCell>();
      for (int i = 0; i < instance.gridWidth; i++)
      {
        for (int j = 0; j < instance.gridHeight; j++)
        {
          PZGameGridCell gridCell = instance.GetGridCell(i, j);
          if (!(gridCell == null) && !(gridCell.block == null) && (fromGemType == GemType.None || gridCell.block.gemType == fromGemType) && (gemModifier == GemModifier.None || gridCell.block.gemModifier == gemModifier) && !gridCell.block.willChangeOrBeDestroyed && gridCell.block.gemType != toGemType)
          {
            list.Add(gridCell);
          }
        }
      }

      for (int k = 0; list.Count > 0 && (gemCount < 0 || k < gemCount); k++)
      {
        int randomIndex = LORNETIARandom.GetRandomIndex(list.Count);
        var gc = list[randomIndex];
        list.RemoveAt(randomIndex);

        if (gc.block != null)
        {
			// Saving before assignment lets RestoreBlock on the last step of this block undo the
			// trial color, so the board is unchanged afterwards.
			PZGameBoard.SavedBlockInfo savedBlock = gc.block.SaveBlock();
			gc.block.gemType = toGemType;

            GemMatch gemMatch = new GemMatch();
            gemMatch.Add(gc);
            gemMatch.CacheAIPriority(false, player.GetAILookaheadLevel(), player.pinned, player.inSubmission, null);
            num += gemMatch.CachedAIPriority;
            gc.block.RestoreBlock(savedBlock);
		}
	  }

	  return num;
	}

    /// <summary>
    /// Scores applying gemModifier to random cells. The lowercase gemmodifier parameter only
    /// filters which existing modifier a cell must already have. At most five cells are sampled and
    /// their CalcGemModifierPriority scores are averaged. The cached priority of the first possible
    /// match is then added. Example: gemCount 8 with scores 10, 20, 30, 40 and 50 samples only
    /// five, giving 150 / 5 = 30 plus the bonus.
    /// </summary>
    protected static int CalcPriorityForModifyGems(AbilityState abilityState, int gemCount, GemModifier gemModifier, object param1, object param2, GemType gemType = GemType.None, GemModifier gemmodifier = GemModifier.None)
    {
      PlayerState ownerPlayer = abilityState.OwnerPlayer;
      PlayerState currentTarget = WPGame.Instance.GetCurrentTarget(abilityState);
      PZGameBoard instance = PZGameBoard.Instance;
      int num = 0;
      List<PZGameGridCell> list = new List<PZGameGridCell>();
      for (int i = 0; i < instance.gridWidth; i++)
      {
        for (int j = 0; j < instance.gridHeight; j++)
        {
          PZGameGridCell gridCell = instance.GetGridCell(i, j);
          // A cell must accept the modifier and must not be pending change or destruction. A block
          // that already has this modifier is included only when GetGemModifier for the owner's
          // type index returns None.
          if (!(gridCell == null) && !(gridCell.block == null) && (gemType == GemType.None || gridCell.block.gemType == gemType) && (gemmodifier == GemModifier.None || gridCell.block.gemModifier == gemmodifier) && gridCell.block.CanReceiveGemModifier(gemModifier) && !gridCell.block.willChangeOrBeDestroyed && (gridCell.block.gemModifier != gemModifier || gridCell.block.GetGemModifier(ownerPlayer.Type.IntValue) == GemModifier.None))
          {
            list.Add(gridCell);
          }
        }
      }

      int num2 = 0;
      // The loop stops after five scored cells, an empty list, or gemCount draws; a negative
      // gemCount sets no draw limit. k counts every draw, including those whose block turned out
      // to be null.
      for (int k = 0; num2 < 5 && list.Count > 0 && (gemCount < 0 || k < gemCount); k++)
      {
        int randomIndex = LORNETIARandom.GetRandomIndex(list.Count);
        PZGameGridCell pZGameGridCell = list[randomIndex];
        list.RemoveAt(randomIndex);
        if (!(pZGameGridCell.block == null))
        {
          PZGameBoard.SavedBlockInfo savedBlock = pZGameGridCell.block.SaveBlock();
          pZGameGridCell.block.SetGemModifier(gemModifier, param1, param2, abilityState, abilityState.Owner.IntValue);
          num += CalcGemModifierPriority(ownerPlayer, currentTarget, pZGameGridCell, ownerPlayer.pinned, ownerPlayer.inSubmission);
          pZGameGridCell.block.RestoreBlock(savedBlock);
          num2++;
        }
      }

      // Integer division truncates. When no cell was scored, num stays 0 and no division happens.
      num = ((num2 != 0) ? (num / num2) : num);
      // This bonus is added after averaging, so it is not divided by the sample count.
      List<List<GemMatch>> possibleMatchList = instance.GetPossibleMatchList();
      GemMatch gemMatch = possibleMatchList != null && possibleMatchList.Count > 0 && possibleMatchList[0] != null && possibleMatchList[0].Count > 0 ? possibleMatchList[0][0] : null;
      if (gemMatch != null)
      {
        num += gemMatch.CachedAIPriority;
      }

      return num;
    }

    /// <summary>
    /// Default is usable. Subclasses override this to block use based on the value bag.
    /// </summary>
    public virtual bool CanUse(Dictionary<string, object> values)
    {
      return true;
    }

    /// <summary>
    /// Default allows target switching. Subclasses override this to forbid it.
    /// </summary>
    public virtual bool CanSwitchTargets(Dictionary<string, object> values)
    {
      return true;
    }

	/// <summary>
	/// Plays the stamp effect on the selected cells and waits for it to finish. It then removes the
	/// stamps and shuffles each listed row, and drops blocks at the end.
	/// </summary>
	protected static IEnumerator ShuffleRowsCoroutine(AbilityState abilityState, List<PZGameGridCell> selectedGridCells, List<int> rows)
	{
		yield return BattleHudAbilityEffectsController.Instance.StartCoroutine(BattleHudAbilityEffectsController.Instance.StampEffectSequenceCo(abilityState, selectedGridCells, false));
		PZGameBoard pZGameBoard = PZGameBoard.Instance;

    for (var j = 0; j < selectedGridCells.Count; j++)
    {
      PZGameGridCell pZGameGridCell = selectedGridCells[j];
      // Cells may have emptied during the stamp effect, so null cells and null blocks are skipped.
      if (!(pZGameGridCell == null) && !(pZGameGridCell.block == null))
      {
        BattleHudAbilityEffectsController.Instance.DestroyStampsOnBoard(pZGameGridCell.block);
      }
    }

    // All row shuffles are started before any is awaited, so they run at the same time on the
    // effects controller; the awaits below only wait for the last to finish.
    List<Coroutine> enumerators = new List<Coroutine>();
		for (int i = 0; i < rows.Count; i++)
		{
			var row = rows[i];
			enumerators.Add(BattleHudAbilityEffectsController.Instance.StartCoroutine(pZGameBoard.ShuffleCoroutine(null, 0, row, -1, 1)));
		}

		for (int i = 0; i < enumerators.Count; i++)
		{
			// StartCoroutine results are checked for null before being awaited.
			if (enumerators[i] != null)
			{
				yield return enumerators[i];
			}
		}

		// Called only after every shuffle has finished, so dropping sees the final row contents.
		PZGame.Instance.WaitAndDropBlocks();
	}

	/// <summary>
	/// Column version of ShuffleRowsCoroutine: one shuffle per listed column runs at the same time,
	/// followed by WaitAndDropBlocks.
	/// </summary>
	protected static IEnumerator ShuffleColumnsCoroutine(AbilityState abilityState, List<PZGameGridCell> selectedGridCells, List<int> columns)
	{
		yield return BattleHudAbilityEffectsController.Instance.StartCoroutine(BattleHudAbilityEffectsController.Instance.StampEffectSequenceCo(abilityState, selectedGridCells, false));
		PZGameBoard pZGameBoard = PZGameBoard.Instance;

    for (var j = 0; j < selectedGridCells.Count; j++)
    {
      PZGameGridCell pZGameGridCell = selectedGridCells[j];
      if (!(pZGameGridCell == null) && !(pZGameGridCell.block == null))
      {
        BattleHudAbilityEffectsController.Instance.DestroyStampsOnBoard(pZGameGridCell.block);
      }
    }

    List<Coroutine> enumerators = new List<Coroutine>();
		for (int i = 0; i < columns.Count; i++)
		{
			var column = columns[i];
			// The arguments differ from the row version: here the column index is in the second
			// position and the row start is 0.
			enumerators.Add(BattleHudAbilityEffectsController.Instance.StartCoroutine(pZGameBoard.ShuffleCoroutine(null, column, 0, 1, -1)));
		}

		for (int i = 0; i < enumerators.Count; i++)
		{
			if (enumerators[i] != null)
			{
				yield return enumerators[i];
			}
		}

		PZGame.Instance.WaitAndDropBlocks();
	}

	/// <summary>
	/// Plays the stamp effect and removes the stamps. It then swaps the blocks of neighbouring
	/// entries in the rows list, waits until the board reports that no blocks are moving, and drops
	/// blocks.
	/// </summary>
	protected static IEnumerator SwapRowsCoroutine(AbilityState abilityState, List<PZGameGridCell> selectedGridCells, List<int> rows)
	{
		yield return BattleHudAbilityEffectsController.Instance.StartCoroutine(BattleHudAbilityEffectsController.Instance.StampEffectSequenceCo(abilityState, selectedGridCells, false));
		PZGameBoard pZGameBoard = PZGameBoard.Instance;

    for (var j = 0; j < selectedGridCells.Count; j++)
    {
      PZGameGridCell pZGameGridCell = selectedGridCells[j];
      if (!(pZGameGridCell == null) && !(pZGameGridCell.block == null))
      {
        BattleHudAbilityEffectsController.Instance.DestroyStampsOnBoard(pZGameGridCell.block);
      }
    }

		// Pairs overlap in list order: with rows r0, r1 and r2, the calls swap r0 with r1 and then
		// r1 with r2. If each call exchanges the two cells' blocks, r0's original blocks end up in
		// r2. With fewer than two rows no swap happens.
		for (int i = 0; i < rows.Count - 1; i++)
		{
			var rowA = rows[i];
			var rowB = rows[i + 1];
			// Every column of the row pair is swapped, so the whole row moves.
			for (int x = 0; x < pZGameBoard.gridWidth; x++)
			{
				var gridCell1 = pZGameBoard.GetGridCell(x, rowA);
				var gridCell2 = pZGameBoard.GetGridCell(x, rowB);
				pZGameBoard.SwapBlocks(gridCell1, gridCell2, false);
			}
		}

		// Polls once per frame, so WaitAndDropBlocks runs only after the swap movement is done.
		while (!pZGameBoard.IsDoneMovingBlocks())
		{
			yield return null;
		}

		PZGame.Instance.WaitAndDropBlocks();
	}

	/// <summary>
	/// Column version of SwapRowsCoroutine: the same overlapping pair order, with every row of each
	/// column pair swapped.
	/// </summary>
	protected static IEnumerator SwapColumnsCoroutine(AbilityState abilityState, List<PZGameGridCell> selectedGridCells, List<int> columns)
	{
		yield return BattleHudAbilityEffectsController.Instance.StartCoroutine(BattleHudAbilityEffectsController.Instance.StampEffectSequenceCo(abilityState, selectedGridCells, false));
		PZGameBoard pZGameBoard = PZGameBoard.Instance;

    for (var j = 0; j < selectedGridCells.Count; j++)
    {
      PZGameGridCell pZGameGridCell = selectedGridCells[j];
      if (!(pZGameGridCell == null) && !(pZGameGridCell.block == null))
      {
        BattleHudAbilityEffectsController.Instance.DestroyStampsOnBoard(pZGameGridCell.block);
      }
    }

		for (int i = 0; i < columns.Count - 1; i++)
		{
			var colA = columns[i];
			var colB = columns[i + 1];
			for (int y = 0; y < pZGameBoard.gridHeight; y++)
			{
				var gridCell1 = pZGameBoard.GetGridCell(colA, y);
				var gridCell2 = pZGameBoard.GetGridCell(colB, y);
				pZGameBoard.SwapBlocks(gridCell1, gridCell2, false);
			}
		}

		while (!pZGameBoard.IsDoneMovingBlocks())
		{
			yield return null;
		}

		PZGame.Instance.WaitAndDropBlocks();
	}

	/// <summary>
	/// Starts one selection step for the current ability's owner. An Opponent owner uses player
	/// index 1, and any other owner uses 0. For a CPU player, count, both callbacks and
	/// matchGemType go to RunSelectGridCellAI. For a human, the game state becomes P1 or P2 ability
	/// input and PZGame.SelectGridCell takes the callbacks, while count and matchGemType are not
	/// used.
	/// </summary>
	protected static void SelectGridCell(int count, Action<PZGameGridCell> callback, Action updateCallback = null, GemType matchGemType = GemType.None)
	{
      var abilityState = WPGame.Instance.currentAbilityState;
		var num = 0;
      if (abilityState.Owner == PlayerType.Opponent)
      {
        num = 1;
      }

      if (WPGame.Instance.IsCPU(num))
      {
        WPGame.Instance.RunSelectGridCellAI(abilityState, count, callback, updateCallback, matchGemType);
      }
      else
      {
        WPGame.Instance.SetGameState((num == 1) ? GameState.P2AbilityUserInput : GameState.P1AbilityUserInput);
        PZGame.Instance.SelectGridCell(callback, updateCallback);
      }
    }

    /// <summary>
    /// Row-mode selection: each chosen cell toggles its whole row in AbilityHelp.
    /// </summary>
    protected static void ChooseRowAndDestroy_SelectGridCellCallback(PZGameGridCell gc)
    {
      GridCellSelected(gc, ChooseRowAndDestroy_SelectGridCellCallback, ChooseRowAndDestroy_ConfirmedCallback, true, false, false);
    }

    /// <summary>
    /// Turns the selected row entries into row indices and destroys those rows through the board in
    /// one call. Only a User owner hides the help panel, and here it hides after the destroy call.
    /// </summary>
    protected static void ChooseRowAndDestroy_ConfirmedCallback()
    {
      var abilityState = WPGame.Instance.currentAbilityState;
      var selectedRows = AbilityHelp.Instance.SelectedRows;
      var rows = new int[selectedRows.Count];
      for (var i = 0; i < selectedRows.Count; i++)
      {
        rows[i] = selectedRows[i].gridRow;
      }

      PZGameBoard.Instance.DestroyGemsInRows(abilityState, rows);

      if (abilityState.Owner == PlayerType.User)
      {
        AbilityHelp.Instance.Hide();
      }
    }

    /// <summary>
    /// Single-cell toggle selection for choose-and-destroy.
    /// </summary>
    protected static void ChooseGemsAndDestroy_SelectGridCellCallback(PZGameGridCell gc)
    {
      GridCellSelected(gc, ChooseGemsAndDestroy_SelectGridCellCallback, ChooseGemsAndDestroy_ConfirmedCallback);
    }

    protected static void ChooseGemsAndDestroy_ConfirmedCallback()
    {
      // Runs on WPGame. Unity runs a started coroutine until its first yield before StartCoroutine
      // returns, so the selection copy below is taken at once.
      WPGame.Instance.StartCoroutine(ChooseGemsAndDestroy_ConfirmedCoroutine());
    }

	/// <summary>
	/// Copies the selection, hides the panel for a User owner, and plays the stamp effect. Each
	/// remaining block is then destroyed as its own one-cell match under a shared damage group.
	/// </summary>
	private static IEnumerator ChooseGemsAndDestroy_ConfirmedCoroutine()
	{
		var abilityState = WPGame.Instance.currentAbilityState;
		// This copy is made before GridCellSelected clears AbilityHelp's selection for a non-human
		// owner, and it is not affected by later changes to that selection during the effect.
		var selectedGridCells = new List<PZGameGridCell>(AbilityHelp.Instance.SelectedGridCells);
		if (abilityState.Owner == PlayerType.User)
		{
			AbilityHelp.Instance.Hide();
		}

		yield return BattleHudAbilityEffectsController.Instance.StartCoroutine(BattleHudAbilityEffectsController.Instance.StampEffectSequenceCo(abilityState, selectedGridCells, false));

		// One damage group is shared by every block this coroutine destroys, labelled with the
		// AbilityGems type and this ability's suffix.
		var damageGroup = new CalculatedDamageAndHealingGroups($"{CalculatedNumberType.AbilityGems}_ChooseGemsAndDestroy");
		for (int i = 0; i < selectedGridCells.Count; i++)
		{
			PZGameGridCell pZGameGridCell2 = selectedGridCells[i];
			// Cells emptied during the effect or blocks already being destroyed are skipped, so no
			// block is destroyed twice.
			if (pZGameGridCell2 != null && pZGameGridCell2.block != null && !pZGameGridCell2.block.isBeingDestroyed)
			{
				// MatchList is cleared and refilled for each block, so each DestroyBlock and match
				// effect sees only that block's match.
				WPGame.Instance.MatchList.Clear();
				var gemMatch = new GemMatch();
				gemMatch.Add(pZGameGridCell2);
				WPGame.Instance.MatchList.Add(gemMatch);
				BattleHudVFXController.Instance.TriggerMatchEffect(gemMatch, false);
				PZGame.Instance.DestroyBlock(pZGameGridCell2.block, gemMatch, damageGroup);
			}
		}

		PZGame.Instance.WaitAndDropBlocks();
	}

    /// <summary>
    /// Calls Reshuffle once the board has no blocks left and destruction has finished. The same
    /// check appears in the ByColor update callbacks.
    /// </summary>
    protected static void ChooseGemsAndDestroy_UpdateCallback()
    {
      if (PZGameBoard.Instance.GetBlockCount() <= 0 && PZGame.Instance.IsDoneDestroyingBlocks())
      {
        PZGame.Instance.Reshuffle();
      }
	}

    protected static void ChooseGemsAndModify_SelectGridCellCallback(PZGameGridCell gc)
    {
      GridCellSelected(gc, ChooseGemsAndModify_SelectGridCellCallback, ChooseGemsAndModify_ConfirmedCallback);
    }

    /// <summary>
    /// Toggles a cell in AbilityHelp's selection. The mode is chosen with area first, then row,
    /// then column, then a single cell. Picking a cell that is already selected removes its row or
    /// column in those modes, or the whole selection in area mode. Afterwards a human owner gets
    /// another selection step. For a non-human owner, a null cell means selection is finished: the
    /// confirm callback runs and the selection is cleared. A non-null cell from a non-human owner
    /// only changes the selection.
    /// </summary>
    private static void GridCellSelected(PZGameGridCell gc,
                                         Action<PZGameGridCell> selectedCallback,
                                         Action confirmCallback,
                                         bool row = false,
                                         bool col = false,
                                         bool area = false,
                                         int xSize = 0,
                                         int ySize = 0)
    {
      if (gc != null && gc.block != null)
      {
        if (AbilityHelp.Instance.IsGridCellSelected(gc))
        {
          if (area)
          {
            AbilityHelp.Instance.ClearSelectedGridCells();
          }
          else if (row)
          {
            AbilityHelp.Instance.RemoveSelectedRow(gc);
          }
          else if (col)
          {
            AbilityHelp.Instance.RemoveSelectedColumn(gc);
          }
          else
          {
            AbilityHelp.Instance.RemoveSelectedGridCell(gc);
          }
        }
        else if (area)
        {
          AbilityHelp.Instance.AddSelectedArea(gc, xSize, ySize);
        }
        else if (row)
        {
          AbilityHelp.Instance.AddSelectedRow(gc);
        }
        else if (col)
        {
          AbilityHelp.Instance.AddSelectedColumn(gc);
        }
        else
        {
          AbilityHelp.Instance.AddSelectedGridCell(gc);
        }
      }

      var abilityState = WPGame.Instance.currentAbilityState;
      if (WPGame.Instance.IsHuman(abilityState.Owner.IntValue))
      {
        // Selection is started again with count -1 and no update callback, so an update callback
        // given to the first SelectGridCell call is not carried over.
        SelectGridCell(-1, selectedCallback);
      }
      else if (gc == null)
      {
        if (confirmCallback != null)
        {
          confirmCallback();
        }

        // The clear happens after confirmCallback returns. The confirmed coroutines copy
        // SelectedGridCells before their first yield, so they keep the selection.
        AbilityHelp.Instance.ClearSelectedGridCells();
      }
    }

    protected static void ChooseGemsAndModify_ConfirmedCallback()
    {
      WPGame.Instance.StartCoroutine(ChooseGemsAndModify_ConfirmedCoroutine());
    }

	/// <summary>
	/// Plays the stamp effect only when the modifier is visible to the owner. It then applies the
	/// shared modifier settings to each selected block through the board. When SetGemModifier
	/// returns false and the modifier is visible, a match effect is spawned. Stamps are removed,
	/// and each processed cell is followed by a 0.1 second wait.
	/// </summary>
	private static IEnumerator ChooseGemsAndModify_ConfirmedCoroutine()
	{
		var abilityState = WPGame.Instance.currentAbilityState;
		var selectedGridCells = new List<PZGameGridCell>(AbilityHelp.Instance.SelectedGridCells);
		if (abilityState.Owner == PlayerType.User)
		{
			AbilityHelp.Instance.Hide();
		}

		if (GemModifierDataManager.IsGemModifierVisible(gemModifier, abilityState.Owner.IntValue))
		{
			yield return BattleHudAbilityEffectsController.Instance.StartCoroutine(BattleHudAbilityEffectsController.Instance.StampEffectSequenceCo(abilityState, selectedGridCells, false));
		}

		// The index advances for every entry, including skipped null cells, so the loop always
		// ends after the list.
		int gcIdx = 0;
		while (gcIdx < selectedGridCells.Count)
		{
			PZGameGridCell pZGameGridCell2 = selectedGridCells[gcIdx];
			if (pZGameGridCell2 != null && pZGameGridCell2.block != null)
			{
				if (!PZGameBoard.Instance.SetGemModifier(abilityState.Owner.IntValue, pZGameGridCell2, gemModifier, gemModifierParam1, gemModifierParam2, gemModifierAbilityState) && GemModifierDataManager.IsGemModifierVisible(gemModifier, abilityState.Owner.IntValue))
				{
					BattleHudVFXController.Instance.InstantiateGemMatchFX(pZGameGridCell2, PZGameBlock.DestroyType.Ability);
				}

				BattleHudAbilityEffectsController.Instance.DestroyStampsOnBoard(pZGameGridCell2.block);
				// The wait applies only after a processed cell, so n valid cells take at least n ×
				// 0.1 seconds. The row, column, area and ByColor modify coroutines have no such
				// wait.
				yield return new WaitForSeconds(0.1f);
			}

			gcIdx++;
		}

		PZGame.Instance.WaitAndDropBlocks();
	}

    /// <summary>
    /// A null cell (the finish signal) or a block whose color differs from gemType goes on to
    /// GridCellSelected. An empty cell or one already in the target color only starts selection
    /// again, leaving the selection unchanged.
    /// </summary>
    protected static void ChooseGemsAndSwapColor_SelectGridCellCallback(PZGameGridCell gc)
    {
      if (gc == null || (gc.block != null && gc.block.gemType != gemType))
      {
        GridCellSelected(gc, ChooseGemsAndSwapColor_SelectGridCellCallback, ChooseGemsAndSwapColor_ConfirmedCallback);
      }
      else
      {
        SelectGridCell(-1, ChooseGemsAndSwapColor_SelectGridCellCallback);
      }
    }

    protected static void ChooseGemsAndSwapColor_ConfirmedCallback()
    {
      WPGame.Instance.StartCoroutine(ChooseGemsAndSwapColor_ConfirmedCoroutine());
    }


	/// <summary>
	/// After the stamp effect, each selected block is recolored to gemType through ChangeGemType,
	/// its stamps are removed, and a match effect is spawned.
	/// </summary>
	private static IEnumerator ChooseGemsAndSwapColor_ConfirmedCoroutine()
	{
		var abilityState = WPGame.Instance.currentAbilityState;
		var selectedGridCells = new List<PZGameGridCell>(AbilityHelp.Instance.SelectedGridCells);
		if (abilityState.Owner == PlayerType.User)
		{
			AbilityHelp.Instance.Hide();
		}

		yield return BattleHudAbilityEffectsController.Instance.StartCoroutine(BattleHudAbilityEffectsController.Instance.StampEffectSequenceCo(abilityState, selectedGridCells, false));

		for (int i = 0; i < selectedGridCells.Count; i++)
		{
			PZGameGridCell pZGameGridCell = selectedGridCells[i];
			if (pZGameGridCell != null && pZGameGridCell.block != null)
			{
				pZGameGridCell.block.ChangeGemType(gemType);
				BattleHudAbilityEffectsController.Instance.DestroyStampsOnBoard(pZGameGridCell.block);
				BattleHudVFXController.Instance.InstantiateGemMatchFX(pZGameGridCell, PZGameBlock.DestroyType.Ability);
			}
		}

		PZGame.Instance.WaitAndDropBlocks();
	}

    /// <summary>
    /// Row-mode selection for the modify effect; the boolean true selects row mode in
    /// GridCellSelected.
    /// </summary>
    protected static void ChooseRowAndModify_SelectGridCellCallback(PZGameGridCell gc)
    {
      GridCellSelected(gc, ChooseRowAndModify_SelectGridCellCallback, ChooseRowAndModify_ConfirmedCallback, true);
    }

    protected static void ChooseRowAndModify_ConfirmedCallback()
    {
      WPGame.Instance.StartCoroutine(ChooseRowAndModify_ConfirmedCoroutine());
    }

    /// <summary>
    /// Same steps as the choose-gems modify coroutine, but without the per-cell wait. It reads
    /// SelectedGridCells, not SelectedRows.
    /// </summary>
    private static IEnumerator ChooseRowAndModify_ConfirmedCoroutine()
    {
      var abilityState = WPGame.Instance.currentAbilityState;
      var selectedGridCells = new List<PZGameGridCell>(AbilityHelp.Instance.SelectedGridCells);
      if (abilityState.Owner == PlayerType.User)
      {
        AbilityHelp.Instance.Hide();
      }

      if (GemModifierDataManager.IsGemModifierVisible(gemModifier, abilityState.Owner.IntValue))
      {
        yield return BattleHudAbilityEffectsController.Instance.StartCoroutine(BattleHudAbilityEffectsController.Instance.StampEffectSequenceCo(abilityState, selectedGridCells, false));
      }

      for (var i = 0; i < selectedGridCells.Count; i++)
      {
        PZGameGridCell pZGameGridCell2 = selectedGridCells[i];
        if (pZGameGridCell2 != null && pZGameGridCell2.block != null)
        {
          if (!PZGameBoard.Instance.SetGemModifier(abilityState.Owner.IntValue, pZGameGridCell2, gemModifier, gemModifierParam1, gemModifierParam2, gemModifierAbilityState) && GemModifierDataManager.IsGemModifierVisible(gemModifier, abilityState.Owner.IntValue))
          {
            BattleHudVFXController.Instance.InstantiateGemMatchFX(pZGameGridCell2, PZGameBlock.DestroyType.Ability);
          }

          BattleHudAbilityEffectsController.Instance.DestroyStampsOnBoard(pZGameGridCell2.block);
        }
      }

      PZGame.Instance.WaitAndDropBlocks();
	}

    /// <summary>
    /// Column-mode selection: the second boolean argument to GridCellSelected selects column mode.
    /// </summary>
    protected static void ChooseColumnAndModify_SelectGridCellCallback(PZGameGridCell gc)
    {
      GridCellSelected(gc, ChooseColumnAndModify_SelectGridCellCallback, ChooseColumnAndModify_ConfirmedCallback, false, true);
    }

    protected static void ChooseColumnAndModify_ConfirmedCallback()
    {
      WPGame.Instance.StartCoroutine(ChooseColumnAndModify_ConfirmedCoroutine());
    }

    /// <summary>
    /// Column counterpart of the row modify coroutine, with the same visibility-gated stamp,
    /// SetGemModifier and effect rules.
    /// </summary>
    private static IEnumerator ChooseColumnAndModify_ConfirmedCoroutine()
    {
      var abilityState = WPGame.Instance.currentAbilityState;
      var selectedGridCells = new List<PZGameGridCell>(AbilityHelp.Instance.SelectedGridCells);
      if (abilityState.Owner == PlayerType.User)
      {
        AbilityHelp.Instance.Hide();
      }

      if (GemModifierDataManager.IsGemModifierVisible(gemModifier, abilityState.Owner.IntValue))
      {
        yield return BattleHudAbilityEffectsController.Instance.StartCoroutine(BattleHudAbilityEffectsController.Instance.StampEffectSequenceCo(abilityState, selectedGridCells, false));
      }

      for (var i = 0; i < selectedGridCells.Count; i++)
      {
        PZGameGridCell pZGameGridCell2 = selectedGridCells[i];
        if (pZGameGridCell2 != null && pZGameGridCell2.block != null)
        {
          if (!PZGameBoard.Instance.SetGemModifier(abilityState.Owner.IntValue, pZGameGridCell2, gemModifier, gemModifierParam1, gemModifierParam2, gemModifierAbilityState) && GemModifierDataManager.IsGemModifierVisible(gemModifier, abilityState.Owner.IntValue))
          {
            BattleHudVFXController.Instance.InstantiateGemMatchFX(pZGameGridCell2, PZGameBlock.DestroyType.Ability);
          }

          BattleHudAbilityEffectsController.Instance.DestroyStampsOnBoard(pZGameGridCell2.block);
        }
      }

      PZGame.Instance.WaitAndDropBlocks();
    }

    protected static void ChooseModifiedGemAndDestroy_SelectGridCellCallback(PZGameGridCell gc)
    {
      // Only blocks that carry a modifier, or the null finish signal, reach GridCellSelected.
      // Other taps start selection again.
      if (gc == null || (gc.block != null && gc.block.gemModifier != GemModifier.None))
      {
        GridCellSelected(gc, ChooseModifiedGemAndDestroy_SelectGridCellCallback, ChooseModifiedGemAndDestroy_ConfirmedCallback);
      }
      else
      {
        SelectGridCell(-1, ChooseModifiedGemAndDestroy_SelectGridCellCallback);
      }
    }

    protected static void ChooseModifiedGemAndDestroy_ConfirmedCallback()
    {
      WPGame.Instance.StartCoroutine(ChooseModifiedGemAndDestroy_ConfirmedCoroutine());
    }

	/// <summary>
	/// Same destroy sequence as ChooseGemsAndDestroy, using its own damage group label.
	/// </summary>
	private static IEnumerator ChooseModifiedGemAndDestroy_ConfirmedCoroutine()
	{
		var abilityState = WPGame.Instance.currentAbilityState;
		var selectedGridCells = new List<PZGameGridCell>(AbilityHelp.Instance.SelectedGridCells);
		if (abilityState.Owner == PlayerType.User)
		{
			AbilityHelp.Instance.Hide();
		}

		yield return BattleHudAbilityEffectsController.Instance.StartCoroutine(BattleHudAbilityEffectsController.Instance.StampEffectSequenceCo(abilityState, selectedGridCells, false));

		var damageGroup = new CalculatedDamageAndHealingGroups($"{CalculatedNumberType.AbilityGems}_ChooseModifiedGemAndDestroy");
		for (int i = 0; i < selectedGridCells.Count; i++)
		{
			var pZGameGridCell = selectedGridCells[i];
			if (pZGameGridCell != null && pZGameGridCell.block != null && !pZGameGridCell.block.isBeingDestroyed)
			{
				WPGame.Instance.MatchList.Clear();
				var gemMatch = new GemMatch();
				gemMatch.Add(pZGameGridCell);
				WPGame.Instance.MatchList.Add(gemMatch);
				BattleHudVFXController.Instance.TriggerMatchEffect(gemMatch, false);
				PZGame.Instance.DestroyBlock(pZGameGridCell.block, gemMatch, damageGroup);
			}
		}

		PZGame.Instance.WaitAndDropBlocks();
	}

    protected static void ChooseColumnAndDestroy_SelectGridCellCallback(PZGameGridCell gc)
    {
      GridCellSelected(gc, ChooseColumnAndDestroy_SelectGridCellCallback, ChooseColumnAndDestroy_ConfirmedCallback, false, true);
    }

    /// <summary>
    /// Column counterpart of the row destroy callback: column indices come from SelectedColumns,
    /// and only a User owner hides the panel.
    /// </summary>
    protected static void ChooseColumnAndDestroy_ConfirmedCallback()
    {
      var abilityState = WPGame.Instance.currentAbilityState;
      var selectedColumns = AbilityHelp.Instance.SelectedColumns;
      var columns = new int[selectedColumns.Count];
      for (var i = 0; i < selectedColumns.Count; i++)
      {
        columns[i] = selectedColumns[i].gridColumn;
      }

      PZGameBoard.Instance.DestroyGemsInColumns(abilityState, columns);

      if (abilityState.Owner == PlayerType.User)
      {
        AbilityHelp.Instance.Hide();
      }
    }

    /// <summary>
    /// A cell qualifies when its block has an owner other than the ability owner, is not pending
    /// change or destruction, and either carries gemModifier (when that is set) or matches gemType.
    /// The two tests are joined by OR, so when gemType is None every owned enemy block passes
    /// whatever gemModifier is.
    /// </summary>
    protected static void StealGems_SelectGridCellCallback(PZGameGridCell gc)
    {
      var abilityState = WPGame.Instance.currentAbilityState;
      var ownerPlayerIndex = abilityState.Owner.IntValue;
      if (gc == null || (gc.block != null && gc.block.HasOwnership() && gc.block.ownerPlayerIndex != ownerPlayerIndex &&
                         ((gemModifier != GemModifier.None && gc.block.gemModifier == gemModifier) ||
                          (gemType == GemType.None || gc.block.gemType == gemType)) && !gc.block.willChangeOrBeDestroyed))
      {

        GridCellSelected(gc, StealGems_SelectGridCellCallback, StealGems_ConfirmedCallback);
      }
      else
      {
        SelectGridCell(-1, StealGems_SelectGridCellCallback);
      }
    }

    protected static void StealGems_ConfirmedCallback()
    {
      WPGame.Instance.StartCoroutine(StealGems_ConfirmedCoroutine());
    }

    /// <summary>
    /// After the stamp effect, the ownership, owner and modifier-or-color tests are checked again
    /// on the copied cells, because the board can change while the effect plays. Passing blocks
    /// that are not being destroyed move to the ability owner.
    /// </summary>
    private static IEnumerator StealGems_ConfirmedCoroutine()
    {
      var abilityState = WPGame.Instance.currentAbilityState;
      var selectedGridCells = new List<PZGameGridCell>(AbilityHelp.Instance.SelectedGridCells);
      if (abilityState.Owner == PlayerType.User)
      {
        AbilityHelp.Instance.Hide();
      }

      yield return BattleHudAbilityEffectsController.Instance.StartCoroutine(BattleHudAbilityEffectsController.Instance.StampEffectSequenceCo(abilityState, selectedGridCells, false));

      var ownerPlayerIndex = abilityState.Owner.IntValue;
      // The willChangeOrBeDestroyed check from selection is not repeated here; isBeingDestroyed is
      // checked instead.
      foreach (var gc in selectedGridCells)
      {
        if (gc != null && gc.block != null && gc.block.HasOwnership() && gc.block.ownerPlayerIndex != ownerPlayerIndex &&
            ((gemModifier != GemModifier.None && gc.block.gemModifier == gemModifier) ||
             (gemType == GemType.None || gc.block.gemType == gemType)))
        {
          if (!gc.block.isBeingDestroyed)
          {
            gc.block.SetGemOwner(ownerPlayerIndex);
            BattleHudAbilityEffectsController.Instance.DestroyStampsOnBoard(gc.block);
            BattleHudVFXController.Instance.InstantiateGemMatchFX(gc, PZGameBlock.DestroyType.Ability);
          }
        }
      }

      PZGame.Instance.WaitAndDropBlocks();
    }

    /// <summary>
    /// True only for ActiveAbility and PassiveAbility trigger types; every other type returns
    /// false.
    /// </summary>
    public static bool IsBoostableAbility(ScriptTriggerType triggerType)
    {
      switch (triggerType)
      {
        case ScriptTriggerType.ActiveAbility:
        case ScriptTriggerType.PassiveAbility:
          return true;
      }

      return false;
    }

    /// <summary>
    /// False only for Trap and Countdown trigger types; every other type returns true.
    /// </summary>
    public static bool ShouldChangeGameState(ScriptTriggerType triggerType)
    {
      switch (triggerType)
      {
        case ScriptTriggerType.Trap:
        case ScriptTriggerType.Countdown:
          return false;
      }

      return true;
	}

    /// <summary>
    /// Area-mode selection: each chosen anchor adds an areaXSize by areaYSize block of cells, and
    /// choosing a selected cell again clears the whole selection.
    /// </summary>
    protected static void ChooseAreaAndModify_SelectGridCellCallback(PZGameGridCell gc)
    {
      GridCellSelected(gc, ChooseAreaAndModify_SelectGridCellCallback, ChooseAreaAndModify_ConfirmedCallback, false, false, true, areaXSize, areaYSize);
    }

    protected static void ChooseAreaAndModify_ConfirmedCallback()
    {
      WPGame.Instance.StartCoroutine(ChooseAreaAndModify_ConfirmedCoroutine());
    }

    /// <summary>
    /// Area counterpart of the row modify coroutine, with the same visibility-gated stamp and
    /// per-cell SetGemModifier.
    /// </summary>
    private static IEnumerator ChooseAreaAndModify_ConfirmedCoroutine()
    {
      var abilityState = WPGame.Instance.currentAbilityState;
      var selectedGridCells = new List<PZGameGridCell>(AbilityHelp.Instance.SelectedGridCells);
      if (abilityState.Owner == PlayerType.User)
      {
        AbilityHelp.Instance.Hide();
      }

      if (GemModifierDataManager.IsGemModifierVisible(gemModifier, abilityState.Owner.IntValue))
      {
        yield return BattleHudAbilityEffectsController.Instance.StartCoroutine(BattleHudAbilityEffectsController.Instance.StampEffectSequenceCo(abilityState, selectedGridCells, false));
      }

      for (var j = 0; j < selectedGridCells.Count; j++)
      {
        PZGameGridCell pZGameGridCell2 = selectedGridCells[j];
        if (pZGameGridCell2 != null && pZGameGridCell2.block != null)
        {
          if (!PZGameBoard.Instance.SetGemModifier(abilityState.Owner.IntValue, pZGameGridCell2, gemModifier, gemModifierParam1, gemModifierParam2, gemModifierAbilityState) && GemModifierDataManager.IsGemModifierVisible(gemModifier, abilityState.Owner.IntValue))
          {
            BattleHudVFXController.Instance.InstantiateGemMatchFX(pZGameGridCell2, PZGameBlock.DestroyType.Ability);
          }

          BattleHudAbilityEffectsController.Instance.DestroyStampsOnBoard(pZGameGridCell2.block);
        }
      }

      PZGame.Instance.WaitAndDropBlocks();
    }

    protected static void ChooseAreaAndDestroy_SelectGridCellCallback(PZGameGridCell gc)
    {
      GridCellSelected(gc, ChooseAreaAndDestroy_SelectGridCellCallback, ChooseAreaAndDestroy_ConfirmedCallback, false, false, true, areaXSize, areaYSize);
    }

    protected static void ChooseAreaAndDestroy_ConfirmedCallback()
    {
      WPGame.Instance.StartCoroutine(ChooseAreaAndDestroy_ConfirmedCoroutine());
    }

	/// <summary>
	/// Same one-cell-match destroy loop as the other destroy coroutines, applied to the area's
	/// cells under its own damage group label.
	/// </summary>
	private static IEnumerator ChooseAreaAndDestroy_ConfirmedCoroutine()
	{
		var abilityState = WPGame.Instance.currentAbilityState;
		var selectedGridCells = new List<PZGameGridCell>(AbilityHelp.Instance.SelectedGridCells);
		if (abilityState.Owner == PlayerType.User)
		{
			AbilityHelp.Instance.Hide();
		}

		yield return BattleHudAbilityEffectsController.Instance.StartCoroutine(BattleHudAbilityEffectsController.Instance.StampEffectSequenceCo(abilityState, selectedGridCells, false));

		var damageGroup = new CalculatedDamageAndHealingGroups($"{CalculatedNumberType.AbilityGems}_ChooseAreaAndDestroy");
		for (int j = 0; j < selectedGridCells.Count; j++)
		{
			PZGameGridCell pZGameGridCell2 = selectedGridCells[j];
			if (pZGameGridCell2 != null && pZGameGridCell2.block != null && !pZGameGridCell2.block.isBeingDestroyed)
			{
				WPGame.Instance.MatchList.Clear();
				var gemMatch = new GemMatch();
				gemMatch.Add(pZGameGridCell2);
				WPGame.Instance.MatchList.Add(gemMatch);
				BattleHudVFXController.Instance.TriggerMatchEffect(gemMatch, false);
				PZGame.Instance.DestroyBlock(pZGameGridCell2.block, gemMatch, damageGroup);
			}
		}

		PZGame.Instance.WaitAndDropBlocks();
	}

    protected static void ChooseAreaAndSwapColor_SelectGridCellCallback(PZGameGridCell gc)
    {
      GridCellSelected(gc, ChooseAreaAndSwapColor_SelectGridCellCallback, ChooseAreaAndSwapColor_ConfirmedCallback, false, false, true, areaXSize, areaYSize);
    }

    protected static void ChooseAreaAndSwapColor_ConfirmedCallback()
    {
      WPGame.Instance.StartCoroutine(ChooseAreaAndSwapColor_ConfirmedCoroutine());
    }

	/// <summary>
	/// Recolors every block in the selected area to gemType, not gemType2.
	/// </summary>
	private static IEnumerator ChooseAreaAndSwapColor_ConfirmedCoroutine()
	{
		var abilityState = WPGame.Instance.currentAbilityState;
		var selectedGridCells = new List<PZGameGridCell>(AbilityHelp.Instance.SelectedGridCells);
		if (abilityState.Owner == PlayerType.User)
		{
			AbilityHelp.Instance.Hide();
		}

		yield return BattleHudAbilityEffectsController.Instance.StartCoroutine(BattleHudAbilityEffectsController.Instance.StampEffectSequenceCo(abilityState, selectedGridCells, false));

		for (int i = 0; i < selectedGridCells.Count; i++)
		{
			PZGameGridCell pZGameGridCell2 = selectedGridCells[i];
			if (pZGameGridCell2 != null && pZGameGridCell2.block != null)
			{
				pZGameGridCell2.block.ChangeGemType(gemType);
				BattleHudAbilityEffectsController.Instance.DestroyStampsOnBoard(pZGameGridCell2.block);
				BattleHudVFXController.Instance.InstantiateGemMatchFX(pZGameGridCell2, PZGameBlock.DestroyType.Ability);
			}
		}

		PZGame.Instance.WaitAndDropBlocks();
	}

    protected static void ChooseAreaAndShuffle_SelectGridCellCallback(PZGameGridCell gc)
    {
      GridCellSelected(gc, ChooseAreaAndShuffle_SelectGridCellCallback, ChooseAreaAndShuffle_ConfirmedCallback, false, false, true, areaXSize, areaYSize);
    }

    protected static void ChooseAreaAndShuffle_ConfirmedCallback()
    {
      WPGame.Instance.StartCoroutine(ChooseAreaAndShuffle_ConfirmedCoroutine());
    }

    /// <summary>
    /// Finds the bounding rectangle of the occupied selected cells and shuffles that rectangle.
    /// Example: occupied cells in columns 2 to 4 and rows 1 to 2 start ShuffleCoroutine(null, 2, 1,
    /// 3, 2).
    /// </summary>
    private static IEnumerator ChooseAreaAndShuffle_ConfirmedCoroutine()
    {
      var abilityState = WPGame.Instance.currentAbilityState;
      var selectedGridCells = new List<PZGameGridCell>(AbilityHelp.Instance.SelectedGridCells);
      if (abilityState.Owner == PlayerType.User)
      {
        AbilityHelp.Instance.Hide();
      }

      yield return BattleHudAbilityEffectsController.Instance.StartCoroutine(BattleHudAbilityEffectsController.Instance.StampEffectSequenceCo(abilityState, selectedGridCells, false));

      // -1 marks "not yet set". Grid indices are non-negative, so the first occupied cell replaces
      // every bound.
      var minX = -1;
      var minY = -1;
      var maxX = -1;
      var maxY = -1;

      for (var i = 0; i < selectedGridCells.Count; i++)
      {
        PZGameGridCell pZGameGridCell = selectedGridCells[i];
        if (pZGameGridCell != null && pZGameGridCell.block != null)
        {
          BattleHudAbilityEffectsController.Instance.DestroyStampsOnBoard(pZGameGridCell.block);

          if (minX < 0 || pZGameGridCell.gridColumn < minX)
          {
            minX = pZGameGridCell.gridColumn;
          }
          if (minY < 0 || pZGameGridCell.gridRow < minY)
          {
            minY = pZGameGridCell.gridRow;
          }
          if (maxX < 0 || pZGameGridCell.gridColumn > maxX)
          {
            maxX = pZGameGridCell.gridColumn;
          }
          if (maxY < 0 || pZGameGridCell.gridRow > maxY)
          {
            maxY = pZGameGridCell.gridRow;
          }
        }
      }

      // If no selected cell still held a block, minX stays -1 and the shuffle is skipped, but
      // blocks are still dropped.
      if (minX >= 0 && minY >= 0 && maxX - minX >= 0 && maxY - minY >= 0)
      {
        // Width and height are inclusive: maxX - minX + 1. A single cell gives a 1 by 1 shuffle.
        yield return BattleHudAbilityEffectsController.Instance.StartCoroutine(PZGameBoard.Instance.ShuffleCoroutine(null, minX, minY, maxX - minX + 1, maxY - minY + 1));
      }

      PZGame.Instance.WaitAndDropBlocks();
    }

    protected static void ChooseGemsByColorAndDestroy_SelectGridCellCallback(PZGameGridCell gc)
    {
      // Only cells whose color matches gemType under MatchAll rules, or the null finish signal,
      // are accepted.
      if (gc == null || (gc.block != null && PZGameBlock.DoBlockColorsMatch(gc.block.gemType, gemType, PZGameBlock.BlockColorMatchType.MatchAll)))
      {
        GridCellSelected(gc, ChooseGemsByColorAndDestroy_SelectGridCellCallback, ChooseGemsByColorAndDestroy_ConfirmedCallback);
      }
      else
      {
        SelectGridCell(-1, ChooseGemsByColorAndDestroy_SelectGridCellCallback);
      }
    }

    protected static void ChooseGemsByColorAndDestroy_ConfirmedCallback()
    {
      WPGame.Instance.StartCoroutine(ChooseGemsByColorAndDestroy_ConfirmedCoroutine());
    }

	/// <summary>
	/// Same one-cell-match destroy loop, applied to the color-filtered picks under the ByColor
	/// damage group label.
	/// </summary>
	private static IEnumerator ChooseGemsByColorAndDestroy_ConfirmedCoroutine()
	{
		var abilityState = WPGame.Instance.currentAbilityState;
		var selectedGridCells = new List<PZGameGridCell>(AbilityHelp.Instance.SelectedGridCells);
		if (abilityState.Owner == PlayerType.User)
		{
			AbilityHelp.Instance.Hide();
		}

		yield return BattleHudAbilityEffectsController.Instance.StartCoroutine(BattleHudAbilityEffectsController.Instance.StampEffectSequenceCo(abilityState, selectedGridCells, false));

		var damageGroup = new CalculatedDamageAndHealingGroups($"{CalculatedNumberType.AbilityGems}_ChooseGemsByColorAndDestroy");
		for (int i = 0; i < selectedGridCells.Count; i++)
		{
			var pZGameGridCell = selectedGridCells[i];
			if (pZGameGridCell != null && pZGameGridCell.block != null && !pZGameGridCell.block.isBeingDestroyed)
			{
				WPGame.Instance.MatchList.Clear();
				var gemMatch = new GemMatch();
				gemMatch.Add(pZGameGridCell);
				WPGame.Instance.MatchList.Add(gemMatch);
				BattleHudVFXController.Instance.TriggerMatchEffect(gemMatch, false);
				PZGame.Instance.DestroyBlock(pZGameGridCell.block, gemMatch, damageGroup);
			}
		}

		PZGame.Instance.WaitAndDropBlocks();
	}

    protected static void ChooseGemsByColorAndDestroy_UpdateCallback()
    {
      if (PZGameBoard.Instance.GetBlockCount() <= 0 && PZGame.Instance.IsDoneDestroyingBlocks())
      {
        PZGame.Instance.Reshuffle();
      }
    }

    protected static void ChooseGemsByColorAndModify_SelectGridCellCallback(PZGameGridCell gc)
    {
      // Same color filter as the ByColor destroy selection, here leading to the modify confirm.
      if (gc == null || (gc.block != null && PZGameBlock.DoBlockColorsMatch(gc.block.gemType, gemType, PZGameBlock.BlockColorMatchType.MatchAll)))
      {
        GridCellSelected(gc, ChooseGemsByColorAndModify_SelectGridCellCallback, ChooseGemsByColorAndModify_ConfirmedCallback);
      }
      else
      {
        SelectGridCell(-1, ChooseGemsByColorAndModify_SelectGridCellCallback);
      }
    }

    protected static void ChooseGemsByColorAndModify_ConfirmedCallback()
    {
      WPGame.Instance.StartCoroutine(ChooseGemsByColorAndModify_ConfirmedCoroutine());
    }

	/// <summary>
	/// Applies the shared modifier settings to each color-filtered pick, with the stamp effect
	/// shown only when the modifier is visible.
	/// </summary>
	private static IEnumerator ChooseGemsByColorAndModify_ConfirmedCoroutine()
	{
		var abilityState = WPGame.Instance.currentAbilityState;
		var selectedGridCells = new List<PZGameGridCell>(AbilityHelp.Instance.SelectedGridCells);
		if (abilityState.Owner == PlayerType.User)
		{
			AbilityHelp.Instance.Hide();
		}

		if (GemModifierDataManager.IsGemModifierVisible(gemModifier, abilityState.Owner.IntValue))
		{
			yield return BattleHudAbilityEffectsController.Instance.StartCoroutine(BattleHudAbilityEffectsController.Instance.StampEffectSequenceCo(abilityState, selectedGridCells, false));
		}

		for (int i = 0; i < selectedGridCells.Count; i++)
		{
			PZGameGridCell pZGameGridCell2 = selectedGridCells[i];
			if (pZGameGridCell2 != null && pZGameGridCell2.block != null)
			{
				if (!PZGameBoard.Instance.SetGemModifier(abilityState.Owner.IntValue, pZGameGridCell2, gemModifier, gemModifierParam1, gemModifierParam2, gemModifierAbilityState) && GemModifierDataManager.IsGemModifierVisible(gemModifier, abilityState.Owner.IntValue))
				{
					BattleHudVFXController.Instance.InstantiateGemMatchFX(pZGameGridCell2, PZGameBlock.DestroyType.Ability);
				}

				BattleHudAbilityEffectsController.Instance.DestroyStampsOnBoard(pZGameGridCell2.block);
			}
		}

		PZGame.Instance.WaitAndDropBlocks();
	}

    protected static void ChooseGemsByColorAndModify_UpdateCallback()
    {
      if (PZGameBoard.Instance.GetBlockCount() <= 0 && PZGame.Instance.IsDoneDestroyingBlocks())
      {
        PZGame.Instance.Reshuffle();
      }
    }

    protected static void ChooseGemsByColorAndSwapColor_SelectGridCellCallback(PZGameGridCell gc)
    {
      // gemType is the color that may be picked; the confirm step recolors the picks to gemType2.
      if (gc == null || (gc.block != null && PZGameBlock.DoBlockColorsMatch(gc.block.gemType, gemType, PZGameBlock.BlockColorMatchType.MatchAll)))
      {
        GridCellSelected(gc, ChooseGemsByColorAndSwapColor_SelectGridCellCallback, ChooseGemsByColorAndSwapColor_ConfirmedCallback);
      }
      else
      {
        SelectGridCell(-1, ChooseGemsByColorAndSwapColor_SelectGridCellCallback);
      }
    }

    protected static void ChooseGemsByColorAndSwapColor_ConfirmedCallback()
    {
      WPGame.Instance.StartCoroutine(ChooseGemsByColorAndSwapColor_ConfirmedCoroutine());
    }

    /// <summary>
    /// Recolors each picked block to gemType2, then removes its stamps and spawns a match effect.
    /// </summary>
    private static IEnumerator ChooseGemsByColorAndSwapColor_ConfirmedCoroutine()
    {
      var abilityState = WPGame.Instance.currentAbilityState;
      var selectedGridCells = new List<PZGameGridCell>(AbilityHelp.Instance.SelectedGridCells);
      if (abilityState.Owner == PlayerType.User)
      {
        AbilityHelp.Instance.Hide();
      }

      yield return BattleHudAbilityEffectsController.Instance.StartCoroutine(BattleHudAbilityEffectsController.Instance.StampEffectSequenceCo(abilityState, selectedGridCells, false));

      for (var i = 0; i < selectedGridCells.Count; i++)
      {
        PZGameGridCell pZGameGridCell = selectedGridCells[i];
        if (pZGameGridCell != null && pZGameGridCell.block != null)
        {
          pZGameGridCell.block.ChangeGemType(gemType2);
          BattleHudAbilityEffectsController.Instance.DestroyStampsOnBoard(pZGameGridCell.block);
          BattleHudVFXController.Instance.InstantiateGemMatchFX(pZGameGridCell, PZGameBlock.DestroyType.Ability);
        }
      }

      PZGame.Instance.WaitAndDropBlocks();
    }

    protected static void ChooseGemsByColorAndSwapColor_UpdateCallback()
    {
      if (PZGameBoard.Instance.GetBlockCount() <= 0 && PZGame.Instance.IsDoneDestroyingBlocks())
      {
        PZGame.Instance.Reshuffle();
      }
     }

    protected static void ChooseShuffleRow_SelectGridCellCallback(PZGameGridCell gc)
    {
      GridCellSelected(gc, ChooseShuffleRow_SelectGridCellCallback, ChooseShuffleRow_ConfirmedCallback, true);
    }

    /// <summary>
    /// Builds two lists from the selected rows: the occupied cells used for stamping, and the row
    /// indices to shuffle. The panel is hidden for a User owner before the shuffle coroutine starts
    /// on WPGame.
    /// </summary>
    protected static void ChooseShuffleRow_ConfirmedCallback()
    {
      var abilityState = WPGame.Instance.currentAbilityState;
      var pZGameBoard = PZGameBoard.Instance;
      var selectedGridCells = new List<PZGameGridCell>();
      var selectedGridRows = new List<int>();
      for (var i = 0; i < AbilityHelp.Instance.SelectedRows.Count; i++)
      {
        var row = AbilityHelp.Instance.SelectedRows[i].gridRow;
        selectedGridRows.Add(row);
        // Only cells that hold blocks are collected, so empty cells get no stamp.
        for (var j = 0; j < pZGameBoard.gridWidth; j++)
        {
          var gc = PZGameBoard.Instance.GetGridCell(j, row);
          if (gc != null && gc.block != null)
          {
            selectedGridCells.Add(gc);
          }
        }
      }

      if (abilityState.Owner == PlayerType.User)
      {
        AbilityHelp.Instance.Hide();
      }

      WPGame.Instance.StartCoroutine(ShuffleRowsCoroutine(abilityState, selectedGridCells, selectedGridRows));
    }

    protected static void ChooseShuffleColumn_SelectGridCellCallback(PZGameGridCell gc)
    {
      GridCellSelected(gc, ChooseShuffleColumn_SelectGridCellCallback, ChooseShuffleColumn_ConfirmedCallback, false, true);
    }

    /// <summary>
    /// Column version: collects the occupied cells and column indices of each selected column, then
    /// starts ShuffleColumnsCoroutine.
    /// </summary>
    protected static void ChooseShuffleColumn_ConfirmedCallback()
    {
      var abilityState = WPGame.Instance.currentAbilityState;
      var pZGameBoard = PZGameBoard.Instance;
      var selectedGridCells = new List<PZGameGridCell>();
      var selectedGridColumns = new List<int>();
      for (var i = 0; i < AbilityHelp.Instance.SelectedColumns.Count; i++)
      {
        var column = AbilityHelp.Instance.SelectedColumns[i].gridColumn;
        selectedGridColumns.Add(column);
        for (var j = 0; j < pZGameBoard.gridHeight; j++)
        {
          var gc = PZGameBoard.Instance.GetGridCell(column, j);
          if (gc != null && gc.block != null)
          {
            selectedGridCells.Add(gc);
          }
        }
      }

      if (abilityState.Owner == PlayerType.User)
      {
        AbilityHelp.Instance.Hide();
      }

      WPGame.Instance.StartCoroutine(ShuffleColumnsCoroutine(abilityState, selectedGridCells, selectedGridColumns));
    }

    protected static void ChooseSwapRow_SelectGridCellCallback(PZGameGridCell gc)
    {
      GridCellSelected(gc, ChooseSwapRow_SelectGridCellCallback, ChooseSwapRow_ConfirmedCallback, true);
    }

    /// <summary>
    /// Same lists as the shuffle-row confirm. The order of SelectedRows sets the chain of
    /// neighbouring pair swaps in SwapRowsCoroutine.
    /// </summary>
    protected static void ChooseSwapRow_ConfirmedCallback()
    {
      var abilityState = WPGame.Instance.currentAbilityState;
      var pZGameBoard = PZGameBoard.Instance;
      var selectedGridCells = new List<PZGameGridCell>();
      var selectedGridRows = new List<int>();
      for (var i = 0; i < AbilityHelp.Instance.SelectedRows.Count; i++)
      {
        var row = AbilityHelp.Instance.SelectedRows[i].gridRow;
        selectedGridRows.Add(row);
        for (var j = 0; j < pZGameBoard.gridWidth; j++)
        {
          var gc = PZGameBoard.Instance.GetGridCell(j, row);
          if (gc != null && gc.block != null)
          {
            selectedGridCells.Add(gc);
          }
        }
      }

      if (abilityState.Owner == PlayerType.User)
      {
        AbilityHelp.Instance.Hide();
      }

      WPGame.Instance.StartCoroutine(SwapRowsCoroutine(abilityState, selectedGridCells, selectedGridRows));
    }

    protected static void ChooseSwapColumn_SelectGridCellCallback(PZGameGridCell gc)
    {
      GridCellSelected(gc, ChooseSwapColumn_SelectGridCellCallback, ChooseSwapColumn_ConfirmedCallback, false, true);
    }

    /// <summary>
    /// Same lists as the shuffle-column confirm. The order of SelectedColumns sets the pair-swap
    /// chain in SwapColumnsCoroutine.
    /// </summary>
    protected static void ChooseSwapColumn_ConfirmedCallback()
    {
      var abilityState = WPGame.Instance.currentAbilityState;
      var pZGameBoard = PZGameBoard.Instance;
      var selectedGridCells = new List<PZGameGridCell>();
      var selectedGridColumns = new List<int>();
      for (var i = 0; i < AbilityHelp.Instance.SelectedColumns.Count; i++)
      {
        var column = AbilityHelp.Instance.SelectedColumns[i].gridColumn;
        selectedGridColumns.Add(column);
        for (var j = 0; j < pZGameBoard.gridHeight; j++)
        {
          var gc = PZGameBoard.Instance.GetGridCell(column, j);
          if (gc != null && gc.block != null)
          {
            selectedGridCells.Add(gc);
          }
        }
      }

      if (abilityState.Owner == PlayerType.User)
      {
        AbilityHelp.Instance.Hide();
      }

      WPGame.Instance.StartCoroutine(SwapColumnsCoroutine(abilityState, selectedGridCells, selectedGridColumns));
	  }

	/// <summary>
	/// Sort entry for the priority helpers: priority is the score and param holds the grid cell as
	/// an object. The helpers here only read priority back.
	/// </summary>
	protected class SortItem
    {
      public int priority;

      public object param;
    }
  }
}
