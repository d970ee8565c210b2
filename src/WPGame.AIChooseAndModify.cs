/*
 * Picks the board cell that an AI-controlled player's choose-and-modify ability will put a gem
 * modifier on. It also holds small helpers for counting combo matches, collecting a team's
 * abilities of one color and clearing the extra-turn broadcast. The selection routine is a
 * coroutine. It reads the modifier kind and its bounds from the ability's trigger data, then
 * branches on the kind. Some branches rank cells against the board's current best match. Some
 * first yield to GetOpponentMatchList to learn the opponent's likely matches. Some try out the
 * modifier on a cell and then restore the board. The routine writes its pick to a shared field
 * instead of returning it, so callers must let it finish before reading that field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

public partial class WPGame : Singleton<WPGame> {
  /// <summary>
  /// Ranks cells by a modifier-specific score and stores the chosen cell in
  /// PlayerAI_SelectGridCellForChooseAndModify_selectedGridcell; when no branch finds a cell, a
  /// three-pass fallback picks any cell that can receive the modifier. Only the Multiplier branch
  /// reads shouldMatchColor and matchGemType. Every branch skips cells that AbilityHelp already
  /// lists as selected, so repeated calls for a multi-cell ability spread over different cells.
  /// </summary>
  private IEnumerator PlayerAI_SelectGridCellForChooseAndModify(
      AbilityState ability,
      bool chooseColumn,
      bool chooseRow,
      bool chooseArea = false,
      int areaXSize = 0,
      int areaYSize = 0,
      bool shouldMatchColor = false,
      GemType matchGemType = GemType.None) {
    PlayerState ownerPlayer = ability.OwnerPlayer;
    int intValue = ability.Owner.IntValue;
    // Index of the other side: 0 when the owner's value is non-zero (for example 1 gives 0), and 1
    // when it is 0; the Silenced branch uses it to ask whether a gem can charge that side's
    // abilities.
    int otherPlayerIndex = intValue != 0 ? 0 : 1;
    PlayerState currentTarget = GetCurrentTarget(ownerPlayer);
    PZGameBoard pzGameBoard = PZGameBoard.Instance;
    PZGameGridCell selectedGridcell = null;
    // The modifier kind comes from TriggerVal2's minimum, cast to GemModifier; it drives the
    // switch below and every CanReceiveGemModifier check.
    MinMaxVal triggerVal2 = ability.Item.Form.triggerScriptData.TriggerVal2;
    GemModifier minVal = (GemModifier) triggerVal2.MinVal;
    triggerVal2 = ability.Item.Form.triggerScriptData.TriggerVal3;
    // TriggerVal3's minimum and maximum are kept as untyped objects and passed unchanged to
    // SetGemModifier and GetOpponentMatchList.
    object minVal2 = triggerVal2.MinVal;
    MinMaxVal triggerVal3 = ability.Item.Form.triggerScriptData.TriggerVal3;
    object maxVal = triggerVal3.MaxVal;
    // A modifier kind with no case here leaves selectedGridcell null and goes straight to the
    // fallback after the switch.
    switch (minVal) {
      case GemModifier.Multiplier:
        List<List<GemMatch>> possibleMatchList = pzGameBoard.GetPossibleMatchList();
        // The best possible match is the first entry of the first group in the board's
        // possible-match list; a null or empty list gives null and the branch selects nothing.
        GemMatch bestMatch = possibleMatchList != null && possibleMatchList.Count > 0 && possibleMatchList[0] != null &&
                             possibleMatchList[0].Count > 0
          ? possibleMatchList[0][0]
          : null;
        if (bestMatch == null) break;
        // Takes the first cell of the best match whose block has no modifier for the owner, is not
        // yet selected and can take the modifier; the color test applies only when
        // shouldMatchColor is set, using MatchAll.
        foreach (PZGameGridCell match in bestMatch.matches) {
          if (match != null && match.block != null && match.block.GetGemModifier(intValue) == GemModifier.None &&
              !Singleton<AbilityHelp>.Instance.IsGridCellSelected(match) &&
              match.block.CanReceiveGemModifier(minVal) && (!shouldMatchColor || PZGameBlock.DoBlockColorsMatch(
                                                            match.block.gemType, matchGemType,
                                                            PZGameBlock.BlockColorMatchType.MatchAll))) {
            selectedGridcell = match;
            break;
          }
        }

        break;
      case GemModifier.Immobile:
        List<List<GemMatch>> matches2 = pzGameBoard.GetPossibleMatchList();
        GemMatch firstMatch = matches2 != null && matches2.Count > 0 && matches2[0] != null && matches2[0].Count > 0
          ? matches2[0][0]
          : null;
        if (firstMatch != null) {
          List<List<GemMatch>> opponentMatches = new List<List<GemMatch>>();
          List<PZGameBlock> destroyedBlocks = new List<PZGameBlock>();
          // Suspends until GetOpponentMatchList has run; the two empty lists handed to it are read
          // afterwards as its results (opponent match groups and destroyed blocks).
          yield return StartCoroutine(GetOpponentMatchList(minVal, minVal2, maxVal, ability, intValue,
                                                           opponentMatches, destroyedBlocks));
          Dictionary<int, List<PZGameGridCell>> candidates = new Dictionary<int, List<PZGameGridCell>>();
          // Candidates are grouped by score, and maxPriority only rises, so the list under the
          // final maxPriority holds every tie for the top. Example: scores 5, 7, 7, 3 leave
          // maxPriority 7 with two cells; the 3 is never added and the entry for 5 is ignored.
          int maxPriority = int.MinValue;
          for (int j = 0; selectedGridcell == null && j < opponentMatches.Count; ++j) {
            List<GemMatch> match = opponentMatches[j];
            for (int k = 0; selectedGridcell == null && k < match.Count; ++k) {
              GemMatch opponentMatch = match[k];
              // Opponent matches that overlap the AI's own best match are ignored.
              if (!firstMatch.IsInGemMatch(opponentMatch.gems)) {
                // Candidates here are the blocks the opponent would swap, not the blocks the match
                // would clear; each is scored with its opponent match's cached AI priority.
                foreach (PZGameBlock swappedGem in opponentMatch.SwappedGems) {
                  if (!(swappedGem == null) && !firstMatch.IsInGemMatch(swappedGem) && swappedGem != null &&
                      swappedGem.GetGemModifierForOwner(intValue) == GemModifier.None &&
                      !Singleton<AbilityHelp>.Instance.IsGridCellSelected(swappedGem.gridCell) &&
                      swappedGem.CanReceiveGemModifier(minVal)) {
                    int priority = opponentMatch.CachedAIPriority;
                    if (priority >= maxPriority) {
                      maxPriority = priority;
                      if (candidates.ContainsKey(maxPriority))
                        candidates[maxPriority].Add(swappedGem.gridCell);
                      else
                        candidates[maxPriority] = new List<PZGameGridCell> { swappedGem.gridCell };
                    }

                    // Stops after the first qualifying swapped gem of a match, even if its score
                    // was not high enough to be kept, so each opponent match adds at most one
                    // cell.
                    break;
                  }
                }
              }
            }
          }

          if (candidates.Count > 0) {
            List<PZGameGridCell> gridCellList = candidates[maxPriority];
            // Ties at the top score are broken with a random index into the tied list.
            selectedGridcell = gridCellList[LORNETIARandom.GetRandomIndex(gridCellList.Count)];
          }
        }

        break;
      case GemModifier.Reinforced:
        List<List<GemMatch>> matches3 = pzGameBoard.GetPossibleMatchList();
        GemMatch firstMatch2 = matches3 != null && matches3.Count > 0 && matches3[0] != null && matches3[0].Count > 0
          ? matches3[0][0]
          : null;
        if (firstMatch2 != null) {
          List<List<GemMatch>> opponentMatches = new List<List<GemMatch>>();
          List<PZGameBlock> destroyedBlocks = new List<PZGameBlock>();
          yield return StartCoroutine(GetOpponentMatchList(minVal, minVal2, maxVal, ability, intValue,
                                                           opponentMatches, destroyedBlocks));
          Dictionary<int, List<PZGameGridCell>> candidates = new Dictionary<int, List<PZGameGridCell>>();
          // This branch keeps the lowest score: minPriority only falls, so the list under the
          // final minPriority holds all cells tied for the minimum.
          int minPriority = int.MaxValue;
          for (int j = 0; selectedGridcell == null && j < opponentMatches.Count; ++j) {
            List<GemMatch> match = opponentMatches[j];
            for (int k = 0; selectedGridcell == null && k < match.Count; ++k) {
              GemMatch gm = match[k];
              if (!firstMatch2.IsInGemMatch(gm.gems)) {
                // Opponent matches that already carry this modifier for the owner are skipped
                // entirely.
                if (gm.ContainsGemModifier(minVal, intValue)) continue;
                foreach (PZGameGridCell gridCell in gm.matches) {
                  if (gridCell != null && gridCell.block != null &&
                      gridCell.block.GetGemModifierForOwner(intValue) == GemModifier.None &&
                      !Singleton<AbilityHelp>.Instance.IsGridCellSelected(gridCell) &&
                      gridCell.block.CanReceiveGemModifier(minVal)) {
                    // Each eligible cell is scored alone: a one-cell GemMatch gets its AI priority
                    // computed with the owner's lookahead level, pinned and submission flags, and
                    // the blocks the opponent's matches would destroy.
                    GemMatch tryMatch = new GemMatch();
                    tryMatch.Add(gridCell);
                    tryMatch.CacheAIPriority(false, ownerPlayer.GetAILookaheadLevel(),
                                             (bool) ownerPlayer.pinned, (bool) ownerPlayer.inSubmission,
                                             null, destroyedBlocks);
                    int priority = tryMatch.CachedAIPriority;
                    if (priority <= minPriority) {
                      minPriority = priority;
                      if (candidates.ContainsKey(minPriority))
                        candidates[minPriority].Add(gridCell);
                      else
                        candidates[minPriority] = new List<PZGameGridCell> { gridCell };
                    }
                  }
                }
              }
            }
          }

          if (candidates.Count > 0) {
            List<PZGameGridCell> gridCellList = candidates[minPriority];
            selectedGridcell = gridCellList[LORNETIARandom.GetRandomIndex(gridCellList.Count)];
          }
        }

        break;
      case GemModifier.RandomColor:
        List<List<GemMatch>> possibleMatches = pzGameBoard.GetPossibleMatchList();
        // Walks every possible match in list order and stops at the first cell found, so earlier
        // groups and entries win; this branch uses no score.
        foreach (List<GemMatch> gemMatchList in possibleMatches) {
          if (selectedGridcell != null) break;
          foreach (GemMatch gemMatch in gemMatchList) {
            // Skips the board's best match itself, any match that overlaps it, and any match that
            // already contains the modifier.
            if (selectedGridcell != null || gemMatch == possibleMatches[0][0] ||
                possibleMatches[0][0].IsInGemMatch(gemMatch.gems) ||
                gemMatch.ContainsGemModifier(minVal)) continue;
            foreach (PZGameGridCell swappedGridCell in gemMatch.SwappedGridCells) {
              // A swapped cell qualifies only if it is not part of its own match's gems, has a
              // block with no owner modifier, is not yet selected, and can take the modifier.
              if (swappedGridCell == null ||
                  gemMatch.IsInGemMatch(swappedGridCell) || swappedGridCell.block == null ||
                  swappedGridCell.block.GetGemModifierForOwner(intValue) != GemModifier.None ||
                  Singleton<AbilityHelp>.Instance.IsGridCellSelected(swappedGridCell) ||
                  !swappedGridCell.block.CanReceiveGemModifier(minVal))
                continue;
              selectedGridcell = swappedGridCell;
              break;
            }
          }
        }

        break;
      case GemModifier.Directional_Horizontal:
      case GemModifier.Directional_Vertical:
      case GemModifier.Directional_Cross:
      case GemModifier.Directional_X:
      case GemModifier.Blast:
        // The possible-match list and all block states are saved first, because the steps below
        // change both and must be undone before the branch ends.
        List<List<GemMatch>> savedMatches = pzGameBoard.GetPossibleMatchList();
        PZGameBoard.SavedBlockInfo[] savedBlocks = pzGameBoard.SaveBlocks();
        // Cells already chosen for this ability get the modifier applied for now, so the re-scan
        // sees the board as it will be after the earlier picks.
        foreach (PZGameGridCell selectedGridCell in Singleton<AbilityHelp>.Instance.SelectedGridCells)
          if (selectedGridCell != null && selectedGridCell.block != null)
            selectedGridCell.block.SetGemModifier(minVal, minVal2, maxVal, ability, intValue);
        // Empties the stored match list before the re-scan; the coroutine then fills it, and the
        // saved list is put back once the new best match has been read.
        pzGameBoard.SetPossibleMatchList(new List<List<GemMatch>>());
        yield return StartCoroutine(
            pzGameBoard.AreThereAnyPotentialMatchesCoroutine(
                true, true, true, null, ownerPlayer.GetAILookaheadLevel(), (bool) ownerPlayer.pinned,
                (bool) ownerPlayer.inSubmission, 3, ownerPlayer, null));
        List<List<GemMatch>> newlist = pzGameBoard.GetPossibleMatchList();
        GemMatch bestMatchAfterSwap = newlist != null && newlist.Count > 0 && newlist[0] != null && newlist[0].Count > 0
          ? newlist[0][0]
          : null;
        pzGameBoard.SetPossibleMatchList(savedMatches);
        // Each eligible cell is tried in turn: apply the modifier, do the best match's swap, score
        // it, swap back and restore the block. The undo steps must run in this order before the
        // next cell, or trial modifiers and swaps would build up on the board.
        if (bestMatchAfterSwap != null) {
          Dictionary<int, List<PZGameGridCell>> candidates = new Dictionary<int, List<PZGameGridCell>>();
          int maxPriority = int.MinValue;
          for (int column = 0; column < pzGameBoard.gridWidth; ++column) {
            for (int row = 0; row < pzGameBoard.gridHeight; ++row) {
              PZGameGridCell gridCell = pzGameBoard.GetGridCell(column, row);
              if (gridCell != null && gridCell.block != null &&
                  gridCell.block.GetGemModifierForOwner(intValue) == GemModifier.None &&
                  !Singleton<AbilityHelp>.Instance.IsGridCellSelected(gridCell) &&
                  gridCell.block.CanReceiveGemModifier(minVal)) {
                PZGameBoard.SavedBlockInfo blockData = gridCell.block.SaveBlock();
                gridCell.block.SetGemModifier(minVal, minVal2, maxVal, ability, intValue);
                // The block swap and the grid-cell swap on the match object are both done, so the
                // match's cells line up with the swapped board while CacheAIPriority runs.
                pzGameBoard.SwapBlocks(bestMatchAfterSwap.SwappedGridCells[0].gridColumn,
                                       bestMatchAfterSwap.SwappedGridCells[0].gridRow,
                                       bestMatchAfterSwap.SwappedGridCells[1].gridColumn,
                                       bestMatchAfterSwap.SwappedGridCells[1].gridRow);
                PZGameBoard.SwapGridCells(bestMatchAfterSwap, bestMatchAfterSwap.SwappedGridCells[0].gridColumn,
                                          bestMatchAfterSwap.SwappedGridCells[0].gridRow,
                                          bestMatchAfterSwap.SwappedGridCells[1].gridColumn,
                                          bestMatchAfterSwap.SwappedGridCells[1].gridRow);
                bestMatchAfterSwap.CacheAIPriority(false, ownerPlayer.GetAILookaheadLevel(),
                                                   (bool) ownerPlayer.pinned, (bool) ownerPlayer.inSubmission,
                                                   null, null, ownerPlayer);
                // Repeating the same two swaps with the same coordinates puts the blocks and the
                // match's cells back where they were.
                pzGameBoard.SwapBlocks(bestMatchAfterSwap.SwappedGridCells[0].gridColumn,
                                       bestMatchAfterSwap.SwappedGridCells[0].gridRow,
                                       bestMatchAfterSwap.SwappedGridCells[1].gridColumn,
                                       bestMatchAfterSwap.SwappedGridCells[1].gridRow);
                PZGameBoard.SwapGridCells(bestMatchAfterSwap, bestMatchAfterSwap.SwappedGridCells[0].gridColumn,
                                          bestMatchAfterSwap.SwappedGridCells[0].gridRow,
                                          bestMatchAfterSwap.SwappedGridCells[1].gridColumn,
                                          bestMatchAfterSwap.SwappedGridCells[1].gridRow);
                gridCell.block.RestoreBlock(blockData);
                // The cached priority read here is the one computed while this cell held the trial
                // modifier; the highest score wins.
                int priority = bestMatchAfterSwap.CachedAIPriority;
                if (priority >= maxPriority) {
                  maxPriority = priority;
                  if (candidates.ContainsKey(maxPriority))
                    candidates[maxPriority].Add(gridCell);
                  else
                    candidates[maxPriority] = new List<PZGameGridCell> { gridCell };
                }

                if (priority >= maxPriority) {
                  maxPriority = priority;
                  if (candidates.ContainsKey(maxPriority))
                    candidates[maxPriority].Add(gridCell);
                  else
                    candidates[maxPriority] = new List<PZGameGridCell> { gridCell };
                }
              }
            }
          }

          if (candidates.Count > 0) {
            List<PZGameGridCell> gridCellList = candidates[maxPriority];
            selectedGridcell = gridCellList[LORNETIARandom.GetRandomIndex(gridCellList.Count)];
          }
        }

        // Restores every block saved at the start, removing the modifiers applied for now to the
        // already selected cells.
        pzGameBoard.RestoreBlocks(savedBlocks);
        break;
      case GemModifier.Silenced:
      case GemModifier.Injured:
        // Silenced and Injured share one path; checkAbility switches on the Silenced-only filter
        // (the gem must be able to charge the other side's abilities) and the Silenced scoring.
        bool checkAbility = minVal == GemModifier.Silenced;
        List<List<GemMatch>> matches4 = pzGameBoard.GetPossibleMatchList();
        GemMatch firstMatch3 = matches4 != null && matches4.Count > 0 && matches4[0] != null && matches4[0].Count > 0
          ? matches4[0][0]
          : null;
        if (firstMatch3 != null) {
          List<List<GemMatch>> opponentMatches = new List<List<GemMatch>>();
          List<PZGameBlock> destroyedBlocks = new List<PZGameBlock>();
          yield return StartCoroutine(GetOpponentMatchList(minVal, minVal2, maxVal, ability, intValue,
                                                           opponentMatches, destroyedBlocks));
          Dictionary<int, List<PZGameGridCell>> candidates = new Dictionary<int, List<PZGameGridCell>>();
          int maxPriority = int.MinValue;
          for (int j = 0; selectedGridcell == null && j < opponentMatches.Count; ++j) {
            List<GemMatch> match = opponentMatches[j];
            for (int k = 0; selectedGridcell == null && k < match.Count; ++k) {
              GemMatch opponentMatch = match[k];
              if (!firstMatch3.IsInGemMatch(opponentMatch.gems)) {
                // Candidates are the gems each non-overlapping opponent match would destroy.
                foreach (PZGameBlock destroyedGem in opponentMatch.destroyedGems) {
                  if (destroyedGem != null &&
                      destroyedGem.GetGemModifierForOwner(intValue) == GemModifier.None &&
                      !Singleton<AbilityHelp>.Instance.IsGridCellSelected(destroyedGem.gridCell) &&
                      (!checkAbility || destroyedGem.CanChargeAbility(otherPlayerIndex)) &&
                      destroyedGem.CanReceiveGemModifier(minVal)) {
                    int priority;
                    // Silenced scores a gem by the ability fill of a one-cell match of its color.
                    // Injured scores it by its opponent match's priority plus the damage the gem
                    // would deal to the current target, truncated to int.
                    if (checkAbility) {
                      GemMatch g = new GemMatch();
                      g.Add(destroyedGem.gridCell);
                      priority = g.CalcAbilityFillAmount(destroyedGem.gemType);
                    } else {
                      priority = opponentMatch.CachedAIPriority +
                                 (int) destroyedGem.CalculateDamage(currentTarget, null);
                    }

                    if (priority >= maxPriority) {
                      maxPriority = priority;
                      if (candidates.ContainsKey(maxPriority))
                        candidates[maxPriority].Add(destroyedGem.gridCell);
                      else
                        candidates[maxPriority] = new List<PZGameGridCell> { destroyedGem.gridCell };
                    }
                  }
                }
              }
            }
          }

          if (candidates.Count > 0) {
            List<PZGameGridCell> gridCellList = candidates[maxPriority];
            selectedGridcell = gridCellList[LORNETIARandom.GetRandomIndex(gridCellList.Count)];
          }

          // When no destroyed gem qualified, the whole board is scanned with the same filters.
          // Injured then scores by damage to the current target alone, with no match priority, and
          // the highest score wins.
          if (selectedGridcell == null) {
            candidates = new Dictionary<int, List<PZGameGridCell>>();
            maxPriority = int.MinValue;
            for (int column = 0; column < pzGameBoard.gridWidth; ++column) {
              for (int row = 0; row < pzGameBoard.gridHeight; ++row) {
                PZGameGridCell gridCell = pzGameBoard.GetGridCell(column, row);
                if (gridCell != null && gridCell.block != null &&
                    gridCell.block.GetGemModifierForOwner(intValue) == GemModifier.None &&
                    !Singleton<AbilityHelp>.Instance.IsGridCellSelected(gridCell) &&
                    (!checkAbility || gridCell.block.CanChargeAbility(otherPlayerIndex)) &&
                    gridCell.block.CanReceiveGemModifier(minVal)) {
                  int priority;
                  if (checkAbility) {
                    GemMatch g = new GemMatch();
                    g.Add(gridCell);
                    priority = g.CalcAbilityFillAmount(gridCell.block.gemType);
                  } else {
                    priority = (int) gridCell.block.CalculateDamage(currentTarget, null);
                  }

                  if (priority >= maxPriority) {
                    maxPriority = priority;
                    if (candidates.ContainsKey(maxPriority))
                      candidates[maxPriority].Add(gridCell);
                    else
                      candidates[maxPriority] = new List<PZGameGridCell> { gridCell };
                  }
                }
              }
            }

            if (candidates.Count > 0) {
              List<PZGameGridCell> gridCellList = candidates[maxPriority];
              selectedGridcell = gridCellList[LORNETIARandom.GetRandomIndex(gridCellList.Count)];
            }
          }
        }

        break;
      case GemModifier.Charge:
      case GemModifier.Strike:
      case GemModifier.Block:
      case GemModifier.Countdown:
      case GemModifier.Power:
        // The board's own possible matches are kept in matches5 because they also weight the score
        // below.
        List<List<GemMatch>> matches5 = pzGameBoard.GetPossibleMatchList();
        GemMatch firstMatch4 = matches5 != null && matches5.Count > 0 && matches5[0] != null && matches5[0].Count > 0
          ? matches5[0][0]
          : null;
        if (firstMatch4 != null) {
          List<List<GemMatch>> opponentMatches = new List<List<GemMatch>>();
          List<PZGameBlock> destroyedBlocks = new List<PZGameBlock>();
          yield return StartCoroutine(GetOpponentMatchList(minVal, minVal2, maxVal, ability, intValue,
                                                           opponentMatches, destroyedBlocks));
          Dictionary<int, List<PZGameGridCell>> candidates = new Dictionary<int, List<PZGameGridCell>>();
          // The lowest final score wins here, so the large positive terms below push cells out of
          // the running.
          int minPriority = int.MaxValue;
          for (int column = 0; column < pzGameBoard.gridWidth; ++column) {
            for (int row = 0; row < pzGameBoard.gridHeight; ++row) {
              PZGameGridCell gridCell = pzGameBoard.GetGridCell(column, row);
              // Cells in the AI's best match are excluded along with the usual modifier, selection
              // and eligibility checks.
              if (gridCell != null && gridCell.block != null &&
                  gridCell.block.GetGemModifierForOwner(intValue) == GemModifier.None &&
                  !Singleton<AbilityHelp>.Instance.IsGridCellSelected(gridCell) &&
                  !firstMatch4.IsInGemMatch(gridCell) && gridCell.block.CanReceiveGemModifier(minVal)) {
                // The score adds ten times the damage to the current target, the count of rows
                // below the cell (gridHeight minus gridRow minus 1, so row 0 of an 8-row board
                // gives 7), and the damage to the owner.
                int priority = (int) gridCell.block.CalculateDamage(currentTarget, null) * 10 +
                               (pzGameBoard.gridHeight - gridCell.gridRow - 1) +
                               (int) gridCell.block.CalculateDamage(ownerPlayer, null);
                // Row 0 adds 10 and the two edge columns subtract 3. Example: target damage 2,
                // owner damage 3, row 0 of 8 rows, middle column gives 20 + 7 + 3 + 10 = 40.
                if (row == 0) priority += 10;
                if (column == 0 || column == pzGameBoard.gridWidth - 1)
                  priority -= 3;
                int matchPriority = GetMatchPriorityForGem(gridCell.block, opponentMatches);
                // Cells in the opponent's matches add their match priority times
                // WeightedGemAmount; other cells add Calc2MatchPriority instead.
                priority = matchPriority <= 0
                  ? priority + Calc2MatchPriority(gridCell)
                  : priority + matchPriority * WeightedGemAmount;
                // Each unit of match priority in the AI's own possible matches adds 1000, which
                // outweighs the other terms. Under the lowest-score rule, cells the AI could match
                // itself are strongly avoided.
                priority += GetMatchPriorityForGem(gridCell.block, matches5) * 1000;
                // Adds the number of blocks of the same color minus one. Continuing the example
                // with Calc2MatchPriority 1, no own-match priority and 12 such blocks: 40 + 1 + 0
                // + 11 = 52.
                int finalPriority = priority + (pzGameBoard.GetBlockCount(gridCell.block.gemType,
                                              PZGameBlock.BlockColorMatchType.MatchAny) - 1);
                if (finalPriority <= minPriority) {
                  minPriority = finalPriority;
                  if (candidates.ContainsKey(minPriority))
                    candidates[minPriority].Add(gridCell);
                  else
                    candidates[minPriority] = new List<PZGameGridCell> { gridCell };
                }
              }
            }
          }

          if (candidates.Count > 0) {
            List<PZGameGridCell> gridCellList = candidates[minPriority];
            selectedGridcell = gridCellList[LORNETIARandom.GetRandomIndex(gridCellList.Count)];
          }
        }

        break;
      case GemModifier.Trap:
        List<List<GemMatch>> matches6 = pzGameBoard.GetPossibleMatchList();
        GemMatch firstMatch5 = matches6 != null && matches6.Count > 0 && matches6[0] != null && matches6[0].Count > 0
          ? matches6[0][0]
          : null;
        if (firstMatch5 != null) {
          List<List<GemMatch>> opponentMatches = new List<List<GemMatch>>();
          List<PZGameBlock> destroyedBlocks = new List<PZGameBlock>();
          yield return StartCoroutine(GetOpponentMatchList(minVal, minVal2, maxVal, ability, intValue,
                                                           opponentMatches, destroyedBlocks));
          Dictionary<int, List<PZGameGridCell>> candidates = new Dictionary<int, List<PZGameGridCell>>();
          int maxPriority = int.MinValue;
          // Uses the same score formula as the branch above, but the highest final score wins.
          for (int column = 0; column < pzGameBoard.gridWidth; ++column) {
            for (int row = 0; row < pzGameBoard.gridHeight; ++row) {
              PZGameGridCell gridCell = pzGameBoard.GetGridCell(column, row);
              if (gridCell != null && gridCell.block != null &&
                  gridCell.block.GetGemModifierForOwner(intValue) == GemModifier.None &&
                  !Singleton<AbilityHelp>.Instance.IsGridCellSelected(gridCell) &&
                  !firstMatch5.IsInGemMatch(gridCell) && gridCell.block.CanReceiveGemModifier(minVal)) {
                int priority = (int) gridCell.block.CalculateDamage(currentTarget, null) * 10 +
                               (pzGameBoard.gridHeight - gridCell.gridRow - 1) +
                               (int) gridCell.block.CalculateDamage(ownerPlayer, null);
                if (row == 0) priority += 10;
                if (column == 0 || column == pzGameBoard.gridWidth - 1)
                  priority -= 3;
                int matchPriority = GetMatchPriorityForGem(gridCell.block, opponentMatches);
                priority = matchPriority <= 0
                  ? priority + Calc2MatchPriority(gridCell)
                  : priority + matchPriority * WeightedGemAmount;
                priority += GetMatchPriorityForGem(gridCell.block, matches6) * 1000;
                int finalPriority = priority + (pzGameBoard.GetBlockCount(gridCell.block.gemType,
                                              PZGameBlock.BlockColorMatchType.MatchAny) - 1);
                if (finalPriority >= maxPriority) {
                  maxPriority = finalPriority;
                  if (candidates.ContainsKey(maxPriority))
                    candidates[maxPriority].Add(gridCell);
                  else
                    candidates[maxPriority] = new List<PZGameGridCell> { gridCell };
                }
              }
            }
          }

          if (candidates.Count > 0) {
            List<PZGameGridCell> gridCellList = candidates[maxPriority];
            selectedGridcell = gridCellList[LORNETIARandom.GetRandomIndex(gridCellList.Count)];
          }
        }

        break;
      case GemModifier.HealthSteal:
      case GemModifier.Heal:
        List<List<GemMatch>> matches7 = pzGameBoard.GetPossibleMatchList();
        GemMatch firstMatch6 = matches7 != null && matches7.Count > 0 && matches7[0] != null && matches7[0].Count > 0
          ? matches7[0][0]
          : null;
        if (firstMatch6 != null) {
          List<List<GemMatch>> opponentMatches = new List<List<GemMatch>>();
          List<PZGameBlock> destroyedBlocks = new List<PZGameBlock>();
          yield return StartCoroutine(GetOpponentMatchList(minVal, minVal2, maxVal, ability, intValue,
                                                           opponentMatches, destroyedBlocks));
          Dictionary<int, List<PZGameGridCell>> candidates = new Dictionary<int, List<PZGameGridCell>>();
          int maxPriority = int.MinValue;
          for (int column = 0; column < pzGameBoard.gridWidth; ++column) {
            for (int row = 0; row < pzGameBoard.gridHeight; ++row) {
              PZGameGridCell gridCell = pzGameBoard.GetGridCell(column, row);
              if (gridCell != null && gridCell.block != null &&
                  gridCell.block.GetGemModifierForOwner(intValue) == GemModifier.None &&
                  !Singleton<AbilityHelp>.Instance.IsGridCellSelected(gridCell) &&
                  !firstMatch6.IsInGemMatch(gridCell) && gridCell.block.CanReceiveGemModifier(minVal)) {
                // Here the score is ten times the damage to the owner, minus ten times the damage
                // to the current target, plus the rows-below count. Row and edge adjustments
                // follow as above.
                int priority = (int) gridCell.block.CalculateDamage(ownerPlayer, null) * 10 -
                               (int) gridCell.block.CalculateDamage(currentTarget, null) * 10 +
                               (pzGameBoard.gridHeight - gridCell.gridRow - 1);
                if (row == 0) priority += 10;
                if (column == 0 || column == pzGameBoard.gridWidth - 1)
                  priority -= 3;
                int matchPriority = GetMatchPriorityForGem(gridCell.block, opponentMatches);
                // Unlike the other board scans, involvement in the opponent's matches lowers the
                // score (minus match priority times WeightedGemAmount), while the 1000 weight for
                // the AI's own matches still raises it and the highest score wins.
                priority = matchPriority <= 0
                  ? priority + Calc2MatchPriority(gridCell)
                  : priority - matchPriority * WeightedGemAmount;
                priority += GetMatchPriorityForGem(gridCell.block, matches7) * 1000;
                int finalPriority = priority + (pzGameBoard.GetBlockCount(gridCell.block.gemType,
                                              PZGameBlock.BlockColorMatchType.MatchAny) - 1);
                if (finalPriority >= maxPriority) {
                  maxPriority = finalPriority;
                  if (candidates.ContainsKey(maxPriority))
                    candidates[maxPriority].Add(gridCell);
                  else
                    candidates[maxPriority] = new List<PZGameGridCell> { gridCell };
                }
              }
            }
          }

          if (candidates.Count > 0) {
            List<PZGameGridCell> gridCellList = candidates[maxPriority];
            selectedGridcell = gridCellList[LORNETIARandom.GetRandomIndex(gridCellList.Count)];
          }
        }

        break;
    }

    // The fallback runs at most three passes, each looser than the last. Pass 0 takes only cells
    // with no owner modifier, pass 1 takes cells whose modifier is not this one, and pass 2 takes
    // any unselected cell that can receive it. A random cell from the first non-empty pass is
    // chosen.
    if (selectedGridcell == null) {
      for (int i = 0; selectedGridcell == null && i < 3; ++i) {
        List<PZGameGridCell> gridCellList = new List<PZGameGridCell>();
        for (int column = 0; selectedGridcell == null && column < pzGameBoard.gridWidth; ++column) {
          for (int row = 0; selectedGridcell == null && row < pzGameBoard.gridHeight; ++row) {
            PZGameGridCell gridCell = pzGameBoard.GetGridCell(column, row);
            if (gridCell != null && gridCell.block != null &&
                !Singleton<AbilityHelp>.Instance.IsGridCellSelected(gridCell) &&
                (i != 0 || gridCell.block.GetGemModifierForOwner(intValue) == GemModifier.None) &&
                (i != 1 || gridCell.block.GetGemModifierForOwner(intValue) != minVal) &&
                gridCell.block.CanReceiveGemModifier(minVal))
              gridCellList.Add(gridCell);
          }
        }

        if (gridCellList.Count > 0) selectedGridcell = gridCellList[LORNETIARandom.GetRandomIndex(gridCellList.Count)];
      }
    }

    // The coroutine's result is left in this field; it stays null when no cell on the board can
    // take the modifier.
    PlayerAI_SelectGridCellForChooseAndModify_selectedGridcell = selectedGridcell;
  }

  /// <summary>
  /// Counts the entries of matchList flagged as combos; an empty list gives 0.
  /// </summary>
  public int GetComboCount() {
    int num = 0;
    foreach (GemMatch match in matchList)
      if (match.isCombo)
        ++num;
    return num;
  }

  /// <summary>
  /// Turns the current combo count into a damage multiplier through MiscParams.
  /// </summary>
  public float GetComboMultiplier() {
    return MiscParams.GetMatchComboMultiplier(GetComboCount());
  }

  /// <summary>
  /// Collects abilities from the team's non-eliminated players whose item form's CType equals the
  /// given gem type. Null abilities, items or forms are skipped, and the list is empty when nothing
  /// matches.
  /// </summary>
  public List<AbilityState> GetAbilitiesOfType(int teamIndex, GemType gemType) {
    List<AbilityState> list = new List<AbilityState>();
    foreach (PlayerState player in Teams[teamIndex].players) {
      if (!(player == null) && !(bool) player.Eliminated) {
        foreach (AbilityState abilityState in player.AbilitySet)
          if (abilityState != null && abilityState.Item != null && abilityState.Item.Form != null &&
              abilityState.Item.Form.CType == gemType)
            list.Add(abilityState);
      }
    }

    return list;
  }

  private void ResetIdleFidgit() { }
  private void CheckIdleFidgit() { }

  /// <summary>
  /// The extra-turn broadcast is cleared only once no extra turns remain and no animation-event
  /// interrupt is pending; otherwise the call leaves it as it is.
  /// </summary>
  private void CleanupBroadcastExtraTurn() {
    if (extraTurnCount > 0 || Singleton<WrestlerFightController>.Instance.GetAnimEventInterrupt()) return;
    SetBroadcastExtraTurn(false);
  }
}
