/// <summary>
/// Finds the trigger script that a gem modifier's parameter names: the ability or passive ability
/// of that ID, or the ability that put the modifier on the gem when the name is its script's.
/// </summary>
public static class TriggerScriptLookup
{
	public static TriggerScriptData GetTriggerScript(string name, AbilityState abilityState)
	{
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}
		if (abilityState != null && abilityState.Item != null && abilityState.Item.Form.triggerScriptData != null &&
			(abilityState.Item.Form.ID == name || abilityState.Item.Form.triggerScriptData.TriggerScript == name))
		{
			return abilityState.Item.Form.triggerScriptData;
		}
		AbilityData ability = AbilityDataManager.Instance.GetData(name, true);
		return ability != null ? ability.triggerScriptData : null;
	}
}
