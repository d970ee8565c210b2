using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// The loot of a fight card fight against opponents of at least MinPower talent: the gacha
/// tables of the loot boxes (one a loot column) and of the basic pulls.
/// </summary>
public class FightCardLootEntry
{
	public int MinPower;
	public List<string> LootBox = new List<string>();
	public List<string> BasicPull = new List<string>();

	public FightCardLootEntry(Dictionary<string, object> dict)
	{
		MinPower = TFUtils.LoadInt(dict, "MinPower", 0);
		LootBox = Split(TFUtils.LoadString(dict, "LootBox", string.Empty));
		BasicPull = Split(TFUtils.LoadString(dict, "BasicPull", string.Empty));
	}

	private static List<string> Split(string text)
	{
		List<string> list = new List<string>();
		foreach (string part in text.Split(','))
		{
			if (part.Trim().Length > 0)
				list.Add(part.Trim());
		}
		return list;
	}
}
