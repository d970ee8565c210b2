using System.Collections;
using System.Collections.Generic;
using TMPro;
using MisaFen;

/// <summary>
/// The modal that confirms a weapon upgrade: it shows the level the weapon goes from and to and
/// the soft currency it costs. Confirming sends the upgrade with the weapons it consumes to the
/// server; on success the weapon cache reloads the weapon when it is focused again.
/// </summary>
public class WeaponUpgradeModalController : PopupContentScreen
{
	public const string prefabName = "frontEnd_weapon_upgrade_modal";
	const string infoWeapon = "weapon";
	const string infoConsumed = "consumed";
	const string infoFromLevel = "fromLevel";
	const string infoToLevel = "toLevel";
	const string infoCost = "cost";

	public LORNETIATextMeshProUGUI LevelText;
	public LORNETIATextMeshProUGUI CostText;

	WeaponItem weapon;
	string[] consumedIds = new string[0];
	int cost;

	public static void OpenWeaponUpgradeModal(WeaponItem weapon, string[] consumedIds, int fromLevel, int toLevel, int cost)
	{
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		info.Add(infoWeapon, weapon);
		info.Add(infoConsumed, consumedIds);
		info.Add(infoFromLevel, fromLevel);
		info.Add(infoToLevel, toLevel);
		info.Add(infoCost, cost);
		Singleton<UIManager>.Instance.QueuePush(prefabName, info);
	}

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		weapon = info.TryGet<WeaponItem>(infoWeapon);
		consumedIds = info.TryGet<string[]>(infoConsumed) ?? new string[0];
		cost = info.TryGet<int>(infoCost);
		SetTitle("!!WEAPON_IMPROVE");
		if (LevelText != null)
		{
			LevelText.text = LORNETIALocalization.Get("!!LV") + info.TryGet<int>(infoFromLevel) + " > " + LORNETIALocalization.Get("!!LV") + info.TryGet<int>(infoToLevel);
		}
		if (CostText != null)
		{
			CostText.text = cost.ToString();
		}
		return base.PushRoutine(info);
	}

	/// <summary>
	/// Refuses, with the shortfall popup, when the player no longer has the cost; else closes when
	/// the server has answered.
	/// </summary>
	public void OnClickConfirm()
	{
		if (cost > Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.SoftCurrency)
		{
			string body = LORNETIALocalization.Get("!!ERR_NOT_ENOUGH_CURRENCY")
				.Replace("<currency>", DataManagerCore<CurrencyDataManager, CurrencyData>.Instance.GetData("SoftCurrency", true).CurrencyName)
				.Replace("<purpose>", LORNETIALocalization.Get("!!WEAPON_IMPROVE"));
			Singleton<SimplePopupController>.Instance.ShowNotEnoughSoftCurrency(body, cost, true, LORNETIALocalization.Get("!!Err_Not_Enough_Coin"));
			return;
		}
		WeaponCacheTabController.UpgradeWeapon(weapon.UniqueID, consumedIds, delegate(bool success, Dictionary<string, object> dict)
		{
			// The cache under this popup stays in place, so it takes the focus back here and, flagged,
			// reloads the weapons.
			if (success)
			{
				WeaponCacheTabController.SetWeaponUpgradedFlag();
			}
			CloseScreen();
			WeaponCacheTabController cache = UITabManager.GetActiveTab<WeaponCacheTabController, RosterHubController>();
			if (cache != null)
			{
				cache.OnFocus();
			}
		});
	}
}
