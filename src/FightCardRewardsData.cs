using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// One reward tier of a fight card: reached with a joined talent of at least MinTalent, it gives
/// one item per quest of the card, in quest order.
/// </summary>
public class FightCardRewardsData : LoadableData
{
	public class RewardItem
	{
		public string stringID;

		public RewardEntry reward
		{
			get { return new RewardEntry(stringID, null, null); }
		}
	}

	public int MinTalent { get; private set; }
	public RewardItem[] Items { get; private set; }

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "RewardTierID", TFUtils.LoadString(dict, "ID", string.Empty));
		MinTalent = TFUtils.LoadInt(dict, "MinTalent", 0);
		List<RewardItem> items = new List<RewardItem>();
		foreach (string item in TFUtils.LoadString(dict, "Items", string.Empty).Split(','))
		{
			if (item.Trim().Length > 0)
				items.Add(new RewardItem { stringID = item.Trim() });
		}
		Items = items.ToArray();
	}
}
