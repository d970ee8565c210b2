/*
 * Shows the detail panel for one quest node on the cylinder map: match name, opponents, guaranteed
 * drop, three loot columns, star-based sim state, requirement text and the go, limited-play and
 * unlock buttons. PushRoutine reads the node from the screen info and Init passes it to
 * PopulatePVEPrep, which stores the node and difficulty, then fills the buttons, the quest panel
 * and the sim state in that order. OnClickGo hides the panel with a tween whose callback opens the
 * prematch with the stored quest. Replay limits come from the saved quest status dictionary; a
 * stored refresh time starts a countdown that re-reads progress when it ends. Buying back plays
 * goes through static fields shared by ProcessClickUnlockNode and RefreshPVELimit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PVEQuestInfoTileScript : UIScreen
{
    /// <summary>
    /// Sizes mLootRewardLists in Setup. The loot loop in PopulatePVEPrep indexes columns 0 to 2
    /// directly, in both mLootRewardLists and mLootRoots, so both need at least three entries.
    /// </summary>
    public static int LOOT_LIST_COUNT = 3;

    public const string prefabName = "frontEnd_event_info";

    /// <summary>
    /// Holds the same text as the key literal that PushRoutine uses to read the node from the
    /// screen info.
    /// </summary>
    public const string infoMapNodeData = "MapNodeData";

    [Header("PVE Quest Info")]
    public UITweenController ShowTween;

    public UITweenController HideTween;

    public GameObject opponenetGrid;

    public GameObject opponentTile;

    public LORNETIATextMeshProUGUI MatchName;

    public GameObject GuaranteedSpawnPoint;

    public GameObject GuaranteedEranedIcon;

    [SerializeField]
    private GameObject ButtonLensFlare;

    private GameObject ButtonPulseObject;

    public UIButtonArtSpawner goButtonArt;

    public Button ButtonGo;

    public Sprite ButtonGoActiveSprite;

    public Sprite ButtonGoActiveButCantplaySprite;

    public Sprite ButtonGoInactiveSprite;

    [Header("Requirmenets")]
    public GameObject RequirementGroup;

    public GameObject LockedGroup;

    public GameObject TimerGroup;

    [Header("Limited Plays")]
    public GameObject ButtonGoLimitedPlays;

    public GameObject ButtonUnlockNode;

    public LORNETIATextMeshProUGUI ExhaustedTimerText;

    public UIButtonArtSpawner limitedPlayButtonArt;

    public LORNETIATextMeshProUGUI PlaysRemainingText;

    public UIButtonArtSpawner unlockButtonArt;

    public LORNETIATextMeshProUGUI UnlockCostText;

    public LORNETIATextMeshProUGUI RefreshText;

    [Header("Loot")]
    public bool mInfoWindowActive;

    [SerializeField]
    private GameObject mRewardTilePrefab;

    [SerializeField]
    private GameObject mSimAvailableBGGroup;

    [SerializeField]
    private GameObject mSimProgressGroup;

    [SerializeField]
    private GameObject[] mLootRoots;

    [SerializeField]
    private AnimationCurve mLootScaleCurve;

    [SerializeField]
    private LORNETIATextMeshProUGUI mSimAvailText;

    [SerializeField]
    private Image[] mNodeStars_Empty;

    [SerializeField]
    private Image[] mNodeStars_Filled;

    [SerializeField]
    private Image mLootButtonImage;

    [SerializeField]
    private Sprite LootButtonSpriteAvail;

    [SerializeField]
    private Sprite LootButtonSpriteNotAvail;

    [SerializeField]
    private LORNETIATextMeshProUGUI mRewardButtonLabel;

    [Header("Item Requirement")]
    [SerializeField]
    private UIButtonArtSpawner requiredItemButtonArt;

    [SerializeField]
    private GameObject ButtonGoItemRequired;

    [SerializeField]
    private Image imageItemRequired;

    [SerializeField]
    private LORNETIATextMeshProUGUI tGoItemRequired;

    [Header("Requirement Tooltip")]
    [SerializeField]
    private UIToolTipController.Config toolTipConfig;

    [SerializeField]
    private GameObject toolTipRoot;

    private string requirementString;

    /// <summary>
    /// One list of tiles per loot column, created once in Setup. PopulatePVEPrep clears each column
    /// and then adds at most one tile to it.
    /// </summary>
    private List<ItemTileScript>[] mLootRewardLists;

    private MapNodeClass mMapNode;

    private string lastKnownMapNodeID;

    /// <summary>
    /// Set in PopulatePVEPrep(QuestData) when the quest's league is a fight card. UpdateSimState
    /// reads this flag and IsLTE to choose the persistent star lookup.
    /// </summary>
    private bool IsFC;

    /// <summary>
    /// Set in PopulatePVEPrep(QuestData) from the league's LimitedTimeLeague flag.
    /// </summary>
    private bool IsLTE;

    private bool SimAvailable;

    /// <summary>
    /// Filled through out parameters by PopulatePVEPrep(QuestData) and again by UpdateSimState. The
    /// value that decides SimAvailable comes from the UpdateSimState call.
    /// </summary>
    private int StarCount;

    /// <summary>
    /// Holds the handles of the loot cycling coroutines, so StopLootPrizeDisplay can stop all of
    /// them.
    /// </summary>
    private List<Coroutine> mLootPrizeCoroutines = new List<Coroutine>();

    /// <summary>
    /// Copied from the node's quest difficulty. It is passed to every progression lookup, to the
    /// prematch and to the loot popup.
    /// </summary>
    private int currentDifficulty;

    private GameObject mGuaranteedObj;

    private Coroutine mRefreshTimerCoroutine;

    /// <summary>
    /// Set by PopulatePVEPrep(QuestData) and cleared by both tween callbacks. After a close,
    /// IsQuestSelected and the other readers see null.
    /// </summary>
    private QuestData Quest { get; set; }

    /// <summary>
    /// Reads the stored node rather than the Quest property, so this still returns the quest after
    /// a tween callback has cleared Quest.
    /// </summary>
    public QuestData GetLastSelectedQuest()
    {
        if (mMapNode != null)
        {
            return mMapNode.Quest;
        }
        return null;
    }

    /// <summary>
    /// Creates the per-column lists only on the first call. Later calls keep the lists that already
    /// exist.
    /// </summary>
    public override void Setup()
    {
        if (mLootRewardLists == null)
        {
            mLootRewardLists = new List<ItemTileScript>[LOOT_LIST_COUNT];
            for (int i = 0; i < LOOT_LIST_COUNT; i++)
            {
                if (mLootRewardLists[i] == null)
                {
                    mLootRewardLists[i] = new List<ItemTileScript>();
                }
            }
        }
    }

    public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
    {
        // Init runs as soon as PushRoutine is called, before the base routine is returned to the
        // caller and enumerated.
        MapNodeClass node = info.TryGet<MapNodeClass>("MapNodeData");
        Init(node);
        return base.PushRoutine(info);
    }

    /// <summary>
    /// Resets the active flag so that the show tween plays. Stops any loot cycling left from an
    /// earlier quest, then fills the panel from the node.
    /// </summary>
    public void Init(MapNodeClass node)
    {
        mInfoWindowActive = false;
        StopLootPrizeDisplay();
        PopulatePVEPrep(node);
    }

    public override IEnumerator PopRoutine()
    {
        return base.PopRoutine();
    }

    public override void OnFocus()
    {
        // Re-reads the saved play count and refresh time each time this screen regains focus.
        UpdateReplayLimit();
        base.OnFocus();
    }

    public override void OnLostFocus()
    {
        base.OnLostFocus();
    }

    /// <summary>
    /// QuestSelected works as a lock. Once it is set here or in CloseEventInfo, more clicks do
    /// nothing until a tween callback clears it. A progression status whose enum value is zero also
    /// blocks the click.
    /// </summary>
    public void OnClickGo()
    {
        if (!Singleton<MapCylinderController>.Instance.QuestSelected && mMapNode.ProgressionStatus != 0)
        {
            // Hiding runs first, and its callback later opens the prematch. ShowPVEPrep then
            // spawns the click effect and records the active quest while Quest is still set.
            CloseEventInfo(true);
            ShowPVEPrep();
            Singleton<MapCylinderController>.Instance.QuestSelected = true;
            MapCylinderStackController mapCylinderStackController = Singleton<UIManager>.Instance.TryGetScreen<MapCylinderStackController>();
            if (mapCylinderStackController != null)
            {
                mapCylinderStackController.ShowSidebar(false);
            }
        }
    }

    /// <summary>
    /// Ends a plain close: releases the selection lock, clears Quest and destroys this screen's
    /// game object.
    /// </summary>
    private void TweenCallback()
    {
        Singleton<MapCylinderController>.Instance.QuestSelected = false;
        mInfoWindowActive = false;
        Quest = null;
        UnityEngine.Object.Destroy(base.gameObject);
    }

    /// <summary>
    /// Ends a close that continues to the prematch. Quest is handed over before it is cleared, and
    /// the object is not destroyed here.
    /// </summary>
    private void TweenCallbackWithProgression()
    {
        Singleton<MapCylinderController>.Instance.QuestSelected = false;
        mInfoWindowActive = false;
        PreventTweens = true;
        PreMatchController.OpenPvePrematch(Quest, currentDifficulty);
        Quest = null;
    }

    /// <summary>
    /// Does nothing unless the panel is active. QuestSelected stays true while the hide tween
    /// plays, and the chosen callback sets it back to false.
    /// </summary>
    public void CloseEventInfo(bool withProgression = false)
    {
        if (mInfoWindowActive)
        {
            Singleton<MapCylinderController>.Instance.QuestSelected = true;
            StopLootPrizeDisplay();
            if (withProgression)
            {
                HideTween.PlayWithCallback(TweenCallbackWithProgression, true);
            }
            else
            {
                HideTween.PlayWithCallback(TweenCallback, true);
            }
        }
    }

    /// <summary>
    /// Finds the screen under the one named "frontEnd_cylinder" and queues a pop back to that
    /// screen's type.
    /// </summary>
    public void CloseBackToCircuit()
    {
        UIScreen uIScreen = Singleton<UIManager>.Instance.UnderTargetScreen("frontEnd_cylinder");
        Singleton<UIManager>.Instance.QueuePopToScreen(uIScreen.GetType());
    }

    /// <summary>
    /// A tween reference that is null counts as not playing.
    /// </summary>
    public bool IsAnyTweenActive()
    {
        if (ShowTween != null && ShowTween.AnyTweenPlaying())
        {
            return true;
        }
        if (HideTween != null && HideTween.AnyTweenPlaying())
        {
            return true;
        }
        return false;
    }

    public override void Back()
    {
        CloseBackToCircuit();
    }

    /// <summary>
    /// Re-enables the 2D canvas and refills the panel from the stored node. mInfoWindowActive is
    /// left as it is, so the show tween is not replayed if the panel is still active. Then the
    /// cylinder is asked to move to the node's quest.
    /// </summary>
    public void ReSelectCurrentSelectedQuest()
    {
        Singleton<MapCylinderController>.Instance.SetActiveFor2DCanvas(true);
        if (mMapNode != null)
        {
            StopLootPrizeDisplay();
            PopulatePVEPrep(mMapNode);
            Singleton<MapCylinderController>.Instance.StartCylinderMoveAnimation(mMapNode.Quest.ID, 0.01f);
        }
    }

    /// <summary>
    /// The order matters here. The node and difficulty must be stored first, because
    /// UpdateGoButton, the quest overload and UpdateSimState all read them. The quest overload also
    /// sets IsFC and IsLTE before UpdateSimState uses them.
    /// </summary>
    public void PopulatePVEPrep(MapNodeClass mapNodeData)
    {
        mMapNode = mapNodeData;
        currentDifficulty = mapNodeData.Quest.Difficulty;
        lastKnownMapNodeID = mMapNode.qid;
        UpdateGoButton();
        PopulatePVEPrep(mapNodeData.Quest);
        UpdateSimState();
    }

    public void UpdateGoButton()
    {
        // The button is interactive for the UnlockedCantPlay, Unlocked and Completed statuses.
        // UpdateReplayLimit may later show or hide LockedGroup again.
        goButtonArt.UpdateButtonInteractivity(mMapNode.ProgressionStatus == MapProgression.UnlockedCantPlay || mMapNode.ProgressionStatus == MapProgression.Unlocked || mMapNode.ProgressionStatus == MapProgression.Completed);
        LockedGroup.SetActive(mMapNode.ProgressionStatus == MapProgression.Locked);
    }

    /// <summary>
    /// The Button is looked up on the parent of the reward label. With no label, or no Button
    /// there, nothing changes.
    /// </summary>
    public void SetSimButtonInteraction(bool _tf)
    {
        if (mRewardButtonLabel != null)
        {
            Button component = mRewardButtonLabel.transform.parent.GetComponent<Button>();
            if (component != null)
            {
                component.interactable = _tf;
            }
        }
    }

    public void UpdateSimState()
    {
        // Sim is reset to unavailable before the star count is read, so it only turns on when the
        // lookup below reaches three stars.
        SimAvailable = false;
        if (mSimProgressGroup != null)
        {
            mSimProgressGroup.SetActive(true);
        }
        if (mRewardButtonLabel != null)
        {
            mRewardButtonLabel.text = LORNETIALocalization.Get("!!SIM_LOOT_AND_SIM");
        }
        WPPVEProgressionData pVEProgressionData = Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData;
        // Fight-card and limited-time quests read the persistent star count; all other quests read
        // the normal count at the current difficulty.
        if (IsFC || IsLTE)
        {
            pVEProgressionData.GetQuestPersistentStarCount(currentDifficulty, mMapNode.Quest, out StarCount);
        }
        else
        {
            pVEProgressionData.GetQuestStarCount(currentDifficulty, mMapNode.Quest, out StarCount);
        }
        // With three or more stars, sim is available. Example: two stars show the progress group,
        // the not-available text and sprite, and two filled stars.
        if (StarCount >= 3)
        {
            SimAvailable = true;
        }
        mSimAvailableBGGroup.SetActive(SimAvailable);
        mSimProgressGroup.SetActive(!SimAvailable);
        if (SimAvailable)
        {
            mSimAvailText.text = LORNETIALocalization.Get("!!SIM_AVAILABLE");
            mLootButtonImage.sprite = LootButtonSpriteAvail;
        }
        else
        {
            mSimAvailText.text = LORNETIALocalization.Get("!!SIM_NOT_AVAILABLE");
            mLootButtonImage.sprite = LootButtonSpriteNotAvail;
        }
        UpdateStarForSim(mNodeStars_Empty, mNodeStars_Filled, StarCount);
    }

    /// <summary>
    /// With only the empty array, sprites are swapped in place. With both arrays, paired objects
    /// are toggled. Example: two stars over three slots show slots 0 and 1 as filled and slot 2 as
    /// empty. _stars must not be larger than the empty array, and the filled array must be at least
    /// as long. A null empty array changes nothing.
    /// </summary>
    public static void UpdateStarForSim(Image[] _images_Empty, Image[] _images_Filled, int _stars)
    {
        int i = 0;
        if (_images_Empty != null && _images_Filled == null)
        {
            for (; i < _stars; i++)
            {
                _images_Empty[i].sprite = Singleton<SharedSpritesHolder>.Instance.MapStarFilledSprite;
            }
            for (; i < _images_Empty.Length; i++)
            {
                _images_Empty[i].sprite = Singleton<SharedSpritesHolder>.Instance.MapStarEmptySprite;
            }
        }
        else if (_images_Empty != null && _images_Filled != null)
        {
            for (; i < _stars; i++)
            {
                _images_Empty[i].gameObject.SetActive(false);
                _images_Filled[i].gameObject.SetActive(true);
            }
            for (; i < _images_Empty.Length; i++)
            {
                _images_Empty[i].gameObject.SetActive(true);
                _images_Filled[i].gameObject.SetActive(false);
            }
        }
    }

    public void PopulatePVEPrep(QuestData quest)
    {
        if (!mInfoWindowActive)
        {
            ShowTween.Play();
        }
        mInfoWindowActive = true;
        // Reads the stored node's quest, not the parameter, so mMapNode must be set before this
        // overload runs.
        List<WrestlerItem> wrestlerListForEnterQuest = mMapNode.Quest.GetWrestlerListForEnterQuest();
        bool flag = mMapNode.Quest.CanFightThisMatch(wrestlerListForEnterQuest.ToArray());
        IsFC = false;
        if (quest.League != null && quest.League.IsFightCard)
        {
            IsFC = true;
        }
        IsLTE = false;
        if (quest.League != null && quest.League.LimitedTimeLeague)
        {
            IsLTE = true;
        }
        if (!IsFC)
        {
            for (int i = 0; i < quest.SetLoadouts.Count; i++)
            {
                if (quest.SetLoadouts[i] != null)
                {
                    WrestlerItem wrestlerItem = PVEPrepScreenController.BuildOpponentWrestler(quest.SetLoadouts[i]);
                    wrestlerItem.EquipOpponentSkin(quest.SetLoadouts[i].SkinVisualID);
                }
            }
        }
        else
        {
            Singleton<FightCardManager>.Instance.GetFightCardOfLeagueID(quest.League.ID);
        }
        Quest = quest;
        Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.GetQuestStarCount(currentDifficulty, Quest, out StarCount);
        // With the title bar enabled, the level number comes first. Example: LevelNo 4 gives "4  -
        // " followed by the localized level name.
        MatchName.text = (Singleton<TopMenuTitleBarController>.Instance.IsTitlebarEnabled() ? (Quest.LevelNo + "  -  " + LORNETIALocalization.Get(Quest.LevelName)) : LORNETIALocalization.Get(Quest.LevelName));
        // Runs after Quest is assigned above, because UpdateReplayLimit reads Quest.
        UpdateReplayLimit();
        if (!flag)
        {
            FightCard fightCardOfLeagueID2 = Singleton<FightCardManager>.Instance.GetFightCardOfLeagueID(Quest.League.ID);
            if (fightCardOfLeagueID2 != null)
            {
                PopulateFightCardReward(fightCardOfLeagueID2);
            }
            else if (Quest.GuaranteedDrop != null)
            {
                GameObject obj = UnityExtensions.InstantiateAsChild(GuaranteedSpawnPoint, UIPrefabs.GetPrefab("all_item_tile"));
                ItemTileScript component = obj.GetComponent<ItemTileScript>();
                component.Populate(Quest.GuaranteedDrop);
                GuaranteedEranedIcon.SetActive(false);
                GuaranteedSpawnPoint.GetComponent<CanvasGroup>().alpha = 1f;
            }
        }
        // The requirement group is shown only when the quest has a non-empty QuestRequirements
        // array.
        bool hasRequirements = quest != null && quest.QuestRequirements != null && quest.QuestRequirements.Length > 0;
        RequirementGroup.SetActive(hasRequirements);
        if (hasRequirements)
        {
            string text = string.Empty;
            // Empty IDs are skipped, and " + " is added only after text that is not empty.
            // Example: IDs A, an empty entry and B give "textA + textB".
            for (int j = 0; j < quest.QuestRequirements.Length; j++)
            {
                if (!string.IsNullOrEmpty(quest.QuestRequirements[j]))
                {
                    if (!string.IsNullOrEmpty(text) && j > 0)
                    {
                        text += " + ";
                    }
                    text += GetRequirementText(quest.QuestRequirements[j]);
                }
            }
            // The requirement text is already localized, and it is passed to
            // LORNETIALocalization.Get again in OnClickRequirementInfo.
            requirementString = text + " " + LORNETIALocalization.Get("!!WRESTLER_REQUIRED");
        }
        // Fills the guaranteed reward and the opponent tiles before the loot columns are built.
        PopulatePrepPanel();
        FightCard card = null;
        FightCardLootData fightCardLootData = null;
        // Fight-card loot data is fetched only for fight-card quests. The same flag picks the
        // reward source for every column below.
        bool isFightCard = IsFC;
        if (isFightCard && quest.League != null && quest.League.IsFightCard)
        {
            fightCardLootData = Singleton<FightCardManager>.Instance.GetFightCardLootData(Quest, out card);
        }
        // Each column is cleared and its tile objects are destroyed before it is refilled.
        for (int k = 0; k < 3; k++)
        {
            mLootRewardLists[k].Clear();
            mLootRoots[k].transform.DestroyAllChildren();
            RewardEntry[] array = null;
            if (!isFightCard)
            {
                // For ordinary quests, column k uses weight table k. The loop stops at the first
                // column past the table count, and a null table leaves its column empty.
                if (k >= Quest.WeightsTables.Count)
                {
                    break;
                }
                GachaWeightTable gachaWeightTable = Quest.WeightsTables[k];
                if (gachaWeightTable == null)
                {
                    continue;
                }
                array = gachaWeightTable.TopRewards;
            }
            else if (fightCardLootData != null && card != null)
            {
                array = fightCardLootData.GetAllPossibleRewards(card.GetOpponentTalent(quest.ID), k);
            }
            // Picks the first non-null entry whose item ID differs from the first tile of every
            // earlier column. Example: column 0 shows X and column 1 holds [X, Y], so Y is picked.
            // If every entry repeats, the last non-null entry is kept.
            RewardEntry rewardEntry = null;
            // Reached with a null array when the panel is a fight card but the fight card loot
            // data or the card is null, so the loop is skipped and the column stays empty.
            for (int l = 0; array != null && l < array.Length; l++)
            {
                if (array[l] == null)
                {
                    continue;
                }
                rewardEntry = array[l];
                bool repeatsEarlierColumn = false;
                for (int m = 0; m < k; m++)
                {
                    if (mLootRewardLists[m].Count > 0 && mLootRewardLists[m][0] != null && mLootRewardLists[m][0].rewardEntry.GetItemID() == rewardEntry.GetItemID())
                    {
                        repeatsEarlierColumn = true;
                        break;
                    }
                }
                if (!repeatsEarlierColumn)
                {
                    break;
                }
            }
            // At most one tile is made per column. It shows its number overlapping and opens the
            // loot popup when clicked.
            if (rewardEntry != null)
            {
                ItemTileScript itemTileScript = ItemTileScript.CreateItemTile(mLootRoots[k].transform);
                if (itemTileScript != null)
                {
                    itemTileScript.Populate(rewardEntry, ItemNumberOrientation.Overlapping, -1, null, OnClickLootShowRewards);
                    mLootRewardLists[k].Add(itemTileScript);
                }
            }
        }
        // While the tutorial block "Meta1_v2" is not complete, tries to start the
        // "Meta1_v2_EscapeNarrative" state, then checks the trigger for "frontEnd_cylinder".
        if (!Singleton<TutorialController>.Instance.IsBlockComplete("Meta1_v2"))
        {
            Singleton<TutorialController>.Instance.StartTutorialIfPrevStateComplete("Meta1_v2_EscapeNarrative");
        }
        Singleton<TutorialModuleController>.Instance.CheckTrigger("frontEnd_cylinder");
    }

    /// <summary>
    /// Looks up the same ID in three data managers and the trainer count, then uses the first that
    /// matches. An era or stable name comes first; a name containing "GROUP_CLASS" is looked up
    /// with "_SPRITE" added, and an empty name falls through. Then come the wrestler name, the
    /// group name and a trainer count above zero. Example: a count of 2 replaces "&lt;count&gt;"
    /// with "2". If nothing matches, the result is an empty string.
    /// </summary>
    public static string GetRequirementText(string stableOrWrestlerID)
    {
        if (string.IsNullOrEmpty(stableOrWrestlerID))
        {
            return string.Empty;
        }
        EraAndStableData data = DataManagerCore<EraAndStableDataManager, EraAndStableData>.Instance.GetData(stableOrWrestlerID);
        WrestlerData data2 = DataManagerCore<WrestlerDataManager, WrestlerData>.Instance.GetData(stableOrWrestlerID);
        SSGroupData data3 = DataManagerCore<SSGroupDataManager, SSGroupData>.Instance.GetData(stableOrWrestlerID);
        int num = -1;
        num = TrainerDataManager.GetRequiredTrainerCountForMatch(stableOrWrestlerID);
        if (data != null)
        {
            if (data.Name.IndexOf("GROUP_CLASS") != -1)
            {
                return LORNETIALocalization.Get(data.Name + "_SPRITE");
            }
            if (!string.IsNullOrEmpty(data.Name))
            {
                return LORNETIALocalization.Get(data.Name);
            }
        }
        if (data2 != null)
        {
            return LORNETIALocalization.Get(data2.Name);
        }
        if (data3 != null)
        {
            return LORNETIALocalization.Get(data3.Name);
        }
        if (num > 0)
        {
            string text = LORNETIALocalization.Get("!!TRAINER_REQUIRED_IN_QUESTMAP");
            return text.Replace("<count>", num.ToString());
        }
        return string.Empty;
    }

    private void UpdateReplayLimit()
    {
        // The saved status for this quest and difficulty. It can hold "played" and "refresh_time",
        // or be null when none is stored.
        Dictionary<string, object> questDictInStatusList = Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.GetQuestDictInStatusList(currentDifficulty, Quest);
        // All three tests need difficulty above zero, so the limited-play layout is used exactly
        // when currentDifficulty is above zero.
        bool flag = currentDifficulty > 0;
        if (mMapNode.ProgressionStatus == MapProgression.Completed && currentDifficulty > 0)
        {
            flag = true;
        }
        if (questDictInStatusList != null && questDictInStatusList.ContainsKey("refresh_time") && currentDifficulty > 0)
        {
            flag = true;
        }
        // An item requirement comes before the limited-play logic. When SetItemRequiredText
        // returns true, only the item button replaces the go button.
        if (QuestDataManagerBase<QuestDataManager>.SetItemRequiredText(Quest, currentDifficulty, requiredItemButtonArt))
        {
            ButtonGo.gameObject.SetActive(false);
            ButtonGoItemRequired.SetActive(true);
        }
        else if (flag)
        {
            ButtonGo.gameObject.SetActive(false);
            ButtonGoLimitedPlays.SetActive(true);
            ButtonUnlockNode.SetActive(false);
            LockedGroup.SetActive(false);
            TimerGroup.SetActive(false);
            if (questDictInStatusList != null)
            {
                if (questDictInStatusList.ContainsKey("played"))
                {
                    // The remaining plays are ReplayLimit minus played. Example: a limit of 3 with
                    // 1 played leaves 2, formatted as a fraction of 1 and 2. With 3 played, 0
                    // remain, so the unlock button and LockedGroup are shown instead.
                    int num = TFUtils.LoadInt(questDictInStatusList, "played");
                    int num2 = Quest.ReplayLimit - num;
                    if (num2 > 0)
                    {
                        LockedGroup.gameObject.SetActive(false);
                        RefreshText.gameObject.SetActive(true);
                        limitedPlayButtonArt.UpdateButtonPriceIcon(null);
                        string priceDisplay = UnityUtils.FormatPriceFraction(1, num2);
                        limitedPlayButtonArt.UpdateButtonPriceText(LORNETIALocalization.Get("!!PVE_PLAYS_COUNT").Replace("<val1>", priceDisplay));
                    }
                    else
                    {
                        ButtonGoLimitedPlays.SetActive(false);
                        ButtonUnlockNode.SetActive(true);
                        LockedGroup.gameObject.SetActive(true);
                        RefreshText.gameObject.SetActive(false);
                    }
                }
                else if (!questDictInStatusList.ContainsKey("played") && questDictInStatusList.ContainsKey("refresh_time"))
                {
                    // A refresh time with no play count means no plays are used yet, so the label
                    // uses the full ReplayLimit.
                    int num3 = Quest.ReplayLimit;
                    limitedPlayButtonArt.UpdateButtonPriceIcon(null);
                    string priceDisplay2 = UnityUtils.FormatPriceFraction(1, num3);
                    limitedPlayButtonArt.UpdateButtonPriceText(LORNETIALocalization.Get("!!PVE_PLAYS_COUNT").Replace("<val1>", priceDisplay2));
                }
                // A stored refresh time shows the timer and prices the unlock button at
                // RefreshCost against the current hard-currency balance.
                if (questDictInStatusList.ContainsKey("refresh_time"))
                {
                    TimerGroup.SetActive(true);
                    string date = TFUtils.LoadString(questDictInStatusList, "refresh_time");
                    // DateTime.Parse throws a FormatException on text it cannot parse.
                    DateTime refreshDate = DateTime.Parse(date);
                    string priceDisplay3 = UnityUtils.FormatPriceFraction(Quest.RefreshCost, Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.HardCurrency);
                    unlockButtonArt.UpdateButtonPriceText(priceDisplay3);
                    // Each call stops the earlier countdown coroutine before starting a new one.
                    // OnFocus and the refresh callback both call this method, so only one timer
                    // runs at a time.
                    if (mRefreshTimerCoroutine != null)
                    {
                        StopCoroutine(mRefreshTimerCoroutine);
                    }
                    mRefreshTimerCoroutine = StartCoroutine(UpdateRefreshTimerCo(refreshDate));
                }
                else
                {
                    // Without a refresh time, the label is set from the full ReplayLimit.
                    int replayLimit = Quest.ReplayLimit;
                    string priceDisplay4 = UnityUtils.FormatPriceFraction(1, replayLimit);
                    limitedPlayButtonArt.UpdateButtonPriceText(LORNETIALocalization.Get("!!PVE_PLAYS_COUNT").Replace("<val1>", priceDisplay4));
                }
            }
            else
            {
                // With no stored status, the limited-play button is made non-interactive, and its
                // label shows the full limit.
                limitedPlayButtonArt.UpdateButtonInteractivity(false);
                int replayLimit2 = Quest.ReplayLimit;
                string priceDisplay5 = UnityUtils.FormatPriceFraction(1, replayLimit2);
                limitedPlayButtonArt.UpdateButtonPriceText(LORNETIALocalization.Get("!!PVE_PLAYS_COUNT").Replace("<val1>", priceDisplay5));
            }
        }
    }

    /// <summary>
    /// Ticks once per second against server UTC time and shows whole seconds left; the cast
    /// truncates, so 90.7 becomes 90. At or after the refresh time, it shows zero, waits one more
    /// second and exits. Then it asks for fresh progress, whose callback redraws the buttons. That
    /// may start a new countdown if a refresh time is still stored.
    /// </summary>
    private IEnumerator UpdateRefreshTimerCo(DateTime refreshDate)
    {
        bool timeLeft = true;
        while (timeLeft)
        {
            DateTime serverTimeUtc = TFUtils.ServerTimeUtc;
            double totalSeconds = (refreshDate - serverTimeUtc).TotalSeconds;
            double num = 0.0;
            if (totalSeconds > 0.0)
            {
                ExhaustedTimerText.text = LORNETIALocalization.Get("!!ENDS");
                num = totalSeconds;
            }
            if (num > 0.0)
            {
                ExhaustedTimerText.text = PlayerInfoScript.BuildSeasonDaysString((int)num);
            }
            else
            {
                ExhaustedTimerText.text = PlayerInfoScript.BuildSeasonDaysString(0);
                timeLeft = false;
            }
            yield return new WaitForSeconds(1f);
        }
        Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.RefreshPVEProgress(QuestInfo_RefreshPVEProgress_CompleteCallback);
    }

    /// <summary>
    /// Redraws the go button and replay limit whatever success or the dictionary hold.
    /// </summary>
    private void QuestInfo_RefreshPVEProgress_CompleteCallback(bool success, Dictionary<string, object> dict)
    {
        UpdateGoButton();
        UpdateReplayLimit();
    }

    /// <summary>
    /// Groups opponents across all waves by form ID, so two copies of one form become one tile with
    /// two enemies. Fight-card opponents come from the card, indexed by quest ID and then by wave
    /// and slot, and those lists must cover every index. Other quests build wrestlers from their
    /// loadouts, and null loadouts are skipped. Groups are sorted by MaxPower from highest to
    /// lowest, and only the first five are shown.
    /// </summary>
    public void RefreshOpponentTiles(QuestData _q)
    {
        Dictionary<string, PreMatchController.EnemyListItem> dictionary = new Dictionary<string, PreMatchController.EnemyListItem>();
        FightCard fightCard = (_q.League.IsFightCard ? Singleton<FightCardManager>.Instance.GetFightCardOfLeagueID(Quest.League.ID) : null);
        List<List<WrestlerItem>> list = ((fightCard == null) ? null : fightCard.Opponents[_q.ID]);
        for (int i = 0; i < _q.Waves.Count; i++)
        {
            WaveData waveData = _q.Waves[i];
            for (int j = 0; j < waveData.Loadouts.Count; j++)
            {
                WrestlerItem wrestlerItem = null;
                if (list != null)
                {
                    wrestlerItem = list[i][j];
                }
                else
                {
                    QuestLoadoutData questLoadoutData = waveData.Loadouts[j];
                    if (questLoadoutData != null)
                    {
                        wrestlerItem = new WrestlerItem(questLoadoutData);
                    }
                }
                if (wrestlerItem != null)
                {
                    if (!dictionary.ContainsKey(wrestlerItem.Form.ID))
                    {
                        dictionary[wrestlerItem.Form.ID] = new PreMatchController.EnemyListItem(wrestlerItem);
                    }
                    else
                    {
                        dictionary[wrestlerItem.Form.ID].AddEnemy(wrestlerItem);
                    }
                }
            }
        }
        List<PreMatchController.EnemyListItem> list2 = new List<PreMatchController.EnemyListItem>();
        foreach (KeyValuePair<string, PreMatchController.EnemyListItem> item in dictionary)
        {
            list2.Add(item.Value);
        }
        list2.Sort((PreMatchController.EnemyListItem a, PreMatchController.EnemyListItem b) => b.MaxPower.CompareTo(a.MaxPower));
        opponenetGrid.transform.DestroyAllChildren();
        for (int k = 0; k < list2.Count && k < 5; k++)
        {
            GameObject gameObject = UnityExtensions.InstantiateAsChild(opponenetGrid.transform, opponentTile);
            gameObject.SetActive(true);
            PreMatchOpponentTileScript component = gameObject.GetComponent<PreMatchOpponentTileScript>();
            if (component != null)
            {
                component.Populate(list2[k]);
            }
        }
    }

    /// <summary>
    /// Needs at least two tiles, because it waits one frame at a time until tile 1 has a
    /// CanvasGroup. Tile 0 starts visible, and the others start hidden at scale zero. Each cycle
    /// waits _wait seconds (the start offset first, then StayDuration), then crossfades the current
    /// tile into the next one, wrapping to 0 after the last.
    /// </summary>
    private IEnumerator SwitchLootPrize(List<ItemTileScript> _list, float _wait = 0f)
    {
        int count = 0;
        float FadeDuration = 0.2f;
        float StayDuration = 4f;
        CanvasGroup canvas = null;
        CanvasGroup canvas_next = null;
        Transform animGo = null;
        Transform animGo_next = null;
        while (canvas == null)
        {
            canvas = _list[1].gameObject.GetComponentInChildren<CanvasGroup>();
            yield return null;
        }
        for (int i = 0; i < _list.Count; i++)
        {
            canvas = _list[i].gameObject.GetComponentInChildren<CanvasGroup>();
            canvas.alpha = ((i != 0) ? 0f : 1f);
            if (i > 0)
            {
                animGo = canvas.gameObject.transform;
                animGo.localScale = new Vector3(0f, 0f, 1f);
            }
        }
        while (true)
        {
            canvas = _list[count].gameObject.GetComponentInChildren<CanvasGroup>();
            animGo = canvas.gameObject.transform;
            count++;
            if (count >= _list.Count)
            {
                count = 0;
            }
            canvas_next = _list[count].gameObject.GetComponentInChildren<CanvasGroup>();
            animGo_next = canvas_next.gameObject.transform;
            yield return new WaitForSeconds(_wait);
            float totaltime = 0f;
            float delayedTime = 0f;
            while (canvas_next.alpha < 1f)
            {
                // The current tile fades and shrinks to zero over FadeDuration*0.5 = 0.1 s. The
                // next tile's alpha is clamp(t/0.2 - 0.5), so it starts at 0.1 s, reaches 0.5 at
                // 0.2 s and is full at 0.3 s. Its scale follows mLootScaleCurve, floored at zero.
                totaltime += Time.deltaTime;
                delayedTime = Mathf.Clamp(totaltime / FadeDuration - 0.5f, 0f, 1f);
                canvas.alpha -= Time.deltaTime / (FadeDuration * 0.5f);
                canvas_next.alpha = delayedTime;
                float num = Mathf.Max(0f, mLootScaleCurve.Evaluate(delayedTime));
                float num2 = Mathf.Max(0f, 1f - totaltime / (FadeDuration * 0.5f));
                animGo.localScale = new Vector3(num2, num2, 1f);
                animGo_next.localScale = new Vector3(num, num, 1f);
                yield return null;
            }
            _wait = StayDuration;
        }
    }

    private void PopulatePrepPanel()
    {
        PopulateMatchInfo();
        RefreshOpponentTiles(Quest);
    }

    /// <summary>
    /// Clears the spawn point first, so only one guaranteed tile is shown. A fight card shows its
    /// own reward. Otherwise a guaranteed drop is shown, dimmed to 0.5 alpha with the earned icon
    /// once the quest has any stars at this difficulty. Without either, the icon is hidden and the
    /// alpha is 1.
    /// </summary>
    public void PopulateMatchInfo()
    {
        GuaranteedSpawnPoint.transform.DestroyAllChildren();
        FightCard fightCardOfLeagueID = Singleton<FightCardManager>.Instance.GetFightCardOfLeagueID(Quest.League.ID);
        if (fightCardOfLeagueID != null)
        {
            PopulateFightCardReward(fightCardOfLeagueID);
        }
        else if (Quest.GuaranteedDrop != null)
        {
            if (mGuaranteedObj != null)
            {
                UnityEngine.Object.Destroy(mGuaranteedObj);
            }
            GameObject gameObject = UnityExtensions.InstantiateAsChild(GuaranteedSpawnPoint, UIPrefabs.GetPrefab("all_item_tile"));
            gameObject.GetComponent<ItemTileScript>().Populate(Quest.GuaranteedDrop);
            Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.GetQuestStarCount(currentDifficulty, Quest, out var stars);
            bool active = stars > 0;
            GuaranteedEranedIcon.SetActive(active);
            GuaranteedSpawnPoint.GetComponent<CanvasGroup>().alpha = (active ? 0.5f : 1f);
        }
        else
        {
            GuaranteedEranedIcon.SetActive(false);
            GuaranteedSpawnPoint.GetComponent<CanvasGroup>().alpha = 1f;
        }
    }

    private void StartLootPrizeDisplay()
    {
        for (int i = 0; i < mLootRewardLists.Length; i++)
        {
            List<ItemTileScript> list = mLootRewardLists[i];
            if (list.Count > 1)
            {
                // Start offsets are 0.5 s, 2.0 s and 3.5 s for columns 0, 1 and 2, so the columns
                // change at different times. Only lists with more than one tile get a coroutine.
                mLootPrizeCoroutines.Add(StartCoroutine(SwitchLootPrize(mLootRewardLists[i], 1.5f * (float)i + 0.5f)));
            }
        }
    }

    /// <summary>
    /// Stops every stored handle and empties the list. With no handles stored, it does nothing.
    /// </summary>
    private void StopLootPrizeDisplay()
    {
        foreach (Coroutine mLootPrizeCoroutine in mLootPrizeCoroutines)
        {
            StopCoroutine(mLootPrizeCoroutine);
        }
        mLootPrizeCoroutines.Clear();
    }

    private void Update()
    {
    }

    /// <summary>
    /// Returns false while the panel is inactive or after a callback cleared Quest. Otherwise it
    /// compares the quest IDs.
    /// </summary>
    public bool IsQuestSelected(string _qid)
    {
        if (!mInfoWindowActive)
        {
            return false;
        }
        if (Quest == null)
        {
            return false;
        }
        return Quest.ID == _qid;
    }

    private void ShowPVEPrep()
    {
        bool flag = false;
        GameObject obj = null;
        // Boss nodes get the boss click effect. Other nodes get the normal effect, with each
        // particle system coloured by GetVFXColor at indexes 0, 1, 2 in child order.
        MapCylinderNodeScript questNode = Singleton<MapCylinderController>.Instance.GetQuestNode(Quest.ID);
        if (questNode != null && questNode.MapNodeData != null)
        {
            flag = questNode.MapNodeData.IsBoss;
        }
        if (flag)
        {
            obj = UnityExtensions.InstantiateAsChild(base.gameObject.transform, Singleton<MapCylinderController>.Instance.BossQuestClickVFX);
        }
        else
        {
            obj = UnityExtensions.InstantiateAsChild(base.gameObject.transform, Singleton<MapCylinderController>.Instance.QuestClickVFX);
            ParticleSystem[] componentsInChildren = obj.GetComponentsInChildren<ParticleSystem>();
            if (questNode != null)
            {
                int num = 0;
                ParticleSystem[] array = componentsInChildren;
                foreach (ParticleSystem particleSystem in array)
                {
                    ParticleSystem.MainModule main = particleSystem.main;
                    main.startColor = questNode.GetVFXColor(num++);
                }
            }
        }
        // The effect is placed at the clicked tile's projected UI position when there is one, and
        // moved to this screen's layer so it draws with it.
        if (MapCylinderNodeScript.ClickedTile != null)
        {
            obj.transform.position = MapCylinderNodeScript.ClickedTile.GetProjectedUIPos();
        }
        obj.ChangeLayer(base.gameObject.layer);
        // Records the active quest and the cylinder's current league, and marks the state as not
        // PVP, for the prematch that follows.
        Singleton<PlayerInfoScript>.Instance.StateData.SetActiveQuest(Quest, Singleton<MapCylinderController>.Instance.CurrentLeague);
        Singleton<PlayerInfoScript>.Instance.StateData.IsPVP = false;
    }

    /// <summary>
    /// Finds the quest's index in the card league's quest list; the last match wins, and the index
    /// is 0 if none is found. Example: the third quest uses Items[2], and with only two items no
    /// tile is made.
    /// </summary>
    private void PopulateFightCardReward(FightCard card)
    {
        FightCardRewardsData rewardTier = card.GetRewardTier();
        int num = 0;
        for (int i = 0; i < card.League.Quests.Count; i++)
        {
            if (card.League.Quests[i] == Quest)
            {
                num = i;
            }
        }
        if (rewardTier.Items.Length > num)
        {
            // An ArgumentException while building or populating the reward tile is swallowed, so
            // the panel shows no reward tile.
            try
            {
                RewardEntry rewardEntry = new RewardEntry(rewardTier.Items[num].stringID, null, null);
                GameObject gameObject = UnityExtensions.InstantiateAsChild(GuaranteedSpawnPoint, UIPrefabs.GetPrefab("all_item_tile"));
                gameObject.GetComponent<ItemTileScript>().Populate(rewardEntry);
            }
            catch (ArgumentException)
            {
            }
        }
        // Dims the reward and shows the earned icon once the quest has any stars at this
        // difficulty, the same way as the guaranteed drop.
        Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.GetQuestStarCount(currentDifficulty, Quest, out var stars);
        bool active = stars > 0;
        GuaranteedEranedIcon.SetActive(active);
        GuaranteedSpawnPoint.GetComponent<CanvasGroup>().alpha = (active ? 0.5f : 1f);
    }

    public void OnClickLootShowRewards(GameObject go)
    {
        OnClickShowRewards();
    }

    /// <summary>
    /// The popup mode is SIM_AVAILABLE or SIM_NOT_AVAILABLE, following SimAvailable from the last
    /// UpdateSimState.
    /// </summary>
    public void OnClickShowRewards()
    {
        LootInfoMode mode = LootInfoMode.LOOT;
        if (SimAvailable)
        {
            mode = LootInfoMode.SIM_AVAILABLE;
        }
        else
        {
            mode = LootInfoMode.SIM_NOT_AVAILABLE;
        }
        LootInfoController.CreateLootInfoPopup(Quest, mode, currentDifficulty);
    }

    /// <summary>
    /// Hides the map sidebar before the base class handles the menu change.
    /// </summary>
    public override void OnMenuChange(EventDelegate.Callback completionCallback)
    {
        MapCylinderStackController mapCylinderStackController = Singleton<UIManager>.Instance.TryGetScreen<MapCylinderStackController>();
        if (mapCylinderStackController != null)
        {
            mapCylinderStackController.ShowSidebar(false);
        }
        base.OnMenuChange(completionCallback);
    }

    /// <summary>
    /// These statics are shared by every instance. ProcessClickUnlockNode writes them, and
    /// RefreshPVELimit and the offer callback read them, so each new call replaces the earlier
    /// values.
    /// </summary>
    protected static Action yesClick = null;

    protected static QuestData unlockQuest = null;

    protected static MessageCallback compCallback = null;

    /// <summary>
    /// Builds the prompt from RefreshCost and the hard-currency name. It passes itself as the
    /// repeat action, so after a cash pack purchase the whole flow runs again and checks the
    /// balance again.
    /// </summary>
    public void OnClickUnlockNode()
    {
        CurrencyData data = DataManagerCore<CurrencyDataManager, CurrencyData>.Instance.GetData("HardCurrency");
        string text = LORNETIALocalization.Get("!!PVE_UNLOCK_NODE_CONFIRM");
        text = text.Replace("<val1>", Quest.RefreshCost + " " + data.CurrencyName);
        // The progress read again after a buy-back shows the play bought back here.
        Singleton<ICMultiplayer>.Instance.pveProgressCallbackAfterReplayRefresh = QuestInfo_RefreshPVEProgress_CompleteCallback;
        ProcessClickUnlockNode(text, Quest, OnClickUnlockNode);
    }

    public static void ProcessClickUnlockNode(string _str, QuestData _q, Action _repeteAction, MessageCallback _compCallback = null)
    {
        yesClick = _repeteAction;
        compCallback = _compCallback;
        unlockQuest = _q;
        // A balance of RefreshCost or more is asked to confirm; less goes to the cash pack offer.
        if (Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.HardCurrency >= unlockQuest.RefreshCost)
        {
            Singleton<SimplePopupController>.Instance.ShowPrompt(LORNETIALocalization.Get("!!BUTTON_CONFIRM"), _str, delegate
            {
                RefreshPVELimit();
            });
            return;
        }
        // The offer asks only for the shortfall. Example: a cost of 50 with a balance of 20 offers
        // 30.
        int hardCurrency = unlockQuest.RefreshCost - Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.HardCurrency;
        string title = LORNETIALocalization.Get("!!CURRENCY_CASH_ACCESS_LOOT");
        StorePackOfferPopup.ShowCashPackOffer(hardCurrency, title, delegate
        {
            yesClick();
        }, new WPAnalyticsManager.ProposalContext(WPAnalyticsManager.ProposalLocationType.loot, "loot"));
    }

    /// <summary>
    /// Reads the statics set by ProcessClickUnlockNode, so it only works after that call. The
    /// blocking wait is registered before Execute, so it is in place when the server op starts.
    /// </summary>
    public static void RefreshPVELimit()
    {
        int bookDifficulty = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.GetBookDifficulty(unlockQuest.League);
        TFServerOp serverOp = Multiplayer.Multiplayer.RefreshPVELimitByHC(Singleton<SessionManager>.Instance.theSession, unlockQuest.League.BookID, bookDifficulty, unlockQuest.League.ID, unlockQuest.ID, compCallback);
        Singleton<ICMultiplayer>.Instance.BlockTillMessage(3157, null, serverOp);
        serverOp.Execute();
    }

    /// <summary>
    /// Hides the map sidebar before the base screen closes.
    /// </summary>
    public override void CloseScreen()
    {
        MapCylinderStackController mapCylinderStackController = Singleton<UIManager>.Instance.TryGetScreen<MapCylinderStackController>();
        if (mapCylinderStackController != null)
        {
            mapCylinderStackController.ShowSidebar(false);
        }
        base.CloseScreen();
    }

    /// <summary>
    /// Shows the tooltip at toolTipRoot. Nothing is shown until a quest with requirements has set
    /// requirementString.
    /// </summary>
    public void OnClickRequirementInfo()
    {
        if (!string.IsNullOrEmpty(requirementString))
        {
            string message = LORNETIALocalization.Get(requirementString);
            Singleton<UIToolTipController>.Instance.Show(toolTipRoot, toolTipConfig, message);
        }
    }
}
