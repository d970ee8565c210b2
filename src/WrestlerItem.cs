using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// One wrestler of a roster: the blueprint row (Form) with the owner's experience, health, gear,
/// skins, moves and weapons. The level follows from the experience; the stats from the level and
/// the gear level.
/// </summary>
public class WrestlerItem
{
	// The moves a superstar can carry into a match.
	public const int MOVE_SLOT_COUNT = 3;
	// Each gear level above 1 adds this percent to every stat.
	public const int GEAR_LEVEL_STAT_PERCENT = 10;
	// Seconds a wrestler needs to recover from 0 to full HP when the server names none.
	public const uint DEFAULT_RECOVERY_SECONDS = 3600;

	public WrestlerData Form;
	public string UniqueId;
	public int Xp;
	public bool IsPlayerOwned;
	public bool IsBot;
	public int AILevel;
	// Server time in seconds at which the wrestler was injured; 0 when healthy.
	public uint HPInjuredTime;
	// Seconds an injured wrestler needs to recover.
	public uint RecoverySeconds = DEFAULT_RECOVERY_SECONDS;
	// The rarity the superstar was activated at; promotion is limited by that form's EvoMaxRarity.
	public int StartedRarity;
	public int GearLevel = 1;
	// Which gear slots of the current gear level are filled.
	public bool[] GearSlotState = new bool[MiscParams.JaegerGearSlotCount];
	public string EquipedSkinVisualID;
	public string[] acquiredSkinIDs = new string[0];
	// Busy in a fight card or a faction feud: can't be healed or used elsewhere.
	public bool InFightCard;
	public bool InFactionFeud;
	public List<Trainer> Trainers = new List<Trainer>();
	// Unique ids of the player's weapons the wrestler carries.
	public List<string> EquippedWeaponIDs = new List<string>();

	public AbilityItem[] InnateCards = new AbilityItem[MOVE_SLOT_COUNT];
	public AbilityItem[] AbilitySet = new AbilityItem[0];
	public AbilityItem[] PassiveAbilitySet = new AbilityItem[0];

	// The level used while the level table isn't loaded.
	private int mLevel;
	private int mCurrentHP;
	// Server time in seconds at which mCurrentHP was set.
	private uint mHPSetTime;
	// Weapons of a wrestler that isn't the player's (opponents), carried with it.
	private WeaponItem[] mOwnWeapons;
	private Dictionary<string, int> mMoveLevels = new Dictionary<string, int>();

	public WrestlerItem(WrestlerData form, int level)
	{
		Form = form;
		UniqueId = form.ID;
		StartedRarity = form.Rarity;
		EquipedSkinVisualID = DefaultSkinVisualID;
		mLevel = Mathf.Max(1, level);
		if (JaegerLevelDataManager.Instance.GetDatabase().Count > 0)
		{
			Xp = JaegerLevelDataManager.Instance.GetXPToReachLevel(mLevel);
		}
		PopulateInnateCards();
		mCurrentHP = HP;
	}

	public WrestlerItem(string wrestlerId, int level)
		: this(WrestlerDataManager.Instance.GetData(wrestlerId, true), level)
	{
	}

	/// <summary>
	/// A wrestler as the server sends it: {"ID", "Level", "XP", "HP", "HPTime", "InjuredTime",
	/// "RecoverySeconds", "StartedRarity", "GearLevel", "GearSlots", "Skin", "Skins", "Weapons",
	/// "Moves", "InFightCard", "InFactionFeud"}.
	/// </summary>
	public WrestlerItem(Dictionary<string, object> dict)
		: this(TFUtils.LoadString(dict, "ID"), TFUtils.LoadInt(dict, "Level", 1))
	{
		IsPlayerOwned = true;
		Load(dict);
	}

	/// <summary>
	/// An opponent as a quest loadout sets it up.
	/// </summary>
	public WrestlerItem(QuestLoadoutData loadout)
		: this(loadout.WrestlerID, loadout.WrestlerLevel)
	{
		AILevel = loadout.AILevel;
		GearLevel = loadout.WrestlerGearLevel;
		EquipOpponentSkin(loadout.SkinVisualID);
		List<AbilityItem> moves = new List<AbilityItem>();
		List<AbilityItem> passives = new List<AbilityItem>();
		foreach (QuestLoadoutEntry entry in loadout.Entries)
		{
			if (entry != null && entry.Ability != null)
			{
				(entry.IsPassive ? passives : moves).Add(entry.BuildAbilityItem());
			}
		}
		if (moves.Count > 0)
		{
			AbilitySet = moves.ToArray();
		}
		if (passives.Count > 0)
		{
			PassiveAbilitySet = passives.ToArray();
		}
		Trainers.AddRange(loadout.Trainers);
		if (!string.IsNullOrEmpty(loadout.WeaponID))
		{
			WeaponItem weapon = new WeaponItem(loadout.WeaponID, 0);
			if (weapon.Weapon != null)
			{
				weapon.Xp = WeaponLevelDataManager.Instance.GetXPToReachLevel(loadout.WeaponLevel, weapon.Weapon.XpCurve);
				mOwnWeapons = new WeaponItem[] { weapon };
			}
		}
	}

	/// <summary>
	/// Another player's wrestler (PvP). level 0 keeps the level the data names.
	/// </summary>
	public WrestlerItem(WPOpponentWrestlerData data, int level = 0, bool isPlayerOwned = false)
		: this(data.ID, level > 0 ? level : data.level)
	{
		IsPlayerOwned = isPlayerOwned;
		GearLevel = Mathf.Max(1, data.gearLevel);
		if (data.gearSlots != null)
		{
			GearSlotState = (bool[])data.gearSlots.Clone();
		}
		if (data.cards != null)
		{
			foreach (WPOpponentItemInfo card in data.cards)
			{
				mMoveLevels[card.ID] = card.level;
			}
			PopulateInnateCards();
		}
		if (data.trainers != null)
		{
			Trainers.AddRange(data.trainers);
		}
		EquipOpponentSkin(data.skinVisualID);
		mOwnWeapons = data.weapons;
	}

	/// <summary>
	/// A bot of an AI against AI match. A setting without abilities or trainers of its own takes
	/// the given ones (those of an earlier wrestler); ability IDs name active or passive abilities.
	/// </summary>
	public WrestlerItem(AIvsAISettings.WrestlerSetting setting, string[] abilities, string[] trainers)
		: this(setting.wrestlerId, setting.level)
	{
		IsBot = true;
		AILevel = setting.aiLevel;
		string[] abilityIds = setting.abilities != null && setting.abilities.Length > 0 ? setting.abilities : abilities;
		if (abilityIds != null && abilityIds.Length > 0)
		{
			List<AbilityItem> moves = new List<AbilityItem>();
			List<AbilityItem> passives = new List<AbilityItem>();
			foreach (string id in abilityIds)
			{
				AbilityData ability = DataManagerCore<AbilityDataManager, AbilityData>.Instance.GetData(id, true);
				if (ability != null)
				{
					moves.Add(new AbilityItem(ability, false, false));
					continue;
				}
				PassiveAbilityData passive = DataManagerCore<PassiveAbilityDataManager, PassiveAbilityData>.Instance.GetData(id, true);
				if (passive != null)
				{
					passives.Add(new AbilityItem(passive, true, false));
				}
			}
			AbilitySet = moves.ToArray();
			PassiveAbilitySet = passives.ToArray();
		}
		string[] trainerIds = setting.trainers != null && setting.trainers.Length > 0 ? setting.trainers : trainers;
		if (trainerIds != null)
		{
			foreach (string id in trainerIds)
			{
				Trainers.Add(new Trainer(id, 1, false, false));
			}
		}
	}

	/// <summary>
	/// Takes what the server sends of the wrestler; missing keys keep their values.
	/// </summary>
	public void Load(Dictionary<string, object> dict)
	{
		Xp = TFUtils.LoadInt(dict, "XP", Xp);
		HPInjuredTime = (uint)TFUtils.LoadLong(dict, "InjuredTime", HPInjuredTime);
		RecoverySeconds = (uint)TFUtils.LoadLong(dict, "RecoverySeconds", RecoverySeconds);
		StartedRarity = TFUtils.LoadInt(dict, "StartedRarity", StartedRarity);
		GearLevel = TFUtils.LoadInt(dict, "GearLevel", GearLevel);
		List<object> slots = TFUtils.LoadList<object>(dict, "GearSlots");
		if (slots != null)
		{
			for (int i = 0; i < GearSlotState.Length; i++)
			{
				GearSlotState[i] = i < slots.Count && System.Convert.ToBoolean(slots[i]);
			}
		}
		EquipedSkinVisualID = TFUtils.LoadString(dict, "Skin", EquipedSkinVisualID);
		List<string> skins = TFUtils.LoadList<string>(dict, "Skins");
		if (skins != null)
		{
			acquiredSkinIDs = skins.ToArray();
		}
		List<string> weapons = TFUtils.LoadList<string>(dict, "Weapons");
		if (weapons != null)
		{
			EquippedWeaponIDs = weapons;
		}
		Dictionary<string, object> moves = TFUtils.LoadDict(dict, "Moves");
		if (moves != null)
		{
			foreach (KeyValuePair<string, object> pair in moves)
			{
				mMoveLevels[pair.Key] = System.Convert.ToInt32(pair.Value);
			}
		}
		InFightCard = TFUtils.LoadBool(dict, "InFightCard", InFightCard);
		InFactionFeud = TFUtils.LoadBool(dict, "InFactionFeud", InFactionFeud);
		PopulateInnateCards();
		mCurrentHP = TFUtils.LoadInt(dict, "HP", HP);
		mHPSetTime = (uint)TFUtils.LoadLong(dict, "HPTime", Now);
	}

	private static uint Now
	{
		get { return TFUtils.ServerTimeUtc.UnixTimestamp(); }
	}

	#region Level and stats

	public int Level
	{
		get
		{
			if (JaegerLevelDataManager.Instance.GetDatabase().Count == 0)
			{
				return mLevel;
			}
			return JaegerLevelDataManager.Instance.GetCurrentLevel(this);
		}
	}

	public int MaxLevel
	{
		get { return Form.MaxLevel; }
	}

	public bool IsMaxLevel()
	{
		return Level >= MaxLevel;
	}

	/// <summary>
	/// At the highest level the player's rank allows now.
	/// </summary>
	public bool IsLevelCapped()
	{
		return Level >= JaegerLevelDataManager.Instance.GetLevelCap(this);
	}

	public bool CanLevelup()
	{
		return !IsMaxLevel() && !IsLevelCapped();
	}

	/// <summary>
	/// The experience items the player holds are enough for at least one level.
	/// </summary>
	public bool CanLevelupNow()
	{
		return CanLevelup() && JaegerLevelDataManager.Instance.GetMaxLevelWithCurrentInventory(this) > Level;
	}

	public int GetLevelupStackCount()
	{
		return CanLevelupNow() ? 1 : 0;
	}

	private int Scale(int levelOneStat)
	{
		int stat = levelOneStat * (100 + (Level - 1) * Form.StatGrowth) / 100;
		return stat * (100 + (GearLevel - 1) * GEAR_LEVEL_STAT_PERCENT) / 100;
	}

	/// <summary>
	/// Full health from the level alone, before gear.
	/// </summary>
	public int HP_BASE
	{
		get { return Form.HP * (100 + (Level - 1) * Form.StatGrowth) / 100; }
	}

	public int HP { get { return Scale(Form.HP); } }
	public int ATK { get { return Scale(Form.ATK); } }
	public int PWR { get { return Scale(Form.PWR); } }
	public int AGI { get { return Scale(Form.AGI); } }
	public int TEC { get { return Scale(Form.TEC); } }
	public int RES { get { return Scale(Form.RES); } }
	public int CHT { get { return Scale(Form.CHT); } }

	public int GetStat(WrestlerStat stat)
	{
		switch (stat)
		{
			case WrestlerStat.HP:
				return HP;
			case WrestlerStat.ATK:
				return ATK;
			case WrestlerStat.PWR:
				return PWR;
			case WrestlerStat.AGI:
				return AGI;
			case WrestlerStat.TEC:
				return TEC;
			case WrestlerStat.RES:
				return RES;
			case WrestlerStat.CHT:
				return CHT;
		}
		return 0;
	}

	/// <summary>
	/// The superstar's power: its stats, a tenth of its HP, its gear and its weapons.
	/// </summary>
	public int Talent
	{
		get
		{
			int talent = ATK + PWR + AGI + TEC + RES + CHT + HP / 10 + JaegerGearDataDataManager.GetPower(this);
			foreach (WeaponItem weapon in WeaponSet)
			{
				talent += weapon.Talent();
			}
			return talent;
		}
	}

	#endregion

	#region Health

	/// <summary>
	/// An injured wrestler stays at 0 until its recovery time; a hurt one regains its HP evenly
	/// over RecoverySeconds.
	/// </summary>
	public int CalculateCurrentHP()
	{
		if (HPInjuredTime != 0)
		{
			return Now >= GetTimeOfRecovery() ? HP : 0;
		}
		if (RecoverySeconds == 0 || Now <= mHPSetTime)
		{
			return Mathf.Clamp(mCurrentHP, 0, HP);
		}
		long regained = (long)(Now - mHPSetTime) * HP / RecoverySeconds;
		return (int)System.Math.Min(HP, mCurrentHP + regained);
	}

	public bool CalculateIsInjured()
	{
		return CalculateCurrentHP() <= 0;
	}

	/// <summary>
	/// 0 HP injures the wrestler from now; any other HP heals the injury.
	/// </summary>
	public void SetCurrentHP(int hp)
	{
		mCurrentHP = Mathf.Clamp(hp, 0, HP);
		mHPSetTime = Now;
		HPInjuredTime = mCurrentHP == 0 ? Now : 0;
	}

	/// <summary>
	/// Server time in seconds at which the wrestler is healthy again; 0 when not injured.
	/// </summary>
	public uint GetTimeOfRecovery()
	{
		return HPInjuredTime == 0 ? 0 : HPInjuredTime + RecoverySeconds;
	}

	public int GetTimeUntilFullHealth()
	{
		if (HPInjuredTime != 0)
		{
			return (int)System.Math.Max(0L, (long)GetTimeOfRecovery() - Now);
		}
		return HP <= 0 ? 0 : (int)((long)(HP - CalculateCurrentHP()) * RecoverySeconds / HP);
	}

	/// <summary>
	/// Health packs for a full heal; canAfford tells whether the player holds that many.
	/// </summary>
	public int GetMaxHealHealthPackCount(out bool canAfford)
	{
		int needed = HealingManager.Instance.GetTotalNumHealthPacksRequiredForFullHP(this);
		canAfford = PlayerInfoScript.Instance.SaveData.ResourcesData.HealthPack >= needed;
		return needed;
	}

	#endregion

	#region Moves

	/// <summary>
	/// Fills the move slots from the blueprint's abilities, at the levels the player reached.
	/// </summary>
	public void PopulateInnateCards()
	{
		InnateCards = new AbilityItem[MOVE_SLOT_COUNT];
		for (int i = 0; i < InnateCards.Length && i < Form.AbilityIDs.Length; i++)
		{
			AbilityData ability = DataManagerCore<AbilityDataManager, AbilityData>.Instance.GetData(Form.AbilityIDs[i], true);
			if (ability != null)
			{
				InnateCards[i] = new AbilityItem(ability, false, false);
				InnateCards[i].AbilityLevel = GetMoveLevel(ability.ID);
			}
		}
		// the battle and the move tray take the filled slots only
		AbilitySet = System.Array.FindAll(InnateCards, card => card != null);
		List<AbilityItem> passives = new List<AbilityItem>();
		foreach (string id in Form.PassiveAbilityIDs)
		{
			PassiveAbilityData passive = DataManagerCore<PassiveAbilityDataManager, PassiveAbilityData>.Instance.GetData(id, true);
			if (passive != null)
			{
				AbilityItem item = new AbilityItem(passive, true, false);
				item.AbilityLevel = GetMoveLevel(id);
				passives.Add(item);
			}
		}
		PassiveAbilitySet = passives.ToArray();
	}

	private int GetMoveLevel(string abilityId)
	{
		int level;
		return mMoveLevels.TryGetValue(abilityId, out level) ? level : 1;
	}

	/// <summary>
	/// A move or passive below its max level whose upgrade the player can pay for.
	/// </summary>
	public bool IsMoveUpgradeAvailable(bool checkActive, bool checkPassive)
	{
		return CountMoveUpgrades(checkActive, checkPassive) > 0;
	}

	public int GetAvailableMoveUpgrades()
	{
		return CountMoveUpgrades(true, true);
	}

	private int CountMoveUpgrades(bool checkActive, bool checkPassive)
	{
		List<AbilityItem> abilities = new List<AbilityItem>();
		if (checkActive)
		{
			abilities.AddRange(AbilitySet);
		}
		if (checkPassive)
		{
			abilities.AddRange(PassiveAbilitySet);
		}
		int count = 0;
		foreach (AbilityItem ability in abilities)
		{
			if (ability == null || ability.AbilityLevel >= ability.AbilityMaxLevel(this))
			{
				continue;
			}
			AbilityUpgradeCostData cost = AbilityUpgradeCostDataManager.Instance.GetEntry(ability.Form.Pattern, ability.AbilityLevel);
			if (cost != null && cost.hasEnoughCurrencyForUpgrade(this))
			{
				count++;
			}
		}
		return count;
	}

	#endregion

	#region Gear

	private JaegerGearData GetGearTier()
	{
		JaegerGroupGearData data = JaegerGearDataDataManager.Instance.GetData(Form.GroupID, true);
		if (data == null || GearLevel < 1 || GearLevel > data.TierCount)
		{
			return null;
		}
		return data.Tiers[GearLevel - 1];
	}

	/// <summary>
	/// The boosts of the gear levels passed and of the gear filled at this level.
	/// </summary>
	public BoostItem[] PersistentBuffs
	{
		get
		{
			List<BoostItem> buffs = new List<BoostItem>();
			JaegerGearData tier = GetGearTier();
			if (tier != null)
			{
				if (tier.PersistentBoosts != null)
				{
					buffs.AddRange(tier.PersistentBoosts);
				}
				for (int i = 0; i < tier.Slots.Length; i++)
				{
					if (GearSlotState[i] && tier.Slots[i] != null)
					{
						buffs.AddRange(tier.Slots[i].CreateBoostItems());
					}
				}
			}
			return buffs.ToArray();
		}
	}

	/// <summary>
	/// Empty gear slots whose gear the player holds.
	/// </summary>
	public int GetEquippableGearCount()
	{
		int count = 0;
		for (int i = 0; i < GearSlotState.Length; i++)
		{
			if (JaegerGearDataDataManager.GetGearSlotState(this, i) == global::GearSlotState.GEAR_EQUIP)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Every slot of a gear level below the last is filled.
	/// </summary>
	public bool CanUpgradeGear()
	{
		JaegerGearData tier = GetGearTier();
		if (tier == null || tier.MaxLevel)
		{
			return false;
		}
		for (int i = 0; i < tier.Slots.Length; i++)
		{
			if (tier.Slots[i] != null && !GearSlotState[i])
			{
				return false;
			}
		}
		return true;
	}

	#endregion

	#region Weapons

	/// <summary>
	/// The weapons the wrestler carries: the player's equipped ones, or an opponent's own.
	/// </summary>
	public WeaponItem[] WeaponSet
	{
		get
		{
			if (mOwnWeapons != null)
			{
				return mOwnWeapons;
			}
			List<WeaponItem> weapons = new List<WeaponItem>();
			if (IsPlayerOwned)
			{
				foreach (string id in EquippedWeaponIDs)
				{
					WeaponItem weapon;
					if (PlayerInfoScript.Instance.SaveData.ResourcesData.Weapons.TryGetValue(id, out weapon))
					{
						weapons.Add(weapon);
					}
				}
			}
			return weapons.ToArray();
		}
	}

	public bool HasEquippedWeapon(WeaponItem weapon)
	{
		return weapon != null && System.Array.Exists(WeaponSet, w => w.UniqueID == weapon.UniqueID);
	}

	/// <summary>
	/// The first weapon carried; with stockIfNone the superstar's stock weapon when it carries none.
	/// </summary>
	public WeaponItem GetEquippedWeapon(bool stockIfNone)
	{
		WeaponItem[] weapons = WeaponSet;
		if (weapons.Length > 0)
		{
			return weapons[0];
		}
		if (stockIfNone && !string.IsNullOrEmpty(Form.StockWeaponID))
		{
			return new WeaponItem(Form.StockWeaponID, 0, -1, true);
		}
		return null;
	}

	#endregion

	#region Promotion

	/// <summary>
	/// The row of the superstar group at that rarity; null when the group has none.
	/// </summary>
	public static string GetWrestlerIDWithSSGroupRarity(string groupId, int rarity)
	{
		WrestlerData data = WrestlerDataManager.Instance.GetDatabase().Find(d => d.GroupID == groupId && d.Rarity == rarity);
		return data == null ? null : data.ID;
	}

	public static string GetLowestWrestlerIDOnSSGroup(string groupId)
	{
		WrestlerData lowest = null;
		foreach (WrestlerData data in WrestlerDataManager.Instance.GetDatabase())
		{
			if (data.GroupID == groupId && (lowest == null || data.Rarity < lowest.Rarity))
			{
				lowest = data;
			}
		}
		return lowest == null ? null : lowest.ID;
	}

	/// <summary>
	/// A next rarity exists and the form it started at allows it.
	/// </summary>
	public bool CanPromote()
	{
		string startedId = GetWrestlerIDWithSSGroupRarity(Form.GroupID, StartedRarity);
		WrestlerData started = startedId == null ? Form : WrestlerDataManager.Instance.GetData(startedId, true);
		return Form.Rarity < started.EvoMaxRarity && GetWrestlerIDWithSSGroupRarity(Form.GroupID, Form.Rarity + 1) != null;
	}

	public bool CanPromoteNow()
	{
		return CanPromote() && PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount(Form.ShardType.ID) >= Form.PromotionShardCost;
	}

	/// <summary>
	/// The superstar at the next rarity; with keepProgress it keeps experience, gear, skins and
	/// weapons.
	/// </summary>
	public WrestlerItem CreateNextSS(bool keepProgress)
	{
		string nextId = GetWrestlerIDWithSSGroupRarity(Form.GroupID, Form.Rarity + 1);
		if (nextId == null)
		{
			return null;
		}
		WrestlerItem next = new WrestlerItem(nextId, keepProgress ? Level : 1);
		next.StartedRarity = StartedRarity;
		next.IsPlayerOwned = IsPlayerOwned;
		if (keepProgress)
		{
			next.Xp = Xp;
			next.GearLevel = GearLevel;
			next.GearSlotState = (bool[])GearSlotState.Clone();
			next.EquipedSkinVisualID = EquipedSkinVisualID;
			next.acquiredSkinIDs = acquiredSkinIDs;
			next.EquippedWeaponIDs = new List<string>(EquippedWeaponIDs);
			next.mMoveLevels = new Dictionary<string, int>(mMoveLevels);
			next.PopulateInnateCards();
		}
		return next;
	}

	#endregion

	#region Looks and class

	private string DefaultSkinVisualID
	{
		get { return Form.Prefab; }
	}

	public SkinVisualData EquipedSkinVisual
	{
		get { return DataManagerCore<SkinVisualDataManager, SkinVisualData>.Instance.GetData(EquipedSkinVisualID, true); }
	}

	public bool IsEquipedSkinVisualDefault()
	{
		return EquipedSkinVisualID == DefaultSkinVisualID;
	}

	/// <summary>
	/// Shows an opponent in the skin its loadout names; an empty id keeps the default.
	/// </summary>
	public void EquipOpponentSkin(string skinVisualId)
	{
		if (!string.IsNullOrEmpty(skinVisualId))
		{
			EquipedSkinVisualID = skinVisualId;
		}
	}

	public string Prefab
	{
		get { return Form.Prefab; }
	}

	public string PortraitTexture
	{
		get { return Form.PortraitTexture; }
	}

	public string PortraitAbilityTexture
	{
		get { return Form.PortraitAbilityTexture; }
	}

	public string PortraitCriticalTexture
	{
		get { return Form.PortraitCriticalTexture; }
	}

	public string PortraitTextureBig
	{
		get { return Form.SSGroup != null ? Form.SSGroup.PortraitTextureBig : "UI/Wrestlers/" + Form.PortraitTexture; }
	}

	// The small portrait, loaded on demand.
	public string PortraitTextureODL
	{
		get { return "UI/Wrestlers/" + Form.PortraitTexture; }
	}

	public GemType GetMainGemType()
	{
		return Form.GetCharacterClass();
	}

	public static string GetClassName(GemType gemClass)
	{
		return LORNETIALocalization.Get("!!CLASS_" + gemClass.ToString().ToUpper());
	}

	public string GetClassName()
	{
		return GetClassName(Form.GetCharacterClass());
	}

	public string GetSubclassName()
	{
		return LORNETIALocalization.Get(Form.Subclass);
	}

	public Color GetClassColor()
	{
		return Form.GetCharacterClassColor();
	}

	public string GetClassGemSpriteName()
	{
		return Form.GetClassGemSpriteName();
	}

	public EraAndStableData GetEraData()
	{
		return DataManagerCore<EraAndStableDataManager, EraAndStableData>.Instance.GetData(Form.EraID, true);
	}

	/// <summary>
	/// A limited-time boost of the game mode covers this superstar.
	/// </summary>
	public bool IsLTBoosted(MatchMode mode)
	{
		return BoostDataManager.Instance.GetActiveBoosts(Form, mode).Exists(b => b.IsBoostActive(Form));
	}

	public int GetTrainerCount()
	{
		return Trainers.Count;
	}

	#endregion
}
