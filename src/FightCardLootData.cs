using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// A fight card loot table: its entries by the opponents' talent ("Entries", each with MinPower,
/// LootBox and BasicPull).
/// </summary>
public class FightCardLootData : LoadableData
{
	public List<FightCardLootEntry> Entries { get; private set; }

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "LootTableID", TFUtils.LoadString(dict, "ID", string.Empty));
		Entries = new List<FightCardLootEntry>();
		List<object> rows = TFUtils.LoadList<object>(dict, "Entries");
		if (rows != null)
		{
			foreach (object row in rows)
			{
				if (row is Dictionary<string, object>)
					Entries.Add(new FightCardLootEntry((Dictionary<string, object>)row));
			}
		}
		Entries.Sort((a, b) => a.MinPower.CompareTo(b.MinPower));
	}

	/// <summary>
	/// The entry with the highest MinPower not above the power; the lowest entry when the power is
	/// below all of them; null for an empty table.
	/// </summary>
	public FightCardLootEntry GetEntryForPower(int power)
	{
		FightCardLootEntry found = Entries.Count > 0 ? Entries[0] : null;
		foreach (FightCardLootEntry entry in Entries)
		{
			if (entry.MinPower <= power)
				found = entry;
		}
		return found;
	}

	/// <summary>
	/// The top rewards of the loot box table in the given column; empty when there is none.
	/// </summary>
	public RewardEntry[] GetAllPossibleRewards(int power, int column)
	{
		FightCardLootEntry entry = GetEntryForPower(power);
		if (entry == null || column < 0 || column >= entry.LootBox.Count)
			return new RewardEntry[0];
		GachaWeightTable table = DataManagerCore<GachaWeightDataManager, GachaWeightTable>.Instance.GetData(entry.LootBox[column], true);
		return table == null ? new RewardEntry[0] : table.TopRewards;
	}
}
