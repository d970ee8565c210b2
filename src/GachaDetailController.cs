using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MisaFen;
using TMPro;

/// <summary>
/// The screen of one gacha event ("frontEnd_gacha_details"), pushed with its "eventStatus" and the
/// server's "eventInfo": its name, the price of one draw and of MultiDrawCount draws in its
/// currency, what the player holds of that currency, and its loot table. A draw that the player
/// can pay for goes to the server; its rewards then show on the results screen; the drop rates
/// button lists the chance of each reward of the loot table. SSPreviewController
/// is the camera of the superstar preview beside the loot.
/// </summary>
public class GachaDetailController : UIScreen
{
	public const string prefabName = "frontEnd_gacha_details";
	public const string RESULT_PREFAB = "frontEnd_gacha_result";
	public const string LOOT_TABLE_PREFAB = "frontEnd_gacha_loot_table";

	public int MultiDrawCount = 10;

	public LORNETIATextMeshProUGUI NameText;
	public LORNETIATextMeshProUGUI SingleCostText;
	public LORNETIATextMeshProUGUI MultiCostText;
	public LORNETIATextMeshProUGUI HeldText;
	public GachaLootTableNestedScript LootTable;
	public Camera SSPreviewController;

	GachaEventStatus mEventStatus;
	GachaDetailInfo mEventInfo;
	bool mOpening;

	public GachaEventStatus GetSelectedGacha()
	{
		return mEventStatus;
	}

	public GachaDetailInfo GetSelectedGachaInfo()
	{
		return mEventInfo;
	}

	public override void Setup()
	{
	}

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		mEventStatus = info.TryGet<GachaEventStatus>("eventStatus");
		mEventInfo = info.TryGet<GachaDetailInfo>("eventInfo");
		Populate();
		return base.PushRoutine(info);
	}

	public override void OnFocus()
	{
		base.OnFocus();
		Populate();
	}

	void Populate()
	{
		if (mEventStatus == null)
		{
			return;
		}
		GachaEventData gachaEvent = mEventStatus.Event;
		if (NameText != null)
		{
			NameText.text = LORNETIALocalization.Get(gachaEvent.Name);
		}
		if (SingleCostText != null)
		{
			SingleCostText.text = GetPrice(1).ToString();
		}
		if (MultiCostText != null)
		{
			MultiCostText.text = GetPrice(MultiDrawCount).ToString();
		}
		if (HeldText != null)
		{
			HeldText.text = GetHeld().ToString();
		}
		if (LootTable != null && gachaEvent.WeightTable != null)
		{
			LootTable.Populate(mEventStatus);
		}
	}

	public int GetPrice(int draws)
	{
		return mEventStatus == null ? 0 : mEventStatus.Event.Cost * draws;
	}

	// What the player holds of the event's currency.
	int GetHeld()
	{
		CurrencyData currency = mEventStatus.Event.Currency;
		return currency == null ? 0 : Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrencyAmount(currency.ID);
	}

	public void OnClickOpenSingle()
	{
		Open(1);
	}

	public void OnClickOpenMulti()
	{
		Open(MultiDrawCount);
	}

	/// <summary>
	/// Draws count times when the player can pay for it; else says what is missing.
	/// </summary>
	public void Open(int count)
	{
		if (mOpening || mEventStatus == null)
		{
			return;
		}
		CurrencyData currency = mEventStatus.Event.Currency;
		if (currency == null || GetHeld() < GetPrice(count))
		{
			string name = currency == null ? string.Empty : currency.CurrencyName;
			Singleton<SimplePopupController>.Instance.ShowMessage(LORNETIALocalization.Get("!!GACHA_NOT_ENOUGH_CURRENCY").Replace("<currency>", name),
				LORNETIALocalization.Get("!!ERR_NOT_ENOUGH_CURRENCY").Replace("<currency>", name).Replace("<purpose>", LORNETIALocalization.Get("!!BUTTON_GACHA")));
			return;
		}
		mOpening = true;
		bool useToken = currency.CurrencyCategory == CurrencyCategoryEnum.GachaToken;
		Singleton<GachaManager>.Instance.OpenGacha(mEventStatus, useToken, count, 0, OnOpened);
	}

	void OnOpened(bool success, Dictionary<string, object> record)
	{
		mOpening = false;
		GachaManager manager = Singleton<GachaManager>.Instance;
		if (!success || !manager.HasRewards())
		{
			Singleton<SimplePopupController>.Instance.ShowMessage(LORNETIALocalization.Get("!!SERVER_ERROR"), LORNETIALocalization.Get("!!WARNING_CONNECTIONERROR_DESC"));
			return;
		}
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		info.Add("rewards", manager.ArrangeRewardOrder(new List<RewardEntry>(manager.RewardEntries)));
		info.Add("gachaName", mEventStatus.Event.Name);
		Singleton<UIManager>.Instance.QueuePush(RESULT_PREFAB, info);
	}

	// The chance of each reward of the event's loot table.
	public void OnClickDropRates()
	{
		if (mEventStatus != null && mEventStatus.Event.WeightTable != null)
		{
			GachaProbabilityListController.ShowGachaProbabilityListPopup(mEventStatus.Event.WeightTable);
		}
	}

	public void OnClickLootTable()
	{
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		info.Add(GachaLootTableController.GACHA_EVENT, mEventStatus);
		Singleton<UIManager>.Instance.QueuePush(LOOT_TABLE_PREFAB, info);
	}
}
