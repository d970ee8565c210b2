/*
 * Drives the roster screen for one superstar (a WrestlerItem). On push it reads the wrestler, an
 * optional panel source and an optional cycle list from the ScreenInfo. UpdateWrestler then
 * refreshes stats, stack badges, the 2D or 3D presentation, the active tab and the sidebar links.
 * The next and previous buttons walk the cycle list, or the prematch roster, skipping entries the
 * player does not own, and run a hide-tween, StartSSTransition, UpdateWrestler sequence. Tab
 * callbacks from the UITabManager and OnScreenUpdateDone decide whether the character camera is
 * on. Shared flags such as isInSSTransition, bMenuPopped and isCharacterShown/isCharacterHidden
 * coordinate these tweens and coroutines.
 */
using I2.Loc;
using MisaFen;
using MisaFen.AnalyticsData;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static PlayerStats;

public class RosterSuperstarHubController : UIScreen, IUITabController {
	/// <summary>
	/// Prefab name that OpenCharacterHub pushes through the UIManager to open this screen.
	/// </summary>
	public const string PREFAB_NAME = "frontEnd_roster_ss";
	/// <summary>
	/// ScreenInfo key under which a caller may pass the list that next/previous cycle through.
	/// PushRoutine stores it in characterList only when the key is present.
	/// </summary>
	public const string CHARACTER_CYCLE_LIST = "character_list";

	[Header ("show 2D character on low end devices")]
	[SerializeField] private Image Roster_2d_Character_Texture;
	[SerializeField] private Image Roster_2d_Background_Texture;
	/// <summary>
	/// Deactivated in PushRoutine when KFFLODManager reports a low-end device.
	/// </summary>
	[SerializeField] private GameObject HideUIButtonObj;

	[Header ("Stats overlay")]
	[SerializeField] private HealthInfoGroup healthInfoGroup;
	public AudioClip ExpLoopSound;
	public AudioClip LevelUpSound;
	public GameObject LevelUpVFXPrefab;
	public LORNETIATextMeshProUGUI TalentValue;
	public LORNETIATextMeshProUGUI GearLevel;
	[SerializeField] private LORNETIATextMeshProUGUI mTextName;
	[SerializeField] private LORNETIATextMeshProUGUI mTextSubTitle;
	[SerializeField] private LORNETIATextMeshProUGUI mTextCurrentLevel;
	[SerializeField] private Transform mCurrentPosterSpawnRoot;

	[SerializeField] private Image[] mFocusGems;
	[SerializeField] private LORNETIATextMeshProUGUI ClassName;
	[SerializeField] private LORNETIATextMeshProUGUI StyleName;
	[SerializeField] private GameObject[] hideForWrestlerYouDontHave;

	/// <summary>
	/// Tray anchors. OnFocus snaps TrayRoot to the upper target while a tab screen is open and to
	/// the lower target otherwise; TabBarRoot goes to its upper target in both cases.
	/// </summary>
	[SerializeField] private GameObject TrayRoot;
	[SerializeField] private GameObject TrayUpperTarget;
	[SerializeField] private GameObject TrayLowerTarget;
	[SerializeField] private GameObject TabBarRoot;
	[SerializeField] private GameObject TabBarUpperTarget;
	[SerializeField] private GameObject TabBarLowerTarget;
	/// <summary>
	/// Played by OnFocus instead of IntroTween when the hub regains focus while hidden and a tab
	/// screen is open.
	/// </summary>
	[SerializeField] private UITweenController IntroToTrayUpTop;

	[SerializeField] private UITweenController HideInfoTween;
	[SerializeField] private UITweenController ShowInfoTween;
	[SerializeField] private UITweenController ToggleEyeOnTween;
	[SerializeField] private UITweenController ToggleEyeOffTween;

	/// <summary>
	/// Promote when the wrestler can promote and holds enough shards, Find when it can promote but
	/// lacks shards, Max when CanPromote is false; chosen in PopulateWrestlerStatsImplementation.
	/// </summary>
	protected enum ShardButtonState {Promote, Find, Max}
	[Header ("Shards Progress")]
	[SerializeField] private Image[] RarityStars;
	[SerializeField] private GameObject ShardItemAttachPoint;
	[SerializeField] private Image ShardProgBarFill;
	[SerializeField] private LORNETIATextMeshProUGUI ShardProgText;
	[SerializeField] private UIButtonArtSpawner ShardButtonArt;
	[SerializeField] private GameObject PromoteReadyFX;
	[SerializeField] private GameObject MaxRarityObj;
	[SerializeField] private GameObject ShardButtonObj;
	[SerializeField] private StackBubbleSpawner enhanceStackSpawner;
	protected ShardButtonState _shardButtonState;
	/// <summary>
	/// Assigning the property applies the matching UI state at once. RarityStars must have at least
	/// one element, because every case reaches the star row through RarityStars[0]'s parent.
	/// </summary>
	protected ShardButtonState shardButtonState {
		get { return _shardButtonState;  }
		set
		{
			_shardButtonState = value;

			switch (_shardButtonState) {
				case ShardButtonState.Promote:
					MaxRarityObj.SetActive(false);
					RarityStars[0].transform.parent.gameObject.SetActive(true);
					ShardButtonObj.SetActive(true);
					ShardButtonArt.UpdateButtonName(LORNETIALocalization.Get("!!BUTTON_EVO"));
					// The enhance stack bubble appears only when the data manager reports
					// mCurrentWrestler as promotable, so mCurrentWrestler must be set before this
					// state is assigned.
					enhanceStackSpawner.gameObject.SetActive(DataManagerCore<WrestlerDataManager, WrestlerData>.Instance.isPromotable(mCurrentWrestler));
					break;
				case ShardButtonState.Find:
					MaxRarityObj.SetActive(false);
					RarityStars[0].transform.parent.gameObject.SetActive(true);
					ShardButtonObj.SetActive(true);
					ShardButtonArt.UpdateButtonName(LORNETIALocalization.Get("!!GEAR_SLOT_LABEL_FIND"));
					enhanceStackSpawner.gameObject.SetActive(false);
					break;
				// Max hides the star row and the shard button and shows MaxRarityObj instead; the
				// button label is left unchanged because the button is hidden.
				case ShardButtonState.Max:
					MaxRarityObj.SetActive(true);
					RarityStars[0].transform.parent.gameObject.SetActive(false);
					ShardButtonObj.SetActive(false);
					enhanceStackSpawner.gameObject.SetActive(false);
					break;
			}
		}
	}

	[Header ("Fuse Up")]
	[SerializeField] private GameObject FuseUpButton;
	[SerializeField] private UITweenController FuseUpButtonShow;
	[SerializeField] private UITweenController FuseUpButtonHide;
	[SerializeField] private LORNETIATextMeshProUGUI FuseUpCoinAmount;
	[SerializeField] private RarityStarTileScript[] FuseUpRarityStars;
	[SerializeField] private Transform PosterSpawnPoint;
	[SerializeField] private Color32[] vfxFuseColors;
	[SerializeField] private Color32[] vfxFuseOneTimeColors;

	[SerializeField] private UITweenController QuickHideAllTween; // Invisibility for level/rarity up
	[SerializeField] private UITweenController QuickShowAllTween;

	[SerializeField] private UITweenController HideForSkinTween;
	[SerializeField] private UITweenController ShowFromSkinTween;
	[SerializeField] public UITweenController HideForUpgradeSeq;
	[SerializeField] public UITweenController ShowFromUpgradeSeq;

	/// <summary>
	/// The superstar shown by the hub. It is replaced by OnFocus (fresh save-data lookup), by
	/// next/previous, and by PopulateWrestlerStatsImplementation. Most methods dereference it
	/// without a null check.
	/// </summary>
	public WrestlerItem mCurrentWrestler;
	public WrestlerItem CURRENT_WRESTLER { get { return mCurrentWrestler; } }
	private PosterData mFusePoster;

	[Header ("Button Bar / Tray")]
	[SerializeField] private GameObject[] SSSelectArrows;
	/// <summary>
	/// Serialized starting value; OnTabChangeStart flips it as the tray is shown or hidden. Update
	/// reads it to switch the heal control off once the show-tray tween has stopped.
	/// </summary>
	[SerializeField] private bool isTrayShown;
	[SerializeField] private UITweenController ShowMenuTray;
	[SerializeField] private UITweenController HideMenuTray;
	[SerializeField] private UITweenController ShowTabContents;
	[SerializeField] private UITweenController HideTabContents;

	[Header ("Tabs")]
	public UITabManager tabManager;
	[SerializeField] private GameObject TabRoot;
	/// <summary>
	/// Number of sidebar links visible at once. Update rotates any links beyond this count into the
	/// visible window.
	/// </summary>
	public int sidebarLinkMaxCount = 3;
	/// <summary>
	/// Base delay for the staggered sparkle. With 0.5 and three visible links, the sparkles start
	/// at 0.5, 1.0 and 1.5 seconds.
	/// </summary>
	public float sidebarSparkleDelay = 0.5f;
	private List<SidebarLinkButton> sidebarLinkList;
	/// <summary>
	/// Limits the sparkle to the first LoadSidebarLinkButtons call on this instance, although the
	/// buttons are rebuilt on every UpdateWrestler.
	/// </summary>
	private bool didShowSidebarSparkle = false;

	[Header ("Stacks")]
	[SerializeField] private GameObject MovesUpgradeArrow;

	[Header ("Trainer Boost Info")]
	[SerializeField] private GameObject BoostInfoGrid;
	[SerializeField] private GameObject BoostInfoPrefab;
	[SerializeField] private LORNETIATextMeshProUGUI BoostInfoTitle;
	[SerializeField] private UITweenController ShowBoostInfoTween;
	[SerializeField] private GameObject BoostInfoPopup;

	[Header ("Sidebar")]
	[SerializeField] private Transform SidebarLinksParent;
	[SerializeField] private GameObject SidebarLinkButtonPrefab;

	[Header ("Skin")]
	[SerializeField] private GameObject eyeButton;

	/// <summary>
	/// Set by OnTabChangeStart: 0 for details, 1 for gear, 2 for moves, 3 for weapons, and -1 for
	/// no tab or the trainer tab. OnScreenUpdateDone reads it to keep the character hidden on the
	/// details and move tabs.
	/// </summary>
	private int tabIndex = -1;
	/// <summary>
	/// False while the player has hidden the info panels with the eye toggle. OnClickBack restores
	/// them before doing anything else.
	/// </summary>
	[HideInInspector] public bool mShowInfoUI = true;
	/// <summary>
	/// True from OnClickSkin until OnFocus next runs; OnFocus then plays ShowFromSkinTween and
	/// resets it. Update keeps the heal control off while it is set.
	/// </summary>
	private bool mShowSkinUI = false;

	/// <summary>
	/// Set by ReloadCurrentCharacterModel and consumed once by the next
	/// SpawnWrestlerModelAndCheckClothAnimation, which passes it to SpawnWrestlerModel and clears
	/// it after the spawn.
	/// </summary>
	private bool isForceReloadModel = false;

	/// <summary>
	/// Cycle list supplied through CHARACTER_CYCLE_LIST. It keeps its previous value when a push
	/// omits the key.
	/// </summary>
	private List<WrestlerItem> characterList;

	[Header ("Banner")]
	public UITweenController ShowStartBannerTween;
	public UITweenController HideStartBannerTween;
	public LORNETIATextMeshProUGUI StartBannerText;
	public GameObject BannerAttachPoint;

	[Header ("ODL Background")]
	public Image ODLBackground;
	public UITweenController ShowODLBackgroundTween;
	public UITweenController HideODLBackgroundTween;
	/// <summary>
	/// HideCharacterAfterDelay stops polling as soon as either of these two flags is true.
	/// </summary>
	bool isODLBackgroundLoaded = false;
	bool isODLBackgroundTweenComplete = false;

	/// <summary>
	/// Registers this screen as the tab manager's data provider, the side that answers
	/// GetScreenInfo, CanTabBeOpened and CanTabBeClosed for the tabs.
	/// </summary>
	public override void Setup() {
		tabManager.dataProvider = this;
	}

	public void OnRPSInfoPressed() {
		PreventTweens = true;
		Singleton<UIManager>.Instance.QueuePush(UIPrefabs.GetPrefab<UIScreen>("all_rps_popup"), null);
	}

	#region UIScreenOverrides
	/// <summary>
	/// The "wrestler" entry must be present, because UpdateWrestler dereferences
	/// mCurrentWrestler.Form. If the dynamic tabs already exist, any open tab is force-closed and
	/// the hub is populated immediately. Otherwise population waits for onDynamicTabsGenerated.
	/// </summary>
	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info) {
		bMenuPopped = false;
		HideUIButtonObj.SetActive(!KFFLODManager.IsLowEndDevice());

		// Load from screen info
		mCurrentWrestler = info.Get<WrestlerItem>("wrestler");
		// mPanelFrom falls back to PanelFromEnum.None when the key is absent.
		mPanelFrom = info.KeyExists("panelFrom") ? info.Get<PanelFromEnum>("panelFrom") : PanelFromEnum.None;
		if (info.KeyExists("panelFrom")) { 
			mPanelFrom = info.Get<PanelFromEnum>("panelFrom");
		}
		// Without this key, characterList keeps what it held before, and GetSSList falls back to
		// the roster inventory list when it is null.
		if (info.KeyExists(CHARACTER_CYCLE_LIST)) {
			characterList = info.Get<List<WrestlerItem>>(CHARACTER_CYCLE_LIST);
		}
		mShowInfoUI = true;

		Singleton<WrestlerScreenFadeController>.Instance.HideBlackFade(null, false, 0.2f);

		// wait for dynamic tabs to be generated before populating
		if (tabManager != null) {
			if (tabManager.TabReady) {
				tabManager.ForceCloseTab();
				UpdateWrestler();
			} else {
				// UpdateWrestler runs once the tab manager reports its dynamic tabs generated, so
				// stack counts and RefreshActiveTab have tabs to work on.
				tabManager.onDynamicTabsGenerated += UpdateWrestler;
			}
		}

		// Paired with the removals in PopRoutine and OnDestroy, so a succeeded purchase refreshes
		// the stack badges only while the screen is up.
		LORNETIASingleton<WPIAPManager>.Instance.onPurchaseRequestComplete += OnOfferPurchaseComplete;
		return base.PushRoutine(info);
	}

	/// <summary>
	/// The isCharacterHidden guard makes repeated calls from OnScreenUpdateDone do nothing until
	/// ShowCharacter clears it. When switching between tabs, the wrestler camera is not cut behind
	/// a black fade: the concrete ODL background is faded in and the camera is turned off after
	/// HideCharacterAfterDelay. In the other case a black fade runs only while the roster camera is
	/// enabled, and only the flags change when it is not.
	/// </summary>
	private void HideCharacter(bool interTabSwitching = false) {
		if (isCharacterHidden) {
			return;
		}

		isCharacterHidden = true;
		isCharacterShown = false;

		if(interTabSwitching) {
			if(HideCharCo != null) {
				StopCoroutine(HideCharCo);
			}
			// Loads the concrete background only when another sprite is showing. The loaded flag
			// is reset so the delay coroutine polls again; ODLBackground.sprite must not be null
			// here.
			if(!ODLBackground.sprite.name.Contains("BG_Concrete")) {
				isODLBackgroundLoaded = false;
				LORNETIAResourceTextureMessage msg = LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage("UI/Backgrounds/BG_Concrete", ODLBackground, null, null, false, true);
			}
			// Plays the show tween only if the background object is inactive; see
			// ShowODLBackground.
			ShowODLBackground(true);
			HideCharCo = StartCoroutine(HideCharacterAfterDelay());
		}


		else if(Singleton<FrontEndWrestlerController>.Instance.RosterCamEnabled) {// only fade when a wrestler is available. Otherwise deactivate the wrestler's cam.
			Singleton<WrestlerScreenFadeController>.Instance.ShowBlackFade(new EventDelegate.Callback(HideCharacterDoneCallback), false, 0.2f);
		}
	}

	Coroutine HideCharCo = null;

	/// <summary>
	/// Waits 0.5 s, then polls once per frame. It leaves the loop when the concrete sprite is in
	/// place at full alpha, or when the show tween has reported completion. Only then does it turn
	/// the camera off, so the character is covered before it disappears.
	/// </summary>
	private IEnumerator HideCharacterAfterDelay() {
		yield return new WaitForSeconds(0.5f);

		while(!isODLBackgroundLoaded && !isODLBackgroundTweenComplete) {
			if(ODLBackground.sprite.name.Contains("BG_Concrete")) {
				if(ODLBackground.color.a >= 1.0f) {
					isODLBackgroundLoaded = true;
				}
			}
			yield return null;
		}

		HideCharacterDoneCallback();
		HideCharCo = null;
	}

	/// <summary>
	/// Shared end step of every hide path: the fade callback, the delayed coroutine, and Update
	/// when another screen covers the hub.
	/// </summary>
	private void HideCharacterDoneCallback() {
		Singleton<WrestlerScreenFadeController>.Instance.HideBlackFade(null, false, 0.2f);
		Singleton<FrontEndWrestlerController>.Instance.SwitchWrestlerCam(WrestlerCamMode.None);
	}

	/// <summary>
	/// Mirrors HideCharacter. It also stops any pending HideCharacterAfterDelay, so a quick
	/// hide-then-show does not turn the camera off after the character has been shown again.
	/// </summary>
	private void ShowCharacter(bool interTabSwitching = false) {
		if (isCharacterShown) {
			return;
		}

		isCharacterShown = true;
		isCharacterHidden = false;

		if (HideCharCo != null) {
			StopCoroutine (HideCharCo);
		}
		HideCharCo = null;

		//Hacky fix to get the blackout to work when we exit the locker room
		RosterHubController hub = Singleton<UIManager>.Instance.TryGetScreen<RosterHubController>();
		if(hub != null && hub.IsBlackOutScrimVisible()) {
			hub.HideBlackOutScrim();
		}
		// A fade is visible when the fade plane is active in the hierarchy with alpha above zero.
		bool isFading = Singleton<WrestlerScreenFadeController>.Instance.FadePlane.gameObject.activeInHierarchy && Singleton<WrestlerScreenFadeController>.Instance.FadePlane.color.a > 0f;


		// The roster camera is left as it is when it is already enabled and this is not a tab
		// switch without a fade; in that case only the flags change.
		if(interTabSwitching && !isFading) { //If the black screen IS NOT visible, simply show (don't fade when changing tabs!)
			ShowCharacterDoneCallback();
			ShowODLBackground(false);
		}
		else if(!Singleton<FrontEndWrestlerController>.Instance.RosterCamEnabled) { //Only fade when the wrestler cam is not yet enabled
			Singleton<WrestlerScreenFadeController>.Instance.ShowBlackFade(new EventDelegate.Callback(ShowCharacterDoneCallback), false, 0.2f);
		}
	}

	/// <summary>
	/// Turns the wrestler camera to the face-side view and clears the black fade. Used as the fade
	/// callback and on the direct tab-switch path.
	/// </summary>
	private void ShowCharacterDoneCallback() {
		Singleton<FrontEndWrestlerController>.Instance.SwitchWrestlerCam(WrestlerCamMode.FaceSide);
		Singleton<WrestlerScreenFadeController>.Instance.HideBlackFade(null, false, 0.2f);
	}

	/// <summary>
	/// Marks the menu popped so Update stops turning the camera off for covering screens. It shows
	/// the roster hub's blackout scrim, clears the fade, turns off the camera and unloads the
	/// model. It then closes an open tooltip, hides the gear camera and drops the purchase
	/// subscription.
	/// </summary>
	public override IEnumerator PopRoutine() {
		bMenuPopped = true;
		bCloseupInProgress = false;

		RosterHubController hub = Singleton<UIManager>.Instance.GetScreen<RosterHubController>();
		if(hub != null && !hub.IsBlackOutScrimVisible()) {
			hub.ShowBlackOutScrim();
		}

		Singleton<WrestlerScreenFadeController>.Instance.HideBlackFade(null, false, 0.2f);
		Singleton<FrontEndWrestlerController>.Instance.SwitchWrestlerCam(WrestlerCamMode.None);
		Singleton<FrontEndWrestlerController>.Instance.UnloadWrestlerModel();

		Singleton<NewSkinsStackManager>.Instance.UnsubscribeFromNewSkinCountChanged(OnNewSkinCountChanged);

		if (Singleton<UIToolTipController>.HasInstance && Singleton<UIToolTipController>.Instance.IsActive()) {
			Singleton<UIToolTipController>.Instance.OnClickClose();
		}

		Singleton<FrontEndWrestlerController>.Instance.ShowGearCam(false);

		LORNETIASingleton<WPIAPManager>.Instance.onPurchaseRequestComplete -= OnOfferPurchaseComplete;
		return base.PopRoutine();
	}

	/// <summary>
	/// Checks HasInstance first, so the purchase manager is touched only if it still exists while
	/// this object is torn down.
	/// </summary>
	void OnDestroy() {
		if (LORNETIASingleton<WPIAPManager>.HasInstance) {
			LORNETIASingleton<WPIAPManager>.Instance.onPurchaseRequestComplete -= OnOfferPurchaseComplete;
		}
	}

	public override void OnFocus() {
		if(mCurrentWrestler != null) {
			// Re-reads the wrestler from save data by its SS group ID, so the hub shows the item
			// now stored for that group rather than the instance it held before losing focus.
			mCurrentWrestler = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestlerBySSGroupID(mCurrentWrestler.Form.SSGroup.ID);
		}
		UpdateWrestler();
		if (mShowSkinUI) {
			mShowSkinUI = false;
			ShowFromSkinTween.Play ();
		}

		if(tabManager.activeTabScreen != null) {
			tabManager.activeTabScreen.OnFocus();
		}

		// The hub counts as hidden if hideFocusRoot is inactive or its CanvasGroup alpha is below
		// 1. In that case the wrestler is shown again and an intro tween is replayed; otherwise
		// the tray is snapped into place without animation.
		if (!hideFocusRoot.activeInHierarchy || (hideFocusRoot.GetComponent<CanvasGroup>() != null 
			&& hideFocusRoot.GetComponent<CanvasGroup>().alpha < 1.0f)) {
			Singleton<FrontEndWrestlerController>.Instance.ShowWrestlerInSSHub();
			if (tabManager.activeTabScreen != null) {
				IntroToTrayUpTop.Play ();
			} else {
				IntroTween.Play ();
			}
		} else {
			if (tabManager.activeTabScreen != null) {
				TrayRoot.transform.localPosition = TrayUpperTarget.transform.localPosition;
			} else {
				TrayRoot.transform.localPosition = TrayLowerTarget.transform.localPosition;
			}
		}
		TabBarRoot.transform.localPosition = TabBarUpperTarget.transform.localPosition;
		base.OnFocus();
	}

	public override void OnLostFocus() {
		base.OnLostFocus();
	}

	/// <summary>
	/// Does nothing when hideFocusRoot is not assigned.
	/// </summary>
	public void SetFocusRootActive(bool _tf) {
		if (hideFocusRoot != null) {
			hideFocusRoot.gameObject.SetActive(_tf);
		}
	}

	public override void OnShowByOtherScreen() {
		base.OnShowByOtherScreen();
	}

	public override void OnHideByOtherScreen() {
		base.OnHideByOtherScreen();
	}

	#endregion

	#region Sidebar Links
	/// <summary>
	/// Destroys the previous buttons, fetches the active Superstar-location links, and builds one
	/// hidden button for each link whose offer requirements the current wrestler fulfils. When no
	/// link data is active, sidebarLinkList is left as it was after clearing (empty, or null on
	/// first run). Update then shows and rotates the buttons.
	/// </summary>
	private void LoadSidebarLinkButtons() {
		if (sidebarLinkList != null) {
            foreach(SidebarLinkButton button in sidebarLinkList) {
				Destroy(button.ButtonParent);
            }

			sidebarLinkList.Clear();
        }

		List<SidebarLinkData> sidebarLinkDataList = new List<SidebarLinkData>();

		if (DataManagerCore<SidebarLinkDataManager, SidebarLinkData>.Instance != null) {
			sidebarLinkDataList = DataManagerCore<SidebarLinkDataManager, SidebarLinkData>.Instance.GetActiveLinks(SidebarLinkLocation.Superstar, SidebarLinkType.All);

			if (SidebarLinkButtonPrefab == null) {
				// Falls back to loading the button prefab by name when none is serialized.
				SidebarLinkButtonPrefab = UIPrefabs.GetPrefab("frontEnd_sidebar_link_button");
			}

            if (sidebarLinkDataList.Count > 0 && SidebarLinkButtonPrefab != null && SidebarLinksParent != null) {
				sidebarLinkList = new List<SidebarLinkButton>();

				for (int i = 0; i < sidebarLinkDataList.Count; ++i) {
					if(!sidebarLinkDataList[i].FulfillsOfferRequirements(mCurrentWrestler, SidebarLinkLocation.Superstar)) {
						continue;
					}

					SidebarLinkButton linkButton = new SidebarLinkButton();
					// The constructed object is replaced by the SidebarLinkButton held on the
					// instantiated prefab's script; only that instance is populated and kept.
					linkButton = SidebarLinksParent.gameObject.InstantiateAsChild(SidebarLinkButtonPrefab).GetComponent<SidebarLinkButtonScript>().SidebarLinkBtn;
					if (linkButton != null) {
						linkButton.Populate(sidebarLinkDataList[i], SidebarLinkLocation.Superstar);

						if (sidebarLinkDataList[i].Type == SidebarLinkType.Offer && !string.IsNullOrEmpty(sidebarLinkDataList[i].OfferId))
						{
							// linkButton is declared inside the loop body, so each lambda captures
							// its own button and opens that button's offer.
							linkButton.button.onClick.AddListener(() =>
							{
								StoreMain.OpenOfferModal(linkButton.GetOfferID());
							});
						} else {
							linkButton.button.onClick.AddListener(linkButton.OpenUriLink);
						}

						linkButton.ResetAdvertTimer();
						// Starts inactive; Update plays the show tween for the first
						// sidebarLinkMaxCount entries.
						linkButton.ButtonParent.SetActive(false);
						sidebarLinkList.Add(linkButton);
					}
                }

				if (!didShowSidebarSparkle) {
					didShowSidebarSparkle = true;
					// Only the first sidebarLinkMaxCount buttons sparkle, each one
					// sidebarSparkleDelay later than the previous.
					for (int i = 0; i < sidebarLinkList.Count && i < sidebarLinkMaxCount; ++i) {
						StartCoroutine(sidebarLinkList[i].ActivateSparkleWithDelay(sidebarSparkleDelay + (sidebarSparkleDelay * i)));
					}
				}
            }
		}
	}
    #endregion

    #region General UI
    /// <summary>
    /// Runs every frame. It turns the heal control off while the tray is fully shown or the skin
    /// screen is open, and rotates the sidebar links. It turns the character camera off when an
    /// unrelated screen covers the hub, and retries the stack badges until one update has reached
    /// the tab manager.
    /// </summary>
    void Update() {
		if (healthInfoGroup != null)
        {
			if((isTrayShown && !ShowMenuTray.AnyTweenPlaying()) || mShowSkinUI){
				healthInfoGroup.SetHealActive(false);
			}
        }

		if (sidebarLinkList != null && sidebarLinkList.Count > 0) {
			// Only the visible window is examined. A hidden button with time left gets its show
			// tween. An expired one, when links outnumber slots, plays its hide tween. Example
			// with five links and a maximum of three: when entry 0 expires it moves to index 4,
			// the former entry 3 slides to index 2, and it is shown on a later frame if its timer
			// has not expired.
			for (int i = 0; i < sidebarLinkList.Count && i < sidebarLinkMaxCount; ++i) {
				if(!sidebarLinkList[i].ButtonParent.activeInHierarchy && !sidebarLinkList[i].advertTimerExpired) {
					SidebarLinkButton linkButton = sidebarLinkList[i];
					if (linkButton != null && !linkButton.ShowButtonTween.AnyTweenPlaying()) {
						sidebarLinkList[i].DoShowTween();
					}
				}
				else if(sidebarLinkList[i].advertTimerExpired && sidebarLinkList.Count > sidebarLinkMaxCount) {
					SidebarLinkButton linkButton = sidebarLinkList[i];
					if (linkButton != null && !linkButton.HideButtonTween.AnyTweenPlaying()) {
						// Clearing OnFinished first keeps callbacks from piling up across repeated
						// plays of the same tween.
						linkButton.HideButtonTween.OnFinished.Clear();
						linkButton.HideButtonTween.OnFinished.Add(new EventDelegate(() => linkButton.ButtonParent.SetActive(false)));
						linkButton.HideButtonTween.OnFinished.Add(new EventDelegate(() => linkButton.ResetAdvertTimer()));
						// Removing and re-adding moves the button to the end of the list, behind
						// the links that have not had a turn yet.
						linkButton.HideButtonTween.OnFinished.Add(new EventDelegate(() => sidebarLinkList.Remove(linkButton)));
						linkButton.HideButtonTween.OnFinished.Add(new EventDelegate(() => sidebarLinkList.Add(linkButton)));
						linkButton.HideButtonTween.Play();
					}
				}
			}

			// Ticks each visible button. One whose data is no longer set is removed and destroyed,
			// and the loop breaks because changing a list during foreach invalidates its
			// enumerator; at most one button is dropped per frame.
			foreach(SidebarLinkButton linkButton in sidebarLinkList) {
				if(linkButton != null && linkButton.ButtonParent != null && linkButton.ButtonParent.activeInHierarchy) {
					linkButton.Update();

					if(!linkButton.isDataSet) {
						sidebarLinkList.Remove(linkButton);
						Destroy(linkButton.ButtonParent);
						break;
					}
				}
			}
		}


		UIScreen curScreen = Singleton<UIManager>.Instance.TopScreen();
		if(!bMenuPopped && curScreen != this) {// after pop, still call update here!
			// The character camera lives at index 1 of WrestlerCams.
			int CameraIndex = 1;// 1 is for characters
			Camera[] wrestlerCams = Singleton<FrontEndWrestlerController>.Instance.WrestlerCams;
			if(wrestlerCams.Length > CameraIndex && wrestlerCams[CameraIndex] != null && wrestlerCams[CameraIndex].enabled) {
				bool showWrestler = false;
				// These checks rely on UnityEngine.Object's implicit bool conversion: the cast
				// result is true only for a live object of that type. These four screens keep the
				// wrestler visible above the hub.
				if(curScreen as FindItemController) {
					showWrestler = true;
				}
				if(curScreen as GearEquipController) {
					showWrestler = true;
				}
				if (curScreen as GearLevelUpController) {
					showWrestler = true;
				}
				if (curScreen as UpgradeSequenceController) {
					showWrestler = true;
				}
				if(!showWrestler) {
					HideCharacterDoneCallback();
				}
			}
		}

		// areStacksUpdated becomes true only once UpdateSSNewStack finds a tab manager, so badges
		// retry each frame until the tabs exist.
		if (!areStacksUpdated) {
			UpdateSSNewStack();
		}
	}

	/// <summary>
	/// Scans the UIManager screens from index 0 and stops after reaching this screen, so only
	/// screens at lower indexes and this one count. showRoot means this screen sits at index 0.
	/// isOpenSS means one of the four item or upgrade screens was met. showWrestlerNoMask means a
	/// non-overlay screen came before this one, or the details or move tab is open. showRoot is
	/// passed on as the tab-switching flag.
	/// </summary>
	public override void OnScreenUpdateDone() {
		bool showRoot = false;
		bool isHubFront = false;
		bool showWrestlerNoMask = false;
        bool isOpenSS = false;

		for (int screenIndex = 0; screenIndex < Singleton<UIManager>.Instance.ScreenCount && !isHubFront; ++screenIndex) {
			UIScreen screen = Singleton<UIManager>.Instance.GetScreen(screenIndex);
            if((screen as FindItemController) != null) {
                isOpenSS = true;
            }
            if ((screen as GearEquipController) != null)
            {
                isOpenSS = true;
            }
            if ((screen as GearLevelUpController) != null)
            {
                isOpenSS = true;
            }
            if ((screen as UpgradeSequenceController) != null)
            {
                isOpenSS = true;
            }
            if (screen == this) {
				isHubFront = true;
				showRoot = screenIndex == 0;
			} else if (!screen.OverlayPopup) {
				showWrestlerNoMask = true;
			}
		}

		switch (tabIndex) {
			// Example: the details tab open with this screen at index 0 gives showRoot and
			// showWrestlerNoMask both true, so HideCharacter(true) takes the concrete-background
			// path.
			case 0: // Details tab
			case 2: // Move tab
				showWrestlerNoMask = true;
				break;
		}

		if (!showRoot && !isOpenSS){ //if screen is LookerRoom(Hub) close other windows ex) PostClothSelect) set active false
			HideCharacter(showRoot);
		}
		else{
			if (showWrestlerNoMask) {
				HideCharacter(showRoot);
			} else {
				ShowCharacter(showRoot);
			}
		}
	}
	#endregion

	#region Button Callbacks
	/// <summary>
	/// Does nothing without a current wrestler. Otherwise it repopulates the stat panels,
	/// recomputes stack badges and reloads the model or 2D sprite.
	/// </summary>
	public void RefreshStats() {
		if(mCurrentWrestler == null) {
			return;
		}

		PopulateWrestlerStats();
		UpdateSSNewStack();
		LoadWrestlerModelAndStats();
	}

	/// <summary>
	/// Prematch: the non-null entries of the player's PlayerWrestlers array. Otherwise:
	/// characterList, falling back to the roster inventory tab's list after CheckForEvoAndRefresh.
	/// Returns null when no fallback is available.
	/// </summary>
	private List<WrestlerItem> GetSSList(bool getListFromPrematch = false) {
		List<WrestlerItem> wrestlers = null;
		if(getListFromPrematch) {
			WrestlerItem[] playerWrestlers = Singleton<PlayerInfoScript>.Instance.StateData.PlayerWrestlers;
			List<WrestlerItem> realPlayerWrestlers = new List<WrestlerItem>();

			for (int i = 0; i < playerWrestlers.Length; ++i) {
				if(playerWrestlers[i] != null) {
					realPlayerWrestlers.Add(playerWrestlers[i]);
				}
			}
			wrestlers = realPlayerWrestlers;

		} else {
			wrestlers = characterList; //Determined in PushRoutine <- 'CHARACTER_CYCLE_LIST'

			//Hacky fix for characterList coming back null sometime.
			//if its null then just grab the base wrestlers
			if(wrestlers == null) {
				RosterInventoryController inventory = UITabManager.GetActiveTab<RosterInventoryController, RosterHubController>();
				if(inventory != null) {
					inventory.CheckForEvoAndRefresh();
					wrestlers = inventory.GetWrestlerList();
				}
			}
		}

		return wrestlers;
	}

	/// <summary>
	/// Requires mCurrentWrestler to be non-null: RefreshStats returns quietly on null, but the
	/// lookup below dereferences it. Ownership means save data holds a wrestler with this form ID.
	/// The 3D environment is shown only for owned wrestlers and the 2D images only for the others.
	/// </summary>
	public void UpdateWrestler() {
		RefreshStats();

		bool isWrestlerOwned = true;
		WrestlerItem viewWrestler = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestler(mCurrentWrestler.Form.ID);
		if (viewWrestler == null) {
			isWrestlerOwned = false;
		}

		Singleton<FrontEndWrestlerController>.Instance.EnvironmentSpawn.SetActive(isWrestlerOwned);

		if (Roster_2d_Background_Texture != null)
			Roster_2d_Background_Texture.gameObject.SetActive(!isWrestlerOwned);
		if (Roster_2d_Character_Texture != null)
			Roster_2d_Character_Texture.gameObject.SetActive(!isWrestlerOwned);

		// An open trainer or move tab clears that tab's badge for the wrestler's SS group and
		// recomputes the stacks, as OnTabChangeStart does when the tab is opened.
		if (tabManager.activeTabPrefabName == TRAINER_TAB_PREFAB_NAME) {
			Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.ClearSSBadgeStackInfo("SSBadge_Trainer", mCurrentWrestler.Form.SSGroup.ID);
			UpdateSSNewStack();
		}
		else if (tabManager.activeTabPrefabName == MOVE_TAB_PREFAB_NAME)
		{
			Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.ClearSSBadgeStackInfo("SSBadge_Move", mCurrentWrestler.Form.SSGroup.ID);
			UpdateSSNewStack();
		}

		tabManager.RefreshActiveTab();

		// Runs after the tab refresh, so each wrestler shown fires one interstitial trigger and
		// rebuilds its sidebar links.
		SendLeanPlumInterstitialTrigger();
		LoadSidebarLinkButtons();
       
	}

	/// <summary>
	/// Builds the Leanplum event parameters from the current wrestler: form ID, group ID, era when
	/// known, main gem class and rarity. When no wrestler is set, the event is still tracked with
	/// an empty dictionary.
	/// </summary>
	private void SendLeanPlumInterstitialTrigger() {

		Dictionary<string, object> dict = new Dictionary<string, object>();

		if(mCurrentWrestler != null) {
			dict["param.ssid"] = mCurrentWrestler.Form.ID;
			dict["param.ssgid"] = mCurrentWrestler.Form.GroupID;

			EraAndStableData data = mCurrentWrestler.GetEraData();

			if(data != null) {
				dict["param.era"] = data.ID;
			}

			dict["param.class"] = mCurrentWrestler.GetMainGemType().ToString();
            dict["param.tier_rarity"] = mCurrentWrestler.Form.Rarity;
		}

		WPAnalyticsManager.Instance.TrackLeanPlumMarketingEvent("trigger.interstitial_roster", dict);
	}

	/// <summary>
	/// With no optionalAction, InfoTweenCallback clears isInSSTransition when the tween finishes.
	/// Passing optionalAction replaces that callback, so the caller's action must lead to the flag
	/// being cleared. UpdateSSInfo passes StartSSTransition, which does so through a second
	/// ToggleInfoUI with the default callback.
	/// </summary>
	public void ToggleInfoUI(bool _show, EventDelegate.Callback optionalAction = null) {
		EventDelegate.Callback del = new EventDelegate.Callback(InfoTweenCallback);
		if(optionalAction != null) {
			del = optionalAction;
		}

		if(_show) {
			ShowInfoTween.PlayWithCallback(del, true);
		} else {
			HideInfoTween.PlayWithCallback(del, true);
		}
		if (_show) {
			UpdateSSNewStack();
		}
	}

	void ToggleEyeButton(bool _show) {
		if (_show) {
			ToggleEyeOffTween.Play ();
		} else {
			ToggleEyeOnTween.Play ();
		}
	}

	/// <summary>
	/// Default end-of-tween step that reopens next/previous/reload input.
	/// </summary>
	void InfoTweenCallback() {
		isInSSTransition = false;
	}

	/// <summary>
	/// Uses the same guards as next/previous. It unloads the current wrestler's asset and reruns
	/// the full transition for the same wrestler with isForceReloadModel set, so the spawn
	/// coroutine forces a fresh model.
	/// </summary>
	public void ReloadCurrentCharacterModel() {
		if (isInSSTransition) {
			return;
		}

		if(!Singleton<FrontEndWrestlerController>.Instance.ModelLoadingDone) {
			return;
		}

		UITabScreen screen = tabManager.activeTabScreen;
		if (screen != null) {
			RosterSuperstarDetailsController details = screen as RosterSuperstarDetailsController;
			if (details != null && details.isAnimating) {
				return;
			}
		}

		isInSSTransition = true;
		UnloadSSAsset(mCurrentWrestler);

		isForceReloadModel = true;

		UpdateSSInfo(true);
	}

	/// <summary>
	/// Ignored while a transition runs, while a model is loading, or while the details tab is
	/// animating. The flag is set before the search, so a second click during the search or tweens
	/// is dropped.
	/// </summary>
	public void OnClickNextSS() {
		if (isInSSTransition) {
			return;
		}

		if(!Singleton<FrontEndWrestlerController>.Instance.ModelLoadingDone) {
			return;
		}

		UITabScreen screen = tabManager.activeTabScreen;
		if(screen != null) {
			RosterSuperstarDetailsController details = screen as RosterSuperstarDetailsController;
			if(details != null && details.isAnimating) {
				return;
			}
		}

		isInSSTransition = true;

		// The prematch roster is used whenever a PreMatchController is anywhere on the UIManager
		// stack.
		bool isFromMatchUp = Singleton<UIManager>.Instance.GetScreen<PreMatchController>() != null;

		bool doUpdate = false;
		List<WrestlerItem> wrestlers = GetSSList(isFromMatchUp);
		if (wrestlers != null && wrestlers.Count > 0) {
			// Steps forward with wraparound and swaps each entry for the save-data lookup by form
			// ID; the lookup is null for unowned wrestlers. It stops at the first owned entry.
			// Example: list [A current, B unowned, C owned] moves from index 0 to B (null), then
			// to C. If the current wrestler is not in the list, IndexOf gives -1 and the first
			// step checks index 0.
			int triesLeft = 0;
			WrestlerItem wrestlerItem = wrestlers.Find((WrestlerItem w2) => {
				return w2.Form.ID == mCurrentWrestler.Form.ID;
			});

			int idx = wrestlers.IndexOf(wrestlerItem);

			WrestlerItem newWrestler = null;
			while (newWrestler == null) {
				triesLeft++;
				idx++;
				if (idx >= wrestlers.Count) {
					idx = 0;
				}
				newWrestler = wrestlers[idx];
				newWrestler = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestler(newWrestler.Form.ID);

				// Gives up after a full lap that ends on nothing or on the current wrestler.
				// Example: a one-entry list wraps straight back to the current wrestler on step 1,
				// so the flag is cleared and nothing changes.
				if (triesLeft >= wrestlers.Count && (newWrestler == null || newWrestler.Form.ID == mCurrentWrestler.Form.ID)) {
					isInSSTransition = false;
					return; // no SS available to swap to
				}
			}
			// The outgoing wrestler's character bundle is unloaded before mCurrentWrestler is
			// replaced.
			UnloadSSAsset(mCurrentWrestler);
			mCurrentWrestler = newWrestler;
			doUpdate = true;
		}

		UpdateSSInfo(doUpdate);
	}
    /// <summary>
    /// Skipped on low-end devices. Otherwise it unloads the character asset bundle of the
    /// wrestler's equipped skin and asks the memory manager to unload unused assets asynchronously.
    /// </summary>
    public void UnloadSSAsset(WrestlerItem wrestler)
    {
        if (!KFFLODManager.IsLowEndDevice())
        {
            wrestler.EquipedSkinVisual.UnloadODBAssetBundle(ODBPackageType.CHARACTER);
            LORNETIASingleton<LORNETIAMemoryManager>.Instance.UnloadUnusedAssetsAsync(null);
        }
    }
    /// <summary>
    /// Mirror of OnClickNextSS that steps backward, wrapping from index 0 to the last entry. A
    /// current wrestler missing from the list (index -1) starts at the last entry.
    /// </summary>
    public void OnClickPrevSS() {
		if (isInSSTransition) {
			return;
		}

		if(!Singleton<FrontEndWrestlerController>.Instance.ModelLoadingDone) {
			return;
		}

		UITabScreen screen = tabManager.activeTabScreen;
		if (screen != null) {
			RosterSuperstarDetailsController details = screen as RosterSuperstarDetailsController;
			if (details != null && details.isAnimating) {
				return;
			}
		}

		isInSSTransition = true;

		bool isFromMatchUp = Singleton<UIManager>.Instance.GetScreen<PreMatchController>() != null;

		bool doUpdate = false;
		List<WrestlerItem> wrestlers = GetSSList(isFromMatchUp);
		if (wrestlers != null && wrestlers.Count > 0) {
			int triesLeft = 0;
			WrestlerItem wrestlerItem = wrestlers.Find((WrestlerItem w2) => {
				return w2.Form.ID == mCurrentWrestler.Form.ID;
			});

			int idx = wrestlers.IndexOf(wrestlerItem);

			WrestlerItem newWrestler = null;
			while (newWrestler == null) {
				triesLeft++;
				// Example: list [A, B owned, C current] steps from index 2 to B at index 1.
				idx--;
				if (idx < 0) {
					idx = wrestlers.Count - 1;
				}
				newWrestler = wrestlers[idx];
				newWrestler = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestler(newWrestler.Form.ID);

				if (triesLeft >= wrestlers.Count && (newWrestler == null || newWrestler.Form.ID == mCurrentWrestler.Form.ID)) {
					isInSSTransition = false;
					return; // no SS available to swap to
				}
			}

			UnloadSSAsset(mCurrentWrestler);
			mCurrentWrestler = newWrestler;
			doUpdate = true;
		}

		UpdateSSInfo(doUpdate);
	}

	/// <summary>
	/// Does nothing when _update is false. With no tab open, the info UI hides and
	/// StartSSTransition runs when the tween ends. With a tab open, the tab contents hide first;
	/// TabHideTweenCallback then swaps the wrestler and shows the contents again.
	/// </summary>
	public void UpdateSSInfo(bool _update) {
		if (_update) {
			if (!IsAnyTabSelected ()) {
				ToggleInfoUI (false, new EventDelegate.Callback(StartSSTransition));
			}
			else {
				isInSSTransition = true;
				HideTabContents.PlayWithCallback(new EventDelegate.Callback(TabHideTweenCallback), true);
			}
		}
	}

    /// <summary>
    /// Clears the flag before StartSSTransition. Its ToggleInfoUI runs only when no tab screen is
    /// active, so this is where a tabbed transition releases input.
    /// </summary>
    void TabHideTweenCallback() {
        isInSSTransition = false;
        StartSSTransition();
		ShowTabContents.PlayWithCallback (new EventDelegate.Callback(TabShowTweenCallback), true);
    }

    void TabShowTweenCallback()
    {
    }

    /// <summary>
    /// Loads the new wrestler. With no tab screen open, the info UI is shown only for an owned
    /// wrestler and hidden otherwise; either tween's default callback ends the transition.
    /// </summary>
    void StartSSTransition() {
		UpdateWrestler ();
		bool isWrestlerOwned = true;
		WrestlerItem viewWrestler = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestler (mCurrentWrestler.Form.ID);
		if (viewWrestler == null) {
			isWrestlerOwned = false;
		}

		if (tabManager.activeTabScreen == null) {
			ToggleInfoUI(isWrestlerOwned);
		}
	}

	/// <summary>
	/// A tab counts as selected when the active prefab name is non-empty.
	/// </summary>
	bool IsAnyTabSelected() {
		return !string.IsNullOrEmpty (tabManager.activeTabPrefabName);
	}

	public void OnClickDetails() {
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo ();
		Singleton<UIManager>.Instance.QueuePush(UIPrefabs.GetPrefab<UIScreen>("frontEnd_roster_ss_detail"), info);
	}

	/// <summary>
	/// Applies only while the trainer tab is open and its controller reports an unset trainer. It
	/// shows a leave/cancel prompt whose leave action is base.Home or ForceCloseTab, and returns
	/// true so the caller holds off. Otherwise it returns false.
	/// </summary>
	private bool CheckUnsetTrainer(bool shouldGoHome = false) {

		if (tabManager.activeTabPrefabName == TRAINER_TAB_PREFAB_NAME) {
            RosterSuperstarTrainersController controller = TabRoot.GetComponentInChildren<RosterSuperstarTrainersController>();

            if (controller != null)
            {
                if (shouldGoHome)
                {
                    if (controller.AnyTrainerUnset())
                    {
                        Singleton<SimplePopupController>.Instance.ShowPrompt(LORNETIALocalization.Get("!!TRAINERS_NOT_SET_TITLE"),
                                                                             LORNETIALocalization.Get("!!TRAINERS_NOT_SET_CONFIRM"),
                                                                             base.Home, null, LORNETIALocalization.Get("!!BUTTON_LEAVE"), LORNETIALocalization.Get("!!BUTTON_CANCEL"));
                        return true;
                    }
                }
                else
                {
                    if (controller.AnyTrainerUnset())
                    {
                        Singleton<SimplePopupController>.Instance.ShowPrompt(LORNETIALocalization.Get("!!TRAINERS_NOT_SET_TITLE"),
                                                                             LORNETIALocalization.Get("!!TRAINERS_NOT_SET_CONFIRM"),
                                                                             tabManager.ForceCloseTab, null, LORNETIALocalization.Get("!!BUTTON_LEAVE"), LORNETIALocalization.Get("!!BUTTON_CANCEL"));
                        return true;
                    }
                }
            }
		}

		return false;
	}

	/// <summary>
	/// Returns null unless the trainer tab is the active tab.
	/// </summary>
	public GameObject GetTrainerSlotGameObject(int _slot)
	{
		GameObject gameObj = null;

		RosterSuperstarTrainersController trainerController = GetTrainerTabGameObject();
		if (trainerController != null) {
			gameObj = trainerController.GetTrainerSlotGameObject(_slot);
		}

		return gameObj;
	}

	public GameObject GetTrainerSetButtonGameObject(int _slot) {
		GameObject gameObj = null;

		RosterSuperstarTrainersController trainerController = GetTrainerTabGameObject();
		if (trainerController != null) {
			gameObj = trainerController.GetTrainerSetGameObject(_slot);
		}

		return gameObj;
	}

	/// <summary>
	/// Despite the name, returns the trainers controller under TabRoot, and only while the trainer
	/// tab is active.
	/// </summary>
	public RosterSuperstarTrainersController GetTrainerTabGameObject() {
		if (tabManager.activeTabPrefabName == TRAINER_TAB_PREFAB_NAME) {
			return TabRoot.GetComponentInChildren<RosterSuperstarTrainersController> ();
		}

		return null;
	}


	/// <summary>
	/// While the skin select screen is on top, the flag drives that screen's info tweens instead of
	/// the hub's.
	/// </summary>
	public void OnClickInfoToggle() {
		mShowInfoUI = !mShowInfoUI;
		if (mShowSkinUI) {
			RosterSkinSelectController skinSelect = Singleton<UIManager>.Instance.TopScreen() as RosterSkinSelectController;
			if (skinSelect != null) {
				if (mShowInfoUI) {
					skinSelect.ShowInfoTween.Play();
				} else {
					skinSelect.HideInfoTween.Play();
				}
			}
		}
		else
			ToggleInfoUI (mShowInfoUI);
	}

	/// <summary>
	/// With unset trainers the prompt appears instead; its leave action calls base.Home directly,
	/// so confirming does not recheck.
	/// </summary>
	public override void Home() {
		if(!CheckUnsetTrainer(true)) {
			base.Home();
		}
	}

	public override void Back() {
        Singleton<UIToolTipController>.Instance.CloseIfOpen();
        OnClickBack();
	}
	
	/// <summary>
	/// Order matters: a locked input is ignored, hidden info panels are restored first, an open tab
	/// is closed along with the boost popup, and only with no tab open does the screen close.
	/// Closing fades to black and brightens the global background when the fade completes.
	/// </summary>
	public void OnClickBack() {
		if(InputLock.IsLocked()) {
			return;
		}

		if (!mShowInfoUI) {
			OnClickInfoToggle ();
			return;
		}

		if (tabManager.activeTabPrefabName != null) {
			if (tabManager.activeTabScreen != null) {
				tabManager.activeTabScreen.CloseScreen ();
			}
			tabManager.CloseTab (false);
			if (BoostInfoPopup != null) {
				BoostInfoPopup.SetActive(false);
			}
		}
		else {
			if( !Singleton<FrontEndWrestlerController>.Instance.ModelLoadingDone )
			{
				if( mSpawnSSCoroutine != null ) 
				{
					StopCoroutine( mSpawnSSCoroutine );
				}
				// After the spawn coroutine is stopped, loading is marked done so the guards in
				// next/previous and reload, and any later spawn coroutine, do not wait on a load
				// that will not finish.
				Singleton<FrontEndWrestlerController>.Instance.ModelLoadingDone = true;
			}
			Singleton<WrestlerScreenFadeController>.Instance.ShowBlackFade(new EventDelegate.Callback(DelayBrightenGlobalBG), false, 0.2f);
			CloseScreen();
		}
	}

	private void DelayBrightenGlobalBG() {
		Singleton<GlobalBGScreenFadeController>.Instance.BrightenPanel(null, 0.2f);
	}

	/// <summary>
	/// Tab 0 gets the level-up stack count; the third argument is true only above one. Example: 1
	/// passes false, 3 passes true.
	/// </summary>
	public void UpdateLevelUpStatus() {
		if (mCurrentWrestler != null)
		{
			int levelingStacks = mCurrentWrestler.GetLevelupStackCount();

			if (tabManager != null) {
				if (levelingStacks > 1) {
					tabManager.SetStackCount(0, levelingStacks, true);
				}
				else {
					tabManager.SetStackCount(0, levelingStacks, false);
				}
			}
		}
	}
		

	/// <summary>
	/// Clears the old sprite first, so the previous wrestler's portrait is not shown while the big
	/// portrait texture loads on demand.
	/// </summary>
	public void SpawnWrestler2dSprite(WrestlerItem wrestler) {
		if (Roster_2d_Background_Texture != null)
			Roster_2d_Background_Texture.gameObject.SetActive(true);
		if (Roster_2d_Character_Texture != null) {
			Roster_2d_Character_Texture.gameObject.SetActive (true);
			if (Roster_2d_Character_Texture.sprite != null) {
				Roster_2d_Character_Texture.sprite = null;
			}
			LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage(wrestler.PortraitTextureBig, Roster_2d_Character_Texture, null, null, false, true);
		}
    }

	/// <summary>
	/// Cancels any pending spawn, then takes one of three paths. Low-end devices with low-res
	/// sprites get the 2D portrait and an evo presentation if one is due. Unowned wrestlers get the
	/// 2D portrait with the 3D model unloaded. Owned wrestlers get a spawned 3D model, with the
	/// locker room hidden during an Activate presentation.
	/// </summary>
	public void LoadWrestlerModelAndStats() {
		if( mSpawnSSCoroutine != null ) {
			StopCoroutine( mSpawnSSCoroutine );
		}
		if(KFFLODManager.IsLowEndDevice() && Singleton<FrontEndWrestlerController>.Instance.EnableLowResSprites) {
			SpawnWrestler2dSprite(mCurrentWrestler);
			// With the portrait in place, the 3D character camera at index 1 is disabled.
			Singleton<FrontEndWrestlerController>.Instance.WrestlerCams[1].enabled = false;
			bCloseupInProgress = true;
			EvoSequenceMode mode;
			if (Singleton<EvoSequenceController>.Instance.ShouldShowPresentation (mCurrentWrestler.Form.GroupID, out mode)) {
				StartCoroutine (ActivatePromotePresentation (mode));
            }
        }
        else if (Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestler(mCurrentWrestler.Form.ID) == null) {
			Singleton<FrontEndWrestlerController>.Instance.EnvironmentSpawn.SetActive(false);
			Singleton<FrontEndWrestlerController>.Instance.UnloadWrestlerModel();
			SpawnWrestler2dSprite(mCurrentWrestler);
			bCloseupInProgress = true;
		}
		
		else {
			
			EvoSequenceMode mode;
			// Only the out mode is used here, to decide the locker room; the presentation itself
			// starts from the spawn coroutine.
			Singleton<EvoSequenceController>.Instance.ShouldShowPresentation(mCurrentWrestler.Form.GroupID, out mode);
			if (mode == EvoSequenceMode.Activate) {
				Singleton<FrontEndWrestlerController>.Instance.LockerRoomObj.SetActive(false);
			} else {
				Singleton<FrontEndWrestlerController>.Instance.LockerRoomObj.SetActive(true);
			}

			mSpawnSSCoroutine = StartCoroutine (SpawnWrestlerModelAndCheckClothAnimation (mCurrentWrestler));
		}
	}

	/// <summary>
	/// Waits for any model load already running, then spawns into slot 0. Cloth is disabled while
	/// the model is turned to 90 degrees yaw and IntroTween plays, then re-enabled. A due evo
	/// presentation runs last, after the model is visible.
	/// </summary>
	IEnumerator SpawnWrestlerModelAndCheckClothAnimation(WrestlerItem wrestler) {
		while(!Singleton<FrontEndWrestlerController>.Instance.ModelLoadingDone) {
			yield return null;
		}

		EvoSequenceMode mode;
		bool isEvoSequence = Singleton<EvoSequenceController>.Instance.ShouldShowPresentation(mCurrentWrestler.Form.GroupID, out mode);

		FrontEndWrestlerController frontEndInstance = MisaFen.Singleton<FrontEndWrestlerController>.Instance;
		WrestlerItem wrestlerItem = wrestler;

        int slot = 0;
		// The force flag is read before the spawn yield and cleared after it, so one reload
		// request affects exactly one spawn.
		bool forceReload = isForceReloadModel;

		yield return StartCoroutine(frontEndInstance.SpawnWrestlerModel(wrestlerItem, slot, false, false, false, forceReload));
		isForceReloadModel = false;
				
		GameObject spawnedModel = MisaFen.Singleton<FrontEndWrestlerController>.Instance.GetLoadedModel();

		if (spawnedModel != null)
		{// no cloth movement before rotate
			spawnedModel.transform.localEulerAngles = new Vector3(0.0f, 90.0f, 0.0f);
			ActivateClothObject(spawnedModel.transform, false);

			while (IntroTween.AnyTweenPlaying()) {
				yield return null; //wait for the UI to get in nice and smoothly before spawning him
			}

			ActivateClothObject(spawnedModel.transform, true);
		}
			
		bCloseupInProgress = true;

		if (isEvoSequence)
		{
			yield return ActivatePromotePresentation(mode);
		}
	}

	/// <summary>
	/// Locks input and shows the banner for the 2.5 s timer. During that time it re-locks whenever
	/// the lock count drops to zero, so other code cannot release input while the banner is up. It
	/// then hides the banner, waits, unlocks and starts the evo sequence. Only Promote passes
	/// OnPromoteComplete, which opens the details tab afterwards.
	/// </summary>
	IEnumerator ActivatePromotePresentation(EvoSequenceMode mode) {
		InputLock.Lock();
		ShowBanner (mode);
		StartCoroutine(ActivateBannerTimer());
		while (InputLockTimer) {
			if (InputLock.lockInputCount == 0)
			{
				InputLock.Lock();
			}
			yield return null;
		}
		bool hideDone = false;
		// HideBanner invokes the callback at once unless isLevelUpBannerShown is set, so this wait
		// usually ends immediately.
		HideBanner(delegate() { hideDone = true; });
		while (!hideDone) {
			yield return null;
		}

		InputLock.Unlock();

		if (mode == EvoSequenceMode.Promote)
		{
			Singleton<EvoSequenceController>.Instance.StartEvoEnhanceSequence(mCurrentWrestler, mode, OnPromoteComplete);
		}
		else{
			Singleton<EvoSequenceController>.Instance.StartEvoEnhanceSequence(mCurrentWrestler, mode);
		}
	}

	/// <summary>
	/// Holds InputLockTimer true for 2.5 s, slightly longer than the 2 s banner duration passed in
	/// ShowBanner.
	/// </summary>
	private IEnumerator ActivateBannerTimer() {
		InputLockTimer = true;
		yield return new WaitForSeconds(2.5f);
		InputLockTimer = false;
	}

	void OnPromoteComplete() {
		tabManager.OpenTab(RosterSuperstarHubController.DETAILS_TAB_PREFAB_NAME, null);
	}

	/// <summary>
	/// Passing true includes Cloth components on inactive children, so they are toggled as well.
	/// </summary>
	public void ActivateClothObject(Transform parent, bool flag) {
		Cloth[] listed = parent.GetComponentsInChildren<Cloth>(true);

		for (int i = 0; i < listed.Length; ++i)
		{
			listed[i].enabled = flag;

		}
	}
    #endregion

    public void OnClickEvo() {
        tabManager.OpenTab(RosterSuperstarHubController.DETAILS_TAB_PREFAB_NAME, null);

    }
	/// <summary>
	/// Acts only while this hub is the top screen. The poster detail screen gets the wrestler, both
	/// display flags and, when the roster inventory tab maps the wrestler's group ID to a loot ID,
	/// that loot ID.
	/// </summary>
	void OnClickPoster(PosterTileScript poster)
	{
		if (Singleton<UIManager>.Instance.TopScreen() as RosterSuperstarHubController == null)
			return;
		UIScreen.ScreenInfo tScreenInfo = new UIScreen.ScreenInfo();
		tScreenInfo.Add("wrestler", mCurrentWrestler);
		tScreenInfo.Add("showDetails", true);
		tScreenInfo.Add("showCurrent", true);

		RosterInventoryController active = UITabManager.GetActiveTab<RosterInventoryController, RosterHubController>();
		if (active != null)
		{
			Dictionary<string, string> getLootSSDict = active.GET_LOOT_SS_DICT;
			if (getLootSSDict.ContainsKey(mCurrentWrestler.Form.GroupID))
			{
				tScreenInfo.Add("loot_id", getLootSSDict[mCurrentWrestler.Form.GroupID]);
			}
		}

		Singleton<UIManager>.Instance.QueuePush("frontEnd_poster_detail", tScreenInfo);
	}

	/// <summary>
	/// Collects the current wrestler's active buffs, keeps user-trainer buffs whose source is
	/// Trainer, and rebuilds the grid with one tile per boost. The title switches to the
	/// empty-state string when no boost remains. A null buff list yields an empty grid.
	/// </summary>
	public void PopulateTrainerBoostInfo() {
		//trainers on character!
		List<BuffData> data = new List<BuffData>();
		List<Boost> boosterList = new List<Boost>();
		data = DataManagerCore<TrainerDataManager, TrainerData>.Instance.GetActiveBuff(CURRENT_WRESTLER, true);
		data = DataManagerCore<TrainerDataManager, TrainerData>.Instance.GetFilteredBuff(data, TrainerData.TrainerType.User);
		if(data != null) {
			foreach(BuffData buffData in data) {
				if(buffData.Source != BuffData.BuffSource.Trainer) {
					continue;
				}
				Boost newBoost = new Boost(buffData.IconName, buffData.Desc, buffData.TrainerRarity);
				boosterList.Add(newBoost);
			}
		}

		BoostInfoGrid.transform.DestroyAllChildren();
		foreach (Boost boost in boosterList) {
			GameObject boostObj = BoostInfoGrid.InstantiateAsChild(BoostInfoPrefab);
			BattleSuperstarInfoBoostTileController boostController = boostObj.GetComponent<BattleSuperstarInfoBoostTileController>();
			boostController.Populate(boost.IconName, boost.BoostBenefit);
		}

		if (BoostInfoTitle != null) {
			BoostInfoTitle.text = (boosterList.Count != 0) ? LORNETIALocalization.Get("!!TRAINER_INFO_TITLE") : LORNETIALocalization.Get("!!TRAINER_INFO_EMPTY_TITLE");
		}
	}

	public void ShowBoostInfo() {
		if (ShowBoostInfoTween != null) {
            ShowBoostInfoTween.Play();
        }
	}

	// Invisibility hub for evolution
	public IEnumerator QuickHideHub(bool hide) {
		InputLock.Lock();
		if (hide) {
			QuickHideAllTween.Play();
			while(QuickHideAllTween.AnyTweenPlaying()) {
				yield return null;
			}
		}
		else {
			QuickShowAllTween.Play();
			while(QuickShowAllTween.AnyTweenPlaying()) {
				yield return null;
			}
			if (Singleton<EvoSequenceController>.Instance != null) {
				Singleton<EvoSequenceController>.Instance.CleanupAfterSequence();
			}
		}
		InputLock.Unlock();
	}
	#region Stack Functions

	/// <summary>
	/// Only a succeeded transaction refreshes the badges, since bought items can add new weapons or
	/// upgrades.
	/// </summary>
	void OnOfferPurchaseComplete(KFFIAPManager.TransactionResultType result) {
		if (result == KFFIAPManager.TransactionResultType.Succeeded) {
			UpdateSSNewStack();
		}
	}

	/// <summary>
	/// Requires a current wrestler. Tab slots: 1 gear, 2 moves, 3 weapons, matching tabIndex; slot
	/// 0 is set by UpdateLevelUpStatus. A weapon counts only if its colour matches the wrestler's
	/// class, it is not equipped by this wrestler and it is flagged new. Example: three matching
	/// weapons, one equipped, two new, gives 2.
	/// </summary>
	public void UpdateSSNewStack() {
		int movesUpgradeCount = mCurrentWrestler.GetAvailableMoveUpgrades(); // moves upgrade stack
		int gearUnlockedCount = DataManagerCore<JaegerGearDataDataManager, JaegerGroupGearData>.Instance.GetGearStackCount(mCurrentWrestler); // gear upgradable level stack
		int weaponStacks = 0;
		
        foreach (KeyValuePair<string, WeaponItem> pair in Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Weapons)
        {
            WeaponItem item = pair.Value;

            if (item.Weapon.Color != mCurrentWrestler.Form.GetCharacterClass()) continue;
            if (mCurrentWrestler.HasEquippedWeapon(item)) continue;
            if (Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.IsWeaponNew(item.UniqueID))
            {
                weaponStacks++;
            }
        }

		//Wait until we have an instance to update the stack
		if(tabManager != null) {
			// Set here so Update stops retrying once the tab manager has received counts.
			areStacksUpdated = true;
			//will not be removed until updated (count over 0)
			tabManager.SetStackCount(1, gearUnlockedCount, true);
			tabManager.SetStackCount(2, movesUpgradeCount);
			tabManager.SetStackCount(3, weaponStacks, true);

			UpdateLevelUpStatus();
		}
	}

	bool areStacksUpdated = false;
	#endregion

	#region Stats Update

	private PanelFromEnum mPanelFrom;
	private bool bMenuPopped;
	private bool bCloseupInProgress = false;
	/// <summary>
	/// True from the start of a next/previous/reload until an info or tab tween callback clears it;
	/// blocks further cycling in between.
	/// </summary>
	bool isInSSTransition = false;

	Coroutine mWrestlerToLoadCoRoutine;
	Coroutine mSpawnSSCoroutine;

	/// <summary>
	/// True while ActivateBannerTimer runs; ActivatePromotePresentation keeps input locked until it
	/// clears.
	/// </summary>
	bool InputLockTimer = false;

	/// <summary>
	/// PopulateWrestlerStats compares against this to skip a wrestler that is already being
	/// populated.
	/// </summary>
	WrestlerItem mWrestlerToPopulate = null;
	Coroutine mWrestlerToPopulateCoRoutine = null;

	ItemTileScript shardItemTile;
	public ItemTileScript GetShardItemTile() { return shardItemTile; }

	/// <summary>
	/// Unity runs a coroutine up to its first yield inside StartCoroutine, so population finishes
	/// and both fields are reset before StartCoroutine returns. The handle then stored by
	/// PopulateWrestlerStats points to a coroutine with only the final yield left.
	/// </summary>
	IEnumerator WrestlerToLoadWait(WrestlerItem _witem) {
		mWrestlerToPopulate = _witem;
		PopulateWrestlerStatsImplementation(mWrestlerToPopulate);
		mWrestlerToPopulate = null;
		mWrestlerToPopulateCoRoutine = null;

		yield return null;
	}

	/// <summary>
	/// Returns early when mCurrentWrestler equals mWrestlerToPopulate, which includes both being
	/// null. After population it refreshes the stack badges, counts new skins and sets the select
	/// arrows.
	/// </summary>
	public void PopulateWrestlerStats() {
		if (mCurrentWrestler == mWrestlerToPopulate)
		{
			return;
		}

		if(mWrestlerToPopulate != null) {
			StopCoroutine(mWrestlerToPopulateCoRoutine);
		}
		mWrestlerToPopulateCoRoutine = StartCoroutine(WrestlerToLoadWait(mCurrentWrestler));

		UpdateSSNewStack();

		RefreshSkinStack();

		UpdateSelectArrows();
	}

	/// <summary>
	/// The arrows appear only when the cycle list holds more than one wrestler. A null list or a
	/// single entry hides them.
	/// </summary>
	private void UpdateSelectArrows() {
		bool isFromMatchUp = Singleton<UIManager>.Instance.GetScreen<PreMatchController>() != null;
		List<WrestlerItem> wrestlers = GetSSList(isFromMatchUp);
		
		bool active = false;
		if(wrestlers != null && wrestlers.Count > 1) {
			active = true;
		}

		foreach (GameObject child in SSSelectArrows) {
			child.SetActive(active);
		}
	}

	[SerializeField] private GameObject LensFlare;

	// For OnClick Finished Action
	private int[] mPrevStats = null;
	private int[] mCurrentStats = null;
	private int mCurrentCost = 0;
	private int mPrevMoveCount = 0;
	private int mPrevTrainerCount = 0;
	/// <summary>
	/// Both start false, so the first call to either ShowCharacter or HideCharacter proceeds.
	/// </summary>
	private bool isCharacterShown = false;
	private bool isCharacterHidden = false;

	public void PopulateWrestlerStatsImplementation(WrestlerItem _witem) {
		mCurrentWrestler = _witem;
		// The health group is populated before the null check, so a null wrestler still reaches
		// it.
		healthInfoGroup.Populate(mCurrentWrestler);
		if (mCurrentWrestler == null)
		{
			return;
		}

		UpdateSimpleLevelText();

		WrestlerTileScript.SetRarityStars(mCurrentWrestler, RarityStars);

		// Rebuilds the shard tile for the wrestler's shard currency on each populate.
		ShardItemAttachPoint.transform.DestroyAllChildren();
		InventoryItem mItem = new InventoryItem(DataManagerCore<CurrencyDataManager, CurrencyData>.Instance.GetData(mCurrentWrestler.Form.ShardType.ID, true));
		shardItemTile = ItemTileScript.CreateItemTile(ShardItemAttachPoint.transform);
		shardItemTile.Populate(mItem);
			
		//Disable the shard tile button if FTUE not complete
		if (!Singleton<TutorialController>.Instance.IsFTUEComplete() && mItem != null) {
			Button button = shardItemTile.GetComponent<Button>();
			if (button != null) {
				button.interactable = false;
			}
		}

		int requiredShard = mCurrentWrestler.Form.PromotionShardCost;
		int currentShard = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrencyAmount(mCurrentWrestler.Form.ShardType.ID);
		// The bar scale is currentShard / requiredShard clamped to 0..1, or full when no shards
		// are required. Example: 30 of 50 gives 0.6; 80 of 50 clamps to 1.0 while the text still
		// reads "80 / 50".
		ShardProgBarFill.transform.SetLocalScaleX(requiredShard > 0 ? Mathf.Clamp01((float)currentShard / requiredShard) : 1f);
		ShardProgText.text = string.Format("{0} / {1}", currentShard, requiredShard);

		if (mCurrentWrestler.CanPromote()){
			shardButtonState = currentShard >= requiredShard ? ShardButtonState.Promote : ShardButtonState.Find;
		}else{
			shardButtonState = ShardButtonState.Max;	
		}

		WrestlerXPInit();
		UpdateExpValues();

		UpdateTalentValue();

		UpdateGearValue();

		UpdateCharacterLevel();

		// TextMeshPro rich text renders the level suffix grey, raised and at 66% size;
		// UpdateCharacterLevel builds the same string.
		mTextName.text = mCurrentWrestler.Form.Name + " <color=#cbcbcb><voffset=.25em><size=66%>" + LORNETIALocalization.Get("!!LV") + mCurrentWrestler.Level;
		mTextSubTitle.text = mCurrentWrestler.Form.Title;

		// Innate cards are filled lazily, the first time the first slot is found empty.
		if (mCurrentWrestler.InnateCards[0] == null) {
			mCurrentWrestler.PopulateInnateCards();
		}

		string subClass = mCurrentWrestler.Form.SSGroup.SuperstarStyle;
		if (mFocusGems != null)
		{
			// Every focus gem shows the icon of the wrestler's main gem class.
			for (int i = 0; i < mFocusGems.Length; ++i) {
				if (mFocusGems[i] != null) {
					mFocusGems[i].sprite = Singleton<SharedSpritesHolder>.Instance.GetClassIcon(mCurrentWrestler.GetMainGemType());
				}
			}
		}

		if (ClassName != null)
		{
			ClassName.text = mCurrentWrestler.GetClassName().ToUpper();
		}
		if (StyleName != null)
		{
			StyleName.text = mCurrentWrestler.GetSubclassName().ToUpper();
		}
	}



	/// <summary>
	/// Reuses the first child of the spawn root when its poster has the same ID; otherwise it
	/// clears the root and builds a new poster tile. If the RewardEntry constructor throws
	/// ArgumentException, a null reward is passed on. The new tile hides its rarity, opens poster
	/// details on click, and scales the spawn root along with the button.
	/// </summary>
	public GameObject UpdateWrestlerPoster(PosterData pd) {
		bool exists = false;
		GameObject pgo = null;
		if (mCurrentPosterSpawnRoot.childCount > 0) {
			pgo = (mCurrentPosterSpawnRoot.GetChild(0)).gameObject;
			if (pgo != null) {
				PosterTileScript pts = pgo.GetComponent<PosterTileScript> ();
				if (pts != null && pts.Poster != null && pts.Poster.ID == pd.ID) {
					exists = true;
				}
			}
		}

		if (!exists) {
			mCurrentPosterSpawnRoot.DestroyAllChildren ();
			RewardEntry posterRwd = null;
			try{
				posterRwd = new RewardEntry(pd.ID, 1);
			}catch (ArgumentException){}
			GameObject myPoster = Singleton<ItemManager>.Instance.PopulateItemPanel
			(
				mCurrentPosterSpawnRoot.gameObject,
				posterRwd,
				PosterTileMode.PosterReveal, 
				CurrencyTileScript.TileMode.WithAmount,
				false,
				false
			);

			PosterTileScript ptsp = myPoster.GetComponent<PosterTileScript> ();
			if (ptsp != null) {
				ptsp.RarityParent.SetActive (false);
				ptsp.OnClickCallback = OnClickPoster;
				UIButtonScale uibs = myPoster.AddComponent<UIButtonScale> ();
				if (uibs != null) {
					uibs.SetAdditionalScaleObjects (mCurrentPosterSpawnRoot);
				}
			}
			return myPoster;
		} else {
			return pgo;
		}
	}

	void WrestlerXPInit() {
	}

	public void OnClickDetailInfoOpen() {
		
	}

	public void OnClickDetailInfoClose() {
		
	}

	public void OnClickManage() {
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		info.Add("wrestler", mCurrentWrestler);
		Singleton<UIManager>.Instance.QueuePush(UIPrefabs.GetPrefab<UIScreen>("frontEnd_roster_move_default"), info);
	}

    /// <summary>
    /// Checks run in order: the Find menu must be unlocked (this also gates Promote), and the
    /// wrestler must not be in a fight card or a faction feud. Then the current button state picks
    /// the Promote flow or the shard Find popup; Max does nothing.
    /// </summary>
    public void OnClickShardButton()
    {
        if (mCurrentWrestler != null)
        {
            if (!Singleton<BottomMenuController>.Instance.IsMenuUnlocked(MenuType.FindMenu))
            {
                Singleton<BottomMenuController>.Instance.HandleOnClickLockedMenu(MenuType.FindMenu);
                return;
            }
            if (mCurrentWrestler.InFightCard)
            {
                Singleton<SimplePopupController>.Instance.ShowMessage(LORNETIALocalization.Get("!!WARNINGMESSAGE_CHARACTERLOCKED_FIGHTCARD"), LORNETIALocalization.Get("!!WARNINGMESSAGE_CHARACTERLOCKED_FIGHTCARD_DESC"));
                return;
            }
            if (mCurrentWrestler.InFactionFeud)
            {
                Singleton<SimplePopupController>.Instance.ShowMessage(LORNETIALocalization.Get("!!WARNINGMESSAGE_CHARACTERLOCKED_FACTIONFEUD"), LORNETIALocalization.Get("!!WARNINGMESSAGE_CHARACTERLOCKED_FACTIONFEUD_DESC"));
                return;
            }
            switch (shardButtonState)
            {
                case ShardButtonState.Promote:
                    ActivatePromoteController.Show(ActivatePromoteController.Mode.Promote, mCurrentWrestler.Form.ID);
                    break;
                case ShardButtonState.Find:
                    FindItemController.OpenFindPopup(mCurrentWrestler.Form.ShardType.ID);
                    break;
                case ShardButtonState.Max:
                    break;
            }
        }
    }
#endregion

	#region Level

	/// <summary>
	/// Reads WrestlerStat values 0 through 6 by casting each array index to the enum.
	/// </summary>
	private int[] GetPlayerStats(WrestlerItem _w)
	{
		int[] stats = new int[7];
		for (int i = 0; i < stats.Length; ++i)
		{
			stats[i] = _w.GetStat((WrestlerStat)i);
		}

		return stats;
	}

	/// <summary>
	/// Produces the localized level label followed by a space and the number, such as "LV 12" when
	/// the label reads "LV". It then refreshes talent, gear, the name line and the stack badges.
	/// </summary>
	public void UpdateSimpleLevelText()
	{
		System.Text.StringBuilder result = new System.Text.StringBuilder();
		result.Append(LORNETIALocalization.Get("!!LV"));
		result.Append(" ");
		result.Append(mCurrentWrestler.Level.ToString());
        
        mTextCurrentLevel.text = result.ToString();

		UpdateTalentValue();
		UpdateGearValue();
		UpdateCharacterLevel();

		UpdateSSNewStack();
	}

	public void UpdateTalentValue() {
		if (TalentValue != null && mCurrentWrestler != null) {
			TalentValue.text = mCurrentWrestler.Talent.ToString();
		}
	}

	public void UpdateGearValue() {
		if (GearLevel != null && mCurrentWrestler != null) {
			GearLevel.text = mCurrentWrestler.GearLevel.ToString();
		}
	}

	public void UpdateCharacterLevel() {
		if (mTextName != null && mCurrentWrestler != null) {
			mTextName.text = mCurrentWrestler.Form.Name + " <color=#cbcbcb><voffset=.25em><size=66%>" + LORNETIALocalization.Get("!!LV") + mCurrentWrestler.Level;
        }
	}

	private void UpdateExpValues() {
	}
	#endregion

	/// <summary>
	/// Every tab receives the current wrestler under "wrestler", whichever prefab is asked for.
	/// </summary>
	public UIScreen.ScreenInfo GetScreenInfo(string tabScreenPrefabName)
	{
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		info.Add("wrestler", mCurrentWrestler);
		return info;
	}

	/// <summary>
	/// The gear, move and weapon tabs each need their menu unlocked; a locked menu shows the
	/// locked-menu handler and refuses. Any tab is then refused while the open trainer tab has
	/// unset trainers, which raises the leave prompt.
	/// </summary>
	public bool CanTabBeOpened(int tabIndex, string tabScreenPrefabName) {
		if (tabScreenPrefabName == GEAR_TAB_PREFAB_NAME) {
			if(!Singleton<BottomMenuController>.Instance.IsMenuUnlocked(MenuType.Gear)) {
				Singleton<BottomMenuController>.Instance.HandleOnClickLockedMenu(MenuType.Gear);
				return false;
			}
        }
		else if(tabScreenPrefabName == MOVE_TAB_PREFAB_NAME) {
			if(!Singleton<BottomMenuController>.Instance.IsMenuUnlocked(MenuType.Moves)) {
				Singleton<BottomMenuController>.Instance.HandleOnClickLockedMenu(MenuType.Moves);
				return false;
			}
		}
        else if (tabScreenPrefabName == WEAPON_TAB_PREFAB_NAME) {
            if (!Singleton<BottomMenuController>.Instance.IsMenuUnlocked(MenuType.Roster_Weapons)) {
                Singleton<BottomMenuController>.Instance.HandleOnClickLockedMenu(MenuType.Roster_Weapons);
                return false;
            }
        }

		return !CheckUnsetTrainer();
	}

	/// <summary>
	/// Only the trainer tab can refuse to close, and only while a trainer slot is unset.
	/// </summary>
	public bool CanTabBeClosed(int tabIndex, string tabScreenPrefabName) {
		if (tabScreenPrefabName == TRAINER_TAB_PREFAB_NAME) {
			return !CheckUnsetTrainer();
		}

		return true;
	}

	/// <summary>
	/// Tab prefab names compared against activeTabPrefabName. OnTabChangeStart maps them to
	/// tabIndex, and the trainer tab maps to -1.
	/// </summary>
	public const string DETAILS_TAB_PREFAB_NAME = "frontEnd_ss_details";
	public const string MOVE_TAB_PREFAB_NAME = "frontEnd_roster_moveTabScreen";
	public const string GEAR_TAB_PREFAB_NAME = "frontEnd_roster_gear";
	public const string TRAINER_TAB_PREFAB_NAME = "frontEnd_ss_trainers";
    public const string WEAPON_TAB_PREFAB_NAME = "frontEnd_tab_weapon";

	/// <summary>
	/// Shows or hides the tray only when the selection state actually changes. It recomputes
	/// tabIndex, updates the tab buttons, clears the trainer or move badge for the opened tab, and
	/// re-evaluates character visibility.
	/// </summary>
	public void OnTabChangeStart() {
		if(isTrayShown && !IsAnyTabSelected()) {
			HideMenuTray.Play();
			isTrayShown = false;
			// Leaving every tab hides the tray and puts the wrestler back in the hub.
			Singleton<FrontEndWrestlerController>.Instance.ShowWrestlerInSSHub();
		} else if(!isTrayShown && IsAnyTabSelected()) {
			ShowMenuTray.Play();
			isTrayShown = true;
		}

		tabIndex = -1; // if there is a new focused tab, it will be set later on in this function correctly.
		if (tabManager.activeTabPrefabName == DETAILS_TAB_PREFAB_NAME) {
			tabIndex = 0;
		} else if (tabManager.activeTabPrefabName == GEAR_TAB_PREFAB_NAME) {
			tabIndex = 1;
		} else if (tabManager.activeTabPrefabName == MOVE_TAB_PREFAB_NAME) {
			tabIndex = 2;
		} else if (tabManager.activeTabPrefabName == WEAPON_TAB_PREFAB_NAME) {
            tabIndex = 3;
        }

		tabManager.switchTabButtons(tabIndex, false, false);

		if (tabManager.activeTabPrefabName == TRAINER_TAB_PREFAB_NAME) {
			Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.ClearSSBadgeStackInfo("SSBadge_Trainer", mCurrentWrestler.Form.SSGroup.ID);
			UpdateSSNewStack();
		}
		else if (tabManager.activeTabPrefabName == MOVE_TAB_PREFAB_NAME)
		{
			Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.ClearSSBadgeStackInfo("SSBadge_Move", mCurrentWrestler.Form.SSGroup.ID);
			UpdateSSNewStack();
		}

		OnScreenUpdateDone();
	}

	public void OnTabChanged() {
		OnScreenUpdateDone();
	}

	/// <summary>
	/// Only hides the wrestler when a tab is selected; showing it again happens in OnTabChangeStart
	/// and OnFocus.
	/// </summary>
	public void Handle3DModelVisibility() {
		if (IsAnyTabSelected()) {
			Singleton<FrontEndWrestlerController>.Instance.HideWrestlerInSSHub();
		}
	}

	/// <summary>
	/// Forces the info flag back on and marks the skin UI open, so Update keeps the heal control
	/// off and OnFocus restores the hub with ShowFromSkinTween. The skin select screen is pushed
	/// with the current wrestler.
	/// </summary>
	public void OnClickSkin() {
		if (!mShowInfoUI) {
			mShowInfoUI = !mShowInfoUI;
		}

		mShowSkinUI = true;


		HideForSkinTween.PlayWithCallback(new EventDelegate.Callback(() => {
			healthInfoGroup.SetHealActive(false);
		}), true);

		UIScreen.ScreenInfo skinSelectInfo = new UIScreen.ScreenInfo();
		skinSelectInfo.Add("wrestler", mCurrentWrestler);
		Singleton<UIManager>.Instance.QueuePush(UIPrefabs.GetPrefab<UIScreen>("frontEnd_roster_skin_select"), skinSelectInfo);
	}

	/// <summary>
	/// Counts the current wrestler's acquired skins whose stack type is New.
	/// </summary>
	private void RefreshSkinStack()
	{
		int newSkinCount = 0;
		foreach (string skinID in mCurrentWrestler.acquiredSkinIDs)
		{
			SkinStackType stackType = Singleton<NewSkinsStackManager>.Instance.GetStackType(skinID);
			if (stackType == SkinStackType.New)
			{
				newSkinCount++;

			}
		}
	}

	private void OnNewSkinCountChanged(int count)
	{
		RefreshSkinStack();
	}


	/// <summary>
	/// Returns an empty string for any mode other than LevelUp, Promote or Activate.
	/// </summary>
	private string GetBannerText(EvoSequenceMode mode) {

		string result = string.Empty;
		if (mode == EvoSequenceMode.LevelUp) {
			result = LORNETIALocalization.Get("!!LEVEL_UP").ToUpper();
		} else if (mode == EvoSequenceMode.Promote) {
			result = LORNETIALocalization.Get("!!ROSTER_PROMOTE").ToUpper();
		} else if (mode == EvoSequenceMode.Activate) {
			result = LORNETIALocalization.Get("!!ROSTER_ACTIVATE").ToUpper();
		}
		return result;
	}

	/// <summary>
	/// Locks the bottom menu and shows a 2 s banner. Only Activate unlocks the bottom menu here,
	/// when the banner finishes hiding.
	/// </summary>
	public void ShowBanner(EvoSequenceMode mode) {
		Singleton<EvoSequenceController>.Instance.LockBottomMenu();
		BannerController banner = BannerController.CreateAndShowBanner(BannerAttachPoint, GetBannerText(mode), 2f);
		if (mode == EvoSequenceMode.Activate) {
			banner.onBannerHideComplete = Singleton<EvoSequenceController>.Instance.UnlockBottomMenu;
		}
	}

	bool isLevelUpBannerShown = false;

	public void HideBanner(EventDelegate.Callback onFinished) {
		if (isLevelUpBannerShown) {
			StartCoroutine(HideLevelUpBannerRoutine(onFinished));
		} else {
			if (onFinished != null) {
				onFinished.Invoke();
			}
		}
	}

	/// <summary>
	/// Waits at most one frame for a playing show tween, because the check is an if, then plays the
	/// hide tween with the caller's callback.
	/// </summary>
	private IEnumerator HideLevelUpBannerRoutine(EventDelegate.Callback onFinished) {
		if (ShowStartBannerTween.AnyTweenPlaying()) {
			yield return null;
		}

		HideStartBannerTween.PlayWithCallback(onFinished, true);
	}

    /// <summary>
    /// Refreshes talent, gear and the name line on the hub instance if the UIManager has one;
    /// otherwise does nothing.
    /// </summary>
    public static void UpdateCharacterBanner() {
		RosterSuperstarHubController screen = Singleton<UIManager>.Instance.GetScreen<RosterSuperstarHubController>();
		if(screen != null) {
			screen.UpdateTalentValue();
			screen.UpdateGearValue();
			screen.UpdateCharacterLevel();
		}
	}

	/// <summary>
	/// Pushes the hub with only the wrestler and no CHARACTER_CYCLE_LIST entry, so cycling uses
	/// whatever characterList holds or the fallback in GetSSList.
	/// </summary>
	public static void OpenCharacterHub(WrestlerItem _c) {
		// wrestler root
		UIScreen.ScreenInfo current = new UIScreen.ScreenInfo();
		current.Add("wrestler", _c);
		Singleton<UIManager>.Instance.QueuePush(UIPrefabs.GetPrefab<UIScreen>(PREFAB_NAME), current);
	}

	#region ODL Background
	/// <summary>
	/// Showing plays only from an inactive background and resets the completion flag that
	/// HideCharacterAfterDelay polls. Hiding plays only when the background is active.
	/// </summary>
	private void ShowODLBackground(bool isShow) {
		if(isShow && !this.ODLBackground.gameObject.activeInHierarchy) {
			isODLBackgroundTweenComplete = false;
			ShowODLBackgroundTween.PlayWithCallback(new EventDelegate.Callback(()=> {
				isODLBackgroundTweenComplete = true;
			}), true);
		}
		else if(!isShow && ODLBackground.gameObject.activeInHierarchy) {
			HideODLBackgroundTween.Play();
		}
	}
	#endregion
}
