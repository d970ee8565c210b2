using System.Collections;
using System.Collections.Generic;
using MisaFen;
using TMPro;
using UnityEngine;

/// <summary>
/// Screen for editing the faction: its name, headline and logo; the logo tiles keep a link back
/// to it.
/// </summary>
public class FactionEditController : PopupContentScreen
{
	public const string PREFAB_NAME = "frontEnd_faction_edit";

	[SerializeField]
	private LORNETIATextMeshProUGUI logoName;

	public override IEnumerator PushRoutine(ScreenInfo info)
	{
		SetTitle(Singleton<AllianceManager>.Instance.PlayerAlliance.Name);
		ShowLogo();
		return base.PushRoutine(info);
	}

	private void ShowLogo()
	{
		logoName.text = LORNETIALocalization.Get(AllianceLogoDataManager.Instance.GetLogoData(Singleton<AllianceManager>.Instance.PlayerAlliance.Symbol).Name);
	}

	/// <summary>
	/// Opens the logo popup on the faction's logo; the logo confirmed there becomes the faction's.
	/// </summary>
	public void OnClickChooseLogo()
	{
		ScreenInfo info = new ScreenInfo();
		info.Add(FactionChooseLogoController.INFO_LOGO_DATA, AllianceLogoDataManager.Instance.GetLogoData(Singleton<AllianceManager>.Instance.PlayerAlliance.Symbol));
		info.Add(FactionChooseLogoController.INFO_LOGO_SELECT_CALLBACK, new System.Action<AllianceLogoData>(OnLogoChosen));
		Singleton<UIManager>.Instance.QueuePush(FactionChooseLogoController.PREFAB_NAME, info);
	}

	private void OnLogoChosen(AllianceLogoData logo)
	{
		Multiplayer.Multiplayer.SetAllianceLogo(Singleton<SessionManager>.Instance.theSession, Singleton<AllianceManager>.Instance.PlayerAlliance.ID, logo.Filename, delegate(bool success, Dictionary<string, object> dict)
		{
			if (success)
			{
				Singleton<AllianceManager>.Instance.ProcessAllianceData(dict);
				ShowLogo();
			}
		}).Execute();
	}
}
