using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// One row of the wrestler blueprint. Each rarity of a superstar is its own row; rows of one
/// superstar share GroupID (the SSGroup).
/// </summary>
public class WrestlerData : LoadableData
{
	public string Name;
	public string Title;
	public string GroupID;
	public int Rarity;
	public int HP;
	// The other stats at level 1; each level adds StatGrowth percent of them.
	public int ATK;
	public int PWR;
	public int AGI;
	public int TEC;
	public int RES;
	public int CHT;
	public int StatGrowth;
	public int MaxLevel;
	// The class is the gem colour the superstar fights with.
	public GemType Class;
	public string Subclass;
	public string EraID;
	public string Prefab;
	public string PortraitTexture;
	public string PortraitAbilityTexture;
	public string PortraitCriticalTexture;
	// Shards of ShardType activate the superstar (UnlockShardCost) and promote it to the next
	// rarity (PromotionShardCost), up to EvoMaxRarity.
	public string ShardID;
	public int UnlockShardCost;
	public int PromotionShardCost;
	public int EvoMaxRarity;
	// The moves the superstar has, and its passive abilities.
	public string[] AbilityIDs;
	public string[] PassiveAbilityIDs;
	// The highest level its moves can be raised to.
	public int MaxMoveLevel;
	// The weapon the superstar carries when the player equips none.
	public string StockWeaponID;

	public CurrencyData ShardType
	{
		get { return DataManagerCore<CurrencyDataManager, CurrencyData>.Instance.GetData(ShardID, true); }
	}

	public SSGroupData SSGroup
	{
		get { return DataManagerCore<SSGroupDataManager, SSGroupData>.Instance.GetData(GroupID, true); }
	}

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "ID");
		Name = TFUtils.LoadString(dict, "Name", string.Empty);
		Title = TFUtils.LoadString(dict, "Title", string.Empty);
		GroupID = TFUtils.LoadString(dict, "GroupID", ID);
		Rarity = TFUtils.LoadInt(dict, "Rarity", 1);
		HP = TFUtils.LoadInt(dict, "HP", 100);
		ATK = TFUtils.LoadInt(dict, "ATK", 10);
		PWR = TFUtils.LoadInt(dict, "PWR", 10);
		AGI = TFUtils.LoadInt(dict, "AGI", 10);
		TEC = TFUtils.LoadInt(dict, "TEC", 10);
		RES = TFUtils.LoadInt(dict, "RES", 10);
		CHT = TFUtils.LoadInt(dict, "CHT", 10);
		StatGrowth = TFUtils.LoadInt(dict, "StatGrowth", 10);
		MaxLevel = TFUtils.LoadInt(dict, "MaxLevel", 10 * Rarity);
		Class = (GemType)System.Enum.Parse(typeof(GemType), TFUtils.LoadString(dict, "Class", "Black"));
		Subclass = TFUtils.LoadString(dict, "Subclass", string.Empty);
		EraID = TFUtils.LoadString(dict, "Era", string.Empty);
		Prefab = TFUtils.LoadString(dict, "Prefab", GroupID);
		PortraitTexture = TFUtils.LoadString(dict, "Portrait", "Portrait_" + GroupID);
		PortraitAbilityTexture = TFUtils.LoadString(dict, "PortraitAbility", PortraitTexture);
		PortraitCriticalTexture = TFUtils.LoadString(dict, "PortraitCritical", PortraitTexture);
		ShardID = TFUtils.LoadString(dict, "Shard", "Shard_" + GroupID);
		UnlockShardCost = TFUtils.LoadInt(dict, "UnlockShardCost", 0);
		PromotionShardCost = TFUtils.LoadInt(dict, "PromotionShardCost", 0);
		EvoMaxRarity = TFUtils.LoadInt(dict, "EvoMaxRarity", Rarity);
		AbilityIDs = SplitList(TFUtils.LoadString(dict, "Abilities", string.Empty));
		PassiveAbilityIDs = SplitList(TFUtils.LoadString(dict, "Passives", string.Empty));
		MaxMoveLevel = TFUtils.LoadInt(dict, "MaxMoveLevel", AbilityItem.MAX_ABILITY_LEVEL);
		StockWeaponID = TFUtils.LoadString(dict, "StockWeapon", string.Empty);
	}

	private static string[] SplitList(string list)
	{
		return list.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
	}

	public string GetClassID()
	{
		return Class.ToString();
	}

	public GemType GetCharacterClass()
	{
		return Class;
	}

	public Color GetCharacterClassColor()
	{
		return BattleHudVFXController.Instance.GetGemColor(Class);
	}

	/// <summary>
	/// The inline sprite of the class gem: "Gem_Red" for a red superstar.
	/// </summary>
	public string GetClassGemSpriteName()
	{
		return "Gem_" + Class;
	}
}
