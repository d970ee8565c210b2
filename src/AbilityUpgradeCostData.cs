using System.Collections.Generic;
using MisaFen;

/// <summary>
/// One row of the ability upgrade cost blueprint: what raising a move of one cost pattern from
/// Level to the next costs, in currencies ("ID:Amount", Cost1 to Cost3) and in the superstar's own
/// shards (ShardCost).
/// </summary>
public class AbilityUpgradeCostData : LoadableData
{
	public string Pattern;
	public int Level;
	public int ShardCost;
	public List<ItemDataStrings> Costs = new List<ItemDataStrings>();

	public override void Populate(Dictionary<string, object> dict)
	{
		Pattern = TFUtils.LoadString(dict, "Pattern", "Default");
		Level = TFUtils.LoadInt(dict, "Level", 1);
		ID = AbilityUpgradeCostDataManager.MakeKey(Pattern, Level);
		ShardCost = TFUtils.LoadInt(dict, "ShardCost", 0);
		for (int i = 1; i <= 3; i++)
		{
			string cost = TFUtils.LoadString(dict, "Cost" + i, string.Empty);
			if (cost.Length > 0)
			{
				Costs.Add(new ItemDataStrings(this, cost));
			}
		}
	}

	/// <summary>
	/// Whether the player holds every currency of the cost and enough of the wrestler's shards.
	/// </summary>
	public bool hasEnoughCurrencyForUpgrade(WrestlerItem wrestler)
	{
		WPResourceData resources = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData;
		foreach (ItemDataStrings cost in Costs)
		{
			if (!cost.IsValid() || resources.GetCurrencyAmount(cost.CurrencyID) < cost.CurrencyAmount)
			{
				return false;
			}
		}
		if (ShardCost > 0)
		{
			CurrencyData shard = wrestler == null ? null : wrestler.Form.ShardType;
			return shard != null && resources.GetCurrencyAmount(shard.ID) >= ShardCost;
		}
		return true;
	}

	/// <summary>
	/// The currency that the player holds too little of for this upgrade: the first of the cost
	/// that is short, else the wrestler's shards when short; null when none is.
	/// </summary>
	public CurrencyData GetMissingCurrency(WrestlerItem wrestler)
	{
		WPResourceData resources = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData;
		foreach (ItemDataStrings cost in Costs)
		{
			if (cost.IsValid() && resources.GetCurrencyAmount(cost.CurrencyID) < cost.CurrencyAmount)
			{
				return cost.GetCurrencyData();
			}
		}
		CurrencyData shard = wrestler == null ? null : wrestler.Form.ShardType;
		return shard != null && resources.GetCurrencyAmount(shard.ID) < ShardCost ? shard : null;
	}
}
