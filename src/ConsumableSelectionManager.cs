using System;
using System.Collections.Generic;
using MisaFen;

/// <summary>
/// The consumables the player takes into battle: SLOT_COUNT slots of consumable ids in the
/// player's data, an empty id for an empty slot.
/// </summary>
public static class ConsumableSelectionManager
{
	public const int SLOT_COUNT = 3;

	/// <summary>
	/// Empties the slots of consumables the player has none of, or that the table no longer has.
	/// </summary>
	public static void CleanSelectedConsumables()
	{
		List<string> selected = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.SelectedConsumableIDs;
		for (int i = 0; i < selected.Count; i++)
		{
			if (!IsOwned(selected[i]))
			{
				selected[i] = string.Empty;
			}
		}
	}

	/// <summary>
	/// Fills the empty slots with owned consumables not yet selected, in the table's order.
	/// </summary>
	public static void AutoEquipConsumables()
	{
		List<string> selected = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.SelectedConsumableIDs;
		while (selected.Count < SLOT_COUNT)
		{
			selected.Add(string.Empty);
		}
		foreach (ConsumableData data in ConsumableDataManager.Instance.GetDatabase())
		{
			int slot = selected.FindIndex(id => string.IsNullOrEmpty(id));
			if (slot < 0)
			{
				return;
			}
			if (!selected.Contains(data.ID) && IsOwned(data.ID))
			{
				selected[slot] = data.ID;
			}
		}
	}

	static bool IsOwned(string consumableId)
	{
		if (string.IsNullOrEmpty(consumableId))
		{
			return false;
		}
		ConsumableData data = ConsumableDataManager.Instance.GetData(consumableId, true);
		return data != null && Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrencyAmount(data.CurrencyID) > 0;
	}
}
