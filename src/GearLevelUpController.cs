using System.Collections;
using System.Collections.Generic;
using TMPro;
using MisaFen;

/// <summary>
/// The screen that raises a superstar's gear level once all slots of its tier are filled: it
/// shows the tier's upgrade cost, and the upgrade button sends the upgrade to the server when the
/// player holds the cost; without it, it refuses with a message.
/// </summary>
public class GearLevelUpController : PopupContentScreen
{
	const string infoJaeger = "jaeger_item";

	public LORNETIATextMeshProUGUI CostText;

	WrestlerItem mWrestler;
	ItemDataStrings mCost;

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		mWrestler = info.TryGet<WrestlerItem>(infoJaeger);
		JaegerGroupGearData gear = mWrestler == null ? null : JaegerGearDataDataManager.Instance.GetData(mWrestler.Form.GroupID, true);
		mCost = gear == null || mWrestler.GearLevel < 1 || mWrestler.GearLevel > gear.TierCount ? null : gear.Tiers[mWrestler.GearLevel - 1].UpgradeCost;
		SetTitle("!!GEAR_LEVEL_UP");
		if (CostText != null && mCost != null && mCost.IsValid())
		{
			CostText.text = mCost.CurrencyAmount.ToString() + " " + mCost.GetCurrencyData().CurrencyName;
		}
		return base.PushRoutine(info);
	}

	public void OnClickUpgrade()
	{
		if (mWrestler == null || !mWrestler.CanUpgradeGear())
		{
			return;
		}
		if (mCost != null && mCost.IsValid() &&
			Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrencyAmount(mCost.CurrencyID) < mCost.CurrencyAmount)
		{
			string body = LORNETIALocalization.Get("!!ERR_NOT_ENOUGH_CURRENCY")
				.Replace("<currency>", mCost.GetCurrencyData().CurrencyName)
				.Replace("<purpose>", LORNETIALocalization.Get("!!GEAR_LEVEL_UP"));
			Singleton<SimplePopupController>.Instance.ShowMessage(LORNETIALocalization.Get("!!GEAR_LEVEL_UP"), body, true);
			return;
		}
		RosterSuperstarGearController.GearLevelUpgrade(mWrestler.Form.ID, delegate(bool success, Dictionary<string, object> dict)
		{
			// The superstar under this popup takes the focus back, which plays the gear upgrade.
			RosterSuperstarHubController hub = Singleton<UIManager>.Instance.TryGetScreen<RosterSuperstarHubController>();
			if (success && hub != null)
			{
				hub.OnFocus();
			}
		});
		CloseScreen();
	}
}
