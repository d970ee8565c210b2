using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// One slot group of a fight card or feud lineup: how many superstars it takes and the boosts they
/// get there.
/// </summary>
public class FightCardSlotTemplateData : LoadableData
{
	public int SlotCount { get; private set; }
	public List<string> BonusIDs { get; private set; }

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "SlotTemplateID", TFUtils.LoadString(dict, "ID", string.Empty));
		SlotCount = TFUtils.LoadInt(dict, "SlotCount", 1);
		BonusIDs = new List<string>();
		foreach (string bonus in TFUtils.LoadString(dict, "BonusIDs", string.Empty).Split(','))
		{
			if (!string.IsNullOrEmpty(bonus.Trim()))
				BonusIDs.Add(bonus.Trim());
		}
	}
}
