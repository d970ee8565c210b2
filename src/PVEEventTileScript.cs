/*
 * An expandable event or book tile in the PVE mode list. Populate stores the CircuitTileCell, sets
 * the texts, background and timer, and rebuilds one chapter tile for each active league in the
 * book. RefreshDifficulty then applies the player's saved book difficulty to the hard-mode
 * visuals, the talent range and the star totals. Expanding and collapsing are built as Command
 * sequences held in activeTween, and a new one cannot start while it is set. Height is animated by
 * iTween writing mainLayoutElement.minHeight while a coroutine waits for the completion flag. For
 * event leagues, Update counts down the time left, then marks the tile ended and collapses it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Commands;
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PVEEventTileScript : ModeSelectPVETile
{
	public CircuitTileCell tileData { get; private set; }

	public bool IsExpanded { get; private set; }

	/// <summary>
	/// Set from SetExpandCollapse until OnTweenComplete or StopTween clears activeTween.
	/// </summary>
	public bool IsTweening
	{
		get
		{
			return this.activeTween != null;
		}
	}

	private void Awake()
	{
		// Records the collapsed height from the layout element, so ClearChapters and collapsing
		// return to it.
		this.minHeight = this.mainLayoutElement.minHeight;
	}

	private void Start()
	{
		// Cached for Cull. Until Start runs, setting Cull only stores the flag.
		this.hideBGArtGroupGraphic = this.hideBGArtGroup.GetComponent<Graphic>();
		this.bgArtGroupRenderers = this.hideBGArtGroup.GetComponentsInChildren<CanvasRenderer>();
	}

	private void OnDisable()
	{
		// Stops a running expand or collapse and drops its handler, so the tile is not stuck
		// tweening when it is enabled again.
		this.StopTween();
	}

	private void Update()
	{
		// timerGroup is shown only for event-quest-line leagues, so only they count down.
		if (this.timerGroup.activeSelf)
		{
			// Once ended, the tile stays ended until Populate clears the flag.
			if (this.mIsEnded)
			{
				return;
			}
			uint timeLeft = this.tileData.League.GetTimeLeft();
			if (timeLeft > 0U)
			{
				this.timerText.text = PlayerInfoScript.BuildSeasonDaysString((int)timeLeft);
				return;
			}
			this.mIsEnded = true;
			this.timerText.text = LORNETIALocalization.Get("!!ENDED");
			// Collapses an open tile. The call does nothing if the tile is already collapsed or
			// mid-tween.
			this.SetExpandCollapse(false);
		}
	}

	public bool Cull
	{
		get
		{
			return this._cull;
		}
		// Applies cull to every cached background renderer. When un-culling, it marks the graphics
		// dirty so they rebuild.
		set
		{
			this._cull = value;
			if (this.bgArtGroupRenderers != null)
			{
				foreach (CanvasRenderer canvasRenderer in this.bgArtGroupRenderers)
				{
					if (canvasRenderer != null)
					{
						canvasRenderer.cull = value;
					}
				}
				if (!this._cull)
				{
					this.hideBGArtGroupGraphic.SetAllDirty();
					this.BGImage.SetAllDirty();
				}
			}
		}
	}

	public void OnClickTile()
	{
		// A locked or ended tile ignores clicks.
		if (this.lockedGroup.activeSelf)
		{
			return;
		}
		if (this.mIsEnded)
		{
			return;
		}
		// A league without chapter tiles opens its map directly. Otherwise the click toggles
		// expansion. OnClicked runs in both cases.
		if (this.chapters.Count == 0)
		{
			ModeSelectPVEController.ProceedToCylinderMap(this.tileData.League, MenuType.PVECylinderMap, Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.GetBookDifficulty(this.tileData.League), false);
		}
		else
		{
			this.SetExpandCollapse(!this.IsExpanded);
		}
		this.OnClicked();
	}

	public void OnClickDifficultyToggle()
	{
		WPPlayerData playerData = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData;
		// Toggles 0 and 1: a current value of 0 becomes 1, and any other value becomes 0. If
		// ProgressInfo has no "1", it stays at 0. The choice is saved before the tile and chapters
		// redraw.
		int num = playerData.GetBookDifficulty(this.tileData.League.BookID) == 0 ? 1 : 0;
		string key = num.ToString();
		if (!this.tileData.ProgressInfo.ContainsKey(key))
		{
			num = 0;
		}
		playerData.SetBookDifficulty(this.tileData.League.BookID, num);
		Singleton<PlayerInfoScript>.Instance.SaveWP();
		this.RefreshDifficulty();
		this.UpdateChapters(string.Empty);
	}

	public void RefreshDifficulty()
	{
		int bookDifficulty = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.GetBookDifficulty(this.tileData.League.BookID);
		// Only difficulties 0 and 1 drive a button tween. Other values leave the button as it is.
		switch (bookDifficulty)
		{
		case 0:
			this.HardModeButtonResetTween.Play();
			break;
		case 1:
			this.HardModeButtonSelectTween.Play();
			break;
		}
		this.hardModeBadge.SetActive(bookDifficulty > 0);
		// Talent arrays are indexed by difficulty. Example: arrays of length 1 at difficulty 1
		// show "0".
		this.minPowerText.text = ((this.tileData.info.talentMin.Length <= bookDifficulty) ? "0" : this.tileData.info.talentMin[bookDifficulty].ToString());
		this.maxPowerText.text = ((this.tileData.info.talentMax.Length <= bookDifficulty) ? "0" : this.tileData.info.talentMax[bookDifficulty].ToString());
		this.UpdateTotalProgressInfo(bookDifficulty);
		if (this.hardModeButton != null)
		{
			bool activeSelf = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.IsFeatureUnlocked(MenuType.PVEHardMode);
			// The hard-mode button needs both the feature unlocked and a league that defines
			// difficulty 1.
			this.hardModeButton.SetActive(activeSelf && this.tileData.League.HasDifficulty(1));
		}
	}

	public void SetExpandCollapse(bool toExpand)
	{
		// Ignored while locked, while a tween runs, or when already in the requested state.
		if (this.lockedGroup.activeSelf)
		{
			return;
		}
		if (this.IsTweening)
		{
			return;
		}
		if (toExpand == this.IsExpanded)
		{
			return;
		}
		// Picks the intro when collapsed and the outro when expanded.
		this.activeTween = ((!this.IsExpanded) ? this.BuildChapterIntroTweens() : this.BuildChapterOutroTweens());
		// The handler clears activeTween when the sequence finishes, which allows the next toggle.
		this.activeTween.onComplete += this.OnTweenComplete;
		this.activeTween.Start();
		Singleton<LORNETIASoundPlayer>.Instance.PlayOneShot(this.ExpandSound, false);
	}

	private void ClearChapters()
	{
		// Destroys every chapter object and resets height, spacer, expansion and tween state.
		// Populate calls it before rebuilding.
		using (List<PVEChapterTileScript>.Enumerator enumerator = this.chapters.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				PVEChapterTileScript pvechapterTileScript = enumerator.Current;
				UnityEngine.Object.Destroy(pvechapterTileScript.gameObject);
			}
		}
		this.chapters.Clear();
		this.mainLayoutElement.minHeight = this.minHeight;
		this.chapterTileSpacerObj.SetActive(false);
		this.IsExpanded = false;
		this.StopTween();
	}

	private void UpdateTotalProgressInfo(int _diffculty)
	{
		string key = _diffculty.ToString();
		// A difficulty with no progress entry falls back to "0" and writes difficulty 0 back into
		// the player data.
		if (!this.tileData.ProgressInfo.ContainsKey(key))
		{
			key = "0";
			Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.SetBookDifficulty(this.tileData.League.BookID, 0);
		}
		CircuitProgressInfo circuitProgressInfo = this.tileData.ProgressInfo[key];
		this.progressText.text = string.Format("{0} / {1}", circuitProgressInfo.BookCurrentStars, circuitProgressInfo.BookTotalStars);
	}

	public void Populate(CircuitTileCell tileData)
	{
		this.tileData = tileData;
		int bookDifficulty = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.GetBookDifficulty(tileData.League.BookID);
		if (tileData.League.IsBook)
		{
			this.eventNameText.text = LORNETIALocalization.Get(tileData.League.BookName);
			// A null lookup becomes an empty description.
			this.eventDescText.text = (LORNETIALocalization.Get(tileData.League.BookDescription) ?? string.Empty);
		}
		else
		{
			this.eventNameText.text = LORNETIALocalization.Get(tileData.League.Name);
			this.eventDescText.text = string.Empty;
		}
		this.UpdateTotalProgressInfo(bookDifficulty);
		string bookTexture = tileData.League.BookTexture;
		if (!string.IsNullOrEmpty(bookTexture))
		{
			// The texture is reloaded only when its name changes. When it is unchanged, the image
			// is shown only if a sprite is already assigned.
			if (bookTexture != this.lastLoadedBookTexture)
			{
				this.lastLoadedBookTexture = bookTexture;
				LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage(this.lastLoadedBookTexture, this.BGImage, null, null, false, true, null, 0.25f, true);
			}
			else
			{
				this.BGImage.enabled = (this.BGImage.sprite != null);
			}
		}
		else
		{
			this.BGImage.enabled = false;
		}
		this.timerSpacer.SetActive(tileData.League.QuestLine == QuestLineEnum.Event);
		this.timerGroup.SetActive(tileData.League.QuestLine == QuestLineEnum.Event);
		this.mIsEnded = false;
		// Old chapters are removed and the tile is unlocked before new chapter tiles are made.
		this.ClearChapters();
		this.lockedGroup.SetActive(false);
		this.PopulateChapters();
		if (tileData.League.IsNew())
		{
			this.progressGroup.SetActive(false);
			this.newBadgeObj.SetActive(true);
			// lockedGroup was deactivated earlier in this pass, so a new league logs its last-seen
			// time here.
			if (!this.lockedGroup.activeSelf)
			{
				DataManagerCore<LeagueDataManager, LeagueData>.Instance.LogLastSeenTime(tileData.League);
			}
		}
		else
		{
			this.progressGroup.SetActive(true);
			this.newBadgeObj.SetActive(false);
		}
		// Runs last so the hard-mode state, talent range and totals match the stored difficulty.
		this.RefreshDifficulty();
	}

	public bool IsBadged()
	{
		// A badge hidden by an inactive parent does not count.
		return !(this.newBadgeObj == null) && this.newBadgeObj.activeInHierarchy;
	}

	private void PopulateChapters()
	{
		// Chapters exist only for leagues with a BookID. Inactive leagues in the book are skipped.
		if (!string.IsNullOrEmpty(this.tileData.League.BookID))
		{
			List<LeagueData> leagueListByBookID = LeagueDataManager.GetLeagueListByBookID(this.tileData.League.BookID);
			if (leagueListByBookID != null)
			{
				int bookDifficulty = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.GetBookDifficulty(this.tileData.League.BookID);
				using (List<LeagueData>.Enumerator enumerator = leagueListByBookID.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						LeagueData leagueData = enumerator.Current;
						if (leagueData.Active)
						{
							PVEChapterTileScript component = this.chapterGroup.InstantiateAsChild(this.chapterTilePrefab).GetComponent<PVEChapterTileScript>();
							this.PopulateChapter(component, leagueData, bookDifficulty, string.Empty);
							this.chapters.Add(component);
						}
					}
				}
			}
		}
	}

	private void PopulateChapter(PVEChapterTileScript _chapter, LeagueData _league, int _diffculty, string unlockingID = "")
	{
		// Precondition: ProgressInfo must hold this difficulty and this league ID, or the indexers
		// throw.
		CircuitProgressInfo circuitProgressInfo = this.tileData.ProgressInfo[_diffculty.ToString()];
		_chapter.Populate(_league, circuitProgressInfo.Progress[_league.ID], unlockingID);
	}

	public void UpdateChapters(string unlockingID = "")
	{
		int bookDifficulty = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.GetBookDifficulty(this.tileData.League.BookID);
		foreach (PVEChapterTileScript pvechapterTileScript in this.chapters)
		{
			// Fills the existing chapter tiles again in place. unlockingID keeps that chapter
			// shown locked for its animation.
			this.PopulateChapter(pvechapterTileScript, pvechapterTileScript.league, bookDifficulty, unlockingID);
		}
	}

	public bool OpenChapter(LeagueData league)
	{
		PVEChapterTileScript chapter = this.GetChapter(league.ID);
		// False when no chapter matches or that chapter is locked.
		return !(chapter == null) && chapter.EnterMapIfUnlocked();
	}

	public PVEChapterTileScript GetChapter(string id)
	{
		foreach (PVEChapterTileScript pvechapterTileScript in this.chapters)
		{
			if (pvechapterTileScript.league.ID == id)
			{
				return pvechapterTileScript;
			}
		}
		return null;
	}

	public bool UNLOCKING
	{
		get
		{
			return this.mUnlocking;
		}
	}

	public void FireUnlockVFX()
	{
		Singleton<ParticleCanvasController>.Instance.SpawnVFX(this.unlockVFXPrefab, this.unlockVFXTarget);
	}

	public void PlayUnlockTween(EventDelegate.Callback onFinished = null)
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

	/// <summary>
	/// The callback still fires when no chapter matches, so a chained sequence continues.
	/// </summary>
	public void PlayChapterUnlockTween(string leagueId, EventDelegate.Callback onFinished = null)
	{
		PVEChapterTileScript chapter = this.GetChapter(leagueId);
		if (chapter != null)
		{
			chapter.PlayUnlockTween(onFinished);
			return;
		}
		if (onFinished != null)
		{
			onFinished();
		}
	}

	public void PlayChapterUnlockHardTween(string leagueId, EventDelegate.Callback onFinished)
	{
		PVEChapterTileScript chapter = this.GetChapter(leagueId);
		if (chapter != null)
		{
			chapter.PlayUnlockHardTween(onFinished);
			return;
		}
		onFinished();
	}

	private Command BuildChapterIntroTweens()
	{
		// The first action shows the spacer and marks the tile expanded at once. Then the chapters
		// and the height tween run in parallel.
		SerialCommand serialCommand = new SerialCommand(new Command[0]);
		serialCommand.Add(new ActionCommand(delegate()
		{
			this.chapterTileSpacerObj.SetActive(true);
			this.IsExpanded = true;
		}));
		ParallelCommand parallelCommand = new ParallelCommand(new Command[0]);
		serialCommand.Add(parallelCommand);
		// The tile's height is captured on the first expand only. A value of 0 means it has not
		// been captured yet.
		if (this.originalHeight == 0f)
		{
			this.originalHeight = base.GetComponent<RectTransform>().GetHeight();
		}
		float toHeight = this.originalHeight;
		// Staggers the chapters: chapter i starts at (i+1) times ExpandTime divided by the chapter
		// count. Example: 0.1 with 4 chapters starts them at 0.025, 0.05, 0.075 and 0.1.
		// OnClickTile expands only when chapters exist.
		float num = this.ExpandTime / (float)this.chapters.Count;
		for (int i = 0; i < this.chapters.Count; i++)
		{
			// A fresh local on each pass gives each closure its own chapter.
			PVEChapterTileScript chapter = this.chapters[i];
			// The target height is the original height plus every chapter's Height.
			toHeight += chapter.Height;
			float startTime = (float)(i + 1) * num;
			SerialCommand serialCommand2 = new SerialCommand(startTime, new Command[0]);
			parallelCommand.Add(serialCommand2);
			serialCommand2.Add(new ActionCommand(delegate()
			{
				chapter.gameObject.SetActive(true);
			}));
			serialCommand2.Add(new UITweenCommand(chapter.introTween));
		}
		parallelCommand.Add(new CoroutineCommand(() => this.TweenHeight(this.originalHeight, toHeight, this.ExpandTime, this.expandEaseType), null));
		return serialCommand;
	}

	private Command BuildChapterOutroTweens()
	{
		SerialCommand serialCommand = new SerialCommand(new Command[0]);
		// All outros play in parallel and each hides its chapter. Then the height returns to the
		// Awake value, and only after that is the tile marked collapsed.
		ParallelCommand parallelCommand = new ParallelCommand(new Command[0]);
		for (int i = 0; i < this.chapters.Count; i++)
		{
			PVEChapterTileScript chapter = this.chapters[i];
			parallelCommand.Add(new SerialCommand(new Command[]
			{
				new UITweenCommand(chapter.outroTween),
				new ActionCommand(delegate()
				{
					chapter.gameObject.SetActive(false);
				})
			}));
		}
		serialCommand.Add(parallelCommand);
		serialCommand.Add(new CoroutineCommand(() => this.TweenHeight(this.mainLayoutElement.minHeight, this.minHeight, this.collapseTime, this.collapseEaseType), null));
		serialCommand.Add(new ActionCommand(delegate()
		{
			this.chapterTileSpacerObj.SetActive(false);
			this.IsExpanded = false;
		}));
		// Plays as the sequence is built, together with the ExpandSound that SetExpandCollapse
		// plays.
		Singleton<LORNETIASoundPlayer>.Instance.PlayOneShot(this.CollapseSound, false);
		return serialCommand;
	}

	private IEnumerator TweenHeight(float fromHeight, float toHeight, float time, iTween.EaseType easeType)
	{
		this.tweenHeightComplete = false;
		// iTween calls OnUpdateTweenHeight and OnCompleteTweenHeight by name on this object. The
		// loop below waits for the completion flag each frame.
		iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
		{
			"from",
			fromHeight,
			"to",
			toHeight,
			"time",
			time,
			"onupdate",
			"OnUpdateTweenHeight",
			"easeType",
			easeType,
			"oncomplete",
			"OnCompleteTweenHeight"
		}));
		while (!this.tweenHeightComplete)
		{
			yield return null;
		}
		yield break;
	}

	private void OnUpdateTweenHeight(float height)
	{
		this.mainLayoutElement.minHeight = height;
	}

	private void OnCompleteTweenHeight()
	{
		this.tweenHeightComplete = true;
	}

	private void OnTweenComplete(Command command = null)
	{
		// activeTween is cleared only if it is still this command, so a finished old sequence
		// cannot clear a newer one.
		command.onComplete -= this.OnTweenComplete;
		if (this.activeTween == command)
		{
			this.activeTween = null;
		}
	}

	private void StopTween()
	{
		if (this.activeTween != null)
		{
			// Only a running command is stopped. The handler is removed either way so that it
			// cannot call back later.
			if (this.activeTween.inProgress)
			{
				this.activeTween.Stop();
			}
			this.activeTween.onComplete -= this.OnTweenComplete;
			this.activeTween = null;
		}
	}

	private void UpdateBGImageFill()
	{
		// Fill is the container height divided by the image height, capped at 1. Example: 300 and
		// 600 give 0.5, and the extensions stay hidden until the fill reaches 1.
		float height = (this.BGContainerObj.transform as RectTransform).rect.height;
		float height2 = this.BGImage.rectTransform.rect.height;
		this.BGImage.fillAmount = Mathf.Min(height / height2, 1f);
		foreach (GameObject gameObject in this.BGExtensionObjs)
		{
			gameObject.SetActive(this.BGImage.fillAmount >= 1f);
		}
	}

	[Header("PVE Event Tile")]
	public LORNETIATextMeshProUGUI eventNameText;

	public LORNETIATextMeshProUGUI minPowerText;

	public LORNETIATextMeshProUGUI maxPowerText;

	public LORNETIATextMeshProUGUI progressText;

	public LORNETIATextMeshProUGUI eventDescText;

	public LORNETIATextMeshProUGUI timerText;

	public Image BGImage;

	public GameObject[] BGExtensionObjs;

	public GameObject BGContainerObj;

	public GameObject hardModeBadge;

	public GameObject hardModeButton;

	public UITweenController HardModeButtonResetTween;

	public UITweenController HardModeButtonSelectTween;

	public UITweenController HardModeButtonDeselectTween;

	public GameObject timerSpacer;

	public GameObject timerGroup;

	public GameObject lockedGroup;

	public GameObject progressGroup;

	public GameObject newBadgeObj;

	public GameObject hideBGArtGroup;

	public Transform chapterGroup;

	public GameObject chapterTilePrefab;

	public GameObject chapterTileSpacerObj;

	public GameObject unlockVFXPrefab;

	public Transform unlockVFXTarget;

	public UITweenController unlockTween;

	public LayoutElement mainLayoutElement;

	[Header("Expand and collapse chapters")]
	public float ExpandTime = 0.1f;

	public iTween.EaseType expandEaseType = iTween.EaseType.easeOutBack;

	public float collapseTime = 0.1f;

	public iTween.EaseType collapseEaseType = iTween.EaseType.easeOutBack;

	public List<PVEChapterTileScript> chapters = new List<PVEChapterTileScript>();

	public StackBubbleSpawner stackSpawner_MainTile;

	public StackBubbleSpawner stackSpawner_HardMode;

	public AudioClip ExpandSound;

	public AudioClip CollapseSound;

	private float originalHeight;

	/// <summary>
	/// Collapsed height recorded in Awake.
	/// </summary>
	private float minHeight;

	private Command activeTween;

	private string lastLoadedBookTexture;

	private CanvasRenderer[] bgArtGroupRenderers;

	private Graphic hideBGArtGroupGraphic;

	/// <summary>
	/// Set when the event timer reaches zero. Blocks clicks until the next Populate.
	/// </summary>
	private bool mIsEnded;

	private bool _cull;

	private bool mUnlocking;

	private bool tweenHeightComplete;
}
