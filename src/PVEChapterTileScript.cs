/*
 * Drives one chapter tile inside an expandable event tile. Populate sets the chapter name, the
 * recommended power of its "Q1" quest, the star count, and the locked or unlocked groups, based on
 * progression at the player's book difficulty. Passing the chapter's own ID as unlockingID keeps
 * it shown as locked so that an unlock tween can reveal it. A click enters the cylinder map only
 * while the locked group is hidden. The tween helpers call the callback straight away when no
 * tween is assigned, so callers that chain on them still continue.
 */
using System.Collections.Generic;
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PVEChapterTileScript : MonoBehaviour
{
	public LeagueData league { get; private set; }

	public float Height
	{
		get
		{
			// The parent event tile adds these heights to find its expanded height.
			return base.GetComponent<LayoutElement>().minHeight;
		}
	}

	public void OnClickTile()
	{
		this.EnterMapIfUnlocked();
	}

	public bool EnterMapIfUnlocked()
	{
		// The lock state is read from the group that Populate toggled, not queried again from save
		// data.
		if (this.lockedGroupObj.activeSelf)
		{
			return false;
		}
		int bookDifficulty = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.GetBookDifficulty(this.league.BookID);
		ModeSelectPVEController.ProceedToCylinderMap(this.league, MenuType.PVECylinderMap, bookDifficulty, false);
		return true;
	}

	public void FireUnlockVFX()
	{
		Singleton<ParticleCanvasController>.Instance.SpawnVFX(this.unlockVFXPrefab, this.unlockVFXTarget);
	}

	/// <summary>
	/// With no tween assigned, the callback runs at once so sequences waiting on it are not
	/// stalled.
	/// </summary>
	public void PlayUnlockTween(EventDelegate.Callback onFinished = null)
	{
		if (this.unlockTween != null)
		{
			if (onFinished != null)
			{
				this.unlockTween.PlayWithCallback(onFinished, true);
			}
			else
			{
				this.unlockTween.Play();
			}
		}
		else if (onFinished != null)
		{
			onFinished();
		}
	}

	public void PlayUnlockHardTween(EventDelegate.Callback onFinished = null)
	{
		if (this.unlockHardTween != null)
		{
			if (onFinished != null)
			{
				this.unlockHardTween.PlayWithCallback(onFinished, true);
			}
			else
			{
				this.unlockHardTween.Play();
			}
		}
		else if (onFinished != null)
		{
			onFinished();
		}
	}

	public void Populate(LeagueData league, StarProgress progress, string unlockingID = "")
	{
		this.league = league;
		this.chapterNameText2.text = (this.chapterNameText.text = LORNETIALocalization.Get(league.Name));
		int bookDifficulty = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.GetBookDifficulty(league);
		MapNodeTemplateData data = DataManagerCore<MapNodeTemplateDataManager, MapNodeTemplateData>.Instance.GetData(league.ID, true);
		MapNodeClass mapNodeClass;
		// Power text is set only when the map template has a "Q1" node. Otherwise it keeps
		// whatever it showed before.
		if (data.MapNodesAssignDict.TryGetValue("Q1", out mapNodeClass))
		{
			QuestData dataWithDifficulty = DataManagerCore<QuestDataManager, QuestData>.Instance.GetDataWithDifficulty(mapNodeClass.qid, bookDifficulty);
			this.recPowerText.text = dataWithDifficulty.GetRecommendedTalentScore(true).ToString();
		}
		this.progressText.text = string.Format("{0} / {1}", progress.CurrentStars, progress.TotalStars);
		PlayerSaveData saveData = Singleton<PlayerInfoScript>.Instance.SaveData;
		bool flag = saveData.PVEProgressionData.IsLeagueUnlocked(bookDifficulty, league);
		// flag is the real unlock state. active can be forced false for the chapter being
		// unlocked, so it starts locked and its unlock animation plays from there.
		bool active = flag;
		if (league.ID == unlockingID)
		{
			active = false;
		}
		this.unlockedGroupObj.SetActive(active);
		this.lockedGroupObj.SetActive(!active);
		// The lock group is reset only for chapters that are truly locked and not being unlocked
		// right now.
		if (!flag && league.ID != unlockingID)
		{
			this.resetLockGroupTween.Play();
		}
		// The locked-reason text is filled in every case, even when the chapter is unlocked.
		if (bookDifficulty > 0)
		{
			// A lookup that returns its own key is treated as having no localized text, so the
			// generic message is used.
			if (LORNETIALocalization.Get("!!PVE_CHAPTER_LOCKED_HARD") == "!!PVE_CHAPTER_LOCKED_HARD")
			{
				this.lockedReasonText.text = LORNETIALocalization.Get("!!QUEST_DIFFICULTY_LOCKED");
				return;
			}
			this.lockedReasonText.text = LORNETIALocalization.Get("!!PVE_CHAPTER_LOCKED_HARD");
			return;
		}
		else if (LORNETIALocalization.Get("!!PVE_CHAPTER_LOCKED_NORMAL") == "!!PVE_CHAPTER_LOCKED_NORMAL")
		{
			this.lockedReasonText.text = LORNETIALocalization.Get("!!LEAGUE_LOCKED");
			return;
		}
		else
		{
			List<LeagueData> database = DataManagerCore<LeagueDataManager, LeagueData>.Instance.GetDatabase();
			string newValue = LORNETIALocalization.Get("!!BUTTON_PREVIOUS");
			// Finds the league that owns a quest whose UnlockLeagueID is this chapter. The last
			// match wins, and with no match the "previous" button label is used. The name then
			// fills "<val1>".
			for (int i = 0; i < database.Count; i++)
			{
				List<QuestData> quests = database[i].Quests;
				for (int j = 0; j < quests.Count; j++)
				{
					if (quests[j].UnlockLeagueID == league.ID)
					{
						newValue = LORNETIALocalization.Get(database[i].Name);
					}
				}
			}
			this.lockedReasonText.text = LORNETIALocalization.Get("!!PVE_CHAPTER_LOCKED_NORMAL").Replace("<val1>", newValue);
			return;
		}
	}

	[Header("PVE Chapter Tile")]
	public LORNETIATextMeshProUGUI chapterNameText;

	public LORNETIATextMeshProUGUI chapterNameText2;

	public LORNETIATextMeshProUGUI recPowerText;

	public LORNETIATextMeshProUGUI progressText;

	public LORNETIATextMeshProUGUI lockedReasonText;

	public GameObject progressGroupObj;

	public GameObject unlockedGroupObj;

	public GameObject lockedGroupObj;

	public GameObject unlockVFXPrefab;

	public Transform unlockVFXTarget;

	public Image BGImage;

	public UITweenController introTween;

	public UITweenController outroTween;

	public UITweenController unlockTween;

	public UITweenController unlockHardTween;

	public UITweenController resetLockGroupTween;
}
