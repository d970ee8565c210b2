/*
 * Loads loadout tables, one per difficulty, from blueprint rows and registers each one in a static
 * map. ParseRows groups rows into QuestLoadoutData: a row whose LoadoutID is not "^" starts a
 * loadout, and every row adds one ability entry, may raise the gear level and may add a trainer.
 * PostLoad stores the finished Database under the table's DifficultyType and Unload removes it, so
 * GetDataWithDifficulty sees only tables currently loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MisaFen;

/// <summary>
/// Base for the per-difficulty loadout tables. All of them share one static registry keyed by
/// difficulty type.
/// </summary>
public abstract class QuestLoadoutDataManagerBase<T> : DataManager<T, QuestLoadoutData>
    where T : DataManager<T, QuestLoadoutData>
{
    /// <summary>
    /// Being a generic static, this exists once per closed type; code here always names the
    /// QuestLoadoutDataManager instantiation, so that single map is the one all subclasses share.
    /// </summary>
    public static Dictionary<string, Dictionary<string, QuestLoadoutData>> DataDict = new Dictionary<string, Dictionary<string, QuestLoadoutData>>();

    public int DifficultyType;

    // Constructor
    public QuestLoadoutDataManagerBase()
        : base()
    {
        this.AddDependency(DataManagerCore<AILevelDataManager, AILevelData>.Instance);
        this.AddDependency(DataManagerCore<WeaponDataManager, WeaponData>.Instance);
        this.AddDependency(DataManagerCore<WrestlerDataManager, WrestlerData>.Instance);
        this.AddDependency(DataManagerCore<SkinVisualDataManager, SkinVisualData>.Instance);
        // The entries look their ability up as a move, then as a passive.
        this.AddDependency(DataManagerCore<AbilityDataManager, AbilityData>.Instance);
        this.AddDependency(DataManagerCore<PassiveAbilityDataManager, PassiveAbilityData>.Instance);
    }

    public QuestLoadoutData GetDataWithDifficulty(string _id, int _difficulty, bool allowNull = false)
    {
        Dictionary<string, QuestLoadoutData> questDictWithDifficulty = null;
        string difficulty = _difficulty.ToString();
        // Without allowNull, a missing difficulty or a missing ID throws ArgumentException; with
        // it, either miss returns null. For example, asking for difficulty 3 with allowNull while
        // only 0 to 2 are loaded returns null.
        if (!QuestLoadoutDataManagerBase<QuestLoadoutDataManager>.DataDict.TryGetValue(difficulty, out questDictWithDifficulty) && !allowNull)
        {
            throw new ArgumentException();
        }

        QuestLoadoutData outData = null;
        if (questDictWithDifficulty != null && !questDictWithDifficulty.TryGetValue(_id, out outData) && !allowNull)
        {
            throw new ArgumentException();
        }

        return outData;
    }

    // Parse Quest Data
    protected override void ParseRows( List<object> jlist )
    {
        // Survives across rows so a "^" row adds to the loadout that an earlier row created.
        QuestLoadoutData loadoutData = null;

        // Loop through all the rows and read in the rows
        foreach (Dictionary<string, object> dict in jlist)
        {
            string LoadoutID = string.Empty;
            string WrestlerID = string.Empty;
            string AbilityID = string.Empty;
            int WrestlerLevel = 1;
            int AILevel = 0;
            string trainerID = string.Empty;
            int gearLevel = 1;
            string SkinID = string.Empty;
            int SkinBoostCount = 0;
            string weaponId = null;
            int weaponLevel = 1;

            // The seven factors b0 to b6 stay 1.0 when a column is absent; a column that is
            // present but unparseable becomes 0 through GetFloatValue.
            float[] AIStatsFactors = new float[7];
            for( int aiRow = 0; aiRow < AIStatsFactors.Length; aiRow++ )
            {
                AIStatsFactors[aiRow] = 1.0f; // set defaults
            }

            // Build the current loadout
            foreach (KeyValuePair<string, object> kvp in dict)
            {
                switch (kvp.Key)
                {
                    case "LoadoutID": LoadoutID = (string)kvp.Value; break;
                    case "a0": WrestlerID = (string)kvp.Value; break;
                    case "a1": WrestlerLevel = GetIntValue((string)kvp.Value); break;
                    case "a2": AILevel = GetIntValue((string)kvp.Value); break;
                        
                    case "b0": AIStatsFactors[0] = GetFloatValue((string)kvp.Value); break;
                    case "b1": AIStatsFactors[1] = GetFloatValue((string)kvp.Value); break;
                    case "b2": AIStatsFactors[2] = GetFloatValue((string)kvp.Value); break;
                    case "b3": AIStatsFactors[3] = GetFloatValue((string)kvp.Value); break;
                    case "b4": AIStatsFactors[4] = GetFloatValue((string)kvp.Value); break;
                    case "b5": AIStatsFactors[5] = GetFloatValue((string)kvp.Value); break;
                    case "b6": AIStatsFactors[6] = GetFloatValue((string)kvp.Value); break;

                    case "a3": AbilityID = (string)kvp.Value; break; // This is how we take the ability in.  Because it can be passive or not it's a 3rd thing and writing into the QLE
                    case "c1": trainerID = (string)kvp.Value; break;
                    case "c2": gearLevel = GetIntValue((string)kvp.Value); break;

                    case "d0": SkinID = (string)kvp.Value; break;
                    case "d1": SkinBoostCount = GetIntValue((string)kvp.Value); break;

                    case "w0": weaponId = (string)kvp.Value; break;
                    case "w1": weaponLevel = GetIntValue((string)kvp.Value); break;

                }
            }

            // A new loadout starts on any ID other than "^", and also on a "^" row when no loadout
            // exists yet, which is then stored under the ID "^". On continuation rows the
            // wrestler, skin, weapon and AI columns are read but not used.
            if( loadoutData == null || LoadoutID != "^" )
            {
                loadoutData = new QuestLoadoutData( 
                    LoadoutID, 
                    WrestlerID, WrestlerLevel, 
                    SkinID, SkinBoostCount, 
                    AILevel, new List<float>(AIStatsFactors),
                    weaponId,
                    weaponLevel );
                AddToDatabase(loadoutData, dict);
            }

            // Every row adds exactly one entry, null when a3 is empty or absent, so entry indexes
            // line up with row positions within the loadout.
            if( AbilityID == string.Empty )
            {
                loadoutData.AddEntry(null);                
            }
            else
            {
                // The entry re-reads a3 to a5 from the same row and resolves the ability itself.
                QuestLoadoutEntry entry = new QuestLoadoutEntry(loadoutData, dict);
                loadoutData.AddEntry(entry);
            }

            // Keeps the largest c2 seen across the loadout's rows, so rows with 2, 5 and 3 leave
            // 5. Because the getter reports at least 1, a c2 of 0 or 1 never changes it.
            if (gearLevel > loadoutData.WrestlerGearLevel)
            {
                loadoutData.WrestlerGearLevel = gearLevel;
            }

            // c1 must be exactly "abilityID:level". An empty or differently split value adds no
            // trainer, and a non-numeric level makes int.Parse throw.
            string[] trainerArr = trainerID.Split(':');
            if (trainerArr.Length == 2)
            {
                string trainerAbilityID = trainerArr[0];
                int trainerAbilityLevel = int.Parse(trainerArr[1]);
                loadoutData.Trainers.Add(new Trainer(trainerAbilityID, trainerAbilityLevel, false, false));
            }
        }
    }

    /// <summary>
    /// Returns 0 for null or unparseable text, since TryParse sets its out value to 0 on failure.
    /// </summary>
    public int GetIntValue(string str)
    {
        int val = 0;
        int.TryParse(str, out val);
        return val;
    }

    public float GetFloatValue(string str)
    {
        float val = 0;
        float.TryParse(str, out val);
        return val;
    }

    // Post Load Event.
    protected override void PostLoad()
    {
        // Keys come from this table's difficulty type.
        int difID = this.DifficultyType;
        // Indexer assignment replaces any map already under this key instead of throwing, unlike
        // Add.
        QuestLoadoutDataManagerBase<QuestLoadoutDataManager>.DataDict[difID.ToString()] = this.Database;
    }

    public override void Unload()
    {
        base.Unload();
        // Removes only this difficulty's entry, so other loaded difficulties stay reachable.
        QuestLoadoutDataManagerBase<QuestLoadoutDataManager>.DataDict.Remove(this.DifficultyType.ToString());
    }
}
public class QuestLoadoutDataManager : QuestLoadoutDataManagerBase<QuestLoadoutDataManager>
{
    public QuestLoadoutDataManager()
        : base() { DifficultyType = 0; }

    protected override string BuildFilePath()
    {
        return Path.Combine("Blueprints", "db_QuestLoadouts.json");
    }
}
public class QuestLoadoutDataManager_1 : QuestLoadoutDataManagerBase<QuestLoadoutDataManager_1>
{
    public QuestLoadoutDataManager_1()
        : base() { this.DifficultyType = 1; }

    protected override string BuildFilePath()
    {
        return Path.Combine("Blueprints", "db_QuestLoadouts_1.json");
    }
}
public class QuestLoadoutDataManager_2 : QuestLoadoutDataManagerBase<QuestLoadoutDataManager_2>
{
    public QuestLoadoutDataManager_2()
        : base() { this.DifficultyType = 2; }

    protected override string BuildFilePath()
    {
        return Path.Combine("Blueprints", "db_QuestLoadouts_2.json");
    }
}
