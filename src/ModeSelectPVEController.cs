/*
 * Runs the PVE mode select screen. Each populate fills a reused pool of event tiles, one per story
 * book, and records where each active tile sits. After the layout settles, it either plays one
 * queued unlock animation or scrolls to the tile for the current focus. The focus is held as a
 * league, a fight card or a faction feud, and setting any one of them clears the other two, so the
 * FocusTile property resolves to at most one tile. Pushing or refocusing the screen runs the
 * populate again. Scroll changes drive per-tile culling.
 */
using System.Collections.Generic;
using MisaFen;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


public class ModeSelectPVEController : UIScreen
{


    /// <summary>
    /// Duration and easing handed to ScrollRectAutoScroll each time FocusingOnTile scrolls to a
    /// tile.
    /// </summary>
    public float autoScrollDuration = 0.5f;
    public iTween.EaseType autoScrollType = iTween.EaseType.easeInSine;

    [Header("Mode Select")]
    public ToggleGroup difficultyToggle;

    public enum Mode
    {
        PVE,
        LTE
    }

    public Mode mode { get; private set; }

	public const string PREFAB_NAME = "frontEnd_battle_pve";
    public const string INFO_FOCUS_LEAGUE = "focusLeague";
    public const string INFO_MODE = "mode";

    private LeagueData focusLeague;
    /// <summary>
    /// Setting this clears the fight card and faction feud focus, so only the league drives
    /// FocusTile. Assigning null clears all three, and FocusTile then returns null.
    /// </summary>
    public LeagueData FocusLeague
    {
        get
        {
            return focusLeague;
        }
        set
        {
            focusLeague = value;
            focusFightCard = null;
            focusFactionFeud = null;
        }
    }

    private FightCard focusFightCard;
    public FightCard FocusFightCard
    {
        get
        {
            return focusFightCard;
        }
        set
        {
            focusFightCard = value;
            focusLeague = null;
            focusFactionFeud = null;
        }
    }

    private FactionFeudData focusFactionFeud;
    public FactionFeudData FocusFactionFeud
    {
        get
        {
            return focusFactionFeud;
        }
        set
        {
            focusFactionFeud = value;
            focusLeague = null;
            focusFightCard = null;
        }
    }

    /// <summary>
    /// The getter finds the tile for whichever focus field is set. It returns null when no focus is
    /// set, when no tile matches, or when the matching pooled tile is inactive. The setter maps a
    /// tile back to a focus by its runtime type. A tile of any other type leaves the focus
    /// unchanged.
    /// </summary>
    private ModeSelectPVETile FocusTile
    {
        get
        {
            ModeSelectPVETile result = null;

            if (FocusLeague != null)
            {
                result = GetEventTile(FocusLeague);
            }
            else if (FocusFightCard != null)
            {
                result = GetFightCardTile(FocusFightCard);
            }
            else if (FocusFactionFeud != null)
            {
                result = GetWarGamesTile(FocusFactionFeud);
            }
            else
            {
                return null;
            }

            if (result == null)
            {
                return null;
            }

            // Pooled tiles stay in their lists after deactivation, so an inactive match is treated
            // as absent rather than scrolled to.
            return result.gameObject.activeSelf ? result : null;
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


    private List<PVEEventTileScript> eventTiles = new List<PVEEventTileScript>();
    private List<FightCardSelectTile> fcTiles = new List<FightCardSelectTile>();
    /// <summary>
    /// Holds each active tile's y position in the scroll rect's local space. It is rebuilt on every
    /// populate once the layout has settled, and FocusingOnTile reads it as the scroll target.
    /// </summary>
    private Dictionary<ModeSelectPVETile, float> tileFocusPositions = new Dictionary<ModeSelectPVETile, float>();
    private WarGamesTileScript warGamesTile;

    public Transform scrollContent;
    public ScrollRect scrollRect;
    public GameObject eventTilePrefab;
    public GameObject FCTilePrefab;
    public GameObject warGamesTilePrefab;
    public GameObject[] difficultyGroupObj;

    public Toggle difficultyNormal;
    public Toggle difficultyHard;

    /// <summary>
    /// Toggle callbacks fire for the toggle being turned off as well, so only the toggle that turns
    /// on repopulates. Switching difficulty therefore repopulates once, not twice.
    /// </summary>
    public void OnToggleDifficultyNormal(bool isOn)
    {
        if (isOn)
        {
            OnToggleDifficulty(0);
        }
    }

    public void OnToggleDifficultyHard(bool isOn)
    {
        if (isOn)
        {
            OnToggleDifficulty(1);
        }
    }

    /// <summary>
    /// Callers pass 0 for the normal toggle and 1 for the hard toggle. The focus moves to the
    /// furthest league at that difficulty before repopulating, so the populate coroutine scrolls to
    /// that league's tile.
    /// </summary>
    private void OnToggleDifficulty(int difficulty)
    {
        // reset focus league;
        FocusLeague = Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.FindFurthestLeague(difficulty);
        PopulatePVE();
    }

    /// <summary>
    /// Replaces the three prefab references with the prefab manager's result. This has to happen
    /// before GetTile instantiates from them.
    /// </summary>
    public override void Setup()
    {
        eventTilePrefab = LORNETIAPrefabManager.Instance.FixPrefab(eventTilePrefab) as GameObject;
        FCTilePrefab = LORNETIAPrefabManager.Instance.FixPrefab(FCTilePrefab) as GameObject;
        warGamesTilePrefab = LORNETIAPrefabManager.Instance.FixPrefab(warGamesTilePrefab) as GameObject;
    }

    /// <summary>
    /// Pending unlock requests. PopulatePVE uses them to show locked visuals, and
    /// CheckUnlockSequence consumes them to start the matching animation.
    /// </summary>
    string unlockBookId = null;
    public void SetBookUnlockSequence(string bookId)
    {
        unlockBookId = bookId;
    }
    string unlockLeagueId = null;
    public void SetLeagueUnlockSequence(string leagueId)
    {
        unlockLeagueId = leagueId;
    }

    string unlockDifficultyLeagueId = null;
    int unlockDifficulty = -1;
    public void SetDifficultyUnlockSequence(string leagueId, int difficulty)
    {
        unlockDifficultyLeagueId = leagueId;
        unlockDifficulty = difficulty;
    }

    // return true if unlock sequence started
    private bool CheckUnlockSequence()
    {
        // Priority order is difficulty unlock, then book unlock, then league unlock, and only one
        // starts per call. Each field is cleared after its coroutine starts, so the next call
        // moves on to the next pending request. LeagueDifficultyUnlockSequence calls this again
        // when it ends, which chains a queued book or league unlock after it.
        if (!string.IsNullOrEmpty(unlockDifficultyLeagueId))
        {
            StartCoroutine(LeagueDifficultyUnlockSequence(unlockDifficultyLeagueId, unlockDifficulty));
            unlockDifficultyLeagueId = null;
            unlockDifficulty = -1;
            return true;
        }


        if (!string.IsNullOrEmpty(unlockBookId))
        {
            StartCoroutine(BookUnlockSequence(unlockBookId));
            unlockBookId = null;
            return true;
        }

        if (!string.IsNullOrEmpty(unlockLeagueId))
        {
            StartCoroutine(LeagueUnlockSequence(unlockLeagueId));
            unlockLeagueId = null;
            return true;
        }

        return false;
    }

    private void Start()
    {
        // Culling runs only when the scroll position changes, through this listener.
        scrollRect.onValueChanged.AddListener(OnScrollRectValueChanged);
    }

    public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
    {
        Singleton<GlobalBGScreenFadeController>.Instance.SetODLBackground("UI/Backgrounds/BG_Battle");

        // TryGet may yield null here, in which case nothing is focused and the populate coroutine
        // does not scroll.
        FocusLeague = info.TryGet<LeagueData>(INFO_FOCUS_LEAGUE);
        Populate();

        return base.PushRoutine(info);
    }

    private void Populate()
    {
        PopulatePVE();
    }

    public override void OnFocus()
    {
        // Refocusing repopulates, so tile data, locked visuals and focus scrolling are refreshed
        // whenever the screen returns to the top.
        Singleton<GlobalBGScreenFadeController>.Instance.SetODLBackground("UI/Backgrounds/BG_Battle");
        base.OnFocus();
        Populate();
    }

    private void Update()
    {
    }

    /// <summary>
    /// Reuses the pooled tile at this index when one exists, and otherwise instantiates one under
    /// scrollContent. The click handler is subscribed only at creation, so reused tiles are never
    /// subscribed twice. For example, with 3 pooled tiles and 5 leagues, indices 0 to 2 are reused
    /// and 3 to 4 are created.
    /// </summary>
    private T GetTile<T>(int index, GameObject prefab, List<T> tiles) where T : ModeSelectPVETile
    {
        T tile = null;

        if (index < tiles.Count)
        {
            tile = tiles[index];
        }
        else
        {
            tile = scrollContent.InstantiateAsChild(prefab).GetComponent<T>();
            tile.OnClickEvent += OnClickTile;
            tiles.Add(tile);
        }

        tile.gameObject.SetActive(true);

        return tile;
    }

    // deactivates extra tiles
    private void DeactivateTiles<T>(int index, List<T> tiles) where T : MonoBehaviour
    {
        // Everything from index onward is hidden, so active tiles always form a prefix of the
        // list. The culling loop relies on this when it stops at the first inactive tile.
        for (int i = index; i < tiles.Count; ++i)
        {
            // The Unity object truth test skips entries whose game object has been destroyed.
            if (tiles[i])
            {
                tiles[i].gameObject.SetActive(false);
            }
        }
    }

    private PVEEventTileScript GetEventTile(LeagueData data)
    {
        // Matches a tile whose book equals the league's book, or a tile that contains a chapter
        // for the league's ID, and returns the first such tile in pool order.
        return eventTiles.Find((PVEEventTileScript tile) => { return tile.tileData.League.BookID == data.BookID || tile.GetChapter(data.ID) != null; });
    }

    private PVEEventTileScript GetEventTile(string id)
    {
        foreach (var tile in eventTiles)
        {
            if (tile.tileData.League.BookID == id)
            {
                return tile;
            }
            if (tile.GetChapter(id) != null)
            {
                return tile;
            }
        }
        return null;
    }

	/// <summary>
	/// Returns the whole tile for a book ID match, but only the chapter's game object for a chapter
	/// ID match.
	/// </summary>
	public GameObject GetEventTileGameObject(string _leagueId)
	{
        foreach (var tile in eventTiles)
        {
            if (tile.tileData.League.BookID == _leagueId)
            {
                return tile.gameObject;
            }
            if (tile.GetChapter(_leagueId) != null)
            {
                return tile.GetChapter(_leagueId).gameObject;
            }
        }
        return null;
    }

    private FightCardSelectTile GetFightCardTile(FightCard fightCard)
    {
        return fcTiles.Find((FightCardSelectTile tile) => { return tile.currentFightCard == fightCard; });
    }

    private WarGamesTileScript GetWarGamesTile(FactionFeudData data)
    {
        if (warGamesTile != null && warGamesTile.factionFeudData == data)
        {
            return warGamesTile;
        }
        return null;
    }

    private void OnClickTile(ModeSelectPVETile tile)
    {
        StartCoroutine(FocusingOnTile(tile));
    }

    /// <summary>
    /// Builds one event tile per league from GetFirstLeagueInEachBook, in that list's order. Each
    /// tile gets star progress filled in by MainMenuController and a completion flag covering all
    /// difficulties.
    /// </summary>
    private void PopulatePVE()
    {
        int tileIndex = 0;
        var leagues = GetFirstLeagueInEachBook();
        foreach (LeagueData league in leagues)
        {
            var tile = GetTile(tileIndex++, eventTilePrefab, eventTiles);
            if (tile != null)
            {
                var circuitTile = new CircuitTileCell();
                circuitTile.League = league;

                Singleton<MainMenuController>.Instance.GetStarProgress(circuitTile);
                circuitTile.Complete = Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.IsLeagueCompleteAllDifficulties(league);
                
                tile.Populate(circuitTile);
            }
        }
        
        DeactivateTiles(tileIndex, eventTiles);
        // All fight card tiles are hidden because this populate creates only event tiles.
        DeactivateTiles(0, fcTiles);

        // A pending unlock shows its locked visuals now, so the tile looks locked until its unlock
        // tween plays later in CheckUnlockSequence.
        if (unlockBookId != null)
        {
            var tile = GetEventTile(unlockBookId);
            if (tile != null)
            {
                tile.lockedGroup.SetActive(true);
            }
        }
        if (unlockLeagueId != null)
        {
            var tile = GetEventTile(unlockLeagueId);
            if (tile != null)
            {
                PVEChapterTileScript chapter = tile.GetChapter(unlockLeagueId);
                if (chapter != null)
                {
                    chapter.lockedGroupObj.SetActive(true);
                }
            }
        }
        
        StartCoroutine(PopulatePVECoroutine());
    }

    /// <summary>
    /// Positions are recorded only after WaitForUI so the layout has been applied. A pending unlock
    /// sequence replaces the normal focus scroll, and those sequences do their own focusing.
    /// </summary>
    private IEnumerator PopulatePVECoroutine()
    {
        if (eventTiles.Count == 0)
        {
            yield break;
        }

        yield return StartCoroutine(WaitForUI());

        PopulateTileFocusPositions();

        if(! CheckUnlockSequence())
            StartCoroutine(FocusingOnTile(FocusTile));
    }

    private List<ModeSelectPVETile> GetActiveTiles()
    {
        List<ModeSelectPVETile> tiles = new List<ModeSelectPVETile>();
        foreach (var tile in eventTiles)
        {
            if (tile.gameObject.activeSelf)
            {
                tiles.Add(tile);
            }
        }

        foreach (var tile in fcTiles)
        {
            if (tile.gameObject.activeSelf)
            {
                tiles.Add(tile);
            }
        }

        if (warGamesTile != null && warGamesTile.gameObject.activeSelf)
        {
            tiles.Add(warGamesTile);
        }

        return tiles;
    }

    /// <summary>
    /// Positions are in the scroll rect's local space. The dictionary is cleared first, and
    /// GetActiveTiles lists each tile once, so Add never meets a duplicate key.
    /// </summary>
    private void PopulateTileFocusPositions()
    {
        tileFocusPositions.Clear();
        var tiles = GetActiveTiles();
        foreach (var tile in tiles)
        {
            RectTransform rt = tile.transform as RectTransform;
            float y = scrollRect.transform.InverseTransformPoint(rt.position).y;
            tileFocusPositions.Add(tile, y);
        }
    }

    /// <summary>
    /// Waits until the first event tile is active in the hierarchy, then one more frame so layout
    /// positions are up to date.
    /// </summary>
    private IEnumerator WaitForUI()
    {
        if (eventTiles.Count == 0)
        {
            yield break;
        }

        // we need to check for active in hierarchy because tiles might be in a panel that is not activated
        while (!eventTiles[0].gameObject.activeInHierarchy)
        {
            yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// The difficulty index stays 0, so a league counts only if it has quests at the first
    /// difficulty slot. Null or empty books are skipped. When a book's first qualifying league is
    /// not Story, the whole book is skipped rather than searched for a later Story league. Results
    /// follow BookDict's enumeration order.
    /// </summary>
    private List<LeagueData> GetFirstLeagueInEachBook()
    {
        List<LeagueData> firstLeagues = new List<LeagueData>();
        int difficultyIndex = 0;
        foreach (KeyValuePair<string, List<LeagueData>> leagueList in LeagueDataManager.BookDict)
        {
            if (leagueList.Value == null || leagueList.Value.Count < 1)
            {
                continue;
            }

            LeagueData firstLeagueData = null;
            foreach (var league in leagueList.Value)
            {
                if (league.QuestsWithDifficulty != null && league.QuestsWithDifficulty[difficultyIndex].Count > 0)
                {
                    firstLeagueData = league;
                    break;
                }
            }

            if (firstLeagueData != null && firstLeagueData.QuestLine == LeagueData.QuestLines.Story)
            {
                firstLeagues.Add(firstLeagueData);
            }
        }

        return firstLeagues;
    }

    private IEnumerator FocusingOnTile(ModeSelectPVETile focusTile)
    {
        if (focusTile == null)
        {
            yield break;
        }

        // The previous tile is read before assigning, because assigning changes the focus the
        // getter resolves. An inactive previous tile resolves to null and is not collapsed.
        ModeSelectPVETile prevFocusTile = FocusTile;
        FocusTile = focusTile;
        if (prevFocusTile != null && prevFocusTile != focusTile)
        {
            PVEEventTileScript prevEventTile = prevFocusTile as PVEEventTileScript;
            if (prevEventTile != null && prevEventTile.IsExpanded)
            {
                prevEventTile.SetExpandCollapse(false);
            }
        }
        
        PVEEventTileScript focusEventTile = focusTile as PVEEventTileScript;
        if (focusEventTile != null && focusEventTile.IsExpanded == false)
        {
            focusEventTile.SetExpandCollapse(true);
        }

        yield return null; // wait one frame because sometimes positions haven't been updated yet

        float toY;
        // A tile missing from the dictionary is not scrolled to, for example one activated after
        // the last position capture, but its expansion still runs.
        if (tileFocusPositions.TryGetValue(focusTile, out toY))
        {
            yield return ScrollRectAutoScroll.AutoScrollToLocalPosition(scrollRect, new Vector2(0, toY), autoScrollDuration, autoScrollType);
        }
        while (focusEventTile != null && focusEventTile.IsTweening) yield return null;
    }

    /// <summary>
    /// Focuses the book's tile, waits for intro tweens, pauses one second, then plays the unlock
    /// tween. The completion flag set in the callback holds the coroutine until the tween finishes,
    /// and the tile is then expanded.
    /// </summary>
    private IEnumerator BookUnlockSequence(string bookId)
    {
        var unlockTile = GetEventTile(bookId);
        if (unlockTile != null)
        {
            yield return StartCoroutine(FocusingOnTile(unlockTile));
            while (IntroTween.AnyTweenPlaying())
            {
                yield return null;
            }
            yield return new WaitForSeconds(1);
            bool isFinished = false;
            unlockTile.PlayUnlockTween(delegate ()
            {
                isFinished = true;
            });
            while (!isFinished)
            {
                yield return null;
            }
            unlockTile.SetExpandCollapse(true);
        }
    }

    /// <summary>
    /// Same sequence for a single chapter, without the pause or the final expansion.
    /// </summary>
    private IEnumerator LeagueUnlockSequence(string leagueId)
    {
        var unlockTile = GetEventTile(leagueId);
        if (unlockTile != null)
        {

            yield return StartCoroutine(FocusingOnTile(unlockTile));
            while (IntroTween.AnyTweenPlaying())
            {
                yield return null;
            }
            bool isFinished = false;
            unlockTile.PlayChapterUnlockTween(leagueId, delegate ()
            {
                isFinished = true;
            });
            while (!isFinished)
            {
                yield return null;
            }

        }

        yield return null;
    }

    // this will not unlock the new difficulty, but it will prepare the unlock visuals
    private IEnumerator LeagueDifficultyUnlockSequence(string leagueId, int difficulty)
    {
        var unlockTile = GetEventTile(leagueId);
        if (unlockTile != null)
        {
            // set the tile to the new difficulty
            WPPlayerData pd = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData;
            pd.SetBookDifficulty(unlockTile.tileData.League.BookID, difficulty);

            // manually set the visuals
            unlockTile.RefreshDifficulty();
            unlockTile.UpdateChapters(leagueId);

            yield return new WaitForSeconds(0.1f);
            // focus on the tile
            yield return StartCoroutine(FocusingOnTile(unlockTile));
            while (IntroTween.AnyTweenPlaying())
            {
                yield return null;
            }

            // preform unlock sequence
            bool isFinished = false;
            unlockTile.PlayChapterUnlockTween(leagueId, delegate ()
            {
                isFinished = true;
            });
            while (!isFinished)
            {
                yield return null;
            }

        }
        else
        {
            yield return null;
        }

        yield return null;

        CheckUnlockSequence();
    }

    /// <summary>
    /// Does nothing while the pool is empty. Otherwise it waits for the UI, scrolls to the league's
    /// tile, and then opens the league's chapter.
    /// </summary>
    public IEnumerator OpenPVE(LeagueData league)
    {
        if (eventTiles.Count == 0)
        {
            yield break;
        }

        if (league != null)
        {
            // When BookID is null, the league's own ID is used, and GetEventTile(string) matches
            // it against books or chapters.
            PVEEventTileScript tile = GetEventTile(league.BookID ?? league.ID);
            if (tile != null)
            {
                yield return StartCoroutine(WaitForUI());
                yield return StartCoroutine(FocusingOnTile(tile));
                tile.OpenChapter(league);
            }
        }
    }

    #region Animation
    /// <summary>
    /// Stores the league as focus on the existing screen instance so its tile is scrolled to when
    /// this screen populates again. It then queues the cylinder map screen with menu type, league,
    /// difficulty and survivor flag.
    /// </summary>
    public static void ProceedToCylinderMap(LeagueData _league, MenuType mode, int _difficulty, bool isSurvivorStory = false)
    {
        ModeSelectPVEController modeSelect = MisaFen.Singleton<UIManager>.Instance.TryGetScreen<ModeSelectPVEController>();
        if (modeSelect != null && _league != null)
        {
            modeSelect.FocusLeague = _league;
        }

        UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
        info.Add("MenuType", MenuType.PVECylinderMap);
        info.Add("League", _league);
        info.Add("Difficulty", _difficulty);
        info.Add("isSurvivorStory", isSurvivorStory);
        MisaFen.Singleton<UIManager>.Instance.QueuePush(UIPrefabs.GetPrefab<UIScreen>("frontEnd_cylinder"), info);
    }
    #endregion

    /// <summary>
    /// Returns whether a matching tile exists. The scroll itself runs afterwards as a coroutine.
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
    /// Triggers the click on the first fight card tile whose league ID matches, and returns false
    /// when none does.
    /// </summary>
    public bool EnterFightCard(string leagueID)
    {
        for (int i = 0; i < fcTiles.Count; i++)
        {
            if (fcTiles[i].currentFightCard.League.ID == leagueID)
            {
                fcTiles[i].OnClick();
                return true;
            }
        }
        return false;
    }

    #region Culling
    // put on Scroll Rect OnValueChanged event instead of running it every frame
    public void OnScrollRectValueChanged(Vector2 value)
    {
        float scrollPosition = -ScrollRectAutoScroll.GetVerticalDenormalizedPosition(scrollRect);
        float cullHeight = scrollRect.viewport.GetSize().y / 2;
        float beginCull = scrollPosition + cullHeight * 2;

        float beginZero = 0;
        float endZero = 0;

        for (int i = 0; i < eventTiles.Count; i++)
        {
            PVEEventTileScript curTile = eventTiles[i];
            if (curTile.gameObject.activeSelf == false)
            {
                // Active tiles form a prefix of the pool, so the first inactive tile ends the
                // visible list.
                break;
            }

            beginZero = endZero;
            endZero = (i + 1) >= eventTiles.Count ? float.MaxValue : -scrollRect.transform.InverseTransformPoint(eventTiles[i + 1].transform.position).y;

            // culling
            if (beginCull < (beginZero))
            {
                for (int c = i; c < eventTiles.Count; c++)
                {
                    eventTiles[c].Cull = true;
                }
                break;
            }
            
            // culling
            else if (scrollPosition >= endZero)
            {
                curTile.Cull = true;
            }
            else
            {
                curTile.Cull = false;
            }
        }
    }
    #endregion
}
