using System;
using System.Collections.Generic;
using MisaFen;

/// <summary>
/// What the player owns: the count of each currency (every countable item, posters among them, by
/// its currency ID), the wrestlers and the weapons. The server's answers replace it; the Local
/// methods change it on this device ahead of the server, and each change of a count is reported
/// to the analytics with its transaction.
/// </summary>
[Serializable]
public class WPResourceData
{
	public const string SOFT_CURRENCY = "SoftCurrency";
	public const string HARD_CURRENCY = "HardCurrency";
	public const string HEALTH_PACK = "HealthPack";

	public Dictionary<string, int> CurrencyInventory = new Dictionary<string, int>();
	public List<WrestlerItem> Wrestlers = new List<WrestlerItem>();
	// By unique id.
	public Dictionary<string, WeaponItem> Weapons = new Dictionary<string, WeaponItem>();
	public int WeaponInventorySpace;

	// When each regenerating currency last went up by itself (unix seconds), by currency ID.
	Dictionary<string, uint> mRegenerationTimes = new Dictionary<string, uint>();
	WrestlerItem mCurrentWrestler;

	public int SoftCurrency { get { return GetCurrencyAmount(SOFT_CURRENCY); } }
	public int HardCurrency { get { return GetCurrencyAmount(HARD_CURRENCY); } }
	public int HealthPack { get { return GetCurrencyAmount(HEALTH_PACK); } }
	// The fight card tickets (the first currency of that category).
	public int FightCardGenericCurrency { get { return GetCurrencyAmount(FirstOfCategory(CurrencyCategoryEnum.FightCardToken)); } }

	/// <summary>
	/// The saved form: {"Inventory": {id: count}, "Wrestlers": [...], "Weapons": [...],
	/// "WeaponInventorySpace": n}.
	/// </summary>
	public void LoadFromDict(Dictionary<string, object> dict)
	{
		if (dict == null)
		{
			return;
		}
		Dictionary<string, object> inventory = TFUtils.LoadDict(dict, "Inventory");
		if (inventory != null)
		{
			ProcessUpdateInventory(inventory, WPAnalyticsTransaction.IGNORE);
		}
		List<object> wrestlers = TFUtils.LoadList<object>(dict, "Wrestlers");
		if (wrestlers != null)
		{
			DeserializeWrestlers(wrestlers);
		}
		List<object> weapons = TFUtils.LoadList<object>(dict, "Weapons");
		if (weapons != null)
		{
			Weapons.Clear();
			foreach (Dictionary<string, object> weaponDict in weapons)
			{
				WeaponItem weapon = new WeaponItem(weaponDict);
				Weapons[weapon.UniqueID] = weapon;
			}
		}
		WeaponInventorySpace = TFUtils.LoadInt(dict, "WeaponInventorySpace", WeaponInventorySpace);
	}

	#region Currencies

	public int GetCurrencyAmount(string currencyId)
	{
		int amount;
		return currencyId != null && CurrencyInventory.TryGetValue(currencyId, out amount) ? amount : 0;
	}

	/// <summary>
	/// The server's counts ({id: count}) replace those held.
	/// </summary>
	public void ProcessUpdateInventory(Dictionary<string, object> inventory, WPAnalyticsTransaction transaction)
	{
		foreach (KeyValuePair<string, object> pair in inventory)
		{
			SetCount(pair.Key, Convert.ToInt32(pair.Value), transaction);
		}
	}

	public void AddCurrencyToInventoryLocal(string currencyId, int amount, WPAnalyticsTransaction transaction)
	{
		SetCount(currencyId, GetCurrencyAmount(currencyId) + amount, transaction);
	}

	public void SetCurrencyToInventoryLocal(string currencyId, int amount, WPAnalyticsTransaction transaction)
	{
		SetCount(currencyId, amount, transaction);
	}

	/// <summary>
	/// False, and nothing taken, when the player has fewer than amount.
	/// </summary>
	public bool ConsumeCurrencyFromInventoryLocal(string currencyId, int amount, WPAnalyticsTransaction transaction)
	{
		int have = GetCurrencyAmount(currencyId);
		if (have < amount)
		{
			return false;
		}
		SetCount(currencyId, have - amount, transaction);
		return true;
	}

	void SetCount(string currencyId, int amount, WPAnalyticsTransaction transaction)
	{
		int before = GetCurrencyAmount(currencyId);
		CurrencyInventory[currencyId] = amount;
		CurrencyData data = CurrencyDataManager.Instance.GetData(currencyId, true);
		// A regenerating currency starts its refill time when it drops below its maximum.
		if (data != null && data.RegenerationTimeInMin > 0 && before >= data.RegenerationMax && amount < data.RegenerationMax)
		{
			mRegenerationTimes[currencyId] = TFUtils.ServerTimeUtc.UnixTimestamp();
		}
		if (amount != before && transaction != null && !transaction.ignoreGameTransactions)
		{
			WPAnalyticsManager.Instance.TrackCurrencyTransaction(currencyId, amount - before, amount, transaction);
		}
	}

	static string FirstOfCategory(CurrencyCategoryEnum category)
	{
		CurrencyData data = CurrencyDataManager.Instance.GetDatabase().Find(c => c.CurrencyCategory == category);
		return data != null ? data.ID : null;
	}

	/// <summary>
	/// The gacha tokens held: of the one currency when id is given, else of all of them.
	/// </summary>
	public int GetActiveGachaTokenCount(string id = null)
	{
		if (!string.IsNullOrEmpty(id))
		{
			return GetCurrencyAmount(id);
		}
		int count = 0;
		foreach (CurrencyData data in CurrencyDataManager.Instance.GetDatabase())
		{
			if (data.CurrencyCategory == CurrencyCategoryEnum.GachaToken)
			{
				count += GetCurrencyAmount(data.ID);
			}
		}
		return count;
	}

	/// <summary>
	/// The XP that all the character XP items held are worth.
	/// </summary>
	public int GetXPValueOfAllXPCurrencies()
	{
		int xp = 0;
		foreach (CurrencyData data in CurrencyDataManager.Instance.GetDatabase())
		{
			if (data.CurrencyCategory == CurrencyCategoryEnum.CharacterXPCurrency && GetCurrencyAmount(data.ID) > 0)
			{
				xp += JaegerXPCurrencyValuesDataManager.Instance.CalcXPValue(data.ID, GetCurrencyAmount(data.ID));
			}
		}
		return xp;
	}

	public void UpdateHealthPackUpdatedTime(uint timestamp)
	{
		mRegenerationTimes[HEALTH_PACK] = timestamp;
	}

	public int GetTimeToRefillHealthPack()
	{
		CurrencyData data = CurrencyDataManager.Instance.GetData(HEALTH_PACK, true);
		return data != null ? GetTimeToRefillRegenerationCurrency(HEALTH_PACK, data.RegenerationTimeInMin) : 0;
	}

	/// <summary>
	/// Seconds until the currency next goes up by itself; 0 when it is full or does not refill.
	/// </summary>
	public int GetTimeToRefillRegenerationCurrency(string currencyId, int regenerationTimeInMin)
	{
		uint since;
		if (regenerationTimeInMin <= 0 || IsBankMax(currencyId) || !mRegenerationTimes.TryGetValue(currencyId, out since))
		{
			return 0;
		}
		long period = regenerationTimeInMin * 60L;
		long elapsed = Math.Max(0L, (long)TFUtils.ServerTimeUtc.UnixTimestamp() - since);
		return (int)(period - elapsed % period);
	}

	public bool IsHealthPackBankMax()
	{
		return IsBankMax(HEALTH_PACK);
	}

	public bool IsFightTicketBankMax()
	{
		return IsBankMax(FirstOfCategory(CurrencyCategoryEnum.FightCardToken));
	}

	bool IsBankMax(string currencyId)
	{
		CurrencyData data = currencyId != null ? CurrencyDataManager.Instance.GetData(currencyId, true) : null;
		return data != null && GetCurrencyAmount(currencyId) >= data.RegenerationMax;
	}

	#endregion

	#region Posters

	public PosterData GetPosterDataByWresterId(string wrestlerId)
	{
		return DataManagerCore<PosterDataManager, PosterData>.Instance.GetDatabase().Find(p => p.WrestlerID == wrestlerId);
	}

	/// <summary>
	/// A poster the player holds of the superstar group; null when none.
	/// </summary>
	public PosterData GetPosterDataByGroupId(string groupId)
	{
		return DataManagerCore<PosterDataManager, PosterData>.Instance.GetDatabase().Find(p => p.WrestlerToRecruit != null && p.WrestlerToRecruit.GroupID == groupId && GetPosterCount(p) > 0);
	}

	public int GetPosterCount(PosterData poster)
	{
		return poster != null ? GetCurrencyAmount(poster.ID) : 0;
	}

	public int GetTotalPosterCount()
	{
		int count = 0;
		foreach (PosterData poster in DataManagerCore<PosterDataManager, PosterData>.Instance.GetDatabase())
		{
			count += GetPosterCount(poster);
		}
		return count;
	}

	/// <summary>
	/// The costumes held as items (by their skin ID in the inventory).
	/// </summary>
	public List<SkinData> Skins
	{
		get { return DataManagerCore<SkinDataManager, SkinData>.Instance.GetDatabase().FindAll(s => GetCurrencyAmount(s.ID) > 0); }
	}

	#endregion

	#region Wrestlers

	/// <summary>
	/// The server's list of the player's wrestlers replaces the one held.
	/// </summary>
	public void DeserializeWrestlers(List<object> wrestlers)
	{
		Wrestlers.Clear();
		foreach (Dictionary<string, object> dict in wrestlers)
		{
			Wrestlers.Add(new WrestlerItem(dict));
		}
		if (mCurrentWrestler != null)
		{
			mCurrentWrestler = GetWrestler(mCurrentWrestler.Form.ID);
		}
	}

	/// <summary>
	/// A wrestler the server sent: the one held of that ID takes its values, or it is added.
	/// </summary>
	public WrestlerItem ProcessUpdateWrestler(Dictionary<string, object> dict)
	{
		return ProcessUpdateWrestler(dict, GetWrestler(TFUtils.LoadString(dict, "ID")));
	}

	public WrestlerItem ProcessUpdateWrestler(Dictionary<string, object> dict, WrestlerItem wrestler)
	{
		if (wrestler == null)
		{
			wrestler = new WrestlerItem(dict);
			Wrestlers.Add(wrestler);
		}
		else
		{
			wrestler.Load(dict);
		}
		return wrestler;
	}

	public WrestlerItem ProcessUnlockWrestler(Dictionary<string, object> dict, WPAnalyticsTransaction transaction)
	{
		return AddWrestler(dict, transaction);
	}

	public WrestlerItem ProcessRecruitWrestler(Dictionary<string, object> dict, WPAnalyticsTransaction transaction)
	{
		return AddWrestler(dict, transaction);
	}

	WrestlerItem AddWrestler(Dictionary<string, object> dict, WPAnalyticsTransaction transaction)
	{
		bool isNew = GetWrestler(TFUtils.LoadString(dict, "ID")) == null;
		WrestlerItem wrestler = ProcessUpdateWrestler(dict);
		if (isNew && transaction != null && !transaction.ignoreGameTransactions)
		{
			WPAnalyticsManager.Instance.TrackWrestlerRecruitGameTransaction(wrestler.Form.ID, wrestler.Form.Name, 1, transaction);
		}
		return wrestler;
	}

	public void ProcessRemoveWrestler(Dictionary<string, object> dict, WPAnalyticsTransaction transaction)
	{
		WrestlerItem wrestler = GetWrestler(TFUtils.LoadString(dict, "ID"));
		if (wrestler != null)
		{
			Wrestlers.Remove(wrestler);
			if (mCurrentWrestler == wrestler)
			{
				mCurrentWrestler = null;
			}
		}
	}

	public WrestlerItem GetWrestler(string wrestlerId)
	{
		return Wrestlers.Find(w => w.Form.ID == wrestlerId);
	}

	public WrestlerItem GetWrestlerBySSGroupID(string groupId)
	{
		return Wrestlers.Find(w => w.Form.GroupID == groupId);
	}

	public WrestlerItem GetWrestlerWithWeapon(WeaponItem weapon)
	{
		return Wrestlers.Find(w => w.HasEquippedWeapon(weapon));
	}

	public WrestlerItem GetHighestTalentSS()
	{
		WrestlerItem best = null;
		foreach (WrestlerItem wrestler in Wrestlers)
		{
			if (best == null || wrestler.Talent > best.Talent)
			{
				best = wrestler;
			}
		}
		return best;
	}

	/// <summary>
	/// The wrestler the player has chosen; when a team slot is given, it also fights in that slot.
	/// </summary>
	public void SetCurrentWrestler(WrestlerItem wrestler, int teamSlot = -1)
	{
		mCurrentWrestler = wrestler;
		WrestlerItem[] team = Singleton<PlayerInfoScript>.Instance.StateData.PlayerWrestlers;
		if (teamSlot >= 0 && teamSlot < team.Length)
		{
			team[teamSlot] = wrestler;
		}
	}

	public WrestlerItem GetCurrentWrestler()
	{
		return mCurrentWrestler ?? (Wrestlers.Count > 0 ? Wrestlers[0] : null);
	}

	/// <summary>
	/// The power of the player's team; without includeInjured the injured ones do not count (the
	/// team after a battle).
	/// </summary>
	public int GetTotalTalentOfWrestlersOnTeam(bool includeInjured)
	{
		int talent = 0;
		foreach (WrestlerItem wrestler in Singleton<PlayerInfoScript>.Instance.StateData.PlayerWrestlers)
		{
			if (wrestler != null && (includeInjured || !wrestler.CalculateIsInjured()))
			{
				talent += wrestler.Talent;
			}
		}
		return talent;
	}

	/// <summary>
	/// The roster badge counts the wrestlers that can level up or be promoted now.
	/// </summary>
	public void UpdateHangerStackCount()
	{
		int count = Wrestlers.FindAll(w => w.CanLevelupNow() || w.CanPromoteNow()).Count;
		Singleton<StackCountManager>.Instance.Set(StackCountType.Stack_Roster, count);
	}

	#endregion

	#region Weapons

	public bool IsWeaponCacheFull()
	{
		return Weapons.Count >= WeaponInventorySpace;
	}

	public List<string> GetEquippedWeaponUniqueIds()
	{
		List<string> ids = new List<string>();
		foreach (WrestlerItem wrestler in Wrestlers)
		{
			ids.AddRange(wrestler.EquippedWeaponIDs);
		}
		return ids;
	}

	#endregion
}
