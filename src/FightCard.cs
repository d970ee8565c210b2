using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// A running fight card: the player's joined lineup, its opponents quest by quest with the health
/// they have left, the free plays used and the talent joined with. The player's part is kept in
/// PlayerPrefs under the card's ID until the card's league closes.
/// </summary>
public class FightCard
{
	/// <summary>
	/// The lineup, one place per slot of every slot group (null where empty).
	/// </summary>
	public class WrestlerSlots : List<WrestlerItem>
	{
		public int Length { get { return Count; } }
	}

	private const string KEY = "FightCard_";

	public FightCardData Data { get; private set; }
	public LeagueData League { get; private set; }
	public int difficulty;
	public List<FightCardSlotTemplateData> Slots { get; private set; }
	public WrestlerSlots Wrestlers { get; private set; }

	/// <summary>
	/// Quest ID to its waves, each the opponents of that wave.
	/// </summary>
	public Dictionary<string, List<List<WrestlerItem>>> Opponents { get; private set; }

	public int UsedFreePlayCount;
	public string TransactionID;
	public bool IsJoined { get; private set; }
	public bool JoinPending;
	public int JoinedTalent { get; private set; }

	private string[] joinedIds = new string[0];

	// "questID:wave:slot" to the health fraction left; an opponent not in it is at full health.
	private Dictionary<string, float> opponentHealth = new Dictionary<string, float>();

	public FightCard(FightCardData data)
	{
		Data = data;
		League = LeagueDataManager.Instance.GetData(data.LeagueID, true);
		difficulty = data.Difficulty;
		Slots = new List<FightCardSlotTemplateData>();
		foreach (string id in data.SlotTemplateIDs)
		{
			FightCardSlotTemplateData slot = FightCardSlotTemplateDataManager.Instance.GetData(id, true);
			if (slot != null)
				Slots.Add(slot);
		}
		Wrestlers = new WrestlerSlots();
		Opponents = new Dictionary<string, List<List<WrestlerItem>>>();
	}

	public bool FreePlaysAvailable
	{
		get { return UsedFreePlayCount < Data.FreePlays; }
	}

	public int SlotCount
	{
		get
		{
			int count = 0;
			foreach (FightCardSlotTemplateData slot in Slots)
				count += slot.SlotCount;
			return count;
		}
	}

	/// <summary>
	/// Builds the opponents from the league's quests at the card's difficulty.
	/// </summary>
	public void Init()
	{
		Opponents.Clear();
		if (League == null || !League.HasDifficulty(difficulty))
			return;
		foreach (QuestData quest in League.QuestsWithDifficulty[difficulty])
		{
			List<List<WrestlerItem>> waves = new List<List<WrestlerItem>>();
			foreach (WaveData wave in quest.Waves)
			{
				List<WrestlerItem> opponents = new List<WrestlerItem>();
				foreach (QuestLoadoutData loadout in wave.Loadouts)
					opponents.Add(new WrestlerItem(loadout.WrestlerID, loadout.WrestlerLevel));
				waves.Add(opponents);
			}
			Opponents[quest.ID] = waves;
		}
	}

	/// <summary>
	/// Reads the player's part back; a card whose league has closed is left.
	/// </summary>
	public void RefreshJoinState()
	{
		string saved = PlayerPrefs.GetString(KEY + Data.ID, string.Empty);
		if (saved.Length == 0 || (League != null && !League.Active))
		{
			Leave();
			return;
		}
		Dictionary<string, object> dict = MiniJSON.Json.Deserialize(saved) as Dictionary<string, object>;
		if (dict == null)
			return;
		IsJoined = TFUtils.LoadBool(dict, "joined", false);
		TransactionID = TFUtils.LoadString(dict, "transaction", null);
		UsedFreePlayCount = TFUtils.LoadInt(dict, "free_plays", 0);
		JoinedTalent = TFUtils.LoadInt(dict, "talent", 0);
		List<string> ids = TFUtils.LoadList<string>(dict, "wrestlers");
		joinedIds = ids == null ? new string[0] : ids.ToArray();
		opponentHealth.Clear();
		Dictionary<string, object> health = TFUtils.LoadDict(dict, "health");
		if (health != null)
		{
			foreach (KeyValuePair<string, object> kv in health)
				opponentHealth[kv.Key] = Convert.ToSingle(kv.Value);
		}
	}

	/// <summary>
	/// Fills the lineup from the player's superstars of the joined IDs.
	/// </summary>
	public void RefreshWrestlerList()
	{
		Wrestlers.Clear();
		for (int i = 0; i < Math.Max(SlotCount, joinedIds.Length); i++)
		{
			string id = i < joinedIds.Length ? joinedIds[i] : null;
			Wrestlers.Add(string.IsNullOrEmpty(id) ? null : Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestler(id));
		}
	}

	/// <summary>
	/// Joins with the superstars of the IDs (empty places as null or ""), using a free play when
	/// one is left.
	/// </summary>
	public void Join(string[] wrestlerIds)
	{
		joinedIds = wrestlerIds ?? new string[0];
		IsJoined = true;
		JoinPending = false;
		TransactionID = Guid.NewGuid().ToString();
		if (FreePlaysAvailable)
			UsedFreePlayCount++;
		opponentHealth.Clear();
		RefreshWrestlerList();
		Save();
	}

	public void JoinTotalTalent(int talent)
	{
		JoinedTalent = talent;
		Save();
	}

	/// <summary>
	/// Drops the lineup and the opponents' lost health; the free plays used stay.
	/// </summary>
	public void Leave()
	{
		IsJoined = false;
		joinedIds = new string[0];
		JoinedTalent = 0;
		opponentHealth.Clear();
		Wrestlers.Clear();
		Save();
	}

	/// <summary>
	/// The highest reward tier whose MinTalent the joined talent reaches; the first tier otherwise.
	/// </summary>
	public FightCardRewardsData GetRewardTier()
	{
		FightCardRewardsData tier = null;
		foreach (string id in Data.RewardTierIDs)
		{
			FightCardRewardsData data = FightCardRewardsDataManager.Instance.GetData(id, true);
			if (data != null && (tier == null || data.MinTalent <= JoinedTalent))
				tier = data;
		}
		return tier;
	}

	/// <summary>
	/// The summed talent of a quest's opponents, rounded up to tens when asked.
	/// </summary>
	public int GetOpponentTalent(string questId, bool rounded = false)
	{
		List<List<WrestlerItem>> waves;
		if (!Opponents.TryGetValue(questId, out waves))
			return 0;
		int total = 0;
		foreach (List<WrestlerItem> wave in waves)
		{
			foreach (WrestlerItem w in wave)
				total += w.Talent;
		}
		return rounded ? (total + 9) / 10 * 10 : total;
	}

	public float GetOpponentHealthPercentageRemaining(string questId, int wave, int slot)
	{
		float health;
		return opponentHealth.TryGetValue(questId + ":" + wave + ":" + slot, out health) ? health : 1f;
	}

	/// <summary>
	/// Marks the opponents of a won quest as beaten.
	/// </summary>
	public void RecordVictory(string questId)
	{
		List<List<WrestlerItem>> waves;
		if (!Opponents.TryGetValue(questId, out waves))
			return;
		for (int wave = 0; wave < waves.Count; wave++)
		{
			for (int slot = 0; slot < waves[wave].Count; slot++)
				opponentHealth[questId + ":" + wave + ":" + slot] = 0f;
		}
		Save();
	}

	/// <summary>
	/// Seconds until the card's league closes.
	/// </summary>
	public uint GetTimeRemaining()
	{
		return League == null ? 0 : League.GetTimeLeft();
	}

	public bool IsNew()
	{
		return League != null && League.IsNew();
	}

	private void Save()
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["joined"] = IsJoined;
		dict["transaction"] = TransactionID;
		dict["free_plays"] = UsedFreePlayCount;
		dict["talent"] = JoinedTalent;
		dict["wrestlers"] = new List<string>(joinedIds);
		dict["health"] = new Dictionary<string, float>(opponentHealth);
		PlayerPrefs.SetString(KEY + Data.ID, MiniJSON.Json.Serialize(dict));
	}
}
