/*
 * Holds one slot in an item list. AttachItem creates an ItemTileScript under ItemAttachPoint and
 * keeps it, and the select methods toggle the SelectedRoot highlight together with the isSelected
 * flag.
 */
using UnityEngine;

public class FindItemItemTile : MonoBehaviour
{
	public GameObject ItemAttachPoint;

	public GameObject SelectedRoot;

	public ItemTileScript attachedItem;

	private bool isSelected;

	public ItemTileScript AttachItem()
	{
		// Each call creates a new tile and replaces the stored reference, and any earlier tile is
		// not removed here.
		ItemTileScript itemTileScript = ItemTileScript.CreateItemTile(ItemAttachPoint.transform);
		attachedItem = itemTileScript;
		return attachedItem;
	}

	public void SelectItem()
	{
		SelectedRoot.SetActive(true);
		if (!isSelected)
		{
			isSelected = true;
		}
	}

	public void UnselectItem()
	{
		SelectedRoot.SetActive(false);
		if (isSelected)
		{
			isSelected = false;
		}
	}
}
