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
			tile.name = ability.Form.ID;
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
	/// Asks the server to pay the selected move's next level and raise it; without the cost a
	/// message refuses.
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
			CurrencyData missing = cost.GetMissingCurrency(mWrestler);
			string body = LORNETIALocalization.Get("!!ERR_NOT_ENOUGH_CURRENCY")
				.Replace("<currency>", missing == null ? string.Empty : missing.CurrencyName)
				.Replace("<purpose>", LORNETIALocalization.Get("!!UPGRADE_MOVE"));
			Singleton<SimplePopupController>.Instance.ShowMessage(LORNETIALocalization.Get("!!UPGRADE_MOVE"), body, true);
			return;
		}
		// The server pays the cost and sends the new counts and the wrestler with its new level.
		TFServerOp op = Multiplayer.Multiplayer.UpgradeMove(Singleton<SessionManager>.Instance.theSession, mWrestler.Form.ID, ability.Form.ID, delegate(bool success, Dictionary<string, object> dict)
		{
			if (success)
			{
				Refresh();
				StartCoroutine(UpgradePresentation());
			}
		});
		Singleton<ICMultiplayer>.Instance.BlockTillMessage(7009, null, op);
		op.Execute();
	}

	IEnumerator UpgradePresentation()
	{
		IsUpgradePresentation = true;
		yield return new WaitForSeconds(UPGRADE_PRESENTATION_SECONDS);
		IsUpgradePresentation = false;
	}
}
