/*
 * Keeps the state of one ability's targeting and of the gem info panel. Show stores the ability's
 * texts, its pick limit, its pick mode and the action to run, then raises OnAbilityHelpShown so
 * listeners can draw the panel. Taps go to the Add and Remove methods, which fill
 * SelectedGridCells. Row and column picks also keep the tapped cell in their own list and add
 * every cell of that line. Confirm runs the stored action and Hide drops it. The gem half stores a
 * name and description, writes them to two labels and raises OnGemInfoShown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MisaFen;
using TMPro;

/* Class Overview:
 *		The panel that tells the player how to use a chosen ability and keeps the cells, rows,
 *	columns or area picked for it, and the panel with a tapped gem's name and description.
 */
public class AbilityHelp : Singleton<AbilityHelp>
{
	/// <summary>
	/// Raised with true by Show and false by Hide; this class only raises it and never draws the
	/// panel itself.
	/// </summary>
	public event Action<bool> OnAbilityHelpShown;
	public event Action<bool> OnGemInfoShown;

	/// <summary>
	/// Every cell the ability will act on, each held once; row, column and area picks all expand
	/// into this list.
	/// </summary>
	public List<PZGameGridCell> SelectedGridCells = new List<PZGameGridCell>();
	/// <summary>
	/// One tapped cell per picked row; selectionCount limits the entries here, not the cells they
	/// add.
	/// </summary>
	public List<PZGameGridCell> SelectedRows = new List<PZGameGridCell>();
	public List<PZGameGridCell> SelectedColumns = new List<PZGameGridCell>();

	public bool isShown { get; private set; }
	public string abilityName { get; private set; }
	public string instructions { get; private set; }
	/// <summary>
	/// Zero or less means no limit, as every Add method tests it.
	/// </summary>
	public int selectionCount { get; private set; }
	public bool selectColumns { get; private set; }
	public bool selectRows { get; private set; }
	public bool selectArea { get; private set; }
	public string gemInfoName { get; private set; }
	public string gemInfoDescription { get; private set; }
	// The gem info panel's texts.
	public LORNETIATextMeshProUGUI gemInfoNameText;
	public LORNETIATextMeshProUGUI gemInfoDescriptionText;

	/// <summary>
	/// Set by Show and cleared by Hide; SetupForAI leaves it unchanged.
	/// </summary>
	Action confirmedCallback;

	public void Show(string name, string text, int count, Action confirmed, bool columns = false, bool rows = false, bool area = false)
	{
		// Earlier picks are cleared first, so a new ability never inherits the last one's cells.
		ClearSelectedGridCells();
		abilityName = name;
		instructions = text;
		selectionCount = count;
		confirmedCallback = confirmed;
		selectColumns = columns;
		selectRows = rows;
		selectArea = area;
		isShown = true;
		if (OnAbilityHelpShown != null)
		{
			OnAbilityHelpShown(true);
		}
	}

	// The AI picks without the panel: only the count is kept.
	public void SetupForAI(int count)
	{
		ClearSelectedGridCells();
		selectionCount = count;
	}

	public void Hide()
	{
		isShown = false;
		confirmedCallback = null;
		ClearSelectedGridCells();
		if (OnAbilityHelpShown != null)
		{
			OnAbilityHelpShown(false);
		}
	}

	/* Function Overview:
	 *		The player's confirm button: runs the ability on the picked cells.
	 */
	public void Confirm()
	{
		// Nothing runs while no callback is set (before any Show or after Hide) or while no cell
		// is picked.
		Action callback = confirmedCallback;
		if (callback != null && SelectedGridCells.Count > 0)
		{
			callback();
		}
	}

	public bool IsGridCellSelected(PZGameGridCell gc)
	{
		return gc != null && SelectedGridCells.Contains(gc);
	}

	public void AddSelectedGridCell(PZGameGridCell gc)
	{
		// Example with selectionCount 2: the first two distinct cells are added and a third is
		// ignored until one is removed; tapping the same cell twice keeps it once.
		if (gc != null && !SelectedGridCells.Contains(gc) && (selectionCount <= 0 || SelectedGridCells.Count < selectionCount))
		{
			SelectedGridCells.Add(gc);
		}
	}

	public void RemoveSelectedGridCell(PZGameGridCell gc)
	{
		SelectedGridCells.Remove(gc);
	}

	public void AddSelectedRow(PZGameGridCell gc)
	{
		// The limit counts rows, not cells: with selectionCount 1 on a board 8 cells wide, one row
		// adds 8 cells and a second row is refused.
		if (gc == null || (selectionCount > 0 && SelectedRows.Count >= selectionCount))
		{
			return;
		}
		SelectedRows.Add(gc);
		PZGameBoard board = PZGameBoard.Instance;
		for (int col = 0; col < board.gridWidth; ++col)
		{
			AddCell(board.GetGridCell(col, gc.gridRow));
		}
	}

	public void RemoveSelectedRow(PZGameGridCell gc)
	{
		// Matching is by row number, so any cell of the row removes it; a cell of that row that
		// came from a crossing column pick also leaves SelectedGridCells.
		SelectedRows.RemoveAll(c => c.gridRow == gc.gridRow);
		SelectedGridCells.RemoveAll(c => c.gridRow == gc.gridRow);
	}

	public void AddSelectedColumn(PZGameGridCell gc)
	{
		if (gc == null || (selectionCount > 0 && SelectedColumns.Count >= selectionCount))
		{
			return;
		}
		SelectedColumns.Add(gc);
		PZGameBoard board = PZGameBoard.Instance;
		for (int row = 0; row < board.gridHeight; ++row)
		{
			AddCell(board.GetGridCell(gc.gridColumn, row));
		}
	}

	public void RemoveSelectedColumn(PZGameGridCell gc)
	{
		SelectedColumns.RemoveAll(c => c.gridColumn == gc.gridColumn);
		SelectedGridCells.RemoveAll(c => c.gridColumn == gc.gridColumn);
	}

	// The area of xSize by ySize cells starts at the tapped cell and is kept inside the board.
	public void AddSelectedArea(PZGameGridCell gc, int xSize, int ySize)
	{
		// Clearing first means a new area always replaces the previous selection instead of adding
		// to it.
		ClearSelectedGridCells();
		if (gc == null)
		{
			return;
		}
		PZGameBoard board = PZGameBoard.Instance;
		// Example: on a board 8 wide with xSize 3, a tap at column 7 clamps to start column 5,
		// giving columns 5 to 7; Max(0, ...) makes a board narrower than the area start at 0.
		int startCol = Mathf.Clamp(gc.gridColumn, 0, Mathf.Max(0, board.gridWidth - xSize));
		int startRow = Mathf.Clamp(gc.gridRow, 0, Mathf.Max(0, board.gridHeight - ySize));
		for (int col = startCol; col < startCol + xSize; ++col)
		{
			for (int row = startRow; row < startRow + ySize; ++row)
			{
				AddCell(board.GetGridCell(col, row));
			}
		}
	}

	/// <summary>
	/// Unlike AddSelectedGridCell this ignores selectionCount, so row, column and area picks can
	/// exceed it in cells; any null from GetGridCell is skipped.
	/// </summary>
	void AddCell(PZGameGridCell gc)
	{
		if (gc != null && !SelectedGridCells.Contains(gc))
		{
			SelectedGridCells.Add(gc);
		}
	}

	public void ClearSelectedGridCells()
	{
		SelectedGridCells.Clear();
		SelectedRows.Clear();
		SelectedColumns.Clear();
	}

	public void ShowGemInfo(string name, string description)
	{
		gemInfoName = name;
		gemInfoDescription = description;
		SetGemInfoTexts();
		if (OnGemInfoShown != null)
		{
			OnGemInfoShown(true);
		}
	}

	public void HideGemInfo()
	{
		// Both labels are given null through SetGemInfoTexts.
		gemInfoName = null;
		gemInfoDescription = null;
		SetGemInfoTexts();
		if (OnGemInfoShown != null)
		{
			OnGemInfoShown(false);
		}
	}

	void SetGemInfoTexts()
	{
		// Either label may be unassigned; the strings are still stored.
		if (gemInfoNameText != null)
		{
			gemInfoNameText.text = gemInfoName;
		}
		if (gemInfoDescriptionText != null)
		{
			gemInfoDescriptionText.text = gemInfoDescription;
		}
	}
}
