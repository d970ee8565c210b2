using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// The rewards of the last match, rolled on the client from the quest's tables: the base rewards,
/// one loot-box reward per star won (from the loot table of its slot), the first-clear drop and the rank XP.
/// </summary>
public static class RewardManager
{
	public class QuestRewards
	{
		// The base rewards first, then the loot-box rewards.
		public List<RewardEntry> ItemLooted = new List<RewardEntry>();
		public int BaseRewardsCount;
		public RewardEntry GuaranteedRewardEntry;
		public int XP;

		public List<RewardEntry> GetBaseRewardsOnly()
		{
			return ItemLooted.GetRange(0, Mathf.Min(BaseRewardsCount, ItemLooted.Count));
		}

		public List<RewardEntry> GetLootBoxRewardsOnly()
		{
			int start = Mathf.Min(BaseRewardsCount, ItemLooted.Count);
			return ItemLooted.GetRange(start, ItemLooted.Count - start);
		}
	}

	public static QuestRewards mQuestRewards = new QuestRewards();

	/// <summary>
	/// 0 for a loss; for a win one star per loot-drop requirement (MiscParams OneLootDropReq,
	/// TwoLootDropReq, ThreeLootDropReq) that the loot gems the player matched reach, at least one.
	/// </summary>
	public static int GetStarCount(bool win)
	{
		if (!win)
		{
			return 0;
		}
		return Mathf.Max(1, LootGemCounter.GetEarnedLootCount());
	}

	/// <summary>
	/// Lists what a table can give: an item already listed widens its amount range instead.
	/// </summary>
	public static void AddRewardToList(List<RewardRangeEntry> list, RewardEntry entry)
	{
		if (entry == null)
		{
			return;
		}
		RewardRangeEntry same = list.Find(r => r.Entry.GetItemID() == entry.GetItemID());
		if (same == null)
		{
			list.Add(new RewardRangeEntry(entry, entry.Amount));
		}
		else
		{
			same.min = Mathf.Min(same.min, entry.Amount);
			same.max = Mathf.Max(same.max, entry.Amount);
		}
	}

	/// <summary>
	/// Orders by item type (posters, currencies, ... weapons), then by id.
	/// </summary>
	public static void SortRewardList(List<RewardRangeEntry> list)
	{
		list.Sort((a, b) =>
		{
			int byType = a.Entry.ItemRewarded.ItemType.CompareTo(b.Entry.ItemRewarded.ItemType);
			return byType != 0 ? byType : string.CompareOrdinal(a.Entry.GetItemID(), b.Entry.GetItemID());
		});
	}

	/// <summary>
	/// Picks one entry of the table, each as likely as its weight.
	/// </summary>
	private static RewardEntry Roll(GachaWeightTable table)
	{
		if (table == null)
		{
			return null;
		}
		RewardEntry[] rewards = table.AllPossibleRewards;
		int total = 0;
		foreach (RewardEntry reward in rewards)
		{
			total += Mathf.Max(0, reward.Weight);
		}
		int pick = Random.Range(0, total);
		foreach (RewardEntry reward in rewards)
		{
			pick -= Mathf.Max(0, reward.Weight);
			if (pick < 0)
			{
				return reward;
			}
		}
		return null;
	}

	/// <summary>
	/// Rolls the rewards of quest: base rewards always, loot boxes and rank XP on a win, the
	/// guaranteed drop the first time the quest is won.
	/// </summary>
	public static void GetClientQuestReward(QuestData quest, bool win)
	{
		QuestRewards rewards = new QuestRewards();
		if (quest != null)
		{
			if (quest.BaseRewardWeightsTables != null)
			{
				foreach (GachaWeightTable table in quest.BaseRewardWeightsTables)
				{
					RewardEntry reward = Roll(table);
					if (reward != null)
					{
						rewards.ItemLooted.Add(new RewardEntry(reward.ItemRewarded, reward.Amount));
					}
				}
			}
			rewards.BaseRewardsCount = rewards.ItemLooted.Count;
			if (win)
			{
				if (quest.WeightsTables != null)
				{
					// A loot box a star won, from the loot table of its slot.
					foreach (GachaWeightTable table in quest.WeightsTables.GetRange(0, Mathf.Min(GetStarCount(win), quest.WeightsTables.Count)))
					{
						RewardEntry loot = Roll(table);
						if (loot != null)
						{
							rewards.ItemLooted.Add(new RewardEntry(loot.ItemRewarded, loot.Amount));
						}
					}
				}
				rewards.XP = quest.XPReward;
				int stars;
				PlayerInfoScript.Instance.SaveData.PVEProgressionData.GetQuestStarCount(quest.Difficulty, quest, out stars);
				if (stars <= 0)
				{
					rewards.GuaranteedRewardEntry = quest.GuaranteedDrop;
				}
			}
		}
		mQuestRewards = rewards;
	}

	/// <summary>
	/// Makes sure a won match has rewards: rolls those of the active quest.
	/// </summary>
	public static void DebugForceReward()
	{
		GetClientQuestReward(PlayerInfoScript.Instance.StateData.CurrentActiveQuest, true);
	}

	/// <summary>
	/// The tutorial battle is rewarded on the client: its rewards are rolled and given at once.
	/// </summary>
	public static void TutorialPVERewards(string questId)
	{
		QuestData quest = PlayerInfoScript.Instance.StateData.CurrentActiveQuest;
		if (quest == null || quest.ID != questId)
		{
			quest = QuestDataManager.Instance.GetData(questId, true);
		}
		GetClientQuestReward(quest, true);
		WPResourceData resources = PlayerInfoScript.Instance.SaveData.ResourcesData;
		List<RewardEntry> given = new List<RewardEntry>(mQuestRewards.ItemLooted);
		if (mQuestRewards.GuaranteedRewardEntry != null)
		{
			given.Add(mQuestRewards.GuaranteedRewardEntry);
		}
		foreach (RewardEntry reward in given)
		{
			if (reward.ItemRewarded.ItemType == InventoryItemType.Currency)
			{
				resources.AddCurrencyToInventoryLocal(reward.GetItemID(), reward.Amount, WPAnalyticsTransaction.IGNORE);
			}
		}
		WPPlayerData player = PlayerInfoScript.Instance.SaveData.PlayerData;
		player.SetPlayerRankXP(player.RankXP + mQuestRewards.XP, WPAnalyticsTransaction.IGNORE);
	}
}
