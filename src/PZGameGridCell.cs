using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/* Class Overview:
 *		One cell of the puzzle board. It holds the block that sits in it and hands the player's
 *	presses and drags on it to PZGame.
 */
public class PZGameGridCell : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IDragHandler, IEndDragHandler
{
	public PZGameBlock block;

	public int gridColumn;
	public int gridRow;

	public bool isHeld { get; private set; }
	public bool isSelected { get; private set; }
	public int selectedIndex { get; private set; }
	public float shakeTimeLeft { get; private set; }

	List<GemDamageIndicator> damageIndicators = new List<GemDamageIndicator>();

	const float SHAKE_DURATION = 0.3f;

	/* Function Overview:
	 *		A cell can be swapped when it holds a block that is settled, not being destroyed and not immobile.
	 */
	public bool CanBeSwapped()
	{
		return block != null && !block.isBeingDestroyed && !block.IsMoving() && block.gemModifier != GemModifier.Immobile;
	}

	public void Shake()
	{
		shakeTimeLeft = SHAKE_DURATION;
	}

	public void SetHeld(bool held)
	{
		isHeld = held;
	}

	public void Select(int index)
	{
		isSelected = true;
		selectedIndex = index;
	}

	public void Unselect()
	{
		isSelected = false;
		selectedIndex = 0;
		if (block != null)
		{
			block.Unselect();
		}
	}

	public void CancelDrag()
	{
		isHeld = false;
	}

	/* Function Overview:
	 *		Puts the cell (dragged by the player) back on its place on the board.
	 */
	public void ResetPosition()
	{
		PZGameBoard board = PZGameBoard.Instance;
		if (board != null)
		{
			transform.position = board.transform.position + new Vector3(board.GetBlockX(gridColumn), board.GetBlockY(gridRow), 0f);
		}
	}

	public void AddGemDamageIndicator(GemDamageIndicator indicator)
	{
		if (indicator != null)
		{
			damageIndicators.Add(indicator);
			indicator.transform.position = transform.position;
		}
	}

	void Update()
	{
		if (shakeTimeLeft > 0f)
		{
			shakeTimeLeft = Mathf.Max(0f, shakeTimeLeft - Time.deltaTime);
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		PZGame.Instance.OnGridCellPress(this, true, eventData.pointerId);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		PZGame.Instance.OnGridCellPress(this, false, eventData.pointerId);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		PZGame.Instance.OnGridCellClick(this, eventData.pointerId);
	}

	/* Function Overview:
	 *		The finger pressed on this cell moves: a drag of it, over the other cell under the finger
	 *	when there is one.
	 */
	public void OnDrag(PointerEventData eventData)
	{
		PZGame.Instance.OnGridCellDrag(this, eventData.pointerId);
		List<RaycastResult> hits = new List<RaycastResult>();
		EventSystem.current.RaycastAll(eventData, hits);
		foreach (RaycastResult hit in hits)
		{
			PZGameGridCell cell = hit.gameObject.GetComponentInParent<PZGameGridCell>();
			if (cell != null && cell != this)
			{
				PZGame.Instance.OnGridCellDragOver(this, cell, eventData.pointerId);
				break;
			}
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		PZGame.Instance.OnGridCellDragEnd(this, eventData.pointerId);
	}

	/* Function Overview:
	 *		A whole drag of the player's finger from this cell onto the target cell: press, drag,
	 *	drag over the target and release, as the touch input hands them to PZGame.
	 */
	public void DragTo(PZGameGridCell target, int touchID)
	{
		PZGame game = PZGame.Instance;
		game.OnGridCellPress(this, true, touchID);
		game.OnGridCellDrag(this, touchID);
		game.OnGridCellDragOver(this, target, touchID);
		game.OnGridCellDragEnd(this, touchID);
		game.OnGridCellPress(this, false, touchID);
	}
}
