/*
 * Holds one loadout and the ability entries that belong to it. QuestLoadoutEntry reads a single
 * row's a3 to a5 columns, resolving the ability as an active ability first and a passive one
 * second, and builds an AbilityItem on demand. QuestLoadoutData keeps the wrestler, skin, weapon
 * and AI settings passed to its constructor, plus lists of entries and trainers that the loadout
 * manager fills row by row.
 */
using System.Collections.Generic;
using MisaFen;

public class QuestLoadoutEntry
{
    private AbilityData _Ability;
    private int _AbilityLevel;
    private int _AbilityPriority;

    public QuestLoadoutEntry(QuestLoadoutData loadoutData, Dictionary<string, object> dict)
    {
        // Defaults for rows that omit a4 or a5 are level 1 and priority -1.
        _AbilityLevel = 1;
        _AbilityPriority = -1;
        foreach (KeyValuePair<string, object> kvp in dict)
        {
            switch (kvp.Key)
            {
            case "a3":
                string abilityId = (string)kvp.Value;
                // An ID not found among active abilities is looked up again as a passive;
                // IsPassive later tells the two apart by type.
                _Ability = loadoutData.GetData<AbilityDataManager, AbilityData>(abilityId, true);
                if (null == _Ability)
                {
                    _Ability = loadoutData.GetData<PassiveAbilityDataManager, PassiveAbilityData>(abilityId);
                }
                break;
            case "a4":
                // int.TryParse writes 0 on failure, so a non-numeric a4 gives level 0 rather than
                // the default 1.
                int.TryParse((string)kvp.Value, out _AbilityLevel);
                break;
            case "a5":
                string priorityStr = (string)kvp.Value;
                // An empty a5 keeps -1; a non-empty value that fails to parse becomes 0.
                if (!string.IsNullOrEmpty(priorityStr))
                {
                    int.TryParse(priorityStr, out _AbilityPriority);
                }
                break;
            }
        }
    }

    public QuestLoadoutEntry(AbilityData ability, int abilityLevel = 1, int abilityPriority = -1)
    {
        this._Ability = ability;
        this._AbilityLevel = abilityLevel;
        this._AbilityPriority = abilityPriority;
    }

    public AbilityData Ability { get { return _Ability; } }

    public int AbilityLevel { get { return _AbilityLevel; } }

    public int AbilityPriority { get { return _AbilityPriority; } }

    public bool IsPassive
    {
        get
        {
            // True only when the resolved ability is a PassiveAbilityData; a null ability reads as
            // not passive.
            return Ability is PassiveAbilityData;
        }
    }

    public AbilityItem BuildAbilityItem()
    {
        // Carries the row's level and priority onto the new item.
        var item = new AbilityItem(Ability, IsPassive, false);
        item.AbilityLevel = this._AbilityLevel;
        item.AbilityPriority = this._AbilityPriority;
        return item;
    }
}

public class QuestLoadoutData : LoadableData
{
    private string _WrestlerID;
    private int _WrestlerLevel;
    private string _SkinID;
    private int _SkinBoostCount;

    private List<float> _AIStatsFactors = new List<float>();
    private List<Trainer> _Trainers = new List<Trainer>();
    private List<QuestLoadoutEntry> _Entries = new List<QuestLoadoutEntry>();

    public string WeaponID { get; private set; }

    public int WeaponLevel { get; private set; }

    public QuestLoadoutData( 
        string loadoutID, 
        string wrestlerId, int wrestlerLevel, 
        string skinId, int numSkinsForBoost, 
        int aiLevel, List<float> floats,
        string weaponId = null, int weaponLevel = 1 )
    {
        ID = loadoutID;
        _WrestlerID = wrestlerId;
        _WrestlerLevel = wrestlerLevel;
        AILevel = aiLevel;
        // Stores the list it is given, not a copy; the loadout manager passes a fresh list for
        // each loadout.
        _AIStatsFactors = floats;
        _SkinID = skinId;
        _SkinBoostCount = numSkinsForBoost;
        WeaponID = weaponId;
        WeaponLevel = weaponLevel;
    }

    public string WrestlerID { get { return _WrestlerID; } }

    public int WrestlerLevel { get { return _WrestlerLevel; } }

    public int AILevel { get; private set; }

    public string SkinID { get { return _SkinID; } }

    public int SkinBoostCount { get { return _SkinBoostCount; } }

    public int WrestlerGearLevel { 
        get 
        {
            // Anything below 1 reads as 1, so callers always see at least 1.
            if (_WrestlerGearLevel < 1)
            {
                return 1;
            }
            return _WrestlerGearLevel;
        }
        set 
        {
            _WrestlerGearLevel = value;
        }
    }
    private int _WrestlerGearLevel = 1;
        
    public string SkinVisualID // mesh material id
    {
        get 
        {
            // Resolves the skin through SkinDataManager on every read. No skin ID or an unknown
            // skin gives an empty string.
            if (!string.IsNullOrEmpty(_SkinID))
            {
                SkinData skinData = DataManagerCore<SkinDataManager, SkinData>.Instance.GetData(_SkinID, true);
                if (skinData != null)
                {
                    return skinData.SkinVisualID;
                }
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// May hold null entries, because the manager adds one for each row without an ability; indexes
    /// follow row order.
    /// </summary>
    public List<QuestLoadoutEntry> Entries { get { return _Entries; } }

    public List<float> AIStatsFactors { get { return _AIStatsFactors; } }

    public List<Trainer> Trainers { get { return _Trainers; } }

    public override void Populate (Dictionary<string, object> dict)
    {
    }

    public void AddEntry(QuestLoadoutEntry entry)
    {
        _Entries.Add(entry);
    }

    public QuestLoadoutEntry GetRandomEntry()
    {
        return null;
    }
}
