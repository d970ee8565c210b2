using System;
using System.Collections.Generic;
using MisaFen;

/// <summary>
/// A game achievement: the condition that counts toward it, the count that unlocks it and whether
/// the count starts again each day.
/// </summary>
public class GameAchievementData : LoadableData
{
	public AchievementConditionType Condition;
	public int Target;
	public AchievementResetType ResetType;

	public override void Populate(Dictionary<string, object> dict)
	{
		base.Populate(dict);
		Condition = (AchievementConditionType)Enum.Parse(typeof(AchievementConditionType), TFUtils.LoadString(dict, "Condition", "Win_PVE"));
		Target = TFUtils.LoadInt(dict, "Target", 1);
		ResetType = (AchievementResetType)Enum.Parse(typeof(AchievementResetType), TFUtils.LoadString(dict, "Reset", "Never"));
	}
}
