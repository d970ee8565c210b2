using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MisaFen;

/// <summary>
/// The item info popup: an item's picture, name, description and how many the player holds. Unless
/// opened without redirect, its find button opens the "where to find" popup for the item.
/// </summary>
public class InventoryModalsScript : PopupContentScreen
{
	public const string prefabName = "frontEnd_inventory_modal";
	const string infoReward = "reward";
	const string infoNoRedirect = "noRedirect";
	const string infoDesc = "desc";
	const string infoShowAmount = "showAmount";

	public Image ItemImage;
	public LORNETIATextMeshProUGUI DescText;
	public LORNETIATextMeshProUGUI OwnedText;
	public GameObject FindButton;

	public RewardEntry Reward { get; private set; }

	public static void ShowReward(RewardEntry reward, bool noRedirect)
	{
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		info.Add(infoReward, reward);
		info.Add(infoNoRedirect, noRedirect);
		info.Add(infoShowAmount, true);
		Singleton<UIManager>.Instance.QueuePush(prefabName, info);
	}

	/// <summary>
	/// A currency as loot: desc, when given, replaces the currency's description; a faction bonus
	/// says so in front of it. Loot has no find button.
	/// </summary>
	public static void ShowLoot(CurrencyData currency, int amount, bool showAmount, bool factionBonus, string desc)
	{
		string text = string.IsNullOrEmpty(desc) ? LORNETIALocalization.Get(currency.Description) : desc;
		if (factionBonus)
		{
			text = LORNETIALocalization.Get("!!FACTION_BONUS") + "\n" + text;
		}
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		info.Add(infoReward, new RewardEntry(currency.ID, amount));
		info.Add(infoNoRedirect, true);
		info.Add(infoDesc, text);
		info.Add(infoShowAmount, showAmount);
		Singleton<UIManager>.Instance.QueuePush(prefabName, info);
	}

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		Reward = info.TryGet<RewardEntry>(infoReward);
		SetTitle(info.TryGet<bool>(infoShowAmount) ? Reward.DisplayName : LORNETIALocalization.Get(Reward.GetItemName()));
		string desc = info.TryGet<string>(infoDesc);
		if (desc == null && Reward.ItemRewarded.Currency != null)
		{
			desc = LORNETIALocalization.Get(Reward.ItemRewarded.Currency.Description);
		}
		DescText.text = desc ?? string.Empty;
		OwnedText.text = LORNETIALocalization.Get("!!OWN") + ": " + Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrencyAmount(Reward.GetItemID());
		FindButton.SetActive(!info.TryGet<bool>(infoNoRedirect));
		Reward.LoadItemTextureToImage(ItemImage);
		return base.PushRoutine(info);
	}

	public void OnClickFind()
	{
		CloseScreen();
		FindItemController.OpenFindPopup(Reward.GetItemID(), true, Reward.Amount);
	}
}
