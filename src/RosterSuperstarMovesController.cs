using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MisaFen;
using TMPro;

/// <summary>
/// The moves tab of the superstar hub: a tile for each move and passive of the superstar. The
/// selected one shows its description and the cost of its next level; the upgrade button pays the
/// cost and raises the level, or refuses when the player lacks it.
/// </summary>
public class RosterSuperstarMovesController : UITabScreen
{
	// How long the level-up presentation holds the tab.
	const float UPGRADE_PRESENTATION_SECONDS = 1f;

	[SerializeField] RosterMovesTileScript TilePrefab;
	[SerializeField] GameObject TileRoot;
	[SerializeField] LORNETIATextMeshProUGUI val_Description;
	[SerializeField] LORNETIATextMeshProUGUI val_Cost;
	[SerializeField] GameObject UpgradeButton;

	public List<RosterMovesTileScript> moveTileList = new List<RosterMovesTileScript>();

	public AbilityItem SelectedAbilityItem { get; private set; }
	public bool IsUpgradePresentation { get; private set; }

	WrestlerItem mWrestler;

	public override void Populate(UIScreen.ScreenInfo info)
	{
		WrestlerItem wrestler = info == null ? null : info.TryGet<WrestlerItem>("wrestler");
		if (wrestler == null)
		{
			return;
		}
		if (mWrestler != wrestler)
		{
			SelectedAbilityItem = null;
		}
		mWrestler = wrestler;
		Refresh();
	}

	/// <summary>
	/// Rebuilds the tiles from the superstar's moves, keeping the selection (the first move when
	/// none).
	/// </summary>
	void Refresh()
	{
		string selectedId = SelectedAbilityItem != null ? SelectedAbilityItem.Form.ID : null;
		TileRoot.transform.DestroyAllChildren();
		moveTileList.Clear();
		List<AbilityItem> abilities = new List<AbilityItem>();
		abilities.AddRange(mWrestler.AbilitySet);
		abilities.AddRange(mWrestler.PassiveAbilitySet);
		SelectedAbilityItem = null;
		foreach (AbilityItem ability in abilities)
		{
			if (ability == null)
			{
				continue;
			}
			RosterMovesTileScript tile = TileRoot.InstantiateAsChild(TilePrefab);
			tile.gameObject.SetActive(true);
			AbilityUpgradeCostData cost = GetUpgradeCost(ability);
			tile.Populate(ability, cost != null && cost.hasEnoughCurrencyForUpgrade(mWrestler), this);
			moveTileList.Add(tile);
			if (SelectedAbilityItem == null || ability.Form.ID == selectedId)
			{
				SelectedAbilityItem = ability;
			}
		}
		ShowSelected();
	}

	/// <summary>
	/// The cost of the ability's next level; null at its max level.
	/// </summary>
	AbilityUpgradeCostData GetUpgradeCost(AbilityItem ability)
	{
		if (ability.AbilityLevel >= ability.AbilityMaxLevel(mWrestler))
		{
			return null;
		}
		return AbilityUpgradeCostDataManager.Instance.GetEntry(ability.Form.Pattern, ability.AbilityLevel);
	}

	public void SelectTile(RosterMovesTileScript tile)
	{
		SelectedAbilityItem = tile.mAbility;
		ShowSelected();
	}

	void ShowSelected()
	{
		AbilityItem ability = SelectedAbilityItem;
		val_Description.text = ability == null ? string.Empty : ability.GetParsedDescription();
		AbilityUpgradeCostData cost = ability == null ? null : GetUpgradeCost(ability);
		UpgradeButton.SetActive(cost != null);
		if (cost == null)
		{
			val_Cost.text = ability == null ? string.Empty : LORNETIALocalization.Get("!!MAX_LEVEL");
			return;
		}
		List<string> parts = new List<string>();
		foreach (ItemDataStrings item in cost.Costs)
		{
			CurrencyData currency = item.GetCurrencyData();
			parts.Add(item.CurrencyAmount + " " + (currency != null ? currency.CurrencyName : item.CurrencyID));
		}
		if (cost.ShardCost > 0)
		{
			CurrencyData shard = mWrestler.Form.ShardType;
			parts.Add(cost.ShardCost + " " + (shard != null ? shard.CurrencyName : mWrestler.Form.ShardID));
		}
		val_Cost.text = string.Join(", ", parts.ToArray());
	}

	/// <summary>
	/// Pays the selected move's next level and raises it; without the cost a message refuses.
	/// </summary>
	public void OnClickUpgrade()
	{
		AbilityItem ability = SelectedAbilityItem;
		AbilityUpgradeCostData cost = ability == null || IsUpgradePresentation ? null : GetUpgradeCost(ability);
		if (cost == null)
		{
			return;
		}
		if (!cost.hasEnoughCurrencyForUpgrade(mWrestler))
		{
			Singleton<SimplePopupController>.Instance.ShowMessage(LORNETIALocalization.Get("!!UPGRADE_MOVE"), LORNETIALocalization.Get("!!ERR_NOT_ENOUGH_CURRENCY"), true);
			return;
		}
		WPResourceData resources = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData;
		foreach (ItemDataStrings item in cost.Costs)
		{
			resources.ConsumeCurrencyFromInventoryLocal(item.CurrencyID, item.CurrencyAmount, WPAnalyticsTransaction.IGNORE);
		}
		if (cost.ShardCost > 0)
		{
			resources.ConsumeCurrencyFromInventoryLocal(mWrestler.Form.ShardID, cost.ShardCost, WPAnalyticsTransaction.IGNORE);
		}
		// The wrestler takes the new level as it takes the server's move levels; its HP is passed
		// on, since a missing HP would heal it.
		Dictionary<string, object> moves = new Dictionary<string, object>();
		moves[ability.Form.ID] = ability.AbilityLevel + 1;
		Dictionary<string, object> update = new Dictionary<string, object>();
		update["Moves"] = moves;
		update["HP"] = mWrestler.CalculateCurrentHP();
		resources.ProcessUpdateWrestler(update, mWrestler);
		Singleton<PlayerInfoScript>.Instance.SaveWP();
		Refresh();
		StartCoroutine(UpgradePresentation());
	}

	IEnumerator UpgradePresentation()
	{
		IsUpgradePresentation = true;
		yield return new WaitForSeconds(UPGRADE_PRESENTATION_SECONDS);
		IsUpgradePresentation = false;
	}
}
