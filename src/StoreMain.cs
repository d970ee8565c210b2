using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MisaFen;

/// <summary>
/// The store screen. Its tabs list the offers on sale, the cash packs sold through the app store,
/// and the gold packs bought with premium currency, all from the blueprints. A tap on a tile opens
/// the confirm modal; an accepted purchase goes to the app store (offers, cash) or to the server's
/// currency conversion (gold).
/// </summary>
public class StoreMain : UIScreen
{
	// Values 1 to 3 index the tab roots, None is no tab.
	public enum TabType
	{
		None,
		Offers,
		Cash,
		Gold
	}

	public enum OfferSortType
	{
		Default,
		// Offers that hold a weapon come first.
		WeaponFirst
	}

	public const string INFO_TAB = "tab";
	public const string INFO_SORT = "sort";

	// One root per tab, in TabType order from Offers.
	public GameObject[] TabRoots;
	public Transform OffersGrid;
	public Transform CashGrid;
	public Transform GoldGrid;
	public StoreOfferTile OfferTilePrefab;
	public StoreCashTile CashTilePrefab;
	public StoreGoldTile GoldTilePrefab;
	// The ad tiles after the cash packs: a rewarded video and the offer wall.
	public StoreVideoTile VideoTilePrefab;
	public StoreCompleteOfferTile OfferWallTilePrefab;

	// Set when a purchase may have changed the store, so it is filled again on its next focus.
	static bool sRepopulateOnFocus;

	TabType mTab = TabType.None;
	OfferSortType mSort = OfferSortType.Default;
	List<StoreTile> mTiles = new List<StoreTile>();

	public TabType CurrentTab
	{
		get { return mTab; }
	}

	public List<StoreTile> Tiles
	{
		get { return mTiles; }
	}

	public override void Setup()
	{
	}

	/// <summary>
	/// Opens the store on a tab. An open store just switches to it; otherwise the store menu
	/// opens with the tab and sort order in its screen info.
	/// </summary>
	public static void Show(TabType _tab, OfferSortType _sort)
	{
		StoreMain store = Singleton<UIManager>.Instance.TryGetScreen<StoreMain>();
		if (store != null)
		{
			store.mSort = _sort;
			store.ShowTab(_tab);
			return;
		}
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		info.Add(INFO_TAB, _tab);
		info.Add(INFO_SORT, _sort);
		BottomMenuController.Instance.OnClickButtonScreenInfo(MenuType.Store, info);
	}

	public static bool IsStoreMenuActive()
	{
		StoreMain store = Singleton<UIManager>.Instance.TryGetScreen<StoreMain>();
		return store != null && store.gameObject.activeInHierarchy;
	}

	public static void RepopulateOnFocus(bool _repopulate)
	{
		sRepopulateOnFocus = _repopulate;
	}

	// Opens the confirm modal of an offer on sale; an unknown or ended offer opens nothing.
	public static void OpenOfferModal(string _offerID)
	{
		OffersData offer = OffersDataManager.Instance.GetData(_offerID, true);
		if (offer == null || !offer.IsActive(TFUtils.ServerTimeUtc))
		{
			Debug.LogWarning("StoreMain: no offer on sale " + _offerID);
			return;
		}
		StoreConfirmModals.Show(TabType.Offers, OnOfferConfirmed, offer, GetOfferProduct(offer));
	}

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		TabType tab = TabType.Offers;
		if (info != null && info.KeyExists(INFO_TAB))
		{
			tab = info.TryGet<TabType>(INFO_TAB);
		}
		if (info != null && info.KeyExists(INFO_SORT))
		{
			mSort = info.TryGet<OfferSortType>(INFO_SORT);
		}
		yield return StartCoroutine(base.PushRoutine(info));
		Populate();
		ShowTab(tab);
		// The grab bags on sale come from the server; the offers tab lists them once they are in.
		Singleton<GrabBagManager>.Instance.RequestPurchasableBags(GrabBagManager.RequestBagsFilter.Currency, success =>
		{
			if (success && this != null)
			{
				Populate();
			}
		}, true);
	}

	public override void OnFocus()
	{
		base.OnFocus();
		if (sRepopulateOnFocus)
		{
			sRepopulateOnFocus = false;
			Populate();
		}
	}

	public void OnClickOffersTab()
	{
		ShowTab(TabType.Offers);
	}

	public void OnClickCashTab()
	{
		ShowTab(TabType.Cash);
	}

	public void OnClickGoldTab()
	{
		ShowTab(TabType.Gold);
	}

	public void ShowTab(TabType _tab)
	{
		mTab = _tab;
		if (TabRoots != null)
		{
			for (int i = 0; i < TabRoots.Length; i++)
			{
				if (TabRoots[i] != null)
				{
					TabRoots[i].SetActive(i == (int)_tab - 1);
				}
			}
		}
	}

	// The offers badge counts the offers not opened yet.
	public void UpdateNewOfferStack()
	{
		OffersDataManager.Instance.UpdateStoreBadgeCount();
	}

	/// <summary>
	/// Makes the tiles again: the offers on sale (in the chosen order) and the grab bags, the cash packs of the
	/// currency store, and the conversion packs.
	/// </summary>
	public void Populate()
	{
		foreach (StoreTile tile in mTiles)
		{
			if (tile != null)
			{
				Destroy(tile.gameObject);
			}
		}
		mTiles.Clear();
		DateTime now = TFUtils.ServerTimeUtc;

		List<OffersData> offers = OffersDataManager.Instance.GetActiveOffers();
		if (mSort == OfferSortType.WeaponFirst)
		{
			// A stable sort, so offers keep the blueprint order within each group.
			List<OffersData> weaponFirst = offers.FindAll(HoldsWeapon);
			weaponFirst.AddRange(offers.FindAll(o => !HoldsWeapon(o)));
			offers = weaponFirst;
		}
		foreach (OffersData offer in offers)
		{
			StoreOfferTile tile = AddTile(OfferTilePrefab, OffersGrid, offer.ID);
			if (tile != null)
			{
				tile.Setup(OnClickOfferTile, offer, mTiles.Count - 1, offer.StartDate, offer.EndDate, GetPriceText(StoreDataManager.Instance.GetData(offer.HardCurrencyPackageID, true)));
			}
		}

		foreach (GrabBag bag in new List<GrabBag>(Singleton<GrabBagManager>.Instance.purchaseableGrabBags.Values))
		{
			StoreOfferTile tile = AddTile(OfferTilePrefab, OffersGrid, bag.ID);
			if (tile != null)
			{
				Singleton<GrabBagManager>.Instance.AddGrabBagSellPanel(OnClickGrabBagTile, tile.gameObject, null, bag.ID, tile);
			}
		}

		foreach (StoreData pack in StoreDataManager.Instance.GetActiveDataForCurrencyStore(now))
		{
			StoreCashTile tile = AddTile(CashTilePrefab, CashGrid, pack.ID);
			if (tile != null)
			{
				KFFIAPProduct product = LORNETIASingleton<WPIAPManager>.Instance.getProduct(pack.ProductID);
				string price = GetPriceText(pack);
				tile.Setup(OnClickCashTile, mTiles.Count - 1, pack.ID, pack.PackageImage, pack.ProductID, pack.Name, price, price, pack.CurrencyCountTo, false, false, false, pack.CurrencyCountTo, pack.EndDate, product, pack.PriceInUSD, pack.PriceInUSD);
			}
		}

		StoreAdTile video = AddTile(VideoTilePrefab, CashGrid, "video");
		if (video != null)
		{
			video.Setup(null, mTiles.Count - 1);
		}
		StoreAdTile offerWall = AddTile(OfferWallTilePrefab, CashGrid, "offerwall");
		if (offerWall != null)
		{
			offerWall.Setup(null, mTiles.Count - 1);
		}

		foreach (StoreData pack in StoreDataManager.Instance.GetDatabase())
		{
			if (!pack.ConversionStoreItem || !pack.IsActive(now))
			{
				continue;
			}
			StoreGoldTile tile = AddTile(GoldTilePrefab, GoldGrid, pack.ID);
			if (tile != null)
			{
				tile.Setup(OnClickGoldTile, mTiles.Count - 1, pack);
			}
		}
		UpdateNewOfferStack();
	}

	// A tile is named after its template and its row, e.g. "GoldTile_sc_pack_small".
	T AddTile<T>(T _prefab, Transform _parent, string _id) where T : StoreTile
	{
		if (_prefab == null)
		{
			return null;
		}
		T tile = Instantiate(_prefab.gameObject, _parent != null ? _parent : transform).GetComponent<T>();
		tile.gameObject.SetActive(true);
		tile.name = _prefab.name + "_" + _id;
		mTiles.Add(tile);
		return tile;
	}

	static bool HoldsWeapon(OffersData _offer)
	{
		foreach (RewardEntry bonus in _offer.Bonuses)
		{
			if (DataManagerCore<WeaponDataManager, WeaponData>.Instance.GetData(bonus.GetItemID(), true) != null)
			{
				return true;
			}
		}
		return false;
	}

	// The app store's price when it gave one, else the blueprint's US price.
	static string GetPriceText(StoreData _pack)
	{
		if (_pack == null)
		{
			return string.Empty;
		}
		KFFIAPProduct product = LORNETIASingleton<WPIAPManager>.Instance.getProduct(_pack.ProductID);
		if (product != null && !string.IsNullOrEmpty(product.priceFormatted))
		{
			return product.priceFormatted;
		}
		return string.Format("${0}.{1:00}", _pack.PriceInUSD / 100, _pack.PriceInUSD % 100);
	}

	static KFFIAPProduct GetOfferProduct(OffersData _offer)
	{
		StoreData pack = StoreDataManager.Instance.GetData(_offer.HardCurrencyPackageID, true);
		return pack == null ? null : LORNETIASingleton<WPIAPManager>.Instance.getProduct(pack.ProductID);
	}

	void OnClickOfferTile(StoreTile _tile)
	{
		StoreOfferTile tile = (StoreOfferTile)_tile;
		StoreConfirmModals.Show(TabType.Offers, OnOfferConfirmed, tile.offersData, GetOfferProduct(tile.offersData));
	}

	// A grab bag opens its own screen, where it is bought and opened.
	void OnClickGrabBagTile(StoreTile _tile)
	{
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		info.Add("grabbag", ((StoreOfferTile)_tile).grabBagInfo);
		info.Add("grabbag_mode", GrabBagMode.Store);
		Singleton<UIManager>.Instance.QueuePush(GrabBagController.prefabName, info);
	}

	void OnClickCashTile(StoreTile _tile)
	{
		StoreCashTile tile = (StoreCashTile)_tile;
		StoreConfirmModals.Show(TabType.Cash, OnCashConfirmed, tile, tile.itemData);
	}

	void OnClickGoldTile(StoreTile _tile)
	{
		StoreGoldTile tile = (StoreGoldTile)_tile;
		StoreData pack = StoreDataManager.Instance.GetData(tile.packageID);
		StoreConfirmModals.ShowSingleConvertConfirmModal(OnGoldConfirmed, tile, pack, pack.CurrencyCountTo);
	}

	// An accepted offer is bought through the app store as its currency package.
	static void OnOfferConfirmed(bool _accepted, object _param)
	{
		OffersData offer = _param as OffersData;
		if (!_accepted || offer == null)
		{
			return;
		}
		StoreData pack = StoreDataManager.Instance.GetData(offer.HardCurrencyPackageID, true);
		if (pack != null)
		{
			LORNETIASingleton<WPIAPManager>.Instance.PurchaseProduct(pack.ProductID, pack.ID, offer.ID);
		}
	}

	static void OnCashConfirmed(bool _accepted, object _param)
	{
		StoreCashTile tile = _param as StoreCashTile;
		if (_accepted && tile != null)
		{
			LORNETIASingleton<WPIAPManager>.Instance.PurchaseProduct(tile.productID, tile.packageID);
		}
	}

	// The server takes the price and gives the pack; the confirm modal has checked the balance.
	void OnGoldConfirmed(bool _accepted, object _param)
	{
		StoreGoldTile tile = _param as StoreGoldTile;
		if (!_accepted || tile == null)
		{
			return;
		}
		StoreData pack = StoreDataManager.Instance.GetData(tile.packageID);
		Singleton<CurrencyManager>.Instance.ConvertCurrency(pack.ID, (bool _success, Dictionary<string, object> _dict) =>
		{
			if (!_success)
			{
				Debug.Log("StoreMain: conversion " + pack.ID + " refused");
			}
		}, pack.CurrencyCountTo);
	}

	/// <summary>
	/// Splits the time until _end into days, hours, minutes and seconds; false once it has passed.
	/// </summary>
	public static bool GetTimeLeft(DateTime _end, out int days, out int hours, out int minutes, out int seconds)
	{
		TimeSpan left = _end - TFUtils.ServerTimeUtc;
		if (left.TotalSeconds <= 0)
		{
			days = hours = minutes = seconds = 0;
			return false;
		}
		days = left.Days;
		hours = left.Hours;
		minutes = left.Minutes;
		seconds = left.Seconds;
		return true;
	}

	/// <summary>
	/// Puts the sprite on the image, sized to fit the image's first size with the sprite's own
	/// shape; _sizes keeps each image's first size.
	/// </summary>
	public static void SetSprite(Image image, Sprite sprite, ref Dictionary<Image, Vector2> _sizes)
	{
		if (image == null)
		{
			return;
		}
		image.sprite = sprite;
		if (sprite != null)
		{
			FitToSize(image, sprite.rect.width, sprite.rect.height, _sizes);
		}
	}

	/// <summary>
	/// Hands the image to the load function, which calls back with the loaded texture; the image is
	/// then fitted like SetSprite does.
	/// </summary>
	public static void LoadSpriteToImage(Image image, Action<Image, Action<string, Texture, object>, object> loadSpriteFunction, ref Dictionary<Image, Vector2> _sizes)
	{
		if (image == null || loadSpriteFunction == null)
		{
			return;
		}
		Dictionary<Image, Vector2> sizes = _sizes;
		GetFirstSize(image, sizes);
		loadSpriteFunction(image, (string _path, Texture _texture, object _param) =>
		{
			if (_texture != null)
			{
				FitToSize(image, _texture.width, _texture.height, sizes);
			}
		}, null);
	}

	static Vector2 GetFirstSize(Image image, Dictionary<Image, Vector2> _sizes)
	{
		Vector2 size;
		if (!_sizes.TryGetValue(image, out size))
		{
			size = image.rectTransform.sizeDelta;
			_sizes[image] = size;
		}
		return size;
	}

	// The largest size with the art's shape that fits the first size: 200 by 100 art in a 100 by
	// 100 image becomes 100 by 50.
	static void FitToSize(Image image, float _width, float _height, Dictionary<Image, Vector2> _sizes)
	{
		Vector2 size = GetFirstSize(image, _sizes);
		if (_width <= 0f || _height <= 0f)
		{
			return;
		}
		float scale = Mathf.Min(size.x / _width, size.y / _height);
		image.rectTransform.sizeDelta = new Vector2(_width * scale, _height * scale);
	}
}
