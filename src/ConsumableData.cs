using System.Collections.Generic;
using MisaFen;

/// <summary>
/// One row of the consumable blueprint: an item used in battle from the consumables flyout. It is
/// counted as a currency of the inventory (CurrencyID) and works by firing an ability (AbilityID)
/// for the user's team. UseCondition says when using it would do nothing: "Heal" needs a hurt
/// wrestler, "Charge" an ability meter that is not full; empty is always useful.
/// </summary>
public class ConsumableData : LoadableData
{
	public enum UsefulReason
	{
		USEFUL,
		FULL_HEALTH,
		ABILITIES_CHARGED
	}

	public string CurrencyID;
	public string AbilityID;
	public string UseCondition;

	public CurrencyData ConsumableCurrency
	{
		get { return CurrencyDataManager.Instance.GetData(CurrencyID, true); }
	}

	public AbilityData ConsumableAbility
	{
		get { return AbilityDataManager.Instance.GetData(AbilityID, true); }
	}

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "ID");
		CurrencyID = TFUtils.LoadString(dict, "CurrencyID", ID);
		AbilityID = TFUtils.LoadString(dict, "AbilityID", string.Empty);
		UseCondition = TFUtils.LoadString(dict, "UseCondition", string.Empty);
	}

	/// <summary>
	/// Whether using the item now would change anything for the user's team in the battle; the
	/// reason says why not.
	/// </summary>
	public bool IsUseful(GameStateData state, out UsefulReason reason)
	{
		reason = UsefulReason.USEFUL;
		if (!Singleton<WPGame>.HasInstance || string.IsNullOrEmpty(UseCondition))
		{
			return true;
		}
		PlayerState[] players = Singleton<WPGame>.Instance.Teams[0].players;
		if (UseCondition == "Heal")
		{
			foreach (PlayerState player in players)
			{
				if (player != null && !player.Eliminated && player.HP < player.MaxHP)
				{
					return true;
				}
			}
			reason = UsefulReason.FULL_HEALTH;
			return false;
		}
		if (UseCondition == "Charge")
		{
			foreach (PlayerState player in players)
			{
				if (player == null || player.Eliminated)
				{
					continue;
				}
				foreach (AbilityState ability in player.AbilitySet)
				{
					if (ability != null && ability.CostFilled < ability.GetMaxFillAmount())
					{
						return true;
					}
				}
			}
			reason = UsefulReason.ABILITIES_CHARGED;
			return false;
		}
		return true;
	}

	/// <summary>
	/// The title of the popup shown when the item would do nothing.
	/// </summary>
	public string GetUselessTitleLocStr()
	{
		CurrencyData currency = ConsumableCurrency;
		return LORNETIALocalization.Get("!!CONSUMABLE_NOT_USEFUL_TITLE").Replace("<item_name>", currency != null ? currency.CurrencyName : ID);
	}

	public static string GetUsefulReasonLocString(UsefulReason reason)
	{
		return LORNETIALocalization.Get("!!CONSUMABLE_NOT_USEFUL_" + reason);
	}
}
