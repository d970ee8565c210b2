using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// A move, passive or consumable as one superstar carries it: the blueprint row (Form) at the
/// level the player raised it to. Its trigger values grow from their min to their max as the
/// level rises.
/// </summary>
public class AbilityItem
{
	// The level at which trigger values reach their max.
	public const int MAX_ABILITY_LEVEL = 10;

	public enum AbilityPreviewState
	{
		NO_CHANGE,
		UPGRADED,
		NEW
	}

	public AbilityData Form { get; private set; }
	public bool isPassive { get; private set; }
	public bool isConsumable { get; private set; }
	public int AbilityLevel = 1;
	// The AI's order of use; -1 for none.
	public int AbilityPriority = -1;
	public int VariantNo;
	// Extra levels the battle gives abilities of a colour for a while.
	private Func<GemType, int> mAbilityLevelBonus;

	public AbilityItem(AbilityData form, bool passive, bool consumable)
	{
		Form = form;
		isPassive = passive;
		isConsumable = consumable;
	}

	public void SetAbilityLevelBonusCallback(Func<GemType, int> callback)
	{
		mAbilityLevelBonus = callback;
	}

	public int Cost1
	{
		get { return Form.Cost1; }
	}

	public int CoolDown
	{
		get { return Form.CoolDown; }
	}

	public AbilityType Type
	{
		get { return Form.Type; }
	}

	/// <summary>
	/// 0 at level 1, 1 at MAX_ABILITY_LEVEL, counting the battle's level bonus.
	/// </summary>
	public float LevelGrowth
	{
		get
		{
			int level = AbilityLevel + (mAbilityLevelBonus != null ? mAbilityLevelBonus(Form.CType) : 0);
			return Mathf.Clamp01((level - 1) / (float)(MAX_ABILITY_LEVEL - 1));
		}
	}

	public int AbilityMaxLevel(WrestlerItem wrestler)
	{
		return wrestler.Form.MaxMoveLevel;
	}

	/// <summary>
	/// Passives with a cooldown fire during turns; the others once, when the match starts.
	/// </summary>
	public bool isPassiveDuringTurn()
	{
		return isPassive && CoolDown > 0;
	}

	/// <summary>
	/// Trigger value index (1 to 6) of the ability's variant, between its min and max by growth,
	/// cut to a whole number: the trigger scripts read their values as int.
	/// </summary>
	public int GetTriggerVal(int index, TriggerScriptData tsd, float growth)
	{
		TriggerScriptDataVariant variant = (tsd ?? Form.triggerScriptData).GetVariant(VariantNo);
		return (int)variant.TriggerVals[index - 1].GetInterpolatedParamsValue(growth);
	}

	/// <summary>
	/// The damage is the first trigger value; a growth below 0 means the item's own.
	/// </summary>
	public float CalcDamage(TriggerScriptData tsd = null, float growth = -1f)
	{
		return GetTriggerVal(1, tsd, growth < 0f ? LevelGrowth : growth);
	}

	public int Damage
	{
		get { return Mathf.CeilToInt(CalcDamage()); }
	}

	/// <summary>
	/// The localized text with &lt;val1&gt; to &lt;val6&gt; replaced by the trigger values at this level.
	/// </summary>
	public string ReplaceTokens(string text, TriggerScriptData tsd)
	{
		string result = LORNETIALocalization.Get(text);
		for (int i = 1; i <= 6; i++)
		{
			string token = "<val" + i + ">";
			if (result.Contains(token))
			{
				result = result.Replace(token, Mathf.FloorToInt(GetTriggerVal(i, tsd, LevelGrowth)).ToString());
			}
		}
		return result;
	}

	public string GetParsedDescription()
	{
		return ReplaceTokens(Form.Description, Form.triggerScriptData);
	}

	/// <summary>
	/// The battle instructions, with each buff of the battle that raises this ability's colour
	/// named after them.
	/// </summary>
	public string GetParsedInstructions15(IEnumerable<BuffData> buffs)
	{
		string text = ReplaceTokens(Form.Instructions, Form.triggerScriptData);
		if (buffs != null)
		{
			foreach (BuffData buff in buffs)
			{
				if (buff != null && buff.Gem == Form.CType && !string.IsNullOrEmpty(buff.Desc))
				{
					text += "\n" + buff.Desc;
				}
			}
		}
		return text;
	}
}
