using UnityEngine;
using System.Collections.Generic;
using MisaFen;

/// <summary>
/// Holds a comma-separated list of "param:value" requirements, plus an optional bare group ID, and
/// checks them against a wrestler.
/// </summary>
public class UnlockCondition
{
    /** Charater strings delimit moves' arguments. */
    private static char[] arg_separator = new char[]{','};
    /** Character strings delimit each argument's data fields. */
    private static char[] param_separator = new char[]{':'};
    /** Array containind param+values pairs for the move's unlock condition */
    private string[][] conditions;
    /** Non-null when the unlock condition is belonging to a weapon group */
    private SSGroupData groupCondition;


    /**********************************************************
     * Constructor
     *
     **********************************************************/
    public UnlockCondition(LoadableData parent, string _data)
    {
        Data = _data;

        List <string[]> _conditions = new List<string[]>();
        // Conditions are split by commas and fields by colons, so "level:5,gear:3" yields two
        // pairs.
        string[] arg1 = Data.Split(arg_separator);

        if (!string.IsNullOrEmpty(Data) && arg1.Length > 0) //Conditions are split by commas, as in ["level:5", "gear:3"]
        {
            for (int i = 0; i < arg1.Length; i++)
            { 
                string thisParam = arg1[i].Trim();
                string[] argDataPair = thisParam.Split(param_separator); //Each individual unlock param is split by ":", as in "level:5"
                _conditions.Add(argDataPair);

                //A WrestlerGroup can be assigned to unlock a move as [{"data":"Weapon Group ID"}]
                //This condition is verified here to be used in IsUnlocked
                if (argDataPair.Length < 2)
                {
                    // Only one group is kept; if several bare entries appear, the last one wins.
                    // An unknown group leaves this null, so the check fails.
                    groupCondition = parent.GetData<SSGroupDataManager, SSGroupData>(thisParam, false);
                }
            }
        }

        this.conditions = _conditions.ToArray();
    }

    /**********************************************************
     * Data
     * Property.  data dictionary as a string
     **********************************************************/
    public string Data
    {
        get;
        private set;
    }

    /**********************************************************
     * IsUnlocked
     * Checks the unlock conditions on data and the rest of 
     * the input WrestlerItem.  Returns true if this 
     * condition is unlocked.
     **********************************************************/
    public bool IsUnlocked(WrestlerItem _ji, WeaponItem _wi = null)
    {
        //No unlock conditions => unlocked
        if (conditions.Length <= 0)
        {
            return true;
        }

        for (int i = 0; i < conditions.Length; i++)
        {
            string[] conditionPair = conditions[i];

            if (conditionPair.Length < 2) //Not a param+value pair
            {
                //This condition must be linked to a weapon group
                //This condition is checked to be unlocked when the current weapon's groupId matches the set group id
                if (groupCondition == null || groupCondition.ID != _ji.Form.GroupID)
                {
                    return false;
                }
            }
            else //Is a param + value pair, similar to action arguments and data format used elsewhere
            {
                string arg = conditionPair[0].ToLower(); //First element is the param, as in "level", "wlevel"...
                int passThreshold = 0;
                // A threshold that does not parse becomes 0, so that condition always passes.
                int.TryParse(conditionPair[1], out passThreshold); //Second element is a number threshold it must be passed to unlock.

                switch (arg)
                {
                    case ("level"): //Wrestler level, as in "level":"5"
                        if (passThreshold > _ji.Level) //Wrestler doesn't meet this requirement
                            return false;
                        break;

                    case ("gear"): //Number of available gear slots, as in "gear":"4"
                        if (passThreshold > _ji.GearLevel)
                            return false;
                        break;

                    case ("rarity"): //Number of rarity stars, as in "rarity":"5"
                        if (passThreshold > _ji.Form.Rarity)
                            return false;
                        break;

                    case ("plevel"): //Trainer manager level, as in "plevel":"10"
                        int trainerLevel = MisaFen.Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.RankXpLevelData.mCurrentLevel;
                        if (passThreshold > trainerLevel)
                            return false;
                        break;

                    case ("wlevel"): //weapon level, as in "wlevel":"50"
                        // With no weapon passed in, any "wlevel" condition fails.
                        if (_wi == null || passThreshold > (int)_wi.Level)
                            return false;
                        break;

                    default: //Unknown unlock condition
                        return false;
                }
            }
        }

        return true;
    }

    /**********************************************************
     * IsUnlocked
     * Checks the unlock conditions on data and the rest of 
     * the input WrestlerItem.  Returns true if this 
     * unlockCondition is unlocked. Overload with unlockCondition defined
     **********************************************************/
    public bool IsUnlocked(WrestlerItem _ji, string unlockCondition)
    {
        //No unlock conditions => unlocked
        if (conditions.Length <= 0)
        {
            return true;
        }

        for (int i = 0; i < conditions.Length; i++)
        {
            string[] conditionPair = conditions[i];

            if (conditionPair.Length < 2) //Not a param+value pair
            {
                //This condition must be linked to a weapon group
                //This condition is checked to be unlocked when the current weapon's groupId matches the set group id
                if (groupCondition == null || groupCondition.ID != _ji.Form.GroupID)
                {
                    return false;
                }
            }
            else
            {
                string arg = conditionPair[0].ToLower(); //First element is the param, as in "level", "wlevel"...
                int passThreshold = 0;
                int.TryParse(conditionPair[1], out passThreshold); //Second element is a number threshold it must be passed to unlock.

                // The match is case-sensitive against the lowercased param, so unlockCondition
                // must be passed in lowercase.
                if (arg != unlockCondition)
                {
                   continue;
                }
                switch (arg)
                {
                    case ("level"): //Wrestler level, as in "level":"5"
                        if (passThreshold <= _ji.Level) //Wrestler meets this requirement
                        {
                            return true;
                        }
                        break;

                    case ("gear"): //Number of available gear slots, as in "gear":"4"
                        if (passThreshold <= _ji.GearLevel)
                        {
                            return true;
                        }
                        break;

                    case ("rarity"): //Number of rarity stars, as in "rarity":"5"
                        if (passThreshold <= _ji.Form.Rarity)
                        {
                            return true;
                        }
                        break;

                    case ("plevel"): //Trainer manager level, as in "plevel":"10"
                        int trainerLevel = MisaFen.Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.RankXpLevelData.mCurrentLevel;
                        if (passThreshold <= trainerLevel)
                        {
                            return true;
                        }
                        break;

                    default: //Unknown unlock condition
                        // "wlevel" has no case here, so asking for it returns false.
                        return false;
                }
            }
        }

        // Returns false if the named param is absent or never met.
        return false;
    }

    /**********************************************************
     * GetConditionDict
     * 
     **********************************************************/
    public Dictionary<string, object> GetConditionDict()
    {
        Dictionary<string, object> _data = new Dictionary<string, object>();
        string[] arg1 = Data.Split(arg_separator);
        foreach (string str in arg1)
        {
            string thisParam = str.Trim();
            string[] argDataPair = thisParam.Split(param_separator);

            if (argDataPair.Length >= 2)
            {
                string key = argDataPair[0].ToLower();
                int new_value = 0;
                int.TryParse(argDataPair[1], out new_value);

                // A key that appears twice makes Add throw.
                _data.Add(key, new_value);
            }
        }
        return _data;
    }

    /**********************************************************
     * GetConditionText
     * 
     **********************************************************/
    public string GetConditionText()
    {
        // Builds text such as "<level label>5 & <gear label>3"; unknown params and bare group IDs
        // are left out.
        string[] arg1 = Data.Split(arg_separator);

        string conditionsText = string.Empty;

        if (arg1.Length > 0)
        {
            int conditionNumber = 0;
            conditionsText = string.Empty;
            for (int i = 0; i < arg1.Length; i++)
            {
                string thisParam = arg1[i].Trim();
                string[] argDataPair = thisParam.Split(param_separator);

                if (argDataPair.Length >= 2)
                {
                    string arg = argDataPair[0].ToLower();
                    int passThreshold = 0;
                    int.TryParse(argDataPair[1], out passThreshold);

                    switch (arg)
                    {
                        case ("level"): //Wrestler level, as in "level":"5"
                            if (conditionNumber > 0)
                                conditionsText += " & ";
                            conditionsText += LORNETIALocalization.Get("!!MOVES_REQ_JAEGER_LEVEL") + passThreshold.ToString(); //Jaeger Lv.
                            conditionNumber++;
                            break;
                        case ("gear"): //Number of available gear slots, as in "gear":"4"
                            if (conditionNumber > 0)
                                conditionsText += " & ";
                            conditionsText += LORNETIALocalization.Get("!!MOVES_REQ_GEAR_LEVEL") + passThreshold.ToString(); //Gear Lv.
                            conditionNumber++;
                            break;
                        case ("rarity"): //Number of rarity stars, as in "rarity":"5"
                            if (conditionNumber > 0)
                                conditionsText += " & ";
                            conditionsText += LORNETIALocalization.Get("!!MOVES_REQ_JAEGER_RARITY") + passThreshold.ToString(); //Jaeger Rarity
                            conditionNumber++;
                            break;

                        case ("plevel"): //Trainer level, as in "plevel":"10"
                            if (conditionNumber > 0)
                                conditionsText += " & ";
                            conditionsText += LORNETIALocalization.Get("!!MOVES_REQ_PLAYER_LEVEL") + passThreshold.ToString(); //Player Level
                            conditionNumber++;
                            break;
                    }
                }
            }
        }

        return conditionsText;
    }

    /**********************************************************
     * GetConditionCharacterLevel
     *
     **********************************************************/
    public int GetConditionCharacterLevel()
    {
        string[] arg1 = Data.Split(arg_separator);

        if (arg1.Length <= 0)
        {
            return -1;
        }

        for (int i = 0; i < arg1.Length; i++)
        {
            string thisParam = arg1[i].Trim();
            string[] argDataPair = thisParam.Split(param_separator);

            if (argDataPair.Length >= 2)
            {
                string arg = argDataPair[0].ToLower();
                int passThreshold = 0;
                int.TryParse(argDataPair[1], out passThreshold);

                switch (arg)
                {
                    case ("level"): //Wrestler level, as in "level":"5"
                        return passThreshold;
                }
            }
        }

        return -1;
    }
}
