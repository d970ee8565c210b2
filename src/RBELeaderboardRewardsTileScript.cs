/*
 * Shows one leaderboard reward tier: a "Rank" title with the tier's range and a grid of reward
 * item tiles. When the player's presented rank falls in this tier, it also shows the "this is you"
 * marker and the highlight color.
 */
using UnityEngine;
using TMPro;
using MisaFen;

public class RBELeaderboardRewardsTileScript : MonoBehaviour 
{
	public LORNETIATextMeshProUGUI rankTitleText;
	public Transform 	rewardsGrid;
	public GameObject	rewardTilePrefab;
	public GameObject	thisIsYouObj;
	public Color 		highlightTextColor;
	public Color 		greenishTextColor;


	RBEEventData 		mEvent;
	RBELeaderboardEntry leaderboardEntry;
	RBESegmentEntry 	mSegmentEntry;
	bool				isCurrent = false;

	public void Populate(RBEEventData rbeEvent, RBELeaderboardEntry entry, RBESegmentEntry seg)
	{
		mEvent = rbeEvent;
		leaderboardEntry = entry;
		mSegmentEntry = seg;

		var playerRBE = Singleton<RBEManager>.Instance.GetPresentedRBEUser(mEvent.ID);

		int rank = playerRBE != null ? playerRBE.Rank : 0;

		if( playerRBE != null )
		{
			// The tier is matched by reference against the entry that the segment's leaderboard
			// reward picks for the player's rank.
			var currEntry = mSegmentEntry.LeaderboardReward.GetCurrentLeaderboardEntry(rank );
			isCurrent = currEntry == entry;
		}

		if( thisIsYouObj )
		{
			thisIsYouObj.SetActive(isCurrent);
		}

		//--- Populate the Rank Title
		if( rankTitleText != null )
		{
			rankTitleText.text = LORNETIALocalization.Get("!!RANK") + " " + leaderboardEntry.GetLeaderboardRankRangeString();
			rankTitleText.color = isCurrent ? highlightTextColor : greenishTextColor;
		}


		// Old item tiles are cleared first, so repopulating does not stack them. Each reward tile
		// is then scaled to 0.8.
		rewardsGrid.transform.DestroyAllChildren();
		foreach( var rr in leaderboardEntry.RewardEntries )
		{
			var rewards = ItemTileScript.CreateItemTile(rewardsGrid.transform);

			rewards.Populate( rr, ItemNumberOrientation.Below );
			rewards.gameObject.transform.localScale = new Vector3( 0.8f, 0.8f, 1);

		}
	}



}
