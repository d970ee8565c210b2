/*
 * Holds one row of the PVP bot config: an allowed rarity range and a maximum level, keyed by the
 * SSGroupID value stored in ID, which PVPBotConfigDataManager looks up.
 */
using MisaFen;
using System.Collections.Generic;

public class PVPBotConfigData : LoadableData
{
    public int RarityMin { get; private set; }
    public int RarityMax { get; private set; }
    public int MaxLevel { get; private set; }

    public override void Populate(Dictionary<string, object> paramsDict)
    {
        RarityMin = TFUtils.LoadInt(paramsDict, "MinRarity");
        RarityMax = TFUtils.LoadInt(paramsDict, "MaxRarity");
        MaxLevel = TFUtils.LoadInt(paramsDict, "MaxLevel");
        ID = TFUtils.LoadString(paramsDict, "SSGroupID");
    }
}
