using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MisaFen;

/// <summary>
/// Details screen of one RBE event ("event" in the screen info): its name as the title, its
/// description, banner, and the player's score and rank in it; its milestone panel (the milestone to
/// claim, else the next one, and the claim button) and its leaderboard panel (the ranked players and
/// the rank rewards).
/// </summary>
public class RBEEventDetailsController : PopupContentScreen
{
	public const string prefabName = "frontEnd_rbe_event_details";

	public Image bannerImage;					// The event's hub banner, else its icon
	public LORNETIATextMeshProUGUI descriptionText;
	public LORNETIATextMeshProUGUI scoreText;	// Player's current score
	public LORNETIATextMeshProUGUI rankText;	// Player's current rank
	public GameObject milestonePanel;
	public LORNETIATextMeshProUGUI milestoneText;	// The milestone to claim, else the next one to reach, with its rewards
	public GameObject claimButton;				// Shown while a reached milestone waits to be claimed
	public GameObject leaderboardPanel;
	public Transform leaderboardGrid;			// A tile a ranked player
	public GameObject leaderboardTilePrefab;
	public Transform leaderboardRewardsGrid;	// A tile a rank range with its rewards
	public GameObject leaderboardRewardsTilePrefab;

	RBEEventData mEvent = null;
	RBEPanelMode mPanelMode = RBEPanelMode.Milestone;

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		if (info != null)
		{
			mEvent = info.TryGet<RBEEventData>("event");
		}
		Populate();
		return base.PushRoutine(info);
	}

	//=========================================================================
	/// <summary>
	/// Shows the event; a player with no progress in it gets a dash and the unranked text.
	/// </summary>
	public void Populate()
	{
		if (mEvent == null)
		{
			return;
		}
		SetTitle(mEvent.EventName);
		if (descriptionText != null)
		{
			descriptionText.text = LORNETIALocalization.Get(mEvent.Description);
		}
		RBEUser playerRbe = Singleton<RBEManager>.Instance.GetRBEUser(mEvent.ID);
		if (scoreText != null)
		{
			scoreText.text = playerRbe == null ? "-" : playerRbe.Score.ToString();
		}
		if (rankText != null)
		{
			rankText.text = playerRbe == null || playerRbe.Rank <= 0 ? LORNETIALocalization.Get("!!PVP_UNRANKED") : LORNETIALocalization.Get("!!RANK") + " " + playerRbe.Rank.ToString();
		}
		if (bannerImage != null)
		{
			string texture = string.IsNullOrEmpty(mEvent.EventHubBannerTexture) ? mEvent.EventIcon : mEvent.EventHubBannerTexture;
			LORNETIAResourceManager.Instance.LoadOnDemandLooseTextureToImage(texture, bannerImage);
		}
		RBESegmentEntry segment = mEvent.SegmentData == null ? null : mEvent.SegmentData.SegmentEntries.Find(m => playerRbe != null && m.SegmentID == playerRbe.Segment);
		if (segment == null && mEvent.SegmentData != null && mEvent.SegmentData.SegmentEntries.Count > 0)
		{
			segment = mEvent.SegmentData.SegmentEntries[0];
		}
		RBEMilestoneEntry milestone = playerRbe == null ? null : playerRbe.GetNextClaimable();
		if (milestone == null && segment != null && segment.MilestoneReward != null)
		{
			milestone = segment.MilestoneReward.GetNextMilestoneEntry(playerRbe == null ? 0 : playerRbe.Score);
		}
		if (milestoneText != null)
		{
			milestoneText.text = milestone == null ? string.Empty : milestone.MilestonePoint + ": " + string.Join(", ", milestone.RewardEntries.ConvertAll(r => r.GetItemName() + " x" + r.Amount).ToArray());
		}
		if (claimButton != null)
		{
			claimButton.SetActive(playerRbe != null && playerRbe.ClaimableMilestones.Count > 0);
		}
		if (milestonePanel != null)
		{
			milestonePanel.SetActive(mPanelMode == RBEPanelMode.Milestone);
		}
		if (leaderboardPanel != null)
		{
			leaderboardPanel.SetActive(mPanelMode == RBEPanelMode.Leaderboard);
		}
		if (mPanelMode == RBEPanelMode.Leaderboard && leaderboardRewardsGrid != null && segment != null && segment.LeaderboardReward != null)
		{
			leaderboardRewardsGrid.DestroyAllChildren();
			foreach (RBELeaderboardEntry entry in segment.LeaderboardReward.LeaderboardEntries)
			{
				leaderboardRewardsGrid.InstantiateAsChild(leaderboardRewardsTilePrefab).GetComponent<RBELeaderboardRewardsTileScript>().Populate(mEvent, entry, segment);
			}
		}
	}

	/// <summary>
	/// Claims the reached milestones; the refreshed progress shows again once the server has answered.
	/// </summary>
	public void OnClickClaim()
	{
		RBEUser playerRbe = mEvent == null ? null : Singleton<RBEManager>.Instance.GetRBEUser(mEvent.ID);
		if (playerRbe != null)
		{
			playerRbe.OnClickClaim((success, dict) => Populate());
		}
	}

	public void OnClickMilestoneTab()
	{
		mPanelMode = RBEPanelMode.Milestone;
		Populate();
	}

	/// <summary>
	/// Fetches the event's leaderboard and shows its players, the player's own tile highlighted.
	/// </summary>
	public void OnClickLeaderboardTab()
	{
		mPanelMode = RBEPanelMode.Leaderboard;
		Populate();
		var op = Multiplayer.Multiplayer.GetRulesBasedEventLeaderboard(Singleton<SessionManager>.Instance.theSession, mEvent.ID, OnGetLeaderboard);
		Singleton<ICMultiplayer>.Instance.BlockTillMessage(3404, null, op);
		op.Execute();
	}

	void OnGetLeaderboard(bool success, System.Collections.Generic.Dictionary<string, object> dict)
	{
		if (!success)
		{
			return;
		}
		Singleton<RBEManager>.Instance.ParseRBELeaderboards(dict);
		leaderboardGrid.DestroyAllChildren();
		foreach (RBEEntry entry in Singleton<RBEManager>.Instance.lastRBELeaderboard.LeaderboardEntries)
		{
			leaderboardGrid.InstantiateAsChild(leaderboardTilePrefab).GetComponent<RBELeaderboardTileScript>().Populate(mEvent, entry, entry.UserId == Singleton<SessionManager>.Instance.PlayerID);
		}
	}
}
