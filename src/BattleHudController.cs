/*
 * Drives the battle heads-up display as a scene singleton. It plays turn banners, shows combo and
 * gem counters and damage or heal numbers, updates the brawl timer, fills the consumable slots,
 * opens the character info popup and sends the back button to the pause menu. Awake swaps in the
 * prefabs returned by the prefab manager, and Start caches the pin meter and registers the back
 * handler. Init is then called to clear the damage labels and turn on widgets for the current
 * mode. The health-countdown loot flows share one count of in-flight fly effects, raised on launch
 * and lowered by completion callbacks, which callers poll until it reaches zero.
 */
using System.Collections.Generic;
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;

public class BattleHudController : Singleton<BattleHudController>
{
    [System.Serializable]
    public class ComboCounterInfo
    {
        public UITweenController[] tweenControllers;
        public UITweenController hideTweenController;
        public TMPro.LORNETIATextMeshProUGUI label;
    }

    public GameObject GemMatchPrefabContainer;
    public GameObject[] BlastMatchFXPrefabList;

    /// <summary>
    /// Number of loot icons reserved so far for the health countdown. Only
    /// IncrementHealthCountdownLootIconCount raises it, and UpdateSpawnLootGems walks the icons up
    /// to this count.
    /// </summary>
    public int healthCountdownLootIconCount { get; private set; }

    public float DebugFillAmount = 3f;
    public float PauseEnemyAbilityUse = 0.500f;

    [Header("Player & Opponent Tile Grids")]
    public UnityEngine.UI.LayoutGroup PlayerTileGrid;
    public UnityEngine.UI.LayoutGroup OppTileGrid;

    public GameObject PlayerTeammateCharRoot;
    public GameObject OppTeammateCharRoot;

    public Transform PlayerInactiveCharGrid;
    public Transform OppInactiveCharGrid;

    public Transform PlayerKilledCharGrid;
    public Transform OppKilledCharGrid;

    public GameObject PlayerCharTilePrefab;
    public GameObject OppCharTilePrefab;

    public GameObject PlayerInactiveCharTilePrefab;
    public GameObject OppInactiveCharTilePrefab;

    public LORNETIATextMeshProUGUI PlayerCDTurnsText;
    public LORNETIATextMeshProUGUI OppCDTurnsText;

    public UITweenController PlayerCDStartTween;
    public UITweenController OppCDStartTween;

    public UITweenController PlayerCDOverTween;
    public UITweenController OppCDOverTween;

    [Space(10f)]
    [Header("Holo-HUD Updated Members")]

    public HeroPortraitScript ActivePlayerPortrait;
    public HeroPortraitScript ActiveEnemyPortrait;

    public Transform EnemyAbilityHelpSpawnTarget;
    public Transform PlayerAbilityHelpSpawnTarget;

    public Transform AbilityControllersSpawnTarget;
    public Transform TeamControllersSpawnTarget;

    [Space(10f)]

    public DamageIndicator WrestlerDamageIndicatorPrefab;
    public Transform[] WrestlerDamageIndicatorParents;

    public GameObject RPSAdvantagePrefab;
    public GameObject RPSAdvantagePrefab_lowres;

    public HealthBarNotch healthBarNotchPrefab;
    public HealthBarNotchIcon healthBarNotchIconPrefab;
    public HealthBarNotchIcon healthCountdownLootIconPrefab;
    public Transform healthCountdownLootIconParent;
    public GameObject healthCountdownFxPrefab;

    public TeamBarController teamHealthBar;

    public LootGemCounter lootCounter;

    public BattleSuperstarInfoPopupController[] wrestlerInfoPopups;
    public Transform[] wrestlerInfoPopupParents;

    public UITweenController PlayerTurnBannerShow;
    public UITweenController OpponentTurnBannerShow;

    public UITweenController PlayerAbilityTrayShow;
    public UITweenController OpponentAbilityTrayShow;

    public UITweenController YouWinBannerTween;
    public UITweenController YouLoseBannerTween;

    public BattleHudController.ComboCounterInfo[] ComboCounters;
    public UITweenController showPinnedIconTween;
    public UITweenController hidePinnedIconTween;
    public UITweenController hidePinnedIconTween_MatchOver;
    public BattleHudController.ComboCounterInfo[] GemCounters;
    public UITweenController[] showHealthCriticalTweens;
    public UITweenController[] hideHealthCriticalTweens;
    public UITweenController healthCountdownTween;
    public UITweenController healthCountdownDoneTween;
    public UITweenController removeLootDisplayTween;
    public UITweenController showWrestlerFightFade;
    public UITweenController hideWrestlerFightFade;
    public UITweenController pulseRedScreenTween;

    /// <summary>
    /// MatchCount, RandomMatchCount, TriggerFlow, FillBarTickSpeed and ForceGemType are public
    /// inspector values; of these, the code here only sets TriggerFlow, in Update when the T key is
    /// pressed.
    /// </summary>
    public Transform[] ComboCounter;
    public int MatchCount;
    public bool RandomMatchCount;
    public bool TriggerFlow;
    public float FillBarTickSpeed;
    public ProtoGemEnum ForceGemType;

    public GameObject dangerOverlay;
    public GameObject pinnedIcon;
    public GameObject pinnedIconInfo;
    public GameObject pinnedDamageModifierParent;
    public GameObject pinnedDamagePrefab;
    public TMPro.LORNETIATextMeshProUGUI pinnedMessage;
    public UnityEngine.UI.Image pinnedImage;
    public TMPro.LORNETIATextMeshProUGUI pinnedCounter;
    public TMPro.LORNETIATextMeshProUGUI turnCounter;
    public TMPro.LORNETIATextMeshProUGUI pinnedMessage_New;
    public TMPro.LORNETIATextMeshProUGUI pinnedDamageLeft;
    public TMPro.LORNETIATextMeshProUGUI[] TurnCounterBig;
    public TMPro.LORNETIATextMeshProUGUI[] damageLabels;
    public TMPro.LORNETIATextMeshProUGUI[] damageLabels_PinMeter;
    public TMPro.LORNETIATextMeshProUGUI[] damageLabels_HealthBar;
    public TMPro.LORNETIATextMeshProUGUI[] damageLabels_Ladder;

    public TMPro.LORNETIATextMeshProUGUI[] extraTurnLabels;
    public UnityEngine.GameObject submissionIcon;
    public UnityEngine.UI.Image submissionImage;
    public TMPro.LORNETIATextMeshProUGUI submissionCounter;

    public UITweenController showSubmissionMessageTween;
    public UITweenController hideSubmissionMessageTween;

    public UITweenController opponentSwitchHideTween;
    public UITweenController opponentSwitchShowTween;
    public UnityEngine.UI.Button[] opponentTagButtons;
    public UITweenController[] opponentPartnerReadyShowTweens;
    public UITweenController[] opponentPartnerReadyHideTweens;

    public UITweenController playerSwitchHideTween;
    public UITweenController playerSwitchShowTween;
    public UnityEngine.UI.Button[] playerTagButtons;
    public UITweenController[] playerPartnerReadyShowTweens;
    public UITweenController[] playerPartnerReadyHideTweens;
    public UITweenController[] playerPartnerReadyShowTweensPt2;

    public UnityEngine.UI.Image refereeKickoutImage;
    public UnityEngine.Sprite refereeKickoutSprite1;
    public UnityEngine.Sprite refereeKickoutSprite2;

    public AudioClip[] pinCountSounds;

    private PinMeter _pinMeter;
    /// <summary>
    /// Read-only; the field is filled in Start from the first PinMeter found among this object's
    /// children, so it is unset before Start runs.
    /// </summary>
    public PinMeter pinMeter
    {
        get { return _pinMeter; }
    }

    public AudioClip GemInfoShowSound;
    public AudioClip GemInfoHideSound;
    public AudioClip TagReadySound;
    public AudioClip LootFlySound;

    public float musicFilter;
    public float sfxFilter;
    public float musicLevel;
    public AudioMixer masterMixer;

    public TMPro.LORNETIATextMeshProUGUI SubmissionMessageText;

    public UnityEngine.UI.Button pauseButton;

    public UnityEngine.UI.Button consumButton;
    public UnityEngine.GameObject consumEmptyPrompt;
    public UnityEngine.GameObject[] consumTileParents;
    public UnityEngine.GameObject consumTilePrefab;

    public UnityEngine.GameObject FFBrawlTimerObject;
    public UnityEngine.GameObject FFBrawlOverObject;
    public LORNETIATextMeshProUGUI FFBrawlTimerText;
    public LORNETIATextMeshProUGUI FFBrawlHelpText;

    public GameObject[] TextToFitScale;

    [Header("SS Info")]
    [SerializeField] GameObject CharInfo_Attach;
    BattleCharInfoPopupController CharInfoScript = null;
    [SerializeField] GameObject SSInfo_Player_Attach;
    [SerializeField] GameObject SSInfo_Opp_Attach;

    /// <summary>
    /// Popups queued by ClosePopupWhenMatchOver. Update keeps trying to remove them each frame
    /// while the match-over lock is set and drops each one once its removal succeeds.
    /// </summary>
    private List<MisaFen.SimplePopupController.PopupData> popupsToClose = new List<MisaFen.SimplePopupController.PopupData>();

    bool inAbilitySequence = false;
    bool inSubmissionSequence = false;
    bool playingAnimation = false;
    AbilityState animationAbility;
    private int displayPinnedGemCount = 0;      // The number to display next to pin meter, Will be updated along the way with setting DisplayPinnedGemCount
    private int pinnedTotalFillAmount = 0;      // The total amount to put in the pin meter for the WHOLE thing..
    Vector3 origPinnedIconPosition = Vector3.zero;
    Vector3 origPinnedIconLadderPosition = Vector3.zero;
    /// <summary>
    /// opponentPartnerReadyShown and playerPartnerReadyShown hold whether each side's partner-ready
    /// tweens are on screen.
    /// </summary>
    bool opponentPartnerReadyShown = false;
    bool playerPartnerReadyShown = false;
    bool pinnedIconActive = false;
    /// <summary>
    /// Portrait slots for up to five members of each team.
    /// </summary>
    HeroPortraitScript[] UserHeroPortraits = new HeroPortraitScript[5];
    HeroPortraitScript[] OppHeroPortraits = new HeroPortraitScript[5];

    /// <summary>
    /// Inspector default of 91 units up on the y axis.
    /// </summary>
    public Vector3 pinnedIconDefensiveOffset = new Vector3(0.0f, 91.0f, 0.0f);
    List<GameObject> stackedPinnedDamageObjects = new List<GameObject>();

    /// <summary>
    /// Template for the per-cell numbers in ShowDamageOrHeal; while it is null that method returns
    /// without showing anything.
    /// </summary>
    GemDamageIndicator gemDamageIndicator = null;

    UnityEngine.Object[] activeCameras = null;

    float healthCountdownDelay = 0;
    int healthCountdownLootIconIndex = 0;
    /// <summary>
    /// The icons that LaunchFXForLootIcon targets and UpdateSpawnLootGems later hides and flies
    /// onto the grid, in index order.
    /// </summary>
    List<HealthBarNotchIcon> healthCountdownLootIcons = new List<HealthBarNotchIcon>();
    /// <summary>
    /// Compared against zero by IsHealthCountdownTweening; HealthCountdownTweenDone lowers it by
    /// one.
    /// </summary>
    int healthCountdownTweenCount = 0;

    /// <summary>
    /// Three consumable tiles, one per slot parent. They are created the first time
    /// PopulateConsumableSlotsOnHud runs and reused after that.
    /// </summary>
    private ConsumableTileScript[] mConsumableTiles = new ConsumableTileScript[3];

    private bool mUseLowVFX = false;

    // True if Init() has already been called.
    private bool initDone = false;

    // Used for NEW ability help popup
    HUDPlayerAbilityHelpScript playerAbilityHelpScript = null;
    HUDEnemyAbilityFlyoutScript enemyAbilityHelpScript = null;

    #region ABILITY INFO INSPIRED
    [Header("MM -- Ability Inspiration")]
    public UITweenController AbilityInsipredShowTween;
    public UITweenController AbilityInsipredHideTween;
    public float CriticalShowLength = 1.3f;
    public float TimeToShowAbilityInspired = 2.0f;
    public GameObject AbilityInspiredParent;
    /// <summary>
    /// Tracks the last request given to PlayAbilityInspiredTween, so a second hide in a row does
    /// not replay the hide tween.
    /// </summary>
    private bool isHidden = false;
    #endregion
    #region Public Functions and Properties
    public int DisplayPinnedGemCount
    {
        get { return displayPinnedGemCount; }
        set { displayPinnedGemCount = value; }
    }

    public int PinnedTotalFillAmount
    {
        get { return pinnedTotalFillAmount; }
        set { pinnedTotalFillAmount = value; }
    }

    /// <summary>
    /// Set to 1 in Start.
    /// </summary>
    public float abilityFillAmountScale { get; set; }

    /// <summary>
    /// Returns null when the player has no active quest; otherwise it returns the pin-meter label
    /// set. The health-bar and ladder sets are never returned here.
    /// </summary>
    public TMPro.LORNETIATextMeshProUGUI[] DamageLabels
    {
        get
        {
            if (Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest == null)
                return null;
            return damageLabels_PinMeter;
        }
    }

    /// <summary>
    /// Both components are fetched from this object, so the HUD must carry a Canvas and a
    /// CanvasScaler, or the call throws.
    /// </summary>
    public void EnableBattleHudCanvas(bool enable)
    {
        GetComponent<Canvas>().enabled = enable;
        GetComponent<UnityEngine.UI.CanvasScaler>().enabled = enable;
    }
    /// <summary>
    /// Null entries in the array are skipped; Init calls this with false.
    /// </summary>
    public void EnableTextToFitScale(bool enable)
    {
        foreach (GameObject item in TextToFitScale)
        {
            if (item != null)
                item.SetActive(enable);
        }
    }

    /// <summary>
    /// Prefab references are replaced with the prefab manager's returned objects before base.Awake
    /// registers the singleton. mUseLowVFX is also cached here from the device check.
    /// </summary>
    protected override void Awake()
    {
        mUseLowVFX = KFFLODManager.IsLowEndDevice();
        WrestlerDamageIndicatorPrefab = LORNETIAPrefabManager.Instance.FixPrefab(WrestlerDamageIndicatorPrefab, false) as DamageIndicator;
        RPSAdvantagePrefab = LORNETIAPrefabManager.Instance.FixPrefab(RPSAdvantagePrefab, false) as GameObject;
        RPSAdvantagePrefab_lowres = LORNETIAPrefabManager.Instance.FixPrefab(RPSAdvantagePrefab_lowres, false) as GameObject;
        base.Awake();
    }

    /// <summary>
    /// The pinned icon's starting local position is captured before anything moves it. The
    /// back-button handler registered here is removed in OnDestroy.
    /// </summary>
    private void Start()
    {
        _pinMeter = GetComponentInChildren<PinMeter>();
        abilityFillAmountScale = 1.0f;

        if (pinnedIcon != null)
        {
            origPinnedIconPosition = pinnedIcon.transform.localPosition;
        }

        BackButtonManager.Instance.AddBackCall(OnBackButton);
        SetBackgroundForLOD();
    }

    /// <summary>
    /// Runs only on low-end devices. It looks up the background by its absolute scene path and does
    /// nothing if that object is missing.
    /// </summary>
    private void SetBackgroundForLOD()
    {
        if (KFFLODManager.IsLowEndDevice())
        {
            GameObject background = GameObject.Find("/UI_Battle_HUD/Background_Ring");
            if (background != null)
            {
                // Some static stuff we can get rid of, but keep the Ring_Color geo since it is swappable
                foreach (Transform child in background.transform)
                {
                    if (child.gameObject.name != "Ring_Color")
                        child.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// The HasInstance check avoids creating or touching a back-button manager that is already gone
    /// during teardown.
    /// </summary>
    protected override void OnDestroy()
    {
        if (BackButtonManager.HasInstance)
        {
            BackButtonManager.Instance.RemoveBackCall(OnBackButton);
        }
        base.OnDestroy();
    }

    // Remove the pause menu
    public void DestroyPauseMenu()
    {
        // Removing the pause button anyways
        if (pauseButton != null && pauseButton)
        {
            GameObject.Destroy(pauseButton.gameObject);
            pauseButton = null;
        }

        if (BattlePauseController.HasInstance)
        {
            BattlePauseController.Instance.DestroyPauseMenu();
        }
    }

    /// <summary>
    /// Call once the battle is set up. The four label arrays must be assigned, because foreach over
    /// a null array throws; null entries inside them are skipped. Enabling the brawl timer object
    /// here is what lets UpdateBrawlTimer do any work.
    /// </summary>
    public void Init()
    {
        initDone = true;

        if (WPGame.IsInTutorialQuest())
            DestroyPauseMenu();

        if (Singleton<PlayerInfoScript>.Instance.StateData.IsFactionFeud)
        {
            FFBrawlTimerObject.SetActive(true);
        }

        EnableTextToFitScale(false);

        foreach (TMPro.LORNETIATextMeshProUGUI dl in damageLabels)
        {
            if (dl != null)
            {
                dl.text = string.Empty;
                dl.gameObject.SetActive(false);
            }
        }
        foreach (TMPro.LORNETIATextMeshProUGUI dl in damageLabels_PinMeter)
        {
            if (dl != null)
            {
                dl.text = string.Empty;
                dl.gameObject.SetActive(false);
            }
        }
        foreach (TMPro.LORNETIATextMeshProUGUI dl in damageLabels_HealthBar)
        {
            if (dl != null)
            {
                dl.text = string.Empty;
                dl.gameObject.SetActive(false);
            }
        }
        foreach (TMPro.LORNETIATextMeshProUGUI dl in damageLabels_Ladder)
        {
            if (dl != null)
            {
                dl.text = string.Empty;
                dl.gameObject.SetActive(false);
            }
        }
        if (pinnedMessage != null)
            pinnedMessage.gameObject.SetActive(false);
        if (pinnedImage != null)
            pinnedImage.gameObject.SetActive(false);
        if (pinnedCounter != null)
            pinnedCounter.gameObject.SetActive(false);

    }

    /// <summary>
    /// The callback is handed to the message controller's hide of the opponent-turn message, not to
    /// the banner tweens. Each banner is optional, and playSounds reaches only the turn banner.
    /// </summary>
    public void ShowPlayerTurnTween(EventDelegate.Callback callback, bool playSounds = true)
    {
        BattleMessagesController.Instance.HideOpponentTakingTurn(callback);

        // Show the player turn banner
        if (PlayerTurnBannerShow != null)
            PlayerTurnBannerShow.Play(playSounds);
        if (PlayerAbilityTrayShow != null)
            PlayerAbilityTrayShow.Play();
    }

    /// <summary>
    /// Mirror of ShowPlayerTurnTween. The callback goes to the opponent-turn message, and the
    /// banner and tray tweens play with default arguments.
    /// </summary>
    public void ShowOpponentTurnTween(EventDelegate.Callback callback)
    {
        BattleMessagesController.Instance.ShowOpponentTakingTurn(callback);

        if (OpponentTurnBannerShow != null)
            OpponentTurnBannerShow.Play();
        if (OpponentAbilityTrayShow != null)
            OpponentAbilityTrayShow.Play();
    }

    void HideUIWhenWinOrLose()
    {
    }

    void HideUIWhenWinning()
    {
        HideUIWhenWinOrLose();
    }



    public void StartHealthCountdown()
    {
    }

    /// <summary>
    /// Lowers the shared count that IsHealthCountdownTweening reads.
    /// </summary>
    void HealthCountdownTweenDone()
    {
        healthCountdownTweenCount--;
    }

    public bool IsHealthCountdownTweening()
    {
        return healthCountdownTweenCount > 0;
    }

    /// <summary>
    /// teamHealthBar must be assigned; the done tween is optional.
    /// </summary>
    public void EndHealthCountdown()
    {
        teamHealthBar.gameObject.SetActive(false);
        if (healthCountdownDoneTween != null)
            healthCountdownDoneTween.Play();
    }

    public void PopulateHoloHUD()
    {
    }


    public void PopulateHeroHUD()
    {
    }

    /// <summary>
    /// Does nothing until the session reports ready. While WPGame's match-over lock is set, each
    /// frame closes the pause menu and retries the queued popup removals.
    /// </summary>
    void Update()
    {
        if (!SessionManager.Instance.IsReady())
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.T))
        {
            TriggerFlow = true;
        }

        UpdateBrawlTimer();

        if (WPGame.Instance.matchOverPauseLock)
        {
            if (BattlePauseController.HasInstance)
            {
                BattlePauseController.Instance.ClosePauseMenu();
            }
            int count = popupsToClose.Count;
            // Walks backwards so RemoveAt does not shift entries not yet visited. A popup whose
            // removal fails stays queued for the next frame.
            for (int i = count - 1; i >= 0; --i)
            {
                if (SimplePopupController.Instance.RemovePopup(popupsToClose[i]))
                {
                    popupsToClose.RemoveAt(i);
                }
            }
        }

        UpdateAllPortraits();
    }

    void UpdateAllPortraits()
    {
    }

    /// <summary>
    /// FFBrawlTimerObject must be assigned, since it is read before any other check. The timer
    /// stays idle unless Init activated it and a current faction feud exists. Once the remaining
    /// time is zero or below, it shows the localized ended text in red along with the ended help
    /// text.
    /// </summary>
    void UpdateBrawlTimer()
    {
        if (!FFBrawlTimerObject.activeSelf || Singleton<FactionFeudManager>.Instance == null || Singleton<FactionFeudManager>.Instance.curFactionFeud == null)
            return;

        double battleDurationRemainingSeconds = Singleton<FactionFeudManager>.Instance.warTimeLeftInFeud;

        // Count down timer
        if (battleDurationRemainingSeconds > 0)
        {
            FFBrawlTimerText.text = Singleton<FactionFeudManager>.Instance.warTimeLeftInFeudInString;
        }
        else
        {
            FFBrawlTimerText.text = LORNETIALocalization.Get("!!ENDED");
            FFBrawlTimerText.color = Color.red;
            FFBrawlHelpText.text = LORNETIALocalization.Get("!!FF_BRAWL_TIMER_HELP_ENDED");
        }
    }

    /// <summary>
    /// Nothing is closed here; Update handles the queue once the match-over lock is set.
    /// </summary>
    public void ClosePopupWhenMatchOver(SimplePopupController.PopupData popupData)
    {
        popupsToClose.Add(popupData);
    }

    public Vector3 CalcTargetPosition(Component target, GameObject flyObj)
    {
        return Vector3.zero;
    }

    /// <summary>
    /// Camera lookup happens only on the first call; later calls keep the cached array.
    /// </summary>
    public void OnStartGame()
    {
        if (activeCameras == null)
        {
            activeCameras = GameObject.FindObjectsOfType(typeof(Camera));
        }
    }

    /// <summary>
    /// Scans the match's indices for the given gem type in order and returns the first cell whose
    /// block is not rainbow and has a counter above zero. For example, indices [rainbow, counter 0,
    /// counter 2] return the third cell. Returns null when no cell qualifies.
    /// </summary>
    private PZGameGridCell GetMainGemInMatch(GemMatch gemMatch, GemType matchGemType)
    {
        List<int> gemIndices = gemMatch.GetGemIndices(matchGemType);

        // Heuristic: Choose the first non-rainbow block with counter > 0
        foreach (int gemIndex in gemIndices)
        {
            PZGameGridCell gridCell = gemMatch.matches[gemIndex];
            if (gridCell != null && gridCell.block != null && gridCell.block.gemType != GemType.Rainbow && gridCell.block.Counter > 0)
            {
                return gridCell;
            }
        }
        return null;
    }

    public AbilityFillTileScript GetAbilityTile(AbilityState ability)
    {
        return null;
    }

    /// <summary>
    /// Passes only the ability and fill amount on to BattleHUDControllerATL; effectsOnly, gemType
    /// and calculationOnly have no effect here.
    /// </summary>
    public int FillAbilityMeter(AbilityState ability, float fillAmount, bool effectsOnly, GemType gemType, bool calculationOnly = false)
    {
        return BattleHUDControllerATL.Instance.FillAbilityMeter(ability, fillAmount);
    }

    public void PopulateMoveTiles(PlayerType player)
    {
    }

    public void TriggerCancel()
    {
    }

    void SubmissionAnimDoneCallback()
    {
        inSubmissionSequence = false;
    }

    public bool IsInAbilitySequence()
    {
        return inAbilitySequence;
    }

    public bool IsInSubmissionSequence()
    {
        return inSubmissionSequence;
    }

    /// <summary>
    /// Damage goes to the indicator as a positive amount; ShowHealText negates its input, so
    /// healing 30 arrives as -30.
    /// </summary>
    public void ShowDamageText(int damageAmount, int playerIndex)
    {
        ShowDamageOrHealText(damageAmount, playerIndex);
    }

    public void ShowHealText(int healAmount, int playerIndex)
    {
        ShowDamageOrHealText(-healAmount, playerIndex);
    }

    public void ShowDamageOrHealText(int amount, int playerIndex)
    {
        ShowDamageIndicator(playerIndex, amount);
    }

    /// <summary>
    /// Index 0 or 1 selects the player; other values go outside the two-element flag array. The
    /// combo count picks tween comboCount - 1, capped at the last tween: with 3 tweens, combo 1
    /// plays tween 0 and combo 5 plays tween 2. The label is shown only from a combo of 2 up and
    /// reads, for example, "x5".
    /// </summary>
    public void ShowComboCounter(int playerIdx, int comboCount)
    {
        if (comboCount <= 0)
            return;

        int tweenIdx = comboCount - 1;
        if (tweenIdx > ComboCounters[playerIdx].tweenControllers.Length - 1)
            tweenIdx = ComboCounters[playerIdx].tweenControllers.Length - 1;

        if (ComboCounters[playerIdx].tweenControllers[tweenIdx] != null)
        {
            ComboCounters[playerIdx].tweenControllers[tweenIdx].Play();
        }

        if (ComboCounters[playerIdx].label != null)
        {
            ComboCounters[playerIdx].label.gameObject.SetActive(comboCount > 1);
            ComboCounters[playerIdx].label.text = "x" + comboCount;
        }
        comboCounterShown[playerIdx] = true;
    }
    private bool[] comboCounterShown = new bool[2];

    /// <summary>
    /// The hide tween plays only if a show was recorded, so repeated hides do nothing until the
    /// next ShowComboCounter.
    /// </summary>
    public void HideComboCounter(int playerIdx)
    {
        if (comboCounterShown[playerIdx])
        {
            comboCounterShown[playerIdx] = false;
            if (ComboCounters[playerIdx].hideTweenController != null)
                ComboCounters[playerIdx].hideTweenController.Play();
        }
    }

    public void HideComboCounters()
    {
        HideComboCounter(0);
        HideComboCounter(1);
    }

    private bool[] gemCounterShown = new bool[2];

    /// <summary>
    /// The show tween plays once per shown cycle; later calls while the counter is up only update
    /// the label. The tween index is gemCount itself, capped at the last tween, so with 4 tweens a
    /// count of 2 plays tween 2 and a count of 7 plays tween 3. Counts of zero or less return
    /// before anything changes.
    /// </summary>
    public void ShowGemCounter(int playerIdx, int gemCount)
    {
        if (gemCount <= 0)
            return;

        if (!gemCounterShown[playerIdx])
        {
            int tweenIdx = gemCount;
            if (tweenIdx > GemCounters[playerIdx].tweenControllers.Length - 1)
                tweenIdx = GemCounters[playerIdx].tweenControllers.Length - 1;

            if (GemCounters[playerIdx].tweenControllers[tweenIdx] != null)
            {
                GemCounters[playerIdx].tweenControllers[tweenIdx].Play();
            }

            gemCounterShown[playerIdx] = true;
        }

        if (GemCounters[playerIdx].label != null)
        {
            GemCounters[playerIdx].label.gameObject.SetActive(gemCount >= 0);
            GemCounters[playerIdx].label.text = gemCount.ToString();
        }
    }

    /// <summary>
    /// Like HideComboCounter, this clears the shown flag so the next ShowGemCounter plays its show
    /// tween again.
    /// </summary>
    public void HideGemCounter(int playerIdx)
    {
        if (gemCounterShown[playerIdx])
        {
            gemCounterShown[playerIdx] = false;
            if (GemCounters[playerIdx].hideTweenController != null)
                GemCounters[playerIdx].hideTweenController.Play();
        }
    }

    public void HideGemCounters()
    {
        HideGemCounter(0);
        HideGemCounter(1);
    }

    /// <summary>
    /// PlayerType.User maps to the player controller, and every other value maps to the opponent
    /// controller. GetTeamController uses the same split.
    /// </summary>
    HUDCommonAbilitiesController GetAbilitiesController(PlayerType player)
    {
        HUDCommonAbilitiesController controller;
        if (player == PlayerType.User)
            controller = PlayerAbilitiesController;
        else
            controller = OppAbilitiesController;
        return controller;
    }

    public void ShowAbilityController(bool show, PlayerType player)
    {
    }

    public void ExpandAbilityController(bool expand, PlayerType player, bool animate = true)
    {
    }

    public HUDCommonTeamController GetTeamController(PlayerType player)
    {
        HUDCommonTeamController controller;
        if (player == PlayerType.User)
            controller = PlayerTeamController;
        else
            controller = OppTeamController;
        return controller;
    }

    private HUDEnemyAbilitiesController OppAbilitiesController;
    private HUDEnemyTeamController OppTeamController;

    public HUDPlayerAbilitiesController PlayerAbilitiesController { get; private set; }
    public HUDPlayerTeamController PlayerTeamController { get; private set; }

    public void ShowTeamController(bool show, PlayerType player)
    {
    }

    public void ShowCharacterDecorators(bool show)
    {

    }

    /// <summary>
    /// Flyouts are hidden only when the HUD is being hidden, not when it is shown.
    /// </summary>
    public void ShowPlayersTurnHUD(bool show)
    {

        ExpandAbilityController(show, PlayerType.User);
        ShowCharacterDecorators(show);
        if (!show) HideHoloHUDFlyouts();
    }

    public void HideHoloHUDFlyouts()
    {
    }

    public void SetupOpponentPortraits()
    {
    }

    public void CloseAllSSInfoPopup(bool disablePopup = false)
    {
    }

    public void SetupPlayerPortraits()
    {
    }

    public void UpdateHealthBar(int playerIndex, int hpOverride = -1, int maxhpOverride = -1, bool showCritical = true, bool animate = true)
    {
    }

    public void UpdateTeamHealthBar(bool animate = true)
    {
    }

    /// <summary>
    /// Sets both exposed mixer parameters to one pair of values when the info is shown and another
    /// pair when it is hidden, then plays the matching one-shot. It needs an AudioSource on this
    /// object and an assigned masterMixer.
    /// </summary>
    public void OnGemInfoShown(bool shown)
    {
        if (shown)
        {
            SetMusicFilter(5500);
            SetSFXFilter(4500);
            GetComponent<AudioSource>().PlayOneShot(GemInfoShowSound);
        }
        else
        {
            SetMusicFilter(22000);
            SetSFXFilter(16755);
            GetComponent<AudioSource>().PlayOneShot(GemInfoHideSound);
        }
    }

    public HeroPortraitScript GetHeroPortrait(int allPlayersIndex)
    {
        return null;
    }

    /// <summary>
    /// Converts a team index into the all-players index through WPGame's Players array, then looks
    /// up the portrait by that index.
    /// </summary>
    public HeroPortraitScript GetHeroPortraitFromTeamIndex(int teamIndex)
    {
        int allPlayersIndex = (int)Singleton<WPGame>.Instance.Players[teamIndex].allPlayersIndex;

        return GetHeroPortrait(allPlayersIndex);

    }

    /// <summary>
    /// Forces the hide tween to its end only when it is playing, so a finished or idle tween is
    /// left alone.
    /// </summary>
    public void EndHidePinnedIconTween()
    {
        if (hidePinnedIconTween != null && hidePinnedIconTween.AnyTweenPlaying())
        {
            hidePinnedIconTween.End();
        }
    }

    #endregion

    /// <summary>
    /// Each call instantiates a new indicator. It is parented only when playerIndex is within
    /// WrestlerDamageIndicatorParents and that slot is not null; SetParent with false keeps its
    /// local layout rather than its world position. Otherwise it stays at the scene root, and Setup
    /// still receives the index and signed amount.
    /// </summary>
    void ShowDamageIndicator(int playerIndex, int damage)
    {
        if (WrestlerDamageIndicatorPrefab != null)
        {
            DamageIndicator indicator = Instantiate(WrestlerDamageIndicatorPrefab);
            if (indicator != null)
            {
                if (playerIndex >= 0 && playerIndex < WrestlerDamageIndicatorParents.Length)
                {
                    if (WrestlerDamageIndicatorParents[playerIndex] != null)
                    {
                        indicator.transform.SetParent(WrestlerDamageIndicatorParents[playerIndex], false);
                    }
                }
                indicator.Setup(playerIndex, damage);
                LORNETIAResourceManager.ApplyFastUIShaderToChildren(indicator.gameObject);
            }
        }
    }

    private bool[] healthCriticalShown = new bool[2];

    public void SetMusicFilter(float musicFilter)
    {
        // The first argument is the name of a parameter exposed on masterMixer, so that parameter
        // must exist on the mixer asset.
        masterMixer.SetFloat("musicLPF", musicFilter);
    }

    public void SetSFXFilter(float sfxFilter)
    {
        masterMixer.SetFloat("sfxLPF", sfxFilter);
    }

    /// <summary>
    /// Registered in Start. The pause menu opens only outside the listed loading, intro, entrance,
    /// waiting, retry, victory and defeat states, so for example the back button during a player
    /// turn pauses the game.
    /// </summary>
    private void OnBackButton()
    {
        GameState gameState = MisaFen.Singleton<WPGame>.Instance.GetCurrentGameState();
        if (gameState != GameState.LoadingData &&
            gameState != GameState.LoadingLevel &&
            gameState != GameState.WaitForLevelLoad &&
            gameState != GameState.Intro &&
            gameState != GameState.WrestlerEntrance &&
            gameState != GameState.WrestlerEntranceWaiting &&
            gameState != GameState.WaitForIntro &&
            gameState != GameState.Waiting &&
            gameState != GameState.P1Victory &&
            gameState != GameState.P2Victory &&
            gameState != GameState.WaitForRetry &&
            gameState != GameState.P1Defeated &&
            gameState != GameState.P2Defeated)
        {

            // Show the pause menu
            if (BattlePauseController.HasInstance)
            {
                BattlePauseController.Instance.ShowPauseMenu();
            }
        }
    }

    #region Holo-HUD
    public void SetupPortraits()
    {
        // Setup player portraits
        SetupPlayerPortraits();

        // Setup opponent portraits
        SetupOpponentPortraits();
    }

    /// <summary>
    /// Returns early until the first-time tutorial is complete.
    /// </summary>
    public void OnClickPortrait()
    {
        if (!Singleton<TutorialController>.Instance.IsFTUEComplete())
            return;
    }

    public void OnClickInactiveTeam(int player)
    {
        AbilityHelp.Instance.HideGemInfo(); // Close this window first
    }

    public void OnClickAbility(int slot)
    {
    }



    public void OnClickAbilityHelp(int player)
    {
    }

    #endregion // Holo-HUD

    #region Revive Wrestlers

    /////////////////////////////////////////////
    /// Team Revive Wrestlers functionality
    /////////////////////////////////////////////
    public bool IsHealthBarBusy()
    {
        return false;
    }

    /// <summary>
    /// Returns the next free icon slot, or -1 once the count has reached WPGame's maximum: with a
    /// maximum of 3, counts 0, 1 and 2 return themselves and 3 returns -1. It does not reserve the
    /// slot, so callers follow it with IncrementHealthCountdownLootIconCount.
    /// </summary>
    public int GetNextHealthCountdownLootIconIndex()
    {
        int maxGems = WPGame.GetHealthCountdownMaxLootGemCount();
        if (healthCountdownLootIconCount >= maxGems)
            return -1;
        return healthCountdownLootIconCount;
    }

    public void IncrementHealthCountdownLootIconCount()
    {
        healthCountdownLootIconCount++;
    }

    /// <summary>
    /// Ignores a null source and indices outside the icon list. A RectTransform source launches
    /// from the world position of its rect's centre, and any other source from its transform
    /// position. The attacker is stored on the icon so the done callback and UpdateSpawnLootGems
    /// can read it. The fly sound plays even if GenericFlyFX declines to launch, but the in-flight
    /// count rises only when it returns true.
    /// </summary>
    public void LaunchFXForLootIcon(Transform source, int targetIdx, PlayerState attacker)
    {
        if (source != null && targetIdx >= 0 && targetIdx < healthCountdownLootIcons.Count)
        {
            HealthBarNotchIcon target = healthCountdownLootIcons[targetIdx];
            if (target != null)
            {
                Vector3 pos;
                RectTransform rectTrans = source as RectTransform;
                LORNETIASoundPlayer.Instance.PlayOneShot(LootFlySound);
                if (rectTrans != null)
                {
                    pos = rectTrans.TransformPoint(rectTrans.rect.center);
                }
                else
                {
                    pos = source.transform.position;
                }

                target.owner = attacker;
                if (Singleton<BattleHudVFXController>.Instance.GenericFlyFX(attacker, pos, target.transform, GemType.None, LaunchFXDoneCallback, target, healthCountdownFxPrefab))
                {
                    ++launchedCount;
                }
            }
        }
    }

    /// <summary>
    /// Lowers the shared in-flight count and then initializes the icon with the owner recorded at
    /// launch.
    /// </summary>
    private void LaunchFXDoneCallback(System.Object param)
    {
        --launchedCount;

        HealthBarNotchIcon target = (HealthBarNotchIcon)param;
        if (target != null)
        {
            target.Init(true, false, false, false, target.owner, false);
        }
    }

    /// <summary>
    /// Counts both icon launches and grid launches, since both flows share launchedCount.
    /// </summary>
    public bool IsLaunchFXDone()
    {
        return launchedCount <= 0;
    }

    int launchedCount = 0;

    public void StartSpawnLootGems()
    {
    }

    /// <summary>
    /// Polled every frame. While the 0.1 second delay runs down it returns true; after that it
    /// advances through reserved icons, hiding each one and asking WPGame for a grid cell. When a
    /// cell is found, it launches one fly, restarts the delay and stops for this frame, so gems
    /// leave one every 0.1 seconds. When no cell is found, it moves on to the next icon in the same
    /// frame. Returns true while any fly is still in flight.
    /// </summary>
    public bool UpdateSpawnLootGems()
    {
        if (healthCountdownDelay > 0.0f)
        {
            healthCountdownDelay -= Time.deltaTime;
            return true;
        }
        while (healthCountdownLootIconIndex < healthCountdownLootIconCount)
        {
            int idx = healthCountdownLootIconIndex++;
            if (idx < healthCountdownLootIcons.Count)
            {
                HealthBarNotchIcon icon = healthCountdownLootIcons[idx];
                if (icon != null)
                {
                    PlayerState attacker = icon.owner;

                    icon.Hide();
                    PZGameGridCell gridCell = WPGame.Instance.ChooseHealthCountdownLootGem();

                    LORNETIASoundPlayer.Instance.PlayOneShot(LootFlySound);
                    if (gridCell != null)
                    {
                        if (Singleton<BattleHudVFXController>.Instance.GenericFlyFX(attacker, icon.transform.position, gridCell.transform, GemType.None, FlyFXDoneCallback, gridCell, healthCountdownFxPrefab))
                        {
                            ++launchedCount;
                        }

                        healthCountdownDelay = 0.1f;
                        break;
                    }
                }
            }
        }
        return launchedCount > 0;
    }

    /// <summary>
    /// Lowers the in-flight count, turns the cell's block into a loot gem and plays the gem match
    /// effect on it.
    /// </summary>
    private void FlyFXDoneCallback(System.Object param)
    {
        --launchedCount;
        PZGameGridCell gridCell = param as PZGameGridCell;

        if (gridCell != null)
        {
            gridCell.block.ChangeGemType(GemType.Loot);
            Singleton<BattleHudVFXController>.Instance.InstantiateGemMatchFX(gridCell, PZGameBlock.DestroyType.None);
        }
    }

    #endregion Revive Wrestlers

    #region GemDamageIndicator

    /// <summary>
    /// Signs here run opposite to ShowDamageText: damage is negated and healing stays positive. For
    /// example, ShowDamage(cell, 12) shows a red "12", and ShowHeal(cell, 5) shows a green "5"; an
    /// amount of zero shows in red.
    /// </summary>
    public void ShowDamage(PZGameGridCell gridCell, int damage)
    {
        ShowDamageOrHeal(gridCell, -damage);
    }

    public void ShowHeal(PZGameGridCell gridCell, int heal)
    {
        ShowDamageOrHeal(gridCell, heal);
    }

    /// <summary>
    /// Each call instantiates a new indicator under the cell's parent, registers it with the cell,
    /// and moves it to the cell's world position. The name is the template's name plus "_" and a
    /// heal or damage suffix.
    /// </summary>
    void ShowDamageOrHeal(PZGameGridCell gridCell, int damageOrHeal)
    {
        if (gemDamageIndicator == null)
            return;

        string gridCellName = gemDamageIndicator.gameObject.name + "_" + (damageOrHeal > 0 ? " heal" : "damage");
        GemDamageIndicator damageIndicator = null;

        if (damageIndicator == null)
        {
            damageIndicator = UnityExtensions.InstantiateAsChild(gridCell.transform.parent, gemDamageIndicator) as GemDamageIndicator;
            if (damageIndicator != null)
            {
                damageIndicator.gameObject.name = gridCellName;
                gridCell.AddGemDamageIndicator(damageIndicator);
            }
        }

        if (damageIndicator != null)
        {
            damageIndicator.transform.position = gridCell.transform.position;

            TMPro.LORNETIATextMeshProUGUI label = damageIndicator.label;
            if (label != null)
            {
                label.text = Mathf.Abs(damageOrHeal).ToString();
                label.color = damageOrHeal > 0 ? Color.green : Color.red;
            }
        }
    }
    #endregion GemDamageIndicator

    #region Consumables
    public void DisableSSInfoPopups(bool disabled)
    {
    }

    public void OnClickConsumables()
    {
    }

    public void FadeOutWrestlerFight()
    {
        if (showWrestlerFightFade != null)
        {
            showWrestlerFightFade.Play();
        }
    }

    public void FadeInWrestlerFight()
    {
        if (hideWrestlerFightFade != null)
        {
            hideWrestlerFightFade.Play();
        }
    }

    /// <summary>
    /// In PVP, or before the first-time tutorial is complete, only the button is hidden and the
    /// slots are left as they are. Otherwise all three slots are filled from team 0's consumables,
    /// and a slot beyond that list gets null data. consumTileParents must hold three entries.
    /// </summary>
    public void PopulateConsumableSlotsOnHud()
    {
        if ( Singleton<PlayerInfoScript>.Instance.StateData.IsPVP || !Singleton<TutorialController>.Instance.IsFTUEComplete() ) // Consumables are disabled in PVP or during the Ftue.
        {
            // Disable the consummables button and exit early.
            consumButton.gameObject.SetActive( false );
            return;
        }

        consumButton.gameObject.SetActive( true );
        List<WPGame.TeamInfo.ConsumableInfo> ConsumablesThisBattle = MisaFen.Singleton<WPGame>.Instance.Teams[ 0 ].Consumables;

        // Hide the empty prompt
        if ( consumEmptyPrompt != null )
            consumEmptyPrompt.SetActive( false );

        for ( int index = 0; index < 3; ++index )
        {
            if ( mConsumableTiles[ index ] == null )
            {
                GameObject tileObject = UnityExtensions.InstantiateAsChild( consumTileParents[ index ], consumTilePrefab );
                ConsumableTileScript script = tileObject.GetComponent<ConsumableTileScript>();
                mConsumableTiles[ index ] = script;
            }

            ConsumableData consumdata = null;
            // Slots past the battle's consumable count keep null data, so their tiles are
            // populated as empty.
            if ( index < ConsumablesThisBattle.Count )
            {
                // Grab the info from the cache
                consumdata = DataManagerCore<ConsumableDataManager, ConsumableData>.Instance.GetData( ConsumablesThisBattle[ index ].consumableId );
            }
            mConsumableTiles[ index ].Populate( consumdata, ConsumableTileMode.BattleHud, index );
        }
    }

    public void OnClickPause()
    {
        BattlePauseController.Instance.ShowPauseMenu();
    }

    public void OnClickInfo_Opponent(int index = 0)
    {
        ShowSSInfo(index, true);
    }

    public void OnClickBoost_Player(int index = 0)
    {
        ShowSSInfo(index, false);
    }

    /// <summary>
    /// Works only during GameState.P1Turn. A negative slot becomes 0; the slot must still be inside
    /// the chosen roster. The popup is created once, stretched to fill its attach point, and the
    /// character decorators are hidden. A request for the player already shown does nothing, while
    /// another player first resets the pointer tween. The chosen player is also stored in WPGame's
    /// globals before the popup is populated and shown.
    /// </summary>
    public void ShowSSInfo(int startSlot, bool isOpponent)
    {
        // Make sure that this is only available during the user's turn
        GameState gameState = MisaFen.Singleton<WPGame>.Instance.GetCurrentGameState();

        if (gameState != GameState.P1Turn)
        {
            return;
        }

        if (startSlot < 0)
            startSlot = 0;

        PlayerState[] RosterToUse;

        if (!isOpponent)
            RosterToUse = MisaFen.Singleton<WPGame>.Instance.UserPlayers;
        else
            RosterToUse = MisaFen.Singleton<WPGame>.Instance.OpponentPlayers;

        PlayerState player = RosterToUse[startSlot];

        if (CharInfoScript == null) // if not showing, init 
        {
            GameObject charInfoGO = UnityExtensions.InstantiateAsChild(CharInfo_Attach, UIPrefabs.GetPrefab("battle_char_info_popup"));

            CharInfoScript = charInfoGO.GetComponent<BattleCharInfoPopupController>();

            RectTransform charInfoRT = charInfoGO.GetComponent<RectTransform>();
            charInfoRT.anchorMin = Vector2.zero;
            charInfoRT.anchorMax = Vector2.one;

            ShowCharacterDecorators(false);
        }
        else // showing, check if different
        {
            if (CharInfoScript.player == player)
            {
                return;
            }
            else
            {
                CharInfoScript.TriggerPointerTween(false);
            }
        }

        Singleton<WPGame>.Instance.globals.AbilityPopupShowingPlayer = player;
        CharInfoScript.Populate(player);
        CharInfoScript.Show();
    }

    /// <summary>
    /// isOpp has no effect; the single shared popup is hidden whichever side opened it.
    /// </summary>
    public void CloseSSInfo(bool isOpp = false)
    {
        if (CharInfoScript != null)
        {
            CharInfoScript.HideAndDestroy();
        }
    }

    /// <summary>
    /// True for as long as the popup reference is set; ShowSSInfo uses the same reference to choose
    /// between creating and refreshing the popup.
    /// </summary>
    public bool IsShowingCharInfo()
    {
        return CharInfoScript != null;
    }

    /// <summary>
    /// Showing always plays the show tween. Hiding plays the hide tween only if the last request
    /// was not already a hide, so two hides in a row animate once.
    /// </summary>
    public void PlayAbilityInspiredTween(bool _show)
    {
        // show
        if (_show)
        {
            AbilityInsipredShowTween.Play();
        }
        else // hide --------------------
        {
            if (!isHidden)
            {
                AbilityInsipredHideTween.Play();
            }

        }

        isHidden = !_show;
    }
    #endregion Consumables
}
