/*
 * Holds gacha detail records parsed from server replies and sends the gacha server requests.
 * GachaDetailInfo turns one result dictionary into fields and "item:amount" reward strings;
 * GachaManager keeps a list of these records, the parameters and reward entries of the latest open
 * request, and opens the details screen for an event ID from a cached record or after requesting
 * details. ArrangeRewardOrder reorders a reward list in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MisaFen;

using Multiplayer;

public class GachaDetailInfo
{
    public string ID;
    public bool   isNew;
    public bool   isAvailable;
    public int    requiredSpins;
    public long   timestamp;
    public int    claimed;

    public List<string> rewardList;

    public GachaDetailInfo()
    {
    }

    /// <summary>
    /// Every key read here must be present, and Rewards must hold dictionaries with item and
    /// amount; New and Available are true only for the value 1. A reward with item X and amount 3
    /// becomes "X:3".
    /// </summary>
    public GachaDetailInfo(Dictionary<string, object> gachaResult)
    {

        ID              = Convert.ToString(gachaResult["ID"]);
        isNew           = Convert.ToInt32(gachaResult["New"])       == 1;
        isAvailable     = Convert.ToInt32(gachaResult["Available"]) == 1;
        requiredSpins   = Convert.ToInt32(gachaResult["Value"]);
        timestamp       = TFUtils.LoadLong(gachaResult, "Timestamp");
        claimed         = Convert.ToInt32(gachaResult["Claimed"]);

        rewardList = new List<string>();
        List<object> rewards = (List<object>)gachaResult["Rewards"];
        foreach (object reward in rewards)
        {
            Dictionary<string, object> dict = (Dictionary<string, object>)reward;
            string item = Convert.ToString(dict["item"]);
            string amount = Convert.ToString(dict["amount"]);
            string entry = item + ":" + amount;
            rewardList.Add(entry);
        }
    }
}

public class GachaManager : Singleton<GachaManager>
{
    public GachaEventStatus GachaEvent { set; get; }
    public bool UseToken { set; get; }
    public int  Amount { set; get; }

    public List<RewardEntry> RewardEntries { set; get; }
    public List<GachaDetailInfo> GachaInfo { set; get; }

    public WPAnalyticsTransaction LastAnalyticsTransaction;

    /// <summary>
    /// Linear search by ID; returns null when no detail list is stored or no entry matches.
    /// </summary>
    public GachaDetailInfo Exist(string _id)
    {
        if (GachaInfo == null)
        {
            return null;
        }

        foreach (GachaDetailInfo info in GachaInfo)
        {
            if (info.ID == _id)
            {
                return info;
            }
        }
        return null;
    }

    public bool HasRewards()
    {
        return RewardEntries != null && RewardEntries.Any();
    }

    public void OpenGacha(GachaEventStatus gachaEventStatus, bool useToken, int amount, int amountGuaranteed, MessageCallback callback)
    {
        // Resets the reward list before the request, so HasRewards reports false until entries are
        // added.
        RewardEntries = new List<RewardEntry>();

        GachaEvent = gachaEventStatus;
        UseToken = useToken;
        Amount = amount;

        TFServerOp op = global::Multiplayer.Multiplayer.OpenGacha(SessionManager.Instance.theSession, gachaEventStatus.Event.ID, useToken, amount, amountGuaranteed, callback);
        // The op is registered with BlockTillMessage before Execute sends it.
        ICMultiplayer.Instance.BlockTillMessage(6000, null, op);
        op.Execute();
    }

    public void GetGachaDetails(MessageCallback callback = null)
    {
        TFServerOp op = global::Multiplayer.Multiplayer.GetGachaDetails(SessionManager.Instance.theSession, callback);
        ICMultiplayer.Instance.BlockTillMessage(6005, null, op);
        op.Execute();
    }

    /// <summary>
    /// A cached record opens the screen at once; otherwise details are requested and the callback
    /// repeats the lookup.
    /// </summary>
    public void OpenGachaDetailMenu(string _id)
    {
        OpeningGachaID = _id;
        OpeningGachaInfo = Singleton<GachaManager>.Instance.Exist(OpeningGachaID);
        if (OpeningGachaInfo == null)
        {
            Singleton<GachaManager>.Instance.GetGachaDetails(OnGachaDetailsReceived);
        }
        else
        {
            OnGachaDetailsReceived(true, null);
        }
    }

    private GachaDetailInfo OpeningGachaInfo;
    private string          OpeningGachaID = string.Empty;

    /// <summary>
    /// Pushes the details screen only when both the current event and its record are found; the
    /// pending ID is cleared in every case, failure included.
    /// </summary>
    void OnGachaDetailsReceived(bool success, Dictionary<string, object> dict)
    {
        if (success == true)
        {
            List<GachaEventStatus> gachaEvents = DataManagerCore<GachaEventDataManager, GachaEventData>.Instance.GetCurrentEvents();
            GachaEventStatus ges = gachaEvents.Find(m => m.Event.ID == OpeningGachaID);

            if (OpeningGachaInfo == null)
            {
                OpeningGachaInfo = Singleton<GachaManager>.Instance.Exist(OpeningGachaID);
            }
            if (ges != null && OpeningGachaInfo != null)
            {
                OpeningGachaInfo.isNew = false;

                UIScreen.ScreenInfo scrInfo = new UIScreen.ScreenInfo();
                scrInfo.Add("eventStatus", ges);
                scrInfo.Add("eventInfo", OpeningGachaInfo);
                Singleton<UIManager>.Instance.QueuePush(UIPrefabs.GetPrefab<UIScreen>("frontEnd_gacha_details"), scrInfo);
            }
        }

        OpeningGachaID = string.Empty;
    }

    /// <summary>
    /// Moves each newly recruited wrestler's poster ahead of the first earlier duplicate poster
    /// from the same SSGroup, editing the list in place and returning it. Example: [A dupe, B, C
    /// new], with A and C in one group, becomes [C new, A dupe, B]. Entries without a poster or
    /// wrestler stay where they are.
    /// </summary>
    public List<RewardEntry> ArrangeRewardOrder(List<RewardEntry> rewards)
    {
        // i keeps the starting count; each move is a Remove followed by an Insert, so the count
        // does not change.
        for (int i = rewards.Count, j = 1; j < i; ++j)
        {
            RewardEntry reward = rewards[j];
            if (reward == null || reward.ItemRewarded == null || reward.ItemRewarded.Poster == null)
            {
                continue;
            }

            WrestlerData wd = reward.ItemRewarded.Poster.WrestlerToRecruit;
            if (wd == null || reward.ItemRewarded.PosterUsage != PosterUsageType.New)
                continue;

            int index = -1;
            // Stops at the first earlier matching duplicate.
            for (int k = 0; k < j && index < 0; ++k)
            {
                RewardEntry r = rewards[k];
                if (r == null || r.ItemRewarded == null || r.ItemRewarded.Poster == null)
                {
                    continue;
                }

                WrestlerData compareWD = r.ItemRewarded.Poster.WrestlerToRecruit;
                if (compareWD != null && r.ItemRewarded.PosterUsage == PosterUsageType.Dupe && string.Equals(wd.SSGroup.ID, compareWD.SSGroup.ID))
                {
                    index = k;
                }
            }

            if (index >= 0)
            {
                rewards.Remove(reward);
                rewards.Insert(index, reward);
            }
        }
        return rewards;
    }
}
