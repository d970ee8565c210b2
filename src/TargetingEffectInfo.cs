using System;

/* Class Overview:
 *		An effect on whom a player attacks or is attacked by (taunt, stealth, confusion,
 *	berserk) for a number of turns, some of them only by a chance in percent.
 */
public class TargetingEffectInfo : StatusEffectInfo
{
	public enum Types
	{
		Taunt,
		Stealth,
		Confusion,
		Berserk,
	}

	public Types Type;
	public int percentChance;

	public TargetingEffectInfo(Types type, int turnCount, int percentChance = -1)
		: base((StatusEffectData.EffectType)Enum.Parse(typeof(StatusEffectData.EffectType), type.ToString()), turnCount, type == Types.Taunt || type == Types.Stealth)
	{
		Type = type;
		this.percentChance = percentChance;
	}

	// Without a chance (below 0) the effect always acts; otherwise it acts that often in a hundred.
	public bool checkPercentChance()
	{
		return percentChance < 0 || UnityEngine.Random.Range(0, 100) < percentChance;
	}
}
