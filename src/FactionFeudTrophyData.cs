/*
 * Holds a trophy's boost string and art path. A non-empty TrophyArt is prefixed, so gold becomes
 * UI/FactionFeuds/gold, while a missing one stays empty so callers can skip loading.
 */
using System.Collections.Generic;

using MisaFen;

public class FactionFeudTrophyData : LoadableData
{
    public string trophyBoost { get; private set; }
    public string trophyArt { get; private set; }
    public override void Populate(Dictionary<string, object> dict)
    {
        ID = TFUtils.LoadString(dict, "TrophyID");
        trophyBoost = TFUtils.LoadString(dict, "TrophyBoost");
        trophyArt = TFUtils.LoadString(dict, "TrophyArt", string.Empty); 
        trophyArt = string.IsNullOrEmpty(trophyArt) ? string.Empty : "UI/FactionFeuds/" + trophyArt;
    }
}
