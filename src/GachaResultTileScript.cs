/*
 * Draws one gacha result tile from a GachaResultTileData. Populate chooses the layout by
 * WrestlerId. With none, each reward becomes a scaled item tile. Otherwise it shows the activating
 * poster if there is one, a shard tile, the progress bar, rarity stars and activate or promote
 * button, then fills the shard grid half a second later. Refresh recomputes the data without
 * re-adding pulled shards and redraws only the bar, stars and buttons, leaving spawned item tiles
 * in place; the click handlers open ActivatePromoteController for the tile's Mode.
 */
using System;

using MisaFen;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class GachaResultTileScript : MonoBehaviour
{
    [Header("Gacha Result Tile")]

    [SerializeField]
    GameObject ItemAttachPoint;

    [SerializeField]
    GameObject PosterAttachPoint;

    [SerializeField]
    GameObject PosterLayoutParent;

    [SerializeField]
    GameObject ShardsGrid;

    [SerializeField]
    GameObject ShardAttachPoint;

    [SerializeField]
    GameObject ShardDisplayRoot;

    [SerializeField]
    GameObject ShardAndPosterDisplayGroup;

    [SerializeField]
    LORNETIATextMeshProUGUI ShardChangeVal;

    [SerializeField]
    GameObject[] RarityEmptyStars;

    [SerializeField]
    GameObject[] RarityStars;

    [SerializeField]
    GameObject[] RarityPulseStars;

    [SerializeField]
    RectTransform ProgbarFillOld;

    [SerializeField]
    RectTransform ProgbarFillNew;

    [SerializeField]
    LORNETIATextMeshProUGUI ProgbarVal;

    [SerializeField]
    GameObject ButtonHolder;

    [SerializeField]
    GameObject ButtonActivate;

    [SerializeField]
    GameObject ButtonPromote;

    [SerializeField]
    LORNETIATextMeshProUGUI PullVal;

    public GameObject activatePromoteStack;

    /// <summary>
    /// Row size for ungrouped rewards, also the shard-grid cap when the first entry is not an
    /// activating poster.
    /// </summary>
    public const int MAX_NONJAEGER_REWARDS = 5;
    public const int MAX_JAEGER_REWARDS_WITHOUT_POSTER = 5;
    /// <summary>
    /// Grid cap once an activating poster at index 0 is skipped, giving indices 1 to 3.
    /// </summary>
    public const int MAX_JAEGER_REWARDS_WITH_POSTER = 3;

    GachaResultTileData data;

    public void Populate(GachaResultTileData data)
    {
        this.data = data;

        if (string.IsNullOrEmpty(data.WrestlerId))
        {
            PopulateNonJaegerRewards();
        }
        else
        {
            PopulateJaegerRewards();
        }
    }

    /// <summary>
    /// After this, GachaShardAmount is 0, so both bar fills match and the change text reads +0.
    /// </summary>
    public void Refresh()
    {
        data.ProcessGachaResultTileData(false);

        UpdateProgressBar();
        UpdateRarityStars();
        UpdateButtonState();
    }

    void PopulateNonJaegerRewards()
    {
        ShardAndPosterDisplayGroup.SetActive(false);

        foreach (var entry in data.RewardEntries)
        {
            // With no attach point the rewards are skipped; each tile is scaled to 0.8 in x and y.
            if (ItemAttachPoint != null)
            {
                var prefab = UIPrefabs.GetPrefab("all_item_tile");

                ItemTileScript item = ItemAttachPoint.InstantiateAsChild(prefab).GetComponent<ItemTileScript>();
                item.Populate(entry.ItemRewarded, ItemNumberOrientation.Below, entry.Amount, null, -1);

                item.gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            }
        }
    }

    void PopulateJaegerRewards()
    {
        ShardDisplayRoot.SetActive(true);
        var item = data.RewardEntries[0].ItemRewarded;

        if (item.Poster != null)
        {
            if (item.PosterUsage == PosterUsageType.Activate)
            {
                if (PosterAttachPoint != null)
                {
                    var prefab = UIPrefabs.GetPrefab("all_item_tile");

                    ItemTileScript posterItem = PosterAttachPoint.InstantiateAsChild(prefab).GetComponent<ItemTileScript>();
                    posterItem.Populate(item, ItemNumberOrientation.None, 0, null, -1);
                }
            }
            else if (PosterLayoutParent != null)
            {
                PosterLayoutParent.SetActive(false);
            }

            // From here the shard tile shows the currency the poster converts into, not the poster
            // itself.
            item = PosterToShardRewardItem(item.Poster);
        }
        else if (PosterLayoutParent != null)
        {
            PosterLayoutParent.SetActive(false);
        }

        if (ShardAttachPoint != null)
        {
            var prefab = UIPrefabs.GetPrefab("all_item_tile");

            ItemTileScript shardItem = ShardAttachPoint.InstantiateAsChild(prefab).GetComponent<ItemTileScript>();

            shardItem.Populate(item, ItemNumberOrientation.None, 0, null, -1);
        }

        UpdateProgressBar();
        UpdateRarityStars();
        UpdateButtonState();

        // Called by name after 0.5 seconds, so renaming PopulateShardsGrid silently stops the grid
        // from filling.
        Invoke("PopulateShardsGrid", 0.5f);
    }

    /// <summary>
    /// Example with cost 50, pre-pull 25 and balance 40: text "40 / 50", old fill 0.5, new fill
    /// 0.8. With no cost the text is the balance alone, the new fill is full and the old fill is
    /// pre-pull over balance, e.g. 10 / 40 = 0.25; a zero balance empties both.
    /// </summary>
    void UpdateProgressBar()
    {
        int shardCost = data.ShardCost;

        if (shardCost > 0)
        {
            ProgbarVal.text = data.InventoryShardAmount + " / " + shardCost;
            ProgbarFillOld.SetLocalScaleX(Mathf.Clamp01((float)data.PreGachaInventoryShardAmount / shardCost));
            ProgbarFillNew.SetLocalScaleX(Mathf.Clamp01((float)data.InventoryShardAmount / shardCost));
        }
        else
        {
            ProgbarVal.text = data.InventoryShardAmount.ToString();

            if (data.InventoryShardAmount > 0)
            {
                ProgbarFillOld.SetLocalScaleX(Mathf.Clamp01((float)data.PreGachaInventoryShardAmount / data.InventoryShardAmount));
                ProgbarFillNew.SetLocalScaleX(1);
            }
            else
            {
                ProgbarFillOld.SetLocalScaleX(0);
                ProgbarFillNew.SetLocalScaleX(0);
            }
        }

        ShardChangeVal.text = "+" + data.GachaShardAmount;

        PullVal.text = "x" + data.RewardEntries.Count.ToString();
    }

    void UpdateRarityStars()
    {
        WrestlerTileScript.SetRarityStars(data.Rarity, RarityStars);

        for (int i = 0; i < RarityStars.Length; i++)
        {
            // Pulses the empty slots between the current and reachable rarity, e.g. Rarity 3 and
            // PromoteRarity 4 pulse only index 3. RarityPulseStars must be at least as long as
            // RarityStars.
            RarityPulseStars[i].SetActive(data.Rarity <= i && i < data.PromoteRarity);
        }
    }

    void UpdateButtonState()
    {
        bool showActivate = false;
        bool showPromote = false;

        if (data.Mode != null)
        {
            switch (data.Mode.Value)
            {
                case ActivatePromoteController.Mode.PosterActivate:
                    // A poster tile shows Activate only while the player still holds at least one
                    // such poster; Activate and Promote re-check that the balance covers
                    // ShardCost.
                    var posterData = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetPosterDataByWresterId(data.WrestlerId);

                    if (posterData != null)
                    {
                        var count = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetPosterCount(posterData);

                        if (count > 0)
                        {
                            showActivate = true;
                        }
                    }
                    break;

                case ActivatePromoteController.Mode.Activate:
                    showActivate = data.InventoryShardAmount >= data.ShardCost;
                    break;

                case ActivatePromoteController.Mode.Promote:
                    showPromote = data.InventoryShardAmount >= data.ShardCost;
                    break;
            }
        }

        if (ButtonActivate != null)
            ButtonActivate.SetActive(showActivate);

        if (ButtonPromote != null)
            ButtonPromote.SetActive(showPromote);

        if (showActivate == true)
        {
            var nextWrestler = DataManagerCore<WrestlerDataManager, WrestlerData>.Instance.GetData(data.WrestlerId);
            // The stack follows whether the wrestler data manager reports the wrestler as
            // activatable; for promotion a fresh WrestlerItem is checked instead.
            activatePromoteStack.SetActive(DataManagerCore<WrestlerDataManager, WrestlerData>.Instance.isActivatable(nextWrestler));
        }
        else if (showPromote == true)
        {
            var nextWrestler = DataManagerCore<WrestlerDataManager, WrestlerData>.Instance.GetData(data.WrestlerId);
            var nextWrestler1 = new WrestlerItem(nextWrestler, 0);
            activatePromoteStack.SetActive(DataManagerCore<WrestlerDataManager, WrestlerData>.Instance.isPromotable(nextWrestler1));
        }

        ButtonHolder.SetActive(showActivate || showPromote);
    }

    void PopulateShardsGrid()
    {
        // The grid is taken out of its parent's layout and rebuilt at once before tiles are added.
        LayoutElement layoutElement = ShardsGrid.GetComponent<LayoutElement>();
        layoutElement.ignoreLayout = true;

        LayoutRebuilder.ForceRebuildLayoutImmediate(ShardsGrid.transform as RectTransform);

        ItemTileScript template = null;

        InventoryItem item = null;
        int amount = 0;

        var start = 0;
        var end = Mathf.Min(data.RewardEntries.Count, MAX_NONJAEGER_REWARDS);

        // An activating poster at index 0 is already shown in its own slot, so the grid starts at
        // index 1.
        if (data.RewardEntries[0].ItemRewarded.PosterUsage == PosterUsageType.Activate)
        {
            start = 1;
            end = Mathf.Min(data.RewardEntries.Count, MAX_JAEGER_REWARDS_WITH_POSTER + 1);
        }

        int i;

        // Display max 5 tiles with rewards
        for (i = start; i < end; i++)
        {
            // Posters are shown as the shard currency they convert into, with their DupeValue as
            // the amount.
            amount = data.RewardEntries[i].Amount;
            item = data.RewardEntries[i].ItemRewarded;

            if (item.Poster != null)
            {
                amount = item.Poster.DupeValue;
                item = PosterToShardRewardItem(item.Poster);
            }

            template = ShardsGrid.InstantiateAsChild(UIPrefabs.GetPrefab("all_item_tile")).GetComponent<ItemTileScript>();
            template.Populate(item, ItemNumberOrientation.Below, amount);
        }

        // Display no that are left till the end in one tile with summed amount
        var leftOver = Mathf.Max(0, data.RewardEntries.Count - i);
        if (leftOver > 0 && template != null)
        {
            // Remaining Rewards
            for (; i < data.RewardEntries.Count; i++)
            {
                // Posters add DupeValue and other rewards add Amount, on top of the last drawn
                // tile's own amount.
                amount += data.RewardEntries[i].ItemRewarded.Poster == null ?
                    data.RewardEntries[i].Amount :
                    data.RewardEntries[i].ItemRewarded.Poster.DupeValue;
            }

            template.Populate(item, ItemNumberOrientation.Below, amount, null, leftOver);
        }
    }

    InventoryItem PosterToShardRewardItem(PosterData poster)
    {
        CurrencyData shardData = DataManagerCore<CurrencyDataManager, CurrencyData>.Instance.GetData(poster.ConvertToShardId);
        return new InventoryItem(shardData);
    }

    public void OnClickActivate()
    {
        if (data.Mode == ActivatePromoteController.Mode.Activate
            || data.Mode == ActivatePromoteController.Mode.PosterActivate)
        {
            ActivatePromoteController.Show(data.Mode.Value, data.WrestlerId);
        }
    }

    public void OnClickPromote()
    {
        if (data.Mode == ActivatePromoteController.Mode.Promote)
        {
            WrestlerItem wrestler = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestler(data.WrestlerId);
            // A wrestler placed on a fight card cannot be promoted; a warning popup is shown
            // instead.
            if (wrestler != null && wrestler.InFightCard)
            {
                Singleton<SimplePopupController>.Instance.ShowMessage(LORNETIALocalization.Get("!!WARNINGMESSAGE_CHARACTERLOCKED_FIGHTCARD"), LORNETIALocalization.Get("!!WARNINGMESSAGE_CHARACTERLOCKED_FIGHTCARD_DESC"));
                return;
            }
            ActivatePromoteController.Show(data.Mode.Value, data.WrestlerId);
        }
    }
}
