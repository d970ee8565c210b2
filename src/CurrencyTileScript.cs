using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MisaFen;

/// <summary>
/// A currency reward tile: its icon and, in WithAmount mode, the amount. A tap calls
/// OnClickCallback; OnClickDefault opens the item info popup.
/// </summary>
public class CurrencyTileScript : MonoBehaviour
{
	public enum TileMode
	{
		WithAmount,
		NoAmount
	}

	public delegate void CallbackDelegate(CurrencyTileScript _tile);

	[SerializeField] private Image Icon;
	[SerializeField] private LORNETIATextMeshProUGUI val_Amount;

	public TileMode mode = TileMode.WithAmount;
	public CallbackDelegate OnClickCallback;

	public RewardEntry Reward { get; private set; }

	public void Populate(RewardEntry reward)
	{
		Reward = reward;
		reward.LoadItemTextureToImage(Icon);
		val_Amount.gameObject.SetActive(mode == TileMode.WithAmount);
		val_Amount.text = "x" + reward.Amount;
	}

	public void OnClickDefault(CurrencyTileScript _tile)
	{
		InventoryModalsScript.ShowReward(_tile.Reward, false);
	}

	public void OnClick()
	{
		if (OnClickCallback != null)
		{
			OnClickCallback(this);
		}
	}
}
