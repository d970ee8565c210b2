using System.Linq;
using UnityEngine;
using MisaFen;
using TMPro;

/// <summary>
/// The roster hub's items tab: the items the player holds, under a category tile for each kind of
/// item (the currency's category), each with its count; tapping an item opens its info.
/// </summary>
public class RosterItemsController : UITabScreen
{
	[SerializeField] Transform TileRoot;
	[SerializeField] GameObject CategoryTilePrefab;
	[SerializeField] GameObject ItemTilePrefab;

	public override void Populate(UIScreen.ScreenInfo info)
	{
		TileRoot.DestroyAllChildren();
		WPResourceData resources = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData;
		foreach (IGrouping<CurrencyCategoryEnum, CurrencyData> category in CurrencyDataManager.Instance.GetDatabase().Where(c => resources.GetCurrencyAmount(c.ID) > 0).GroupBy(c => c.CurrencyCategory).OrderBy(g => g.Key))
		{
			RosterInventoryCategory section = new RosterInventoryCategory { sectionName = category.Key.ToString() };
			GameObject header = TileRoot.InstantiateAsChild(CategoryTilePrefab);
			header.name = "Category_" + section.sectionName;
			header.GetComponentInChildren<LORNETIATextMeshProUGUI>().text = section.sectionName;
			foreach (CurrencyData currency in category)
			{
				InventoryTileScript tile = TileRoot.InstantiateAsChild(ItemTilePrefab).GetComponent<InventoryTileScript>();
				tile.name = "Item_" + currency.ID;
				tile.Populate(currency, resources.GetCurrencyAmount(currency.ID), t => InventoryModalsScript.ShowReward(new RewardEntry(currency.ID, t.quantity), false));
				tile.label.text = currency.CurrencyName;
			}
		}
	}
}
