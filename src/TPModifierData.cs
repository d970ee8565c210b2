/*
 * Holds one integer modifier row read from a blueprint dictionary, keyed by "Parameter", with 1 as
 * the fallback "Value".
 */
using System.Collections.Generic;

using MisaFen;

// TYPES
public class TPModifierData : LoadableData
{
	private int _Modifier;

	public int MODIFIER
	{
		get
		{
			return _Modifier;
		}
	}

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "Parameter", "");
		_Modifier = TFUtils.LoadInt(dict, "Value", 1);
	}
}
