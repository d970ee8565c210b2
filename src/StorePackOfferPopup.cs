/*
 * Shows a popup that offers the single cash pack best covering a stated currency shortfall, runs
 * its purchase, and then performs the caller's action. ShowCashPackOffer packs the texts,
 * callbacks and analytics context into a ScreenInfo and queues this screen. PushRoutine reads that
 * info and, for the Cash type, subscribes to the IAP manager and requests product data.
 * OnCashGetProductDataCallback chooses a pack and builds a hidden tile that OnGetMoreClick
 * forwards clicks to. When a reward callback arrives, DoCashComplete waits for the
 * verify-and-award event before closing and calling the action once; PopRoutine removes the
 * subscriptions and runs the close action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using MisaFen;
using DG.Tweening;
using TMPro;

/// <summary>
/// Generic offer popup.
/// </summary>
public class StorePackOfferPopup : PopupContentScreen {
    /// <summary>
    /// Name of the screen prefab that ShowCashPackOffer queues on the UIManager.
    /// </summary>
    public const string prefabName = "frontEnd_store_pack_popup";

    /// <summary>
    /// Keys for the ScreenInfo entries written by ShowCashPackOffer and read back in PushRoutine;
    /// both sides must use the same strings.
    /// </summary>
    public const string infType = "type";
    public const string infAmountReq = "amountReq";
    public const string infTitleText = "title";
    public const string infDetailText = "detail";
    public const string infAction = "action";
    public const string infCloseAction = "closeAction";
    public const string infContext = "context";
    
    /// <summary>
    /// Only cashTilePrefab is instantiated in this class; it becomes the purchase target for
    /// OnGetMoreClick.
    /// </summary>
    public GameObject cashTilePrefab, goldTilePrefab;

    /// <summary>
    /// Only Cash has setup work in InitCurType and DeinitCurType; Gold and Invalid do nothing
    /// there.
    /// </summary>
    public enum Type {
        Invalid,
        Cash,
        Gold
    }

    /// <summary>
    /// Parent for the generated cash tile; its existing children are destroyed before each new tile
    /// is created.
    /// </summary>
    public GameObject tileRoot;
    public LORNETIATextMeshProUGUI titleLabel;
    public LORNETIATextMeshProUGUI descLabel;
    public Button getMoreButton;
    /// <summary>
    /// busyRoot and busyTween are shown while product data is requested; see SetBusy.
    /// </summary>
    public GameObject busyRoot;
    public UITweenController busyTween;
    

    /// <summary>
    /// Starts hidden in PushRoutine and is shown only once a suitable pack has been found.
    /// </summary>
    [Header("Cash Group")]
    public GameObject cashGroupObject;
    public Image CashImage;
    public LORNETIATextMeshProUGUI CashAmount;
    public UIButtonArtSpawner buyButtonArt;
    public LORNETIATextMeshProUGUI BuyPrice;

    public UIButtonArtSpawner adsButtonArt;
    public LORNETIATextMeshProUGUI AdsButtonLabelText;
    public GameObject AdsButtonObject;

    // Members
    Type mCurType;
    /// <summary>
    /// Currency amount the chosen pack has to reach; ShowCashPackOffer fills it in.
    /// </summary>
    int mReqAmount;
    Action mAction;
    Action mCloseAction;
    /// <summary>
    /// Makes sure mAction runs at most once per purchase; OnProcessCashTile resets it when a new
    /// purchase starts.
    /// </summary>
    bool mActionIsCalled;
    WPAnalyticsManager.ProposalContext mActionContext;
    /// <summary>
    /// Set by the verify-and-award event; DoCashComplete will not close the popup until it is true.
    /// </summary>
    bool mIsVerifiedAndAwardedProduct;

    /// <summary>
    /// Tile and store data for the offered pack; both are null until product data arrives, and
    /// AnalyticsTrackProposal does nothing while either is null.
    /// </summary>
    StoreTile mStoreTile;
    StoreData mStoreData;

    /// <summary>
    /// The running DoCashComplete coroutine, kept so that a newer reward callback can stop it and
    /// start a fresh one.
    /// </summary>
    Coroutine mRout;

    /// <summary>
    /// Builds the localized title and detail and queues the popup; amountRequired and actionText
    /// fill the {0} and {1} placeholders of the detail string.
    /// </summary>
    public static void ShowCashPackOffer(int amountRequired, string actionText, Action action, WPAnalyticsManager.ProposalContext actionContext, Action closeAction = null) {
        string title = LORNETIALocalization.Get("!!GACHA_NOT_ENOUGH_CURRENCY");
        title = title.Replace("<currency>", LORNETIALocalization.Get("!!CURRENCY_HARD"));

        string detail = LORNETIALocalization.Get("!!CURRENCY_NEED_CASH_PROMPT");
        // If the localized text has placeholders string.Format cannot fill, it throws, and the
        // unformatted text is shown instead.
        try {
            detail = string.Format(detail, amountRequired, actionText);
        } catch (Exception) {
        }

        UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
        info.Add(infType, Type.Cash);
        info.Add(infAmountReq, amountRequired);
        info.Add(infTitleText, title);
        info.Add(infDetailText, detail);
        info.Add(infAction, action);
        info.Add(infCloseAction, closeAction);
        info.Add(infContext, actionContext);

        Singleton<UIManager>.Instance.QueuePush(prefabName, info);
    }

    /// <summary>
    /// Hides the busy overlay left over from any earlier use before base setup runs.
    /// </summary>
    public override void Setup() {
        if (busyRoot)
            busyRoot.SetActive(false);

        base.Setup();
    }

    /// <summary>
    /// Closing the popup is reported as a decline, but only when a tile and its data are still set;
    /// DoCashComplete clears them first so a finished purchase is not also reported as declined.
    /// </summary>
    public override void Back() {
        base.Back();
        AnalyticsTrackProposal(WPAnalyticsManager.ProposalActionType.decline, mStoreTile, mStoreData);
    }

    /// <summary>
    /// Reads the queued ScreenInfo; without info or a type entry the routine stops early and the
    /// screen shows no offer.
    /// </summary>
    public override IEnumerator PushRoutine(UIScreen.ScreenInfo info) {
        if (cashGroupObject)
            cashGroupObject.SetActive(false);


        if (info != null) {
            // Subscribes before the type check, and PopRoutine unsubscribes whether or not the
            // type was found.
            Singleton<ICMultiplayer>.Instance.onVerifyAndAwardPurchase += OnVerifyAndAwardPurchase;
            mReqAmount = info.TryGet<int>(infAmountReq);
            if (info.KeyExists(infType)) {
                mCurType = info.Get<Type>(infType);
                // Must run after mReqAmount is set, because the product-data callback compares
                // pack amounts against it.
                InitCurType();
            } else
                yield break;

            SetTitle(info.TryGet<string>(infTitleText), false);
            if (descLabel)
                descLabel.text = info.TryGet<string>(infDetailText);

            mAction = info.TryGet<Action>(infAction);
            mCloseAction = info.TryGet<Action>(infCloseAction);
            mActionContext = info.TryGet<WPAnalyticsManager.ProposalContext>(infContext);
        }
        else {
            yield break;
        }

        yield return null;
    }

    /// <summary>
    /// Removes every subscription made while the popup was shown and then runs the caller's close
    /// action, which happens on every pop, including after a successful purchase.
    /// </summary>
    public override IEnumerator PopRoutine() {
        if (Singleton<ICMultiplayer>.HasInstance)
            Singleton<ICMultiplayer>.Instance.onVerifyAndAwardPurchase -= OnVerifyAndAwardPurchase;

        DeinitCurType();

        if (mCloseAction != null)
            mCloseAction();

        yield return null;
    }

    /// <summary>
    /// Locks input, shows the busy overlay and disables the button while busy, and undoes all of
    /// these when not busy; each Lock is meant to be matched by an Unlock.
    /// </summary>
    void SetBusy(bool busy) {
        if (busy) {
            InputLock.Lock();
            if (busyRoot)
                busyRoot.SetActive(true);
            if (busyTween)
                busyTween.Play();
            if (getMoreButton)
                getMoreButton.interactable = false;
        }
        else {
            InputLock.Unlock();
            if (busyTween)
                busyTween.End();
            if (busyRoot)
                busyRoot.SetActive(false);
            if (getMoreButton)
                getMoreButton.interactable = true;
        }
    }

    /// <summary>
    /// Gets the manager without creating one, so there is nothing to remove when it does not exist
    /// yet.
    /// </summary>
    void RemoveIapListeners() {
        WPIAPManager mgr = LORNETIASingleton<WPIAPManager>.GetInstance(false, null, true);
        if (mgr) {
            mgr.onReceivedProductData -= OnCashGetProductDataCallback;
            mgr.onCurrencyRewarded -= OnCashCurrencyRewardedCallback;
            mgr.onIncompletePurchasesCompleteCallback -= OnCashIncompletePurchasesCompleteCallback;
            mgr.onPurchaseRequestComplete -= OnCashPurchaseRequestComplete;
        }
    }

    void DeinitCurType() {
        switch (mCurType) {
            case Type.Cash:
                RemoveIapListeners();
                break;
            case Type.Gold:
                break;
        }
    }

    /// <summary>
    /// For Cash, requests store data for every product shown in the currency store that is not a
    /// conversion item; the result comes back in OnCashGetProductDataCallback.
    /// </summary>
    void InitCurType() {
        switch (mCurType) {
            case Type.Cash: {
                    // Removing first keeps the handlers from being attached twice when this runs
                    // again after a failed purchase.
                    RemoveIapListeners();

                    WPIAPManager.Init();
                    WPIAPManager mgr = LORNETIASingleton<WPIAPManager>.Instance;
                    mgr.onReceivedProductData += OnCashGetProductDataCallback;
                    mgr.onCurrencyRewarded += OnCashCurrencyRewardedCallback;
                    mgr.onIncompletePurchasesCompleteCallback += OnCashIncompletePurchasesCompleteCallback;
                    mgr.onPurchaseRequestComplete += OnCashPurchaseRequestComplete;

                    List<string> prodIds = new List<string>();
                    List<StoreData> storeData = DataManagerCore<StoreDataManager, StoreData>.Instance.GetDatabase();
                    for (int i = 0; i < storeData.Count; ++i) {
                        StoreData data = storeData[i];
                        if (data == null || !data.ShowInCurrencyStore || data.ConversionStoreItem) continue;
                        prodIds.Add(data.ProductID);
                    }
                    // The popup is marked busy only when the request is actually sent; the
                    // product-data callback clears the busy state.
                    if (mgr.GetAllProductData(prodIds)) {
                        SetBusy(true);
                    }
                }
                break;
            case Type.Gold:
                break;
        }
    }

    /// <summary>
    /// Marks the purchase as verified so DoCashComplete can continue, then reports a completed
    /// proposal, as an offer when one is given and otherwise as a cash pack looked up by the
    /// package ID.
    /// </summary>
    void OnVerifyAndAwardPurchase(string offerPackageID, OffersData offer, string analyticsTransactionId) {
        mIsVerifiedAndAwardedProduct = true;
        // analythics
        if (offer != null) {
            // An item index of -1 is reported when no tile has been built.
            int itemIndex = mStoreTile != null ? mStoreTile.itemIndex : -1;

            int offerInitialTime;
            int offerRemainTime;
            GetOfferTimes(out offerInitialTime, out offerRemainTime);

            WPAnalyticsManager.Instance.TrackProposal_Offer(offer, mActionContext, WPAnalyticsManager.ProposalActionType.complete,
                itemIndex, offer.StoreItemTagline, offer.StoreItemDescription, offerInitialTime, offerRemainTime, analyticsTransactionId);
        } else if (!string.IsNullOrEmpty(offerPackageID) && DataManagerCore<StoreDataManager, StoreData>.Instance.ContainsKey(offerPackageID)) {
            StoreData storeData = DataManagerCore<StoreDataManager, StoreData>.Instance.GetData(offerPackageID);
            if (storeData != null) {
                int itemIndex = mStoreTile != null ? mStoreTile.itemIndex : -1;
                WPAnalyticsManager.Instance.TrackProposal_Cash(storeData, mActionContext, WPAnalyticsManager.ProposalActionType.complete,
                    itemIndex, storeData.UpsellText, storeData.Description, null, analyticsTransactionId);
            }
        }
    }

    /// <summary>
    /// Starts the purchase through the hidden tile, whose callback is OnProcessCashTile, and
    /// reports an accept; without a tile the click does nothing.
    /// </summary>
    public void OnGetMoreClick() {
        if (mStoreTile) {
            mStoreTile.OnClick();
            AnalyticsTrackProposal(WPAnalyticsManager.ProposalActionType.accept, mStoreTile, mStoreData);
        }
    }

    /// <summary>
    /// Both times stay -1 unless the current tile is a StoreOfferTile.
    /// </summary>
    public void GetOfferTimes(out int timeInitial, out int timeRemaining) {
        timeInitial = -1;
        timeRemaining = -1;

        StoreOfferTile offerTile = mStoreTile as StoreOfferTile;
        if (offerTile) {
            OffersData.GetOfferTimes(offerTile.startDate, offerTile.endDate, out timeInitial, out timeRemaining);
        }
    }

    /// <summary>
    /// Stores the tile and its data as the current offer and gives the tile the tint at index 1.
    /// </summary>
    void ApplyStoreTile(StoreTile newTile, StoreData storeData) {
        mStoreTile = newTile;
        mStoreData = storeData;
        mStoreTile.ApplyTint(1);
    }

    /// <summary>
    /// Chooses the pack whose amount is the smallest that still covers mReqAmount, looking only at
    /// packs active in the currency store right now. On a tie the first one in product order is
    /// kept. Example: with 120 required and packs of 100, 150 and 300, the 100 pack is skipped, 150
    /// is chosen, and 300 does not replace it because it is not smaller. If nothing qualifies, the
    /// cash group stays hidden and no tile is built.
    /// </summary>
    void OnCashGetProductDataCallback(List<KFFIAPProduct> productList, string error) {
        SetBusy(false);

        StoreDataManager storeDataMgr = DataManagerCore<StoreDataManager, StoreData>.Instance;

        List<StoreData> validStoreList = storeDataMgr.GetActiveDataForCurrencyStore(TFUtils.ServerTimeUtc);
        StoreData bestData = null;
        KFFIAPProduct bestProduct = null;
        int bestAmount = 0;
        int bestBonus = 0;

        int bestUsdPrice = 0;
        int bestReplacedUsdPrice = 0;
        string bestReplacedFormattedPrice = null;

        DateTime bestEndDateTime = new DateTime();

        for (int i = 0; i < productList.Count; ++i) {
            KFFIAPProduct item = productList[i];
            if (item == null) continue;

            StoreData data = storeDataMgr.GetDataByProductID(item.productId);
            if (data == null || !validStoreList.Contains(data)) continue;

            int bonus = 0;
            int amount = data.CurrencyCountTo;
            int replacedUsdPrice = 0;
            string replacedFormattedPrice = null;

            // When a pack replaces another package, the pack's own count becomes the bonus, and
            // the replaced package's count, USD price and store price text are used for comparison
            // and display.
            if (!string.IsNullOrEmpty(data.ReplacePackageID) && storeDataMgr.ContainsKey(data.ReplacePackageID)) {
                StoreData replacedItem = storeDataMgr.GetData(data.ReplacePackageID);
                if (replacedItem != null) {
                    bonus = amount;
                    amount = replacedItem.CurrencyCountTo;
                    replacedUsdPrice = replacedItem.PriceInUSD;
                    var corItem = productList.Find(p => p.productId == replacedItem.ProductID);
                    if (corItem != null)
                        replacedFormattedPrice = corItem.priceFormatted;
                }
            }
            if (mReqAmount <= amount) {
                if (bestData == null ||
                    amount < bestAmount && mReqAmount <= amount)
                {
                    bestData = data;
                    bestProduct = item;
                    bestAmount = amount;
                    bestBonus = bonus;
                    
                    bestReplacedUsdPrice = replacedUsdPrice;
                    bestReplacedFormattedPrice = replacedFormattedPrice;
                    bestUsdPrice = data.PriceInUSD;
                    bestEndDateTime = data.EndDate;
                }
            }
        }

        if (bestData != null) {
            if (cashGroupObject)
                cashGroupObject.SetActive(true);

            // Sale is flagged when the bonus is larger than the amount. Discount is flagged when
            // the replaced USD price is positive and above the pack's own price. CashSetup turns
            // off the discount flag whenever sale is set.
            CashSetup(0, bestData.ID, bestData.PackageImage, bestProduct.productId, bestProduct.title, bestProduct.priceFormatted,
                bestReplacedFormattedPrice, bestAmount, (bestBonus > bestAmount), (bestReplacedUsdPrice > 0 && bestReplacedUsdPrice > bestUsdPrice),
                bestBonus, bestEndDateTime, bestProduct, bestUsdPrice, bestReplacedUsdPrice);

            // The new tile carries the purchase callback and the analytics data, opening an "open"
            // proposal, but it is deactivated right away, so the visible controls are the cash
            // group filled in by CashSetup.
            if (tileRoot && cashTilePrefab) {
                tileRoot.transform.DestroyAllChildren();

                GameObject cashTileObj = tileRoot.InstantiateAsChild(cashTilePrefab);
                StoreCashTile cashTile = cashTileObj.GetComponent<StoreCashTile>();
                if (cashTile) {
                    cashTile.Setup(OnProcessCashTile, 0, bestData.ID, bestData.PackageImage, bestProduct.productId, bestProduct.title, bestProduct.priceFormatted,
                        bestReplacedFormattedPrice, bestAmount, false, (bestBonus > bestAmount), (bestReplacedUsdPrice > 0 && bestReplacedUsdPrice > bestUsdPrice), bestBonus, bestEndDateTime, bestProduct, bestUsdPrice, bestReplacedUsdPrice);

                    if (cashTile.upsellRoot)
                        cashTile.upsellRoot.SetActive(false);

                    ApplyStoreTile(cashTile, bestData);
                    AnalyticsTrackProposal(WPAnalyticsManager.ProposalActionType.open, cashTile, bestData);
                }
                cashTileObj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Calls mAction only on the first call since the last reset in OnProcessCashTile.
    /// </summary>
    void CallAction() {
        if (!mActionIsCalled) {
            mActionIsCalled = true;
            if (mAction != null)
                mAction();
        }

    }

    /// <summary>
    /// Waits every frame until the verify-and-award event has arrived, then clears the tile so Back
    /// reports no decline, closes the popup, and runs the action when asked to.
    /// </summary>
    IEnumerator DoCashComplete(bool performAction) {
        while(!mIsVerifiedAndAwardedProduct) {
            yield return null;
        }

        mStoreTile = null;
        mStoreData = null;
        Back();
        if (performAction)
            CallAction();
        mRout = null;
    }

    /// <summary>
    /// After a failed purchase the offer is hidden and product data is requested again, which can
    /// rebuild the offer.
    /// </summary>
    void OnCashPurchaseRequestComplete(KFFIAPManager.TransactionResultType result) {
        if (result == KFFIAPManager.TransactionResultType.Failure) {
            if (cashGroupObject)
                cashGroupObject.SetActive(false);

            InitCurType();
        }
    }

    /// <summary>
    /// A completed incomplete-purchase batch closes the popup, and the action runs only when it
    /// completed successfully.
    /// </summary>
    void OnCashIncompletePurchasesCompleteCallback(bool didCompleteSuccessfully) {
        if (mRout != null) StopCoroutine(mRout);
        mRout = StartCoroutine(DoCashComplete(didCompleteSuccessfully));
    }

    /// <summary>
    /// Each reward restarts the completion coroutine, so only one DoCashComplete is waiting at a
    /// time.
    /// </summary>
    void OnCashCurrencyRewardedCallback(bool isCurrentPurchase) {
        if (mRout != null) StopCoroutine(mRout);
        mRout = StartCoroutine(DoCashComplete(true));
    }

    /// <summary>
    /// Resets the per-purchase flags before starting the purchase, so an earlier verification
    /// cannot let DoCashComplete finish early.
    /// </summary>
    void OnProcessCashTile(StoreTile _tile) {
        mIsVerifiedAndAwardedProduct = false;
        mActionIsCalled = false;
        StoreCashTile tile = _tile as StoreCashTile;
        string productId = tile.productID;
        string packageId = tile.packageID;
        WPIAPManager.Instance.PurchaseProduct(productId, packageId, string.Empty);
    }

    /// <summary>
    /// Stores the chosen pack's price and sale details in the cash_ properties, fills the amount,
    /// price button and image, and starts the once-per-second refresh loop.
    /// </summary>
    void CashSetup(int itemindex, string packageid, string packageimage, string productid, string packagename, string formattedprice, string formattedreplacedprice, int currencycount, bool _sale, bool _discount, int salecount, DateTime saleenddate, KFFIAPProduct itemdata, int usd_price, int replaced_price) {
        cash_formattedPrice = formattedprice;
        cash_formattedReplacedPrice = formattedreplacedprice;
        cash_currencyCount = currencycount;
        cash_sale = _sale;
        // Sale takes priority over discount, so at most one of the two flags is set.
        cash_discount = _sale ? false : _discount;
        cash_saleCount = salecount;
        cash_saleEndDate = saleenddate;
        cash_itemData = itemdata;
        cash_mPriceInUSD = usd_price;
        cash_replacedPrice = replaced_price;

        if (CashAmount != null)
            CashAmount.text = LORNETIALocalization.GetFormattedNumber(currencycount);

        if (buyButtonArt != null) {
            buyButtonArt.UpdateButtonPriceIcon(null);
            buyButtonArt.UpdateButtonPriceText(cash_formattedPrice);
        }

        if (CashImage) {
            LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage(packageimage,
            CashImage, null, null, false, true, null, 0.25f, true);
        }

        // DoCashUpdate ends right away when neither sale nor discount is set.
        StartCoroutine(DoCashUpdate());
    }

    void CashUpdateSalePanel() {
        if (cash_sale) {
            int d, h, m, s;
            StoreMain.GetTimeLeft(cash_saleEndDate, out d, out h, out m, out s);
        }
    }

    /// <summary>
    /// While the discount is active the button shows the replaced package's price text; otherwise
    /// it shows the pack's own price.
    /// </summary>
    void CashUpdateDiscountPanel() {
        if (cash_discount) {
            int d, h, m, s;
            StoreMain.GetTimeLeft(cash_saleEndDate, out d, out h, out m, out s);

            if (buyButtonArt != null) {
                buyButtonArt.UpdateButtonPriceIcon(null);
                buyButtonArt.UpdateButtonPriceText(cash_formattedReplacedPrice);
            }
        } else {
            if (buyButtonArt != null) {
                buyButtonArt.UpdateButtonPriceIcon(null);
                buyButtonArt.UpdateButtonPriceText(cash_formattedPrice);
            }
        }
    }

    /// <summary>
    /// Once StoreMain.GetTimeLeft returns false for the end date, the sale flag is cleared, which
    /// can end the DoCashUpdate loop.
    /// </summary>
    void CashUpdateSaleStatus() {
        int d, h, m, s;
        if (cash_sale && StoreMain.GetTimeLeft(cash_saleEndDate, out d, out h, out m, out s) == false) {
            cash_sale = false;
            CashUpdateSalePanel();
        }
    }

    /// <summary>
    /// Clearing the discount flag here also switches the button back to the pack's own price
    /// through CashUpdateDiscountPanel.
    /// </summary>
    void CashUpdateDiscountStatus() {
        int d, h, m, s;
        if (cash_discount && StoreMain.GetTimeLeft(cash_saleEndDate, out d, out h, out m, out s) == false) {
            cash_discount = false;
            CashUpdateDiscountPanel();
        }
    }

    /// <summary>
    /// Runs every frame but refreshes at most once per second of real time, so time scale does not
    /// affect it; lastUpdate starting at -1 forces a refresh on the first frame. The loop ends once
    /// both the sale and discount flags are false.
    /// </summary>
    IEnumerator DoCashUpdate() {
        float lastUpdate = -1f;
        while (cash_sale || cash_discount) {
            if (lastUpdate < 0f || Time.realtimeSinceStartup - lastUpdate >= 1f) {
                lastUpdate = Time.realtimeSinceStartup;
                CashUpdateSalePanel();
                CashUpdateSaleStatus();
                CashUpdateDiscountPanel();
                CashUpdateDiscountStatus();
            }
            yield return null;
        }
    }
    #region info


    /// <summary>
    /// Data for the chosen pack written by CashSetup; DoCashUpdate and the panel methods read the
    /// sale, discount, end-date and price entries.
    /// </summary>
    public string cash_formattedPrice { get; set; }
    public int cash_currencyCount { get; set; }
    public bool cash_sale { get; set; }
    public bool cash_discount { get; set; }
    public int cash_saleCount { get; set; }
    public string cash_formattedReplacedPrice { get; set; }

    public DateTime cash_saleEndDate { get; set; }

    public KFFIAPProduct cash_itemData { get; set; }

    public int cash_mPriceInUSD { get; set; }
    public int cash_replacedPrice { get; set; }
    #endregion

    public void OnClickAdsButton() {
    }


    /// <summary>
    /// Sends a cash or offer proposal event for the given tile type; nothing is sent when the tile
    /// or its data is null or the tile is of another type.
    /// </summary>
    void AnalyticsTrackProposal(WPAnalyticsManager.ProposalActionType action, StoreTile storeTile, StoreData storeData) {
        if (storeTile == null || storeData == null) return;
        if (storeTile is StoreCashTile) {
            WPAnalyticsManager.Instance.TrackProposal_Cash(storeData, mActionContext, action, storeTile.itemIndex, storeData.UpsellText, storeData.Description, null, null);
        } else if (storeTile is StoreOfferTile) {
            StoreOfferTile offerTile = storeTile as StoreOfferTile;
            int offerInitialTime;
            int offerRemainTime;
            GetOfferTimes(out offerInitialTime, out offerRemainTime);
            WPAnalyticsManager.Instance.TrackProposal_Offer(offerTile.offersData, mActionContext, action,
                offerTile.itemIndex, offerTile.offersData.StoreItemTagline, offerTile.offersData.StoreItemDescription, offerInitialTime, offerRemainTime, null);
        }
    }
}
