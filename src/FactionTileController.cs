using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A faction's tile: name, logo, headline, level, power and members out of the most it may have. A tap
/// calls the data's onClick.
/// </summary>
public class FactionTileController : MonoBehaviour, IPointerClickHandler
{
	public LORNETIATextMeshProUGUI NameText;
	public LORNETIATextMeshProUGUI HeadlineText;
	public LORNETIATextMeshProUGUI LogoText;
	public LORNETIATextMeshProUGUI LevelText;
	public LORNETIATextMeshProUGUI PowerText;
	public LORNETIATextMeshProUGUI MemberCountText;

	public FactionTileData Data { get; private set; }


	// showMisMatchDialog is taken for the callers; the tile shows no dialog of its own.
	public void Populate(FactionTileData data, bool showMisMatchDialog = false)
	{
		Data = data;
		if (NameText != null)
		{
			NameText.text = data.Alliance.Name;
		}
		if (HeadlineText != null)
		{
			HeadlineText.text = data.Alliance.Headline;
		}
		if (LogoText != null)
		{
			LogoText.text = LORNETIALocalization.Get(AllianceLogoDataManager.Instance.GetLogoData(data.Alliance.Symbol).Name);
		}
		UpdateFactionLevel();
		UpdateFactionPower((int)data.Alliance.Power);
		UpdateMemberCount();
	}

	public void UpdateFactionLevel()
	{
		if (LevelText != null && Data != null)
		{
			LevelText.text = Data.Alliance.Level.ToString();
		}
	}

	public void UpdateFactionPower(int power)
	{
		if (PowerText != null)
		{
			PowerText.text = LORNETIALocalization.GetFormattedNumber(power);
		}
	}

	public void UpdateMemberCount()
	{
		if (MemberCountText != null && Data != null)
		{
			MemberCountText.text = Data.Alliance.MemberCount + " / " + Data.Alliance.MaxMemberCount;
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (Data != null)
		{
			Data.Click();
		}
	}
}
