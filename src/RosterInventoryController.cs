using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// Roster tab of the roster hub: a tile per owned superstar ("Wrestler_" and the superstar's ID),
/// strongest first. Opened with requirements it shows only the superstars that meet them. A tap
/// on a tile opens the superstar's screen, which can cycle through the listed superstars.
/// </summary>
public class RosterInventoryController : TabActionController
{
	public const string TILE_NAME_PREFIX = "Wrestler_";

	public enum MenuMode
	{
		Inventory,
		InventoryWithRequirements
	}

	[SerializeField]
	private Transform tileRoot;

	[SerializeField]
	private WrestlerTileScript tilePrefab;

	// Superstar groups that a requirement asks for; null when nothing is required.
	public List<string> mRequiredSSGroupIDs;

	// Eras that a requirement asks for; null when nothing is required.
	public List<string> mSSStableRequirements;

	private Dictionary<string, string> mLootSSDict = new Dictionary<string, string>();

	private MenuMode mMenuMode = MenuMode.Inventory;

	private List<WrestlerItem> mWrestlers = new List<WrestlerItem>();

	private List<WrestlerTileScript> mTiles = new List<WrestlerTileScript>();

	private bool mFullRefresh;

	/// <summary>
	/// Superstar group ID to the loot that gives it, for the superstars a requirement asks for.
	/// </summary>
	public Dictionary<string, string> GET_LOOT_SS_DICT
	{
		get
		{
			return mLootSSDict;
		}
	}

	/// <summary>
	/// Reads "Mode", "RequiredSS" (group IDs, comma separated), "RequiredStable" (era IDs) and
	/// "LootSS" (group ID to loot ID).
	/// </summary>
	public override void Populate(UIScreen.ScreenInfo info)
	{
		mMenuMode = MenuMode.Inventory;
		if (info != null)
		{
			string mode = info.TryGet<string>("Mode");
			if (!string.IsNullOrEmpty(mode))
			{
				Enum.TryParse(mode, out mMenuMode);
			}
			mRequiredSSGroupIDs = SplitIDs(info.TryGet<string>("RequiredSS"));
			mSSStableRequirements = SplitIDs(info.TryGet<string>("RequiredStable"));
			mLootSSDict = info.TryGet<Dictionary<string, string>>("LootSS") ?? new Dictionary<string, string>();
		}
		Refresh();
	}

	private static List<string> SplitIDs(string ids)
	{
		if (string.IsNullOrEmpty(ids))
		{
			return null;
		}
		return new List<string>(ids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
	}

	public override void OnFocus()
	{
		base.OnFocus();
		if (mFullRefresh)
		{
			Refresh();
		}
	}

	// The list is rebuilt the next time the tab gets focus.
	public void FlagForFullRefresh()
	{
		mFullRefresh = true;
	}

	/// <summary>
	/// Rebuilds the tiles when a listed superstar has since changed form, e.g. by promotion.
	/// </summary>
	public void CheckForEvoAndRefresh()
	{
		List<WrestlerItem> owned = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Wrestlers;
		foreach (WrestlerTileScript tile in mTiles)
		{
			if (tile.Wrestler != null && !owned.Contains(tile.Wrestler))
			{
				Refresh();
				return;
			}
		}
	}

	public List<WrestlerItem> GetWrestlerList()
	{
		return new List<WrestlerItem>(mWrestlers);
	}

	public void Refresh()
	{
		mFullRefresh = false;
		mWrestlers.Clear();
		foreach (WrestlerItem wrestler in Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Wrestlers)
		{
			if (MeetsRequirements(wrestler))
			{
				mWrestlers.Add(wrestler);
			}
		}
		mWrestlers.Sort((a, b) => b.Talent.CompareTo(a.Talent));
		foreach (WrestlerTileScript tile in mTiles)
		{
			Destroy(tile.gameObject);
		}
		mTiles.Clear();
		Transform parent = tileRoot != null ? tileRoot : transform;
		foreach (WrestlerItem wrestler in mWrestlers)
		{
			WrestlerTileScript tile = tilePrefab != null ? parent.InstantiateAsChild(tilePrefab) : new GameObject().AddComponent<WrestlerTileScript>();
			tile.transform.SetParent(parent, false);
			tile.gameObject.name = TILE_NAME_PREFIX + wrestler.Form.ID;
			tile.gameObject.SetActive(true);
			tile.Populate(wrestler);
			tile.onClick = OnClickTile;
			mTiles.Add(tile);
		}
	}

	private bool MeetsRequirements(WrestlerItem wrestler)
	{
		if (mMenuMode != MenuMode.InventoryWithRequirements)
		{
			return true;
		}
		bool groupOk = mRequiredSSGroupIDs == null || mRequiredSSGroupIDs.Contains(wrestler.Form.GroupID);
		bool eraOk = mSSStableRequirements == null || mSSStableRequirements.Contains(wrestler.Form.EraID);
		return groupOk && eraOk;
	}

	private void OnClickTile(WrestlerTileScript tile)
	{
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		info.Add("wrestler", tile.Wrestler);
		info.Add(RosterSuperstarHubController.CHARACTER_CYCLE_LIST, GetWrestlerList());
		Singleton<UIManager>.Instance.QueuePush(RosterSuperstarHubController.PREFAB_NAME, info);
	}

	/// <summary>
	/// The tile of a superstar, by its ID or its group ID; null when it is not listed.
	/// </summary>
	public GameObject GetWrestlerCell(string wrestlerID)
	{
		WrestlerTileScript tile = mTiles.Find(t => t.Wrestler.Form.ID == wrestlerID || t.Wrestler.Form.GroupID == wrestlerID);
		return tile != null ? tile.gameObject : null;
	}

	public List<GameObject> GetGearLevelUpgradableTargets()
	{
		return mTiles.FindAll(t => t.Wrestler.CanUpgradeGear()).ConvertAll(t => t.gameObject);
	}

	public List<GameObject> GetAbilityUpgradableTargets(bool checkActive, bool checkPassive)
	{
		return mTiles.FindAll(t => t.Wrestler.IsMoveUpgradeAvailable(checkActive, checkPassive)).ConvertAll(t => t.gameObject);
	}
}
