using TMPro;
using UnityEngine;

/// <summary>
/// One player of the PVP leaderboard: rank, name and rank points.
/// </summary>
public class PVPLeaderboardTileScript : MonoBehaviour
{
	public LORNETIATextMeshProUGUI RankText;
	public LORNETIATextMeshProUGUI PlayerName;
	public LORNETIATextMeshProUGUI Score;

	public void Populate(int rank, string playerName, int rankPoint)
	{
		RankText.text = rank.ToString();
		PlayerName.text = playerName;
		Score.text = rankPoint.ToString();
	}
}
