using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A drop-down list: a button showing the selected item, and a drawer of items that opens under
/// it. Items are defined by index; tapping one reports its index through onSelectIndex.
/// </summary>
public class DropDownControllerScript : MonoBehaviour
{
	/// <summary>
	/// One row of the drawer.
	/// </summary>
	public class DropDownItem
	{
		public int index;
		public string id;
		public string name;
		public string iconName;
		public bool selected;
		public int badgeCount;
		// Set on items that toggle apart from the others, such as the extra filters.
		public bool independent;
		public bool hidden;
		public Button button;
	}

	// Shows the selected item's name on the closed drop-down.
	public LORNETIATextMeshProUGUI buttonText;

	// The drawer holding the item buttons; InitDropDown makes it, so it is null until the owner's
	// first set-up.
	[System.NonSerialized]
	public GameObject dropDownDisplay;

	public List<DropDownItem> dropDownItemScripts = new List<DropDownItem>();

	public bool onClickReturnsIndex;

	public Action<int> onSelectIndex;

	public bool isOpen
	{
		get
		{
			return dropDownDisplay != null && dropDownDisplay.activeSelf;
		}
	}

	public void InitDropDown()
	{
		dropDownDisplay = new GameObject(name + "_Drawer");
		dropDownDisplay.transform.SetParent(transform, false);
		dropDownDisplay.SetActive(false);
	}

	public void ResetDropDownData()
	{
		foreach (DropDownItem item in dropDownItemScripts)
		{
			if (item.button != null)
			{
				Destroy(item.button.gameObject);
			}
		}
		dropDownItemScripts.Clear();
	}

	/// <summary>
	/// Adds an item row, a button named after the drop-down and the index, e.g. "SortDropDown_2".
	/// </summary>
	public void DefineDropDownDataItem(int index, string id, string itemName, string iconName, bool selected, int badgeCount, bool independent, bool hidden)
	{
		if (dropDownDisplay == null)
		{
			InitDropDown();
		}
		DropDownItem item = new DropDownItem();
		item.index = index;
		item.id = id;
		item.name = itemName;
		item.iconName = iconName;
		item.selected = selected;
		item.badgeCount = badgeCount;
		item.independent = independent;
		item.hidden = hidden;
		GameObject row = new GameObject(name + "_" + index);
		row.transform.SetParent(dropDownDisplay.transform, false);
		row.AddComponent<LORNETIATextMeshProUGUI>().text = itemName;
		item.button = row.AddComponent<Button>();
		item.button.onClick.AddListener(() => OnClickItem(index));
		row.SetActive(!hidden);
		dropDownItemScripts.Add(item);
	}

	public DropDownItem GetItem(int index)
	{
		return dropDownItemScripts.Find(i => i.index == index);
	}

	// Shows the selected item's name on the button.
	public virtual void UpdateButtonDisplay()
	{
		DropDownItem selected = dropDownItemScripts.Find(i => i.selected);
		if (buttonText != null)
		{
			buttonText.text = selected != null ? selected.name : string.Empty;
		}
	}

	// Tap on the closed drop-down.
	public void OnClickButton()
	{
		if (isOpen)
		{
			CloseDrawer();
		}
		else
		{
			OpenDrawer();
		}
	}

	public void OpenDrawer()
	{
		if (dropDownDisplay == null)
		{
			InitDropDown();
		}
		dropDownDisplay.SetActive(true);
	}

	public void CloseDrawer()
	{
		if (dropDownDisplay != null)
		{
			dropDownDisplay.SetActive(false);
		}
	}

	/// <summary>
	/// The tapped item becomes the only selected one and the drawer closes.
	/// </summary>
	public virtual void OnClickItem(int index)
	{
		foreach (DropDownItem item in dropDownItemScripts)
		{
			item.selected = item.index == index;
		}
		UpdateButtonDisplay();
		CloseDrawer();
		Report(index);
	}

	protected void Report(int index)
	{
		if (onClickReturnsIndex && onSelectIndex != null)
		{
			onSelectIndex(index);
		}
	}
}
