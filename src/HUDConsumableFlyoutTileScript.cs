/*
 * Shows one consumable's image, name, parsed ability description and held count, and asks the
 * battle HUD to use it when tapped. Populate stores the ID that OnClickConsumable looks up later,
 * so Populate must run before a tap is handled.
 */
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HUDConsumableFlyoutTileScript : MonoBehaviour
{
	public Image consumableImage;

	public TMPro.LORNETIATextMeshProUGUI nameText;

	public LORNETIATextMeshProUGUI amountText;

	public TMPro.LORNETIATextMeshProUGUI descriptionText;

	private string consumableId;

	public HUDConsumableFlyoutTileScript()
	{
	}

	public void Populate(ConsumableData consumable)
	{
		this.consumableId = consumable.ID;
		if (this.consumableImage != null && consumable.ConsumableCurrency != null)
		{
			consumable.ConsumableCurrency.LoadTextureToImage(this.consumableImage);
		}
		// These checks test the label's current text rather than the label object, so a label
		// whose text is null is left unchanged.
		if (this.nameText.text != null && consumable.ConsumableCurrency != null)
		{
			this.nameText.text = consumable.ConsumableCurrency.CurrencyName;
		}
		if (this.descriptionText.text != null)
		{
			// The description comes from an AbilityItem built over the consumable's ability; a
			// null parse result becomes an empty string.
			AbilityItem abilityItem = new AbilityItem(consumable.ConsumableAbility, false, true);
			this.descriptionText.text = abilityItem.GetParsedDescription() ?? string.Empty;
		}
		if (this.amountText.text != null)
		{
			// Shows the count held by team 0, or zero when team 0 has no entry
			// for this ID.
			WPGame.TeamInfo.ConsumableInfo consumableInfo = Singleton<WPGame>.Instance.Teams[0].GetConsumableInfo(this.consumableId);
			int num = consumableInfo != null ? (int)consumableInfo.count : 0;
			this.amountText.text = num.ToString();
		}
	}

	public void OnClickConsumable()
	{
		WPGame.TeamInfo.ConsumableInfo consumableInfo = Singleton<WPGame>.Instance.
			Teams[0].GetConsumableInfo(this.consumableId);
		// A use is requested only when team 0 has an entry for this ID with a positive count;
		// otherwise the tap does nothing.
		if (consumableInfo == null || (int)consumableInfo.count <= 0)
		{
			return;
		}
		Singleton<BattleHUDControllerATL>.Instance.UseConsumable(this.consumableId);
	}
}
