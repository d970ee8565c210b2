using System.Collections.Generic;
using MisaFen;

/// <summary>
/// A loot table: rewards, each drawn as often as its weight among the weights of the table. A
/// blueprint row lists them in its "Rewards" column as rows of ItemID, Amount and Weight.
/// </summary>
public class GachaWeightTable : LoadableData
{
	// How many rewards a loot preview shows.
	public const int TOP_REWARD_COUNT = 3;

	List<RewardEntry> mEntries = new List<RewardEntry>();

	public GachaWeightTable()
	{
	}

	public GachaWeightTable(string _id)
	{
		ID = _id;
	}

	public RewardEntry[] AllPossibleRewards
	{
		get { return mEntries.ToArray(); }
	}

	public int TotalWeight
	{
		get
		{
			int total = 0;
			foreach (RewardEntry entry in mEntries)
			{
				total += entry.Weight;
			}
			return total;
		}
	}

	// The rarest rewards, rarest first.
	public RewardEntry[] TopRewards
	{
		get
		{
			List<RewardEntry> sorted = new List<RewardEntry>(mEntries);
			sorted.Sort((a, b) => a.Weight != b.Weight ? a.Weight.CompareTo(b.Weight) : mEntries.IndexOf(a).CompareTo(mEntries.IndexOf(b)));
			if (sorted.Count > TOP_REWARD_COUNT)
			{
				sorted.RemoveRange(TOP_REWARD_COUNT, sorted.Count - TOP_REWARD_COUNT);
			}
			return sorted.ToArray();
		}
	}

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "ID");
		mEntries.Clear();
		List<Dictionary<string, object>> rows = TFUtils.LoadList<Dictionary<string, object>>(dict, "Rewards");
		if (rows == null)
		{
			return;
		}
		foreach (Dictionary<string, object> row in rows)
		{
			string itemId = TFUtils.LoadString(row, "ItemID");
			int weight = TFUtils.LoadInt(row, "Weight", 0);
			AddEntry(itemId, weight, new RewardEntry(itemId, TFUtils.LoadInt(row, "Amount", 1), weight));
		}
	}

	// An entry of no weight is never drawn and is left out.
	public void AddEntry(string _itemId, int _weight, RewardEntry _reward)
	{
		if (string.IsNullOrEmpty(_itemId) || _weight <= 0 || _reward == null)
		{
			return;
		}
		_reward.Weight = _weight;
		mEntries.Add(_reward);
	}

	// The chance of drawing the entry, from 0 to 1.
	public float GetChance(RewardEntry _entry)
	{
		int total = TotalWeight;
		return total <= 0 ? 0f : (float)_entry.Weight / total;
	}
}
