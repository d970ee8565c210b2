/*
 * Drives a single survivor-story tile. Populate works out whether the league is playable, finds
 * its next unstarred quest to get a recommended power, loads portraits for the required
 * characters, and decides whether to show a warning or a reward preview. Click handlers use that
 * state: an unlocked tile opens the league map, and a locked tile opens a find popup for the first
 * required character the player does not own. The tooltips read the recommended power and the
 * owned power the same way. The completion checkmark is held back while a clear animation is
 * pending for this league, and PlayCompleteTween reveals it.
 */
using System;
using System.Collections.Generic;
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SurvivorStoriesTileScript : MonoBehaviour
{
	public LORNETIATextMeshProUGUI val_StoryNameText;

	public LORNETIATextMeshProUGUI val_ProgressText;

	public GameObject unlockedGroupObj;

	public GameObject lockedGroupObj;

	public GameObject newGroupObj;

	public GameObject RewardPreview_AttachPoint;

	public GameObject warningButton;

	public GameObject checkmarkObj;

	public GameObject completeLabelObj;

	public UITweenController introTween;

	public UITweenController outroTween;

	public UITweenController unlockTween;

	public UITweenController completeTween;

	public Image[] Icons;

	[SerializeField]
	public GameObject previewToolTipPrefab;

	[SerializeField]
	private UIToolTipController.Config previewToolTipConfig;

	[SerializeField]
	public GameObject warningToolTipPrefab;

	[SerializeField]
	private UIToolTipController.Config warningToolTipConfig;

	private List<WrestlerItem> listCharacters = new List<WrestlerItem>();

	public CircuitTileCell cell;

	public bool unlocked { get; private set; }

	public int difficulty { get; private set; }

	/// <summary>
	/// difficulty and unlocked are reset first, so their values always come from the current cell.
	/// </summary>
	public void Populate(CircuitTileCell _cell = null)
	{
		this.difficulty = 0;
		this.unlocked = false;
		if (_cell != null)
		{
			this.cell = _cell;
		}
		QuestData nextQuest = null;
		// Picks the first quest whose star count is reported as -1. If there is none, nextQuest
		// stays null when the quest power is requested.
		for (int i = 0; i < this.cell.League.Quests.Count; i++)
		{
			int starCount = 0;
			Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.GetQuestStarCount(0, this.cell.League.Quests[i], out starCount);
			if (starCount == -1)
			{
				nextQuest = this.cell.League.Quests[i];
				break;
			}
		}
		this.difficulty = DataManagerCore<LeagueDataManager, LeagueData>.Instance.GetQuestPower(0, this.cell.League, nextQuest, true);
		this.unlocked = this.cell.League.IsLeaguePlayable() && this.cell.League.Active;
		this.unlockedGroupObj.SetActive(this.unlocked);
		this.lockedGroupObj.SetActive(!this.unlocked);
		bool isNew = this.cell.League.IsNewSurvivorStory();
		// The "new" badge needs all three conditions: never played, unlocked and flagged as a new
		// story.
		this.newGroupObj.SetActive(this.cell.Progress.NeverPlayed && this.unlocked && isNew);
		this.listCharacters = new List<WrestlerItem>();
		if (this.cell.League.LeagueRequirements != null)
		{
			// Each requirement group adds its lowest wrestler ID as one character; groups that
			// return no ID are skipped.
			foreach (string groupId in this.cell.League.LeagueRequirements)
			{
				string wrestlerId = WrestlerItem.GetLowestWrestlerIDOnSSGroup(groupId);
				if (!string.IsNullOrEmpty(wrestlerId))
				{
					this.listCharacters.Add(new WrestlerItem(wrestlerId, 0));
				}
			}
		}
		// Portraits fill only as many icons as both the icon array and the character list allow.
		for (int j = 0; j < this.Icons.Length && j < this.listCharacters.Count; j++)
		{
			LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage(this.listCharacters[j].PortraitTextureODL, this.Icons[j], null, null, false, true, null, 0.25f, true);
		}
		this.val_StoryNameText.text = LORNETIALocalization.Get(this.cell.League.Name);
		this.val_ProgressText.text = string.Format("{0} / {1}", this.cell.Progress.CurrentStars.ToString(), this.cell.Progress.TotalStars.ToString());
		bool leagueComplete = Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.IsLeagueComplete(0, this.cell.League);
		int ownedPower = this.GetOwnedRequiredCharactersTotalPower();
		this.warningButton.SetActive(false);
		// A locked tile always previews the reward. An unlocked, unfinished tile shows a warning
		// instead when owned power is below difficulty; for example, 800 against 1000 shows the
		// warning and no reward. An unlocked, complete tile shows neither.
		bool showReward = !this.unlocked;
		if (this.unlocked && !leagueComplete)
		{
			this.warningButton.SetActive(ownedPower < this.difficulty);
			showReward = ownedPower >= this.difficulty;
		}
		if (showReward)
		{
			this.RewardPreview_AttachPoint.gameObject.SetActive(true);
			ItemTileScript itemTile = ItemTileScript.CreateItemTile(this.RewardPreview_AttachPoint.transform);
			// The previewed reward is the guaranteed drop of the league's last quest.
			itemTile.Populate(this.cell.League.Quests[this.cell.League.Quests.Count - 1].GuaranteedDrop.ItemRewarded, ItemNumberOrientation.Below, 0, null, -1);
		}
		else
		{
			this.RewardPreview_AttachPoint.gameObject.SetActive(false);
		}
		this.UpdateCompleteState();
	}

	public void OnClickTile()
	{
		if (this.unlocked)
		{
			ModeSelectPVEController.ProceedToCylinderMap(this.cell.League, MenuType.PVECylinderMap, 0, true);
		}
		else
		{
			// Opens the find popup for the first required character the player does not own; if
			// all are owned, the click does nothing.
			foreach (WrestlerItem character in this.listCharacters)
			{
				if (Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestler(character.Form.ID) == null)
				{
					FindItemController.OpenFindPopup(character.Form.ShardType.ID, false, 1);
					return;
				}
			}
		}
	}

	public void OnClickRewardPreview()
	{
		if (!this.RewardPreview_AttachPoint.gameObject.activeInHierarchy)
		{
			return;
		}
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		info.Add("WeaponData", this.cell.League.Quests[this.cell.League.Quests.Count - 1].GuaranteedDrop.ItemRewarded.Weapon);
		Singleton<UIToolTipController>.Instance.Show(this.RewardPreview_AttachPoint, this.previewToolTipConfig, this.previewToolTipPrefab, info, -1f, null);
	}

	public void OnClickWarning()
	{
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		info.Add("message", "!!WEAK_WARNING");
		string names = string.Empty;
		int ownedPower = this.GetOwnedRequiredCharactersTotalPower();
		// Joins the names with commas and an ampersand before the last one: three names become "A,
		// B & C", two become "A & B", and one is left alone.
		for (int i = 0; i < this.listCharacters.Count; i++)
		{
			names += this.listCharacters[i].Form.Name;
			if (i == this.listCharacters.Count - 2)
			{
				names += " & ";
			}
			else if (i < this.listCharacters.Count - 1)
			{
				names += ", ";
			}
		}
		info.Add("currName", names);
		info.Add("currPower", ownedPower);
		info.Add("recommendedPower", this.difficulty);
		Singleton<UIToolTipController>.Instance.Show(this.warningButton, this.warningToolTipConfig, this.warningToolTipPrefab, info, -1f, null);
	}

	/// <summary>
	/// Adds the Talent of the player's owned wrestler for each required group; groups the player
	/// does not own count as 0.
	/// </summary>
	private int GetOwnedRequiredCharactersTotalPower()
	{
		int totalPower = 0;
		foreach (WrestlerItem character in this.listCharacters)
		{
			WrestlerItem owned = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestlerBySSGroupID(character.Form.GroupID);
			if (owned != null)
			{
				totalPower += owned.Talent;
			}
		}
		return totalPower;
	}

	/// <summary>
	/// Only ever turns the complete markers on. They stay hidden while this league is the pending
	/// clear animation, so the animation can reveal them.
	/// </summary>
	public void UpdateCompleteState()
	{
		bool leagueComplete = Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.IsLeagueComplete(0, this.cell.League);
		if (leagueComplete)
		{
			string pendingLeagueId = Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.GetUnlockFeature("clear_character_survivor_stories_tile");
			if (pendingLeagueId != this.cell.League.ID)
			{
				this.checkmarkObj.SetActive(true);
				this.completeLabelObj.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Removing the pending feature first means UpdateCompleteState, which runs when the tween
	/// ends, now shows the markers, and the sequence will not replay.
	/// </summary>
	public void PlayCompleteTween()
	{
		Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.RemoveUnlockFeature("clear_character_survivor_stories_tile", this.cell.League.ID);
		if (this.completeTween != null)
		{
			this.completeTween.PlayWithCallback(new EventDelegate.Callback(this.UpdateCompleteState), true);
		}
	}
}
