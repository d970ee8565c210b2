using System.Collections.Generic;
using MisaFen;
using TFUtilities;
using System.IO;

/// <summary>
/// Manages data for configuring parameters related to PVP battles
/// </summary>
public class PVPConfigDataManager : DataManager<PVPConfigDataManager, DummyData>
{
    public int fameBonus { get; private set; } //Bonus fame added on top of fame difference during battle
    public int maxWinStreak { get; private set; }

    public int MoveTrayPos1 { get; private set; }
    public int MoveTrayPos2 { get; private set; }
    public int MoveTrayPos3 { get; private set; }

    /// <summary>
    /// Rows are key/value pairs rather than columns; on a duplicate key the first one wins, and
    /// missing keys fall back to the defaults below.
    /// </summary>
    protected override void ParseRows(List<object> jlist)
    {
        // An empty list keeps the current values.
        if (jlist.Count == 0)
        {
            // if this happens, there likely wasn't a data file to load
            return;
        }

        //have to parse like this because of the way the JSON is structured
        Dictionary<string, object> jsonVariables = new Dictionary<string, object>();
        foreach (object row in jlist)
        {
            var asDict = (Dictionary<string, object>)row;
            string key = TFUtils.LoadString(asDict, "Key", string.Empty);
            // Every row must have a "Value" field, or the indexer throws.
            object value = asDict["Value"];
            if (!jsonVariables.ContainsKey(key))
            {
                jsonVariables.Add(key, value);
            }
        }

        fameBonus = TFUtils.LoadInt(jsonVariables, "fame_bonus", 5);
        maxWinStreak = TFUtils.LoadInt(jsonVariables, "max_win_streak", 5);
        MoveTrayPos1 = TFUtils.LoadInt(jsonVariables, "MoveTrayPos1", 100);
        MoveTrayPos2 = TFUtils.LoadInt(jsonVariables, "MoveTrayPos2", 200);
        MoveTrayPos3 = TFUtils.LoadInt(jsonVariables, "MoveTrayPos3", 300);
    }

    protected override string BuildFilePath()
    {
        return Path.Combine("Blueprints", "db_PVPConfig.json");
    }

    /// <summary>
    /// Only fame bonus and win streak are cleared; the move tray positions keep their last values.
    /// </summary>
    public override void Unload()
    {
        base.Unload();

        fameBonus = 0;
        maxWinStreak = 0;
    }
}
