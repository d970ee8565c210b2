using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// One PVE quest of one difficulty: its league, its waves of opponents, costs, replay limits,
/// rewards and battle background. Rows whose ID is "^" add further waves (see QuestDataManager).
/// </summary>
public class QuestData : LoadableData
{
	// A quest's difficulty, as the Difficulty column numbers it.
	public enum DIFFICULTY
	{
		NORMAL = 0,
		HARD = 1,
	}

	// Battle background bundles loaded so far, by background name, shared by all quests.
	private static Dictionary<string, AssetBundle> bgBundles = new Dictionary<string, AssetBundle>();

	private object manager;
	private string[] firstWave = new string[5];
	private string noMinionGroupID = string.Empty;
	private string leagueIDOverride = string.Empty;

	public LeagueData League { get; private set; }
	public string LevelNo { get; private set; }
	public string LevelName { get; private set; }
	public int Difficulty { get; private set; }
	public string BattleBG { get; private set; }
	public string UnlockLeagueID { get; private set; }
	public bool IsBoss { get; private set; }
	public int RefreshCost { get; private set; }
	public int ReplayLimit { get; private set; }
	public int XPReward { get; private set; }
	public int PlayerTeamSize { get; private set; }
	public RewardEntry GuaranteedDrop { get; private set; }
	public List<GachaWeightTable> WeightsTables { get; private set; }
	public List<GachaWeightTable> BaseRewardWeightsTables { get; private set; }
	public ItemDataStrings[] ItemRequirements { get; private set; }
	public ItemDataStrings[] QuestCosts { get; private set; }

	/// <summary>
	/// Per team slot, what a superstar must be to fill it ("Class:Rarity"), or null for any.
	/// </summary>
	public string[] QuestRequirements { get; private set; }
	public List<WaveData> Waves { get; private set; }

	private int recommendedTalent;

	public QuestData()
	{
		Waves = new List<WaveData>();
		WeightsTables = new List<GachaWeightTable>();
		BaseRewardWeightsTables = new List<GachaWeightTable>();
		ItemRequirements = new ItemDataStrings[0];
		QuestCosts = new ItemDataStrings[0];
		QuestRequirements = new string[0];
		LevelNo = string.Empty;
		LevelName = string.Empty;
		BattleBG = string.Empty;
		PlayerTeamSize = 1;
	}

	public ItemDataStrings ItemRequirement { get { return ItemRequirements.Length > 0 ? ItemRequirements[0] : null; } }
	public ItemDataStrings QuestCost { get { return QuestCosts.Length > 0 ? QuestCosts[0] : null; } }

	/// <summary>
	/// The opponents of the first wave.
	/// </summary>
	public List<QuestLoadoutData> SetLoadouts { get { return Waves.Count > 0 ? Waves[0].Loadouts : new List<QuestLoadoutData>(); } }
	public QuestLoadoutData SetLoadout { get { return SetLoadouts.Count > 0 ? SetLoadouts[0] : null; } }

	public AssetBundle bgAssetBundle
	{
		get
		{
			AssetBundle bundle;
			bgBundles.TryGetValue(BattleBG, out bundle);
			return bundle;
		}
	}

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "ID", TFUtils.LoadString(dict, "QuestID", string.Empty));
		string leagueID = TFUtils.LoadString(dict, "LeagueID", string.Empty);
		League = DataManagerCore<LeagueDataManager, LeagueData>.Instance.GetData(leagueID, true);
		LevelNo = TFUtils.LoadString(dict, "LevelNo", string.Empty);
		LevelName = TFUtils.LoadString(dict, "LevelName", string.Empty);
		BattleBG = TFUtils.LoadString(dict, "g0", string.Empty);
		noMinionGroupID = TFUtils.LoadString(dict, "h0", string.Empty);
		leagueIDOverride = TFUtils.LoadString(dict, "h1", string.Empty);
		for (int i = 0; i < firstWave.Length; i++)
			firstWave[i] = TFUtils.LoadString(dict, "b" + i, null);
		UnlockLeagueID = TFUtils.LoadString(dict, "UnlockLeagueID", string.Empty);
		IsBoss = TFUtils.LoadBool(dict, "IsBoss", false);
		RefreshCost = TFUtils.LoadInt(dict, "RefreshCost", 0);
		ReplayLimit = TFUtils.LoadInt(dict, "ReplayLimit", 0);
		XPReward = TFUtils.LoadInt(dict, "XPReward", 0);
		PlayerTeamSize = TFUtils.LoadInt(dict, "PlayerTeamSize", 1);
		recommendedTalent = TFUtils.LoadInt(dict, "RecommendedTalent", 0);

		string drop = TFUtils.LoadString(dict, "GuaranteedDrop", string.Empty);
		if (!string.IsNullOrEmpty(drop))
		{
			string[] parts = drop.Split(':');
			GuaranteedDrop = new RewardEntry(parts[0], parts.Length > 1 ? int.Parse(parts[1]) : 1, 0, -1);
		}
		WeightsTables = LoadWeightTables(TFUtils.LoadString(dict, "WeightTables", string.Empty));
		BaseRewardWeightsTables = LoadWeightTables(TFUtils.LoadString(dict, "BaseRewardWeightTables", string.Empty));
		ItemRequirements = LoadItems(TFUtils.LoadString(dict, "ItemRequirements", string.Empty));
		QuestCosts = LoadItems(TFUtils.LoadString(dict, "QuestCosts", string.Empty));
		QuestRequirements = Array.ConvertAll(TFUtils.LoadString(dict, "QuestRequirements", string.Empty).Split('|'), s => string.IsNullOrEmpty(s) ? null : s);
	}

	private List<GachaWeightTable> LoadWeightTables(string ids)
	{
		List<GachaWeightTable> tables = new List<GachaWeightTable>();
		foreach (string id in ids.Split(','))
		{
			if (!string.IsNullOrEmpty(id.Trim()))
				tables.Add(DataManagerCore<GachaWeightDataManager, GachaWeightTable>.Instance.GetData(id.Trim(), true));
		}
		return tables;
	}

	private ItemDataStrings[] LoadItems(string items)
	{
		if (string.IsNullOrEmpty(items))
			return new ItemDataStrings[0];
		return Array.ConvertAll(items.Split(ItemDataStrings.arg_separator), s => new ItemDataStrings(this, s));
	}

	/// <summary>
	/// Sets the difficulty and builds the first wave, whose loadouts are looked up in the table of
	/// that difficulty.
	/// </summary>
	public void SetDifficulty(int difficulty)
	{
		Difficulty = difficulty;
		if (League != null)
			League.AddQuest(this, difficulty);
		if (Waves.Count == 0)
			AddWaveEntry(firstWave, BattleBG, noMinionGroupID, leagueIDOverride);
	}

	/// <summary>
	/// Adds a wave of up to five loadouts; empty slots are skipped.
	/// </summary>
	public void AddWaveEntry(string[] wave, string battleBG, string noMinionGroupID, string leagueIDOverride)
	{
		WaveData waveData = new WaveData();
		waveData.BackgroundID = battleBG;
		foreach (string loadoutID in wave)
		{
			if (string.IsNullOrEmpty(loadoutID))
				continue;
			QuestLoadoutData loadout = DataManagerCore<QuestLoadoutDataManager, QuestLoadoutData>.Instance.GetDataWithDifficulty(loadoutID, Difficulty, true);
			if (loadout != null)
				waveData.Loadouts.Add(loadout);
		}
		Waves.Add(waveData);
	}

	public void SetParent(object dataManager)
	{
		manager = dataManager;
	}

	/// <summary>
	/// A stand-in quest for a match type with no quest of its own: a copy of the first quest of the
	/// table that has a set loadout.
	/// </summary>
	public void PopulateTestData(XvYMatchType matchType)
	{
		QuestDataManager table = manager as QuestDataManager ?? QuestDataManager.Instance;
		QuestData source = table.GetDatabase().Find(q => q.SetLoadout != null);
		ID = "Test_" + matchType;
		LevelName = ID;
		League = source == null ? null : source.League;
		BattleBG = source == null ? string.Empty : source.BattleBG;
		PlayerTeamSize = 1;
		if (source != null)
			Waves.Add(source.Waves[0]);
	}

	/// <summary>
	/// Clears the battle backgrounds loaded so far.
	/// </summary>
	public static void ResetLoadingStates()
	{
		bgBundles.Clear();
	}

	public bool ContainsDumbAI()
	{
		return Waves.Exists(w => w.Loadouts.Exists(l => l.AILevel <= 0));
	}

	/// <summary>
	/// The team the player would enter the quest with: the strongest superstars that are not hurt.
	/// </summary>
	public List<WrestlerItem> GetWrestlerListForEnterQuest()
	{
		return PreMatchController.BuildDefaultTeam(PlayerTeamSize);
	}

	/// <summary>
	/// Whether the team can enter: it has a superstar, and each slot requirement is met by one of
	/// them (every part: a number at most their rarity, else their gem class, ID, group or era).
	/// </summary>
	public bool CanFightThisMatch(WrestlerItem[] wrestlers)
	{
		if (wrestlers == null || wrestlers.Length == 0)
			return false;
		for (int slot = 0; slot < QuestRequirements.Length; slot++)
		{
			string[] parts = GetQuestRequirements(slot);
			if (parts.Length > 0 && !Array.Exists(wrestlers, w => Array.TrueForAll(parts, p => MeetsRequirementPart(w, p))))
				return false;
		}
		return true;
	}

	private static bool MeetsRequirementPart(WrestlerItem wrestler, string part)
	{
		int rarity;
		if (int.TryParse(part, out rarity))
			return wrestler.Form.Rarity >= rarity;
		return part == wrestler.GetMainGemType().ToString() || part == wrestler.Form.ID || part == wrestler.Form.GroupID || part == wrestler.Form.EraID;
	}

	public int GetOpponentWrestlerCount(int wave)
	{
		return wave >= 0 && wave < Waves.Count ? Waves[wave].LoadoutCount : 1;
	}

	/// <summary>
	/// SINGLE for one against one, otherwise the match type named "_XvY" if there is one.
	/// </summary>
	public XvYMatchType GetXvYMatchType(bool allWaves = false)
	{
		int opponents = GetOpponentWrestlerCount(0);
		if (allWaves)
		{
			foreach (WaveData wave in Waves)
				opponents = Math.Max(opponents, wave.LoadoutCount);
		}
		XvYMatchType type;
		if ((PlayerTeamSize > 1 || opponents > 1) && Enum.TryParse("_" + PlayerTeamSize + "v" + opponents, out type))
			return type;
		return XvYMatchType.SINGLE;
	}

	/// <summary>
	/// The talent the blueprint recommends; rounded up to the next ten for display.
	/// </summary>
	public int GetRecommendedTalentScore(bool rounded)
	{
		return rounded ? (recommendedTalent + 9) / 10 * 10 : recommendedTalent;
	}

	/// <summary>
	/// The parts ("Class", "Rarity") that a superstar in the slot must match.
	/// </summary>
	public string[] GetQuestRequirements(int slot)
	{
		if (slot < 0 || slot >= QuestRequirements.Length || QuestRequirements[slot] == null)
			return new string[0];
		return QuestRequirements[slot].Split(':');
	}

	/// <summary>
	/// Loads the battle background's bundle once; callers may wait on the returned coroutine.
	/// </summary>
	public Coroutine LoadBattleBGAssetBundleAsync(Action<AssetBundle, object> callback = null, object param = null)
	{
		return LORNETIAResourceManager.Instance.StartCoroutine(LoadBattleBGRoutine(callback, param));
	}

	private System.Collections.IEnumerator LoadBattleBGRoutine(Action<AssetBundle, object> callback, object param)
	{
		if (bgAssetBundle == null && !string.IsNullOrEmpty(BattleBG))
		{
			AssetBundle loaded = null;
			AssetBundleType bundleType = LORNETIAResourceManager.Instance.LoadSSFromODB() ? AssetBundleType.OD : AssetBundleType.Local;
			yield return LORNETIAResourceManager.Instance.StartCoroutine(
				LORNETIAResourceManager.Instance.LoadAssetBundleCoroutine(false, "battlebg_" + BattleBG.ToLower(), (bundle, p) => loaded = bundle, null, true, false, bundleType));
			if (loaded != null)
				bgBundles[BattleBG] = loaded;
		}
		if (callback != null)
			callback(bgAssetBundle, param);
	}
}
