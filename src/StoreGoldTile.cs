using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// A conversion pack of the store's gold tab: what it gives, for how much premium currency.
/// </summary>
public class StoreGoldTile : StoreTile
{
	public LORNETIATextMeshProUGUI ProductName;
	public LORNETIATextMeshProUGUI RewardLabel;
	public LORNETIATextMeshProUGUI CostLabel;
	public Image GoldImage;

	public string packageID { get; private set; }

	public void Setup(OnProcess process, int idx, StoreData data)
	{
		base.Setup(process, idx);
		packageID = data.ID;
		if (ProductName != null)
		{
			ProductName.text = data.Name;
		}
		if (RewardLabel != null)
		{
			RewardLabel.text = data.CurrencyCountTo.ToString();
		}
		if (CostLabel != null)
		{
			CostLabel.text = data.CurrencyCountFrom.ToString();
		}
	}
}
