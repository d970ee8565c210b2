/*
 * Drives the battle screen's HUD. It builds one portrait tile per character for the user and
 * opponent rows, then routes battle events into those tiles: health and ability meter fills, combo
 * and extra-turn tweens, damage counters, consumable use, ability sequences and the win/loss
 * teardown. Populate or PopulateCharacters must run before most other calls, because nearly every
 * method finds tiles through GetHeroPortrait on the two arrays it fills. Ability use flows from
 * TriggerAbilitySequence into the AbilitySequence coroutine, then into the wrestler animation, and
 * finally into AbilityAnimReadyToHitCallback and AbilityAnimDoneCallback, with
 * dictAbilityCoroutines and inAbilitySequence recording what is in flight. Portraits can also be
 * drawn live by per-character render cameras, either once for a short time or continuously, and
 * the battle speed-up choice is kept in PlayerPrefs and applied to Time.timeScale.
 */
#pragma warning disable 0649
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using JsonFx.Json;
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class BattleHUDControllerATL : Singleton<BattleHUDControllerATL>
{
    [Header("Main Game HUD")]
    public LORNETIATextMeshProUGUI waveCountText;
    public GameObject sceneUIParent;
    [SerializeField] private Button pauseButton;
    [SerializeField] private LORNETIATextMeshProUGUI comboValuePlayerText;
    [SerializeField] private LORNETIATextMeshProUGUI comboValueEnemyText;
    [SerializeField] private LORNETIATextMeshProUGUI battleMessageText;
    [SerializeField] private UITweenController[] showComboPlayerTweens;
    [SerializeField] private UITweenController[] showComboEnemyTweens;
    [SerializeField] private UITweenController showXtraTurnPlayerTween;
    [SerializeField] private UITweenController hideXtraTurnPlayerTween;
    [SerializeField] private UITweenController showXtraTurnEnemyTween;
    [SerializeField] private UITweenController hideXtraTurnEnemyTween;
    [SerializeField] private UITweenController hideComboPlayerTween;
    [SerializeField] private UITweenController hideComboEnemyTween;
    [SerializeField] private UITweenController enemyTurnBoardChangeTween;
    [SerializeField] private UITweenController playerTurnBoardChangeTween;
    [SerializeField] private UITweenController showBattleMessageTween;
    [SerializeField] private UITweenController hideBattleMessageTween;
    private bool showingBattleMessage;
    /// <summary>
    /// Team index whose extra-turn tween is showing: 0 for the user, any other non-negative value
    /// for the opponent, and -1 when none is shown.
    /// </summary>
    int showingExtraTurnTeamIndex = -1;
    /// <summary>
    /// Camera list filled by InitCameras or by the first CalcTargetPosition call that needs it;
    /// after that it is never refreshed, so cameras created later are not among the candidates.
    /// </summary>
    UnityEngine.Object[] activeCameras;
    [Header("Characters")]public Transform characterGridPlayer;
    public Transform characterGridEnemy;
    public Transform charInfoPopupParent;
    public GameObject charInfoPopupPrefab;
    public GameObject characterPrefabPlayer;
    public GameObject characterPrefabEnemy;
    public GameObject playerTargetReticule;
    /// <summary>
    /// Fixed five slots per row; PopulateCharacters walks these arrays by their length, so only the
    /// first five players of a team ever get a tile.
    /// </summary>
    HUDCharacterUIController[] UserHeroPortraits = new HUDCharacterUIController[5];
    HUDCharacterUIController[] OppHeroPortraits = new HUDCharacterUIController[5];

    public float FillBarTickSpeed = 5f;
    /// <summary>
    /// Starts true, so ShowUserActiveTurn(true) does nothing until a false call has switched the
    /// board to the opponent look.
    /// </summary>
    bool isShowingUserActiveTurn = true;

    [Header("Abilities")]
    public LORNETIATextMeshProUGUI abilityNameText;
    /// <summary>
    /// Set when an AbilitySequence coroutine starts and cleared only at the end of
    /// AbilityAnimDoneCallback.
    /// </summary>
    bool inAbilitySequence = false;
    public float WaitBeforePlayerAbilitySequence;
    [NonSerialized]
    public float abilityFillAmountScale = 1f;

    [Header("Consumables")] 
    public GameObject buttonObjConsumables;
    public Transform consumablesParent;
    public GameObject consumablesPrefab;
    public ConsumableUseAnimationData consumableAnimation;
    /// <summary>
    /// Live consumable flyout; ClosePopups and the consumable flight set it to null after hiding
    /// it, so the next tap instantiates a new one.
    /// </summary>
    HUDConsumableFlyoutScript ConsumablesScript;
    
    [Header("Battle Flow")]
    public Button speedUpButton;
    public UITweenController SpeedUpOnTween;
    public UITweenController SpeedUpOffTween;
    public UITweenController SpeedUpResetTween;
    public UITweenController BattleOverTween;
    public UITweenController ShowPlayerPortraitsTween;
    public UITweenController HidePlayerPortraitsTween;
    public UITweenController ShowPlayerPanelTween;
    public UITweenController HidePlayerPanelTween;

    /// <summary>
    /// Character info popup; non-null means the popup is open, which IsShowingCharacterInfo and
    /// GetShowingPlayer rely on.
    /// </summary>
    BattleHudCharacterInfoController CharInfoScript;

    [Serializable]
    public class FactionFeudBrawlUI
    {
        public GameObject timerObject;
        public GameObject endedObject;
        public LORNETIATextMeshProUGUI timerText;
        public LORNETIATextMeshProUGUI helpText;
    }

    [SerializeField] private FactionFeudBrawlUI factionFeudBrawlUI;

    [Header("Narrative")]
    public GameObject NarrativeUIControllerPrefab;

    GameObject narrativeUIController;

    [Header("Render Texture Test")]
    [SerializeField] RenderTexture[] renderTexes;
    [SerializeField] float renderCamOffsetZ = 2f;
    [SerializeField] float renderCamOffsetZAttack = 2f;
    /// <summary>
    /// Fraction of the root-to-head vector used for the render camera's look point: 1 looks at the
    /// head, 0 at the model's root.
    /// </summary>
    [SerializeField] float renderCamOffsetFromHeadY = 1.03f;
    [SerializeField] float renderCamOffsetFromHeadYAttack = 1.03f;
    /// <summary>
    /// Size handed to SetRenderPortraitSize by the continuous render coroutine, chosen by whether
    /// the tile reports a quick attack.
    /// </summary>
    [SerializeField] float renderingImageSizeIdle = 128f;
    [SerializeField] float renderingImageSizeAttack = 128f;
    public bool useRenderTexture = false;
    /// <summary>
    /// Overwritten in PopulateCharacters from KFFLODManager.IsHighCPU, so the inspector value only
    /// matters until then.
    /// </summary>
    public bool useRenderTextureAlways = false;
    Coroutine coShowPlayerPortraits;
    /// <summary>
    /// One continuous render coroutine per user portrait, indexed like UserHeroPortraits; stopped
    /// and rebuilt in PopulateCharacters.
    /// </summary>
    Coroutine[] PortraitRenderCos;

    /// <summary>
    /// Running ability sequences keyed by the owner's allPlayersIndex, or -1 when the ability has
    /// no owner player. Dictionary.Add throws if the key is already present, so each owner can have
    /// only one registered sequence at a time.
    /// </summary>
    Dictionary<int, Coroutine> dictAbilityCoroutines = new Dictionary<int, Coroutine>();

    [Header("Multiplier Delays")]
    public float TimeToWaitBeforeMultiplier = 0.5f;
    public float TimeToWaitAfterMultiplier = 0.5f;
    public bool CharacterPortraitFollowCam = true;

    protected override void Awake()
    {
        base.Awake();

        // Runs in Awake so the saved battle speed is already on Time.timeScale, and the speed-up
        // toggle is already set, before the first frame.
        LoadPreferredTimeScale();  
    }

	public void Start() 
    {
        // initialize ability search/ search filter
        AbilityHelp.Instance.OnAbilityHelpShown += OnAbilityHelpShown;
        AbilityHelp.Instance.OnGemInfoShown += OnGemInfoShown;

        // always start with ability fill scale of 1
        abilityFillAmountScale = 1f;

	    // The back button maps to the pause tap, so it obeys the same turn and match-over checks;
	    // the handler is removed again in OnDestroy.
	    BackButtonManager.Instance.AddBackCall(OnBackButton);
	}

    public void InitCameras()
    {
        // Filled once; later calls keep the first list.
        if (activeCameras == null)
            activeCameras = FindObjectsOfType(typeof(Camera));
    }
    private IEnumerator ShowPlayerPortraitsCo(bool show, Action callback)
    {
        // The panel appears before the first portrait tween on show; on hide it is closed by the
        // last portrait's tween callback instead.
        if (show)
            ShowPlayerPanel();
        
        var portraits = Array.FindAll(UserHeroPortraits, p => p != null);
        for (int i = 0; i < portraits.Length; i++)
        {
            bool isLast = i == (portraits.Length - 1);
            // Only the last portrait of a hide gets HidePlayerPanel as its finish callback; every
            // show and every earlier hide gets none. With three tiles, i = 2 is last, so the panel
            // hides after that tile's tween.
            portraits[i].PlayAbilPresShowHideTween(show, (!isLast || show) ? null : new EventDelegate.Callback(HidePlayerPanel));
            // A stagger of 0.08 scaled seconds per tile means three tiles take about 0.24 s to
            // start. The callback below fires after the stagger ends, not after the tweens finish.
            yield return new WaitForSeconds(0.08f);
        }

        if (callback != null)
            callback();
    }


	public void Init()
	{
	    // Tutorial quests get no pause button or pause menu.
	    if (WPGame.IsInTutorialQuest())
	    {
	        DestroyPauseMenu();
	    }

        if (PlayerInfoScript.Instance.StateData.IsFactionFeud)
        {
            // Turning on the timer object is what lets UpdateBrawlTimer do its work each frame.
            factionFeudBrawlUI.timerObject.SetActive(true);
        }
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Unsubscribes only where the singleton still exists, mirroring the subscriptions made in
        // Start.
        if (AbilityHelp.HasInstance)
        {
            AbilityHelp.Instance.OnAbilityHelpShown -= OnAbilityHelpShown;
            AbilityHelp.Instance.OnGemInfoShown -= OnGemInfoShown;
        }

        if (BackButtonManager.HasInstance)
        {
            BackButtonManager.Instance.RemoveBackCall(OnBackButton);
        }

        // Returns Time.timeScale to 1 unless the game is paused at 0, so a chosen speed-up does
        // not outlive this HUD.
        ResetTimeScale();
    }

    public void ShowNarrativeUI()
    { 
        // if the UI isn't there, create it
        if (narrativeUIController == null)
        {
            // Created once under this HUD; later calls only re-activate it.
            narrativeUIController = Instantiate(NarrativeUIControllerPrefab, transform);
        }
        narrativeUIController.SetActive(true);
    }

	public void Populate () 
    {
        // populate character tiles
        PopulateCharacters();

        // populate consumables
        PopulateWaveCount(PlayerInfoScript.Instance.StateData.CurrentWave + 1, PlayerInfoScript.Instance.StateData.GetWaveCount());
        PopulateConsumables();
	}

	public void PopulateCharacters()
	{
	    WPGame wpgame = WPGame.Instance;

		// populate UI controllers for each player character
	    useRenderTextureAlways = KFFLODManager.IsHighCPU();
		// Continuous render coroutines from an earlier populate are stopped before the slot array
		// is replaced, so no old loop keeps driving a camera.
		if ( PortraitRenderCos!=null )
		{
			foreach ( var co in PortraitRenderCos ) { if ( co!=null ) { StopCoroutine(co); } } 
		}
		PortraitRenderCos = new Coroutine[UserHeroPortraits.Length];
		// Tiles are reused by slot. Missing tiles are instantiated, existing ones are re-activated
		// and repopulated, and slots past the team size have their tile destroyed.
		for ( int i = 0; i < UserHeroPortraits.Length; i++ )
		{
			var heroTile = UserHeroPortraits[i];
			if ( i < wpgame.UserPlayers.Length ) 
			{
				if ( heroTile==null )
				{
					var newPlayerTile = Instantiate( characterPrefabPlayer, characterGridPlayer );
					heroTile = newPlayerTile.GetComponent<HUDCharacterUIController>();
					UserHeroPortraits[i] = heroTile;						
				}
				heroTile.gameObject.SetActive(true);
				heroTile.Populate( wpgame.UserPlayers[i] );

			    // Render textures are matched to tiles by slot index; slots beyond the array, or
			    // with a null texture, keep the texture the prefab had.
			    if (i < renderTexes.Length && renderTexes[i] != null)
			        heroTile.charRenderPortrait.texture = renderTexes[i];

			    // Eliminated characters get the static dead portrait and no render camera work.
			    if (heroTile.mPlayer.Eliminated)
			    {
			        SetDeadCharacterPortrait(i);
			    }
			    else
			    {
					// One-shot mode hides the static portrait and runs the slot's render camera
					// for 0.1 s.
					if ( useRenderTexture )
					{
						heroTile.charPortrait.gameObject.SetActive(false);
						SetRenderPortraitProcess(i, 0.1f);
					}
					// Continuous mode keeps the camera following the model until the player is
					// eliminated; both modes can be active at once.
					if ( useRenderTextureAlways )
					{
						PortraitRenderCos[i] = StartCoroutine( RenderPortrait_Coroutine(i) );
					}
			    }
			}
			else if ( heroTile != null )
			{
				Destroy( heroTile.gameObject );
			}
		}

		// The opponent row follows the same reuse rules but has no render textures and no dead
		// portraits.
		for ( int i = 0; i < OppHeroPortraits.Length; i++ )
		{
			var heroTile = OppHeroPortraits[i];
			if ( i < wpgame.OpponentPlayers.Length ) 
			{
				if ( heroTile==null )
				{
					var prefab = characterPrefabEnemy;
					var newPlayerTile = Instantiate( prefab, characterGridEnemy );
					heroTile = newPlayerTile.GetComponent<HUDCharacterUIController>();
					OppHeroPortraits[i] = heroTile;						
				}
				heroTile.gameObject.SetActive(true);
				heroTile.Populate( wpgame.OpponentPlayers[i] );
			}
			else if ( heroTile != null )
			{
				Destroy( heroTile.gameObject );
			}
		}
	}

    public void ShowPortraits(bool show, PlayerType _player, Action callback = null)
    {
        // Opponent tiles switch on or off at once and the callback runs immediately; the user row
        // animates through a coroutine instead.
        if (_player == PlayerType.Opponent)
        {
            for (int i = 0; i < OppHeroPortraits.Length; i++)
            {
                HUDCharacterUIController heroTile = OppHeroPortraits[i];
                if (heroTile != null)
                    heroTile.gameObject.SetActive(show);
            }

            if (callback != null)
                callback();
        }
        else
        {
            // Stops a show or hide that is still running, so a quick hide after a show does not
            // interleave two staggers; the stopped run's callback is then never called.
            if (coShowPlayerPortraits != null)
                StopCoroutine(coShowPlayerPortraits);

            coShowPlayerPortraits = StartCoroutine(ShowPlayerPortraitsCo(show, callback));
        }
    }

    public void ShowPlayerPanel()
    {
        if (ShowPlayerPanelTween != null)
            ShowPlayerPanelTween.Play();
    }

    public void HidePlayerPanel()
    {
        if (HidePlayerPanelTween != null)
            HidePlayerPanelTween.Play();
    }

    public bool IsShowingCharacterInfo()
    {
        // Non-null only between ShowCharacterInfo and ClosePopups.
        return CharInfoScript != null;
    }

    public void ShowCharacterInfo(PlayerState _player, bool fromStatusEffect = false)
    {
        // The popup is built once and then repopulated for each character requested, until
        // ClosePopups drops it.
        if (CharInfoScript == null)
        {
            GameObject infoObj = charInfoPopupParent.transform.InstantiateAsChild(charInfoPopupPrefab);
            CharInfoScript = infoObj.GetComponent<BattleHudCharacterInfoController>();
        }

        CharInfoScript.Populate(_player);
    }

    public void ClosePopups(bool closeGemInfo = true)
    {
        // Hides the battle message too; HideBattleMessage does nothing when no message is showing.
        HideBattleMessage();

        if (CharInfoScript != null)
        {
            CharInfoScript.OnClose();
            CharInfoScript = null;
        }

        if (ConsumablesScript != null)
        {
            ConsumablesScript.Hide();
            ConsumablesScript = null;
        }

        // OnGemInfoShown passes false, so opening gem info closes the other popups without closing
        // itself.
        if (closeGemInfo && AbilityHelp.HasInstance)
        {
            AbilityHelp.Instance.HideGemInfo();
        }
    }

    /// <summary>
    /// Returns the player who's stats/ability sets are shown. This can be null.
    /// </summary>
    public PlayerState GetShowingPlayer()
    {
        return CharInfoScript != null ? CharInfoScript.mPlayer : null;
    }

    public void PopulateWaveCount(int current, int total)
    {
        // The counter is hidden for single-wave battles. Populate passes CurrentWave + 1, so waves
        // count from 1. Current is capped at total, so current 4 with total 3 shows " 3/3" after
        // the localized label.
        var showWaveCount = total > 1;
        waveCountText.gameObject.SetActive(showWaveCount);
        if (showWaveCount)
        {
            var strPost = string.Format(" {0}/{1}", Mathf.Min(current, total), total);
            waveCountText.text = LORNETIALocalization.Get("!!BATTLE_WAVE") + strPost;
        }
    }

    public void PopulateConsumables()
    {
        if (buttonObjConsumables == null)
            return;

        // Shown only outside PVP and only when team 0 holds at least one consumable.
        bool showBtnConsumables = !PlayerInfoScript.Instance.StateData.IsPVP && WPGame.Instance.Teams[0].Consumables.Count > 0;
        buttonObjConsumables.SetActive(showBtnConsumables);
    }

    public HUDCharacterUIController GetHeroPortrait(PlayerState _player)
    {
        // Any type other than User is looked up in the opponent row; returns null when no tile
        // holds this player.
        var arr = _player.Type == PlayerType.User ? UserHeroPortraits : OppHeroPortraits;
        var heroTile = Array.Find(arr, m => m != null && m.mPlayer == _player);
        return heroTile;
    }

	void Update()
	{
		// Nothing updates until the session is ready, neither the brawl timer nor any portrait.
		if ( SessionManager.Instance.IsReady()==false )
		{
			return;
		}

        UpdateBrawlTimer();
	    UpdateAllPortraits();
	}

    void UpdateAllPortraits()
    {
        foreach (var heroTile in UserHeroPortraits)
        {
            if (heroTile != null)
            {
                heroTile.LORNETIAUpdate();
            }
        }
        foreach (var heroTile in OppHeroPortraits)
        {
            if (heroTile != null)
            { 
                heroTile.LORNETIAUpdate();
            }
        }
    }
    
    void UpdateBrawlTimer()
    {       
        if (!factionFeudBrawlUI.timerObject.activeSelf || FactionFeudManager.Instance == null || FactionFeudManager.Instance.curFactionFeud == null)
        {
            return;  //do not update timer if it is NOT Faction Feud OR if it currently is NOT Faction Feud
        }

        //Timer
        var timeLeft = FactionFeudManager.Instance.warTimeLeftInFeud;
        // Positive time shows the manager's preformatted string. Zero or less switches to the
        // ended text, a red colour and the ended help text.
        if (timeLeft > 0)
        {
            factionFeudBrawlUI.timerText.text = FactionFeudManager.Instance.warTimeLeftInFeudInString;
        }
        else //match has ended due to timer expiring, not all war requirements are done
        {
            factionFeudBrawlUI.timerText.text = LORNETIALocalization.Get("!!ENDED");
            factionFeudBrawlUI.timerText.color = Color.red;
            factionFeudBrawlUI.helpText.text = LORNETIALocalization.Get("!!FF_BRAWL_TIMER_HELP_ENDED");
        }
    }

	public bool IsInAbilitySequence()
	{
	    return inAbilitySequence;
	}

	public void UpdateHealthBar( PlayerState player, int hpOverride = -1, int maxhpOverride = -1, bool animate = true )
	{
        // A negative override means the player's own HP or MaxHP is used, truncated to int; an
        // override of 0 or more is shown instead.
        int hp = hpOverride < 0 ? (int)player.HP : hpOverride;
		int maxHP = maxhpOverride < 0 ? (int)player.MaxHP : maxhpOverride;
		var tile = GetHeroPortrait(player);
		tile.PopulateHealth(hp, maxHP, animate);
        tile.UpdateEliminationDisplay();
	}
    
    public void ShakePortraitOnDamage(PlayerState _player)
    {
        var heroTile = GetHeroPortrait(_player);       
        if (heroTile != null)
        {
            heroTile.ShakeOnDamage();
        }
    }

    public int FillAbilityMeter( HUDCharacterUIController tile, float fillAmount )
    {
        // Returns 0 points when there is no tile or the player has no abilities; only the first
        // ability in the set is filled.
        if (tile == null)
        {
           return 0;
        }

        AbilityState ability = null;
        if (tile.mPlayer.AbilitySet.Count > 0)
        {
            ability = tile.mPlayer.AbilitySet[0];
        }
        return FillAbilityMeter(ability, fillAmount);        
    }

    public int FillAbilityMeter( AbilityState ability, float fillAmount )
    {
        if (ability == null)
        {
            return 0;
        }

        // The amount is scaled first, then truncated: 7.9 with a scale of 0.5 becomes 3.95 and
        // fills 3 points. The return value compares CostFilled before and after, so it is what the
        // ability actually took, not the amount asked.
        fillAmount *= abilityFillAmountScale;

        int costBefore = (int)ability.CostFilled;
        ability.FillAbilityMeter((int)fillAmount);
        int costAfter = (int)ability.CostFilled;

        // When the owner has no portrait the tile redraw is skipped, but the meter is still
        // filled.
        var heroTile = GetHeroPortrait(ability.OwnerPlayer);
        if (heroTile!=null)
        {
            heroTile.PopulateActiveAbilities(true);
        }

        // return the difference in points
        var delta = costAfter - costBefore;
        return delta;
    }

	// UI
	public void OnTapPause()
	{
	    // Pausing is blocked once the match-over lock is set.
	    if (WPGame.Instance.matchOverPauseLock)
	        return;

        // user can only pause during the active Player turn. Pausing is not allowed for the Opponents turn, ability, etc.
	    if (WPGame.Instance.GetCurrentGameState() != GameState.P1Turn)
	    {
	        return;
	    }

        if (BattlePauseController.HasInstance)
        {
            BattlePauseController.Instance.ShowPauseMenu();
        }
	}

	public void OnTapSpeedUp()
	{
	    // Flips between normal speed and MiscParams.BattleSpeedUp and saves the choice.
	    TogglePreferredTimeScale();
	}

	public void OnTapViewWaves()
	{
	}


    // consumables
	public void OnTapConsumables()
	{
	    // Consumables open only on the user's turn and only while input is enabled.
	    if (WPGame.Instance.GetCurrentGameState() != GameState.P1Turn || WPGame.Instance.disableUserInput)
	        return;

	    if (consumablesParent != null)
	    {
	        // Reuses the open flyout if there is one and repopulates it on every tap.
	        if (ConsumablesScript == null)
	        {
	            var consumableObj = consumablesParent.InstantiateAsChild(consumablesPrefab);
                ConsumablesScript = consumableObj.GetComponent<HUDConsumableFlyoutScript>();
	        }
            ConsumablesScript.Populate();
            ConsumablesScript.Show();
	    }
	}

    public void UseConsumable(string consumableID)
	{
        // Consumable IDs unknown to team 0 are ignored without a message.
        WPGame.TeamInfo.ConsumableInfo con = WPGame.Instance.Teams[0].GetConsumableInfo(consumableID);
        if (con == null)
            return;

	    ConsumableData consumableData = ConsumableDataManager.Instance.GetData(consumableID, true);
        // Both the team's battle count and the player's currency balance must be positive before
        // usefulness is checked.
        var curAmount = PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount(consumableData.ConsumableCurrency.ID);
        var consumableCount = (int)con.count;

        ConsumableData.UsefulReason reason = ConsumableData.UsefulReason.USEFUL;
        // Not enough to even show tooltip
        if (consumableCount <= 0 || curAmount <= 0)
        {
            string title = LORNETIALocalization.Get("!!CONSUMABLE_EXHAUSTED_TITLE");
            string body = LORNETIALocalization.Get("!!CONSUMABLE_EXHAUSTED_BODY");

            title = title.Replace("<item_name>", consumableData.ConsumableCurrency.CurrencyName);
            body = body.Replace("<item_name>", consumableData.ConsumableCurrency.CurrencyName);

            SimplePopupController.Instance.ShowMessage(title, body);
        }
        else if (!consumableData.IsUseful(PlayerInfoScript.Instance.StateData, out reason))
        {
            // IsUseful fills reason, and the popup body is the localized text for that reason.
            var title = consumableData.GetUselessTitleLocStr();
            var body = ConsumableData.GetUsefulReasonLocString(reason);

            SimplePopupController.Instance.ShowMessage(title, body);
        }
	    else
	    {
            // Nothing is spent locally until the server call reports back through
            // UseConsumableApproved.
            BattleServerController.UseConsumable(consumableID, UseConsumableApproved);
	    }
	}
	
	void UseConsumableApproved(string consumableId)
	{
	    // Runs as a coroutine so the flight animation can span frames.
	    StartCoroutine(UseConsumableApprovedCo(consumableId));
	}

	IEnumerator UseConsumableApprovedCo( string consumableId )
	{
	    // The slot index is read before the count is reduced, and it is reused below to find the
	    // flyout tile to animate.
	    var slot = WPGame.Instance.Teams[0].GetConsumableInfoIndex(consumableId);
	    WPAnalyticsManager.Instance.AddBattleConsumableUsed(slot);

	    // Take away one consumable count (may be some custom logic later)
	    WPGame.Instance.Teams[0].ReduceConsumableCount(consumableId, 1);

        WPGame.TeamInfo.ConsumableInfo con = WPGame.Instance.Teams[0].GetConsumableInfo(consumableId);
	    PlayAbilityBanner(con.abilityState);
	    // With the flyout closed there is no tile to fly, so the coroutine ends here, after the
	    // banner and count change, and does not reach TriggerAbilitySequence below.
	    if (ConsumablesScript == null)
	        yield break;

	    Transform spawnPoint = ParticleCanvasController.Instance.VFXSpawnPointAbility;
	    GameObject selectedTile = ConsumablesScript.mConsumableTiles[slot].consumableImage.gameObject;
        // A copy of the tile's image flies under the VFX spawn point while the original image is
        // hidden.
        GameObject dupTileObj = spawnPoint.InstantiateAsChild(selectedTile);
        selectedTile.SetActive(false);

	    Vector3 startPos = selectedTile.transform.position;
	    dupTileObj.transform.position = startPos;
	    Vector3 endPos = spawnPoint.position;

	    // The copy starts at 1.5 times its size and shrinks to 1.5 × 0.667 ≈ 1.0, about its own
	    // size, by the end.
	    Vector3 startScale = dupTileObj.transform.localScale * 1.5f;
	    Vector3 endScale = startScale * 0.667f;

        ConsumablesScript.Hide();
        ConsumablesScript = null;

	    float elapsedTime = 0f;
	    // v is the offset from the end point. Each frame it is rotated about Z by totalRotation
	    // times the curve value, and the resulting point is lerped toward endPos by that same
	    // value, so the tile circles inward to the spawn point.
	    Vector3 v = startPos - endPos;
	    while (elapsedTime < consumableAnimation.totalTime)
	    {
	        elapsedTime += Time.deltaTime;
            v = Quaternion.AngleAxis(consumableAnimation.totalRotation * (consumableAnimation.useTileCurve.Evaluate(elapsedTime / consumableAnimation.totalTime)), Vector3.forward) * v;
	        Vector3 posOnCircle = endPos + v;
            Vector3 alteredPos = Vector3.Lerp(posOnCircle, endPos, consumableAnimation.useTileCurve.Evaluate(elapsedTime / consumableAnimation.totalTime));
            Vector3 alteredScale = Vector3.Lerp(startScale, endScale, consumableAnimation.useTileCurve.Evaluate(elapsedTime / consumableAnimation.totalTime));

            dupTileObj.transform.position = alteredPos;
	        dupTileObj.transform.localScale = alteredScale;
	        yield return null;
	    }
        // One frame after the copy is destroyed, the consumable's ability runs with no banner,
        // because the banner was already played above.
        Destroy(dupTileObj);
        yield return null;

        TriggerAbilitySequence(con.abilityState, false);
    }
    #region Popups
    public void ShowTargetReticle(Vector3 _pos)
    {
		WrestlerFightController.Instance.ShowTargetReticle(_pos);
    }

    public void HideTargetReticle()
    {
		WrestlerFightController.Instance.HideTargetReticle();
    }

    public void ShowPlayerTargetReticle(bool show)
    {
        playerTargetReticule.SetActive(show);
    }

    public void SetPlayerTargetReticlePosition(PlayerState player)
    {
        var heroTile = GetHeroPortrait(player);
        // Moves the reticle onto the player's portrait tile.
        playerTargetReticule.transform.position = heroTile.transform.position;
    }
    #endregion

    public Vector3 GetProjectedUIPos(Vector3 _objPos, Camera _cam1 = null, Camera _cam2 = null)
    {
        Vector3 pos = _objPos;
        // By default converts from the fight camera into the camera that renders this HUD's layer.
        Camera fromCam = _cam1 != null ? _cam1 : MMFightCamera.Instance.FightCamCamera;
        Camera toCam = _cam2 != null ? _cam2 : LORNETIAUtils.FindCameraForLayer(gameObject.layer);

        // The screen-space round trip is skipped when both cameras are the same.
        if (fromCam != toCam)
        {
            pos = fromCam.WorldToScreenPoint(pos);
            pos = toCam.ScreenToWorldPoint(pos);
        }

        // The result is clamped to y 100..200 and x -120..120, while z is left as computed; a
        // converted point of (300, 50) becomes (120, 100).
        pos.y = Mathf.Clamp(pos.y, 100, 200f);
        pos.x = Mathf.Clamp(pos.x, -120f, 120f);

        return pos;
    }

    public List<Component> FindFlyTargets(GemType gemType)
    {
        // Flying gems target the team whose turn it is.
        var playerType = WPGame.Instance.CurrentTeam;
        List<Component> targets = new List<Component>();

        var portraits = GetHeroPortraits(playerType, gemType);

        foreach(var heroTile in portraits)
        {
            if (heroTile != null && !heroTile.mPlayer.Eliminated)
            { 
                // Each living character with an ability of this gem type adds its ability bar
                // target, or the tile itself when no target is set.
                targets.Add((Component)heroTile.abilityBarTarget ?? heroTile);
            }
        }

        // On the user's turn, loot gems also fly to the first loot counter icon when the counter
        // exists.
        if (gemType == GemType.Loot && playerType == PlayerType.User && LootGemCounter.HasInstance)
        {
            var lootGemTarget = LootGemCounter.Instance.lootGemIcons[0];
            if (lootGemTarget != null)
            {
                targets.Add(lootGemTarget);
            }
        }

        return targets;
    }
    
    public List<HUDCharacterUIController> GetHeroPortraits( PlayerType player, GemType _gemType = GemType.None )
    {
        HUDCharacterUIController[] arr = player == PlayerType.User ? UserHeroPortraits : OppHeroPortraits;

        // GemType.None returns every tile in the row; any other type keeps only tiles whose player
        // has an ability of that gem type.
        if (_gemType == GemType.None)
        {
            var mArray = UnityExtensions.FindAll(arr, p => p != null);
            return mArray;
        }

        //if gem type given, only get charaters with gem type (ignore everything else)
        var portraits = UnityExtensions.FindAll(arr, (m => m != null && m.mPlayer.AbilitySet.Exists(a => a != null && a.Item.Form.CType == _gemType)));
        return portraits;
    }

    public void ATLDamageCountClearOnPortraits()
    {
        // Clears the row of whichever team is currently acting.
        var attackerList = WPGame.Instance.CurrentTeam == PlayerType.User ? UserHeroPortraits : OppHeroPortraits;
        foreach( var hp in attackerList )
        {
            if ( hp!=null )
            {
                hp.DelayHideAttackValue();
            }
        }
    }


    public void ShowPortraitAttack(PlayerState attacker, bool show, bool autoHide = false, bool isAbilityAttack = false)
    {
		// Only user tiles play attack tweens; opponent attackers are ignored.
		if ( attacker.Type!=PlayerType.User ) { return; }

        var characterTile = GetHeroPortrait(attacker);
        if (show)
            characterTile.PlayAttackTween(autoHide, isAbilityAttack);
        else
            characterTile.HideAttackTween();

        // For ability attacks, the other tiles are dimmed when shown without auto-hide and
        // undimmed on hide; auto-hiding shows leave them as they are.
        if (isAbilityAttack)
        {
            if (!autoHide || !show)
            {
                var portraits = attacker.Type == PlayerType.User ? UserHeroPortraits : OppHeroPortraits;
                foreach (var tile in portraits)
                {
                    if (tile != null && tile != characterTile) // not my tile
                    {
                        tile.PlayDimTween(show);
                    }
                }
            }
        }
    }

    public void StopAllAbilityCoroutines()
    {
        // Stops every registered ability sequence and empties the registry, so IsAbilityActive
        // returns false afterwards.
        foreach (var kvp in dictAbilityCoroutines)
        {
            if (kvp.Value != null)
            { 
                StopCoroutine(kvp.Value);
            }
        }
        dictAbilityCoroutines.Clear();
    }

    public bool IsAbilityActive()
    {
        return dictAbilityCoroutines.Count > 0;
    }

    public void TriggerAbilitySequenceAI(AbilityState ability)
    {
        var characterTile = GetHeroPortrait(ability.OwnerPlayer);
        // AI abilities only play the use effect on the owner's tile; no coroutine is started or
        // registered.
        characterTile.TriggerAbilityUseEffect(ability);
    }
    
	public void TriggerAbilitySequence(AbilityState ability, bool showAbilityBanner = true)
	{
	    PlayerState ownerPlayer = ability.OwnerPlayer;
	    PlayerState player = null;

		// An opponent owner first sets its team target. A confuse or berserk pick, when one
		// exists, becomes the owner's target; otherwise the current target is used. Abilities with
		// no owner player use their team's target.
		if ( ownerPlayer!=null )
		{	
		    // opponent player!
		    if (ownerPlayer.Type == PlayerType.Opponent)
		    {
                WPGame.Instance.SelectTeamTarget(ownerPlayer);
		    }

			player = WPGame.Instance.SelectTargetFromConfuseOrBerserk( ownerPlayer );
			if (player != null)
			{
				ownerPlayer.SetTargetCharacter(player, true);
			}
			else
			{
				player = WPGame.Instance.GetCurrentTarget(ownerPlayer);
			}				
		}
		else
		{
			player = WPGame.Instance.GetTeamTarget(ability.Owner);
		}

	    if (ability.Owner == PlayerType.User)
	    {
            // track trigger ability count for Quest Goals
            if (!ability.Item.isPassive)
            {
                WPGame.Instance.IncrementAbilityUsedCount();
            }
	    }
        
		// Registered under the owner's allPlayersIndex, or -1; AbilitySequence removes the same
		// key at its end.
		Coroutine co = StartCoroutine( AbilitySequence( ability, player, showAbilityBanner) );
		dictAbilityCoroutines.Add( ownerPlayer==null ? -1 : (int)ownerPlayer.allPlayersIndex, co );
    }

	public void PlayAbilityBanner( AbilityState abilityState )
	{
        var ability = abilityState.Item;
		var owner = abilityState.Owner;

        // ability name and desc or item name

        string abilAndItemName;
        string abilOrItemDesc = string.Empty;

        // Consumable banners show the currency name of the consumable whose AbilityID matches this
        // ability, fall back to the ability name, and carry no description.
        if (ability.isConsumable)
        {
           var consumableData = ConsumableDataManager.Instance.GetDatabase().Find(c => c.AbilityID == ability.Form.ID);

            abilAndItemName = consumableData != null ?
				consumableData.ConsumableCurrency.CurrencyName :
                ability.Form.Name;
        }
        else
        {
            // Non-consumables show the name, a space, the localized level label and the level
            // number written straight after it, so level 3 ends in the label followed by 3.
            abilAndItemName = ability.Form.Name + " " + LORNETIALocalization.Get("!!LV") + ability.AbilityLevel;

            abilOrItemDesc = ability.GetParsedDescription();
        }

        BattleMessagesController.Instance.SetPowerMoveText(abilAndItemName, abilOrItemDesc, owner, ability.isConsumable);

        // ability icon
        if (owner == PlayerType.Opponent)
        {
            var heroTile = GetHeroPortrait(abilityState.OwnerPlayer);

            Image iconImg = null;

            if (heroTile != null)
            {
                // Passive abilities use the passive icon and active ones the first weapon icon;
                // the banner icon is moved only when an icon is found.
                iconImg = !ability.isPassive ?
                    heroTile.weaponIcon.Length > 0 ? heroTile.weaponIcon[0] : null
                    : heroTile.passiveAbilIcon;
            }

            if (iconImg != null)
            {
                BattleMessagesController.Instance.SetAbilityIconPosition(owner, iconImg.transform.position);
            }
        }
        // end of ability icon

        // banner
        bool isConsumable = ability.isConsumable;

		// Passive banners take the owner character's class colour, active ones the ability's gem
		// colour.
		Color abilityInterior = ability.isPassive ? abilityState.OwnerPlayer.Wrestler.Form.GetCharacterClassColor() : ability.Form.GetGemColor();

        BattleMessagesController.Instance.SetAbilityBannerLook(owner, abilityInterior, ability.Form.MoveCardIconTexture);
        BattleMessagesController.Instance.ShowBannerPowerMove( isConsumable, owner, ability.isConsumable );
	}

	IEnumerator AbilitySequence( AbilityState ability, PlayerState _damagedCharacter, bool showAbilityBanner )
	{	
	    // Set before any wait, so IsInAbilitySequence already reports true during the user's
	    // pre-sequence pause.
	    inAbilitySequence = true;

		PlayerState player = ability.OwnerPlayer;

        if ( player!=null )
        {
            // darken all other characters        
            ShowPortraitAttack(player, true, false, true);
        }

		// if user move then pause for a moment before starting sequence
        if( ability.Owner == PlayerType.User )
        {
            if (WaitBeforePlayerAbilitySequence > 0f)
            {
                yield return new WaitForSeconds(WaitBeforePlayerAbilitySequence);
            }            
        }

		// signal ability usage since for some CPU abilities, the portrait is not on screen
		WPGame.Instance.OnStartAbilitySequence( ability );
		// Records whose ability popup is showing; null for abilities with no owner player.
		WPGame.Instance.globals.AbilityPopupShowingPlayer = player;

        //show popup info
		if (!ability.Item.isConsumable)
		{
		    // Non-consumables are used here and the tile plays its use action, followed by a fixed
		    // 1 s wait; consumables skip both.
		    HUDCharacterUIController characterTile = GetHeroPortrait(player);
			ability.Use();		

			// player attack animation
            if (ability.Item.isPassive)
            {
                characterTile.ShowUsingPassiveAbilityEffect();
            }
            characterTile.PlayAbilityUseAction();
            yield return new WaitForSeconds(1f);
        }
		
	    if (showAbilityBanner)
	    {
	        // banner popup
            if (player == null || player.Type != PlayerType.User)
	        {
	            // User-owned abilities get no banner here; for an opponent owner the opponent row
	            // is hidden while the banner plays.
	            PlayAbilityBanner(ability);

	            if (player != null && player.Type == PlayerType.Opponent)
	                ShowPortraits(false, PlayerType.Opponent);
                
            }
	    }

        // The full animation plays only when the owner exists and is neither pinned nor in
        // submission; otherwise both callbacks run back to back below.
        if (player!=null && !player.pinned && !player.inSubmission)
        {
            WPGame.Instance.currentAbilityState = ability;

			WrestlerModel wrestlerModel = WrestlerFightController.Instance.GetWrestlerModel( player );
            var animInfo = new AnimTriggerInfo(wrestlerModel.animator, ability);

            // For the user's own abilities (entire screen gets blurred), we need to turn off the scene's UI (so it doesn't get effected by the blur)
            if(ability.Owner == PlayerType.User)
            {
                // Hide the UI for player turn abilities so the blur doesn't effect it.
                sceneUIParent.SetActive(false);
            }

			// start the attack sequence
			WrestlerFightController.Instance.PlayDamageSequence(animInfo, _damagedCharacter,
				delegate() { AbilityAnimDoneCallback( ability, _damagedCharacter);  },	// on all anims done
                delegate () { AbilityAnimReadyToHitCallback(ability); } // on ready to hit
				);
        }
        else
        {
            // Consumables get a 0.2 s pause before their effect lands.
            if (ability.Item.isConsumable)
            {
                yield return new WaitForSeconds(0.2f);
            }
            AbilityAnimReadyToHitCallback(ability);
            AbilityAnimDoneCallback(ability, _damagedCharacter );
		}

        // The registry entry is dropped here, at the end of the coroutine, not in the done
        // callback.
        dictAbilityCoroutines.Remove(player == null ? -1 : (int)player.allPlayersIndex);

        // check tutorial after ability sequence
	    TutorialModuleController.Instance.CheckTrigger("battle");
	}

    private void AbilityAnimReadyToHitCallback(AbilityState ability)
    {
        // Ready to hit!! Hide the blocking black for the player's turn only
        if (ability.Owner == PlayerType.User)
        {
            sceneUIParent.SetActive(true);
        }

        // on ready to dhit
        if (ability.OwnerPlayer != null)
        {
            // Undims the other tiles and redraws this tile's ability meters.
            ShowPortraitAttack(ability.OwnerPlayer, false, false, true);

            var characterTile = GetHeroPortrait(ability.OwnerPlayer);
            characterTile.PopulateActiveAbilities(true);
        }
    }

	private void AbilityAnimDoneCallback( AbilityState _ability, PlayerState _damagedCharacter )
	{	
        // Once the match is over nothing else runs, and that includes the reset of
        // inAbilitySequence.
        if (WPGame.Instance.isMatchOver)
        {
            return;
        }

		if ( _ability!=null ) 
		{
			// change current target
			if ( _ability.CanSwitchTargets() )
			{
				PlayerState target = WPGame.Instance.GetCurrentTarget( _ability );
				WPGame.Instance.CheckForTargetElimination( target );
			}

            ScriptTriggerType scriptTriggerType = _ability.GetScriptTriggerType();		// Decide which type of script trigger this ability will use
            _ability.CallScriptFunction(scriptTriggerType);
			
			// Only in one-shot render mode: user portraits of the owner and of the damaged
			// character are re-rendered for 0.1 s after the hit.
			if ( !useRenderTextureAlways )
			{
				if ( useRenderTexture ) 
				{ 
					if ( _ability.OwnerPlayer!=null && _ability.OwnerPlayer.Type==PlayerType.User ) { SetRenderPortraitProcess(_ability.OwnerPlayer, 0.1f); }
					if ( _damagedCharacter!=null && _damagedCharacter.Type==PlayerType.User ) { SetRenderPortraitProcess(_damagedCharacter, 0.1f); }
				}
			}
        }
        inAbilitySequence = false;
	}


    public void TriggerCombo(int numCombo, PlayerState Attacker, int damage, EventDelegate.Callback callback, PlayerState _damagedCharacter, bool isAbility = false)
    {
        var game = WPGame.Instance;

        // NOT ATL and regular attack...  play basic attack
        if (!isAbility && damage >= _damagedCharacter.HP)
        {
            // A normal attack whose damage is at least the target's HP plays the plain attack
            // animation and skips the combo.
            var animator = WrestlerFightController.Instance.GetAnimator(Attacker);
            var animInfo = new AnimTriggerInfo(animator, Attacker);
            WrestlerFightController.Instance.PlayDamageSequence(animInfo, _damagedCharacter, callback);
            return;
        }

        // combo starts at 0 for no combo
        if ( numCombo >= 0 ) // show appropriate combo type
        {
            int comboType = numCombo;
            // The combo count is clamped into 1..ComboVariationCount.Length, so 0 plays the first
            // combo type. With numCombo 7 and 4 types, comboType is 4 and the index is 3; if that
            // entry is 3, Random.Range(1, 4) picks variation 1, 2 or 3, and the trigger name is
            // Combo_T04.
            comboType = Mathf.Clamp(comboType, 1, WrestlerFightController.Instance.ComboVariationCount.Length);
            var comboArrayIdx = comboType - 1;
            var variationCount = WrestlerFightController.Instance.ComboVariationCount[comboArrayIdx];
            int randVariation = variationCount == 0 ? 0 : UnityEngine.Random.Range(1, variationCount + 1);
            WrestlerModel wrestlerModel = WrestlerFightController.Instance.GetWrestlerModel(Attacker);
            var animInfo = new AnimTriggerInfo(wrestlerModel.animator, Attacker, "Combo_T0" + comboType, comboType, randVariation, isAbility);
            WrestlerFightController.Instance.PlayDamageSequence(animInfo, _damagedCharacter, callback);
        }
        else
        {
            if (callback != null)     // no combo throw callback immediately
            {
                callback();
            }
        }
      
    }


	public Coroutine ATLDamageValueOnPortraits( Dictionary<PlayerState, int> attackersDamage, bool isMultiply, Action callback = null )
	{
		// The returned Coroutine lets callers yield until the count-up and its waits are done.
		return StartCoroutine( ATLDamageValueOnPortraitsCo( attackersDamage, isMultiply, callback ) );
	}
    private IEnumerator ATLDamageValueOnPortraitsCo( Dictionary<PlayerState, int> attackersDamage, bool isMultiply, Action callback )
    {
		// An empty dictionary skips both waits and goes straight to the callback.
		if ( attackersDamage.Count>0 )
		{
			yield return new WaitForSeconds(TimeToWaitBeforeMultiplier);
			foreach ( var kvp in attackersDamage )
			{
				var charController = GetHeroPortrait( kvp.Key );
				// Each attacker's tile counts up to its new total, with GemType.None passed for
				// every entry.
				charController.ATLDamageCountUpOnPortrait_WithNewTotal( kvp.Value, GemType.None, isMultiply );
			}
			yield return new WaitForSeconds(TimeToWaitAfterMultiplier);
		}
		if ( callback!=null ) { callback(); }
    }

    public void HideAttackValueOnPortraits(PlayerState _player = null)
    {
        // With no player, the acting team's whole row is cleared; otherwise only that player's
        // tile.
        if (_player == null)
        {
            var attackerList = WPGame.Instance.CurrentTeam == PlayerType.User ? UserHeroPortraits : OppHeroPortraits;
            foreach (var heroTile in attackerList)
            {
                if (heroTile != null)
                {
                    heroTile.DelayHideAttackValue();
                }
            }
        }
        else
        {
            var charController = GetHeroPortrait(_player);
            charController.DelayHideAttackValue();
        }

    }

    public void TransferAttackValueOnPortrait(PlayerState _player)
    {
        // already eliminated why bother?
        if(_player == null || _player.Eliminated)
        {
            return;
        }

        var charController = GetHeroPortrait(_player);
        charController.TransferAttackValue();
    }

    void OnAbilityHelpShown(bool shown)
    {
        // While help is shown the board takes the user-active look; when it is hidden the board
        // switches to the opponent look.
        ShowUserActiveTurn(shown);
        // if battle message/ ability banner is shown the hide banner
        if (shown)
        {
            BattleMessagesController.Instance.HideAbilityBanner();
        }
    }

    void OnGemInfoShown(bool shown)
    {
        if (shown)
        {
            // Opening gem info closes the other popups but not the gem info itself.
            ClosePopups(false);
        }

        BattleAudioController.Instance.PlayGemInfoSound(shown);
    }

    public void ShowWinLossPresentation (bool isVictory, EventDelegate.Callback callback)
    {
        // The pause menu and popups are removed on a loss, when the health-countdown feature
        // version is below 1, or before the tutorial is complete; in any other case they are left
        // in place here.
        if (!isVictory || WPGame.Feature_HealthCountdown_Version < 1 || !TutorialController.Instance.IsFTUEComplete())
        {
            DestroyPauseMenu();
            ClosePopups();
        }
        BattleMessagesController.Instance.HideOpponentTakingTurn();
        HideAttackValueOnPortraits();
        // Running ability sequences are stopped so they cannot act during the presentation.
        StopAllAbilityCoroutines();

        StartCoroutine(ShowWinLossPresentationCo(isVictory, callback));
    }

    IEnumerator ShowWinLossPresentationCo(bool isVictory, EventDelegate.Callback callback)
    {
        // A scaled second, so a battle speed-up shortens this delay.
        yield return new WaitForSeconds(1f);

        // this is the cheap way... just destroy objects
        Destroy(PZGame.Instance.gameObject);
        Destroy(AbilityHelp.Instance.gameObject);
        Destroy(BattleInputNotification.Instance.gameObject);

        // The asset unload is started before the callback, and the callback does not wait for it
        // to finish.
        LORNETIAMemoryManager.Instance.UnloadUnusedAssetsAsync();

        if (callback != null)
            callback();
    }

    public Vector3 CalcTargetPosition(Component target, GameObject flyObj)
    {
		Transform tr;
		Button btn = target as Button;
		if ( btn!=null && btn.targetGraphic!=null ) { tr = btn.targetGraphic.transform; }
		else { tr = target.transform; }

        Vector3 pos;

        // when gem counters haven't been clicked on yet, target is Button type
        // but we should restore a true position from a Image transform 
        // (display is the same either way)
        RectTransform trRect = tr as RectTransform;
        // RectTransforms use the world position of their rect's centre rather than their pivot, so
        // an off-centre pivot does not shift the target.
        if (trRect != null)
        {

            pos = trRect.TransformPoint(trRect.rect.center);
        }
        else
        {
            pos = tr.position;
        }

        // Without a fly object the raw world position is returned. With one, the point is moved
        // from the target's camera into the fly object's camera, but only when both cameras are
        // found and they differ.
        if (flyObj != null)
        {
            if (activeCameras == null)
            {
                activeCameras = FindObjectsOfType(typeof(Camera));
            }

            Camera fromCam = LORNETIAUtils.FindCameraForLayer(tr.gameObject.layer, activeCameras);
            Camera toCam = LORNETIAUtils.FindCameraForLayer(flyObj.layer, activeCameras);
           
            //"pos" is the position of our target in the 3D world, not so useful for 2D graphics
            //We need to find the 2D position of our target in screen space and then unproject this on our 2D graphics canvas
            if (fromCam != null && toCam != null && fromCam != toCam)
            {
                pos = fromCam.WorldToScreenPoint(pos);
                pos = toCam.ScreenToWorldPoint(pos);
            }
        }
        return pos;
    }

    public void DestroyPauseMenu()
    {
        // The pause button is destroyed and its reference cleared, so repeated calls skip it.
        if (pauseButton != null)
        {
            Destroy(pauseButton.gameObject);
            pauseButton = null;
        }

        // destroy menu if created
        if (BattlePauseController.HasInstance)
        {
            BattlePauseController.Instance.DestroyPauseMenu();
        }
    }
    void OnBackButton()
    {
        OnTapPause();
    }

    public void UpdateRPSIndicators(PlayerType playerType)
    {
        // Refreshes the RPS arrow on every tile in the given row.
        var portraits = GetHeroPortraits(playerType, GemType.None);
        foreach (var p in portraits)
        {
            p.UpdateRPSArrowIndicator();
        }
    }

    public void ShowComboCounter(int comboCount, int teamIndex)
    {
        // A negative team index means no team, and the call does nothing.
        if (teamIndex < 0)
            return;

        // Team 0 uses the player widgets; every other index uses the enemy widgets.
        LORNETIATextMeshProUGUI counter = (teamIndex == 0) ? comboValuePlayerText : comboValueEnemyText;
        if (counter != null)
        {
            counter.text = comboCount + "x";
        }

        UITweenController[] tweens = (teamIndex == 0) ? showComboPlayerTweens : showComboEnemyTweens;
        if (tweens != null && tweens.Length > 0)
        {
            // The combo count picks the tween, clamped into the array: with 3 tweens, a combo of 5
            // plays index 2 and a combo of 0 plays index 0.
            int tweenIndex = Mathf.Max(0, Mathf.Min(tweens.Length - 1, comboCount));
            UITweenController comboTween = tweens[tweenIndex];
            if (comboTween != null)
            {
                comboTween.Play();
            }
        }
    }

    public void HideComboCounter(int teamIndex)
    {
        if (teamIndex < 0)
            return;

        UITweenController comboTween = (teamIndex == 0) ? hideComboPlayerTween : hideComboEnemyTween;
        if (comboTween != null)
        {
            comboTween.Play();
        }
    }

    public void ShowUserActiveTurn(bool active)
    {
        // Only a real change of state plays a tween, updates the frozen-board message and
        // recolours the game board.
        if (isShowingUserActiveTurn == active)
            return;
        isShowingUserActiveTurn = active;

        UITweenController tween = !active ? enemyTurnBoardChangeTween : playerTurnBoardChangeTween;
        if (tween != null)
        {
            tween.Play();
        }

        BattleMessagesController.Instance.ShowFrozenBoardStart(!active);

        PZGameBoard.Instance.UpdateUserActiveTurnColor(active);
    }

    public void ShowExtraTurnTween(int teamIndex)
    {
        // Repeated calls for the same team do nothing, and showing another team's tween does not
        // hide the current one first.
        if (showingExtraTurnTeamIndex == teamIndex)
            return;

        UITweenController tween = (teamIndex == 0) ? showXtraTurnPlayerTween : showXtraTurnEnemyTween;
        if (tween != null)
        {
            tween.Play();
        }
        showingExtraTurnTeamIndex = teamIndex;
    }

    public void HideExtraTurnTween()
    {
        // Hides whichever team's tween is marked as showing, then marks none as showing.
        if (showingExtraTurnTeamIndex < 0)
            return;

        UITweenController tween = (showingExtraTurnTeamIndex == 0) ? hideXtraTurnPlayerTween : hideXtraTurnEnemyTween;
        if (tween != null)
        {
            tween.Play();
        }
        showingExtraTurnTeamIndex = -1;
    }

    public void ShowBattleMessage(string message)
    {
        if (battleMessageText != null)
        {
            battleMessageText.text = message;
        }

        if (showBattleMessageTween != null)
        {
            showBattleMessageTween.PlayWithCallback(onFinishShowingBattleMessage, true);
        }
        showingBattleMessage = true;
    }

    public void HideBattleMessage()
    {
        if (!showingBattleMessage)
            return;

        if (hideBattleMessageTween != null)
        {
            hideBattleMessageTween.Play();
        }
        showingBattleMessage = false;
    }

    void onFinishShowingBattleMessage()
    {
        showingBattleMessage = false;
    }

    /// <summary>
    /// One-shot camera run for the given time; it is not tracked in PortraitRenderCos, so it cannot
    /// be stopped through that array.
    /// </summary>
    public void SetRenderPortraitProcess(int _charIndex, float _time)
    {
        StartCoroutine( RenderPortraitSequence( _charIndex, _time ) );
    }
    public void SetRenderPortraitProcess(PlayerState _player)
    {
        // Restarts the slot's continuous render. The index comes from GetTeammateIndex and must
        // fall inside PortraitRenderCos.
        int charIndex = WPGame.Instance.GetTeammateIndex(_player);
		if ( PortraitRenderCos[charIndex]!=null ) { StopCoroutine( PortraitRenderCos[charIndex] ); }
		PortraitRenderCos[charIndex] = StartCoroutine( RenderPortrait_Coroutine(charIndex) );
    }
    public void SetRenderPortraitProcess(PlayerState _player, float _time)
    {
        // Stops the slot's continuous render before the one-shot run, so the two never move the
        // same camera together.
        int charIndex = WPGame.Instance.GetTeammateIndex(_player);
		if ( PortraitRenderCos[charIndex]!=null ) { StopCoroutine( PortraitRenderCos[charIndex] ); } 
		PortraitRenderCos[charIndex] = null;
        StartCoroutine(RenderPortraitSequence(charIndex, _time));
    }

	public float CamOffsetZ { get { return renderCamOffsetZ; } }
	public float CamHeadOffset { get { return renderCamOffsetFromHeadY; } }
	public float CamOffsetZAttack { get { return renderCamOffsetZAttack; } }
	public float CamHeadOffsetAttack { get { return renderCamOffsetFromHeadYAttack; } }
    IEnumerator RenderPortraitSequence(int _charIndex, float _time)
    {
        // Checks every frame until the game state is past Intro and the user wrestler for this
        // slot exists.
        while (WPGame.Instance.GetCurrentGameState() <= GameState.Intro)
        {
            yield return null;
        }
        while (_charIndex >= WrestlerFightController.Instance.WrestlersByType[0].Count)
        {
            yield return null;
        }

        WrestlerModel model = null;
        // One render camera per user slot, enabled only for the length of the run.
        Camera cam = MMFightCamera.Instance.PlayerRenderCamera[_charIndex];
        UserHeroPortraits[_charIndex].charPortrait.gameObject.SetActive(false);
        if (cam != null)
        {

            cam.gameObject.SetActive(true);
            float elpTime = 0f;
            while (elpTime < _time)
            {
                model = WrestlerFightController.Instance.WrestlersByType[0][_charIndex];
                if (model != null)
                {
                    model.SetCharacterTransform();

                    model.HideCharacterObjects(false);

                    Transform t = model.transform;
                    // The camera looks at root + (head - root) × CamHeadOffset and sits CamOffsetZ
                    // along the model's rotated Z axis. With root (0,0,0), head (0,1.8,0) and an
                    // offset of 1.03, the look point is (0,1.854,0); with CamOffsetZ 2 and no
                    // rotation, the camera is at (0,1.854,2).
                    Vector3 pos = new Vector3(t.position.x, t.position.y, t.position.z);
                    if (model.head != null)
                    {
                        t = model.head.transform;
                        Vector3 distHead = t.position - pos;
                        distHead *= CamHeadOffset;
                        pos += distHead;
                    }

                    Vector3 dist = new Vector3(0f, 0f, CamOffsetZ);
                    Vector3 posCam = pos + (model.transform.rotation * dist);

                    cam.transform.position = posCam;
                    cam.transform.LookAt(pos);
                }
                elpTime += Time.deltaTime;
                yield return null;
            }

            // When the time is up the camera is turned off, and one frame later the model's
            // character objects are hidden again.
            cam.gameObject.SetActive(false);
            yield return null;
            model.HideCharacterObjects(true);
        }

		// A character that is dead by now switches to the static dead portrait after one more
		// second.
		if ( UserHeroPortraits[_charIndex].mPlayer != null && UserHeroPortraits[_charIndex].mPlayer.GetCharacterState() == CharacterState.Dead )
		{
			yield return new WaitForSeconds(1f);
			SetDeadCharacterPortrait(_charIndex);
		}
    }
    IEnumerator RenderPortrait_Coroutine(int _index)
    {
        // Waits until this slot's wrestler model exists.
        while (_index >= WrestlerFightController.Instance.WrestlersByType[0].Count)
        {
            yield return null;
        }
        WrestlerModel model = WrestlerFightController.Instance.WrestlersByType[0][_index];
        model.SetCharacterTransform();
        Camera cam = MMFightCamera.Instance.PlayerRenderCamera[_index];
        var player = WPGame.Instance.GetPlayer(_index);

        UserHeroPortraits[_index].charRenderPortrait.gameObject.SetActive(true);
        UserHeroPortraits[_index].charPortrait.gameObject.SetActive(false);
        if ( cam != null )
		{
			// Follows the model every frame for as long as the player is alive.
			while ( player!=null && player.Eliminated==false ) 
			{
				// Quick attacks use the attack size and offsets; otherwise the idle ones are used.
				bool isAttacking = UserHeroPortraits[_index].GetIsQuickAttack();

                float size = !isAttacking ? renderingImageSizeIdle : renderingImageSizeAttack;
                UserHeroPortraits[_index].SetRenderPortraitSize(size);

				float offsetY = !isAttacking ? CamHeadOffset : CamHeadOffsetAttack;
				float offsetZ = !isAttacking ? CamOffsetZ : CamOffsetZAttack;
				model.HideCharacterObjects(false);
				Transform t = model.transform;
				Vector3 pos = new Vector3( t.position.x, t.position.y, t.position.z );
				if ( model.head!=null )
				{
					t = model.head.transform;
					Vector3 distHead = t.position - pos;
					distHead *= offsetY;
					pos += distHead;
				}
				Vector3 dist = new Vector3( 0f, 0f, offsetZ );
				Vector3 posCam = pos + (model.transform.rotation * dist);

				cam.transform.position = posCam;
			    cam.transform.LookAt(pos);

				cam.gameObject.SetActive(true);

				yield return null;
			}
		}
    }
	private void SetDeadCharacterPortrait(int _index)
	{
		// Sets the dead image, shows the static portrait and hides the render portrait through its
		// tween.
		UserHeroPortraits[_index].SetCharacterPortrait(CharacterState.Dead);
		UserHeroPortraits[_index].charPortrait.gameObject.SetActive(true);
		UserHeroPortraits[_index].hideRenderPortraitTween.Play();
	}
    #region Speed Up
    public float preferredTimeScale { get; private set; }

    void LoadPreferredTimeScale()
    {
        // When the speed-up is locked or the tutorial is not finished, the preference stays at 1,
        // Time.timeScale is left alone and the button is hidden.
        preferredTimeScale = 1f; // default timescale

        bool isUnlocked = PlayerInfoScript.Instance.SaveData.PlayerData.IsFeatureUnlocked(MenuType.BattleSpeedUp);
        if (!isUnlocked || !TutorialController.Instance.IsFTUEComplete())
        {
            if (speedUpButton != null)
                speedUpButton.gameObject.SetActive(false);

            return;
        }

        // The saved value is floored at 1, and anything above 1 is replaced by the current
        // MiscParams.BattleSpeedUp, so the save works as an on/off flag; stored 2 with
        // BattleSpeedUp 1.5 applies 1.5.
        var timescale = Mathf.Max(1f, PlayerPrefs.GetFloat(PREFS_TIME_SCALE, 1f));
        // for any timescales over 1.0 set when switching to a user who hasn't unlocked it yet, clamp/ reset it to 1.0;
        var speedUpScale = timescale - Mathf.Epsilon > 1f ? MiscParams.BattleSpeedUp : timescale;  // speed user is allowed to use is 1.5 or 2 (1.5 = 1, depending on player profile)
        SetPreferredTimeScale(speedUpScale);
    }

    /// <summary>
    /// PlayerPrefs key with no profile part, so every profile on the device shares it.
    /// </summary>
    const string PREFS_TIME_SCALE = "lornetia_battle_time_scale";
    void SavePreferredTimeScale(float timeScale)
    {
        // Values under 1 are raised to 1, and a value equal to the current preference is not saved
        // again.
        if (timeScale - Mathf.Epsilon < 1f)
            timeScale = 1f;

        // no change? return
        if (Mathf.Abs(preferredTimeScale - timeScale) < Mathf.Epsilon)
            return;

        PlayerPrefs.SetFloat(PREFS_TIME_SCALE, timeScale);
        SetPreferredTimeScale(timeScale, true);
    }

    void SetPreferredTimeScale(float timeScale, bool animate = false)
    {
        // Floored at 1. Time.timeScale is written only when it is not zero, so a paused game stays
        // paused with the new preference stored.
        float preferred = Mathf.Max(1f, timeScale);
       
        preferredTimeScale = preferred;
        if (Mathf.Abs(Time.timeScale) > Mathf.Epsilon)
        {
            Time.timeScale = preferredTimeScale;
        }

        // The off tween is used at normal speed and the on tween above it; when animate is false
        // the tween is played and ended at once.
        var tween = preferredTimeScale - Mathf.Epsilon <= 1f ? SpeedUpOffTween : SpeedUpOnTween;
        if (tween != null)
        {
            tween.Play();
            if (!animate)
                tween.End();
        }
    }

    public void ResetTimeScale()
    {
        // Uses the same zero check as SetPreferredTimeScale, so a paused timeScale is kept.
        preferredTimeScale = 1f;
        if (Mathf.Abs(Time.timeScale) > Mathf.Epsilon)
        {
            Time.timeScale = preferredTimeScale;
        }
    }

    void TogglePreferredTimeScale()
    {
        // Toggles between 1 and MiscParams.BattleSpeedUp; any value above 1 counts as on.
        float desired = preferredTimeScale - Mathf.Epsilon <= 1f ? MiscParams.BattleSpeedUp : 1f;
        SavePreferredTimeScale(desired);
    } 
    #endregion

    /// <summary>
    /// Timing for the consumable flight in UseConsumableApprovedCo.
    /// </summary>
    [Serializable]
    public class ConsumableUseAnimationData
    {
        /// <summary>
        /// Sampled at elapsed time divided by totalTime, from 0 to 1, for rotation, position and
        /// scale alike.
        /// </summary>
        public AnimationCurve useTileCurve;
        public float totalRotation = 180f;
        /// <summary>
        /// Seconds of scaled time, since the flight loop adds Time.deltaTime.
        /// </summary>
        public float totalTime = 5f;
    }
}
