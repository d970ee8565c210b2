using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MisaFen;

/// <summary>
/// A skin reward tile: the skin's picture and name. A tap calls OnClickCallback; ShowItemPopup
/// opens the item info popup.
/// </summary>
public class SkinTileScript : MonoBehaviour
{
	public delegate void CallbackDelegate(SkinTileScript _tile);

	[SerializeField] private Image SkinImage;
	[SerializeField] private LORNETIATextMeshProUGUI val_Name;

	public CallbackDelegate OnClickCallback;

	public RewardEntry Reward { get; private set; }

	public void Populate(RewardEntry reward)
	{
		Reward = reward;
		reward.LoadItemTextureToImage(SkinImage);
		val_Name.text = LORNETIALocalization.Get(reward.GetItemName());
	}

	public void ShowItemPopup(SkinTileScript _tile)
	{
		InventoryModalsScript.ShowReward(_tile.Reward, true);
	}

	public void OnClick()
	{
		if (OnClickCallback != null)
		{
			OnClickCallback(this);
		}
	}
}
