using System;
using System.Collections.Generic;
using MisaFen;

/// <summary>
/// One AI level of db_AILevels.json (looked up by the level's number): how many moves ahead it
/// looks, when it tags out, how much it values five-gem matches and the highest damage, how much
/// each gem modifier is worth to it on its own side ("Self_" columns) and on the opponent's
/// ("Opponent_" columns), and the order of its targeting rules.
/// </summary>
public class AILevelData : LoadableData
{
	public int LookaheadLevel;
	public float TagHPThresholdPercent_Self;
	public float TagHPThresholdPercent_Partner;
	public int FiveMatchPriority;
	public float HighestDamageChancePercent;
	public List<AITargetingPriority> TargetingPriorityList = new List<AITargetingPriority>();

	Dictionary<GemModifier, int> gemModifierPriority_AffectsSelf = new Dictionary<GemModifier, int>();
	Dictionary<GemModifier, int> gemModifierPriority_AffectsOpponent = new Dictionary<GemModifier, int>();

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "ID");
		LookaheadLevel = TFUtils.LoadInt(dict, "LookaheadLevel", 0);
		TagHPThresholdPercent_Self = TFUtils.LoadFloat(dict, "TagHPThresholdPercent_Self", 0f);
		TagHPThresholdPercent_Partner = TFUtils.LoadFloat(dict, "TagHPThresholdPercent_Partner", 0f);
		FiveMatchPriority = TFUtils.LoadInt(dict, "FiveMatchPriority", 0);
		HighestDamageChancePercent = TFUtils.LoadFloat(dict, "HighestDamageChancePercent", 0f);
		foreach (GemModifier modifier in Enum.GetValues(typeof(GemModifier)))
		{
			gemModifierPriority_AffectsSelf[modifier] = TFUtils.LoadInt(dict, "Self_" + modifier, 0);
			gemModifierPriority_AffectsOpponent[modifier] = TFUtils.LoadInt(dict, "Opponent_" + modifier, 0);
		}
		TargetingPriorityList.Clear();
		List<object> rules = TFUtils.LoadList<object>(dict, "TargetingPriority");
		if (rules != null)
		{
			foreach (object rule in rules)
			{
				TargetingPriorityList.Add((AITargetingPriority)Enum.Parse(typeof(AITargetingPriority), rule.ToString()));
			}
		}
	}

	public int GetGemModifierPriority_AffectsSelf(GemModifier modifier)
	{
		int priority;
		return gemModifierPriority_AffectsSelf.TryGetValue(modifier, out priority) ? priority : 0;
	}

	public int GetGemModifierPriority_AffectsOpponent(GemModifier modifier)
	{
		int priority;
		return gemModifierPriority_AffectsOpponent.TryGetValue(modifier, out priority) ? priority : 0;
	}
}
