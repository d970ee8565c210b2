/*
 * Coordinates in-app purchases on top of a Google Play store component added at Awake. Product
 * data is requested through GetAllProductData and merged into a price-sorted list when the store
 * calls back. A purchase starts in PurchaseProduct, and the store's result callback records
 * analytics, updates the player's spending totals and saves, raises reward events and clears the
 * busy flag. Pending purchases from earlier sessions are drained one at a time through
 * CheckIncompletePurchases and ProcessedIncompletePurchase. A counted input lock shows the wait
 * indicator while requests are in flight; it is released in the callbacks or when a request fails
 * to start.
 */
using MisaFen;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton component: Init creates the instance, and Awake wires the store callbacks before the
/// base singleton setup runs.
/// </summary>
public class WPIAPManager : LORNETIASingleton<WPIAPManager> {
    // IAP Manager handles communicating with the app stores for products, payment verification, and refunds.
    public KFFIAPManager manager;

    // Using time as an error prevention method in case the user is rapidly attempting to purchase the same product.
    // This was discovered to be a common issue when the user had IAP that was awaiting processed and they start
    // a new payment. They would quickly bring up a warning that they are attempting to buy an asset they already have.
    private float purchaseEndTime = -1f;
    /// <summary>
    /// Frame counterpart of purchaseEndTime. Both start at -1, meaning no purchase yet, and both
    /// are stamped when a purchase starts and again when it ends.
    /// </summary>
    private int purchaseEndFrameCount = -1;

    /// <summary>
    /// Counts outstanding lock requests so that nested show and hide calls on the wait indicator
    /// stay balanced.
    /// </summary>
    private int inputLockCount;

    public event Action<List<KFFIAPProduct>, string> onReceivedProductData;

    // Used by the Currency Store UI.
    public event Action<bool> onCurrencyRewarded;
    public event Action<KFFIAPManager.TransactionResultType> onPurchaseRequestComplete;

    /// <summary>
    /// Raised with true once all pending purchases have drained, and with false when processing
    /// fails or cannot continue.
    /// </summary>
    public event Action<bool> onIncompletePurchasesCompleteCallback;

    private List<KFFIAPProduct> m_productList = new List<KFFIAPProduct>();

    public bool isPurchasing { get; private set; }
    public bool isProcessingIncompletePurchases { get; private set; }
    public bool isGettingProductData { get; private set; }

    public static void Init() {
        LORNETIASingleton<WPIAPManager>.GetInstance(true, typeof(WPIAPManager), true);
    }

    /// <summary>
    /// Always attaches the Google Play store component and routes its four callbacks to this class
    /// before base.Awake runs.
    /// </summary>
    protected override void Awake() {
        manager = gameObject.AddComponent<WPIAPManagerAndroidGoogle>();
        manager.SetPurchaseProductUnverifiedCallback(PurchaseProductUnverifiedCallback);
        manager.SetPurchaseProductCallback(PurchaseProductCallback);
        manager.SetProductDataCallback(GetProductDataCallback);
        manager.SetIncompletePurchaseFinishedCallback(ProcessedIncompletePurchase);

        base.Awake();
    }

    void Start() {
    }

    /// <summary>
    /// Locking always increments the count and shows the indicator. Unlocking does nothing at zero,
    /// so an extra release cannot push the count negative.
    /// </summary>
    private void EnableInput(bool enable) {
        if (!enable) {
            ++inputLockCount;
            Singleton<ICWaitIndicator>.Instance.Show();
        } else {
            if (inputLockCount <= 0) return;
            --inputLockCount;
            Singleton<ICWaitIndicator>.Instance.Hide();
        }
    }

    /// <summary>
    /// Linear search by id; returns null for a product that has never been loaded.
    /// </summary>
    public KFFIAPProduct getProduct(string productId) {
        return m_productList.Find(p => p.productId == productId);
    }

    /// <summary>
    /// Returns the live list, which later loads modify in place.
    /// </summary>
    public List<KFFIAPProduct> getProductList() {
        return m_productList;
    }

    /// <summary>
    /// Returns false at once while another load is running, so overlapping requests are refused
    /// rather than queued. With no ids given, it collects each distinct product id from store
    /// entries that are shown in the currency store or referenced by an offer's hard currency
    /// package.
    /// </summary>
    public bool GetAllProductData(List<string> productIds = null, bool useLoadingVisual = true) {
        if (isGettingProductData)
            return false;
        isGettingProductData = true;

        if (productIds == null) {
            productIds = new List<string>();
            foreach (var store in StoreDataManager.Instance.GetDatabase()) {
                if (store == null || string.IsNullOrEmpty(store.ProductID) || productIds.Contains(store.ProductID))
                    continue;

                // Only show IAP's in the Currency Store or offers that are added via the Hard Currency Package entry in the offers table.
                if (store.ShowInCurrencyStore || OffersDataManager.Instance.GetDatabase().Exists(o => o.HardCurrencyPackageID == store.ID))
                    productIds.Add(store.ProductID);
            }
        }

        // Cleanup data
        foreach (var id in productIds) {
            // Entries for the requested ids are removed first, so a product the store does not
            // return again drops out of the list.
            m_productList.RemoveAll(p => p.productId == id);
        }

        if (useLoadingVisual)
            EnableInput(false);

        // If the store refuses the request, the lock and busy flag are undone here because the
        // request never started.
        if (manager.GetProductData(productIds.ToArray()))
            return true;
        else {
            EnableInput(true);
            isGettingProductData = false;
            return false;
        }
    }

    /// <summary>
    /// The price must be strictly greater than minPrice. For example, with 99, 199 and 499 in the
    /// matching currency and minPrice 99, the result is the 199 product. Returns null when nothing
    /// qualifies.
    /// </summary>
    public KFFIAPProduct GetLowestPriceProduct(int minPrice, string currencyCode) {
        KFFIAPProduct bestOption = null;
        foreach (var product in m_productList) {
            if (product.currencyCode == currencyCode && product.priceInCents > minPrice) {
                if (bestOption == null || product.priceInCents < bestOption.priceInCents) {
                    bestOption = product;
                }
            }
        }
        return bestOption;
    }


    /// <summary>
    /// Builds fake products from local store data after a two-second wait and feeds them through
    /// the normal callback. Ids with no local data are skipped.
    /// </summary>
    private IEnumerator DebugProductInfoLoad(List<string> productIds, bool useLoadingVisual = true) {
        if (useLoadingVisual)
            EnableInput(false);

        // simulate delay
        yield return new WaitForSeconds(2.0f);

        // Fill our list with test data
        var productList = new List<KFFIAPProduct>();
        for (var i = 0; i < productIds.Count; ++i) {
            var data = StoreDataManager.Instance.GetDataByProductID(productIds[i]);
            if (data == null)
                continue;

            // The display string is formatted from cents, so 499 becomes "$4.99". PriceInUSD is
            // passed for both numeric price arguments.
            KFFIAPProduct product = new KFFIAPProduct(
                "test",
                "test",
                data.ProductID,
                data.PriceInUSD,
                data.PriceInUSD,
                "$" + (data.PriceInUSD / 100f).ToString("F2"),
                "test"
                );
            productList.Add(product);
        }

        GetProductDataCallback(productList, null);
    }

    /// <summary>
    /// Replaces existing entries by id or appends new ones, then sorts ascending by priceInCents. A
    /// null list still clears the busy flag and raises onReceivedProductData with the error.
    /// </summary>
    private void GetProductDataCallback(List<KFFIAPProduct> productList, string err) {
        isGettingProductData = false;

        if (productList != null) {
            foreach (var product in productList) {
                if (product != null) {
                    var entry = m_productList.FindIndex(p => p.productId == product.productId);
                    if (entry >= 0)
                        m_productList[entry] = product;
                    else
                        m_productList.Add(product);
                }
            }

            m_productList.Sort((a, b) => a.priceInCents.CompareTo(b.priceInCents));
        }

        // If processing of incomplete purchases takes over, the lock stays held and
        // ProcessedIncompletePurchase releases it instead.
        if (!CheckIncompletePurchases())
            EnableInput(true);

        if (onReceivedProductData != null)
            onReceivedProductData(m_productList, err);
    }

    /// <summary>
    /// A product already in the list is returned synchronously. Otherwise a load starts and a
    /// coroutine polls until the product appears.
    /// </summary>
    public void GetProductInfoWithCallback(string _pid, Action<KFFIAPProduct> _callback = null) {
        var product = getProduct(_pid);

        // If this product has been loaded before, then callback immediately.
        if (product != null) {
            if (_callback != null)
                _callback(product);

            return;
        }

        // Otherwise, load up the product and call back later.
        var pidList = new List<string>();
        pidList.Add(_pid);
        GetAllProductData(pidList);
        StartCoroutine(GetProductInfoSequence(_pid, _callback));
    }

    /// <summary>
    /// Polls every 0.1 seconds with no limit, so the callback fires only once the product is in the
    /// list.
    /// </summary>
    private IEnumerator GetProductInfoSequence(string _pid, Action<KFFIAPProduct> _callback) {
        KFFIAPProduct ret = null;
        bool reloaded = false;

        while (ret == null) {
            if (!isGettingProductData) {
                ret = getProduct(_pid);
                // The first request may have been refused while another load was running, so
                // this product is requested again once that load has finished.
                if (ret == null && !reloaded)
                    reloaded = GetAllProductData(new List<string> { _pid });
            }
            yield return new WaitForSeconds(0.1f);
        }

        if (_callback != null)
            _callback(ret);
    }

    // Attempts to purchase a product and will provide all the applicable information to the purchase.
    // For example - additional information can be passed to help track unknown purchase transaction, but enough purchase
    // information can be detected with just the productID and packageID as well.
    public bool PurchaseProduct(string productID, string packageID, string offerID = "") {
        // Both ids are required; an empty productID or packageID returns false with no side
        // effects.
        if (String.IsNullOrEmpty(productID) || String.IsNullOrEmpty(packageID))
            return false;

        if (!isPurchasing) {
            // A new purchase needs more than 0.5 seconds of real time and more than 3 frames since
            // the last start or finish. For example, a tap 0.3 seconds after a finish returns
            // false without any message.
            if (purchaseEndTime < 0f || UnityEngine.Time.realtimeSinceStartup - purchaseEndTime > 0.5f)
            {
                if (purchaseEndFrameCount < 0 || UnityEngine.Time.frameCount - purchaseEndFrameCount > 3) {
                    // We need to turn back offer because this transaction use to verify do we get bonus.
                    if (!String.IsNullOrEmpty(offerID)) {
                        // The offer id takes precedence over the package id as the ongoing
                        // transaction subtype.
                        ICMultiplayer.OnGoingTransactionSubType = offerID;
                    } else {
                        ICMultiplayer.OnGoingTransactionSubType = packageID;
                    }

                    // Don't handle for Test Store
                    if (!manager.shouldUseTestStore()) {
                        string IAPType = GetIAPType(offerID, packageID);

                        // Pass PurchaseStart to Analytics
                        WPAnalyticsManager.Instance.TrackStartPurchase(productID, 1, IAPType, 0, null);
                        WPAnalyticsManager.Instance.TrackPurchaseNavActions(productID, packageID, offerID);
                    }

                    // Generate client transaction id for current purchasing, for generating one unique key for matching with server
                    string clientTransactionId = Guid.NewGuid().ToString();

                    KFFIAPProduct product = getProduct(productID);
                    // When the store accepts, the busy flag, timestamps and input lock are set,
                    // and resume analytics stay off until PurchaseProductCallback turns them back
                    // on.
                    if (manager.PurchaseProduct(productID, packageID, offerID, product, clientTransactionId)) {
                        SessionManager.useResumeAnalytics = false;
                        isPurchasing = true;
                        purchaseEndTime = UnityEngine.Time.realtimeSinceStartup;
                        purchaseEndFrameCount = UnityEngine.Time.frameCount;
                        EnableInput(false);
                        return true;
                    } else {
                        // When the store refuses and pending purchases exist, it starts draining
                        // them instead of showing the failure popup.
                        if (manager.IncompletePurchaseCount > 0) {
                            CheckIncompletePurchases();
                        } else {
                            Singleton<SimplePopupController>.Instance.ShowMessage(LORNETIALocalization.Get("!!PURCHASE_FAILURE_TITLE"), LORNETIALocalization.Get("!!PURCHASE_UNAVAILABLE"));
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Sends only a purchase_attempt verification event. The product name prefers the offer's store
    /// item name over the store entry's name.
    /// </summary>
    private void PurchaseProductUnverifiedCallback(KFFIAPManager.TransactionResultType resultType, string sPackageID, string sOfferID, string sProductID, string sTransactionID, string sAnalyticsTransactionId, bool clientPaymentAnalytics, string failReason, string sReceipt, string sSignature) {
        StoreData storeData = sPackageID == null ? null : StoreDataManager.Instance.GetData(sPackageID);
        OffersData offerData = sOfferID == null ? null : OffersDataManager.Instance.GetData(sOfferID);

        string offerId = offerData == null ? null : offerData.ID;
        string productName = offerData == null ? (storeData == null ? null : storeData.Name) : offerData.StoreItemName;

        WPAnalyticsManager.Instance.TrackPaymentVerification(WPAnalyticsManager.PaymentVerificationContext.purchase_attempt, true, sPackageID, sProductID, sTransactionID, sAnalyticsTransactionId, productName, offerId);
    }

    /// <summary>
    /// Finish tracking maps Succeeded to Success, InvalidReceipt to Reject and every other result
    /// to Failed. Failures, retries and communication errors show a popup, while Canceled stays
    /// silent.
    /// </summary>
    private void PurchaseProductCallback(KFFIAPManager.TransactionResultType resultType, string sPackageID, string sOfferID, string sProductID, string sTransactionID, string sAnalyticsTransactionId, bool clientPaymentAnalytics, string failReason, string sReceipt, string sSignature) {
        SessionManager.useResumeAnalytics = true;
        string errorReason = string.Empty;
        bool isCancel = false;
        bool success = false;

        StoreData storeData = string.IsNullOrEmpty(sPackageID) ? null : StoreDataManager.Instance.GetData(sPackageID);
        OffersData offerData = sOfferID == null ? null : OffersDataManager.Instance.GetData(sOfferID);

        // Do not track finish status for TestStore (fake Google IAP), and this will cause crashing in Adjust's InstallTracker#update.
        // Error message: ObjectNotFoundException: An object is expecting member __activityHandler of script to be non-null
        // Adjust had fix for this in SDK 4.12, but we're using SDK 4.13 for Google IAP v5 support.
        MisaFen.LORNETIAAnalyticsManager.FinishPurchaseResult finishStatus;

        if (!manager.shouldUseTestStore()) {
            // Track finish status
            finishStatus = resultType == KFFIAPManager.TransactionResultType.Succeeded ? MisaFen.LORNETIAAnalyticsManager.FinishPurchaseResult.Success
                : (resultType == KFFIAPManager.TransactionResultType.InvalidReceipt ? MisaFen.LORNETIAAnalyticsManager.FinishPurchaseResult.Reject
                    : MisaFen.LORNETIAAnalyticsManager.FinishPurchaseResult.Failed);
            FinishPurchase(finishStatus, sPackageID, sOfferID, sProductID, sReceipt, failReason);
        }

        switch (resultType) {
            case KFFIAPManager.TransactionResultType.Canceled:
                isCancel = true;
                break;
            case KFFIAPManager.TransactionResultType.Failure:
                Singleton<SimplePopupController>.Instance.ShowMessage(LORNETIALocalization.Get("!!PURCHASE_FAILURE_TITLE"), LORNETIALocalization.Get("!!PURCHASE_FAILURE_TRY_AGAIN"));
                LORNETIADebug.LogCriticalError("Purchase Failure - The purchase could not be completed at this time.  Please try again later.");

                errorReason = "Transaction failure";
                break;
            case KFFIAPManager.TransactionResultType.Succeeded:
                success = true;
                break;
            case KFFIAPManager.TransactionResultType.Retry:
                Singleton<SimplePopupController>.Instance.ShowMessage(LORNETIALocalization.Get("!!ERROR_RETRY_TITLE"), LORNETIALocalization.Get("!!PURCHASE_FAILURE_ITEMS_LATER"));
                LORNETIADebug.LogCriticalError("Please Retry - Your purchase could not be completed at this time. You will be awarded your items shortly.");
                break;
            case KFFIAPManager.TransactionResultType.InvalidReceipt:
                Singleton<SimplePopupController>.Instance.ShowMessage(LORNETIALocalization.Get("!!PURCHASE_FAILURE_TITLE"), LORNETIALocalization.Get("!!PURCHASE_FAILURE_TRY_AGAIN"));
                LORNETIADebug.LogCriticalError("Purchase Failure (Invalid receipt. Possible hack attempt?) - The purchase could not be completed at this time.  Please try again later.");

                errorReason = "Invalid receipt. Possible hack attempt?";
                break;
            case KFFIAPManager.TransactionResultType.CommsError:
                Singleton<SimplePopupController>.Instance.ShowMessage(LORNETIALocalization.Get("!!ERROR_SERVER_COMM_TITLE"), LORNETIALocalization.Get("!!PURCHASE_FAILURE_ITEMS_LATER"));
                LORNETIADebug.LogCriticalError("Server Communication Issue - Your purchase could not be completed at this time. You will be awarded your items shortly.");
                break;
        }

        string offerId = offerData == null ? null : offerData.ID;
        string productName = offerData == null ? (storeData == null ? null : storeData.Name) : offerData.StoreItemName;

        if (clientPaymentAnalytics) {
            // The amount is the store entry's PriceInUSD, or 0 when there is no entry.
            int purchasedHardCurrencyAmount = storeData == null ? 0 : storeData.PriceInUSD;

            WPAnalyticsManager.Instance.TrackPayment(success,
                purchasedHardCurrencyAmount,
                sPackageID,
                sProductID,
                errorReason,
                isCancel,
                sTransactionID,
                sAnalyticsTransactionId,
                productName,
                offerId,
                sReceipt,
                sSignature
            );
        }

        WPAnalyticsManager.Instance.TrackPaymentVerification(WPAnalyticsManager.PaymentVerificationContext.purchase_complete, success, sPackageID, sProductID, sTransactionID, sAnalyticsTransactionId, productName, offerId);

        if (success) {
            if (storeData != null) {
                WPAnalyticsManager.Instance.TrackLeanPlumLastPurchase(storeData.PriceInUSD);
            }
            // An offer purchase stamps the offer's last purchase time; a plain package purchase
            // feeds the player's purchase tracker instead.
            if (offerData == null) {
                PlayerInfoScript.Instance.SaveData.PlayerData.AccumulatePurchaseTracker(sPackageID);
            } else {
                offerData.SetLastPurchasedTime();
            }

            // Leanplum have track for some scenes start as InterstitialStore, InterstitialHighRank, InterstitialLowRank, InterstitialHighCoinOut,...
            WPAnalyticsManager.Instance.TrackLeanPlumPurchasedOffer(true);
        }

        if (success) {
            // Track available conditions we can use to segment
            WPAnalyticsManager.Instance.SetUserAttributeForLeanplum("lp.sku_id", sPackageID, true);

            // Update highest purchase
            WPPlayerData playerData = PlayerInfoScript.Instance.SaveData.PlayerData;
            // Highest and total purchase are kept in cents, while the attribute is sent in
            // dollars; for example, 999 is sent as 9.99.
            int purchasedHardCurrencyAmount = storeData == null ? 0 : storeData.PriceInUSD;
            if (purchasedHardCurrencyAmount > playerData.HighestPurchase) {
                const float C_InCash = 100f; // Dollars value is cents.
                WPAnalyticsManager.Instance.SetUserAttributeForLeanplum("lp.highest_purchase", purchasedHardCurrencyAmount / C_InCash, true);
                playerData.HighestPurchase = purchasedHardCurrencyAmount;
            }
            playerData.TotalPurchase += purchasedHardCurrencyAmount;

            // Update data if success; otherwise track-attribute could not be recognized on r/t-crash.
            PlayerInfoScript.Instance.SaveWP();

            WPAnalyticsManager.Instance.TriggerInterstitialForLeanPlum("trigger.interstitial_store", "param.sku_id", sPackageID);
        }

        if (success) {
            // Tells listeners whether a package id came with the purchase;
            // ProcessedIncompletePurchase always passes false.
            bool hardCurrencyPurchased = !String.IsNullOrEmpty(sPackageID);

            if (onCurrencyRewarded != null)
                onCurrencyRewarded(hardCurrencyPurchased);
        }

        // Runs for every result type, and the new timestamps restart the cooldown that
        // PurchaseProduct checks.
        isPurchasing = false;
        purchaseEndTime = UnityEngine.Time.realtimeSinceStartup;
        purchaseEndFrameCount = UnityEngine.Time.frameCount;
        EnableInput(true);

        if (onPurchaseRequestComplete != null)
            onPurchaseRequestComplete(resultType);
    }

    /// <summary>
    /// Returns true while processing is already running or when the store accepts a new processing
    /// request; in either case the caller should keep the input lock held.
    /// </summary>
    private bool CheckIncompletePurchases() {
        if (isProcessingIncompletePurchases) {
            return true;
        } else if (manager.ProcessIncompletePurchase()) {
            isProcessingIncompletePurchases = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Handles one pending purchase. After a success with none left, it releases the lock and
    /// reports true. With more left, it requests the next one; if that request is refused, it
    /// releases the lock and reports false.
    /// </summary>
    private void ProcessedIncompletePurchase(bool bWasProcessed, string sPackageID, string sOfferID, string sProductID, string sTransactionID, string failReason, string sReceipt) {
        isProcessingIncompletePurchases = false;

        // Don't handle for Test Store
        if (!manager.shouldUseTestStore()) {
            // Track finish status
            MisaFen.LORNETIAAnalyticsManager.FinishPurchaseResult finishStatus = bWasProcessed
                ? MisaFen.LORNETIAAnalyticsManager.FinishPurchaseResult.Success
                : failReason == "rejected"
                    ? MisaFen.LORNETIAAnalyticsManager.FinishPurchaseResult.Reject
                    : MisaFen.LORNETIAAnalyticsManager.FinishPurchaseResult.Failed;
            FinishPurchase(finishStatus, sPackageID, sOfferID, sProductID, sReceipt, failReason);
        }

        if (bWasProcessed) {
            if (onCurrencyRewarded != null)
                onCurrencyRewarded(false);

            int purchaseCount = manager.IncompletePurchaseCount;
            if (purchaseCount <= 0) {
                EnableInput(true);
                if (onIncompletePurchasesCompleteCallback != null)
                    onIncompletePurchasesCompleteCallback(true);
            } else if (!CheckIncompletePurchases()) {
                EnableInput(true);
                if (onIncompletePurchasesCompleteCallback != null)
                    onIncompletePurchasesCompleteCallback(false);
            }
        } else {
            EnableInput(true);

            if (onIncompletePurchasesCompleteCallback != null)
                onIncompletePurchasesCompleteCallback(false);
        }
    }

    /// <summary>
    /// Ignores both arguments and returns "Coins" for every purchase.
    /// </summary>
    private string GetIAPType(string offerID, string packageID) {
        return "Coins";
    }


    /// <summary>
    /// Busy while product data is loading or while the store reports its own work.
    /// </summary>
    public bool IsBusy() {
        return isGettingProductData || manager.IsBusy();
    }


    /// <summary>
    /// The IAP type is sent only for successes, and the fail reason only for non-successes.
    /// </summary>
    private void FinishPurchase(MisaFen.LORNETIAAnalyticsManager.FinishPurchaseResult resultType, string sPackageID, string sOfferID, string sProductID, string sTransactionID, string failReason) {
        if (resultType == MisaFen.LORNETIAAnalyticsManager.FinishPurchaseResult.Success) {
            string iapType = GetIAPType(sOfferID, sPackageID);
            WPAnalyticsManager.Instance.TrackFinishPurchase(resultType, sTransactionID, iapType, sProductID, null);
        } else {
            WPAnalyticsManager.Instance.TrackFinishPurchase(resultType, sTransactionID, null, sProductID, failReason);
        }
    }
}
