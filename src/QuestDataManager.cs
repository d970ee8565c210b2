/*
 * Loads quest tables, one per difficulty, and answers lookups across them. Each concrete subclass
 * fixes DifficultyType and a blueprint path. ParseRows turns rows into QuestData, and rows whose
 * ID is "^" add waves to the quest before them. PostLoad then registers the finished Database in
 * the static DataDict, so GetDataWithDifficulty can reach any loaded difficulty from any instance.
 * The other helpers resolve league names, pick or build a quest for a match type, and gather
 * required currencies from the player's save data to fill cost labels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public abstract class QuestDataManagerBase<T> : DataManager<T, QuestData>
    where T : DataManager<T, QuestData>
{
    /// <summary>
    /// Maps a difficulty key string to that difficulty's quests by ID. A static in a generic class
    /// exists once per closed type, so PostLoad and GetDataWithDifficulty both name the
    /// QuestDataManagerBase&lt;QuestDataManager&gt; copy, and that copy is where every subclass
    /// registers.
    /// </summary>
    public static Dictionary<string, Dictionary<string, QuestData>> DataDict = new Dictionary<string, Dictionary<string, QuestData>>();

    /// <summary>
    /// PostLoad sets this to one more than the DifficultyType of the table that just finished
    /// loading; Unload puts it back to 0.
    /// </summary>
    public static int LoadingDifficultyType = 0;

    public const int PVP_TEAM_SIZE = 5;

    public int DifficultyType;

    // Constructor
    public QuestDataManagerBase()
        : base()
    {
        // Every difficulty depends on the base loadout table; QuestDataManager_1 and _2 add their
        // own loadout tables on top of it.
        this.AddDependency(DataManagerCore<QuestLoadoutDataManager, QuestLoadoutData>.Instance);
        this.AddDependency(DataManagerCore<LeagueDataManager, LeagueData>.Instance);
        this.AddDependency(DataManagerCore<GachaWeightDataManager, GachaWeightTable>.Instance);
    }

    // Parse Quest Data
    protected override void ParseRows(List<object> jlist)
    {
        // Kept across iterations so a "^" row can attach its wave to the quest built by an earlier
        // row.
        QuestData qData = null;

        // Loop through all the rows and read in the rows
        foreach (Dictionary<string, object> dict in jlist)
        {
            // A row with neither ID nor QuestID keeps the empty id, which is not "^", so it still
            // becomes a new quest.
            string id = string.Empty;
            if (dict.ContainsKey("ID"))
            {
                id = dict["ID"].ToString();
            }
            else if (dict.ContainsKey("QuestID"))
            {
                id = dict["QuestID"].ToString();
            }

            if (id != "^")
            {
                qData = new QuestData();
                qData.Populate(dict);
                // Difficulty is stamped after Populate, using the value set by the subclass
                // constructor.
                qData.SetDifficulty(DifficultyType);
                AddToDatabase(qData, dict);
            }
            else // append to the waves
            {
                // The quest's own background is passed on unless this row's g0 column replaces it.
                string battleBG = qData.BattleBG;
                string noMinionGroupID = string.Empty;
                string leagueIDOverride = string.Empty;
                // Five slots, filled from b0 to b4; any column the row lacks stays null in the
                // array handed to AddWaveEntry.
                string[] wave = new string[5];
                foreach (KeyValuePair<string, object> kvp in dict)
                {
                    switch (kvp.Key)
                    {
                    case "b0": wave[0] = (string)kvp.Value; break;
                    case "b1": wave[1] = (string)kvp.Value; break;
                    case "b2": wave[2] = (string)kvp.Value; break;
                    case "b3": wave[3] = (string)kvp.Value; break;
                    case "b4": wave[4] = (string)kvp.Value; break;
                    case "g0": battleBG = (string)kvp.Value; break;
                    case "h0": noMinionGroupID = (string)kvp.Value; break;
                    case "h1": leagueIDOverride = (string)kvp.Value; break;
                    }
                }
                qData.AddWaveEntry(wave, battleBG, noMinionGroupID, leagueIDOverride);
            }
        }
    }

    // Returns null if no data found
    public QuestData GetDataWithDifficulty(string _id, int _difficulty)
    {
        // The difficulty is looked up as its decimal string (2 becomes "2"), which is the form
        // PostLoad writes. A missing difficulty and a missing id both give null.
        Dictionary<string, QuestData> dataWithDifficulty = null;
        string difficulty = _difficulty.ToString();
        if (QuestDataManagerBase<QuestDataManager>.DataDict.ContainsKey(difficulty))
        {
            dataWithDifficulty = QuestDataManagerBase<QuestDataManager>.DataDict[difficulty];
        }
        if (dataWithDifficulty == null)
        {
            return null;
        }
        else
        {
            if (dataWithDifficulty.ContainsKey(_id))
            {
                return dataWithDifficulty[_id];
            }
            return null;
        }
    }

    public QuestData GetQuestRequiredToUnlockLeague(string _league_to_unlock)
    {
        // Null or empty input skips the search and returns null; otherwise the loaded quests are
        // searched for one whose UnlockLeagueID equals the argument.
        if (!string.IsNullOrEmpty(_league_to_unlock))
        {
            return this.GetDatabase().Find(delegate(QuestData q) { return q.UnlockLeagueID == _league_to_unlock; });
        }
        return null;
    }

    public string GetLeagueNameDictForCircuitToUnlock(string _league_to_unlock)
    {
        QuestData q = GetQuestRequiredToUnlockLeague(_league_to_unlock);
        if (q != null && q.League != null)
        {
            LeagueData league = DataManagerCore<LeagueDataManager, LeagueData>.Instance.GetData(q.League.ID, true);
            if (league != null)
            {
                // Book leagues show their localized book name and others their localized league
                // name. A missing quest, league link or league record gives null.
                if (league.IsBook)
                {
                    return LORNETIALocalization.Get(league.BookName);
                }
                else
                {
                    return LORNETIALocalization.Get(league.Name);
                }
            }
        }
        return null;
    }

    // Post Load Event.
    protected override void PostLoad()
    {
        // The key is the number of tables already registered, so keys follow load order: the first
        // table to finish gets "0" and the next gets "1". Dictionary.Add throws if that key is
        // already present.
        int difID = QuestDataManagerBase<QuestDataManager>.DataDict.Count;

        QuestDataManagerBase<QuestDataManager>.LoadingDifficultyType = this.DifficultyType + 1;
        QuestDataManagerBase<QuestDataManager>.DataDict.Add(difID.ToString(), this.Database);
    }

    public string GetLeagueNameByQuestID(string ID)
    {
        QuestData questData = this.GetData(ID, true);
        if (questData == null)
        {
            return string.Empty;
        }
        else
        {
            return DataManagerCore<LeagueDataManager, LeagueData>.Instance.GetLeagueNameByID(questData.League.ID);
        }
    }

    public string GetQuestNumberByQuestID(string ID)
    {
        QuestData questData = this.GetData(ID, true);
        if (questData == null)
        {
            return string.Empty;
        }
        else
        {
            return questData.LevelNo;
        }
    }

    public override void Unload()
    {
        // After the base unload, this resets T's copies of the static registry and
        // LoadingDifficultyType, then resets QuestData's loading state.
        base.Unload();
        QuestDataManagerBase<T>.LoadingDifficultyType = 0;
        QuestDataManagerBase<T>.DataDict.Clear();
        QuestData.ResetLoadingStates();
    }

    public string CreateTestData(XvYMatchType matchType)
    {
        // Builds a quest for the match type, parents it to this manager and adds it to the
        // database, so later lookups by the returned ID find it.
        QuestData questData = new QuestData();
        questData.SetParent(this);
        questData.PopulateTestData(matchType);
        this.AddToDatabase(questData);
        return questData.ID;
    }

    public string FindQuestNameForSpecialMatchType(XvYMatchType matchType, bool createTestDataIfNotFound = true)
    {
        int questCount = GetDataCount();

        // first look for quests that do not contain dumb AI
        for (int j = 0; j < 2; j++)
        {
            for (int i = 0; i < questCount; i++)
            {
                QuestData iQuestData = this.GetData(i);
                if (iQuestData.GetXvYMatchType() == matchType && iQuestData.SetLoadout != null)
                {
                    // Pass 0 accepts only quests without dumb AI, and pass 1 accepts any. A quest
                    // with dumb AI is therefore returned only when no other candidate qualifies.
                    // Both passes need a matching match type and a non-null SetLoadout.
                    if (j > 0 || !iQuestData.ContainsDumbAI())
                    {
                        return iQuestData.ID;
                    }
                }
            }
        }

        // When neither pass finds a quest, a test quest is created and its ID returned; passing
        // false returns null instead.
        if (createTestDataIfNotFound)
        {
            return CreateTestData(matchType);
        }

        return null;
    }

    public static bool SetItemRequiredText(QuestData _q, int _difficulty, LORNETIATextMeshProUGUI _tm, Image _image)
    {
        List<CurrencyData> currencyData;
        List<int> quatities;
        // A true result means at least one currency was gathered, so index 0 below exists.
        if (!QuestDataManagerBase<T>.GetRequiredItems(_q, _difficulty, out currencyData, out quatities))
        {
            return false;
        }

        // Only the first required currency is shown, and the label is formatted from the required
        // amount and the amount the player owns.
        RewardEntry rewardEntry = new RewardEntry(currencyData[0].ID, quatities[0]);
        int amountOwned = PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount(currencyData[0].ID);

        if (_image != null)
        {
            rewardEntry.LoadItemTextureToImage(_image);
        }
        if (_tm != null)
        {
            _tm.text = UnityUtils.FormatPriceFraction(rewardEntry.Amount, amountOwned);
        }

        return true;
    }

    public static bool SetItemRequiredText(QuestData _q, int _difficulty, UIButtonArtSpawner buttonArt)
    {
        List<CurrencyData> currencyData;
        List<int> quatities;
        if (!QuestDataManagerBase<T>.GetRequiredItems(_q, _difficulty, out currencyData, out quatities))
        {
            return false;
        }
        List<string> itemNames = new List<string>();
        List<Sprite> itemPics = new List<Sprite>();
        List<CurrencyData> costCurrencyData = new List<CurrencyData>();
        // Builds one label per required currency, in the order GetRequiredItems gathered them. A
        // null sprite per entry keeps the three lists the same length.
        for (int i = 0; i < currencyData.Count; ++i)
        {
            int amountOwned = PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount(currencyData[i].ID);
            itemNames.Add(UnityUtils.FormatPriceFraction(quatities[i], amountOwned));
            itemPics.Add(null);
            costCurrencyData.Add(currencyData[i]);
        }
        if (buttonArt != null)
        {
            buttonArt.UpdateMultiPurchaseData(itemNames, itemPics, costCurrencyData);
        }
        return true;
    }

    /// <summary>
    /// Returns the required currency and amount for a set difficulty
    /// </summary>
    public static bool GetRequiredItems(QuestData _q, int _diffculty, out List<CurrencyData> requiredCurrencies, out List<int> requiredAmounts)
    {
        // Fills two parallel lists, holding currencies and their total amounts at matching
        // indexes. ItemRequirements count only when the player's star count for this quest and
        // difficulty comes back negative, while QuestCosts count whenever present. Each group
        // needs its array non-empty and its singular field non-null.
        requiredCurrencies = new List<CurrencyData>();
        requiredAmounts = new List<int>();
        if (_q.ItemRequirements != null && _q.ItemRequirements.Length > 0 && _q.ItemRequirement != null)
        {
            int currentStarCount = -1;
            WPPVEProgressionData pveData = PlayerInfoScript.Instance.SaveData.PVEProgressionData;
            pveData.GetQuestStarCount(_diffculty, _q, out currentStarCount);
            if (currentStarCount < 0)
            {
                AddRequiredItems(requiredCurrencies, requiredAmounts, _q.ItemRequirements);
            }
        }
        if (_q.QuestCosts != null && _q.QuestCosts.Length > 0 && _q.QuestCost != null)
        {
            AddRequiredItems(requiredCurrencies, requiredAmounts, _q.QuestCosts);
        }
        return requiredCurrencies.Count > 0;
    }
    /// <summary>
    /// Skips null items and items without currency data, and merges repeats by summing. For
    /// example, A 10, B 2, A 5 gives currencies [A, B] with amounts [15, 2]. A currency counts as a
    /// repeat when IndexOf finds it, which uses the type's equality.
    /// </summary>
    private static void AddRequiredItems(List<CurrencyData> requiredCurrencies, List<int> requiredAmounts, ItemDataStrings[] requiredItems)
    {
        foreach (var requiredItem in requiredItems)
        {
            if (requiredItem == null)
            {
                continue;
            }
            var currencyData = requiredItem.GetCurrencyData();
            if (currencyData == null)
            {
                continue;
            }

            var amount = requiredItem.CurrencyAmount;

            var index = requiredCurrencies.IndexOf(currencyData);
            if (index >= 0)
            {
                requiredAmounts[index] = requiredAmounts[index] + amount;
            }
            else
            {
                requiredCurrencies.Add(currencyData);
                requiredAmounts.Add(amount);
            }
        }
    }
}

public class QuestDataManager : QuestDataManagerBase<QuestDataManager>
{
    public QuestDataManager()
        : base() 
    {
        // Difficulty 0 reads the base quest blueprint and relies on the loadout dependency the
        // base constructor adds.
        DifficultyType = 0;
    }

    protected override string BuildFilePath()
    {
        return Path.Combine("Blueprints", "db_Quest.json");
    }
}

public class QuestDataManager_1 : QuestDataManagerBase<QuestDataManager_1>
{
    public QuestDataManager_1()
        : base() 
    {
        // Difficulty 1 also depends on the difficulty 1 loadout table.
        this.DifficultyType = 1;
        this.AddDependency(DataManagerCore<QuestLoadoutDataManager_1, QuestLoadoutData>.Instance);
    }

    protected override string BuildFilePath()
    {
        return Path.Combine("Blueprints", "db_Quest_1.json");
    }
}

public class QuestDataManager_2 : QuestDataManagerBase<QuestDataManager_2>
{
    public QuestDataManager_2()
        : base() 
    {
        // Difficulty 2 also depends on the difficulty 2 loadout table.
        this.DifficultyType = 2;
        this.AddDependency(DataManagerCore<QuestLoadoutDataManager_2, QuestLoadoutData>.Instance);
    }

    protected override string BuildFilePath()
    {
        return Path.Combine("Blueprints", "db_Quest_2.json");
    }
}
