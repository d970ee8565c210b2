/*
 * Singleton that holds the client's purchasable grab bags and an index of token bags by token
 * currency ID. Start waits until both grab bag data managers are loaded, then hooks two
 * ICMultiplayer events and sets isInit; public requests made earlier wait in a coroutine behind a
 * wait indicator. Listing requests also wait while multiplayer is blocked, then send a server op
 * whose response rebuilds both dictionaries through OnRequestBagsComplete, filtered by the last
 * requested filter and the unlocked menus. Buy-open requests send their op directly, and the open
 * response lowers stock through UpdateGrabBag, removing sold-out bags. Local helpers pick
 * time-valid bags from the database without the server.
 */
using MisaFen;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GrabBagManager : Singleton<GrabBagManager>
{
    /// <summary>
    /// Set only at the end of Start, after both data managers load and the event handlers are
    /// attached.
    /// </summary>
    public bool isInit
    {
        get; private set;
    }

    [NonSerialized]
    public bool grabBagRequestsEnabled;

    /// <summary>
    /// Combinable bits: Currency admits non-token bags and Token admits token bags in
    /// OnRequestBagsComplete.
    /// </summary>
    [Flags]
    public enum RequestBagsFilter
    {
        None = 0,
        Currency = 1 << 0,
        Token = 1 << 1
    };


    /// <summary>
    /// Keyed by bag data ID, cleared and rebuilt on every listing response and trimmed when a bag's
    /// stock runs out.
    /// </summary>
    public Dictionary<string, GrabBag> purchaseableGrabBags = new Dictionary<string, GrabBag>();
    /// <summary>
    /// Keyed by the token currency ID, listing each registered bag that uses that token.
    /// </summary>
    public Dictionary<string, List<GrabBag>> tokenGrabBags = new Dictionary<string, List<GrabBag>>();

    /// <summary>
    /// Stores the last requested filter because the listing response handler receives only the bag
    /// list.
    /// </summary>
    RequestBagsFilter mCurFilter = RequestBagsFilter.Currency | RequestBagsFilter.Token;

    protected override void Awake()
    {
        base.Awake();
        grabBagRequestsEnabled = true;
    }

    /// <summary>
    /// Polls once per frame; the event handlers are attached only after both databases are loaded,
    /// since the handlers read them.
    /// </summary>
    IEnumerator Start()
    {
        while (DataManagerCore<GrabBagDataManager, GrabBagData>.Instance.IsLoaded == false || DataManagerCore<GrabBagPoolDataManager, GrabBagPoolData>.Instance.IsLoaded == false)
        {
            yield return null;
        }

        ICMultiplayer.Instance.onProcessGrabBagPurchasable += OnRequestBagsComplete;
        ICMultiplayer.Instance.onProcessGrabBagOpen += OnRequestBagOpenComplete;

        isInit = true;
    }

    protected override void OnDestroy()
    {
        // Skips unsubscribing when no ICMultiplayer instance exists.
        if (ICMultiplayer.HasInstance)
        {
            ICMultiplayer.Instance.onProcessGrabBagPurchasable -= OnRequestBagsComplete;
            ICMultiplayer.Instance.onProcessGrabBagOpen -= OnRequestBagOpenComplete;
        }
        base.OnDestroy();
    }

    public void RequestPurchasableBags(RequestBagsFilter filter, Action<bool> onComplete, bool isStore = false)
    {
        if (grabBagRequestsEnabled == false)
        {
            if (onComplete != null)
            {
                onComplete(false);
            }
            return;
        }

        if (isInit == false)
        {
            StartCoroutine(DoPurchasableBags(filter, onComplete, isStore));
        }
        else 
        {
            _RequestPurchasableBags(filter, onComplete, isStore);
        }
    }

    public void RequestGrabBagBuyOpen(string bagID, int count, bool isBuy, Action<bool> onComplete, bool isCashContract = false)
    {
        if (grabBagRequestsEnabled == false)
        {
            if (onComplete != null)
            {
                onComplete(false);
            }
            return;
        }

        if (isInit == false)
        {
            StartCoroutine(DoRequestGrabBagBuyOpen(bagID, count, isBuy, onComplete, isCashContract));
        }
        else
        {
            _RequestGrabBagBuyOpen(bagID, count, isBuy, onComplete, isCashContract);
        }
    }

    /// <summary>
    /// Fills the purchasable dictionary from the local database without contacting the server; the
    /// token index stays empty.
    /// </summary>
    public void InitiateTest()
    {
        purchaseableGrabBags.Clear();
        tokenGrabBags.Clear();

        List<GrabBagData> toShow = GetCurrentGrabBagsLocal();

        foreach (var test in toShow)
        {
            GrabBag bag = new GrabBag(null, false);
            // The stock passed is the bag's StockLimit.
            bag.Populate(test.ID, test, test.StockLimit);
            // Dictionary.Add throws if two database entries share an ID.
            purchaseableGrabBags.Add(bag.Data.ID, bag);
        }
    }

    /// <summary>
    /// Applies a stock change locally, with the same removal rule as a server open response.
    /// </summary>
    public void PurchaseGrabBagLocal(string bagID, int stockRemaining)
    {
        UpdateGrabBag(bagID, stockRemaining);
    }

    IEnumerator DoPurchasableBags(RequestBagsFilter filter, Action<bool> onComplete, bool isStore)
    {
        ICWaitIndicator.Instance.Show();

        // Block until both managers are initialized
        while (isInit == false)
        {
            yield return null;
        }

        ICWaitIndicator.Instance.Hide();

        _RequestPurchasableBags(filter, onComplete, isStore);

    }

    void _RequestPurchasableBags(RequestBagsFilter filter, Action<bool> onComplete, bool isStore)
    {
        // Recorded here as well as in the core call so a response arriving while this request
        // waits is already filtered by it.
        mCurFilter = filter;
        if (ICMultiplayer.Instance.IsBlocked())
        {
            StartCoroutine(RequestPurchasableBagsCoRoutine(filter, onComplete, isStore));
        }
        else
        {
            _RequestPurchasableBagsCore(filter, onComplete, isStore);
        }
    }

    IEnumerator RequestPurchasableBagsCoRoutine(RequestBagsFilter filter, Action<bool> onComplete, bool isStore)
    {
        while (ICMultiplayer.Instance.IsBlocked())
        {
            yield return null;
        }
        _RequestPurchasableBagsCore(filter, onComplete, isStore);
    }

    void _RequestPurchasableBagsCore(RequestBagsFilter filter, Action<bool> onComplete, bool isStore)
    {
        mCurFilter = filter;
        // The token flag is true only for exactly Token; a combined Token and Currency filter
        // sends false.
        TFServerOp op = Multiplayer.Multiplayer.GrabBagPurchasable(SessionManager.Instance.theSession, filter == RequestBagsFilter.Token, isStore, null);
        ICMultiplayer.Instance.BlockTillMessage(6505, messType =>
        {
            ICMessageResponse resp = ICMultiplayer.Instance.GetMessageResponse(messType);
            // Listing succeeds only on error code 0.
            bool success = (resp != null && resp.errorCode == 0);
            if (onComplete != null)
            {
                onComplete(success);
            }
            return true;
        }, op);
        op.Execute();
    }

    IEnumerator DoRequestGrabBagBuyOpen(string bagID, int count, bool isBuy, Action<bool> onComplete, bool isCashContract)
    {
        ICWaitIndicator.Instance.Show();

        // Block until both managers are initialized
        while (isInit == false)
        {
            yield return null;
        }

        ICWaitIndicator.Instance.Hide();
        _RequestGrabBagBuyOpen(bagID, count, isBuy, onComplete, isCashContract);
    }

    void _RequestGrabBagBuyOpen(string bagID, int count, bool isBuy, Action<bool> onComplete, bool isCashContract)
    {
        GrabBag grabBag = null;
        // Cash contracts build a new bag from database data, so they need not be in the
        // purchasable list; other bags must already be listed.
        if (isCashContract)
        {
            GrabBagData data = DataManagerCore<GrabBagDataManager, GrabBagData>.Instance.GetData(bagID, true);
            if (data != null)
            {
                grabBag = new GrabBag(data, true);
            }            
        }
        else 
        {
            purchaseableGrabBags.TryGetValue(bagID, out grabBag);
        }

        if(grabBag != null)
        {
            // Unlike listing, this path does not wait for multiplayer to stop being blocked.
            TFServerOp op = Multiplayer.Multiplayer.GrabBagOpen(SessionManager.Instance.theSession, bagID, grabBag.useToken, count, isBuy, null);
            ICMultiplayer.Instance.BlockTillMessage(6500, messType =>
            {
                ICMessageResponse resp = ICMultiplayer.Instance.GetMessageResponse(messType);
                // Open requests succeed on an error code of OK or above, as ProcessGrabBagOpen reads
                // the answer.
                bool success = (resp != null && resp.errorCode >= 0);
                if (onComplete != null)
                {
                    onComplete(success);
                }
                return true;
            }, op);
            op.Execute();
        }
        else if (onComplete != null)
        {
            onComplete(false);
        }
    }

    public List<GrabBagData> GetCurrentGrabBagsLocal()
    {
        // Match each time range
        List<GrabBagData> output = new List<GrabBagData>();
        // Times are compared in minutes against server time; a missing start or end counts as 0,
        // so it never excludes the bag.
        DateTime curTime = TFUtils.ServerTimeUtc;
        foreach (var data in DataManagerCore<GrabBagDataManager, GrabBagData>.Instance.GetDatabase())
        {
            float aTimeRemaining = (data.StartTime != null ? (float)(data.StartTime.Value - curTime).TotalMinutes : 0);
            float bTimeRemaining = (data.EndTime != null ? (float)(data.EndTime.Value - curTime).TotalMinutes : 0);

            // Alway add items that were defined as perpetual
            if (data.StartTime == data.EndTime && data.StartTime == System.DateTime.MinValue)
            {
                if (data.ShowInStore)
                {
                    output.Add(data);
                }
            }
            // Add items created within the time frame
            else if (aTimeRemaining <= 0 && bTimeRemaining >= 0 && data.ShowInStore)
            {
                output.Add(data);
            }
        }

        return output;
    }

    /// <summary>
    /// Returns the first database entry that is time-valid, uses the given token currency ID and
    /// has a ShowInStore value equal to the one passed.
    /// </summary>
    public GrabBagData GetFirstGrabBagInfoByTokenID(string _token_id, bool? showInStore = null)
    {
        // Match each time range
        DateTime curTime = TFUtils.ServerTimeUtc;
        foreach (var data in DataManagerCore<GrabBagDataManager, GrabBagData>.Instance.GetDatabase())
        {
            float aTimeRemaining = (data.StartTime != null ? (float)(data.StartTime.Value - curTime).TotalMinutes : 0);
            float bTimeRemaining = (data.EndTime != null ? (float)(data.EndTime.Value - curTime).TotalMinutes : 0);

            bool isValidTime = false;
            if (data.StartTime == data.EndTime && data.StartTime == System.DateTime.MinValue)
            {
                isValidTime = true;
            }
            // Add items created within the time frame
            else if (aTimeRemaining <= 0 && bTimeRemaining >= 0)
            {
                isValidTime = true;
            }

            if (isValidTime && data.Curency != null && data.Curency.ID == _token_id)
            {
                if (showInStore != null && (data.ShowInStore == showInStore.Value && showInStore.HasValue))
                {
                    return data;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Requires the bag in both the database and the purchasable list; without a tile passed in,
    /// the parent's children are destroyed and the prefab instantiated to supply one, and the
    /// tile's object or null is returned.
    /// </summary>
    public GameObject AddGrabBagSellPanel(StoreTile.OnProcess _process, GameObject _parent, GameObject _prefab, string _id, StoreOfferTile _tile = null)
    {
        GameObject grabBagTile = null;
        // Get the grabbag
        GrabBagData data = DataManagerCore<GrabBagDataManager, GrabBagData>.Instance.GetData(_id, true);
        if (data != null && purchaseableGrabBags.ContainsKey(_id))
        {
            // Populate the data
            var grabBag = purchaseableGrabBags[_id];
            GrabBagInfo info = new GrabBagInfo();
            info.SetAvailableGrabBag(grabBag);
            info.GeneratePool();

            StoreOfferTile storeTile = _tile;
            if (storeTile == null)
            {
                _parent.transform.DestroyAllChildren();
                grabBagTile = _parent.transform.InstantiateAsChild(_prefab);
                storeTile = _parent.GetComponentInChildren<StoreOfferTile>();
            }
            if (storeTile != null)
            {
                storeTile.SetupGrabBag(_process, 0, info);
                storeTile.LimitCountText.gameObject.SetActive(false);
                grabBagTile = storeTile.gameObject;
            }
            _parent.SetActive(true);
        }
        return grabBagTile;
    }

    /// <summary>
    /// Unknown IDs are ignored; a bag whose stock is used up is removed from the purchasable list.
    /// </summary>
    void UpdateGrabBag(string bagID, int stockRemaining)
    {
        if (purchaseableGrabBags.ContainsKey(bagID))
        {
            purchaseableGrabBags[bagID].SetStock(stockRemaining);
            if (!purchaseableGrabBags[bagID].HasAvailableStock())
            {
                purchaseableGrabBags.Remove(bagID);
            }
        }
    }

    void OnRequestBagsComplete(List<GrabBagPurchasableData> bags)
    {
        // Flush out the save values
        purchaseableGrabBags.Clear();
        tokenGrabBags.Clear();

        if (mCurFilter == RequestBagsFilter.None)
        {
            return;
        }

        // Menu unlock state decides which single-reward bags are hidden below.
        bool showConsumable = BottomMenuController.Instance.IsMenuUnlocked(MenuType.Consumables);
        bool showWeapons = BottomMenuController.Instance.IsMenuUnlocked(MenuType.Roster_Weapons);
        bool showMoves = BottomMenuController.Instance.IsMenuUnlocked(MenuType.Moves);
        bool showGear = BottomMenuController.Instance.IsMenuUnlocked(MenuType.Gear);

        // Determine which grab bags should be filtered and their corresponding GrabBag object
        List<GrabBagPurchasableData> sorted = bags;
        foreach (var bag in sorted)
        {
            // Make sure we check for valid grabs types
            if (bag.isToken)
            {
                if ((mCurFilter & RequestBagsFilter.Token) == 0)
                {
                    continue;
                }
            }
            else if ((mCurFilter & RequestBagsFilter.Currency) == 0 ||
                ((bag.remainingStock <= 0) && (bag.stockLimit.HasValue == false || bag.stockLimit.Value > 0)))
            {
                continue;
            }

            // Construct and filter by type inside
            GrabBag purchaseableBag = new GrabBag(null, false);
            purchaseableBag.Populate(bag);
            // Bags whose data could not be resolved by Populate are skipped.
            if (purchaseableBag.Data == null)
            {
                continue;
            }

            var rewardTypes = GrabBagInfo.GetRewardTypes(purchaseableBag.Data);

            // Menu gating applies only to bags with exactly one reward type; mixed bags are always
            // kept.
            if (rewardTypes.Count == 1)
            {
                if (!showConsumable && rewardTypes[0].Item2 == CurrencyCategoryEnum.Consumable)
                {
                    continue;
                }
                if (!showWeapons && rewardTypes[0].Item1 == InventoryItemType.Weapon)
                {
                    continue;
                }
                if (!showMoves && rewardTypes[0].Item2 == CurrencyCategoryEnum.AbilityToken)
                {
                    continue;
                }
                if (!showGear && rewardTypes[0].Item2 == CurrencyCategoryEnum.Gear)
                {
                    continue;
                }
            }



            // Register the grab bag
            purchaseableGrabBags.Add(purchaseableBag.Data.ID, purchaseableBag);

            // For token bags, add them to the respective token map
            if (purchaseableBag.useToken && purchaseableBag.Data != null && purchaseableBag.Data.Curency != null)
            {
                List<GrabBag> tokenGrabBagList;
                if (!tokenGrabBags.TryGetValue(purchaseableBag.Data.Curency.ID, out tokenGrabBagList))
                {
                    tokenGrabBagList = new List<GrabBag>();
                    tokenGrabBags.Add(purchaseableBag.Data.Curency.ID, tokenGrabBagList);
                }
                tokenGrabBagList.Add(purchaseableBag);
            }
        }

		// Runs after the rebuild so the store badge reflects the new list.
		OffersDataManager.Instance.UpdateStoreBadgeCount();
    }

	void OnRequestBagOpenComplete(List<GrabBagOpenData> bagItems, WPAnalyticsTransaction transaction)
	{
        // Only the first entry's bag ID and remaining stock are applied.
        if (bagItems.Count > 0)
        {
            string bag_id = bagItems[0].bagID;
            int stockRemaining = bagItems[0].remainingStock;
            UpdateGrabBag(bag_id, stockRemaining);
        }
	}
}
