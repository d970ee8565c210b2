using System.Collections.Generic;
using MisaFen;

/// <summary>
/// A passive ability: an ability that is not tapped but fires by itself at the battle phase that
/// its row names (BattlePhase), when its cooldown has run out.
/// </summary>
public class PassiveAbilityData : AbilityData
{
	public AbilityBattlePhase BattlePhase;

	public override void Populate(Dictionary<string, object> dict)
	{
		base.Populate(dict);
		BattlePhase = (AbilityBattlePhase)System.Enum.Parse(typeof(AbilityBattlePhase), TFUtils.LoadString(dict, "BattlePhase", "TurnStart"));
	}
}
