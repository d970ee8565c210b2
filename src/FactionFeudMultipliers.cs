/*
 * Parses talent-banded score multipliers and looks them up for a talent value. Each
 * FactionFeudMultiplier is built from a key/value dictionary holding a talent range and a factor.
 * FactionFeudMultiplierData holds a table of them, added one at a time since its Populate does
 * nothing. It answers the multiplier for a talent, the next band above it, or both together with
 * their talent bounds.
 */
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

///
/// FACTION FEUD MULTIPLIER!
/// 
public class FactionFeudMultiplier
{
    /// <summary>
    /// A missing key keeps its default (range 0 to int.MaxValue, factor 1), unknown keys are
    /// ignored, and a null value becomes an empty string that parses to the fallback 0.
    /// </summary>
    public FactionFeudMultiplier(System.Collections.Generic.Dictionary<string, object>dict)
    {
        MinTalent = 0;
        MaxTalent = int.MaxValue;
        Multiplier = 1;

        foreach (System.Collections.Generic.KeyValuePair<string,object>kvp in dict)
        {
            string property = kvp.Value == null ? string.Empty : kvp.Value.ToString();
            switch (kvp.Key)
            {
                case "MaxTalent":
                    MaxTalent = TFUtils.GetIntValue(property, 0);
                    break;
                case "MinTalent":
                    MinTalent = TFUtils.GetIntValue(property, 0);
                    break;
                case "Multiplier":
                    Multiplier = TFUtils.GetFloatValue(property, 0);
                    break;
            }
        }
    }

    public int MaxTalent { get; private set; }
    public int MinTalent { get; private set; }
    public float Multiplier { get; private set; }
}

public class FactionFeudMultiplierData : LoadableData
{
    List<FactionFeudMultiplier> _multipliers = new List<FactionFeudMultiplier>();

    public FactionFeudMultiplierData(string tableID)
    {
        ID = tableID;
    }

    public IList<FactionFeudMultiplier> Multipliers
    {
        get
        {
            // The read-only wrapper keeps callers from changing the list, which only
            // AddFactionFeudMultiplier can extend.
            return _multipliers.AsReadOnly ();
        }
    }
    
    public void AddFactionFeudMultiplier (FactionFeudMultiplier multiplier)
    {
        _multipliers.Add (multiplier);
    }

    override public void Populate (Dictionary<string, object> dict)
    {
    }

    // Gets the multipler data
    public float GetMultiplier(int talent)
    {
        FactionFeudMultiplier ret = _multipliers.Find(
            delegate (FactionFeudMultiplier m) { return m.MinTalent <= talent && talent <= m.MaxTalent; }
        );

        return ret == null ? 1 : ret.Multiplier;
    }

    /// <summary>
    /// Picks the band with the smallest MinTalent strictly above talent; with none it returns
    /// factor 1 and minTalent 0.
    /// </summary>
    public float GetNextMultiplier(int talent, out int minTalent)
    {
        FactionFeudMultiplier ret = null;
        foreach (FactionFeudMultiplier data in Multipliers)
        {
            if (data.MinTalent > talent)
            {
                if (ret == null || data.MinTalent < ret.MinTalent) ret = data;
            }
        }
        if (ret == null) { minTalent = 0; return 1; }
        minTalent = ret.MinTalent;
        return ret.Multiplier;
    }

    /// <summary>
    /// The current band is the last one in list order whose MinTalent is strictly below talent, and
    /// the next band is found as in GetNextMultiplier. Bands at 0 ×1, 100 ×1.5 and 200 ×2 with
    /// talent 150 give 1.5 between 100 and 200. With no next band, both the next value and
    /// maxTalent are -1.
    /// </summary>
    public void GetMultipliers(int talent, out float currMultiplierValue, out float nextMultiplierValue, out int minTalent, out int maxTalent)
    {
            FactionFeudMultiplier currMultiplier = null;
            FactionFeudMultiplier nextMultiplier = null;

            foreach (FactionFeudMultiplier data in Multipliers)
            {
                if (data.MinTalent < talent)
                {
                    currMultiplier = data;
                }
                if (data.MinTalent > talent)
                {
                    if (nextMultiplier == null || data.MinTalent < nextMultiplier.MinTalent)
                    {
                        nextMultiplier = data;
                    }
                }
            }
            if (currMultiplier != null) {
                currMultiplierValue = currMultiplier.Multiplier;
                minTalent = currMultiplier.MinTalent;
            } else {
                currMultiplierValue = 1;
                minTalent = 0;
            }
                
            if (nextMultiplier != null) {
                nextMultiplierValue = nextMultiplier.Multiplier;
                maxTalent = nextMultiplier.MinTalent;
            } else {
                nextMultiplierValue = -1;
                maxTalent = -1;
            }
    }
}
