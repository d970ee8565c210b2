/*
 * Tracks one ability during a battle: a meter that fills toward a cost, a cooldown, and trigger
 * scripts that are looked up by name, cached, and run with a parameter dictionary. Create or Init
 * sets the owner, computes the meter maximum through BoostController, and pre-fills the meter with
 * extra MP unless the ability is consumable. CanBeUsed gates Use, which spends the meter and
 * restarts the cooldown. CallScriptFunction runs the script while a destroy-block count is held
 * for two frames. WPGame.Instance.currentAbilityState is shared state that is set to this ability
 * before scripts run.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using LORNETIA.Ability.TriggerScript;
using MisaFen;
using UnityEngine;
using AntiCheat = CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class AbilityState
{
	/// <summary>
	/// Not serialized, so after deserialization it stays null until Init runs again; CanBeUsed and
	/// CacheAIAbilityPriority handle a null owner.
	/// </summary>
	[NonSerialized]
	private PlayerState ownerPlayer;

	public AbilityItem Item;

	/// <summary>
	/// Usable only when this is 0 or below; each DecrementCooldown call lowers it by one.
	/// </summary>
	public AntiCheat.ObscuredFloat CurrentCooldown;

	/// <summary>
	/// Meter progress, kept within 0..MaxFillAmount by FillAbilityMeter.
	/// </summary>
	public AntiCheat.ObscuredInt CostFilled;

	public AntiCheat.ObscuredInt MaxFillAmount;

	/// <summary>
	/// Counts turns while the ability is usable; Use and Reset set it back to 0.
	/// </summary>
	private int chargedTurnCount;

	/// <summary>
	/// Null entries are cached too, so a script name that resolves to no type is not looked up
	/// again.
	/// </summary>
	public Dictionary<string, AbilityTriggerScript> TriggerScripts = new Dictionary<string, AbilityTriggerScript>();

	public MisaFen.PlayerType Owner { get; set; }

	public int Index { get; set; }

	public int Priority { get; private set; }

	public int AbilityPriorityOrdinal { get; set; }

	public PlayerState OwnerPlayer
	{
		get
		{
			return ownerPlayer;
		}
		private set
		{
			ownerPlayer = value;
		}
	}

	/// <summary>
	/// Extra parameters are copied last, so a caller's key replaces a built-in key with the same
	/// name.
	/// </summary>
	private Dictionary<string, object> BuildParameterDict(ScriptTriggerType triggerType, TriggerScriptData triggerScriptData, Dictionary<string, object> extraParams, string AbilityName = null, string Instructions = null)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		float levelGrowth = Item.LevelGrowth;
		TriggerScriptDataVariant variant = triggerScriptData.GetVariant((int)Item.VariantNo);
		// Fills val1..val6 plus TriggerMinVal1..6 and TriggerMaxVal1..6, so the variant needs at
		// least six TriggerVals.
		for (int i = 0; i < 6; i++)
		{
			dictionary["val" + (i + 1)] = Item.GetTriggerVal(i + 1, triggerScriptData, levelGrowth);
			dictionary["TriggerMinVal" + (i + 1)] = variant.TriggerVals[i].MinVal;
			dictionary["TriggerMaxVal" + (i + 1)] = variant.TriggerVals[i].MaxVal;
		}
		dictionary["AbilityName"] = ((AbilityName != null) ? LORNETIALocalization.Get(AbilityName) : null);
		dictionary["Instructions"] = ((Instructions != null) ? LORNETIALocalization.Get(Instructions) : null);
		dictionary["AbilityState"] = this;
		dictionary["TriggerType"] = triggerType;
		dictionary["Secondly"] = triggerScriptData.SecondlyEffect;
		if (extraParams != null)
		{
			foreach (string key in extraParams.Keys)
			{
				dictionary[key] = extraParams[key];
			}
		}
		return dictionary;
	}

	public int GetLinkBasedCost()
	{
		return (int)MaxFillAmount;
	}

	/// <summary>
	/// Parses the item's instructions against the buffs active for the owner, then runs the item
	/// form's own script data.
	/// </summary>
	public void CallScriptFunction(ScriptTriggerType triggerType, Dictionary<string, object> extraParams = null)
	{
		string Instructions = string.Empty;
		IEnumerable<BuffData> currentBuffsInBattle = BoostController.Instance.GetCurrentBuffsInBattle(OwnerPlayer);
		Instructions = Item.GetParsedInstructions15(currentBuffsInBattle);
		CallScriptFunction(triggerType, Item.Form.triggerScriptData, extraParams, Item.Form.Name, Instructions);
	}

	public void CallScriptFunction(ScriptTriggerType triggerType, TriggerScriptData triggerScriptData, Dictionary<string, object> extraParams = null, string AbilityName = null, string Instructions = null)
	{
		// Set first so scripts and WPGame calls can read it; unlike CanBeUsed, this method does
		// not restore the previous value.
		WPGame.Instance.currentAbilityState = this;
		if (Item != null)
		{
			if (Item.Form.ExtraTurn)
			{
				WPGame.Instance.IncrementExtraTurnCount(1);
			}
			if (Item.Form.AutomaticPin)
			{
				PlayerState currentTarget = WPGame.Instance.GetCurrentTarget(this);
				WPGame.Instance.outcomeTrigger = WPGame.OutcomeTrigger.finisher;
				PinMeter.Instance.ForcePin(currentTarget.Type.IntValue);
			}
		}
		// If no script resolves, nothing runs and the block count is left untouched.
		AbilityTriggerScript triggerScript = GetTriggerScript(triggerScriptData.TriggerScript);
		if (triggerScript != null)
		{
			// Incremented before the trigger and decremented two frames later, so the block lasts
			// through the frame the script runs in and the one after.
			PZGame.Instance.IncrementDestroyBlockCount();
			Dictionary<string, object> obj = BuildParameterDict(triggerType, triggerScriptData, extraParams, AbilityName, Instructions);
			triggerScript.Trigger(obj);
			PZGame.Instance.StartCoroutine(DecrementDestroyBlockCountCoroutine());
		}
	}

	private IEnumerator DecrementDestroyBlockCountCoroutine()
	{
		yield return null;
		yield return null;
		PZGame.Instance.DecrementDestroyBlockCount();
	}

	/// <summary>
	/// Abilities with no meter cost start on cooldown; for example, CoolDown 3 needs three
	/// DecrementCooldown calls before CanBeUsed can pass.
	/// </summary>
	public static AbilityState Create(PlayerState player, AbilityItem item, bool isConsumable, Func<GemType, int> getAbilityLevelBonusCallback)
	{
		AbilityState abilityState = new AbilityState();
		abilityState.Init(player, item, isConsumable);
		if (item.Cost1 <= 0)
		{
			abilityState.CurrentCooldown = (float)item.CoolDown;
		}
		item.SetAbilityLevelBonusCallback(getAbilityLevelBonusCallback);
		return abilityState;
	}

	public void Init(PlayerState player, AbilityItem item, bool isConsumable = false)
	{
		OwnerPlayer = player;
		// A null player defaults the owner type to User.
		Owner = ((player == null) ? MisaFen.PlayerType.User : player.Type);
		Item = item;
		CostFilled = 0;
		// Must run before FillAbilityMeter, because clamping uses MaxFillAmount.
		UpdateMaxFillAmount();
		if (item != null && item.Form != null && !isConsumable)
		{
			int extraMP = BoostController.Instance.GetExtraMP(OwnerPlayer, Item.Form.CType);
			FillAbilityMeter(extraMP);
		}
		// Resolves the script now so it is already cached when first used.
		GetTriggerScript();
	}

	public AbilityTriggerScript GetTriggerScript()
	{
		if (Item != null && Item.Form != null && Item.Form.triggerScriptData != null)
		{
			return GetTriggerScript(Item.Form.triggerScriptData.TriggerScript);
		}
		return null;
	}

	public AbilityTriggerScript GetTriggerScript(string triggerScriptName)
	{
		if (string.IsNullOrEmpty(triggerScriptName))
		{
			return null;
		}
		AbilityTriggerScript value = null;
		if (!TriggerScripts.TryGetValue(triggerScriptName, out value))
		{
			// Resolves the script by class name inside the trigger-script namespace and creates it
			// with its parameterless constructor.
			Type type = Type.GetType("LORNETIA.Ability.TriggerScript." + triggerScriptName);
			value = ((type == null) ? null : (Activator.CreateInstance(type) as AbilityTriggerScript));
			TriggerScripts.Add(triggerScriptName, value);
		}
		return value;
	}

	public void UpdateMaxFillAmount()
	{
		MaxFillAmount = BoostController.Instance.ApplyAbilityCostReduce(OwnerPlayer, Item.Cost1);
	}

	public void Reset()
	{
		CostFilled = 0;
		chargedTurnCount = 0;
		int extraMP = BoostController.Instance.GetExtraMP(OwnerPlayer, Item.Form.CType);
		FillAbilityMeter(extraMP);
	}

	/// <summary>
	/// Priority is reset first, so a stale score never survives an early return.
	/// </summary>
	public void CacheAIAbilityPriority()
	{
		Priority = 0;
		if (OwnerPlayer == null)
		{
			return;
		}
		if (Item != null && Item.Form != null && Item.Form.triggerScriptData != null)
		{
			// An auto-pin ability gets PIN_PRIORITY extra if its damage would take the target to 0 HP
			// or below. If not, and any other usable ability without auto-pin exists, it returns
			// early with Priority left at 0.
			if (Item.Form.AutomaticPin)
			{
				PlayerState currentTarget = WPGame.Instance.GetCurrentTarget(this);
				// For example, target HP 30 and Damage 30 gives 0, so the pin bonus applies.
				if ((int)currentTarget.HP - Item.Damage <= 0)
				{
					Priority += AbilityTriggerScript.PIN_PRIORITY;
				}
				else
				{
					PlayerState ownerPlayer = OwnerPlayer;
					for (int i = 0; i < ownerPlayer.AbilitySet.Count; i++)
					{
						AbilityState abilityState = ownerPlayer.AbilitySet[i];
						if (abilityState != this && !abilityState.Item.Form.AutomaticPin && abilityState.CanBeUsed())
						{
							return;
						}
					}
				}
			}
			// The final score is the pin bonus (if any) plus the item's damage plus the script's
			// CalcPriority estimate.
			Priority += Item.Damage;
			AbilityTriggerScript triggerScript = GetTriggerScript();
			if (triggerScript != null)
			{
				Dictionary<string, object> parameters = BuildParameterDict(GetScriptTriggerType(), Item.Form.triggerScriptData, null, Item.Form.Name, Item.Form.triggerScriptData.Instructions);
				Priority += triggerScript.CalcPriority(parameters);
			}
		}
	}

	public int GetMaxFillAmount()
	{
		return (int)MaxFillAmount;
	}

	public void FillAbilityMeter(int fillAmount)
	{
		// Example: max 10, filled 8, fill 5 gives 13, which is clamped to 10. A negative fill that
		// goes below zero is clamped to 0.
		CostFilled = CostFilled + fillAmount;
		CostFilled = ClampCostFilled(CostFilled);
	}

	public int ClampCostFilled(int costFilled)
	{
		if (costFilled > GetMaxFillAmount())
		{
			costFilled = GetMaxFillAmount();
		}
		else if (costFilled < 0)
		{
			costFilled = 0;
		}
		return costFilled;
	}

	public int CalcRemainingFillAmount()
	{
		return (int)MaxFillAmount - (int)CostFilled;
	}

	/// <summary>
	/// The item's damage goes through BoostController's move boosts, then the owner's percent
	/// boost, and is rounded up. For example, 41 with a 25% boost gives 51.25, which becomes 52.
	/// </summary>
	public int CalcDamageBoosted(TriggerScriptData tsd = null, float growth = -1f)
	{
		float value = Item.CalcDamage(tsd, growth);
		value = BoostController.Instance.ApplyMoveDamage(Item, OwnerPlayer, value, Item.Form.CType, Item.Type, Item.Form.triggerScriptData.SecondlyEffect);
		if (OwnerPlayer != null)
		{
			int num = OwnerPlayer.CalculateDamageBoostPercent(Item.Form.CType, DamageBoostInfo.DamageType.Ability);
			value *= 1f + (float)num * 0.01f;
		}
		return Mathf.CeilToInt(value);
	}

	public bool CanBeUsed()
	{
		// Consumables bypass the cooldown, meter, owner and script checks.
		if (Item.isConsumable)
		{
			return true;
		}
		if ((float)CurrentCooldown > 0f || (int)CostFilled < (int)MaxFillAmount)
		{
			return false;
		}
		// A null owner counts as allowed. A skipped turn or an AbilityBlock effect makes the
		// ability unusable.
		if (OwnerPlayer == null || (!OwnerPlayer.ShouldSkipTurn() && !OwnerPlayer.HasRecurringEffect(RecurringEffectInfo.Types.AbilityBlock)))
		{
			if (Item.Form.triggerScriptData != null && !string.IsNullOrEmpty(Item.Form.triggerScriptData.TriggerScript))
			{
				AbilityTriggerScript triggerScript = GetTriggerScript();
				if (triggerScript != null)
				{
					// Swapped in only for the duration of CanUse, so the script sees this ability,
					// then put back.
					AbilityState currentAbilityState = WPGame.Instance.currentAbilityState;
					WPGame.Instance.currentAbilityState = this;
					Dictionary<string, object> parameters = BuildParameterDict(GetScriptTriggerType(), Item.Form.triggerScriptData, null, Item.Form.Name, Item.Form.triggerScriptData.Instructions);
					bool result = triggerScript.CanUse(parameters);
					WPGame.Instance.currentAbilityState = currentAbilityState;
					return result;
				}
			}
			// With no script, or with an unresolved one, the ability is usable once the other
			// checks pass.
			return true;
		}
		return false;
	}

	public bool CanSwitchTargets()
	{
		AbilityTriggerScript triggerScript = GetTriggerScript();
		if (triggerScript != null)
		{
			Dictionary<string, object> parameters = BuildParameterDict(GetScriptTriggerType(), Item.Form.triggerScriptData, null, Item.Form.Name, Item.Form.triggerScriptData.Instructions);
			return triggerScript.CanSwitchTargets(parameters);
		}
		// Abilities without a resolvable script allow switching targets.
		return true;
	}

	public void Use()
	{
		if (CanBeUsed())
		{
			chargedTurnCount = 0;
			// Because Use needs a full meter, and FillAbilityMeter caps it at the maximum,
			// subtracting the maximum normally leaves 0.
			CostFilled = CostFilled - GetMaxFillAmount();
			CurrentCooldown = (float)Item.CoolDown;
			if (Item.Form.FreezePinMeter)
			{
				PinMeter.Instance.FreezeForAbilityUsage();
			}
		}
	}

	public bool DecrementCooldown()
	{
		if ((float)CurrentCooldown > 0f)
		{
			// Returns true only if a decrement happened. A value of 0.5 becomes -0.5, which still
			// counts as ready.
			CurrentCooldown--;
			return true;
		}
		return false;
	}

	public bool IsFinisher()
	{
		// Item.Type is read as bit flags: 1 means finisher, 2 means submission and 4 means
		// defensive.
		return ((uint)Item.Type & 1u) != 0;
	}

	public bool IsSubmission()
	{
		return ((uint)Item.Type & 2u) != 0;
	}

	public bool IsDefensive()
	{
		return ((uint)Item.Type & 4u) != 0;
	}

	public int GetTurnCountAfterAbilityFilled()
	{
		return chargedTurnCount;
	}

	public void IncrementChargedTurnCount()
	{
		// Counts only turns in which the ability is already usable.
		if (CanBeUsed())
		{
			chargedTurnCount++;
		}
	}

	public ScriptTriggerType GetScriptTriggerType()
	{
		// Consumable takes precedence over passive.
		return (!Item.isConsumable) ? (Item.isPassive ? ScriptTriggerType.PassiveAbility : ScriptTriggerType.ActiveAbility) : ScriptTriggerType.Consumable;
	}
}
