using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// One fight card event: the league that it plays, what joining costs, the slot groups of its
/// lineup, the reward tiers by joined talent and the loot table of its fights.
/// </summary>
public class FightCardData : LoadableData
{
	public string LeagueID { get; private set; }
	public int Difficulty { get; private set; }
	public string TicketID { get; private set; }
	public int TicketCost { get; private set; }
	public int FreePlays { get; private set; }
	public string LootTableID { get; private set; }

	/// <summary>
	/// FightCardRewardsData IDs, lowest talent first.
	/// </summary>
	public string[] RewardTierIDs { get; private set; }

	/// <summary>
	/// FightCardSlotTemplateData IDs, in lineup order.
	/// </summary>
	public string[] SlotTemplateIDs { get; private set; }

	public CurrencyData TicketCurrency
	{
		get { return CurrencyDataManager.Instance.GetData(TicketID, true); }
	}

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "FightCardID", TFUtils.LoadString(dict, "ID", string.Empty));
		LeagueID = TFUtils.LoadString(dict, "LeagueID", string.Empty);
		Difficulty = TFUtils.LoadInt(dict, "Difficulty", 0);
		TicketID = TFUtils.LoadString(dict, "TicketID", string.Empty);
		TicketCost = TFUtils.LoadInt(dict, "TicketCost", 1);
		FreePlays = TFUtils.LoadInt(dict, "FreePlays", 0);
		LootTableID = TFUtils.LoadString(dict, "LootTableID", string.Empty);
		RewardTierIDs = SplitList(TFUtils.LoadString(dict, "RewardTiers", string.Empty));
		SlotTemplateIDs = SplitList(TFUtils.LoadString(dict, "SlotTemplates", string.Empty));
	}

	private static string[] SplitList(string text)
	{
		return Array.FindAll(Array.ConvertAll(text.Split(','), s => s.Trim()), s => s.Length > 0);
	}
}
