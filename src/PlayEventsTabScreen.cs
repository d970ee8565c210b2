/*
 * Builds and runs the events tab of the play hub: a scrolling list of event-book tiles, fight-card
 * tiles and at most one war-games tile. PopulateLTE refreshes all three groups from their
 * managers, reuses pooled tiles by index, and reorders them in the scroll content. A coroutine
 * then waits for layout and either plays a pending unlock sequence or scrolls to the remembered
 * focus tile. Pending unlock requests can be set directly or copied from the PlayHubController
 * screen, whose own copies are cleared once taken. The war-games tile is filled in later, when the
 * faction feud manager raises its unified-update event.
 */
using MisaFen;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayEventsTabScreen : UITabScreen
{
	// Mode Select
	[Header("Mode Select")]
	public Transform scrollContent;
	public ScrollRect scrollRect;
	public GameObject eventTilePrefab;
	public GameObject FCTilePrefab;
	public GameObject warGamesTilePrefab;

	public PlayEventsTabScreen.Mode mode { get; private set; }

	private LeagueData focusLeague;
	private FightCard focusFightCard;
	private FactionFeudData focusFactionFeud;

	private string unlockBookId;
	private string unlockLeagueId;
	private string unlockDifficultyLeagueId;
	private int unlockDifficulty;

	/// <summary>
	/// The three focus setters each clear the other two fields, so at most one focus target is held
	/// at a time.
	/// </summary>
	public LeagueData FocusLeague { get { return focusLeague; } set { focusLeague = value; focusFightCard = null; focusFactionFeud = null; } }
	public FightCard FocusFightCard { get { return focusFightCard; } set { focusFightCard = value; focusLeague = null; focusFactionFeud = null; } }
	public FactionFeudData FocusFactionFeud { get { return focusFactionFeud; } set { focusFactionFeud = value; focusLeague = null; focusFightCard = null; } }

	/// <summary>
	/// Resolves the held focus target to its tile, returning null if no tile matches or the tile is
	/// inactive. The setter records the tile's data under the focus property for its runtime type;
	/// a tile of any other type leaves focus unchanged.
	/// </summary>
	private ModeSelectPVETile FocusTile
	{
		get
		{
			ModeSelectPVETile focusTile = null;

			if (FocusLeague != null)
			{
				focusTile = GetEventTile(FocusLeague);
			}
			else if (FocusFightCard != null)
			{
				focusTile = GetFightCardTile(FocusFightCard);
			}
			else if (FocusFactionFeud != null)
			{
				focusTile = GetWarGamesTile(FocusFactionFeud);
			}
			else
			{
				return null;
			}

			if (focusTile == null)
			{
				return null;
			}
			else if (!focusTile.gameObject.activeSelf)
			{
				return null;
			}

			return focusTile;
		}
		set
		{
			ModeSelectPVETile tile = value;

			if (tile is PVEEventTileScript)
			{
				FocusLeague = ((PVEEventTileScript)tile).tileData.League;
			}
			else if (tile is FightCardSelectTile)
			{
				FocusFightCard = ((FightCardSelectTile)tile).currentFightCard;
			}
			else if (tile is WarGamesTileScript)
			{
				FocusFactionFeud = ((WarGamesTileScript)tile).factionFeudData;
			}
		}
	}

	public const string PREFAB_NAME = "frontEnd_playEventsTabScreen";
	public const string INFO_FOCUS_LEAGUE = "focusLeague";
	public const string INFO_MODE = "mode";

	public float autoScrollDuration = 0.5f;
	public iTween.EaseType autoScrollType = iTween.EaseType.easeInSine;

	readonly List<PVEEventTileScript> eventTiles = new List<PVEEventTileScript>();
	readonly List<FightCardSelectTile> fcTiles = new List<FightCardSelectTile>();
	/// <summary>
	/// Each active tile's y position in the ScrollRect's local space, captured by
	/// PopulateTileFocusPositions and read by FocusingOnTile as the scroll target.
	/// </summary>
	readonly Dictionary<ModeSelectPVETile, float> tileFocusPositions = new Dictionary<ModeSelectPVETile, float>();

	void Start()
	{
		scrollRect.onValueChanged.AddListener(OnScrollRectValueChanged);
	}

	/// <summary>
	/// Subscribes to the faction feud update here. CloseScreen and OnDestroy remove the handler, so
	/// the screen does not keep receiving updates after it closes.
	/// </summary>
	public override void Populate(UIScreen.ScreenInfo info)
	{
		mode = info.TryGet<PlayEventsTabScreen.Mode>(INFO_MODE);
		FocusLeague = info.TryGet<LeagueData>(INFO_FOCUS_LEAGUE);

		PopulateLTE();

		Singleton<FactionFeudManager>.Instance.OnFactionFeudUnifiedUpdate += new Action(PopulateFactionFeudOnUnifiedUpdate);
	}

	public override void OnFocus()
	{
		base.OnFocus();
		PopulateLTE();
	}

	public override void OnLostFocus()
	{

	}
	public override bool CloseScreen()
	{
		Singleton<FactionFeudManager>.Instance.OnFactionFeudUnifiedUpdate -= new Action(PopulateFactionFeudOnUnifiedUpdate);
		return base.CloseScreen();
	}

	private void OnDestroy()
	{
		// Unsubscribes only when the manager instance exists.
		if (Singleton<FactionFeudManager>.HasInstance)
		{
			Singleton<FactionFeudManager>.Instance.OnFactionFeudUnifiedUpdate -= new Action(PopulateFactionFeudOnUnifiedUpdate);
		}
	}

	/// <summary>
	/// Pools tiles by position: an index inside the list reuses that tile, and any other index
	/// instantiates the prefab under the scroll content. The click handler is attached only on
	/// creation, so a reused tile is never subscribed twice. The prefab must carry a T component.
	/// </summary>
	private T GetTile<T>(int index, GameObject prefab, List<T> tiles) where T : ModeSelectPVETile
	{
		T tile = null;
		if (index < tiles.Count)
		{
			// Get it from list
			tile = tiles[index];
		}
		else
		{
			// Instantiate
			tile = scrollContent.InstantiateAsChild(prefab).GetComponent<T>();
			tile.OnClickEvent += new Action<ModeSelectPVETile>(OnClickTile);
			tiles.Add(tile);
		}

		tile.gameObject.SetActive(true);
		return tile;
	}

	/// <summary>
	/// Hides every pooled tile from index onward, so tiles left over from an earlier, longer list
	/// stay pooled but invisible. The bool check skips destroyed tiles.
	/// </summary>
	private void DeactivateTiles<T>(int index, List<T> tiles) where T : MonoBehaviour
	{
		for (int i = index; i < tiles.Count; i++)
		{
			if (tiles[i])
			{
				tiles[i].gameObject.SetActive(false);
			}
		}
	}

	private PVEEventTileScript GetEventTile(LeagueData data)
	{
		// Matches either the tile's book or any chapter inside it holding this league's ID.
		return eventTiles.Find(tile => tile.tileData.League.BookID == data.BookID || tile.GetChapter(data.ID) != null);
	}

	/// <summary>
	/// The id may be a book ID or a chapter's league ID. The first tile matching either one is
	/// returned.
	/// </summary>
	private PVEEventTileScript GetEventTile(string id)
	{
		foreach (PVEEventTileScript tile in eventTiles)
		{
			if (tile.tileData.League.BookID == id)
			{
				return tile;
			}

			PVEChapterTileScript chapter = tile.GetChapter(id);
			if (chapter != null)
			{
				return tile;
			}
		}
		return null;
	}

	public GameObject GetEventTileGameObject(string _leagueId)
	{
		var tile = GetEventTile(_leagueId);

		if (tile != null)
		{
			return tile.gameObject;
		}

		return null;
	}

	private FightCardSelectTile GetFightCardTile(FightCard fightCard)
	{
		return fcTiles.Find(tile => (tile.currentFightCard == fightCard));
	}

	private WarGamesTileScript warGamesTile;
	/// <summary>
	/// There is a single war-games tile, and it is returned only if it currently shows this feud's
	/// data.
	/// </summary>
	private WarGamesTileScript GetWarGamesTile(FactionFeudData data)
	{
		if (warGamesTile != null && warGamesTile.factionFeudData == data)
		{
			return warGamesTile;
		}

		return null;
	}

	void OnClickTile(ModeSelectPVETile tile)
	{
		StartCoroutine(FocusingOnTile(tile));
	}

	private List<ModeSelectPVETile> GetActiveTiles()
	{
		List<ModeSelectPVETile> tiles = new List<ModeSelectPVETile>();

		foreach (PVEEventTileScript eventTile in eventTiles)
		{
			if (eventTile.gameObject.activeSelf)
			{
				tiles.Add(eventTile);
			}
		}

		foreach (FightCardSelectTile fcTile in fcTiles)
		{
			if (fcTile.gameObject.activeSelf)
			{
				tiles.Add(fcTile);
			}
		}

		if (warGamesTile != null && warGamesTile.gameObject.activeSelf)
		{
			tiles.Add(warGamesTile);
		}

		return tiles;
	}

	/// <summary>
	/// Rebuilds the cache from scratch. Tiles that are inactive now get no entry, so focusing on
	/// them later expands them without scrolling.
	/// </summary>
	void PopulateTileFocusPositions()
	{
		tileFocusPositions.Clear();

		var tiles = GetActiveTiles();
		foreach (var tile in tiles)
		{
			RectTransform trans = tile.transform as RectTransform;
			float focusPos = scrollRect.transform.InverseTransformPoint(trans.position).y;

			tileFocusPositions.Add(tile, focusPos);
		}
	}

	/// <summary>
	/// Yields until the first event tile is active in the hierarchy, then waits one more frame so
	/// layout can settle before positions are read. It stops waiting when there are no event
	/// tiles or the first event tile is itself inactive.
	/// </summary>
	IEnumerator WaitForUI()
	{
		if (eventTiles.Count == 0)
		{
			yield break;
		}

		while (eventTiles[0].gameObject.activeSelf && !eventTiles[0].gameObject.activeInHierarchy)
		{
			yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// Order matters: all tiles are populated before SortLTE reorders them. Focus positions are
	/// only read in the coroutine after WaitForUI, once layout has settled.
	/// </summary>
	void PopulateLTE()
	{
		PopulateFactionFeud();
		PopulateLTEPVE();
		PopulateFightCards();
		SortLTE();

		StartCoroutine(PopulateLTECoroutine());
		WPAnalyticsManager.Instance.TriggerInterstitialForLeanPlum("trigger.interstitial_events", string.Empty, string.Empty);
	}

	/// <summary>
	/// Fills one pooled tile per active event league, with its star progress and whether it is
	/// complete on all difficulties.
	/// </summary>
	void PopulateLTEPVE()
	{
		// Get Event Leagues from Manager
		List<LeagueData> events = DataManagerCore<LeagueDataManager, LeagueData>.Instance.GetActiveEvents(true, true, QuestLineEnum.Event);

		int index = 0;

		foreach (LeagueData x in events)
		{
			PVEEventTileScript tile = this.GetTile(index++, eventTilePrefab, eventTiles);
			if (tile != null)
			{
				CircuitTileCell cell = new CircuitTileCell();
				cell.League = x;
				Singleton<MainMenuController>.Instance.GetStarProgress(cell, false);
				cell.Complete = Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.IsLeagueCompleteAllDifficulties(x);

				tile.Populate(cell);
			}
		}

		// Disable unused tiles
		this.DeactivateTiles(index, eventTiles);
	}

	IEnumerator PopulateLTECoroutine()
	{
		yield return StartCoroutine(WaitForUI());

		// A started unlock sequence does its own focusing, so the default focus is skipped when
		// one begins.
		if (!CheckUnlockSequence())
		{
			PopulateTileFocusPositions();
			StartCoroutine(FocusingOnTile(FocusTile));
		}
	}

	void PopulateFactionFeud()
	{
		// Only requests an update. The tile itself is created in
		// PopulateFactionFeudOnUnifiedUpdate when the manager's event fires.
		if (!Singleton<UIManager>.Instance.FactionWars_r14_Active)
			return;

		Singleton<FactionFeudManager>.Instance.UnifiedUpdate(FactionFeudManager.UnifiedUpdateCallbackFlag.None);
	}

	private void PopulateFactionFeudOnUnifiedUpdate()
	{
		// Prefers the current feud and falls back to the previous one. If neither exists, the tile
		// is hidden.
		FactionFeudData factionFeudData =
			Singleton<FactionFeudManager>.Instance.curFactionFeud ??
			Singleton<FactionFeudManager>.Instance.prevFactionFeud;

		if (factionFeudData != null)
		{
			// The tile is created lazily, only once, and wired to the shared click handler.
			if (warGamesTile == null)
			{
				warGamesTile = scrollContent
					.InstantiateAsChild(warGamesTilePrefab)
					.GetComponent<WarGamesTileScript>();

				warGamesTile.OnClickEvent += new Action<ModeSelectPVETile>(OnClickTile);
			}
			warGamesTile.gameObject.SetActive(true);

			warGamesTile.Populate(factionFeudData, Singleton<FactionFeudManager>.Instance.curFactionFeudLeaderBoard);
			// Sorts again because this runs after PopulateLTE's sort, and a newly shown tile must
			// move to the top.
			SortLTE();
		}
		else if (warGamesTile != null)
		{
			warGamesTile.gameObject.SetActive(false);
		}
	}

	public void PopulateFightCards()
	{
		int index = 0;

		List<FightCard> fightCards = Singleton<FightCardManager>.Instance.GetCurrentFightCards(false);

		foreach (FightCard card in fightCards)
		{
			FightCardSelectTile fightCardTile = this.GetTile(index++, FCTilePrefab, fcTiles);
			if (fightCardTile)
			{
				// The card is initialised and its join state and wrestler list refreshed before
				// the tile shows it.
				card.Init();
				card.RefreshJoinState();
				card.RefreshWrestlerList();
				fightCardTile.Populate(card);
				// Removing before adding keeps a single end-callback subscription on a tile that
				// is reused across repopulations.
				fightCardTile.endCallback -= new Action<FightCardSelectTile>(OnFightCardEnd);
				fightCardTile.endCallback += new Action<FightCardSelectTile>(OnFightCardEnd);
			}
		}

		DeactivateTiles(index, fcTiles);
	}

	/// <summary>
	/// Hides the ended card's tile, then rebuilds the list. Tiles for cards that are still current
	/// are reactivated by index.
	/// </summary>
	private void OnFightCardEnd(FightCardSelectTile tile)
	{
		tile.gameObject.SetActive(false);
		PopulateFightCards();
	}

	/// <summary>
	/// Orders active children of the scroll content: the war-games tile first, then ascending
	/// league Priority, with an event tile before a fight card on a tie. For example, an event and
	/// a fight card both at priority 2 compare by type, 0 against 1, so the event comes first.
	/// </summary>
	void SortLTE()
	{
		List<ModeSelectPVETile> tiles = new List<ModeSelectPVETile>();
		foreach (Transform t in scrollContent)
		{
			if (!t.gameObject.activeSelf)
			{
				continue;
			}

			tiles.Add(t.GetComponent<ModeSelectPVETile>());
		}

		tiles.Sort((ModeSelectPVETile t1, ModeSelectPVETile t2) =>
		{
			if (t1 is WarGamesTileScript)
				return -1;
			else if (t2 is WarGamesTileScript)
				return 1;

			int sortPriPVE = 0;
			int sortPriFC = 0;
			int sortTypePVE = 0;
			int sortTypeFC = 0;

			if (t1 is FightCardSelectTile)
			{
				sortPriPVE = ((FightCardSelectTile)t1).currentFightCard.League.Priority;
				sortTypePVE = 1;
			}
			else if (t1 is PVEEventTileScript)
			{
				sortPriPVE = ((PVEEventTileScript)t1).tileData.League.Priority;
				sortTypePVE = 0;
			}

			if (t2 is FightCardSelectTile)
			{
				sortPriFC = ((FightCardSelectTile)t2).currentFightCard.League.Priority;
				sortTypeFC = 1;
			}
			else if (t2 is PVEEventTileScript)
			{
				sortPriFC = ((PVEEventTileScript)t2).tileData.League.Priority;
				sortTypeFC = 0;
			}

			if (sortPriPVE != sortPriFC)
				return sortPriPVE.CompareTo(sortPriFC);

			return sortTypePVE.CompareTo(sortTypeFC);
		});

		foreach (ModeSelectPVETile t in tiles)
		{
			// Detaching and then reattaching appends each tile as the last child, so walking the
			// sorted list leaves sibling order equal to sort order.
			t.transform.parent = null;
			t.transform.parent = scrollContent;
		}
	}

	/// <summary>
	/// Reads the previous focus before replacing it, collapses the previous event tile if it was
	/// expanded, and expands the new event tile. It then waits a frame, scrolls to the cached
	/// position if there is one, and holds the coroutine open until the expand tween finishes. This
	/// lets callers that yield on it act only after the tile has settled.
	/// </summary>
	IEnumerator FocusingOnTile(ModeSelectPVETile focusTile)
	{
		if (focusTile == null)
			yield break;

		ModeSelectPVETile prevFocusTile = FocusTile;
		FocusTile = focusTile;

		if (prevFocusTile != null && prevFocusTile != focusTile)
		{
			// Collapse the tile
			PVEEventTileScript prevEventTile = prevFocusTile as PVEEventTileScript;
			if (prevEventTile != null && prevEventTile.IsExpanded)
			{
				prevEventTile.SetExpandCollapse(false);
			}
		}

		PVEEventTileScript focusEventTile = focusTile as PVEEventTileScript;
		if (focusEventTile != null && !focusEventTile.IsExpanded)
		{
			// Expand
			focusEventTile.SetExpandCollapse(true);
		}

		// wait for everyone to start tweening first
		yield return null;

		float focusPos;
		if (tileFocusPositions.TryGetValue(focusTile, out focusPos))
		{
			yield return ScrollRectAutoScroll.AutoScrollToLocalPosition(scrollRect, new Vector2(0, focusPos), autoScrollDuration, autoScrollType);
		}

		// delay the callback if it's a PVEEventTile and it's expanding/collapsing
		if (focusEventTile != null)
		{
			while (focusEventTile.IsTweening)
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// Takes the request locally and clears the hub's copy, so CheckUnlockSequence does not pick it
	/// up again.
	/// </summary>
	public void SetBookUnlockSequence(string bookId)
	{
		unlockBookId = bookId;
		UIManager.Instance.GetScreen<PlayHubController>().unlockBookId = string.Empty;
	}

	public void SetLeagueUnlockSequence(string leagueId)
	{
		unlockLeagueId = leagueId;
		UIManager.Instance.GetScreen<PlayHubController>().unlockLeagueId = string.Empty;
	}

	public void SetDifficultyUnlockSequence(string leagueId, int difficulty)
	{
		unlockDifficultyLeagueId = leagueId;
		unlockDifficulty = difficulty;
		UIManager.Instance.GetScreen<PlayHubController>().unlockDifficultyLeagueId = string.Empty;
		// -1 is the value used throughout for no pending difficulty.
		UIManager.Instance.GetScreen<PlayHubController>().unlockDifficulty = -1;
	}

	/// <summary>
	/// First copies any requests pending on the hub into this screen, then starts at most one
	/// sequence, in priority order: difficulty, then book, then league. The started request is
	/// cleared. It returns true if a sequence began. For example, with both a difficulty and a
	/// league pending, the difficulty runs first and its sequence calls back here afterwards, which
	/// starts the league one.
	/// </summary>
	bool CheckUnlockSequence()
	{
		if (!string.IsNullOrEmpty(UIManager.Instance.GetScreen<PlayHubController>().unlockBookId))
		{
			SetBookUnlockSequence(UIManager.Instance.GetScreen<PlayHubController>().unlockBookId);
		}

		if (!string.IsNullOrEmpty(UIManager.Instance.GetScreen<PlayHubController>().unlockLeagueId))
		{
			SetLeagueUnlockSequence(UIManager.Instance.GetScreen<PlayHubController>().unlockLeagueId);
		}

		if (!string.IsNullOrEmpty(UIManager.Instance.GetScreen<PlayHubController>().unlockDifficultyLeagueId))
		{
			SetDifficultyUnlockSequence(UIManager.Instance.GetScreen<PlayHubController>().unlockDifficultyLeagueId, UIManager.Instance.GetScreen<PlayHubController>().unlockDifficulty);
		}

		if (!string.IsNullOrEmpty(unlockDifficultyLeagueId))
		{
			StartCoroutine(LeagueDifficultyUnlockSequence(unlockDifficultyLeagueId, unlockDifficulty));
			unlockDifficultyLeagueId = null;
			unlockDifficulty = -1;
			return true;
		}
		else if (!string.IsNullOrEmpty(unlockBookId))
		{
			StartCoroutine(BookUnlockSequence(unlockBookId));
			unlockBookId = null;
			return true;
		}
		else if (!string.IsNullOrEmpty(unlockLeagueId))
		{
			StartCoroutine(LeagueUnlockSequence(unlockLeagueId));
			unlockLeagueId = null;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Scrolls to the book's tile and waits for its unlock tween. The tile is expanded only after
	/// the tween's completion callback fires.
	/// </summary>
	IEnumerator BookUnlockSequence(string bookId)
	{
		var unlockTile = GetEventTile(bookId);

		if (unlockTile != null)
		{
			yield return StartCoroutine(FocusingOnTile(unlockTile));

			bool isFinished = false;
			unlockTile.PlayUnlockTween(() => { isFinished = true; });

			while (!isFinished)
			{
				yield return null;
			}

			unlockTile.SetExpandCollapse(true);
		}
	}

	IEnumerator LeagueUnlockSequence(string leagueId)
	{
		var unlockTile = GetEventTile(leagueId);
		if (unlockTile != null)
		{
			yield return StartCoroutine(FocusingOnTile(unlockTile));

			bool isFinished = false;
			unlockTile.PlayChapterUnlockTween(leagueId, () => { isFinished = true; });

			while (!isFinished)
			{
				yield return null;
			}
		}

		yield return null;
	}

	/// <summary>
	/// Writes the unlocked difficulty into the player's save data for the tile's book and refreshes
	/// the tile and its chapters. It pauses briefly before focusing, then plays the chapter unlock
	/// tween.
	/// </summary>
	IEnumerator LeagueDifficultyUnlockSequence(string leagueId, int difficulty)
	{
		var unlockTile = GetEventTile(leagueId);
		if (unlockTile != null)
		{
			// set the difficulty
			var pd = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData;
			pd.SetBookDifficulty(unlockTile.tileData.League.BookID, difficulty);
			unlockTile.RefreshDifficulty();

			// poor man's refresh the chapters to reflect the newly set difficulty
			unlockTile.UpdateChapters(leagueId);

			yield return new WaitForSeconds(0.1f);

			yield return StartCoroutine(FocusingOnTile(unlockTile));

			bool isFinished = false;
			unlockTile.PlayChapterUnlockTween(leagueId, () => { isFinished = true; });

			while (!isFinished)
			{
				yield return null;
			}
		}
		else
		{
			yield return null;
		}

		// recurse
		CheckUnlockSequence();
		yield return null;
	}

	public IEnumerator OpenPVE(LeagueData league)
	{
		if (eventTiles.Count == 0)
		{
			yield break;
		}

		if (league != null)
		{
			// Falls back to the league's own ID when it has no book ID. The league's own ID
			// matches through the tile's chapters.
			var tile = GetEventTile(league.BookID ?? league.ID);
			if (tile != null)
			{
				// wait until ui is ready
				yield return StartCoroutine(WaitForUI());

				// focus on the tile that contains the league
				yield return StartCoroutine(FocusingOnTile(tile));

				// expand then open the league (or close then open if it is already open)
				var done = tile.OpenChapter(league);
				// OpenChapter returns false until the chapter is actually open, so it is called
				// again each frame until it succeeds.
				while (!done)
				{

					yield return null;
					done = tile.OpenChapter(league);
				}

				yield break;
			}
		}
	}

	/// <summary>
	/// Sets the focus league on the ModeSelectPVEController screen, if that screen exists, and
	/// queues the cylinder map screen with the league and difficulty.
	/// </summary>
	static public void ProceedToCylinderMap(LeagueData _league, MenuType mode, int _difficulty)
	{
		var mode_select = UIManager.Instance.TryGetScreen<ModeSelectPVEController>();
		if (mode_select != null && _league != null)
			mode_select.FocusLeague = _league;

		var info = new UIScreen.ScreenInfo();
		info.Add("MenuType", MenuType.PVECylinderMap);
		info.Add("League", _league);
		info.Add("Difficulty", _difficulty);
		UIManager.Instance.QueuePush(UIPrefabs.GetPrefab<UIScreen>("frontEnd_cylinder"), info);
	}

	/// <summary>
	/// Returns true if a matching tile was found and focusing started. Returns false if the id
	/// matches no book or chapter.
	/// </summary>
	public bool CenteringPanel(string _id)
	{
		var tile = GetEventTile(_id);
		if (tile != null)
		{
			StartCoroutine(FocusingOnTile(tile));
			return true;
		}

		return false;
	}

	/// <summary>
	/// Simulates a click on the first fight-card tile whose league ID matches. Returns false if
	/// none matches.
	/// </summary>
	public bool EnterFightCard(string leagueID)
	{
		foreach (var tile in fcTiles)
		{
			if (tile.currentFightCard.League.ID == leagueID)
			{
				tile.OnClick();
				return true;
			}
		}

		return false;
	}

	// Callbacks
	public void OnScrollRectValueChanged(Vector2 value)
	{
	}

	public enum Mode
	{
		PVE,
		LTE
	}
}
