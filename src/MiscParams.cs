using System;
using System.Collections.Generic;
using System.IO;
using MisaFen;

/// <summary>
/// The game's tuning values, one Key/Value row each in the MiscParams blueprint; a key the
/// blueprint lacks keeps the default given here. Lists are comma separated.
/// </summary>
public class MiscParams : DataManager<MiscParams, DummyData>
{
	static Dictionary<string, object> sValues = new Dictionary<string, object>();

	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_MiscParams.json");
	}

	protected override void ParseRows(List<object> jlist)
	{
		Dictionary<string, object> values = new Dictionary<string, object>();
		foreach (Dictionary<string, object> row in jlist)
		{
			values[TFUtils.LoadString(row, "Key")] = row.ContainsKey("Value") ? row["Value"] : null;
		}
		sValues = values;
	}

	static int Int(string key, int defaultValue)
	{
		return TFUtils.LoadInt(sValues, key, defaultValue);
	}

	static float Float(string key, float defaultValue)
	{
		return TFUtils.LoadFloat(sValues, key, defaultValue);
	}

	static bool Bool(string key, bool defaultValue)
	{
		return TFUtils.LoadBool(sValues, key, defaultValue);
	}

	static string Text(string key, string defaultValue)
	{
		return TFUtils.LoadString(sValues, key, defaultValue);
	}

	static string[] List(string key, string defaultValue)
	{
		return Text(key, defaultValue).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
	}

	static int[] IntList(string key, string defaultValue)
	{
		return Array.ConvertAll(List(key, defaultValue), s => TFUtils.GetIntValue(s.Trim()));
	}

	public static int ToSVersion { get { return Int("ToSVersion", 1); } }
	// The feature gates that are on (UIManager.IsGateActive).
	public static string[] ActiveGates { get { return Array.ConvertAll(List("ActiveGates", string.Empty), s => s.Trim()); } }
	public static string FtueCharacter1 { get { return Text("FtueCharacter1", string.Empty); } }
	public static string FtueCharacter2 { get { return Text("FtueCharacter2", string.Empty); } }
	public static string FtueCharacter3 { get { return Text("FtueCharacter3", string.Empty); } }
	public static string[] FtueLastBlocks { get { return List("FtueLastBlocks", string.Empty); } }
	public static string FirstFTUEQuest { get { return Text("FirstFTUEQuest", string.Empty); } }
	public static string FirstPostFTUEQuest { get { return Text("FirstPostFTUEQuest", string.Empty); } }
	public static string LastTutorialQuest { get { return Text("LastTutorialQuest", string.Empty); } }
	// The quest a faction feud fight is played as; the rival team takes its loadouts' places.
	public static string FactionFeudQuest { get { return Text("FactionFeudQuest", string.Empty); } }
	public static string TutorialFirstID { get { return Text("TutorialFirstID", string.Empty); } }
	public static string TutorialConsumable { get { return Text("TutorialConsumable", string.Empty); } }
	public static int EndingAmountXP { get { return Int("EndingAmountXP", 0); } }
	public static int OneLootDropReq { get { return Int("OneLootDropReq", 5); } }
	public static int TwoLootDropReq { get { return Int("TwoLootDropReq", 10); } }
	public static int ThreeLootDropReq { get { return Int("ThreeLootDropReq", 15); } }
	public static int[] LootBoxHealBonus { get { return IntList("LootBoxHealBonus", "1,2,3"); } }
	// The cost ("ID:Amount") of opening each post-match loot box, by slot.
	public static ItemDataStrings[] LootOpenCost { get { return Array.ConvertAll(List("LootOpenCost", "HardCurrency:0,HardCurrency:10,HardCurrency:20"), s => new ItemDataStrings(new DummyData(), s)); } }
	public static int QuestResultStarCount { get { return Int("QuestResultStarCount", 3); } }
	public static int JaegerGearSlotCount { get { return Int("JaegerGearSlotCount", 4); } }
	public static int JaegerLevelGraceProgressionCap { get { return Int("JaegerLevelGraceProgressionCap", 1); } }
	public static int HealRequestSlotCount { get { return Int("HealRequestSlotCount", 3); } }
	public static int HealthCountdownPercentage { get { return Int("HealthCountdownPercentage", 0); } }
	public static int HealthCountdownMaxLootGems { get { return Int("HealthCountdownMaxLootGems", 0); } }
	public static int HealthPackHealAmount { get { return Int("HealthPackHealAmount", 100); } }
	public static int HealthPackRemoveInjuryCost { get { return Int("HealthPackRemoveInjuryCost", 1); } }
	public static float BattleSpeedUp { get { return Float("BattleSpeedUp", 1.5f); } }
	public static float DuplicateWeaponXPMultiplier { get { return Float("DuplicateWeaponXPMultiplier", 1f); } }
	public static float AutoAbilityChargeUpAmount { get { return Float("AutoAbilityChargeUpAmount", 0f); } }
	public static bool AutoAbilityChargeUpFinisherOnly { get { return Bool("AutoAbilityChargeUpFinisherOnly", false); } }
	public static bool IsAbilityBoostedByRPS { get { return Bool("IsAbilityBoostedByRPS", false); } }
	public static int DailyMissionResetTimeInUTC { get { return Int("DailyMissionResetTimeInUTC", 0); } }
	public static int MaxSimFightCardCap { get { return Int("MaxSimFightCardCap", 10); } }
	public static int XPRatio { get { return Int("XPRatio", 1); } }
	public static string WeaponCacheLimitExpandCurrency { get { return Text("WeaponCacheLimitExpandCurrency", "HardCurrency"); } }
	public static int PubnubGlobalChannelInitialPull { get { return Int("PubnubGlobalChannelInitialPull", 20); } }
	public static int PubnubGlobalChannelSubsequentPull { get { return Int("PubnubGlobalChannelSubsequentPull", 20); } }
	public static int PubnubFactionFeudChannelInitialPull { get { return Int("PubnubFactionFeudChannelInitialPull", 20); } }
	public static int PubnubFactionFeudChannelSubsequentPull { get { return Int("PubnubFactionFeudChannelSubsequentPull", 20); } }
	public static string AdjustTrigger_FTUECompleteTutorialBlockID { get { return Text("AdjustTrigger_FTUECompleteTutorialBlockID", string.Empty); } }
	public static string AdjustTrigger_Book11Complete { get { return Text("AdjustTrigger_Book11Complete", string.Empty); } }
	public static string AdjustTrigger_Chapter1Complete { get { return Text("AdjustTrigger_Chapter1Complete", string.Empty); } }
	public static string AdjustTrigger_Node1Complete { get { return Text("AdjustTrigger_Node1Complete", string.Empty); } }
	public static int AdjustTrigger_PlayerLevel_Tier1 { get { return Int("AdjustTrigger_PlayerLevel_Tier1", 5); } }
	public static int AdjustTrigger_PlayerLevel_Tier2 { get { return Int("AdjustTrigger_PlayerLevel_Tier2", 10); } }
	public static int AdjustTrigger_PlayerLevel_Tier3 { get { return Int("AdjustTrigger_PlayerLevel_Tier3", 20); } }

	// A UTC time written as the blueprint gives it, e.g. 2020-01-01T00:00:00Z.
	public static DateTime FightCardTicketRestoreDate
	{
		get
		{
			DateTime date;
			return DateTime.TryParse(Text("FightCardTicketRestoreDate", string.Empty), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal, out date) ? date : DateTime.MinValue;
		}
	}

	/// <summary>
	/// The damage multiplier of a combo: the list MatchComboMultipliers by combo count, its last
	/// entry for longer combos, 1 without a list.
	/// </summary>
	public static float GetMatchComboMultiplier(int comboCount)
	{
		string[] list = List("MatchComboMultipliers", string.Empty);
		if (list.Length == 0)
		{
			return 1f;
		}
		int index = Math.Max(0, Math.Min(comboCount, list.Length) - 1);
		return TFUtils.GetFloatValue(list[index].Trim(), 1f);
	}

	/// <summary>
	/// The store conversion that buys this currency with another (the upsell offered when the
	/// player lacks it), or null when the store sells none.
	/// </summary>
	public StoreData GetUpsellForCurrency(string currencyId)
	{
		return DataManagerCore<StoreDataManager, StoreData>.Instance.GetDatabase().Find(d => d.CurrencyConvertTo == currencyId && !string.IsNullOrEmpty(d.CurrencyConvertFrom) && d.IsActive(TFUtils.ServerTimeUtc));
	}

	/// <summary>
	/// Hard currency cost of reviving a team led by a fighter of this rarity that was already
	/// revived resurrectCount times: the list ResurrectionCost{rarity} by revive count, its last
	/// entry for later revives.
	/// </summary>
	public int GetResurrectionCost(int rarity, int resurrectCount)
	{
		int[] costs = IntList("ResurrectionCost" + rarity, "10,20,40");
		return costs.Length == 0 ? 0 : costs[Math.Min(resurrectCount, costs.Length - 1)];
	}
}
