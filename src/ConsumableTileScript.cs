using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MisaFen;

/// <summary>
/// A consumable slot: the item's icon, name and count, or the empty look when the slot has no
/// item. On the battle HUD a tap uses the item.
/// </summary>
public class ConsumableTileScript : MonoBehaviour
{
	public Image consumableImage;
	public LORNETIATextMeshProUGUI nameText;
	public LORNETIATextMeshProUGUI amountText;
	public GameObject emptyRoot;
	public GameObject filledRoot;

	public ConsumableData Data { get; private set; }
	public ConsumableTileMode Mode { get; private set; }
	public int SlotIndex { get; private set; }

	/// <summary>
	/// Shows the item in the slot; data null shows an empty slot. In battle the count is what
	/// the user's team has left, elsewhere what the inventory holds.
	/// </summary>
	public void Populate(ConsumableData data, ConsumableTileMode mode, int slotIndex)
	{
		Data = data;
		Mode = mode;
		SlotIndex = slotIndex;
		if (emptyRoot != null)
		{
			emptyRoot.SetActive(data == null);
		}
		if (filledRoot != null)
		{
			filledRoot.SetActive(data != null);
		}
		if (data == null)
		{
			return;
		}
		CurrencyData currency = data.ConsumableCurrency;
		if (consumableImage != null && currency != null)
		{
			currency.LoadTextureToImage(consumableImage);
		}
		if (nameText != null)
		{
			nameText.text = currency != null ? currency.CurrencyName : data.ID;
		}
		if (amountText != null)
		{
			amountText.text = GetCount().ToString();
		}
	}

	int GetCount()
	{
		if (Mode == ConsumableTileMode.BattleHud || Mode == ConsumableTileMode.Battle)
		{
			WPGame.TeamInfo.ConsumableInfo info = Singleton<WPGame>.Instance.Teams[0].GetConsumableInfo(Data.ID);
			return info != null ? (int)info.count : 0;
		}
		return Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrencyAmount(Data.CurrencyID);
	}

	public void OnClickConsumable()
	{
		if (Data != null && Mode == ConsumableTileMode.BattleHud && GetCount() > 0)
		{
			Singleton<BattleHUDControllerATL>.Instance.UseConsumable(Data.ID);
		}
	}
}
