/*
 * Shows the outcome of a gacha pull as a column of result tiles. PushRoutine reads the rewards
 * list and gacha name from the screen info, sets the title and pull count, and passes the rewards
 * to Populate. Populate groups the rewards by wrestler group id and builds one tile per group,
 * sorted by Mode. It then appends the ungrouped rewards in rows of at most MAX_NONJAEGER_REWARDS.
 * OnFocus redraws the kept tile scripts after a reservation, and the roster and loot buttons clear
 * the grid before leaving, unless DataRefreshDone is false.
 */
using System.Collections;
using System.Collections.Generic;

using MisaFen;

using TMPro;

using UnityEngine;

public class GachaResultController : PopupContentScreen
{
    /// <summary>
    /// Last list passed to Populate; grouping copies its entries into new per-group lists, so this
    /// list itself is not reordered.
    /// </summary>
    List<RewardEntry> mRewardEntries;

    #region SoS

    [Header("Gacha Result")]
    public GameObject TileGrid;
    public GameObject ChildRoot;
    public GameObject GachaContainerPrefab;
    /// <summary>
    /// Static, so one selection is shared by every instance; OnSoldOrRecruited writes the sold and
    /// recruited flags onto it and then clears it.
    /// </summary>
    public static GachaContainerTileScript SelectedTile;
    public LORNETIATextMeshProUGUI GachaBoxName;
    public LORNETIATextMeshProUGUI GachaCount;

    #endregion

    #region New Gacha Result

    [Header("New Gacha Result")]
    public GameObject Container;
    public GameObject GachaResultTilePrefab;
    /// <summary>
    /// One script per tile built by Populate, in display order; ClearGachaResult empties it
    /// together with the tile objects.
    /// </summary>
    List<GachaResultTileScript> tileScripts = new List<GachaResultTileScript>();
    /// <summary>
    /// While false, the roster and loot buttons return without acting; Populate and both update
    /// callbacks set it back to true.
    /// </summary>
    bool DataRefreshDone = true;

    WrestlerItem presentationReservedCharacter;

    #endregion

    /// <summary>
    /// Orders tiles PosterActivate (0), Activate (1), Promote (2), then any other or null Mode (3);
    /// tiles with the same Mode compare equal, and List.Sort does not keep their earlier order.
    /// </summary>
    private class GachaResultTileComparer : IComparer<GachaResultTileData>
    {
        private int GetOrder(ActivatePromoteController.Mode? mode)
        {
            if (mode == ActivatePromoteController.Mode.PosterActivate)
            {
                return 0;
            }
            else if (mode == ActivatePromoteController.Mode.Activate)
            {
                return 1;
            }
            else if (mode == ActivatePromoteController.Mode.Promote)
            {
                return 2;
            }

            return 3;
        }

        public int Compare(GachaResultTileData x, GachaResultTileData y)
        {
            return GetOrder(x.Mode).CompareTo(GetOrder(y.Mode));
        }
    }

    /// <summary>
    /// Sorts the ungrouped rewards by item type and then by item ID, so equal items sit next to
    /// each other before they are cut into rows.
    /// </summary>
    private class NonJaegerRewardComparer : IComparer<RewardEntry>
    {
        public int Compare(RewardEntry x, RewardEntry y)
        {
            var itemX = x.ItemRewarded;
            var itemY = y.ItemRewarded;

            if (itemX.ItemType == itemY.ItemType)
            {
                return itemX.GetItemID().CompareTo(itemY.GetItemID());
            }

            return itemX.ItemType.CompareTo(itemY.ItemType);
        }
    }

    /// <summary>
    /// A poster takes precedence over a currency; only character-shard currencies give their group
    /// id, and every other item yields null, which Populate files under the shared non-jaeger key.
    /// </summary>
    public static string TryGetGroupId(InventoryItem item)
    {
        return item.Poster != null ? item.Poster.WrestlerToRecruit.GroupID :
            (item.Currency != null && item.Currency.CurrencyCategory == CurrencyCategoryEnum.CharacterShard) ? item.Currency.CharacterShardGroupId : null;
    }

    #region SoS

    public override void Setup()
    {
        base.Setup();
    }

    #endregion

    public void ReserveCharacterActivation(WrestlerItem _c)
    {
        presentationReservedCharacter = _c;
    }

    #region SoS

    public override void OnFocus()
    {
        base.OnFocus();

        // if there is any wrestler reserved, activate it.
        if (presentationReservedCharacter != null)
        {
            // Each tile recomputes its data without re-adding this pull's shards and redraws its
            // bar, stars and buttons; the reservation is then dropped so later focus events skip
            // this.
            foreach (var tileScript in tileScripts)
            {
                tileScript.Refresh();
            }

            presentationReservedCharacter = null;
        }
    }

    /// <summary>
    /// The body runs as soon as PushRoutine is called, because it does not yield, and only then
    /// hands back the base routine; a null info leaves the name empty and the pull count at 0.
    /// </summary>
    public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
    {
        string mName = string.Empty;
        int numPulls = 0;
        if (info != null)
        {
            if (info.KeyExists("debugTest"))
            {
            }


            var pulledBoxes = info.TryGet<List<RewardEntry>>("rewards");

            if (pulledBoxes != null)
            {
                Populate(pulledBoxes);
                numPulls = pulledBoxes.Count;
            }

            mName = info.TryGet<string>("gachaName");

        }

        string loc = LORNETIALocalization.Get(mName);

        // Falls back to the generic gacha label when the name has no localization or localizes to
        // a single space.
        if (string.IsNullOrEmpty(loc) || loc == " ")
            loc = LORNETIALocalization.Get("!!BUTTON_GACHA");

        SetTitle(loc);

        // The pull count is the number of reward entries, e.g. 10 entries turn <val1> into 10.
        GachaCount.text = LORNETIALocalization.Get("!!GACHA_RESULTS_FROM_PULLS").Replace("<val1>", numPulls.ToString());

        return base.PushRoutine(info);
    }

    #endregion

    public void Populate(List<RewardEntry> entries)
    {
        DataRefreshDone = true;
        mRewardEntries = entries;

        // Old tiles are destroyed first so a repeated Populate does not stack new tiles under old
        // ones.
        ClearGachaResult();

        const string nonJaegerKey = "nonJaegerRewards";

        Dictionary<string, List<RewardEntry>> groups = new Dictionary<string, List<RewardEntry>>();

        foreach (RewardEntry entry in mRewardEntries)
        {
            var groupId = TryGetGroupId(entry.ItemRewarded);

            if (string.IsNullOrEmpty(groupId))
            {
                groupId = nonJaegerKey;
            }

            List<RewardEntry> group;

            if (groups.TryGetValue(groupId, out group))
            {
                group.Add(entry);
            }
            else
            {
                groups.Add(groupId, new List<RewardEntry> { entry });
            }
        }

        List<GachaResultTileData> tilesData = new List<GachaResultTileData>();
        List<GachaResultTileData> nonJaegerTilesData = new List<GachaResultTileData>();

        foreach (var keyValue in groups)
        {
            List<RewardEntry> rewards = keyValue.Value;

            if (keyValue.Key == nonJaegerKey)
            {
                rewards.Sort(new NonJaegerRewardComparer());

                // Example: 7 ungrouped rewards with a row size of 5 give rows = ceil(7 / 5) = 2;
                // row 0 takes indices 0 to 4, and row 1 takes min(5, 7 - 5) = 2 entries.
                var rows = Mathf.CeilToInt(rewards.Count / (float)GachaResultTileScript.MAX_NONJAEGER_REWARDS);

                for (var row = 0; row < rows; row++)
                {
                    int index = row * GachaResultTileScript.MAX_NONJAEGER_REWARDS;
                    int count = Mathf.Min(GachaResultTileScript.MAX_NONJAEGER_REWARDS, rewards.Count - index);

                    nonJaegerTilesData.Add(new GachaResultTileData(rewards.GetRange(index, count)));
                }
            }
            else
            {
                // A grouped tile keeps the group list itself, which the tile data then sorts in
                // place.
                tilesData.Add(new GachaResultTileData(rewards));
            }
        }

        // Grouped tiles are ordered by Mode, and the ungrouped rows go after them in item order.
        tilesData.Sort(new GachaResultTileComparer());
        tilesData.AddRange(nonJaegerTilesData);

        foreach (var data in tilesData)
        {
            var go = Container.InstantiateAsChild(GachaResultTilePrefab);

            go.SetActive(true);

            var tileScript = go.GetComponent<GachaResultTileScript>();
            tileScript.Populate(data);

            tileScripts.Add(tileScript);
        }
    }

    #region SoS

    /// <summary>
    /// Both outcomes end with DataRefreshDone set to true; success gets there through
    /// PosterUpdated.
    /// </summary>
    private void WrestlerUpdated(bool success, Dictionary<string, object> dict)
    {
        if (success == true)
            PosterUpdated(success, dict);
        else
            DataRefreshDone = true;
    }

    private void PosterUpdated(bool success, Dictionary<string, object> dict)
    {
        DataRefreshDone = true;
    }

    #endregion

    public void ClearGachaResult()
    {
        Container.transform.DestroyAllChildren();
        tileScripts.Clear();
    }

    #region SoS

    public void RefreshOverlayForAll()
    {
    }

    /// <summary>
    /// Does nothing without a selected tile; after the flags are set the selection is cleared, so a
    /// second call is a no-op.
    /// </summary>
    public void OnSoldOrRecruited(bool isSold = false, bool isReruited = false)
    {
        if (SelectedTile == null)
            return;
        SelectedTile.IsSold = isSold;
        SelectedTile.IsRecruited = isReruited;

        RefreshOverlayForAll();

        SelectedTile = null;
    }

    /// <summary>
    /// Resets the sequence controller's gacha mode to None and removes the tiles; both exit buttons
    /// call this before they navigate.
    /// </summary>
    public void MenuHideFunc()
    {
        Singleton<GachaSequenceController>.Instance.GachaMode = GachaModeEnum.None;
        ClearGachaResult();

    }

    public void OnClickRosterButton()
    {
        if (!DataRefreshDone)
        {
            return;
        }

        MenuHideFunc();
        Singleton<BottomMenuController>.Instance.OnClickButton(MenuType.Roster);
    }

    public void OnClickLootButton()
    {
        if (!DataRefreshDone)
        {
            return;
        }

        MenuHideFunc();
        CloseScreen();
    }

    #endregion
}
