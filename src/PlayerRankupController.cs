using System.Collections;
using System.Collections.Generic;
using MisaFen;
using TMPro;

/// <summary>
/// The popup of a new player rank: the rank reached, the rewards it gave and the screens it
/// opened. Closing it marks the rank's notice as taken.
/// </summary>
public class PlayerRankupController : PopupContentScreen
{
	public const string PREFAB_NAME = "frontEnd_rankup_popup";
	const string infoLevel = "level";
	const string infoNoticeID = "notice_id";

	public LORNETIATextMeshProUGUI RankText;
	public LORNETIATextMeshProUGUI RewardsText;
	public LORNETIATextMeshProUGUI UnlocksText;

	int mLevel;
	string mNoticeID;

	/// <summary>
	/// Opens the popup of the rank; noticeID names the rank's notice, null when none.
	/// </summary>
	public static void Show(int level, string noticeID)
	{
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		info.Add(infoLevel, level);
		info.Add(infoNoticeID, noticeID);
		UIManager.Instance.QueuePush(PREFAB_NAME, info);
	}

	public static void Close()
	{
		PlayerRankupController screen = UIManager.Instance.TryGetScreen<PlayerRankupController>();
		if (screen != null)
		{
			screen.CloseScreen();
		}
	}

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		mLevel = info.TryGet<int>(infoLevel);
		mNoticeID = info.TryGet<string>(infoNoticeID);
		SetTitle("!!RANK_UP");
		if (RankText != null)
		{
			RankText.text = LORNETIALocalization.Get("!!RANK") + " " + mLevel;
		}
		PlayerRankRewardsData data = PlayerRankRewardsDataManager.Instance.GetRewardData(mLevel);
		List<string> rewards = new List<string>();
		List<string> unlocks = new List<string>();
		if (data != null)
		{
			foreach (RewardEntry reward in data.Rewards)
			{
				rewards.Add(reward.DisplayName);
			}
			foreach (MenuType menu in data.Unlock)
			{
				unlocks.Add(LORNETIALocalization.Get("!!MENU_" + menu.ToString().ToUpperInvariant()));
			}
		}
		if (RewardsText != null)
		{
			RewardsText.text = string.Join("\n", rewards.ToArray());
		}
		if (UnlocksText != null)
		{
			UnlocksText.text = string.Join("\n", unlocks.ToArray());
		}
		return base.PushRoutine(info);
	}

	/// <summary>
	/// The rewards were added to the inventory when the rank was reached; closing takes the
	/// rank's notice out of the player's data.
	/// </summary>
	public override void CloseScreen()
	{
		if (!string.IsNullOrEmpty(mNoticeID))
		{
			GameNoticeNode notice = PlayerInfoScript.Instance.SaveData.PlayerData.Notices.Find(n => n is RankupRewardNoticeNode && n.ID == mNoticeID);
			if (notice != null)
			{
				notice.GiveReward();
			}
			mNoticeID = null;
		}
		base.CloseScreen();
	}
}
