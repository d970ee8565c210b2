/*
 * Builds gacha pool weight tables from the pool blueprint rows: each drop with positive weight
 * becomes an entry in the table for its row's id, and rows sharing an id merge into one table.
 * Tables go to the database only after every row is parsed.
 */
using System.Collections.Generic;
using System.IO;

using MisaFen;

public class GachaPoolDataManager : DataManager<GachaPoolDataManager, GachaWeightTable>
{
    protected override string BuildFilePath()
    {
        // Server provided blueprint is now called "db_GachaPoolsV2"
        return Path.Combine("Blueprints", "db_GachaPoolsV2.json");
    }

    protected override void ParseRows(List<object> jlist)
    {
        if (jlist.Count == 0)
        {
            return;
        }

        Dictionary<string, GachaWeightTable> gachaPoolLookup = new Dictionary<string, GachaWeightTable>();

        foreach (object _data in jlist)
        {
            Dictionary<string, object> jsonObject = (Dictionary<string, object>) _data;
            string id = TFUtils.LoadString(jsonObject, "id");
            List<Dictionary<string, object>> drops = TFUtils.LoadList<Dictionary<string, object>>(jsonObject, "drops");

            // Rows with no id or no drops list add nothing.
            if (id != string.Empty && drops != null)
            {
                foreach (Dictionary<string, object> drop in drops)
                {
                    string poster = TFUtils.LoadString(drop, "Poster");
                    string skin = TFUtils.LoadString(drop, "Skin");
                    int weight = TFUtils.LoadInt(drop, "weight");

                    if (weight <= 0)
                    {
                        // No reason to store rewards with no weight, as they will never be selected.
                        continue;
                    }

                    // A drop naming both a poster and a skin is stored as the poster; one naming
                    // neither is skipped.
                    string itemId = string.Empty;
                    if (poster != string.Empty)
                    {
                        itemId = poster;
                    }
                    else if (skin != string.Empty)
                    {
                        itemId = skin;
                    }

                    if (itemId != string.Empty)
                    {
                        // Get gacha pool (create if none yet)
                        GachaWeightTable gwt;
                        // The table is created on the first kept drop for an id, so an id whose
                        // drops are all skipped gets no table.
                        if (!gachaPoolLookup.TryGetValue(id, out gwt))
                        {
                            gwt = new GachaWeightTable(id);
                            gwt.SetParent(this);
                            gachaPoolLookup.Add(id, gwt);
                        }

                        RewardEntry reward = gwt.CreateRewardEntry(itemId, 1, weight, 1, PosterUsageType.None, 0, false);
                        // The item ID serves as both the entry key and the reward's item.
                        gwt.AddEntry(itemId, weight, reward);
                    }
                }
            }
        }

        // Add all the gacha pools
        foreach (GachaWeightTable tbl in gachaPoolLookup.Values)
        {
            AddToDatabase(tbl);
        }
    }
}
