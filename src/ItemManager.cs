/*
 * Builds reward UI from a RewardEntry. PopulateItemPanel instantiates a tile prefab under a
 * parent, picked by the item's type, and then configures that tile. LoadItemSpriteToImage fills an
 * Image with the reward's art and reports the reward's amount. Tiles are built for posters,
 * currencies and skins, while weapons and any other type return null.
 */
using MisaFen;
using UnityEngine;
using UnityEngine.UI;

public class ItemManager : Singleton<ItemManager>
{
	[SerializeField] private GameObject PosterTilePrefab;
	[SerializeField] private GameObject TokenTilePrefab;
	[SerializeField] private GameObject CurrencyTilePrefab;
	[SerializeField] private GameObject SkinTilePrefab;
	
	public ItemManager() {
	}

	public GameObject PopulateItemPanel(GameObject _parent, RewardEntry _reward, PosterTileMode _poster_mode, CurrencyTileScript.TileMode _currency_mode = CurrencyTileScript.TileMode.WithAmount, bool isGachaReveal = false, bool showInvPopup = false) {
		// A reward without an item gets no tile, and the caller receives null.
		if (_reward.ItemRewarded == null)
			return null;

		InventoryItemType _type = _reward.ItemRewarded.ItemType;
		switch(_type) {
			case InventoryItemType.Poster:
				GameObject poster_tile = _parent.InstantiateAsChild(PosterTilePrefab);
				PosterTileScript nts = poster_tile.GetComponent<PosterTileScript>();
				nts.TileMode = _poster_mode;
				nts.Populate(_reward);
				
				return poster_tile;
			case InventoryItemType.Currency:
				GameObject currency_tile = _parent.InstantiateAsChild(CurrencyTilePrefab);
				CurrencyTileScript ctts = currency_tile.GetComponent<CurrencyTileScript>();
				ctts.mode = _currency_mode;
				ctts.Populate(_reward);
				// showInvPopup is applied after isGachaReveal, so when both are true the default
				// click handler is set again.
				if(isGachaReveal)
				{
					ctts.OnClickCallback = null;
				}
				if (showInvPopup) {
					ctts.OnClickCallback = ctts.OnClickDefault;
				}
				return currency_tile;
			case InventoryItemType.Skin:
				GameObject skin_tile = _parent.InstantiateAsChild(SkinTilePrefab);
				SkinTileScript stts = skin_tile.GetComponent<SkinTileScript>();
				stts.Populate(_reward);
				// Skin tiles open the item popup unless this is a gacha reveal, but showInvPopup
				// turns the popup back on even then.
				if(!isGachaReveal)
				{
					stts.OnClickCallback = stts.ShowItemPopup;
				}
				if (showInvPopup) {
					stts.OnClickCallback = stts.ShowItemPopup;
				}
				return skin_tile;
			case InventoryItemType.Weapon:
				return null;
			default:
				break;
		}
		return null;
	}

	/// <summary>
	/// This method is only for use in the single reward scene or anywhere else that doesn't test poster texture availability
	/// </summary>
	/// <param name="image">Image.</param>
	/// <param name="re">Re.</param>
	/// <param name="_amount">Amount for ui scroll popout.</param>
	public void LoadItemSpriteToImage(Image image, RewardEntry re, out int _amount){
		// The amount is assigned before the null-image check, so the out value is set on every
		// path.
		_amount = re.Amount;
		if (image == null){
			return;
		}

		Sprite reward_sprite = null;
		string textureName = null;
		if (re.ItemRewarded != null){
			switch (re.ItemRewarded.ItemType){
			case InventoryItemType.Poster:
				{
					if (re.ItemRewarded.Poster != null){
						textureName = re.ItemRewarded.Poster.PosterTexture;
					}
				}
				break;
			case InventoryItemType.Currency:
				{
					if (re.ItemRewarded.Currency != null){
						re.ItemRewarded.Currency.LoadTextureToImage(image);
					}
					// The image is shown here even when Currency is null.
					image.gameObject.SetActive(true);
				}
				break;
			}
		}
			
		if (reward_sprite != null){
			image.sprite = reward_sprite;
			image.gameObject.SetActive(true);
			image.enabled = true;

		}
		else if (!string.IsNullOrEmpty(textureName)){
			// Only the poster case sets a texture name, so this on-demand load runs just for
			// posters that have a texture, and other types leave the image as it was.
			LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage(textureName, image, null, null, false, true);
		}
	}
}
