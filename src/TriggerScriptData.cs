using System.Collections.Generic;
using MisaFen;

/// <summary>
/// The trigger script columns of an ability blueprint row: the name of the script that does the
/// ability's work, its texts, whether it is the second effect of a move, and its trigger values.
/// The row's own values are variant 0; a "Variants" list of rows with the same value columns
/// gives variants 1, 2, ..., each taking what it lacks from variant 0.
/// </summary>
public class TriggerScriptData
{
	public string TriggerScript;
	public string Description;
	public string Instructions;
	public bool SecondlyEffect;

	List<TriggerScriptDataVariant> variants = new List<TriggerScriptDataVariant>();

	public MinMaxVal TriggerVal1 { get { return GetVariant(0).TriggerVals[0]; } }
	public MinMaxVal TriggerVal2 { get { return GetVariant(0).TriggerVals[1]; } }
	public MinMaxVal TriggerVal3 { get { return GetVariant(0).TriggerVals[2]; } }
	public MinMaxVal TriggerVal4 { get { return GetVariant(0).TriggerVals[3]; } }
	public MinMaxVal TriggerVal5 { get { return GetVariant(0).TriggerVals[4]; } }
	public MinMaxVal TriggerVal6 { get { return GetVariant(0).TriggerVals[5]; } }

	public void Populate(Dictionary<string, object> dict)
	{
		TriggerScript = TFUtils.LoadString(dict, "TriggerScript", string.Empty);
		Description = TFUtils.LoadString(dict, "Description", string.Empty);
		Instructions = TFUtils.LoadString(dict, "Instructions", Description);
		SecondlyEffect = TFUtils.LoadBool(dict, "SecondlyEffect", false);
		variants.Clear();
		TriggerScriptDataVariant first = new TriggerScriptDataVariant();
		first.Populate(dict, null);
		variants.Add(first);
		List<object> rows = TFUtils.LoadList<object>(dict, "Variants");
		if (rows != null)
		{
			foreach (object row in rows)
			{
				Dictionary<string, object> variantDict = row as Dictionary<string, object>;
				if (variantDict != null)
				{
					TriggerScriptDataVariant variant = new TriggerScriptDataVariant();
					variant.Populate(variantDict, first);
					variants.Add(variant);
				}
			}
		}
	}

	/// <summary>
	/// The variant of the number; one the blueprint lacks is variant 0.
	/// </summary>
	public TriggerScriptDataVariant GetVariant(int variantNo)
	{
		if (variants.Count == 0)
		{
			Populate(new Dictionary<string, object>());
		}
		return variantNo >= 0 && variantNo < variants.Count ? variants[variantNo] : variants[0];
	}
}
