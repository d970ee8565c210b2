/*
 * Drives one store confirmation screen that shows one of three panels (an offer, a cash package or
 * a currency conversion) and reports the player's choice back to whoever opened it. The static
 * Show methods pack their arguments into a ScreenInfo under the info* keys and queue the prefab.
 * PushRoutine unpacks them, picks the offer or conversion path by mode, and fills the matching
 * panel before the base push runs. The populate paths store the callback, its parameter, the store
 * or offer data and the IAP product in fields. The click handlers, the per-frame offer timer and
 * the purchase-verification event later read those fields. Close handlers, paid cash and gold buys
 * and verified purchases all end in ProcessBack, which pops this screen only once it is on top
 * again.
 */
using MisaFen;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StoreConfirmModals : UIScreen {
	/// <summary>
	/// Lets the caller override the title, body and action of the hard-currency purchase prompt
	/// that OnClickGoldBuy shows when the player can't afford a conversion. Each ref argument
	/// arrives already filled with a default and is read back after the call, so the delegate may
	/// change any subset of them.
	/// </summary>
	public delegate void GetHCPurhcaseTexts(ref string title, ref string body, ref string action);

	public const string spriteCache = "storeConfirm";
    /// <summary>
    /// Prefab looked up through UIPrefabs by every static Show method to queue this screen.
    /// </summary>
    public const string prefabName = "frontEnd_store_detail";

    /// <summary>
    /// Keys for the ScreenInfo entries written by the static Show methods and read back in
    /// PushRoutine. A key that is absent leaves the matching local at its default there, so each
    /// Show method only writes what its path needs.
    /// </summary>
    public const string infoMode = "mode";
    public const string infoCallback = "callback";
    public const string infoCallbackParams = "callbackParams";
    public const string infoStoreData = "storeData";
    public const string infoToAmount = "toAmount";
    public const string infoOfferData = "offerData";
    public const string infoIAPProduct = "iapProduct";
    
    public const string infoTabType = "tabType";

    public const string infoMultiConvert = "multiConvert";

    public const string infoHCPurhcaseTexts = "HCPurhcaseTexts";

    /// <summary>
    /// SetTabVisibility turns this on whenever a panel is chosen, and HideDoneCallback turns it
    /// off.
    /// </summary>
    public GameObject ScreenMainRoot;
    public UITweenController ShowPanelTween;
    public UITweenController HidePanelTween;

    public UnityEngine.UI.ScrollRect OffersScrollRect;

    public Sprite hardCurrencySprite;
    public Sprite softCurrencySprite;

    [Header("Offers Modal")]
    public GameObject OffersModalObject;
	/// <summary>
	/// UpdateOfferTimerText does nothing at all when this is unassigned, not even the automatic
	/// close of an expired offer.
	/// </summary>
	public LORNETIATextMeshProUGUI OfferTimerText;
	public LORNETIATextMeshProUGUI OfferTitleText;
	public LORNETIATextMeshProUGUI OfferTaglineText;
	public LORNETIATextMeshProUGUI OfferDescriptionText;
	public LORNETIATextMeshProUGUI OfferFeatItem1Desc;
    public LORNETIATextMeshProUGUI OfferFeatItem2Desc;

    public UIButtonArtSpawner offerButtonArt;

    public LORNETIATextMeshProUGUI OfferLimitText;
    public UnityEngine.UI.Image OfferFeatItem1Image;
    public UnityEngine.UI.Image OfferFeatItem2Image;
    public LORNETIATextMeshProUGUI OfferFeatItem1Count;
    public LORNETIATextMeshProUGUI OfferFeatItem2Count;
	public UnityEngine.UI.GridLayoutGroup BonusItemGrid;
	public GameObject BonusItemPrefab;

	public GameObject includesBonusContent;
	public GameObject bonusItem1Root;
	public GameObject offerTimerRoot;

    //poster star
    public UnityEngine.UI.Image PosterStarImage;
    public UnityEngine.UI.GridLayoutGroup PosterStarGrid;

    public PopupFrameController popupFrameOffers;
    public GameObject frameRootOffers;
    public GameObject contentRootOffers;

    private bool offerFrameOn = false;
    /// <summary>
    /// Guards UpdateOfferTimerText so that an expired offer calls OnClickOffersClose once rather
    /// than every frame. SetupUI resets it for each newly shown offer.
    /// </summary>
    private bool offerExpiredClosed = false;

    [Header("Cash Modal")]
    public GameObject CashModalObject;
    public LORNETIATextMeshProUGUI CashTitleText;
    public LORNETIATextMeshProUGUI CashTaglineText;
    public LORNETIATextMeshProUGUI CashBodyText;
    public UIButtonArtSpawner cashButtonArt;
    public LORNETIATextMeshProUGUI CashBuyButtonText;

    public PopupFrameController popupFrameCash;
    public GameObject frameRootCash;
    public GameObject contentRootCash;

    private bool cashFrameOn = false;


    [Header("Gold Modal")]
    public GameObject GoldModalObject;

    public GameObject FindObject;
    public LORNETIATextMeshProUGUI GoldDescriptionText;
    public LORNETIATextMeshProUGUI val_GoldAmount;
    public UIButtonArtSpawner goldButtonArt;
    public Image GoldImage;
    public GameObject SinglePurchaseItemsGroup;
    public GameObject MultiPurchaseItemsGroup;
    /// <summary>
    /// Cloned once per conversion entry inside MultiPurchaseItemsGroup, then hidden so only the
    /// clones show.
    /// </summary>
    public StoreMultiConvertTile MultiPurchaseTileTemplate;

    public PopupFrameController popupFrameGold;
    public GameObject frameRootGold;
    public GameObject contentRootGold;

    private bool goldFrameOn = false;

    /// <summary>
    /// Holds up to two rewards for the featured slots of the offer panel. SetupUI fills it in order
    /// and OnTap reads it; an entry left null means a tap on that slot does nothing.
    /// </summary>
    private RewardEntry[] RewardsForFeaturedSlots;

    [NonSerialized]
    private StoreData _storeData = null;
    /// <summary>
    /// The tile the modal was opened from, when the callback parameter was one. Its itemIndex feeds
    /// every analytics event, and -1 is sent when it is null.
    /// </summary>
    public StoreTile currentStoreTile { get; private set; }
	private OffersData _offer_data = null;
	private int toAmount;
    private StoreMain.TabType currentTabType;

    public KFFIAPProduct iapProduct { get; private set; }
	
    public OffersData offersData { get { return _offer_data; } }
	public StoreData storeData { get { return _storeData; } }

    /// <summary>
    /// Set by PopulateMultiConvertConfirmModal. When it is non-null, OnClickGoldBuy takes the
    /// multi-item branch instead of the single-conversion one.
    /// </summary>
    public Dictionary<StoreData, int> multiConvertData { get; private set; }

    private bool shown;
    /// <summary>
    /// Panels in the order offers, cash, gold. SetTabVisibility indexes this array by the tab's
    /// integer value minus one, so this order has to line up with StoreMain.TabType.
    /// </summary>
    private GameObject[] modalRoots;
    /// <summary>
    /// Bonus and gift tiles spawned into BonusItemGrid. SetupUI destroys and clears them before
    /// building the next offer so tiles don't pile up across pushes.
    /// </summary>
    private List<GameObject> bonusTiles = new List<GameObject>();
    private List<GameObject> icons = new List<GameObject>();
    /// <summary>
    /// Called with true and callbackParam on a buy and with false on a close. It may be null, in
    /// which case the cash handlers send their own analytics instead.
    /// </summary>
    private System.Action<bool, object> callback;
    private object callbackParam;

    /// <summary>
    /// Taken from the opening StoreOfferTile in SetupUI, and null when the offer arrived without a
    /// tile.
    /// </summary>
    public DateTime? offerStartDate { get; private set; }
    public DateTime? offerEndDate { get; private set; }

    /// <summary>
    /// Set true by each populate path; this class never sets it back to false.
    /// </summary>
    public bool confirmModalOpen = false;
    /// <summary>
    /// Total source-currency cost of the pending conversion, summed over all entries in multi mode.
    /// OnClickGoldBuy compares it with the player's HardCurrency balance to decide between buying
    /// and prompting.
    /// </summary>
    private int convertHCCost = 0;
    private GetHCPurhcaseTexts getHCPurchaseTexts;
    /// <summary>
    /// Per-image Vector2 map shared by ref with StoreMain.SetSprite and StoreMain.LoadSpriteToImage
    /// for every image this screen fills.
    /// </summary>
    private Dictionary<UnityEngine.UI.Image, Vector2> originalImageSizes = new Dictionary<Image, Vector2>();

    /// <summary>
    /// Star images spawned by SetupPosterStars, so that the next call can destroy their objects
    /// before it makes a new set.
    /// </summary>
    private List<UnityEngine.UI.Image> posterStarImages = new List<Image>();

    /// <summary>
    /// Context attached to every proposal event this screen sends itself. The hard-currency prompts
    /// in OnClickGoldBuy are the exception and pass their own.
    /// </summary>
    private WPAnalyticsManager.ProposalContext analyticsProposalContext = new WPAnalyticsManager.ProposalContext(WPAnalyticsManager.ProposalLocationType.store, "store");
    /// <summary>
    /// Returned by GetAnalyticsProdID. PushRoutine sets it from store data and then from the IAP
    /// product, and SetupUI may overwrite it with the offer ID or a tile's package ID, so the last
    /// source written wins.
    /// </summary>
    private string prod_id = string.Empty;

    /// <summary>
    /// Caches the three panels in the fixed offers, cash, gold order that SetTabVisibility relies
    /// on.
    /// </summary>
    protected override void Awake() {
		base.Awake();

		modalRoots = new GameObject[] {
			OffersModalObject,
			CashModalObject,
			GoldModalObject
		};
	}

    /// <summary>
    /// Subscribes only while enabled, paired with the unsubscribe in OnDisable so the handler is
    /// never attached twice. If ICMultiplayer has no instance at enable time, no
    /// purchase-completion events reach this screen.
    /// </summary>
    private void OnEnable () {
        if (ICMultiplayer.HasInstance) {
            ICMultiplayer.Instance.onVerifyAndAwardPurchase += OnVerifyAndAwardPurchase;
        }
    }
    private void OnDisable () {
        if (ICMultiplayer.HasInstance) {
            ICMultiplayer.Instance.onVerifyAndAwardPurchase -= OnVerifyAndAwardPurchase;
        }
    }

    public override void Setup() {
    }

    public override string GetAnalyticsProdID() {
        return prod_id;
    }

    /// <summary>
    /// Unpacks whatever keys the Show method wrote, fills the matching panel, and only then hands
    /// back the base push routine, so content is ready before the screen appears. Missing keys keep
    /// the defaults set here: mode CONVERSION, tab None, toAmount 0 and null data.
    /// </summary>
    public override IEnumerator PushRoutine(UIScreen.ScreenInfo info) {
		StoreConfirmMode mode = StoreConfirmMode.CONVERSION;
		Action<bool, object> cb = null;
		KFFIAPProduct product = null;
        OffersData offerData = null;
		StoreData storeData = null;
		int toAmount = 0;
        Dictionary<StoreData, int> multiConvertData = null;
		object cbParam = null;
		
		StoreMain.TabType tabType = StoreMain.TabType.None;
		GetHCPurhcaseTexts getHCPurchaseTexts = null;
		if (info.KeyExists(infoMode))
			mode = info.TryGet<StoreConfirmMode>(infoMode);
		if (info.KeyExists(infoCallbackParams))
			cbParam = info.TryGet<object>(infoCallbackParams);
		if (info.KeyExists(infoCallback))
			cb = info.TryGet<Action<bool, object>>(infoCallback);
		// toAmount starts from the package's CurrencyCountTo and is replaced below if an explicit
		// infoToAmount entry exists. For example, a package converting to 500 that is shown with
		// toAmount 1200 uses 1200.
		if (info.KeyExists(infoStoreData)) {
			storeData = info.TryGet<StoreData>(infoStoreData);

			if (storeData != null) {
                prod_id = storeData.ID;
                toAmount = storeData.CurrencyCountTo;
            }
		}
		if (info.KeyExists(infoToAmount))
			toAmount = info.TryGet<int>(infoToAmount);

        if (info.KeyExists(infoMultiConvert))
            multiConvertData = info.TryGet<Dictionary<StoreData, int>>(infoMultiConvert);

        if (info.KeyExists(infoOfferData))
            offerData = info.TryGet<OffersData>(infoOfferData);

        // When both a store package and a product are given, the product's ID replaces the package
        // ID in prod_id.
        if (info.KeyExists(infoIAPProduct)) {
            product = info.TryGet<KFFIAPProduct>(infoIAPProduct);

			if (product != null) {
                prod_id = product.productId;
			}
		}
            
        if (info.KeyExists(infoTabType))
			tabType = info.TryGet<StoreMain.TabType>(infoTabType);
		if (info.KeyExists(infoHCPurhcaseTexts))
			getHCPurchaseTexts = info.TryGet<GetHCPurhcaseTexts>(infoHCPurhcaseTexts);

		// OFFER uses the OffersData overload when offer data was given, and otherwise treats the
		// callback parameter as the tile or data to show. CONVERSION uses the multi-item modal
		// when a dictionary was given and the single modal otherwise. Any other mode fills
		// nothing.
		switch (mode) {
			case StoreConfirmMode.OFFER:{
                if (offerData != null) {
                    this.Populate(tabType, cb, offerData, product);
                } else {
                    this.Populate(tabType, cb, cbParam, product);
                }

                break;
			}
			case StoreConfirmMode.CONVERSION: {
                if (multiConvertData != null) {
                    PopulateMultiConvertConfirmModal(cb, cbParam, multiConvertData, getHCPurchaseTexts, product);
                } else {
                    this.PopulateConversionItemConfirmModal(cb, cbParam, storeData, toAmount, getHCPurchaseTexts, product);
                }
				break;
			}
		}

        return base.PushRoutine(info);
    }


    public override IEnumerator PopRoutine() {

        return base.PopRoutine();
    }

    #region Offers Modal

    /// <summary>
    /// Offer entry point for a caller that holds a tile or other object rather than OffersData.
    /// That object becomes the callback parameter, and SetupUI works out from its runtime type
    /// which panel to fill.
    /// </summary>
    public static void Show(StoreMain.TabType tabType, Action<bool, object> cb, object cbParam, KFFIAPProduct iapproduct = null)
    {
        ScreenInfo info = new ScreenInfo();
		info.Add(infoMode, StoreConfirmMode.OFFER);
		info.Add(infoCallback, cb);
        info.Add(infoCallbackParams, cbParam);
		info.Add(infoIAPProduct, iapproduct);
		info.Add(infoTabType, tabType);

        UIManager.Instance.QueuePush(UIPrefabs.GetPrefab<UIScreen>(prefabName), info);
    }

    /// <summary>
    /// SetupUI decides between the offer, cash and gold panels from cbParam's runtime type. An
    /// object of none of those types leaves every panel unfilled, while confirmModalOpen is still
    /// set.
    /// </summary>
    public void Populate(StoreMain.TabType tabType, Action<bool, object> cb, object cbParam, KFFIAPProduct iapproduct = null) {
		this.callback = cb;
        this.callbackParam = cbParam;
        this.iapProduct = iapproduct;

		SetupUI(tabType, cbParam);
        this.confirmModalOpen = true;
	}
    /// <summary>
    /// Records the interaction with OffersDataManager, then makes the offer itself the callback
    /// parameter, so the buy and close callbacks receive the OffersData.
    /// </summary>
    public void Populate(StoreMain.TabType tabType, Action<bool, object> cb, OffersData _offer_data, KFFIAPProduct iapproduct = null) {
        if (_offer_data != null)
        {
			OffersDataManager.Instance.OfferInteracted(_offer_data);
        }
        this.callback = cb;
        this.callbackParam = _offer_data;
        this.iapProduct = iapproduct;

        SetupUI(tabType, _offer_data);
        this.confirmModalOpen = true;
    }

    //Set up for package offer with offerData param as cbParam parameter
    public static void Show(StoreMain.TabType tabType, System.Action<bool, object> cb, OffersData _offer_data, KFFIAPProduct iapproduct = null)
    {
        // Unlike the object overload, this writes no infoCallbackParams entry. PushRoutine routes
        // on infoOfferData instead and the offer becomes the callback parameter.
        ScreenInfo info = new ScreenInfo();
        info.Add(infoMode, StoreConfirmMode.OFFER);
        info.Add(infoCallback, cb);
        info.Add(infoOfferData, _offer_data);
        info.Add(infoIAPProduct, iapproduct);
        info.Add(infoTabType, tabType);

        UIManager.Instance.QueuePush(UIPrefabs.GetPrefab<UIScreen>(prefabName), info);
    }

    #endregion //Offers Modal

    #region Cash and Gold Modal

    /// <summary>
    /// toAmount is the quantity of target currency to buy. PushRoutine lets it override the
    /// package's own CurrencyCountTo, and the price is derived from it with GetFromAmount.
    /// </summary>
    public static void ShowSingleConvertConfirmModal(Action<bool, object> cb, object cbParam, StoreData _data, int toAmount, GetHCPurhcaseTexts getHCPurchaseTexts = null, KFFIAPProduct iapproduct = null) {
		ScreenInfo info = new ScreenInfo();
		info.Add(infoMode, StoreConfirmMode.CONVERSION);
		info.Add(infoCallback, cb);
        info.Add(infoCallbackParams, cbParam);
		info.Add(infoStoreData, _data);
		info.Add(infoToAmount, toAmount);
		info.Add(infoIAPProduct, iapproduct);
		info.Add(infoHCPurhcaseTexts, getHCPurchaseTexts);

		UIManager.Instance.QueuePush(UIPrefabs.GetPrefab<UIScreen>(prefabName), info);
	}

    /// <summary>
    /// Each dictionary entry pairs a conversion package with the amount of target currency wanted
    /// from it. No infoStoreData entry is written, and the dictionary alone makes PushRoutine
    /// choose the multi-convert path.
    /// </summary>
    public static void ShowMultiConvertConfirmModal(Action<bool, object> cb, object cbParam, Dictionary<StoreData, int> _data, GetHCPurhcaseTexts getHCPurchaseTexts = null, KFFIAPProduct iapproduct = null) {
        ScreenInfo info = new ScreenInfo();
        info.Add(infoMode, StoreConfirmMode.CONVERSION);
        info.Add(infoCallback, cb);
        info.Add(infoCallbackParams, cbParam);
        info.Add(infoMultiConvert, _data);
        info.Add(infoIAPProduct, iapproduct);
        info.Add(infoHCPurhcaseTexts, getHCPurchaseTexts);

        UIManager.Instance.QueuePush(UIPrefabs.GetPrefab<UIScreen>(prefabName), info);
    }

    /// <summary>
    /// Builds one tile per entry from the template and sums each entry's price into convertHCCost;
    /// for example, entries costing 30 and 45 give a button price of 75. The whole set is shown on
    /// the gold panel, and an open event is tracked per package with item index -1.
    /// </summary>
    private void PopulateMultiConvertConfirmModal(Action<bool, object> cb, object cbParam, Dictionary<StoreData, int> dict, GetHCPurhcaseTexts getHCPurchaseTexts = null, KFFIAPProduct iapproduct = null) {
        this.callback = cb;
        this.callbackParam = cbParam;
        this.iapProduct = iapproduct;
        // No single tile stands for several packages, so any earlier tile is cleared here.
        currentStoreTile = null;

        currentTabType = StoreMain.TabType.Gold;

        multiConvertData = dict;
        this.getHCPurchaseTexts = getHCPurchaseTexts;

        // Single-conversion visuals are switched off in favour of the tile group.
        GoldImage.gameObject.SetActive(false);

        SinglePurchaseItemsGroup.SetActive(false);
        MultiPurchaseItemsGroup.SetActive(true);
		// Reset before summing so that a cost from an earlier populate doesn't carry over.
		convertHCCost = 0;

        foreach (KeyValuePair<StoreData, int> item in multiConvertData) {
            StoreData storeData = item.Key;
            int currencyAmount = item.Value;
            // GetFromAmount turns the wanted target amount into this package's price in its source
            // currency.
            int fromAmount = storeData.GetFromAmount(currencyAmount);
			convertHCCost += fromAmount;

            StoreMultiConvertTile multiConvertTile = MultiPurchaseItemsGroup.InstantiateAsChild(MultiPurchaseTileTemplate).GetComponent<StoreMultiConvertTile>();
			RewardEntry entry = storeData.CurrencyConvertToReward;
            if (entry != null) {
                LoadSpriteToImage(multiConvertTile.ItemImage, entry.LoadItemTextureToImage);
            }
            multiConvertTile.ItemDescription.text = GetCurrencyConversionDescriptionText(storeData, fromAmount, currencyAmount);

            WPAnalyticsManager.Instance.TrackProposal_Gold(storeData, analyticsProposalContext, WPAnalyticsManager.ProposalActionType.open, -1, storeData.UpsellText, storeData.Description);
        }
        // The template is hidden only after the loop, so that clones are made from it while it is
        // still in its prefab state.
        MultiPurchaseTileTemplate.gameObject.SetActive(false);


        if (val_GoldAmount != null) {
            val_GoldAmount.gameObject.SetActive(false);
        }

		if (goldButtonArt != null) {
            // The label is built from the summed cost together with the player's current
            // HardCurrency balance.
            string htmlCurrency = UnityUtils.FormatPriceFraction(convertHCCost, PlayerInfoScript.Instance.SaveData.ResourcesData.HardCurrency);

			goldButtonArt.UpdateButtonPriceText(htmlCurrency);
		}
        SetupPopupFrameGold(LORNETIALocalization.Get("!!SIM_MULTI_CONVERSION"));

        // FindObject is only ever switched on in this class, never off, so when the flag is false
        // it stays as the prefab left it.
        bool findEngagementCurrencies = UIManager.Instance.FindEngagementCurrencies;
        if (findEngagementCurrencies) {
            FindObject.SetActive(true);
        }

        this.confirmModalOpen = true;
        // Shows the gold panel and the screen root once all content is in place.
        SetTabVisibility(this.currentTabType);
    }

	/// <summary>
	/// Fills the gold panel for converting one package into toAmount of its target currency. The
	/// cost is GetFromAmount(toAmount), and the button shows it with the source currency's icon.
	/// When cbParam is a StoreTile it becomes currentStoreTile for analytics; otherwise the tile is
	/// null and -1 is reported.
	/// </summary>
	private void PopulateConversionItemConfirmModal(Action<bool, object> cb, object cbParam, StoreData _data, int toAmount, GetHCPurhcaseTexts getHCPurchaseTexts = null, KFFIAPProduct iapproduct = null) {
		this.callback = cb;
        this.callbackParam = cbParam;
        this.iapProduct = iapproduct;

		currentTabType = StoreMain.TabType.Gold;
		
		currentStoreTile = cbParam as StoreTile;

        this._storeData = _data;
		this.getHCPurchaseTexts = getHCPurchaseTexts;
		
		// The cost is computed before the button is drawn because both the label and
		// OnClickGoldBuy use it.
		convertHCCost = storeData.GetFromAmount(toAmount);

        if (goldButtonArt != null && storeData != null) {
            var curr = CurrencyDataManager.Instance.GetData(storeData.CurrencyConvertFrom);

			string htmlCurrency = UnityUtils.FormatPriceFraction(convertHCCost, PlayerInfoScript.Instance.SaveData.ResourcesData.HardCurrency);
			goldButtonArt.UpdateButtonPriceText(htmlCurrency);
            goldButtonArt.UpdateButtonPriceIconByCurrencyData(curr);
		}

        if (GoldDescriptionText != null) {
			GoldDescriptionText.text = GetCurrencyConversionDescriptionText(this._storeData, convertHCCost, toAmount);
		}

		if (val_GoldAmount != null) {
			val_GoldAmount.text = toAmount.ToString();
		}

		if (GoldImage != null) {

            var entry = this._storeData.CurrencyConvertToReward;
            if (entry != null) {
                LoadSpriteToImage(GoldImage, entry.LoadItemTextureToImage);
            }
		}

        if (_data != null) {
            // -1 stands for "no tile" in every analytics call on this screen.
            int itemIndex = currentStoreTile == null ? -1 : currentStoreTile.itemIndex;
            WPAnalyticsManager.Instance.TrackProposal_Gold(storeData, analyticsProposalContext, WPAnalyticsManager.ProposalActionType.open, itemIndex, storeData.UpsellText, storeData.Description);

            bool findEngagementCurrencies = UIManager.Instance.FindEngagementCurrencies;
            if (findEngagementCurrencies) {
                // Only these three reward item IDs switch on FindObject; any other reward leaves
                // it unchanged.
                string rewardItemTypeId = storeData.CurrencyConvertToReward.GetItemID();
                if (rewardItemTypeId == "HealthPack" || rewardItemTypeId == "SimTicket" || rewardItemTypeId == "FightCardGenericTicket") {
                    FindObject.SetActive(true);
                }
            }
        }
        SetupPopupFrameGold(storeData.Name);

        this.confirmModalOpen = true;
        SetTabVisibility(this.currentTabType);
	}

	/// <summary>
	/// Fills the localized template's four placeholders: the two amounts as plain integers and the
	/// two currency names from CurrencyDataManager. For example, from 30 and to 500 put "30" and
	/// "500" in place of the amount tags. A currency that isn't found leaves its name tag replaced
	/// by an empty string.
	/// </summary>
	private string GetCurrencyConversionDescriptionText(StoreData _data, int fromAmount, int toAmount) {
		string descriptionText = LORNETIALocalization.Get("!!CURRENCY_CONVERT_COMMON");
        CurrencyData curr = null;
		string currencyName = string.Empty;
		descriptionText = descriptionText.Replace("<currency_from_amount>", fromAmount.ToString());
		descriptionText = descriptionText.Replace("<currency_to_amount>", toAmount.ToString());
        curr = CurrencyDataManager.Instance.GetData(_data.CurrencyConvertFrom);
		if (curr != null) {
			currencyName = curr.CurrencyName;
		}

		descriptionText = descriptionText.Replace("<currency_from>", currencyName);

		// Reset so that a missing target currency doesn't reuse the source currency's name.
		currencyName = string.Empty;
        curr = CurrencyDataManager.Instance.GetData(_data.CurrencyConvertTo);
		if (curr != null) {
			currencyName = curr.CurrencyName;
		}
		descriptionText = descriptionText.Replace("<currency_to>", currencyName);

		return descriptionText;
	}
	
    /// <summary>
    /// Activates only the modal root whose index equals the tab's integer value minus one and
    /// deactivates the rest. A value of zero or below, or one past the array, hides every panel
    /// while the main root is still turned on.
    /// </summary>
    private void SetTabVisibility(StoreMain.TabType _tabType) {
		int tabIndex = (int)_tabType - 1;

		if (modalRoots != null) {
			for (int i = 0; i < modalRoots.Length; ++i) {
				GameObject obj = modalRoots[i];
				if (obj != null) {
					obj.SetActive(i == tabIndex);
				}
			}
		}

		if (ScreenMainRoot != null) {
			ScreenMainRoot.SetActive(true);
		}
    }

	private void HideDoneCallback() {
		if (ScreenMainRoot != null) {
			ScreenMainRoot.SetActive(false);
		}
	}

	/// <summary>
	/// Hands the purchase to the callback only when an IAP product is known; with no product, the
	/// click only flags the store to repopulate. The screen stays open here, and
	/// OnVerifyAndAwardPurchase later calls ProcessBack once the purchase is verified.
	/// </summary>
	public void OnClickOffersBuy() {
        StoreMain.RepopulateOnFocus(true);

		if (iapProduct != null) {
            if (callback != null) {
                callback(true, callbackParam);
            }

			if (offersData != null) {
				int itemIndex = (currentStoreTile == null ? -1 : currentStoreTile.itemIndex);
                GetOfferTimes(out int timeInitial, out int timeRemaining);
                WPAnalyticsManager.Instance.TrackProposal_Offer(offersData, analyticsProposalContext, WPAnalyticsManager.ProposalActionType.accept, itemIndex, offersData.StoreItemTagline, offersData.Description, timeInitial, timeRemaining);
			}
        }
	}

	/// <summary>
	/// Reports the decline to the callback and to analytics, then closes. UpdateOfferTimerText also
	/// calls this when the offer's time runs out.
	/// </summary>
	public void OnClickOffersClose() {
		int itemIndex = (currentStoreTile == null ? -1 : currentStoreTile.itemIndex);
		if (callback != null) {
			callback(false, callbackParam);
		}

        GetOfferTimes(out int timeInitial, out int timeRemaining);
        WPAnalyticsManager.Instance.TrackProposal_Offer(offersData, analyticsProposalContext, WPAnalyticsManager.ProposalActionType.decline, itemIndex, offersData.StoreItemTagline, offersData.Description, timeInitial, timeRemaining);

        ProcessBack();
	}

	/// <summary>
	/// When a callback exists it alone handles the accept and no analytics are sent here; the
	/// accept is tracked only without a callback. The modal closes either way.
	/// </summary>
	public void OnClickCashBuy() {
        StoreMain.RepopulateOnFocus(true);
        if (callback != null) {
            callback(true, callbackParam);
        }
        else if (storeData != null) {
            int itemIndex = (currentStoreTile == null ? -1 : currentStoreTile.itemIndex);
            WPAnalyticsManager.Instance.TrackProposal_Cash(storeData, analyticsProposalContext, WPAnalyticsManager.ProposalActionType.accept, itemIndex, storeData.UpsellText, storeData.Description);
        }

        ProcessBack();
	}
	/// <summary>
	/// The item index is read only from a StoreCashTile, so a tile of any other type reports -1.
	/// </summary>
	public void OnClickCashClose() {
		if (callback != null) {
			callback(false, callbackParam);
		}
        else if (storeData != null) {
            var cashTile = currentStoreTile as StoreCashTile;
            int itemIndex = cashTile == null ? -1 : cashTile.itemIndex;
            WPAnalyticsManager.Instance.TrackProposal_Cash(storeData, analyticsProposalContext, WPAnalyticsManager.ProposalActionType.decline, itemIndex, storeData.UpsellText, storeData.Description);
        }

        ProcessBack();
	}
	/// <summary>
	/// If the HardCurrency balance is below convertHCCost, this shows a purchase prompt whose
	/// completion calls OnClickGoldBuy again, so the check reruns with the new balance. Otherwise
	/// it accepts, tracks the packages and closes. For example, a cost of 75 with a balance of 40
	/// opens the prompt, and once enough is bought the retry finds at least 75 and proceeds.
	/// </summary>
	public void OnClickGoldBuy() {
        if (multiConvertData != null) {
            if (PlayerInfoScript.Instance.SaveData.ResourcesData.HardCurrency < convertHCCost) {
				string title = string.Empty;
				string body = string.Empty;
				string action = LORNETIALocalization.Get("!!SIM_MULTI_CONVERSION");

                // The delegate may rewrite all three texts. A title left empty, a single space or
                // the blank key falls back to the buy key.
                if (getHCPurchaseTexts != null) {
					getHCPurchaseTexts(ref title, ref body, ref action);
				}
				if (string.IsNullOrEmpty(title) || title == "!!BLANK" || title == " ") {
					title = "!!BUY";
				}

                SimplePopupController.Instance.ShowHardCurrencyPurchasePrompt(body, action, convertHCCost, OnClickGoldBuy, true, title, new WPAnalyticsManager.ProposalContext(WPAnalyticsManager.ProposalLocationType.roster, "revive"));

            } else {
                StoreMain.RepopulateOnFocus(true);
                if (callback != null) {
                    callback(true, callbackParam);
                }

                // Multi mode sends one accept per package, each with item index -1, because no
                // single tile applies.
                foreach (KeyValuePair<StoreData, int> item in multiConvertData) {
                    WPAnalyticsManager.Instance.TrackProposal_Gold(item.Key, analyticsProposalContext, WPAnalyticsManager.ProposalActionType.accept, -1);
                }
                ProcessBack();
            }

        }
        else {
            if (PlayerInfoScript.Instance.SaveData.ResourcesData.HardCurrency < convertHCCost) {
                string title = string.Empty;
                string body = string.Empty;
                // The default action text names the target currency. The GetData result is
                // dereferenced directly, so storeData and its target currency must exist on this
                // path.
                string action = LORNETIALocalization.Get("!!CURRENCY_CONVERSION_ACTION").Replace("<currency>", CurrencyDataManager.Instance.GetData(storeData.CurrencyConvertTo).CurrencyName);

                if (getHCPurchaseTexts != null) {
                    getHCPurchaseTexts(ref title, ref body, ref action);
                }
                if (string.IsNullOrEmpty(title) || title == "!!BLANK" || title == " ") {
                    title = "!!BUY";
                }

                SimplePopupController.Instance.ShowHardCurrencyPurchasePrompt(body, action, convertHCCost, OnClickGoldBuy, true, title, new WPAnalyticsManager.ProposalContext(WPAnalyticsManager.ProposalLocationType.roster, "revive"));

            } else {
                StoreMain.RepopulateOnFocus(true);
                if (callback != null) {
                    callback(true, callbackParam);
                }

                if (storeData != null) {
                    int itemIndex = (currentStoreTile == null ? -1 : currentStoreTile.itemIndex);
                    WPAnalyticsManager.Instance.TrackProposal_Gold(_storeData, analyticsProposalContext, WPAnalyticsManager.ProposalActionType.accept, itemIndex);
                }
                ProcessBack();
            }
        }
    }

    /// <summary>
    /// Pops this screen directly if it is on top. Otherwise, for example while a purchase prompt
    /// covers it, it waits until it is the top screen again before calling Back, so that a
    /// different screen isn't popped in its place.
    /// </summary>
    private void ProcessBack() {
        var topScreen = UIManager.Instance.TopScreen();
        if (topScreen == this) {
            this.Back();
        } else {
            StartCoroutine(WaitOtherScreenToClose());
        }
    }

    /// <summary>
    /// Polls TopScreen once per frame, starting on the next frame. If this screen never returns to
    /// the top, the coroutine keeps running until the GameObject is deactivated or destroyed.
    /// </summary>
    private IEnumerator WaitOtherScreenToClose() {
        UIScreen screen = null;
        while (screen != this) {
            yield return null;
            screen = UIManager.Instance.TopScreen();
        }
        this.Back();
    }

    /// <summary>
    /// Unlike the cash close, the decline is tracked whenever storeData is set, whether or not a
    /// callback exists.
    /// </summary>
    public void OnClickGoldClose() {
		
		if (callback != null) {
			callback(false, callbackParam);
		}

        if (storeData != null) {
            int itemIndex = (currentStoreTile == null ? -1 : currentStoreTile.itemIndex);
            WPAnalyticsManager.Instance.TrackProposal_Gold(_storeData, analyticsProposalContext, WPAnalyticsManager.ProposalActionType.decline, itemIndex);
        }
        ProcessBack();
	}
    #endregion

    /// <summary>
    /// Chooses the panel from param's runtime type: a StoreOfferTile or OffersData fills the offers
    /// panel, a StoreCashTile the cash panel and a StoreGoldTile the gold panel. Anything else
    /// changes nothing. Each branch writes text, button art and images, sends an open event, and
    /// then shows its panel and popup frame.
    /// </summary>
    private void SetupUI(StoreMain.TabType tabType, object param) {
        StoreOfferTile offerTile = param as StoreOfferTile;
        // An offer tile supplies both the offer data and the start and end dates the timer uses.
        // Plain OffersData leaves those dates null.
        if (offerTile != null) {
            currentStoreTile = offerTile;
            _offer_data = offerTile.offersData;
        } else {
            _offer_data = param as OffersData;
        }

        if (_offer_data != null) {
            prod_id = _offer_data.ID;
            _storeData = null;
            // _storeData is reset first and set only when the offer names a package known to
            // StoreDataManager, so a package from an earlier offer is never shown.
            if (_offer_data != null && StoreDataManager.Instance.ContainsKey(_offer_data.HardCurrencyPackageID)) {
                _storeData = StoreDataManager.Instance.GetData(_offer_data.HardCurrencyPackageID);
            }

            offerStartDate = offerTile == null ? default(DateTime?) : offerTile.startDate;
            offerEndDate = offerTile == null ? default(DateTime?) : offerTile.endDate;
            offerExpiredClosed = false;

            if (OfferLimitText != null) {
                // A stock of 1 shows the one-time label; otherwise the template gets the stock and
                // the maximum, for example 3 and 5.
                OfferLimitText.gameObject.SetActive(_offer_data.ShouldShowStock());
                if (OfferLimitText.gameObject.activeSelf) {
                    OfferLimitText.text = _offer_data.Stock == 1 ? 
                        LORNETIALocalization.Get("!!STORE_ONE_TIME") :
                        string.Format(LORNETIALocalization.Get("!!STORE_STOCK_AVAILABLE"), _offer_data.Stock.ToString(), _offer_data.StockMax.ToString());                    
                }
            }

            if (OfferTitleText != null)
                OfferTitleText.text = _offer_data == null ? string.Empty : _offer_data.StoreItemName;
            if (OfferTaglineText != null)
                OfferTaglineText.text = _offer_data == null ? string.Empty : _offer_data.StoreItemTagline;

            if (OfferDescriptionText != null)
                OfferDescriptionText.text = _offer_data == null ? string.Empty : _offer_data.StoreItemDescription;
            // Featured slots are blanked before refilling, so a slot the offer doesn't use shows
            // nothing.
            if (OfferFeatItem1Desc != null)
                OfferFeatItem1Desc.text = string.Empty;
            if (OfferFeatItem2Desc != null)
                OfferFeatItem2Desc.text = string.Empty;

            var offerButtonArtSpawner = this.offerButtonArt;

            if (offerButtonArtSpawner) {
                offerButtonArtSpawner.UpdateButtonPriceIcon(hardCurrencySprite);
            }
            if (offerButtonArtSpawner) {
                offerButtonArtSpawner.UpdateButtonName(LORNETIALocalization.Get("!!BUTTON_BUY"));
            }
            if (OfferFeatItem1Image != null)
                OfferFeatItem1Image.enabled = false;
            if (OfferFeatItem2Image != null)
                OfferFeatItem2Image.enabled = false;
            if (OfferFeatItem1Count != null)
                OfferFeatItem1Count.enabled = false;
            if (OfferFeatItem2Count != null)
                OfferFeatItem2Count.enabled = false;

            for (int i = 0; i < bonusTiles.Count; ++i) {
                GameObject bonusTile = bonusTiles[i];
                if (bonusTile != null) {
                    GameObject.Destroy(bonusTile);
                }
            }
            bonusTiles.Clear();

            // Both are enabled only when the offer has more than two bonuses; two bonuses or fewer
            // leave the section hidden and scrolling off.
            if (includesBonusContent != null) {
                includesBonusContent.SetActive(_offer_data.Bonuses.Length > 2);
            }
            if (OffersScrollRect != null) {
                OffersScrollRect.enabled = _offer_data.Bonuses.Length > 2;
            }

            int slotIndex = 0;
            RewardsForFeaturedSlots = new RewardEntry[2];

            // hasPackage is true when the offer has no package with a positive amount; in that
            // case the first two bonuses fill featured slots 1 and 2. With a package, the package
            // takes slot 1 and bonus 0 goes to slot 2.
            bool hasPackage = true;
            if (_storeData != null && _storeData.CurrencyCountTo > 0) {
                hasPackage = false;

                if (OfferFeatItem1Desc != null) {
                    OfferFeatItem1Desc.text = _storeData == null ? string.Empty : _storeData.GetBenefitCurrencyName();
                }

                bool featItem1Image = false;
                if (OfferFeatItem1Image != null) {
                    featItem1Image = _storeData != null && !string.IsNullOrEmpty(_storeData.PackageImage);                
                    OfferFeatItem1Image.enabled = featItem1Image;
                    if (featItem1Image) {
                        LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage(_storeData.PackageImage, OfferFeatItem1Image);
                    }
                }
                int amount = 0;
                if (OfferFeatItem1Count != null) {
                    amount = (_storeData == null ? 0 : _storeData.CurrencyCountTo);
                    OfferFeatItem1Count.enabled = amount > 0;
                    OfferFeatItem1Count.text = LORNETIALocalization.GetFormattedNumber(amount);
                }

                // The package becomes the first tappable reward only when it has both an image and
                // a positive amount. A RewardEntry that rejects the currency type leaves the entry
                // free for a bonus.
                if (featItem1Image && amount > 0 && slotIndex < RewardsForFeaturedSlots.Length) {
                    try {
                        var entry = new RewardEntry(_storeData.CurrencyConvertTo, amount, 0, -1);
                        RewardsForFeaturedSlots[slotIndex++] = entry;
                    } catch (ArgumentException) {
                        // ignore unsupported currency types
                    }
                }
            }


            DestroyIcons();

            if (bonusItem1Root != null) {
                // The second slot's root shows when some bonus lands there: with a package, any
                // bonus does; without one, a second bonus is needed.
                bonusItem1Root.SetActive(_offer_data.Bonuses.Length > (hasPackage ? 1 : 0));
            }

            for (int i = 0; i < _offer_data.Bonuses.Length; ++i) {
            
                var bonus = _offer_data.Bonuses[i];

                // Rewards fill the two tap entries in order until both are used.
                if (slotIndex < RewardsForFeaturedSlots.Length) {
                   RewardsForFeaturedSlots[slotIndex++] = bonus;
                }    

                // Bonus 0 always takes a featured slot, and bonus 1 does too when there is no
                // package. Every later bonus becomes a grid tile.
                if (i == 0 || (i == 1 && hasPackage == true)) {
   
                    LORNETIATextMeshProUGUI offerFeatItemDesc = i == 0 && hasPackage ?
                        OfferFeatItem1Desc :
                        OfferFeatItem2Desc;

                    UnityEngine.UI.Image offerFeatItemImage = i == 0 && hasPackage ?
                        OfferFeatItem1Image :
                        OfferFeatItem2Image;
        
                    LORNETIATextMeshProUGUI offerFeatItemCount = i == 0 && hasPackage ?
                        OfferFeatItem1Count :
                        OfferFeatItem2Count;

                    if (offerFeatItemDesc != null) {
                        offerFeatItemDesc.text = bonus == null ? string.Empty : LORNETIALocalization.Get(bonus.GetItemName());
                    }
                    
                    if (offerFeatItemImage != null) {
                        offerFeatItemImage.enabled = false;
                        // Poster stars are rebuilt for each featured bonus that has an item.
                        // SetupPosterStars destroys the previous stars first, so only the last
                        // such bonus keeps its stars.
                        if (bonus != null && bonus.ItemRewarded != null) {
                            LoadSpriteToImage(offerFeatItemImage, bonus.LoadItemTextureToImage);
                            StoreConfirmModals.SetupPosterStars(bonus, PosterStarImage, PosterStarGrid, posterStarImages);
                        }
                    }

                    if (offerFeatItemCount != null) {
                        int amount = bonus == null ? 0 : bonus.Amount;
                        // Counts of one or less are hidden, so a single item shows only its image.
                        offerFeatItemCount.enabled = (amount > 1);                        
                        if (amount > 1) {
                            offerFeatItemCount.text = LORNETIALocalization.GetFormattedNumber(amount);
                        }
                    }
                }
                else if (BonusItemPrefab != null && BonusItemGrid != null) {
                    // Each spawned tile is tracked in bonusTiles so the next setup can remove it.
                    var entry = BonusItemGrid.transform.InstantiateAsChild(BonusItemPrefab);
                    if (entry != null) {
                        bonusTiles.Add(entry);
                        var entryScript = entry.GetComponent(typeof(StoreOfferBonusTile)) as StoreOfferBonusTile;
                        if (entryScript != null) {
                            entryScript.Populate(bonus);
                        }
                    }

                }
            }

            // Gifts always go to the grid, each marked with the faction bonus label.
            for (int i = 0; i < _offer_data.gifts.Length; ++i) {
                var gift = _offer_data.gifts[i];

                if (BonusItemPrefab != null && BonusItemGrid != null) {
                    var entry = BonusItemGrid.transform.InstantiateAsChild(BonusItemPrefab);
                    if (entry != null) {
                        bonusTiles.Add(entry);
                        var entryScript = entry.GetComponent(typeof(StoreOfferBonusTile)) as StoreOfferBonusTile;
                        if (entryScript != null) {                          
							entryScript.Populate(gift);
                            entryScript.SetFactionBonusLabel(true);
						}
                    }

                }
            }

            //Sets iapProduct data based on tile data when coming from storemain
            if (iapProduct == null && storeData != null && !String.IsNullOrEmpty(storeData.ProductID))
            {
                // Without a known product, the price is fetched by the package's ProductID and
                // applied in GetProductInfoCallback. Otherwise the current product, possibly null,
                // is applied at once.
                LORNETIASingleton<WPIAPManager>.Instance.GetProductInfoWithCallback(storeData.ProductID, GetProductInfoCallback);
            }
            else 
            {
                GetProductInfoCallback(iapProduct);
            }

            if (_offer_data != null) {
                GetOfferTimes(out int timeInitial, out int timeRemaining);

                int itemIndex = offerTile == null ? -1 : offerTile.itemIndex;
                WPAnalyticsManager.Instance.TrackProposal_Offer(_offer_data, analyticsProposalContext, WPAnalyticsManager.ProposalActionType.open, itemIndex, _offer_data.StoreItemTagline, _offer_data.Description, timeInitial, timeRemaining);
            }

            if (OffersScrollRect != null) {
                // Input stays locked until ScrollToTopCoroutine unlocks it a frame later, while
                // the list is still laying out.
                InputLock.Lock();
                StartCoroutine(ScrollToTopCoroutine(OffersScrollRect));
            }     

            // Draws the timer immediately instead of waiting for the first Update.
            UpdateOfferTimerText();
            SetTabVisibility(StoreMain.TabType.Offers);

            string titleText = _offer_data == null ? string.Empty : _offer_data.StoreItemName;
            SetupPopupFrameOffers(titleText);

        } else {

            StoreCashTile cashTile = param as StoreCashTile;
            if (cashTile) {
                prod_id = cashTile.packageID;
                currentStoreTile = cashTile;
                var _data = cashTile == null ? null : StoreDataManager.Instance.GetData(cashTile.packageID);

                if (CashTitleText != null) {
                    CashTitleText.text = _data == null ? string.Empty : _data.Name;
                }
                if (CashTaglineText != null) {
                    CashTaglineText.text = _data == null ? string.Empty : _data.Tagline;
                }

                if (CashBodyText != null) {
                    CashBodyText.text = _data == null ? string.Empty : LORNETIALocalization.GetFormattedNumber(_data.CurrencyCountTo);
                }
                if (cashButtonArt != null) {
                    // The cash price label is copied from the tile's own CostLabel text rather
                    // than recomputed.
                    cashButtonArt.UpdateButtonPriceText(cashTile == null ? "--" : cashTile.CostLabel.text);
                }
                if (_data != null) {
                    int itemIndex = (cashTile == null ? -1 : cashTile.itemIndex);
                    WPAnalyticsManager.Instance.TrackProposal_Cash(_data, analyticsProposalContext, WPAnalyticsManager.ProposalActionType.open, itemIndex, _data.UpsellText, _data.Description);
                }
                SetTabVisibility(StoreMain.TabType.Cash);

                string titleText = _data == null ? string.Empty : _data.Name;
                SetupPopupFrameCash(titleText);

            } else {

                StoreGoldTile goldTile = param as StoreGoldTile;
                // The gold tile path takes its price straight from the package's
                // CurrencyCountFrom, and copies the amount label and image from the tile itself.
                if (goldTile) {
                    prod_id = goldTile.packageID;
                    currentStoreTile = goldTile;
                    var _data = goldTile == null ? null : StoreDataManager.Instance.GetData(goldTile.packageID);

                    if (GoldDescriptionText != null) {
                        GoldDescriptionText.text = GetCurrencyConversionDescriptionText(_data, _data.CurrencyCountFrom, _data.CurrencyCountTo);
                    }

                    if (goldButtonArt != null && _data != null) {
                        var curr = CurrencyDataManager.Instance.GetData(_data.CurrencyConvertFrom);
                        goldButtonArt.UpdateButtonPriceText(_data.CurrencyCountFrom.ToString());
                        goldButtonArt.UpdateButtonPriceIconByCurrencyData(curr);
                    }

                    if (val_GoldAmount != null) {
                        val_GoldAmount.text = goldTile == null ? string.Empty : goldTile.RewardLabel.text;
                    }

                    if (GoldImage != null) {
                        SetSprite(GoldImage, goldTile == null ? null : goldTile.GoldImage.sprite);
                    }

                    int itemIndex = goldTile.itemIndex;

                    if (_data != null) {
                        WPAnalyticsManager.Instance.TrackProposal_Gold(_data, analyticsProposalContext, WPAnalyticsManager.ProposalActionType.open, itemIndex, _data.UpsellText, _data.Description);
                    }

                    SetTabVisibility(StoreMain.TabType.Gold);

                    string titleText = goldTile == null ? string.Empty : goldTile.ProductName.text;
                    SetupPopupFrameGold(titleText);

                }
            }
        }
    }

    /// <summary>
    /// Creates the popup frame on first use and wires its close button to OnClickOffersClose; later
    /// calls reuse it and only retitle it and replay the show tween. An empty title, the blank key
    /// or a single space becomes the buy key.
    /// </summary>
    private void SetupPopupFrameOffers(string titleText = "") {        
        if (popupFrameOffers == null) {

            string title = string.Empty;
            popupFrameOffers = PopupFrameController.CreatePopupFrame(frameRootOffers, contentRootOffers, title);
            popupFrameOffers.onClickClose = OnClickOffersClose;
            popupFrameOffers.contentRoot.SetActive(true);
            
        }

        if (string.IsNullOrEmpty(titleText) || titleText == "!!BLANK" || titleText == " ") {
            titleText = "!!BUY";
        }
        if (popupFrameOffers != null) {
            popupFrameOffers.ChangeTitleText(titleText);
            popupFrameOffers.showPopupTween.Play();
        }
        offerFrameOn = true;
    }
    /// <summary>
    /// Same pattern for the cash frame, which closes through OnClickCashClose.
    /// </summary>
    private void SetupPopupFrameCash(string titleText = "") {
        if (popupFrameCash == null) {

            string title = string.Empty;
            popupFrameCash = PopupFrameController.CreatePopupFrame(frameRootCash, contentRootCash, title);
            popupFrameCash.onClickClose = OnClickCashClose;
            popupFrameCash.contentRoot.SetActive(true);

        }

        if (string.IsNullOrEmpty(titleText) || titleText == "!!BLANK" || titleText == " ") {
            titleText = "!!BUY";
        }
        if (popupFrameCash != null) {
            popupFrameCash.ChangeTitleText(titleText);
            popupFrameCash.showPopupTween.Play();
        }
        cashFrameOn = true;
    }

    /// <summary>
    /// Same pattern for the gold frame, which closes through OnClickGoldClose; both conversion
    /// modals and gold tiles use it.
    /// </summary>
    private void SetupPopupFrameGold(string titleText = "") {
        if (popupFrameGold == null) {

            string title = string.Empty;
            popupFrameGold = PopupFrameController.CreatePopupFrame(frameRootGold, contentRootGold, title);
            popupFrameGold.onClickClose = OnClickGoldClose;
            popupFrameGold.contentRoot.SetActive(true);

        }

        if (string.IsNullOrEmpty(titleText) || titleText == "!!BLANK" || titleText == " ") {
            titleText = "!!BUY";
        }
        if (popupFrameGold != null) {
            popupFrameGold.ChangeTitleText(titleText);
            popupFrameGold.showPopupTween.Play();
        }
        goldFrameOn = true;
    }

    /// <summary>
    /// Shows the reward behind a featured slot. An index past the two entries, or an empty entry,
    /// is ignored.
    /// </summary>
    public void OnTap(int _slot_index ) {
        if (_slot_index >= RewardsForFeaturedSlots.Length) {
            return;
        }
        
        if (RewardsForFeaturedSlots[_slot_index] == null) {
           return;
        }

        InventoryModalsScript.ShowReward(RewardsForFeaturedSlots[_slot_index], true);
    }

    //wait 1 frame for scrollrect to sort itself out, then snap it to the top
    private IEnumerator ScrollToTopCoroutine (ScrollRect scrollRect) {
        // Snaps to the top only when a ScrollRect is given, but always releases the lock taken in
        // SetupUI, so Lock and Unlock stay paired.
        if (scrollRect != null) {
            yield return null;
            scrollRect.verticalNormalizedPosition = 1f;
        }

        InputLock.Unlock();
    }

    /// <summary>
    /// Stores the product and shows its formatted price on the offer button with the price icon
    /// cleared, replacing the hard-currency icon that SetupUI set. A null product leaves the button
    /// as it was.
    /// </summary>
    private void GetProductInfoCallback(KFFIAPProduct product) {
        if (product != null) {
            this.iapProduct = product;

            var offerButtonArt = this.offerButtonArt;
            if (offerButtonArt) {
                offerButtonArt.UpdateButtonPriceIcon(null);
            }

            if (offerButtonArt != null) {
                offerButtonArt.UpdateButtonPriceText(product.priceFormatted);
            }
        }
    }
    /// <summary>
    /// Destroys and forgets every entry in icons, skipping null ones.
    /// </summary>
    private void DestroyIcons() {
        for (int i = 0; i < icons.Count; ++i) {
            GameObject icon = icons[i];
            if (icon != null) {
                GameObject.Destroy(icon);
            }
        }
        icons.Clear();
    }

    private void SetSprite(UnityEngine.UI.Image image, Sprite sprite) {
        StoreMain.SetSprite(image, sprite, ref originalImageSizes);
    }
    /// <summary>
    /// The loader is a reward entry's texture-loading method, which StoreMain applies to the image
    /// together with the shared size map.
    /// </summary>
    private void LoadSpriteToImage(UnityEngine.UI.Image image, Action<UnityEngine.UI.Image, Action<string, Texture, object>, object> loadSpriteFunction) {
        StoreMain.LoadSpriteToImage(image, loadSpriteFunction, ref originalImageSizes);
    }

    /// <summary>
    /// Start and end come from the opening offer tile, so an offer shown from plain OffersData
    /// passes null dates.
    /// </summary>
    public void GetOfferTimes(out int timeInitial, out int timeRemaining) {
        OffersData.GetOfferTimes(this.offerStartDate, offerEndDate, out timeInitial, out timeRemaining);
    }

    /// <summary>
    /// Runs every frame from Update. With an end date, it either shows the remaining time or, once
    /// time is up, closes the offer a single time under the offerExpiredClosed guard. Without an
    /// end date it hides the timer root.
    /// </summary>
    private void UpdateOfferTimerText() {
        if (OfferTimerText != null) {
            if (offerEndDate.HasValue) {
                int days, hours, mins, secs;
                bool hasTimeLeft = GetTimeLeft(out days, out hours, out mins, out secs);
                if (!hasTimeLeft) {
                    if (!offerExpiredClosed) {
                        offerExpiredClosed = true;
                        OnClickOffersClose();
                    }
                } else {
                    // Days, hours, minutes and seconds are folded back into total seconds for the
                    // season string; for example, 1 day, 2 h, 3 min and 4 s give 93784.
                    TimeSpan timeSpan = new TimeSpan(days, hours, mins, secs);
                    int seconds = (int)timeSpan.TotalSeconds;
                    OfferTimerText.text = PlayerInfoScript.BuildSeasonDaysString(seconds);
                    if (offerTimerRoot != null) {
                        offerTimerRoot.SetActive(true);
                    }
                }
            } else if (offerTimerRoot != null) {
                offerTimerRoot.SetActive(false);
            }
        }
    }

    /// <summary>
    /// When offer data exists, the offer's own expiration time is used rather than the tile's end
    /// date. With neither, it reports time left as all zeros, so nothing expires.
    /// </summary>
    private bool GetTimeLeft(out int days, out int hours, out int minutes, out int seconds) {
        if (offersData == null) {
            if (offerEndDate.HasValue) {
                return StoreMain.GetTimeLeft(offerEndDate.Value, out days, out hours, out minutes, out seconds);
            } else {
                days = 0;
                hours = 0;
                minutes = 0;
                seconds = 0;
                return true;
            }
        } else {
            return StoreMain.GetTimeLeft(offersData.GetExpirationTime().Value, out days, out hours, out minutes, out seconds);
        }
    }

    void Update() {
        UpdateOfferTimerText();
    }

    /// <summary>
    /// Tracks a completed purchase as an offer event when verification names an offer, and
    /// otherwise as a cash event for a package ID that StoreDataManager knows; an unknown ID sends
    /// nothing. The screen closes in every case.
    /// </summary>
    private void OnVerifyAndAwardPurchase(string offerPackageID, OffersData offer, string analyticsTransactionId)
    {
        if (offer != null) {
            int itemIndex = (currentStoreTile == null ? -1 : currentStoreTile.itemIndex);
            GetOfferTimes(out int timeInitial, out int timeRemaining);
            WPAnalyticsManager.Instance.TrackProposal_Offer(offer, analyticsProposalContext, WPAnalyticsManager.ProposalActionType.complete, itemIndex, offer.StoreItemTagline, offer.StoreItemDescription, timeInitial, timeRemaining, analyticsTransactionId);
        }
        else {
            if (!string.IsNullOrEmpty(offerPackageID) && StoreDataManager.Instance.ContainsKey(offerPackageID)) {
                StoreData storeData = StoreDataManager.Instance.GetData(offerPackageID);
                if (storeData != null) {
                    int itemIndex = (currentStoreTile == null ? -1 : currentStoreTile.itemIndex);
                    WPAnalyticsManager.Instance.TrackProposal_Cash(storeData, analyticsProposalContext, WPAnalyticsManager.ProposalActionType.complete, itemIndex, storeData.UpsellText, storeData.Description, null, analyticsTransactionId);
                }
            }
        }
        ProcessBack();
    }

    //Sets up Poster Star art in UI. Call this function when a poster is offered as part of storefront item.
    public static void SetupPosterStars(RewardEntry entry, UnityEngine.UI.Image PosterStarImage, UnityEngine.UI.GridLayoutGroup PosterStarGrid, List<UnityEngine.UI.Image> posterStarImages) {
        // Clears the earlier stars, then spawns one star per point of rarity when the reward is a
        // poster with a wrestler to recruit; for example, rarity 3 gives three stars. Every star
        // uses the sprite that GetRarityStarSprite returns for 0.
        DestroyPosterStars(posterStarImages);

        if (entry != null && entry.ItemRewarded != null && entry.ItemRewarded.Poster != null && entry.ItemRewarded.Poster.WrestlerToRecruit != null && PosterStarImage != null && PosterStarGrid != null) {          
            int rarityValue = entry.ItemRewarded.Poster.Rarity;
            Sprite posterStarSprite = SharedSpritesHolder.Instance.GetRarityStarSprite(0);
            //instantiate the correct amount plus swap to starz art
            for (int i = 0; i < rarityValue; ++i) {
                    var posterStarImage = PosterStarGrid.transform.InstantiateAsChild(PosterStarImage) as UnityEngine.UI.Image;
                    if (posterStarImage != null) {
                        // Each clone is recorded so the next call can destroy it.
                        posterStarImages.Add(posterStarImage);
                        posterStarImage.gameObject.SetActive(true);
                        posterStarImage.sprite = posterStarSprite;
                    }
            }
        }
    }
    /// <summary>
    /// Destroys each star's GameObject without clearing the list. The null check skips entries
    /// already destroyed by an earlier call.
    /// </summary>
    private static void DestroyPosterStars(List<UnityEngine.UI.Image> posterStarImages) {
        for (int i = 0; i < posterStarImages.Count; ++i) {
            UnityEngine.UI.Image posterStarImage = posterStarImages[i];
            if (posterStarImage != null) {
                GameObject.Destroy(posterStarImage.gameObject);
            }
        }
    }
}
