/*
 * Loads per-level rank-up rewards and menu unlocks from a JSON blueprint, and shows a rank-up
 * notice when the player reaches a level. PlayerRankRewardsDataManager reads
 * db_PlayerRankRewards.json into PlayerRankRewardsData rows keyed by their Level string, and
 * answers lookups by level or by unlocked menu. RankupRewardNoticeNode saves only the level in its
 * data dictionary and, when started, passes it to PlayerRankupController.
 * PlayerRankupControllerLoader builds that controller from a prefab on first use and can tear it
 * down.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using MisaFen;
using UnityEngine;

public class PlayerRankRewardsData : LoadableData
{
    private MenuType[] _Unlock;
    private string _Description;
    private List<RewardEntry> _Rewards = new List<RewardEntry>();

    public MenuType[] Unlock { get { return _Unlock; } }
    public string Description { get { return _Description; } }
    public List<RewardEntry> Rewards { get { return _Rewards; } }

    public override void Populate(Dictionary<string, object> dict)
    {
        ID = TFUtils.LoadString(dict, "Level", string.Empty);

        // parsing rewards
        for (int r = 1; r < 5; r++)
        {
            string str = TFUtils.LoadString(dict, "Reward" + r, string.Empty);
            if (str != string.Empty)
                AddRewardEntry(str, ID);

            str = TFUtils.LoadString(dict, "Token" + r, string.Empty);
            if (str != string.Empty)
                AddRewardEntry(str, ID);
        }

        //parsing unlock
        string unlockstr = TFUtils.LoadString(dict, "Unlocks", string.Empty);
        // An absent Unlocks value splits into one empty string, which the Length check skips, so
        // _Unlock becomes an empty array rather than null.
        string[] unlocks = unlockstr.Split(',');
        List<MenuType> menus = new List<MenuType>();
        foreach (string unlock in unlocks)
        {
            string data = unlock.Trim();
            if (data.Length == 0)
                continue;

            MenuType menu = MenuType.None;
            // Parsing ignores case, and names that don't parse are skipped instead of failing the
            // row; with the Contains check below, entries that differ only in case collapse to
            // one.
            try { menu = (MenuType)Enum.Parse(typeof(MenuType), data, true); }
            catch (Exception) { continue; }

            if (menu != MenuType.None && !menus.Contains(menu))
                menus.Add(menu);
        }
        _Unlock = menus.ToArray();

        _Description = TFUtils.LoadString(dict, "Description", string.Empty);
    }

    private void AddRewardEntry(string str, string _source)
    {
        // Entries take the form id or id:amount, so "X:50" gives 50 and a bare "X" keeps the
        // default 1. "X:abc" gives 0 because a failed TryParse sets amt to 0, and text after a
        // second colon is ignored.
        string[] strs = str.Split(':');
        int amt = 1;
        if (strs.Length > 1)
            int.TryParse(strs[1], out amt);

        RewardEntry entry = CreateRewardEntry(strs[0], amt, 0, -1, PosterUsageType.None, 0, false);
        if (entry != null)
            _Rewards.Add(entry);
    }
}

public class PlayerRankRewardsDataManager : DataManager<PlayerRankRewardsDataManager, PlayerRankRewardsData>
{
    public PlayerRankRewardsDataManager()
    {
        AddDependency(LeagueDataManager.Instance);
    }

    protected override string BuildFilePath()
    {
        return Path.Combine("Blueprints", "db_PlayerRankRewards.json");
    }

    // 해당 모드가 잠겨 있는 레벨 정보를 가져옴 (의도적으로 모드 활성화레벨보다 이른 시점에 구성되어 있어야함)
    public int GetModeUnlockedLevel(MenuType _mode)
    {
        // Returns the array position plus one, which equals the level only if the rows are in
        // level order with the level 1 row first; a mode that no row lists reports 1.
        for (int i = 0; i < GetDataCount(); ++i)
        {
            PlayerRankRewardsData data = DatabaseArray[i];
            if (data != null && data.Unlock != null)
            {
                if (data.Unlock.Contains(_mode))
                    return i + 1;
            }
        }
        return 1;
    }

    public PlayerRankRewardsData GetRewardData(int _level)
    {
        if (!IsLoaded)
            return null;

        PlayerRankRewardsData data = null;
        // Keys are the Level strings read in Populate, so level 5 looks up "5"; a missing key
        // leaves data null.
        try { Database.TryGetValue(_level.ToString(), out data); }
        catch { return null; }

        return data;
    }

    protected override void PostLoad()
    {
        base.PostLoad();
    }
}

public class RankupRewardNoticeNode : GameNoticeNode
{
    public override void PopulateAndStart()
    {
        mActive = true;

        int level = TFUtils.LoadInt(mDataDict, "RankupReward_Level", 0);

        PlayerRankupController.Show(level, ID);
    }

    public override void GiveReward() {

        // The notice is removed before SaveWP, so the saved data no longer holds it.
        PlayerInfoScript.Instance.SaveData.PlayerData.RemoveNotice(this);
        PlayerInfoScript.Instance.SaveWP(null);
        mActive = false;
    }

    public override void Serialize(Dictionary<string, object> dict)
    {
        int level = TFUtils.LoadInt(mDataDict, "RankupReward_Level", 0);
        dict.Add("RankupReward_Level", level);
    }

    public override void Deserialize(Dictionary<string, object> dict)
    {
        // Rebuilds mDataDict with only the level, which is the single key Serialize writes, and
        // uses 0 when that key is missing.
        mDataDict = new Dictionary<string, object>();

        int level = TFUtils.LoadInt(dict, "RankupReward_Level", 0);

        mDataDict.Add("RankupReward_Level", level);
    }

    public override bool IsActive()
    {
        return mActive;
    }

    public static void CreateRankupRewardNotice(int _level, float _wait=0)
    {
        Dictionary<string, object> data_dict = new Dictionary<string, object>();
        data_dict.Add("RankupReward_Level", _level);        

        // The notice ID is the level as a string, and PopulateAndStart passes this ID to
        // PlayerRankupController.Show.
        RankupRewardNoticeNode notice = GameNoticeManager.CreateNoticeNode<RankupRewardNoticeNode>(_level.ToString(), data_dict);        
        notice.WaitSec = _wait;
        GameNoticeManager.SaveNoticeNode(notice);

    }
}

public class PlayerRankupControllerLoader : MisaFen.Singleton<PlayerRankupControllerLoader>
{
    private PlayerRankupController theController;
    public string prefabName;

    /// <summary>
    /// Returns the loaded View, or instantiates / loads it if it's null.
    /// </summary>
    public PlayerRankupController GetController()
    {
        // Loads the prefab named by prefabName and instantiates it as a child of this object;
        // later calls reuse it until DestroyController clears the reference.
        if (null == theController)
        {
            GameObject obj = LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadResource(prefabName) as GameObject;
            GameObject skinViewObj = gameObject.InstantiateAsChild(obj);
            theController = skinViewObj.GetComponent<PlayerRankupController>();
        }
        return theController;
    }

    public void DestroyController()
    {
        if (theController != null)
        {
            Destroy(theController.gameObject);
            theController = null;
        }
    }
}
