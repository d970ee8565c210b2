/* Class Overview:
 *		A raise (or, below 0, a cut) in percent of the damage of one colour for a number of turns,
 *	for gem damage, ability damage or both.
 */
public class DamageBoostInfo : StatusEffectInfo
{
	public enum DamageType
	{
		Gem,
		Ability,
		All,
	}

	public GemType color;
	public int damageBoostPercent;
	public DamageType damageType;

	public DamageBoostInfo(GemType color, int damageBoostPercent, int turnCount, DamageType damageType)
		: base(GetEffectType(damageBoostPercent, damageType), turnCount, damageBoostPercent >= 0)
	{
		this.color = color;
		this.damageBoostPercent = damageBoostPercent;
		this.damageType = damageType;
	}

	static StatusEffectData.EffectType GetEffectType(int percent, DamageType damageType)
	{
		bool boost = percent >= 0;
		switch (damageType)
		{
			case DamageType.Ability:
				return boost ? StatusEffectData.EffectType.AbilityDamageBoost : StatusEffectData.EffectType.AbilityDamageReduce;
			case DamageType.All:
				return boost ? StatusEffectData.EffectType.AllDamageBoost : StatusEffectData.EffectType.AllDamageReduce;
			default:
				return boost ? StatusEffectData.EffectType.GemDamageBoost : StatusEffectData.EffectType.GemDamageReduce;
		}
	}

	// A boost for all damage counts for gem and ability damage alike.
	public bool DoesMatchDamageType(DamageType type)
	{
		return damageType == DamageType.All || type == DamageType.All || damageType == type;
	}
}
