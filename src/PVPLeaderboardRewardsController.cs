using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MisaFen;
using TMPro;

/// <summary>
/// The PVP rank rewards screen: for each rank range of the active tournament's leaderboard reward
/// table a tile "1: reward, reward" or "2-10: reward".
/// </summary>
public class PVPLeaderboardRewardsController : UIScreen
{
	public GameObject TilePrefab;
	public GameObject TileGrid;

	public override void Setup()
	{
	}

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		TileGrid.transform.DestroyAllChildren();
		PVPTournamentEntry tournament = Singleton<PVPHubController>.Instance.ActiveTournament;
		// A tournament without a reward table shows no tiles.
		if (tournament != null && tournament.LeaderboardReward != null)
		{
			foreach (PVPLeaderboardRewardData.Entry entry in tournament.LeaderboardReward.Entries)
			{
				List<string> rewards = new List<string>();
				foreach (string reward in entry.Rewards)
				{
					rewards.Add(new RewardEntry(reward.Trim(), tournament.LeaderboardReward, "PVPLeaderboardReward").DisplayName);
				}
				string ranks = entry.MinRank == entry.MaxRank ? entry.MinRank.ToString() : entry.MinRank + "-" + entry.MaxRank;
				GameObject tile = TileGrid.InstantiateAsChild(TilePrefab);
				tile.SetActive(true);
				tile.GetComponent<LORNETIATextMeshProUGUI>().text = ranks + ": " + string.Join(", ", rewards);
			}
		}
		return base.PushRoutine(info);
	}

	public void OnClickBack()
	{
		CloseScreen();
	}
}
