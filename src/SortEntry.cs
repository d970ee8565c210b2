using UnityEngine;

/// <summary>
/// One way of sorting a list: what it sorts by and whether the order is reversed. Its name is the
/// localized "!!SORT_" text of the sort type, e.g. "!!SORT_RARITY".
/// </summary>
public class SortEntry
{
	public SortTypeEnum SortType;

	public bool Reverse;

	public SortEntry(SortTypeEnum sortType, bool reverse)
	{
		SortType = sortType;
		Reverse = reverse;
	}

	public string GetName()
	{
		return LORNETIALocalization.Get("!!SORT_" + SortType.ToString().ToUpper());
	}
}
