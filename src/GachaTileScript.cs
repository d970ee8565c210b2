using System;
using UnityEngine;
using MisaFen;
using TMPro;

/// <summary>
/// A tile of the gacha list: the event's name and price, its new badge, the time left of a
/// limited-time event, and the draws that the player's tokens for it pay for. A tap on the tile
/// opens the event (GachaTileData.OnClick).
/// </summary>
public class GachaTileScript : MonoBehaviour
{
	public LORNETIATextMeshProUGUI NameText;
	public LORNETIATextMeshProUGUI CostText;
	public LORNETIATextMeshProUGUI TimerText;
	public GameObject TimerRoot;
	public GameObject NewBadge;
	// Shown with the count while the player's tokens pay for a draw.
	public GameObject ClaimableBadge;
	public LORNETIATextMeshProUGUI ClaimableCountText;

	GachaTileData mData;

	public GachaTileData Data
	{
		get { return mData; }
	}

	public void Populate(GachaTileData data)
	{
		mData = data;
		GachaEventData gachaEvent = data.eventStatus.Event;
		if (NameText != null)
		{
			NameText.text = LORNETIALocalization.Get(gachaEvent.Name);
		}
		if (CostText != null)
		{
			CostText.text = gachaEvent.Cost.ToString();
		}
		if (NewBadge != null)
		{
			NewBadge.SetActive(data.isNew);
		}
		if (TimerRoot != null)
		{
			TimerRoot.SetActive(IsTimed());
		}
		int claimable = GetClaimableSpinCount();
		if (ClaimableBadge != null)
		{
			ClaimableBadge.SetActive(claimable > 0);
		}
		if (ClaimableCountText != null)
		{
			ClaimableCountText.text = claimable.ToString();
		}
		UpdateTimer();
	}

	void Update()
	{
		UpdateTimer();
	}

	bool IsTimed()
	{
		return mData != null && mData.eventStatus.LimitedTimeGacha && !mData.eventStatus.Event.HideTimer;
	}

	void UpdateTimer()
	{
		if (TimerText == null || !IsTimed())
		{
			return;
		}
		TimeSpan left = mData.eventStatus.Event.EndTime - TFUtils.ServerTimeUtc;
		TimerText.text = PlayerInfoScript.BuildSeasonDaysString((int)Math.Min(int.MaxValue, Math.Max(0.0, left.TotalSeconds)));
	}

	/// <summary>
	/// The event's ID; empty before the tile is filled.
	/// </summary>
	public string GetGachaID()
	{
		return mData == null ? string.Empty : mData.eventStatus.Event.ID;
	}

	/// <summary>
	/// How many draws the player's gacha tokens for this event pay for; 0 for an event paid in
	/// another currency.
	/// </summary>
	public int GetClaimableSpinCount()
	{
		if (mData == null)
		{
			return 0;
		}
		GachaEventData gachaEvent = mData.eventStatus.Event;
		if (gachaEvent.Currency == null || gachaEvent.Currency.CurrencyCategory != CurrencyCategoryEnum.GachaToken)
		{
			return 0;
		}
		int held = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetActiveGachaTokenCount(gachaEvent.Currency.ID);
		return held / Mathf.Max(1, gachaEvent.Cost);
	}

	public void OnClick()
	{
		if (mData != null)
		{
			mData.OnClick();
		}
	}
}
