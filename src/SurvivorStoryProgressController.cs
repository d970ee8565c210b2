/*
 * Shows the star progress of a single survivor-story league and a preview of its final reward. The
 * league comes either from the push info under "leagueData" or from Init. Populate builds a
 * temporary tile cell so the main menu can fill in its star progress, then shows the last quest's
 * guaranteed drop. The completed state is held back while a "reward collected" animation is
 * pending for this league; PlayRewardCollectedTween clears that pending flag and reveals the state
 * when the tween ends.
 */
using System;
using System.Collections;
using MisaFen;
using TMPro;
using UnityEngine;

public class SurvivorStoryProgressController : UIScreen
{
	public new const string prefabName = "frontEnd_survivor_story_progress";

	public const string infoLeagueData = "leagueData";

	[SerializeField]
	public GameObject RewardPreview_AttachPoint;

	[SerializeField]
	public GameObject previewToolTipPrefab;

	[SerializeField]
	private GameObject checkmarkObj;

	[SerializeField]
	private UIToolTipController.Config previewToolTipConfig;

	[SerializeField]
	public LORNETIATextMeshProUGUI val_ProgressText;

	[SerializeField]
	public GameObject completeRoot;

	[SerializeField]
	private UITweenController rewardCollectedTween;

	private LeagueData leagueData;

	public override void Setup()
	{
	}

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		this.leagueData = info.TryGet<LeagueData>(infoLeagueData);
		this.Populate();
		return base.PushRoutine(info);
	}

	public override IEnumerator PopRoutine()
	{
		return base.PopRoutine();
	}

	public override void OnFocus()
	{
	}

	public override void OnLostFocus()
	{
	}

	public void Init(LeagueData league)
	{
		this.leagueData = league;
		this.Populate();
		this.IntroTween.Play();
	}

	/// <summary>
	/// The cell exists only so GetStarProgress can fill in its Progress; it is never attached to a
	/// tile.
	/// </summary>
	public void Populate()
	{
		CircuitTileCell cell = new CircuitTileCell();
		cell.League = this.leagueData;
		cell.DataPopulateCallback = null;
		Singleton<MainMenuController>.Instance.GetStarProgress(cell, false);
		this.val_ProgressText.text = string.Format("{0} / {1}", cell.Progress.CurrentStars.ToString(), cell.Progress.TotalStars.ToString());
		ItemTileScript itemTile = ItemTileScript.CreateItemTile(this.RewardPreview_AttachPoint.transform);
		itemTile.Populate(this.leagueData.Quests[this.leagueData.Quests.Count - 1].GuaranteedDrop.ItemRewarded, ItemNumberOrientation.Below, 0, null, -1);
		this.UpdateWeaponPreviewState();
	}

	public void OnClickRewardPreview()
	{
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		info.Add("WeaponData", this.leagueData.Quests[this.leagueData.Quests.Count - 1].GuaranteedDrop.ItemRewarded.Weapon);
		Singleton<UIToolTipController>.Instance.Show(this.RewardPreview_AttachPoint, this.previewToolTipConfig, this.previewToolTipPrefab, info, -1f, null);
	}

	/// <summary>
	/// Only ever turns completeRoot on, and skips it while this league's reward-collected animation
	/// is still pending.
	/// </summary>
	public void UpdateWeaponPreviewState()
	{
		bool leagueComplete = Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.IsLeagueComplete(0, this.leagueData);
		if (leagueComplete)
		{
			string pendingLeagueId = Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.GetUnlockFeature("clear_character_reward_collected");
			if (pendingLeagueId != this.leagueData.ID)
			{
				this.completeRoot.SetActive(true);
			}
		}
	}

	/// <summary>
	/// The pending flag is removed before the tween, so the callback at the end of the tween shows
	/// the completed state.
	/// </summary>
	public void PlayRewardCollectedTween()
	{
		Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.RemoveUnlockFeature("clear_character_reward_collected", this.leagueData.ID);
		if (this.rewardCollectedTween != null)
		{
			this.rewardCollectedTween.PlayWithCallback(new EventDelegate.Callback(this.UpdateWeaponPreviewState), true);
		}
	}
}
