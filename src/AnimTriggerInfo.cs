using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What WrestlerFightController plays on a wrestler's animator: the trigger, the int and float
/// parameters set before it, and the attack it belongs to (the attacker, the ability, and whether
/// it is the hit that follows an ability).
/// </summary>
public class AnimTriggerInfo
{
	public const string ATTACK_TRIGGER = "Attack";
	public const string ABILITY_TRIGGER = "Ability_Trigger";

	public Animator animator;
	public PlayerState player;
	public AbilityState ability;
	public string trigger_name;
	public bool isAttackAfterAbility;
	public Dictionary<string, int> IntParams = new Dictionary<string, int>();
	public Dictionary<string, float> FloatParams = new Dictionary<string, float>();

	/// <summary>
	/// The basic attack of the player.
	/// </summary>
	public AnimTriggerInfo(Animator animator, PlayerState player)
	{
		this.animator = animator;
		this.player = player;
		trigger_name = ATTACK_TRIGGER;
	}

	/// <summary>
	/// The ability, played by its owner.
	/// </summary>
	public AnimTriggerInfo(Animator animator, AbilityState ability) : this(animator, ability != null ? ability.OwnerPlayer : null)
	{
		this.ability = ability;
		trigger_name = ABILITY_TRIGGER;
	}

	/// <summary>
	/// A combo attack: the combo type and its variation (each left unset when below 0); an empty
	/// trigger is the basic attack.
	/// </summary>
	public AnimTriggerInfo(Animator animator, PlayerState player, string triggerName, int comboType, int variation, bool isAttackAfterAbility) : this(animator, player)
	{
		trigger_name = string.IsNullOrEmpty(triggerName) ? ATTACK_TRIGGER : triggerName;
		this.isAttackAfterAbility = isAttackAfterAbility;
		if (comboType >= 0)
		{
			IntParams["Combo_Type"] = comboType;
		}
		if (variation >= 0)
		{
			IntParams["Atk_Var"] = variation;
		}
	}

	/// <summary>
	/// Any trigger with its parameters (a hit reaction, for one).
	/// </summary>
	public AnimTriggerInfo(Animator animator, PlayerState player, string triggerName, Dictionary<string, int> intParams, Dictionary<string, float> floatParams) : this(animator, player)
	{
		trigger_name = triggerName;
		if (intParams != null)
		{
			IntParams = intParams;
		}
		if (floatParams != null)
		{
			FloatParams = floatParams;
		}
	}
}
