/*
 * Shows a popup listing each item a gacha weight table can drop with its share of the total
 * weight. The static entry point queues the popup with the table's possible rewards; PushRoutine
 * reads them back, and Populate merges entries by item ID, sorts them, clones one row per item
 * from a template and resizes the list container a frame later.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using TMPro;

using MisaFen;

public class GachaProbabilityListController : PopupContentScreen
{
    #region Consts
    public const string prefabName = "frontEnd_gacha_weightList";

    // info keys
    public const string infoKey_GachaWeightTable = "weightTable";
    #endregion

    #region variables
    [Header("Gacha Probability List Controller")]
    public GachaProbabilityListTileScript templateWeightTile;

    public Transform templateContent;
    public RectTransform ListContainer;
    public RectTransform ContainedScalingObject;
    public float ContainerHeightMaximum = 500.0f;
    public float TopAndBottomCombinedOffsetFromTarget = 0.0f;
    #endregion

    public static void ShowGachaProbabilityListPopup(GachaWeightTable gachaWeightTable)
    {
        RewardEntry[] array = gachaWeightTable.AllPossibleRewards;
        ScreenInfo info = new ScreenInfo();
        info.Add(infoKey_GachaWeightTable, array);
        Singleton<UIManager>.Instance.QueuePush(prefabName, info);
    }

    private RewardEntry[] rewardWeights = null;

    public override IEnumerator PushRoutine(ScreenInfo info)
    {
        SetTitle(LORNETIALocalization.Get("!!GACHA_ITEM_DROP_RATES_TITLE"));

        rewardWeights = info.TryGet<RewardEntry[]>(infoKey_GachaWeightTable);

        Populate();

        yield return base.PushRoutine(info);
    }

    /// <summary>
    /// Weights of entries with the same item ID are summed before percentages: entries of 30 and 20
    /// for one item in a total of 200 give 50/200, shown as "25 %".
    /// </summary>
    public void Populate()
    {
        // Convert the rewards to name, rank, and percentages.
        List<RewardWeightInfo> tableEntries = new List<RewardWeightInfo>();

        long totalWeight = 0;
        foreach (RewardEntry rew in rewardWeights)
        {
            // Agregate smaller pools
            string itemId = rew.ItemRewarded.GetItemID();
            RewardWeightInfo weightTableEntry = tableEntries.Find(rw => rw.ID == itemId);
            if (weightTableEntry == null)
            {
                weightTableEntry = new RewardWeightInfo(rew.ItemRewarded);
                tableEntries.Add(weightTableEntry);
            }

            weightTableEntry.GachaWeight += rew.Weight;
            totalWeight += rew.Weight;
        }

        // Posters first, then higher summed weight, then name ignoring case; two different
        // non-poster types fall through to the weight comparison.
        tableEntries.Sort(
            (RewardWeightInfo a, RewardWeightInfo b) =>
            {
                // By Poster item first
                if (a.ItemType != b.ItemType)
                {
                    if (a.ItemType == InventoryItemType.Poster) { return -1; }
                    if (b.ItemType == InventoryItemType.Poster) { return 1; }
                }

                int diff = b.GachaWeight.CompareTo(a.GachaWeight);   // Descending for gacha weight
                if (diff != 0) { return diff; }
                // Else compare by name if they have the same weight
                return string.Compare(a.Name, b.Name, System.StringComparison.CurrentCultureIgnoreCase);
            }
        );

        foreach (RewardWeightInfo entry in tableEntries)
        {
            GachaProbabilityListTileScript tile = Instantiate(templateWeightTile, templateContent);
            string label = string.Empty;

            if (entry.ItemType == InventoryItemType.Poster)
            {
                // This is a poster and we want it to display rarity sprites.
                for (int d = 0; d < 6; d++)
                {
                    string sprite = d >= entry.ItemRarity ? "Icon_MapStarEmpty" : "Icon_MapStar";
                    label += string.Format(@"<sprite=""{0}"" index=0>", sprite);
                }
            }
            // Otherwise, it has no sprite strings, so it only displays the name.
            label += entry.Name;

            tile.DescriptionText.text = label;
            tile.DropRateText.text = FormatPercentage(entry.GachaWeight/(float)totalWeight);
        }
        // The template is hidden only after cloning, so the copies stay active.
        templateWeightTile.gameObject.SetActive(false);
        StartCoroutine(ResizeToContent());
    }

    /// <summary>
    /// Waits one frame so layout has sized the content, then adds the offset and caps the result:
    /// 620 plus 40 becomes 500 with a maximum of 500.
    /// </summary>
    private IEnumerator ResizeToContent()
    {
        yield return null;

        float newHeight = ContainedScalingObject.GetHeight();
        newHeight += TopAndBottomCombinedOffsetFromTarget;
        if (newHeight >= ContainerHeightMaximum)
        {
            newHeight = ContainerHeightMaximum;
        }
        ListContainer.SetHeight(newHeight);
    }

    private string FormatPercentage(float pct)
    {
        // Shares under 1 % show as "< 1 %"; others round to whole percents in invariant format, so
        // exactly 0.01 gives "1 %".
        if (pct + Mathf.Epsilon < 0.01f)
        {
            return "< 1 %";
        }
        return pct.ToString("P0", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// One list row per item ID; GachaWeight starts at zero and collects the weights of all entries
    /// for that item.
    /// </summary>
    private class RewardWeightInfo
    {
        public string ID;
        public string Name;
        public InventoryItemType ItemType;
        public int ItemRarity;
        public int GachaWeight;

        public RewardWeightInfo(InventoryItem item)
        {
            ID = item.GetItemID();
            Name = LORNETIALocalization.Get(item.GetItemName());
            ItemType = item.ItemType;
            ItemRarity = item.Rarity;
        }
    }
}
