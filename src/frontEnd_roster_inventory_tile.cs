/*
 * Defines a roster inventory category row for a multi-view scroller, mapped to the category tile
 * prefab. Its tile script shows a tooltip with its Desc text, anchored to the tile, when tapped.
 */
using UnityEngine;

using EnhancedUI.EnhancedScroller;

using MisaFen;
using TMPro;
using UnityEngine.UI;

public class RosterInventoryCategory : MultiViewScrollerData
{
	public string sectionName { get; set; }

	public override string GetPrefabName()
	{
		return "frontEnd_roster_inventory_category_tile";
	}
}


public class RosterInventoryCategoryTileScript : MonoBehaviour
{
	[SerializeField]
	private UIToolTipController.Config statToolTipConfig;
	public Image icon;
	public string Desc;
	public string tooltipID;

	public void OnTap()
	{
		Singleton<UIToolTipController>.Instance.Show(gameObject, statToolTipConfig, Desc);
	}
}
