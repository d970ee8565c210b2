/*
 * Stores one attacker class's damage modifiers as percentages keyed by target class, filled one
 * row at a time and read back as fractions.
 */
using System.Collections.Generic;
using UnityEngine;

public class RPSData : MisaFen.LoadableData
{
	public Dictionary<string, float> DmgModPcts = new Dictionary<string, float>();

	public RPSData(string ID)
	{
		this.ID = ID;
	}

	public override void Populate(Dictionary<string, object> dict)
	{
		string key = "vs";
		if (!dict.ContainsKey(key))
		{
			key = "StrongAgainst";
		}
		string text = MisaFen.TFUtils.LoadString(dict, key, string.Empty);
		string key2 = "pct";
		if (!dict.ContainsKey(key2))
		{
			key2 = "DamageBonusPercent";
		}
		float value = MisaFen.TFUtils.LoadFloat(dict, key2, 0f);
		
		// Each row adds or replaces one target entry, so a repeated target keeps the last row's
		// value.
		this.DmgModPcts[text] = value;
	}

	public float GetDmgModPct(string targetClassID)
	{
		float result;
		if (DmgModPcts.TryGetValue(targetClassID, out result))
		{
			// A stored 25 becomes 0.25.
			return result * 0.01f;
		}
		return 0f;
	}
}
