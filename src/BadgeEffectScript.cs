/*
 * Four static formulas each read an effect gem type and a float "val" from a shared dictionary and
 * return either zero or a bonus. StatFlat returns the value itself and StatPercent returns a
 * percentage of the player's base stat, each only when the effect's gem maps to the stat being
 * asked about. GemWeight and ExtraEnergyPercent use the same rule, returning the value only when
 * the effect gem equals the gem asked about.
 */
using System.Collections.Generic;

public class BadgeEffectScript
{
	public BadgeEffectScript ()
	{
	}
	public static float StatFlat(Dictionary<string,object> values)
	{
		float result = 0.0f;
		GemType effect  = (GemType)values["EffectType"];
		// Unboxing needs the stored object to be a float exactly, so an int or double under "val"
		// throws InvalidCastException.
		float effectValue = (float)values["val"];
		WrestlerStat currentVarying = (WrestlerStat)values["WrestlerStat"];
		if(currentVarying == PlayerState.GetWrestlerStatForGemType(effect))
		{
			result += effectValue;
		}
		return result;
	}
	
	public static float StatPercent(Dictionary<string,object> values)
	{
		float result = 0.0f;
		PlayerState current = (PlayerState)values["CurrentPlayer"];
		GemType effect  = (GemType)values["EffectType"];
		float effectValue = (float)values["val"];
		WrestlerStat currentVarying = (WrestlerStat)values["WrestlerStat"];
		if(current != null && currentVarying == PlayerState.GetWrestlerStatForGemType(effect))
		{
			// Example: a base stat of 200 with val 15 gives 200 * 15 * 0.01 = 30.
			result += (current.GetBaseStatForGemType(effect) * effectValue* .01f) ;
		}
		return result;
	}
	
	public static float GemWeight(Dictionary<string,object> values)
	{
		float result = 0.0f;
		GemType effect  = (GemType)values["EffectType"];
		float effectValue = (float)values["val"];
		GemType gemType = (GemType)values["GemType"];
		if(effect == gemType)
		{
			result += effectValue;
		}
		return result;
	}
	
	public static float ExtraEnergyPercent(Dictionary<string,object> values)
	{
		float result = 0.0f;
		GemType effect  = (GemType)values["EffectType"];
		float effectValue = (float)values["val"];
		GemType gemType = (GemType)values["GemType"];
		if(effect == gemType)
		{
			result += effectValue;
		}
		return result;
	}
}
