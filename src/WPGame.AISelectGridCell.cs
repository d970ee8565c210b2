/*
 * Runs the AI's cell choice for an ability that asks its owner to pick grid cells, as a Unity
 * coroutine on the game singleton. For each requested selection it checks the ability's trigger
 * script name and scores candidate cells, columns, rows or areas on the shared board. The best
 * score wins, ties are broken at random, and a random free cell is used when nothing scores. Each
 * pick goes to the caller's callback, followed by a pause. The "modify" scripts hand off to a
 * companion coroutine and read its answer from a shared field. Some scripts recolor blocks in
 * place to test the result, then restore them before the next yield. When all picks are done, the
 * game state and input mode are restored and the callback is sent null to mark the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class WPGame : MisaFen.Singleton<WPGame>
{
    #region AI

    /// <summary>
    /// Coroutine that makes up to selectionCount picks for the owner of the ability. Each pick is
    /// passed to the callback. The trigger script decides how candidates are scored, and
    /// matchGemType narrows candidates only for the "ByColor" scripts, and only when it is not
    /// GemType.None. Board recoloring done while scoring is always undone before the next yield, so
    /// other coroutines never see it. The method ends by sending null to the callback.
    /// </summary>
    IEnumerator PlayerAI_SelectGridCell(AbilityState ability, int selectionCount, System.Action<PZGameGridCell> callback, System.Action updateCallback, GemType matchGemType)
    {
        PlayerState player = ability.OwnerPlayer;
        int playerIndex = ability.Owner.IntValue;
        // runningAI and the ability-input game state stay set for the whole run. They are cleared
        // at the end, after all picks and their waits.
        runningAI = true;
        mGameState = playerIndex == 0 ? GameState.P1AbilityUserInput : GameState.P2AbilityUserInput;
        // Index of the opposing player, used only by ChooseModifiedGemAndDestroy to find gems
        // carrying that player's modifier.
        int otherPlayerIndex = playerIndex == 0 ? 1 : 0;

        PZGameBoard board = PZGameBoard.Instance;

        // Each iteration makes one pick. Cells that AbilityHelp already reports as selected are
        // skipped by every strategy and by the random fallback.
        for (int loop = 0; loop < selectionCount; loop++)
        {
            PZGameGridCell selectedGridcell = null;

            if (ability != null)
            {
                // The dispatch is by exact string. A trigger script with no matching case falls to
                // default and gets a random cell.
                switch(ability.Item.Form.TriggerScript)
                {
                    case "ChooseColumnAndDestroy":
                        {
                            // Choose a column to try to match gems from.
                            // Get an already selected block, since all column selecting abilities currently only require the initial block and ignore the rest.
                            List<PZGameBlock> ignoredBlocks = new List<PZGameBlock>();
                            // Blocks in cells that are already selected are passed to
                            // CacheAIPriority as ignored blocks, so the score of a new candidate
                            // is computed with those blocks left out.
                            foreach (PZGameGridCell selected in AbilityHelp.Instance.SelectedGridCells)
                            {
                                if (selected != null && selected.block != null)
                                {
                                    ignoredBlocks.Add(selected.block);
                                }
                            }
                            // Maps each score to the candidates that reached it. A candidate is
                            // only stored when its score is at least the running maximum. That
                            // means the list under the final maximum holds every candidate tied at
                            // that score. Example: columns scoring 5, 3, 7, 7 give {5:[0],
                            // 7:[2,3]}, and the pick is made at random from columns 2 and 3.
                            Dictionary<int, List<int>> columnPrioritiesDict = new Dictionary<int, List<int>>();
                            // Starting at int.MinValue lets the first scored candidate always be
                            // recorded, even when its score is negative.
                            int maxPriority = int.MinValue;
                            for (int x = 0; x < board.gridWidth; x++)
                            {
                                // All unselected blocks in column x form one GemMatch. The column
                                // is scored as a single group, as if the whole column were
                                // destroyed together.
                                GemMatch gemMatch = new GemMatch(false);
                                for (int y = 0; y < board.gridHeight; y++)
                                {
                                    PZGameGridCell gridcell = board.GetGridCell(x, y);
                                    if (gridcell != null && gridcell.block != null && !AbilityHelp.Instance.IsGridCellSelected(gridcell))
                                    {
                                        gemMatch.Add(gridcell);
                                    }
                                }

                                // Columns with no unselected blocks are skipped, so an empty or
                                // fully selected column can never be picked.
                                if (gemMatch.matches.Count > 0)
                                {
                                    gemMatch.CacheAIPriority(false, player.GetAILookaheadLevel(), player.pinned, player.inSubmission, ignoredBlocks, null, null);
                                    int cachedAIPriority = gemMatch.CachedAIPriority;
                                    // Using >= rather than > keeps later candidates with equal
                                    // scores, so ties go into the same list instead of favoring
                                    // the lowest index.
                                    if (cachedAIPriority >= maxPriority)
                                    {
                                        maxPriority = cachedAIPriority;
                                        if (columnPrioritiesDict.ContainsKey(maxPriority))
                                        {
                                            columnPrioritiesDict[maxPriority].Add(x);
                                        }
                                        else
                                        {
                                            List<int> columnsList = new List<int>();
                                            columnsList.Add(x);
                                            columnPrioritiesDict[maxPriority] = columnsList;
                                        }
                                    }
                                }
                            }
                            // If the dictionary is not empty, maxPriority is the key of the last
                            // insert, so the lookup below always finds an entry.
                            if (columnPrioritiesDict.Count > 0)
                            {
                                List<int> columns = columnPrioritiesDict[maxPriority];
                                // A column is reported by its cell at y = 0. The ability only
                                // needs that first cell to know which column was chosen.
                                selectedGridcell = board.GetGridCell(columns[LORNETIARandom.GetRandomIndex(columns.Count)], 0);
                            }
                        }
                        break;
                    case "ChooseColumnAndModify":
                        // Choose a column to try to modify gems from.
                        yield return StartCoroutine(PlayerAI_SelectGridCellForChooseAndModify(ability, true, false, false, 0, 0, false, GemType.None));
                        selectedGridcell = PlayerAI_SelectGridCellForChooseAndModify_selectedGridcell;
                        break;
                    case "ChooseGemsAndDestroy":
                    case "ChooseModifiedGemAndDestroy":
                    case "ChooseGemsByColorAndDestroy":
                        {
                            // Choose a single gem to try to match from.
                            bool requireOwnerModified = ability.Item.Form.TriggerScript == "ChooseModifiedGemAndDestroy";
                            bool matchColor = ability.Item.Form.TriggerScript == "ChooseGemsByColorAndDestroy" && matchGemType != GemType.None;
                            // Get an already selected block, since all column selecting abilities currently only require the initial block and ignore the rest.
                            List<PZGameBlock> ignoredBlocks = new List<PZGameBlock>();
                            foreach (PZGameGridCell selected in AbilityHelp.Instance.SelectedGridCells)
                            {
                                if (selected != null && selected.block != null)
                                {
                                    ignoredBlocks.Add(selected.block);
                                }
                            }
                            Dictionary<int, List<PZGameGridCell>> gridcellPriorityDict = new Dictionary<int, List<PZGameGridCell>>();
                            int maxPriority = int.MinValue;
                            for (int x = 0; x < board.gridWidth; x++)
                            {
                                for (int y = 0; y < board.gridHeight; y++)
                                {
                                    PZGameGridCell gridcell = board.GetGridCell(x, y);
                                    if (gridcell != null && gridcell.block != null)
                                    {
                                        // Blocks with no modifier from the other player are
                                        // skipped in modified-gem mode, however high they would
                                        // score.
                                        if (requireOwnerModified && gridcell.block.GetGemModifierForOwner(otherPlayerIndex) == GemModifier.None)
                                            continue;
                                        // Under MatchAll, only blocks whose color matches
                                        // matchGemType are kept.
                                        if (matchColor && !PZGameBlock.DoBlockColorsMatch(gridcell.block.gemType, matchGemType, PZGameBlock.BlockColorMatchType.MatchAll))
                                            continue;
                                        if (!AbilityHelp.Instance.IsGridCellSelected(gridcell))
                                        {
                                            // Each remaining cell is scored on its own as a
                                            // one-block GemMatch, using the same lookahead and
                                            // player-state inputs as the column and row cases.
                                            GemMatch gemMatch = new GemMatch(false);
                                            gemMatch.Add(gridcell);
                                            gemMatch.CacheAIPriority(false, player.GetAILookaheadLevel(), player.pinned, player.inSubmission, ignoredBlocks, null, null);
                                            int cachedAIPriority = gemMatch.CachedAIPriority;
                                            if (cachedAIPriority >= maxPriority)
                                            {
                                                maxPriority = cachedAIPriority;
                                                if (gridcellPriorityDict.ContainsKey(maxPriority))
                                                {
                                                    gridcellPriorityDict[maxPriority].Add(gridcell);
                                                }
                                                else
                                                {
                                                    List<PZGameGridCell> gridcellsList = new List<PZGameGridCell>();
                                                    gridcellsList.Add(gridcell);
                                                    gridcellPriorityDict[maxPriority] = gridcellsList;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            if (gridcellPriorityDict.Count > 0)
                            {
                                List<PZGameGridCell> gridcells = gridcellPriorityDict[maxPriority];
                                selectedGridcell = gridcells[LORNETIARandom.GetRandomIndex(gridcells.Count)];
                            }
                        }
                        break;
                    case "ChooseGemsAndModify":
                    case "ChooseGemsByColorAndModify":
                        {
                            // Choose a single gem to try to modify.
                            bool shouldMatchColor = ability.Item.Form.TriggerScript == "ChooseGemsByColorAndModify" && matchGemType != GemType.None;
                            yield return StartCoroutine(PlayerAI_SelectGridCellForChooseAndModify(ability, false, false, false, 0, 0, shouldMatchColor, matchGemType));
                            selectedGridcell = PlayerAI_SelectGridCellForChooseAndModify_selectedGridcell;
                        }
                        break;
                    case "ChooseGemsAndSwapColor":
                    case "ChooseGemsByColorAndSwapColor":
                        {
                            // Choose a single gem to swap its color, resulting in a match if this selects one or more gems.
                            bool matchColor = ability.Item.Form.TriggerScript == "ChooseGemsByColorAndSwapColor" && matchGemType != GemType.None;
                            // The color the chosen gem would become is read from
                            // TriggerVal2.MinVal and cast to GemType.
                            GemType swapGemType = (GemType)ability.Item.Form.triggerScriptData.TriggerVal2.MinVal;
                            List<PZGameBlock> ignoredBlocks = new List<PZGameBlock>();
                            List<GemType> ignoredBlockGemTypes = new List<GemType>();
                            foreach (PZGameGridCell selected in AbilityHelp.Instance.SelectedGridCells)
                            {
                                if (selected != null && selected.block != null)
                                {
                                    ignoredBlocks.Add(selected.block);
                                    ignoredBlockGemTypes.Add(selected.block.gemType);
                                    // Blocks that are already selected are recolored to the swap
                                    // color for the whole scan. That way each candidate is judged
                                    // as if the earlier picks had already been recolored. Their
                                    // original colors are kept in the parallel list
                                    // ignoredBlockGemTypes.
                                    selected.block.gemType = swapGemType;
                                }
                            }
                            Dictionary<int, List<PZGameGridCell>> gridcellPriorityDict = new Dictionary<int, List<PZGameGridCell>>();
                            int maxPriority = int.MinValue;
                            List<GemMatch> gemMatches = new List<GemMatch>();
                            for (int x = 0; x < board.gridWidth; x++)
                            {
                                for (int y = 0; y < board.gridHeight; y++)
                                {
                                    PZGameGridCell gridcell = board.GetGridCell(x, y);
                                    // Cells already of the swap color are skipped, because
                                    // recoloring them would change nothing.
                                    if (gridcell != null && gridcell.block != null && !AbilityHelp.Instance.IsGridCellSelected(gridcell) && gridcell.block.gemType != swapGemType)
                                    {
                                        if (matchColor && !PZGameBlock.DoBlockColorsMatch(gridcell.block.gemType, matchGemType, PZGameBlock.BlockColorMatchType.MatchAll))
                                            continue;
                                        GemType previousGemType = gridcell.block.gemType;
                                        // The candidate is recolored in place before the board is
                                        // searched for matches of 3 or more. The search covers the
                                        // whole board and is not limited to this cell.
                                        gridcell.block.gemType = swapGemType;
                                        gemMatches.Clear();
                                        PZGameBoard.Instance.FillListWithMatches(gemMatches, 3, false, player.GetAILookaheadLevel());
                                        if (gemMatches.Count > 0)
                                        {
                                            // The score of the first match found by the board
                                            // search stands for the whole recolor.
                                            int cachedAIPriority = gemMatches[0].CachedAIPriority;
                                            if (cachedAIPriority >= maxPriority)
                                            {
                                                maxPriority = cachedAIPriority;
                                                if (gridcellPriorityDict.ContainsKey(maxPriority))
                                                {
                                                    gridcellPriorityDict[maxPriority].Add(gridcell);
                                                }
                                                else
                                                {
                                                    List<PZGameGridCell> gridcells = new List<PZGameGridCell>();
                                                    gridcells.Add(gridcell);
                                                    gridcellPriorityDict[maxPriority] = gridcells;
                                                }
                                            }
                                        }
                                        // The candidate's color is restored before the next cell
                                        // is tried. Without this, earlier test recolors would
                                        // build up and distort every later search.
                                        gridcell.block.gemType = previousGemType;
                                    }
                                }
                            }
                            if (gridcellPriorityDict.Count > 0)
                            {
                                List<PZGameGridCell> gridcells = gridcellPriorityDict[maxPriority];
                                selectedGridcell = gridcells[LORNETIARandom.GetRandomIndex(gridcells.Count)];
                            }
                            // The temporary colors of the already-selected blocks are undone by
                            // index, using the values saved in the scan above. This happens only
                            // after the choice has been made.
                            for(int b = 0; b < ignoredBlocks.Count; b++)
                            {
                                PZGameBlock block = ignoredBlocks[b];
                                if(block != null)
                                {
                                    block.gemType = ignoredBlockGemTypes[b];
                                }
                            }
                        }
                        break;
                    case "ChooseRowAndDestroy":
                        {
                            // Choose a row to try to match gems from.
                            // Get an already selected block, since all row selecting abilities currently only require the initial block and ignore the rest.
                            List<PZGameBlock> ignoredBlocks = new List<PZGameBlock>();
                            foreach (PZGameGridCell selected in AbilityHelp.Instance.SelectedGridCells)
                            {
                                if (selected != null && selected.block != null)
                                {
                                    ignoredBlocks.Add(selected.block);
                                }
                            }
                            Dictionary<int, List<int>> rowPrioritiesDict = new Dictionary<int, List<int>>();
                            int maxPriority = int.MinValue;
                            // This mirrors the column case with the axes swapped. Each row's
                            // unselected blocks are scored as one group.
                            for (int y = 0; y < board.gridHeight; y++)
                            {
                                GemMatch gemMatch = new GemMatch(false);
                                for (int x = 0; x < board.gridWidth; x++)
                                {
                                    PZGameGridCell gridcell = board.GetGridCell(x, y);
                                    if (gridcell != null && gridcell.block != null && !AbilityHelp.Instance.IsGridCellSelected(gridcell))
                                    {
                                        gemMatch.Add(gridcell);
                                    }
                                }

                                if (gemMatch.matches.Count > 0)
                                {
                                    gemMatch.CacheAIPriority(false, player.GetAILookaheadLevel(), player.pinned, player.inSubmission, ignoredBlocks, null, null);
                                    int cachedAIPriority = gemMatch.CachedAIPriority;
                                    if (cachedAIPriority >= maxPriority && gemMatch.matches.Count > 0)
                                    {
                                        maxPriority = cachedAIPriority;
                                        if (rowPrioritiesDict.ContainsKey(maxPriority))
                                        {
                                            rowPrioritiesDict[maxPriority].Add(y);
                                        }
                                        else
                                        {
                                            List<int> rowsList = new List<int>();
                                            rowsList.Add(y);
                                            rowPrioritiesDict[maxPriority] = rowsList;
                                        }
                                    }
                                }
                            }
                            if (rowPrioritiesDict.Count > 0)
                            {
                                List<int> rows = rowPrioritiesDict[maxPriority];
                                // A row is reported by its cell at x = 0.
                                selectedGridcell = board.GetGridCell(0, rows[LORNETIARandom.GetRandomIndex(rows.Count)]);
                            }
                        }
                        break;
                    case "ChooseRowAndModify":
                        // Choose a row to try to modify gems from.
                        yield return StartCoroutine(PlayerAI_SelectGridCellForChooseAndModify(ability, false, true, false, 0, 0, false, GemType.None));
                        selectedGridcell = PlayerAI_SelectGridCellForChooseAndModify_selectedGridcell;
                        break;
                    case "StealGems":
                        // Choose gems to try to steal ownership for.
                        {
                            Dictionary<int, List<PZGameGridCell>> gridcellPriorityDict = new Dictionary<int, List<PZGameGridCell>>();
                            int maxPriority = int.MinValue;
                            for (int x = 0; x < board.gridWidth; x++)
                            {
                                for (int y = 0; y < board.gridHeight; y++)
                                {
                                    PZGameGridCell gridcell = board.GetGridCell(x, y);
                                    // Candidates must be owned by a player other than the AI,
                                    // carry a gem modifier, and not be in the middle of being
                                    // destroyed. These are the gems whose ownership can be taken.
                                    if (gridcell != null && gridcell.block != null && !AbilityHelp.Instance.IsGridCellSelected(gridcell) && gridcell.block.HasOwnership() && gridcell.block.ownerPlayerIndex != playerIndex && gridcell.block.gemModifier != GemModifier.None && !gridcell.block.isBeingDestroyed)
                                    {
                                        GemMatch gemMatch = new GemMatch(false);
                                        gemMatch.Add(gridcell);
                                        // Unlike the other cases, no ignored blocks are passed
                                        // here, and the AI's own PlayerState is given as the last
                                        // argument to the scoring call.
                                        gemMatch.CacheAIPriority(false, player.GetAILookaheadLevel(), player.pinned, player.inSubmission, null, null, player);
                                        int cachedAIPriority = gemMatch.CachedAIPriority;
                                        if (cachedAIPriority >= maxPriority)
                                        {
                                            maxPriority = cachedAIPriority;
                                            if (gridcellPriorityDict.ContainsKey(maxPriority))
                                            {
                                                gridcellPriorityDict[maxPriority].Add(gridcell);
                                            }
                                            else
                                            {
                                                List<PZGameGridCell> gridcellsList = new List<PZGameGridCell>();
                                                gridcellsList.Add(gridcell);
                                                gridcellPriorityDict[maxPriority] = gridcellsList;
                                            }
                                        }
                                    }
                                }
                            }
                            if (gridcellPriorityDict.Count > 0)
                            {
                                List<PZGameGridCell> gridcells = gridcellPriorityDict[maxPriority];
                                selectedGridcell = gridcells[LORNETIARandom.GetRandomIndex(gridcells.Count)];
                            }
                        }
                        break;
                    case "ChooseAreaAndModify":
                        {
                            // Choose an area to try to modify gems from.
                            int areaXSize = ability.Item.Form.triggerScriptData.TriggerVal1.MinVal.GetType() == typeof(int) && ability.Item.Form.triggerScriptData.TriggerVal1.MaxVal.GetType() == typeof(int) ? (int)ability.Item.Form.triggerScriptData.TriggerVal1.GetInterpolatedParamsValue(ability.Item.LevelGrowth) : 1;
                            int areaYSize = ability.Item.Form.triggerScriptData.TriggerVal2.MinVal.GetType() == typeof(int) && ability.Item.Form.triggerScriptData.TriggerVal2.MaxVal.GetType() == typeof(int) ? (int)ability.Item.Form.triggerScriptData.TriggerVal2.GetInterpolatedParamsValue(ability.Item.LevelGrowth) : 1;

                            yield return StartCoroutine(PlayerAI_SelectGridCellForChooseAndModify(ability, false, false, true, areaXSize, areaYSize, false, GemType.None));
                            selectedGridcell = PlayerAI_SelectGridCellForChooseAndModify_selectedGridcell;
                        }
                        break;
                    case "ChooseAreaAndDestroy":
                        {
                            // Choose an area to try to match gems from.
                            int areaXSize = ability.Item.Form.triggerScriptData.TriggerVal1.MinVal.GetType() == typeof(int) && ability.Item.Form.triggerScriptData.TriggerVal1.MaxVal.GetType() == typeof(int) ? (int)ability.Item.Form.triggerScriptData.TriggerVal1.GetInterpolatedParamsValue(ability.Item.LevelGrowth) : 1;
                            int areaYSize = ability.Item.Form.triggerScriptData.TriggerVal2.MinVal.GetType() == typeof(int) && ability.Item.Form.triggerScriptData.TriggerVal2.MaxVal.GetType() == typeof(int) ? (int)ability.Item.Form.triggerScriptData.TriggerVal2.GetInterpolatedParamsValue(ability.Item.LevelGrowth) : 1;
                            // Get an already selected block, since all area selecting abilities currently only require the initial block and ignore the rest.
                            List<PZGameBlock> ignoredBlocks = new List<PZGameBlock>();
                            foreach (PZGameGridCell selected in AbilityHelp.Instance.SelectedGridCells)
                            {
                                if (selected != null && selected.block != null)
                                {
                                    ignoredBlocks.Add(selected.block);
                                }
                            }
                            Dictionary<int, List<PZGameGridCell>> gridcellPriorityDict = new Dictionary<int, List<PZGameGridCell>>();
                            int maxPriority = int.MinValue;
                            // Modify blocks in the position bounded by these variables in both dimensions: minPoint <= point <= maxPoint
                            for (int sY = 0; sY < board.gridHeight - areaYSize + 1; sY++)
                            {
                                for (int sX = 0; sX < board.gridWidth - areaXSize + 1; sX++)
                                {
                                    // All unselected blocks inside the area are gathered into one
                                    // GemMatch, so the area is scored as a single destroy group.
                                    GemMatch gemMatch = new GemMatch(false);
                                    for (int offsetY = 0; offsetY < areaYSize; offsetY++)
                                    {
                                        for (int offsetX = 0; offsetX < areaXSize; offsetX++)
                                        {
                                            PZGameGridCell gridcell = board.GetGridCell(sX + offsetX, sY + offsetY);
                                            if (gridcell != null && gridcell.block != null && !AbilityHelp.Instance.IsGridCellSelected(gridcell))
                                            {
                                                gemMatch.Add(gridcell);
                                            }
                                        }
                                    }
                                    if (gemMatch.matches.Count > 0)
                                    {
                                        gemMatch.CacheAIPriority(false, player.GetAILookaheadLevel(), player.pinned, player.inSubmission, ignoredBlocks, null, null);
                                        int cachedAIPriority = gemMatch.CachedAIPriority;
                                        if (cachedAIPriority >= maxPriority && gemMatch.matches.Count > 0)
                                        {
                                            maxPriority = cachedAIPriority;
                                            if (gridcellPriorityDict.ContainsKey(maxPriority))
                                            {
                                                // The area is reported by its top-left cell (sX,
                                                // sY). Tied areas are kept and chosen between at
                                                // random, as in the other cases.
                                                gridcellPriorityDict[maxPriority].Add(board.GetGridCell(sX, sY));
                                            }
                                            else
                                            {
                                                List<PZGameGridCell> gridcellsList = new List<PZGameGridCell>();
                                                gridcellsList.Add(board.GetGridCell(sX, sY));
                                                gridcellPriorityDict[maxPriority] = gridcellsList;
                                            }
                                        }
                                    }
                                }
                            }
                            if (gridcellPriorityDict.Count > 0)
                            {
                                List<PZGameGridCell> gridcells = gridcellPriorityDict[maxPriority];
                                selectedGridcell = gridcells[LORNETIARandom.GetRandomIndex(gridcells.Count)];
                            }
                        }
                        break;
                    case "ChooseAreaAndSwapColor":
                        {
                            // Choose an area to swap its color, resulting in a match if this selects one or more gems.
                            int areaXSize = ability.Item.Form.triggerScriptData.TriggerVal1.MinVal.GetType() == typeof(int) && ability.Item.Form.triggerScriptData.TriggerVal1.MaxVal.GetType() == typeof(int) ? (int)ability.Item.Form.triggerScriptData.TriggerVal1.GetInterpolatedParamsValue(ability.Item.LevelGrowth) : 1;
                            int areaYSize = ability.Item.Form.triggerScriptData.TriggerVal2.MinVal.GetType() == typeof(int) && ability.Item.Form.triggerScriptData.TriggerVal2.MaxVal.GetType() == typeof(int) ? (int)ability.Item.Form.triggerScriptData.TriggerVal2.GetInterpolatedParamsValue(ability.Item.LevelGrowth) : 1;
                            // In this case the swap color comes from TriggerVal3, because
                            // TriggerVal1 and TriggerVal2 hold the area size.
                            GemType swapGemType = (GemType)ability.Item.Form.triggerScriptData.TriggerVal3.MinVal;
                            // Get an already selected block, since all area selecting abilities currently only require the initial block and ignore the rest.
                            List<PZGameBlock> ignoredBlocks = new List<PZGameBlock>();
                            List<GemType> ignoredBlockGemTypes = new List<GemType>();
                            foreach (PZGameGridCell selected in AbilityHelp.Instance.SelectedGridCells)
                            {
                                if (selected != null && selected.block != null)
                                {
                                    ignoredBlocks.Add(selected.block);
                                    ignoredBlockGemTypes.Add(selected.block.gemType);
                                    selected.block.gemType = swapGemType;
                                }
                            }
                            Dictionary<int, List<PZGameGridCell>> gridcellPriorityDict = new Dictionary<int, List<PZGameGridCell>>();
                            int maxPriority = int.MinValue;
                            List<GemMatch> gemMatches = new List<GemMatch>();
                            // Swap colors in the position bounded by these variables in both dimensions: minPoint <= point <= maxPoint
                            for (int sY = 0; sY < board.gridHeight - areaYSize + 1; sY++)
                            {
                                for (int sX = 0; sX < board.gridWidth - areaXSize + 1; sX++)
                                {
                                    // The two lists are parallel: entry b of
                                    // gemTypesBeforeSwapColor is the original color of the cell at
                                    // entry b of gridcells. Restoring the colors below depends on
                                    // this.
                                    List<PZGameGridCell> gridcells = new List<PZGameGridCell>();
                                    List<GemType> gemTypesBeforeSwapColor = new List<GemType>();
                                    for (int offsetY = 0; offsetY < areaYSize; offsetY++)
                                    {
                                        for (int offsetX = 0; offsetX < areaXSize; offsetX++)
                                        {
                                            PZGameGridCell gridcell = board.GetGridCell(sX + offsetX, sY + offsetY);
                                            if (gridcell != null && gridcell.block != null && !AbilityHelp.Instance.IsGridCellSelected(gridcell) && gridcell.block.gemType != swapGemType)
                                            {
                                                gemTypesBeforeSwapColor.Add(gridcell.block.gemType);
                                                // Every eligible cell in the area is recolored at
                                                // once. The board search then sees the combined
                                                // effect of the whole area changing color.
                                                gridcell.block.gemType = swapGemType;
                                                gridcells.Add(gridcell);
                                            }
                                        }
                                    }

                                    gemMatches.Clear();
                                    // As with the single-gem swap, the area is scored by the first
                                    // match the board-wide search returns.
                                    PZGameBoard.Instance.FillListWithMatches(gemMatches, 3, false, player.GetAILookaheadLevel());
                                    if (gemMatches.Count > 0)
                                    {
                                        int cachedAIPriority = gemMatches[0].CachedAIPriority;
                                        if (cachedAIPriority >= maxPriority)
                                        {
                                            maxPriority = cachedAIPriority;

                                            PZGameGridCell priorityGridcell = board.GetGridCell(sX, sY);
                                            if (gridcellPriorityDict.ContainsKey(maxPriority))
                                            {
                                                gridcellPriorityDict[maxPriority].Add(priorityGridcell);
                                            }
                                            else
                                            {
                                                List<PZGameGridCell> priorityGridcellsList = new List<PZGameGridCell>();
                                                priorityGridcellsList.Add(priorityGridcell);
                                                gridcellPriorityDict[maxPriority] = priorityGridcellsList;
                                            }
                                        }
                                    }

                                    // The area's colors are restored before the next corner is
                                    // tried, so each position is judged against the real board
                                    // plus the recolored selected blocks.
                                    for (int b = 0; b < gridcells.Count; b++)
                                    {
                                        PZGameBlock block = gridcells[b].block;
                                        if (block != null)
                                        {
                                            block.gemType = gemTypesBeforeSwapColor[b];
                                        }
                                    }
                                }
                            }
                            if (gridcellPriorityDict.Count > 0)
                            {
                                List<PZGameGridCell> gridcells = gridcellPriorityDict[maxPriority];
                                selectedGridcell = gridcells[LORNETIARandom.GetRandomIndex(gridcells.Count)];
                            }
                            // After the scan, the selected blocks get their saved colors back,
                            // leaving the board as it was before this case ran.
                            for (int b = 0; b < ignoredBlocks.Count; b++)
                            {
                                PZGameBlock block = ignoredBlocks[b];
                                if (block != null)
                                {
                                    block.gemType = ignoredBlockGemTypes[b];
                                }
                            }
                        }
                        break;
                    case "ChooseAreaAndShuffle":
                        {
                            // Choose an area to shuffle, favoring the one whose best gem type deals the most damage.
                            int areaXSize = ability.Item.Form.triggerScriptData.TriggerVal1.MinVal.GetType() == typeof(int) && ability.Item.Form.triggerScriptData.TriggerVal1.MaxVal.GetType() == typeof(int) ? (int)ability.Item.Form.triggerScriptData.TriggerVal1.GetInterpolatedParamsValue(ability.Item.LevelGrowth) : 1;
                            int areaYSize = ability.Item.Form.triggerScriptData.TriggerVal2.MinVal.GetType() == typeof(int) && ability.Item.Form.triggerScriptData.TriggerVal2.MaxVal.GetType() == typeof(int) ? (int)ability.Item.Form.triggerScriptData.TriggerVal2.GetInterpolatedParamsValue(ability.Item.LevelGrowth) : 1;
                            GemType swapGemType = (GemType)ability.Item.Form.triggerScriptData.TriggerVal3.MinVal;

                            List<SortItem> gridcellPriorityList = new List<SortItem>();

                            for (int sY = 0; sY < board.gridHeight - areaYSize + 1; sY++)
                            {
                                for (int sX = 0; sX < board.gridWidth - areaXSize + 1; sX++)
                                {
                                    // Damage is summed per gem type inside the area. For example,
                                    // red blocks dealing 2 and 3 plus one blue block dealing 4
                                    // give {red: 5, blue: 4}.
                                    Dictionary<GemType, float> gemTypeDamageValueDict = new Dictionary<GemType, float>();
                                    for (int offsetY = 0; offsetY < areaYSize; offsetY++)
                                    {
                                        for (int offsetX = 0; offsetX < areaXSize; offsetX++)
                                        {
                                            PZGameGridCell gridcell = board.GetGridCell(sX + offsetX, sY + offsetY);
                                            if (gridcell != null && gridcell.block != null && !AbilityHelp.Instance.IsGridCellSelected(gridcell))
                                            {   // Tally damage score for each gem type in this selection area.
                                                // Damage is calculated for CurrentPlayer, and null
                                                // is passed as the second argument.
                                                float damageValue = gridcell.block.CalculateDamage(CurrentPlayer, null);
                                                if (gemTypeDamageValueDict.ContainsKey(gridcell.block.gemType))
                                                {
                                                    gemTypeDamageValueDict[gridcell.block.gemType] += damageValue;
                                                }
                                                else
                                                {
                                                    gemTypeDamageValueDict[gridcell.block.gemType] = damageValue;
                                                }
                                            }
                                        }
                                    }

                                    // Overall worth of this selection: the total damage of the highest scoring gem type.
                                    float shuffleValue = 0;
                                    // Because the value starts at 0, an area whose per-type totals
                                    // are all zero or below is worth 0. With the example above,
                                    // the area is worth 5.
                                    foreach(GemType gemtype in gemTypeDamageValueDict.Keys)
                                    {
                                        float valueForGemType = gemTypeDamageValueDict[gemtype];
                                        if(valueForGemType > shuffleValue)
                                        {
                                            shuffleValue = valueForGemType;
                                        }
                                    }

                                    // Every area position is added, even with a value of 0. So
                                    // this case only fails to find a cell when no area fits on the
                                    // board.
                                    SortItem gridcellPriorityItem = new SortItem();
                                    gridcellPriorityItem.priority = shuffleValue;
                                    gridcellPriorityItem.param = board.GetGridCell(sX, sY);
                                    gridcellPriorityList.Add(gridcellPriorityItem);
                                }
                            }
                            if (gridcellPriorityList.Count > 0)
                            {
                                // The order comes from CompareSortItems, and the item it places
                                // first is the one taken. There is no random tie-break in this
                                // case.
                                gridcellPriorityList.Sort(CompareSortItems);
                                // Pick the first item after sorting.
                                selectedGridcell = (PZGameGridCell)gridcellPriorityList[0].param;
                            }
                        }
                        break;
                    default:
                        break;
                }
            }

            // This branch runs when a strategy found nothing, or when the trigger script was not
            // recognized.
            if(selectedGridcell == null)
            {   // Choose random selection
                List<PZGameGridCell> selectableGridcells = new List<PZGameGridCell>();
                selectableGridcells.AddRange(board.GetGridCells());
                // Cells are drawn at random without replacement until one holds a block and is not
                // yet selected. If none qualifies, this pick stays null.
                while (selectableGridcells.Count > 0)
                {
                    int randomIndex = LORNETIARandom.GetRandomIndex(selectableGridcells.Count);
                    PZGameGridCell randomGridcell = selectableGridcells[randomIndex];
                    selectableGridcells.RemoveAt(randomIndex);
                    if (randomGridcell != null && randomGridcell.block != null && !AbilityHelp.Instance.IsGridCellSelected(randomGridcell))
                    {
                        selectedGridcell = randomGridcell;
                        break;
                    }
                }
            }

            // A null pick is not sent to the callback. That iteration also skips the wait, so the
            // loop moves straight on.
            if(callback != null && selectedGridcell != null)
            {
                callback(selectedGridcell);
                // The coroutine pauses after each pick before the next one is made. Both the next
                // pick and the final clean-up happen only after this wait.
                yield return new WaitForSeconds(HEALTH_COUNTDOWN_NOTCH_CRACK_DURATION);
            }
        }

        // After all picks, the state moves from ability input to the ability phase of the same
        // player, and the input mode goes back to swapping blocks.
        mGameState = playerIndex == 0 ? GameState.P1Ability : GameState.P2Ability;
        PZGame.Instance.inputMode = PZGame.InputMode.SwapBlocks;
        if (callback != null)
        {  // Final call to let the callback know the AI is done selecting now.
            callback(null);
        }
        // runningAI is cleared only after the final callback, so any check of it made during that
        // callback still sees the AI as running.
        runningAI = false;
    }

    // Returns the cached AI priority of the first match that contains the block, or 0 if none does.
    int GetMatchPriorityForGem(PZGameBlock block, List<List<GemMatch>> matches)
    {
        // Stays 0 when matches is null or when no match contains the block. A real priority of 0
        // looks the same to the caller.
        int priority = 0;

        if(matches != null)
        {
            foreach (List<GemMatch> gemMatchesList in matches)
            {
                foreach (GemMatch gemMatch in gemMatchesList)
                {
                    // The lists are searched in order and the first match containing the block
                    // wins. Any later match with a higher priority is not considered.
                    if (gemMatch.IsInGemMatch(block))
                    {
                        return gemMatch.CachedAIPriority;
                    }
                }
            }
        }

        return priority;
    }
    #endregion
}
