using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A drop-down of filters: any number of items may be on at once and the drawer stays open while
/// they are toggled. The button shows the names of the filters that are on, or an override text.
/// </summary>
public class DropDownFilterControllerScript : DropDownControllerScript
{
	// The "all" text shown when no filter is on.
	public string noFilterText = "!!ALL";

	// The arrow that points down while the drawer is shut.
	public GameObject arrow;

	string overrideText = string.Empty;

	/// <summary>
	/// The owner decides which flags change on a tap (onSelectIndex) and sets them back with
	/// SetSelectedFlag.
	/// </summary>
	public override void OnClickItem(int index)
	{
		Report(index);
		UpdateFilterText();
	}

	public void SetSelectedFlag(int index, bool selected)
	{
		DropDownItem item = GetItem(index);
		if (item != null)
		{
			item.selected = selected;
		}
	}

	public void SetHideState(int index, bool hidden)
	{
		DropDownItem item = GetItem(index);
		if (item != null)
		{
			item.hidden = hidden;
			if (item.button != null)
			{
				item.button.gameObject.SetActive(!hidden);
			}
		}
	}

	// One flag per item, in item order.
	public bool[] GetFilters()
	{
		bool[] filters = new bool[dropDownItemScripts.Count];
		for (int i = 0; i < filters.Length; i++)
		{
			filters[i] = dropDownItemScripts[i].selected;
		}
		return filters;
	}

	// A non-empty text replaces the list of filter names until it is set back to empty.
	public void OverrideFilterText(string text)
	{
		overrideText = text ?? string.Empty;
	}

	public override void UpdateButtonDisplay()
	{
		UpdateFilterText();
	}

	public void UpdateFilterText()
	{
		if (buttonText == null)
		{
			return;
		}
		if (!string.IsNullOrEmpty(overrideText))
		{
			buttonText.text = overrideText;
			return;
		}
		List<string> names = new List<string>();
		foreach (DropDownItem item in dropDownItemScripts)
		{
			if (item.selected && !item.hidden)
			{
				names.Add(item.name);
			}
		}
		buttonText.text = names.Count > 0 ? string.Join(", ", names.ToArray()) : LORNETIALocalization.Get(noFilterText);
	}

	public void SetArrow(bool open)
	{
		if (arrow != null)
		{
			arrow.transform.localRotation = Quaternion.Euler(0f, 0f, open ? 180f : 0f);
		}
	}
}
