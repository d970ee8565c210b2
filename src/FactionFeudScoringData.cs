/*
 * Maps one scoring record's fields into read-only properties. The ID comes from the
 * FactionFeudScoringID key, and only ParameterDescription has a default, an empty string, when its
 * key is absent.
 */
using System.Collections.Generic;

using MisaFen;

public class FactionFeudScoringData : LoadableData
{
    public int InValue { get; private set; }
    public int OutValue { get; private set; }
    public string Parameter { get; private set; }
    public string ParameterDescription { get; private set; }

    public override void Populate(Dictionary<string, object> dict)
    {
        ID = TFUtils.LoadString(dict, "FactionFeudScoringID");
        InValue = TFUtils.LoadInt(dict, "InValue");
        OutValue = TFUtils.LoadInt(dict, "OutValue");
        Parameter = TFUtils.LoadString(dict, "Parameter");
        ParameterDescription = TFUtils.LoadString(dict, "ParameterDescription", string.Empty);
    }

}
