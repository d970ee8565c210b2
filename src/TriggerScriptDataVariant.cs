/// <summary>
/// One variant of a trigger script's values: the six trigger values (TriggerMinValN and
/// TriggerMaxValN of the blueprint, N from 1 to 6). Abilities of one blueprint row differ by the
/// variant that their item names.
/// </summary>
public class TriggerScriptDataVariant
{
	public const int TRIGGER_VAL_COUNT = 6;

	public MinMaxVal[] TriggerVals = new MinMaxVal[TRIGGER_VAL_COUNT];

	/// <summary>
	/// Reads the values of the row; a value the row lacks is taken from the fallback variant
	/// (or left 0).
	/// </summary>
	public void Populate(System.Collections.Generic.Dictionary<string, object> dict, TriggerScriptDataVariant fallback)
	{
		for (int i = 0; i < TRIGGER_VAL_COUNT; ++i)
		{
			object min;
			object max;
			string minKey = "TriggerMinVal" + (i + 1);
			string maxKey = "TriggerMaxVal" + (i + 1);
			min = dict.TryGetValue(minKey, out min) ? MinMaxVal.Parse(min) : (fallback != null ? fallback.TriggerVals[i].MinVal : 0);
			max = dict.TryGetValue(maxKey, out max) ? MinMaxVal.Parse(max) : (dict.ContainsKey(minKey) || fallback == null ? min : fallback.TriggerVals[i].MaxVal);
			TriggerVals[i] = new MinMaxVal(min, max);
		}
	}
}
