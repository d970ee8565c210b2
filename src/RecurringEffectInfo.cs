using System;

/* Class Overview:
 *		An effect that an ability leaves on a player for a number of turns (stun, counter, dodge,
 *	immunity...). Its callback is run with its parameter on each of the turns it ticks.
 */
public class RecurringEffectInfo : StatusEffectInfo
{
	public enum Types
	{
		SkipNumberOfTurns,
		AbilityBlock,
		Counter,
		Dodge,
		HealBlock,
		Immunity,
		Expose,
	}

	public Types Type;
	public AbilityState abilityState;
	public Func<object, bool> effectCallback;
	public object effectCallbackParam;
	public bool ignoreWhenPinned;

	public RecurringEffectInfo(AbilityState abilityState, int turnCount, Func<object, bool> callback, object param, Types type, bool ignoreWhenPinned)
		: base((StatusEffectData.EffectType)Enum.Parse(typeof(StatusEffectData.EffectType), type.ToString()), turnCount, IsPositive(type))
	{
		this.abilityState = abilityState;
		effectCallback = callback;
		effectCallbackParam = param;
		Type = type;
		this.ignoreWhenPinned = ignoreWhenPinned;
	}

	static bool IsPositive(Types type)
	{
		return type == Types.Counter || type == Types.Dodge || type == Types.Immunity;
	}
}
