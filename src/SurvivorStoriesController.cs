/*
 * Lists every active survivor-story league as a tile in a scrolling list, which the player can
 * sort and filter. Populate creates the tiles once per push, and Refresh re-sorts, filters and
 * repopulates them and updates the "playable / total" counter each time the screen regains focus.
 * SortMasterList orders the tiles by the chosen comparison, then rearranges the sibling order so
 * playable stories come first, then the divider, then locked stories. The sort type and direction
 * are static, so they carry over to later instances of the screen. After a refresh, a pending
 * "clear character" unlock scrolls to its tile and plays that tile's completion tween.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SurvivorStoriesController : UIScreen
{
	public new const string PREFAB_NAME = "frontEnd_survivorStories";

	public LORNETIATextMeshProUGUI val_StoriesCount;

	public Transform scrollContent;

	public ScrollRect scrollRect;

	public GameObject storyTilePrefab;

	public GameObject dividerPrefab;

	[Header("Show Completed Button")]
	public GameObject showCompletedButton;

	public GameObject showCompletedButton_Selected;

	[Header("DropDown")]
	[SerializeField]
	private DropDownControllerScript sortDropDown;

	[SerializeField]
	private GameObject sortArrow;

	private List<SurvivorStoriesTileScript> storyTiles = new List<SurvivorStoriesTileScript>();

	private bool mFilterCompleted;

	private GameObject goDivider;

	private RosterInventorySectionScript scriptDivider;

	/// <summary>
	/// Static, so the chosen sort survives the screen closing; Setup resets only the direction, not
	/// the type.
	/// </summary>
	private static SurvivorStoriesController.SortType mSortType;

	private static bool mReverseSort;

	[SerializeField]
	private float autoScrollDuration = 0.5f;

	[SerializeField]
	private iTween.EaseType autoScrollType = iTween.EaseType.easeInSine;

	public override void Setup()
	{
		mReverseSort = false;
		this.mFilterCompleted = false;
		this.UpdateTabButton();
	}

	private void Start()
	{
	}

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		Singleton<GlobalBGScreenFadeController>.Instance.SetODLBackground("UI/Backgrounds/BG_Battle");
		this.Populate();
		return base.PushRoutine(info);
	}

	public override void OnFocus()
	{
		Singleton<GlobalBGScreenFadeController>.Instance.SetODLBackground("UI/Backgrounds/BG_Battle");
		base.OnFocus();
		this.Refresh();
	}

	/// <summary>
	/// Sorts first and then repopulates every tile. With the filter on, a tile is hidden when its
	/// boss is defeated; a tile with no league progress keeps its current visibility. For example,
	/// 3 playable stories out of 7 tiles shows "3 / 7".
	/// </summary>
	public void Refresh()
	{
		this.SortMasterList();
		foreach (SurvivorStoriesTileScript tile in this.storyTiles)
		{
			GameObject tileObject = tile.gameObject;
			if (this.mFilterCompleted)
			{
				StarProgress progress = tile.cell.GetLeagueProgress(0, tile.cell.League.ID);
				if (progress != null)
				{
					tileObject.SetActive(!progress.BossDefeated);
				}
			}
			else
			{
				tileObject.SetActive(true);
			}
		}
		int playableCount = 0;
		foreach (SurvivorStoriesTileScript tile in this.storyTiles)
		{
			// Passing null keeps the cell assigned in Populate and only refreshes the tile's
			// display.
			tile.Populate(null);
			if (tile.cell.League.IsLeaguePlayable())
			{
				playableCount++;
			}
		}
		this.val_StoriesCount.text = playableCount.ToString() + " / " + this.storyTiles.Count.ToString();
		this.UpdateSortDirectionArrow();
		this.CheckCharacterClearSequence();
	}

	/// <summary>
	/// Creates tiles only for active leagues and adds them to storyTiles. The divider is created
	/// once and is reused on later calls.
	/// </summary>
	private void Populate()
	{
		this.PopulateDropdownMenu();
		List<CircuitTileCell> cells = LeagueDataManager.GetSurvivorStoriesProgression();
		foreach (CircuitTileCell cell in cells)
		{
			if (cell.League.Active)
			{
				GameObject tileObject = this.scrollContent.transform.InstantiateAsChild(this.storyTilePrefab);
				SurvivorStoriesTileScript tile = tileObject.GetComponent<SurvivorStoriesTileScript>();
				tile.cell = cell;
				this.storyTiles.Add(tile);
				if (this.mFilterCompleted && cell.Complete)
				{
					tileObject.SetActive(!cell.Complete);
				}
			}
		}
		if (this.goDivider == null && this.dividerPrefab != null)
		{
			this.goDivider = this.scrollContent.transform.InstantiateAsChild(this.dividerPrefab);
			this.scriptDivider = this.goDivider.GetComponent<RosterInventorySectionScript>();
			if (this.scriptDivider != null)
			{
				this.scriptDivider.titleText.text = LORNETIALocalization.Get("!!DIVIDER_DESC", "Recruit these characters to unlock their stories");
			}
		}
		this.Refresh();
	}

	private SurvivorStoriesTileScript GetTile(string id)
	{
		return null;
	}

	/// <summary>
	/// The dropdown is initialised only the first time; its items are rebuilt on every call. Items
	/// are defined in enum order, so each index equals a SortType value, which is the cast that
	/// OnClickSortType relies on. The current sort type is marked selected.
	/// </summary>
	private void PopulateDropdownMenu()
	{
		if (this.sortDropDown.dropDownDisplay == null)
		{
			this.sortDropDown.InitDropDown();
			this.sortDropDown.onClickReturnsIndex = true;
			this.sortDropDown.onSelectIndex = new Action<int>(this.OnClickSortType);
		}
		this.sortDropDown.ResetDropDownData();
		int index = 0;
		foreach (SurvivorStoriesController.SortType sortType in Enum.GetValues(typeof(SurvivorStoriesController.SortType)))
		{
			this.sortDropDown.DefineDropDownDataItem(index, sortType.ToString(), this.GetSortTypeName(sortType), string.Empty, mSortType == sortType, -1, false, false);
			index++;
		}
		this.sortDropDown.UpdateButtonDisplay();
	}

	/// <summary>
	/// Maps each sort type to a SortEntry only to borrow its display name; any unmatched value
	/// yields an empty string.
	/// </summary>
	private string GetSortTypeName(SurvivorStoriesController.SortType _type)
	{
		SortEntry sortEntry = null;
		switch (_type)
		{
		case SurvivorStoriesController.SortType.Name:
			sortEntry = new SortEntry(SortTypeEnum.Alphabetical, false);
			break;
		case SurvivorStoriesController.SortType.Stars:
			sortEntry = new SortEntry(SortTypeEnum.Stars, false);
			break;
		case SurvivorStoriesController.SortType.Difficulty:
			sortEntry = new SortEntry(SortTypeEnum.Difficulty, false);
			break;
		case SurvivorStoriesController.SortType.DateUnlocked:
			sortEntry = new SortEntry(SortTypeEnum.DateUnlocked, false);
			break;
		case SurvivorStoriesController.SortType.Newest:
			sortEntry = new SortEntry(SortTypeEnum.Newest, false);
			break;
		}
		if (sortEntry != null)
		{
			return sortEntry.GetName();
		}
		return string.Empty;
	}

	public void OnClickSortType(int _index)
	{
		mSortType = (SurvivorStoriesController.SortType)_index;
		this.UpdateSortDirectionArrow();
		this.SortMasterList();
	}

	public void OnClickFilterButton()
	{
		// Flips the filter, re-sorts through OnClickSortType, then refreshes so tile visibility
		// follows the new filter.
		this.mFilterCompleted = !this.mFilterCompleted;
		this.UpdateTabButton();
		this.OnClickSortType((int)mSortType);
		this.Refresh();
	}

	/// <summary>
	/// Sorting storyTiles alone does not move anything on screen, so the loop below assigns sibling
	/// indices in list order. For example, tiles [A playable, B locked, C playable] get A=0, C=1,
	/// divider=2, B=3. When nothing is locked, the divider is hidden.
	/// </summary>
	public void SortMasterList()
	{
		switch (mSortType)
		{
		case SurvivorStoriesController.SortType.Name:
			this.storyTiles.Sort(new Comparison<SurvivorStoriesTileScript>(this.NameSort));
			break;
		case SurvivorStoriesController.SortType.Stars:
			this.storyTiles.Sort(new Comparison<SurvivorStoriesTileScript>(this.StarSort));
			break;
		case SurvivorStoriesController.SortType.Difficulty:
			this.storyTiles.Sort(new Comparison<SurvivorStoriesTileScript>(this.DifficultySort));
			break;
		case SurvivorStoriesController.SortType.DateUnlocked:
			this.storyTiles.Sort(new Comparison<SurvivorStoriesTileScript>(this.UnlockedSort));
			break;
		case SurvivorStoriesController.SortType.Newest:
			this.storyTiles.Sort(new Comparison<SurvivorStoriesTileScript>(this.NewestSort));
			break;
		}
		int siblingIndex = 0;
		List<SurvivorStoriesTileScript> lockedTiles = new List<SurvivorStoriesTileScript>();
		for (int i = 0; i < this.storyTiles.Count; i++)
		{
			if (this.storyTiles[i].cell.League.IsLeaguePlayable())
			{
				this.storyTiles[i].transform.SetSiblingIndex(siblingIndex++);
			}
			else
			{
				lockedTiles.Add(this.storyTiles[i]);
			}
		}
		if (lockedTiles.Count > 0)
		{
			this.goDivider.SetActive(true);
			this.goDivider.transform.SetSiblingIndex(siblingIndex++);
			foreach (SurvivorStoriesTileScript tile in lockedTiles)
			{
				tile.transform.SetSiblingIndex(siblingIndex++);
			}
		}
		else
		{
			this.goDivider.SetActive(false);
		}
	}

	public void UpdateTabButton()
	{
		this.showCompletedButton_Selected.SetActive(this.mFilterCompleted);
	}

	private void UpdateSortDirectionArrow()
	{
		// The arrow's Y scale is flipped to -1 for the default direction and set to 1 when
		// reversed.
		if (mReverseSort)
		{
			this.sortArrow.transform.SetLocalScaleY(1f);
		}
		else
		{
			this.sortArrow.transform.SetLocalScaleY(-1f);
		}
	}

	/// <summary>
	/// Toggles the shared direction and re-sorts the list with the current sort type.
	/// </summary>
	public void OnClickSortReverseButton()
	{
		mReverseSort = !mReverseSort;
		this.UpdateSortDirectionArrow();
		this.OnClickSortType((int)mSortType);
	}

	/// <summary>
	/// Every comparison is multiplied by -1 unless the order is reversed, so the default order is
	/// descending. For example, 5 stars against 3 gives CompareTo = 1, times -1 = -1, so the 5-star
	/// tile comes first.
	/// </summary>
	private int StarSort(SurvivorStoriesTileScript a, SurvivorStoriesTileScript b)
	{
		int starsA = a.cell.Progress.CurrentStars;
		int starsB = b.cell.Progress.CurrentStars;
		return starsA.CompareTo(starsB) * (mReverseSort ? 1 : -1);
	}

	private int NameSort(SurvivorStoriesTileScript a, SurvivorStoriesTileScript b)
	{
		string nameA = LORNETIALocalization.Get(a.cell.League.Name);
		string nameB = LORNETIALocalization.Get(b.cell.League.Name);
		return nameA.CompareTo(nameB) * (mReverseSort ? 1 : -1);
	}

	private int DifficultySort(SurvivorStoriesTileScript a, SurvivorStoriesTileScript b)
	{
		int difficultyA = a.difficulty;
		int difficultyB = b.difficulty;
		return difficultyA.CompareTo(difficultyB) * (mReverseSort ? 1 : -1);
	}

	/// <summary>
	/// Unlocked tiles have their average league power multiplied by 100000, which puts them above
	/// locked ones in most cases. For example, unlocked power 50 becomes 5,000,000 and beats locked
	/// power 900.
	/// </summary>
	private int UnlockedSort(SurvivorStoriesTileScript a, SurvivorStoriesTileScript b)
	{
		int powerA = DataManagerCore<LeagueDataManager, LeagueData>.Instance.GetAvarageLeaguePower(0, a.cell.League);
		int powerB = DataManagerCore<LeagueDataManager, LeagueData>.Instance.GetAvarageLeaguePower(0, b.cell.League);
		powerA = a.unlocked ? powerA * 100000 : powerA;
		powerB = b.unlocked ? powerB * 100000 : powerB;
		return powerA.CompareTo(powerB) * (mReverseSort ? 1 : -1);
	}

	private int NewestSort(SurvivorStoriesTileScript a, SurvivorStoriesTileScript b)
	{
		int priorityA = a.cell.League.Priority;
		int priorityB = b.cell.League.Priority;
		return priorityA.CompareTo(priorityB) * (mReverseSort ? 1 : -1);
	}

	/// <summary>
	/// The unlock feature holds the ID of a league whose clear animation has not played yet. Only
	/// the first tile matching that ID gets the sequence.
	/// </summary>
	private void CheckCharacterClearSequence()
	{
		string leagueId = Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.GetUnlockFeature("clear_character_survivor_stories_tile");
		if (!string.IsNullOrEmpty(leagueId))
		{
			foreach (SurvivorStoriesTileScript tile in this.storyTiles)
			{
				if (tile.cell.League.ID == leagueId)
				{
					base.StartCoroutine(this.PlayClearCharacterSequence(tile));
					break;
				}
			}
		}
	}

	/// <summary>
	/// Scrolls the tile into view before the completion tween so the player sees it play.
	/// </summary>
	private IEnumerator PlayClearCharacterSequence(SurvivorStoriesTileScript tile)
	{
		yield return ScrollRectAutoScroll.AutoScrollToWorldPosition(this.scrollRect, tile.transform.position, this.autoScrollDuration, this.autoScrollType);
		tile.PlayCompleteTween();
	}

	public enum SortType
	{
		Name,
		Stars,
		Difficulty,
		DateUnlocked,
		Newest
	}
}
