/*
 * Links a feud token currency to an optional boost. The record's ID doubles as the currency ID
 * looked up in CurrencyData, and an empty BoostID leaves boost null without a lookup.
 */
using System.Collections.Generic;

using MisaFen;

public class FactionFeudTokenBoostsData : LoadableData
{
    public CurrencyData factionFeudToken { get; private set; }
    public BoostData boost { get; private set; }

    public override void Populate(Dictionary<string, object> dict)
    {
        ID = TFUtils.LoadString(dict, "FactionFeudTokenID");

        string boostID = TFUtils.LoadString(dict, "BoostID", string.Empty);

        factionFeudToken = GetData<CurrencyDataManager, CurrencyData>(ID, false);
        boost = !string.IsNullOrEmpty(boostID) ? GetData<BoostDataManager, BoostData>(boostID, false) : null;
    }
}
