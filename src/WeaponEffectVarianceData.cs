using System.Collections.Generic;
using MisaFen;

/// <summary>
/// One variant of a weapon effect: the buff's target or second value (param1, a gem, gem
/// modifier or move name, or a number) and the range its main value grows through from the
/// weapon's first level (MinValue) to its last (MaxValue).
/// </summary>
public class WeaponEffectVarianceData
{
	public string param1;
	public float MinValue;
	public float MaxValue;

	public WeaponEffectVarianceData(Dictionary<string, object> dict)
	{
		param1 = TFUtils.LoadString(dict, "Param1", string.Empty);
		MinValue = TFUtils.LoadFloat(dict, "MinValue", 0f);
		MaxValue = TFUtils.LoadFloat(dict, "MaxValue", MinValue);
	}
}
