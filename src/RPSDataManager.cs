/*
 * Loads the class advantage table from a JSON blueprint, merging rows that share an ID into one
 * RPSData. Each lookup turns a fractional modifier into a sign, using an epsilon tolerance, and
 * from that into strong or weak tests and summed advantage scores. The overloads that take
 * opponent data resolve the opponent through WrestlerDataManager by ID. An unknown class gives 0,
 * an empty string or false.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class RPSDataManager : MisaFen.DataManager<RPSDataManager, RPSData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_CharacterAdvantage.json");
	}

	protected override void ParseRows(List<object> jlist)
	{
		// The foreach casts each element to a dictionary, so a non-dictionary element throws
		// InvalidCastException.
		foreach (Dictionary<string, object> Entries in jlist)
		{
			string text = MisaFen.TFUtils.LoadString(Entries, "ID", string.Empty);
			// The first row for an ID creates and registers the entry, and later rows with that ID
			// reuse it, so Populate adds one more target each time.
			RPSData data = base.GetData(text, true);
			if (data == null)
			{
				data = new RPSData(text);
				base.AddToDatabase(data, Entries, null);
			}
			data.Populate(Entries);
		}
	}

	public float GetRPSModifier(string attackerClass, string targetClass)
	{
		RPSData data = base.GetData(attackerClass, true);
		if (data != null)
		{
			return data.GetDmgModPct(targetClass);
		}
		return 0f;
	}

	public float GetRPSModifier(WrestlerData attacker, WrestlerData target)
	{
		return this.GetRPSModifier(attacker.GetClassID(), target.GetClassID());
	}

	public sbyte GetRPSModifierSign(string attackerClass, string targetClass)
	{
		float rpsmodifier = this.GetRPSModifier(attackerClass, targetClass);
		// The epsilon band treats tiny float modifiers as neutral rather than as an advantage.
		if (rpsmodifier > Mathf.Epsilon)
		{
			return 1;
		}
		if (rpsmodifier < -Mathf.Epsilon)
		{
			return -1;
		}
		return 0;
	}

	public sbyte GetRPSModifierSign(WrestlerData attacker, WrestlerData target)
	{
		return this.GetRPSModifierSign(attacker.GetClassID(), target.GetClassID());
	}

	public bool IsStrongAgainst(string attackerClass, string targetClass)
	{
		return this.GetRPSModifier(attackerClass, targetClass) > Mathf.Epsilon;
	}

	public bool IsStrongAgainst(WrestlerData attacker, WrestlerData target)
	{
		if (attacker == null || target == null)
		{
			return false;
		}
		return this.IsStrongAgainst(attacker.GetClassID(), target.GetClassID());
	}

	/// <summary>
	/// Looks the opponent up by ID. If the attacker or the lookup result is null, the WrestlerData
	/// overload returns false.
	/// </summary>
	public bool IsStrongAgainst(WrestlerData attacker, WPOpponentWrestlerData target)
	{
		if (target == null)
		{
			return false;
		}
		return this.IsStrongAgainst(attacker, WrestlerDataManager.Instance.GetData(target.ID, true));
	}

	public bool IsWeakAgainst(string attackerClass, string targetClass)
	{
		return this.GetRPSModifier(attackerClass, targetClass) < -Mathf.Epsilon;
	}

	public bool IsWeakAgainst(WrestlerData attacker, WrestlerData target)
	{
		if (attacker == null || target == null)
		{
			return false;
		}
		return this.IsWeakAgainst(attacker.GetClassID(), target.GetClassID());
	}

	public bool IsWeakAgainst(WrestlerData attacker, WPOpponentWrestlerData target)
	{
		if (target == null)
		{
			return false;
		}
		return this.IsWeakAgainst(attacker, WrestlerDataManager.Instance.GetData(target.ID, true));
	}

	/// <summary>
	/// Checks both directions. For example, if A does +25 against B and B does -10 against A, the
	/// signs are 1 and -1, so only the first test fires and the result is +1. If both sides have
	/// bonuses, the +1 and -1 cancel to 0.
	/// </summary>
	public int CompareAdvantage(string class1, string class2)
	{
		sbyte rpsmodifierSign = this.GetRPSModifierSign(class1, class2);
		sbyte rpsmodifierSign2 = this.GetRPSModifierSign(class2, class1);
		int num = 0;
		if (rpsmodifierSign > 0 || rpsmodifierSign2 < 0)
		{
			num++;
		}
		if (rpsmodifierSign < 0 || rpsmodifierSign2 > 0)
		{
			num--;
		}
		return num;
	}

	/// <summary>
	/// Sums every pair. Two lists of 2 and 3 classes give 6 comparisons, so the result lies between
	/// -6 and 6.
	/// </summary>
	public int CompareAdvantage(List<string> classes1, List<string> classes2)
	{
		int num = 0;
		foreach (string text in classes1)
		{
			foreach (string text2 in classes2)
			{
				num += this.CompareAdvantage(text, text2);
			}
		}
		return num;
	}

	public int CompareAdvantage(WrestlerData character1, WrestlerData character2)
	{
		if (character1 == null || character2 == null)
		{
			return 0;
		}
		return this.CompareAdvantage(character1.GetClassID(), character2.GetClassID());
	}

	public int CompareAdvantage(WrestlerData character1, WPOpponentWrestlerData character2)
	{
		if (character2 == null)
		{
			return 0;
		}
		return this.CompareAdvantage(character1, WrestlerDataManager.Instance.GetData(character2.ID, true));
	}

	public int CompareAdvantage(WrestlerData character, WrestlerData[] opponents)
	{
		if (character == null || opponents == null)
		{
			return 0;
		}
		int num = 0;
		// Null opponents are skipped rather than counted as neutral.
		foreach (WrestlerData wrestlerData in opponents)
		{
			if (wrestlerData != null)
			{
				num += this.CompareAdvantage(character.GetClassID(), wrestlerData.GetClassID());
			}
		}
		return num;
	}

	public string GetStrongAgainstColor(string classID)
	{
		string result = string.Empty;
		RPSData data = base.GetData(classID, true);
		if (data != null)
		{
			// Acts as a sentinel, so the first stored percentage above it replaces it. On ties the
			// entry enumerated first is kept. An unknown class or an empty table returns an empty
			// string.
			float num = -2.1474836E+09f;
			foreach (KeyValuePair<string, float> dmgModPct in data.DmgModPcts)
			{
				float value = dmgModPct.Value;
				if (value > num)
				{
					num = value;
					result = dmgModPct.Key;
				}
			}
		}
		return result;
	}

	public string GetWeakAgainstColor(string attackerClass)
	{
		string result = string.Empty;
		RPSData data = base.GetData(attackerClass, true);
		if (data != null)
		{
			// This mirrors the method above but keeps the target with the lowest stored
			// percentage.
			float num = 2.1474836E+09f;
			foreach (KeyValuePair<string, float> dmgModPct in data.DmgModPcts)
			{
				float value = dmgModPct.Value;
				if (value < num)
				{
					num = value;
					result = dmgModPct.Key;
				}
			}
		}
		return result;
	}
}
