using System.Collections.Generic;
using UnityEngine;

namespace MisaFen
{
	/// <summary>
	/// The server's answer to the end of a match, and to opening a locked loot box of it.
	/// </summary>
	public partial class ICMultiplayer
	{
		/// <summary>
		/// What the server gave for the match (it has added it to the inventory already, and the
		/// new inventory follows): "rewards" (records of "item_id" and "amount", the first
		/// "base_count" of them the base rewards), "xp" and, the first time a quest is won,
		/// "guaranteed"; a feud fight's "war_score" and its "score_breakdown". The post-match screens
		/// wait for this to show them.
		/// </summary>
		[CommMessageHandler(8001)]
		protected void ProcessEndMatch(int message, List<object>.Enumerator dataEnumerator)
		{
			ICMessageResponse response = GetMessageResponse(message);
			if (response.errorCode < 0)
			{
				LogErrorToConsole(response, message);
				return;
			}
			Dictionary<string, object> result = (Dictionary<string, object>)dataEnumerator.Current;
			RewardManager.QuestRewards rewards = new RewardManager.QuestRewards();
			rewards.ItemLooted.AddRange(RewardEntries(result["rewards"]));
			rewards.BaseRewardsCount = TFUtils.LoadInt(result, "base_count", 0);
			rewards.XP = TFUtils.LoadInt(result, "xp", 0);
			Dictionary<string, object> guaranteed = result.ContainsKey("guaranteed") ? (Dictionary<string, object>)result["guaranteed"] : null;
			if (guaranteed != null)
			{
				rewards.GuaranteedRewardEntry = new RewardEntry(TFUtils.LoadString(guaranteed, "item_id"), TFUtils.LoadInt(guaranteed, "amount", 1));
			}
			WPPlayerData player = PlayerInfoScript.Instance.SaveData.PlayerData;
			player.SetPlayerRankXP(player.RankXP + rewards.XP, WPAnalyticsTransaction.IGNORE);

			// The faction feud's loot boxes are set by MatchResultReceived, which also saves and so
			// ends the match state: read the mode first.
			bool factionFeud = PlayerInfoScript.Instance.StateData.IsFactionFeud;
			if (factionFeud)
			{
				PostMatchUtils.SetFFResult(TFUtils.LoadInt(result, "war_score", 0), TFUtils.LoadDict(result, "score_breakdown"));
			}
			PostMatchUtils.MatchResultReceived();
			if (factionFeud)
			{
				PostMatchUtils.SetFFResult(TFUtils.LoadInt(result, "war_score", 0), TFUtils.LoadDict(result, "score_breakdown"));
			}
			else
			{
				RewardManager.mQuestRewards = rewards;
			}
			PostMatchUtils.EndMatchResultReceived(lastPVPBattleReward);
		}

		/// <summary>
		/// A locked loot box of the last match opened (paid for; the new inventory follows): its
		/// "rewards", which the box then shows.
		/// </summary>
		[CommMessageHandler(8005)]
		protected void ProcessOpenLockedLootBox(int message, List<object>.Enumerator dataEnumerator)
		{
			ICMessageResponse response = GetMessageResponse(message);
			if (response.errorCode < 0)
			{
				LogErrorToConsole(response, message);
				return;
			}
			PostMatchUtils.resultRewards = RewardEntries(((Dictionary<string, object>)dataEnumerator.Current)["rewards"]).ToArray();
			PostMatchUtils.resultRewardsReceived = true;
		}

		// The server's reward records ("item_id" and "amount") as reward entries.
		static List<RewardEntry> RewardEntries(object records)
		{
			List<RewardEntry> rewards = new List<RewardEntry>();
			foreach (object o in (List<object>)records)
			{
				Dictionary<string, object> reward = (Dictionary<string, object>)o;
				rewards.Add(new RewardEntry(TFUtils.LoadString(reward, "item_id"), TFUtils.LoadInt(reward, "amount", 1)));
			}
			return rewards;
		}
	}
}
