/*
 * Loads the PVP bot config rows from Blueprints/db_PVPBotConfig.json and reports whether a group
 * and rarity fall within that group's range.
 */
using MisaFen;
using System.IO;

public class PVPBotConfigDataManager : DataManager<PVPBotConfigDataManager, PVPBotConfigData>
{
    protected override string BuildFilePath()
    {
        return Path.Combine("Blueprints", "db_PVPBotConfig.json");
    }

    public bool IsValidForPVP(string ssGroupID, int rarity)
    {
        var fightingStyle = GetDatabase().Find(m => m.ID == ssGroupID);
        if (fightingStyle != null)
        {
            // Both bounds are inclusive: with MinRarity 2 and MaxRarity 4, rarities 2 through 4
            // pass, and a group with no matching row returns false.
            if(rarity >= fightingStyle.RarityMin && rarity <= fightingStyle.RarityMax)
            {
                return true;
            }
        }
        return false;
        

    }
}
