/*
 * Shows the current gacha events as tiles in a multi-view scroller and opens the details screen
 * for the tile the player picks. Populate rebuilds the tile data from the event data manager,
 * sorted by priority, wires each tile's click and fill callbacks, and records where the last timed
 * event sits so that Update can show or hide an indicator for timed events past the visible cells.
 * A click takes GachaManager's cached detail info, or requests it first, then queues the details
 * screen and saves a visit time in PlayerPrefs that later decides the tile's new flag. A currency
 * ID passed on push, or an active tutorial, steers the list to one tile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using MisaFen;
using TMPro;

public class GachaMainController : UIScreen
{

    #region Consts
    public const string prefabName = "frontEnd_gacha_main";

    // info keys
    public const string infoGotoByCurrency = "gotoCurrency";
    #endregion

    #region variables
    [Header("Gacha Controller")]

    [SerializeField]
    private MultiViewScrollerController scrollerController;
    [SerializeField]
    private ScrollRect gachaTileParentScrollRect;
    [SerializeField]
    private Image eventBackground;

    [SerializeField]
    private UITweenController showOffScreenLootIndicator;

    [SerializeField]
    private UITweenController hideOffScreenLootIndicator;

    /// <summary>
    /// Data index of the last limited-time event with a visible timer in the sorted list; -1 means
    /// none, and because no cell index is below -1 the off-screen indicator then stays hidden.
    /// </summary>
    private int lastLimitedTimeEventDataIndex = -1;

    /// <summary>
    /// Prefix of the PlayerPrefs key that stores a limited-time event's last visit; the event ID is
    /// appended to it.
    /// </summary>
    private const string GACHA_EVENT_LAST_VISIT_PREFIX = "Gacha_Event_Last_Visit_";

    /// <summary>
    /// Tile data handed to the scroller, in ascending priority order; null until the first
    /// Populate.
    /// </summary>
    private GachaTileData[] scrollerData = null;
    private bool offScreenLootIndicatorShowing = false;

    /// <summary>
    /// Set by a tile click and cleared only in OnFocus, so further clicks are ignored until the
    /// screen regains focus.
    /// </summary>
    private bool gachaSelected = false;

    /// Sounds
    public AudioClip detailsSound;

    #endregion

    #region Init

    public bool IsPopulated
    {
        get { return (scrollerData != null); }
    }
    public override void Setup()
    {}

    public override IEnumerator PushRoutine(ScreenInfo info)
    {
        // Force @2x background, probably too much work for artists to fix the deep issue. This will create empty ODLs anyway.
        Singleton<GlobalBGScreenFadeController>.Instance.SetODLBackground("UI/Backgrounds/BG_Gacha");

        string gotoCurrencyByID = null;
        if (info != null)
        {
            if (info.KeyExists("debugTest"))
            {
                // Debug testing
            }

            gotoCurrencyByID = info.TryGet<string>(infoGotoByCurrency);
        }

        yield return new WaitForSeconds(0.2f);

        Populate();

        // When a currency ID was passed, opens the first tile in priority order whose event uses
        // that currency; tiles lacking an event or currency are skipped.
        if (!string.IsNullOrEmpty(gotoCurrencyByID))
        {
            for (int i = 0; i < scrollerData.Length; ++i)
            {
                GachaTileData tile = scrollerData[i];
                if (tile.eventStatus != null && tile.eventStatus.Event != null &&
                    tile.eventStatus.Event.Currency != null &&
                    tile.eventStatus.Event.Currency.ID == gotoCurrencyByID)
                {
                    // The screen is still being pushed at this point, so DoGotoGacha waits for the
                    // UI manager to go idle before opening the tile.
                    StartCoroutine(DoGotoGacha(tile));
                    break;
                }
            }
        }

        WPAnalyticsManager.Instance.TriggerInterstitialForLeanPlum("trigger.interstitial_gacha_list", string.Empty, string.Empty);

        yield return base.PushRoutine(info);
    }

    public override void PostPush()
    {
        base.PostPush();
        // Dirty the icon in top bar.
        Singleton<TopMenuController>.Instance.UpdateTopIconSprite(MenuType.Gacha);
    }

    /// Called when the current screen is change to this
    //  Force an update when this screens comes back to focus
    //  Fix for TF-5238
    public override void OnFocus()
    {
        // Force @2x background, probably too much work for artists to fix the deep issue. This will create empty ODLs anyway.
        Singleton<GlobalBGScreenFadeController>.Instance.SetODLBackground("UI/Backgrounds/BG_Gacha");

        // Clears the click guard so the list accepts a new pick after returning from the details
        // screen.
        gachaSelected = false;
        base.OnFocus();

        Populate();
    }

    private void Update()
    {
        UpdateOffScreenLootIndicator();
    }

    /// <summary>
    /// Compares the data index of the last active cell with lastLimitedTimeEventDataIndex and plays
    /// a tween only when the result changes. Example: with the last timed event at index 5 and
    /// cells 0 to 3 active, 3 &lt; 5 shows the indicator; once cell 5 is last it hides. With one or
    /// no active cells it is hidden.
    /// </summary>
    private void UpdateOffScreenLootIndicator()
    {
        bool hasTileOffScreen = false;

        GameObject[] activeCells = scrollerController.GetActiveCells();
        if (activeCells.Length > 1)
        {
            // Find if the last cell has more events rolling. If yes, show off screen indicator
            ScrollerTileCellView tileView = activeCells[activeCells.Length - 1].GetComponent<ScrollerTileCellView>();
            hasTileOffScreen = tileView.dataIndex < lastLimitedTimeEventDataIndex;
        }

        if (hasTileOffScreen != offScreenLootIndicatorShowing)
        {
            // The opposite tween is stopped and reset first if still running, so the two never
            // play together.
            if (offScreenLootIndicatorShowing)
            {
                if (showOffScreenLootIndicator != null && showOffScreenLootIndicator.AnyTweenPlaying())
                {
                    showOffScreenLootIndicator.StopAndReset();
                }
                if (hideOffScreenLootIndicator != null)
                {
                    hideOffScreenLootIndicator.Play();
                }

                offScreenLootIndicatorShowing = false;
            }
            else
            {
                if (hideOffScreenLootIndicator != null && hideOffScreenLootIndicator.AnyTweenPlaying())
                {
                    hideOffScreenLootIndicator.StopAndReset();
                }
                if (showOffScreenLootIndicator != null)
                {
                    showOffScreenLootIndicator.Play();
                }

                offScreenLootIndicatorShowing = true;
            }
        }
    }

    #endregion

    #region Publics
    public GameObject GetGachaGameObject(string _id, bool _check_with_all_lower_case = false)
    {
        GachaTileScript tile = GetGachaTileScript(_id, _check_with_all_lower_case);
        if (!tile)
        {
            return null;
        }
        return tile.gameObject;
    }

    /// <summary>
    /// Searches every GachaTileScript under the scroller's container, inactive ones included, so
    /// only instantiated tiles can be found. With the lower-case flag only the tile's ID is
    /// lowered, so _id must already be lower case: "Event_A" becomes "event_a" and matches only
    /// "event_a".
    /// </summary>
    public GachaTileScript GetGachaTileScript(string _id, bool _check_with_all_lower_case = false)
    {
        GameObject scrollerContainer = scrollerController.GetContainerRoot;
        if (scrollerContainer != null)
        {
            GachaTileScript[] tiles = scrollerContainer.GetComponentsInChildren<GachaTileScript>(true);

            foreach (GachaTileScript tile in tiles)
            {
                string id = tile.GetGachaID();
                if (_check_with_all_lower_case)
                {
                    id = id.ToLower();
                }

                if (string.Equals(id, _id))
                {
                    return tile;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Matches by event ID in scrollerData, so Populate must have run first; returns the first
    /// match or null.
    /// </summary>
    public GachaTileData GetGachaTileData(string _id)
    {
        foreach (GachaTileData tileData in scrollerData)
        {
            if (string.Equals(tileData.eventStatus.Event.ID, _id))
            {
                return tileData;
            }
        }
        return null;
    }

    public bool CenteringCell(string _gacha_event_id)
    {
        GachaTileData target_data = GetGachaTileData(_gacha_event_id);
        if (target_data != null)
        {
            scrollerController.CenteringCell(target_data);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Gathers events like Populate, optionally dropping limited-time gachas, then sorts by
    /// ascending priority; List.Sort is not stable, so equal priorities may come out in any order.
    /// </summary>
    public static List<GachaEventStatus> GetAvailableLootEvents(bool _skipLimitedTimeGacha)
    {
        List<GachaEventStatus> available_events = new List<GachaEventStatus>();
        List<GachaEventStatus> all_events = DataManagerCore<GachaEventDataManager, GachaEventData>.Instance.GetCurrentEvents();
        foreach (GachaEventStatus ges in all_events)
        {
            if (_skipLimitedTimeGacha && ges.LimitedTimeGacha)
            {
                continue;
            }
            else
            {
                available_events.Add(ges);
            }
        }

        // sort
        available_events.Sort(
            (GachaEventStatus x, GachaEventStatus y) =>
            {
                return x.Event.Priority.CompareTo(y.Event.Priority);
            }
        );

        return available_events;
    }

    #endregion

    #region Private Functions

    /// <summary>
    /// Every event with a background texture issues a load into the same Image, in the data
    /// manager's order rather than the sorted order.
    /// </summary>
    public void Populate()
    {
        // Populate scroller data
        List<GachaEventStatus> available_events = new List<GachaEventStatus>();
        List<GachaEventStatus> all_events = DataManagerCore<GachaEventDataManager, GachaEventData>.Instance.GetCurrentEvents();
        foreach (GachaEventStatus ges in all_events) {
            // Load event background
            string gachaEventBackground = ges.Event.EventBackgroundTexture;
            if (!string.IsNullOrEmpty(gachaEventBackground))
            {
                LORNETIAResourceManager.Instance.LoadOnDemandLooseTextureToImage(gachaEventBackground, eventBackground);
            }
            available_events.Add(ges);
        }

        // sort
        available_events.Sort(
            (GachaEventStatus x, GachaEventStatus y) =>
            {
                return x.Event.Priority.CompareTo(y.Event.Priority);
            }
        );

        // count is the tile's position in the sorted array; the last limited-time event seen
        // leaves its position in lastLimitedTimeEventDataIndex for the indicator check.
        int count = 0;
        scrollerData = new GachaTileData[available_events.Count];
        foreach (GachaEventStatus es in available_events)
        {
            GachaTileData data = new GachaTileData();
            data.eventStatus = es;
            data.isNew = IsGachaNew(es);
            data.onClick += OnClickGachaTile;
            data.DataPopulateCallback += PopulateGachaTile;

            if (IsLimitedTimeEvent(es))
            {
                lastLimitedTimeEventDataIndex = count;
            }

            scrollerData[count++] = data;
        }

        scrollerController.SetData(scrollerData);
        scrollerController.Reset();

        TutorialState tutorialState = TutorialController.GetActiveState();
        if (tutorialState != null)
        {
            StartCoroutine(CenteringTutorialTarget(tutorialState));
        }
    }

    /// <summary>
    /// Retries every frame until it finds the tutorial's target tile: first by the target name for
    /// the "Gacha" keyword matched against event IDs, otherwise by resolving the first target
    /// string to scene objects and reading the first one's tile data. It ends without centering
    /// once no tutorial is active, even on the pass that found the tile. Afterwards the scroll rect
    /// is disabled so the target stays in view.
    /// </summary>
    private IEnumerator CenteringTutorialTarget(TutorialState tutorialState)
    {
        GachaTileData tile = null;
        while (tile == null)
        {
            string target = Singleton<TutorialController>.Instance.GetTargetNameByKeyworkd(tutorialState, "Gacha");
            if (!string.IsNullOrEmpty(target))
            {
                tile = UnityExtensions.Find(scrollerData, o => o.eventStatus.Event.ID == target);
            }
            else
            {
                string target_string;
                string keyword;
                tutorialState.GetTargetStrings(0, out keyword, out target_string);

                GameObject[] targetItems = Singleton<TutorialController>.Instance.FindTargetObj(target_string);
                if (targetItems != null && targetItems.Length > 0)
                {
                    GachaTileScript tileScript = targetItems[0].GetComponent<GachaTileScript>();
                    if (tileScript != null)
                    {
                        tile = tileScript.Data;
                    }
                }
            }

            if (tile == null)
            {
                yield return null;
            }

            if (!TutorialController.Instance.IsAnyTutorialActive())
            {
                yield break;
            }
        }

        if (tile != null && tile != null)
        {
            scrollerController.CenteringCell(tile);
            gachaTileParentScrollRect.enabled = false;
        }
    }

    /// <summary>
    /// Waits at least one frame, then until the UI manager is neither busy nor holding queued
    /// screens, so the simulated click queues the details screen after the pending push.
    /// </summary>
    private IEnumerator DoGotoGacha(GachaTileData dat)
    {
        do
        {
            yield return null;
        }
        while (Singleton<UIManager>.Instance.isScreenBusy || Singleton<UIManager>.Instance.QueueCount > 0);

        OnClickGachaTile(dat);
    }

    public void MenuShowFunc()
    {
        Populate();
    }

    void OnClickGachaTile(GachaTileData data)
    {
        if (gachaSelected)
        {
            return;
        }
        gacha_data = data;
        GetGachaDetails();
        gachaSelected = true;
    }

    /// <summary>
    /// Shared between GetGachaDetails and its callback: the detail info found so far and the tile
    /// being opened.
    /// </summary>
    GachaDetailInfo gacha_info = null;
    GachaTileData gacha_data = null;
    /// <summary>
    /// A cached record for the event calls the callback at once; otherwise details are requested
    /// from the server with OnGetGachaDetails as callback.
    /// </summary>
    public void GetGachaDetails()
    {
        gacha_info = Singleton<GachaManager>.Instance.Exist(gacha_data.eventStatus.Event.ID);

        if (gacha_info == null)
        {
            Singleton<GachaManager>.Instance.GetGachaDetails(OnGetGachaDetails);
        }
        else
        {
            OnGetGachaDetails(true, null);
        }
    }

    /// <summary>
    /// On success, looks the info up again if it was not cached, clears the new flag, saves the
    /// visit and queues the details screen. On failure nothing changes, so gachaSelected stays set
    /// until OnFocus.
    /// </summary>
    void OnGetGachaDetails(bool success, Dictionary<string, object> dict)
    {
        if (success)
        {
            if (gacha_info == null)
            {
                gacha_info = Singleton<GachaManager>.Instance.Exist(gacha_data.eventStatus.Event.ID);
            }
            // Clear indicator
            gacha_data.isNew = false;
            SaveGachaVisitNow(gacha_data.eventStatus);

            ScreenInfo scrInfo = new ScreenInfo();
            scrInfo.Add("eventStatus", gacha_data.eventStatus);
            scrInfo.Add("eventInfo", gacha_info);
            Singleton<UIManager>.Instance.QueuePush(UIPrefabs.GetPrefab<UIScreen>("frontEnd_gacha_details"), scrInfo);
            Singleton<LORNETIASoundPlayer>.Instance.PlayOneShot(detailsSound);

            gacha_data = null;
        }
    }

    /// <summary>
    /// Fill callback for a cell; does nothing when the data is not GachaTileData or the object has
    /// no GachaTileScript.
    /// </summary>
    void PopulateGachaTile(EnhancedUI.EnhancedScroller.EnhancedScrollerCellView _cellview, ScrollerDataBase _data, GameObject _go)
    {
        GachaTileData data = _data as GachaTileData;

        GachaTileScript tile = _go.GetComponent<GachaTileScript>();
        if (tile != null && data != null)
        {
            tile.Populate(data);
        }
    }

    /// <summary>
    /// Limited-time gachas with a hidden timer count as ordinary events for the new flag, visit
    /// saving and the indicator.
    /// </summary>
    private bool IsLimitedTimeEvent(GachaEventStatus status)
    {
        return !status.Event.HideTimer && status.LimitedTimeGacha;
    }

    /// <summary>
    /// Only limited-time events can be new: when never visited, when the stored visit no longer
    /// parses, or when the last visit came before the event's start. Example: a visit saved at
    /// 09:00 for an event starting at 10:00 gives Compare &lt; 0, so the tile shows as new.
    /// </summary>
    private bool IsGachaNew(GachaEventStatus status)
    {
        if (IsLimitedTimeEvent(status))
        {
            string event_last_visit_key = GACHA_EVENT_LAST_VISIT_PREFIX + status.Event.ID;
            if (PlayerPrefs.HasKey(event_last_visit_key))
            {
                // Parsed with the current culture, the same culture SaveGachaVisitNow formats
                // with. A stored value that no longer parses counts as not visited.
                System.DateTime lastVisit;
                if (!System.DateTime.TryParse(PlayerPrefs.GetString(event_last_visit_key), out lastVisit))
                {
                    return true;
                }
                return (System.DateTime.Compare(lastVisit, status.Event.StartTime) < 0);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Stores the local current time as a culture-formatted string under the event's key for
    /// IsGachaNew to read back.
    /// </summary>
    private void SaveGachaVisitNow(GachaEventStatus status)
    {
        if (IsLimitedTimeEvent(status))
        {
            string event_last_visit_key = GACHA_EVENT_LAST_VISIT_PREFIX + status.Event.ID;
            PlayerPrefs.SetString(event_last_visit_key, System.DateTime.Now.ToString());
        }
    }
    #endregion
}
