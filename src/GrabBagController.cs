using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MisaFen;
using TMPro;

/// <summary>
/// The grab bag screen ("frontEnd_grabBag"), pushed with its "grabbag" (a GrabBagInfo) and its
/// "grabbag_mode" (a GrabBagMode, Store when none is given): the bag's name, description and
/// price, and a row for each group of the items that its pools hold, titled by the group's mystery
/// bag data. Outside the info view the grab button buys and opens the bag on the server, and the
/// items drawn show below.
/// </summary>
public class GrabBagController : UIScreen
{
	public const string prefabName = "frontEnd_grabBag";

	public LORNETIATextMeshProUGUI NameText;
	public LORNETIATextMeshProUGUI DescriptionText;
	public LORNETIATextMeshProUGUI CostText;
	public Transform PoolGrid;
	public LORNETIATextMeshProUGUI PoolRowPrefab;
	public GameObject GrabButton;
	public Transform ResultGrid;

	GrabBagInfo mInfo;
	GrabBagMode mMode = GrabBagMode.Store;
	bool mOpening;

	// The items of the last bag opened here, as the server drew them.
	public List<GrabBagOpenData> OpenedItems { get; private set; }

	public override void Setup()
	{
	}

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		mInfo = info.TryGet<GrabBagInfo>("grabbag");
		if (info.KeyExists("grabbag_mode"))
		{
			mMode = info.TryGet<GrabBagMode>("grabbag_mode");
		}
		ICMultiplayer.Instance.onProcessGrabBagOpen += OnBagOpened;
		Populate();
		return base.PushRoutine(info);
	}

	void OnDestroy()
	{
		if (ICMultiplayer.HasInstance)
		{
			ICMultiplayer.Instance.onProcessGrabBagOpen -= OnBagOpened;
		}
	}

	void Populate()
	{
		GrabBagData data = mInfo == null ? null : mInfo.data;
		if (data == null)
		{
			return;
		}
		NameText.text = LORNETIALocalization.Get(data.DisplayName);
		DescriptionText.text = LORNETIALocalization.Get(data.Description);
		CostText.text = data.Cost.ToString();
		GrabButton.SetActive(mMode != GrabBagMode.InfoView && mMode != GrabBagMode.MissionReward);
		PoolGrid.DestroyAllChildren();
		foreach (GrabBagInfo.PoolGroup group in mInfo.GeneratePool())
		{
			GrabBagMysteryData mystery = group.MysteryData;
			LORNETIATextMeshProUGUI row = Instantiate(PoolRowPrefab.gameObject, PoolGrid).GetComponent<LORNETIATextMeshProUGUI>();
			row.gameObject.SetActive(true);
			row.text = mystery != null ? LORNETIALocalization.Get(mystery.Title) : LORNETIALocalization.Get(group.items[0].inventory.GetItemName());
		}
	}

	/// <summary>
	/// Buys and opens one bag when the player holds its price; else says what is missing.
	/// </summary>
	public void OnClickGrab()
	{
		GrabBagData data = mInfo == null ? null : mInfo.data;
		if (mOpening || data == null)
		{
			return;
		}
		CurrencyData currency = data.Curency;
		if (currency != null && Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrencyAmount(currency.ID) < data.Cost)
		{
			Singleton<SimplePopupController>.Instance.ShowMessage(LORNETIALocalization.Get("!!BUY"),
				LORNETIALocalization.Get("!!ERR_NOT_ENOUGH_CURRENCY").Replace("<currency>", currency.CurrencyName).Replace("<purpose>", LORNETIALocalization.Get("!!BUY")));
			return;
		}
		mOpening = true;
		Singleton<GrabBagManager>.Instance.RequestGrabBagBuyOpen(data.ID, 1, true, OnGrabDone, mMode == GrabBagMode.CashContractBag);
	}

	void OnGrabDone(bool success)
	{
		mOpening = false;
		if (!success)
		{
			Singleton<SimplePopupController>.Instance.ShowMessage(LORNETIALocalization.Get("!!SERVER_ERROR"), LORNETIALocalization.Get("!!WARNING_CONNECTIONERROR_DESC"));
		}
	}

	void OnBagOpened(List<GrabBagOpenData> items, WPAnalyticsTransaction transaction)
	{
		OpenedItems = items;
		ResultGrid.DestroyAllChildren();
		foreach (GrabBagOpenData item in items)
		{
			ItemTileScript tile = ItemTileScript.CreateItemTile(ResultGrid);
			if (tile != null)
			{
				tile.Populate(new InventoryItem(item.itemID), ItemNumberOrientation.Below, item.amount);
			}
		}
	}
}
