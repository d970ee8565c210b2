/*
 * Drives the connect screen from app start until the player is sent into the tutorial or the front
 * end. Update waits for the logo tween, then shows load progress and times out when the network is
 * unreachable. Once the session is ready, it walks a fixed sequence: a legal popup if the stored
 * ToS version differs, the character asset bundle download, downloader UI cleanup, then a one-time
 * tutorial launch. The tutorial launch picks a route (front end, skip-all server reset chain,
 * Meta1 or Fight1) and hands control on through the stored mCallback. mShowingErrorMessage is
 * shared by the connection-error popup and the legal popup, and while it is set the ready sequence
 * halts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using AudioMixer = UnityEngine.Audio.AudioMixer;
using TMPro;
using JsonFx.Json;

public class ConnectScreenController : MonoBehaviour
{
	/// <summary>
	/// Experience key whose stored value is the ToS version the player last accepted; Update
	/// compares it with MiscParams.ToSVersion.
	/// </summary>
	public const string             TOS_VERSION_TRACKER             	= "ToS_Version";

	[SerializeField] private TMPro.LORNETIATextMeshProUGUI mBuildVersion = null;
	[SerializeField] private AudioMixer masterMixer = null;

	public TMPro.LORNETIATextMeshProUGUI LoadingText = null;
	public GameObject spinningIcon = null;

	public const float SESSION_TIMEOUT_TIME = 5f;
	public bool	DebugClearPref		= false;
	/// <summary>
	/// Seconds spent with the network unreachable. OnEnable, OnClickRetry and the ready path reset
	/// it; it is not cleared when the network comes back.
	/// </summary>
	private float mConnectionWaitTime;

	private bool startedAssetBundleDownload = false;
	private string origLoadingText;
	/// <summary>
	/// Static, so it stays true for later instances of this screen, for example after OnClickRetry
	/// reloads the game, and the download step is not repeated.
	/// </summary>
	private static bool assetBundlesDownloaded = false;
	private WPAssetBundleDownloaderUI assetBundleDownloaderUI = null;
	private bool tutorialRestartProcessed = false;
	/// <summary>
	/// True when the player has any stored ToS version; it is passed on to
	/// LegalPopupViewController.OpenLegalPopup.
	/// </summary>
	private bool TosUpdated					= false;

	/// <summary>
	/// Should only be used internally
	/// </summary>
	public bool IsLogoTweenCompleted = false;

	private bool						mInitializedVersionInfo		= false;

	/// <summary>
	/// Set by the connection-error popup and by the legal popup coroutine; while it is true, Update
	/// stops before the asset bundle and tutorial steps.
	/// </summary>
	private bool						mShowingErrorMessage		= false;
	private bool						mNewUserInitStarted			= false;

	/// <summary>
	/// Wait indicator background color saved by SetupVersionInfo and put back on the ready path.
	/// </summary>
	private Color savedColor;

	private float startTime;

	private void Awake()
	{
		// Awake runs before Start can destroy LoadingText, so the original text is captured while
		// the label still exists.
		origLoadingText = LoadingText.text;
	}

	private void OnEnable()
	{
		mConnectionWaitTime = 0f;
	
		// When running from asset bundles, the mixer comes from the downloader and replaces the
		// serialized one.
		if (Application.isPlaying && LORNETIAResourceManager.Instance.IsUsingAssetBundles())
		{
			masterMixer = WPAssetBundleDownloader.Instance.masterMixer;
		}

		// Only one volume is applied when a key is missing. With no SFX key, music is left as it
		// is; with no music key, SFX is left as it is. Neither default is written back to
		// PlayerPrefs.
		if(!PlayerPrefs.HasKey("SFX_Volume"))
		{
			SetSfxVolume(1f);
		}
		else if(!PlayerPrefs.HasKey("Music_Volume"))
		{
			SetMusicVolume(1f);
		}
		else
		{
			float sfx = PlayerPrefs.GetFloat("SFX_Volume");
			SetSfxVolume(sfx);
			
			sfx = PlayerPrefs.GetFloat("Music_Volume");
			SetMusicVolume(sfx);
		}
		if (SessionManager.Instance != null)
		{
			// Subscribed here and removed in OnDisable, so a login failure while this screen is
			// enabled opens the connection error popup.
			SessionManager.Instance.OnUserLoginFail += OnConnectionError; 
		}
	}
	
	void SetSfxVolume(float sfxLvl)
	{
		// The linear level is converted with LinearToDecibel before it is written to the mixer
		// parameter "sfxVol".
		float sfxLvlDb = LORNETIAMusicController.LinearToDecibel(sfxLvl);
		masterMixer.SetFloat("sfxVol", sfxLvlDb);
	}
	
	void SetMusicVolume(float musicLvl)
	{
		LORNETIAMusicController.Instance.SetMusicVolume(musicLvl);
	}

	private void OnDisable()
	{
		if (SessionManager.HasInstance )
		{
			SessionManager.Instance.OnUserLoginFail -= OnConnectionError; 
		}
	}
	
	/// <summary>
	/// Runs once from Update after the logo tween. Clears the build version label and makes the
	/// wait indicator background transparent until the ready path puts savedColor back.
	/// </summary>
	private void SetupVersionInfo() 
	{
		string bundleVersion = string.Empty;
		string versionCode = string.Empty;
		
		bundleVersion = LORNETIAAndroidPlugin.GetManifestVersionName();
		versionCode = LORNETIAAndroidPlugin.GetManifestVersionCode().ToString();

		if (mBuildVersion != null)
			mBuildVersion.text = string.Empty;

		savedColor = ICWaitIndicator.Instance.defaultBGColor;
		ICWaitIndicator.Instance.defaultBGColor = Color.clear;
	}

	void Start()
	{
		// Start time for the loading duration sent to analytics on the first fully ready frame.
		startTime = Time.realtimeSinceStartup;
		assetBundleDownloaderUI = FindObjectOfType(typeof(WPAssetBundleDownloaderUI)) as WPAssetBundleDownloaderUI;
		// When a downloader UI is present it owns the progress display, so this screen's label and
		// spinner are destroyed and the wait indicator is disabled. The null check in
		// SetLoadingText then turns later label updates into no-ops.
		if (assetBundleDownloaderUI != null)
		{
			assetBundleDownloaderUI.forceBusy = true;
			if (LoadingText != null)
			{
				Destroy(LoadingText.gameObject);
			}
			if (spinningIcon != null)
			{
				Destroy(spinningIcon.gameObject);
			}

			if (ICWaitIndicator.HasInstance)
			{
				ICWaitIndicator.Instance.disabled = true;
			}
		}
		// Catches a login failure that was flagged before OnEnable subscribed to OnUserLoginFail.
		if (SessionManager.Instance.UserLoginFailed)
		{
			// previously timed out check
			OnConnectionError();
		}
	}

	bool useAB { get { return LORNETIAResourceManager.Instance.IsUsingAssetBundles(); } }

	// Update is called once per frame
	void Update()
	{
		// Nothing else in Update, including the timeout, runs until the logo tween has finished.
		if(!IsLogoTweenCompleted) return;
		
		if(!mInitializedVersionInfo)
		{
			// initialize version stuff... which is dependeant on NGUI
			SetupVersionInfo();
			mInitializedVersionInfo = true;
		}

		//Loading screen timeout. 
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			// At 60 fps each frame adds about 0.0167 s, so the error fires after roughly 300
			// unreachable frames; time built up in earlier outages counts toward it too.
			mConnectionWaitTime += Time.deltaTime;
			if (mConnectionWaitTime > SESSION_TIMEOUT_TIME)
			{
				OnConnectionError();
			}
		}
		//If we are in the process of loading just show generic Loading text for now.
		{
			// Runs every frame so the label follows the session state; the asset bundle step
			// further down can overwrite text set here.
			if(SessionManager.Instance.State == SessionManager.States.LOAD_DATA)
			{
				if(string.IsNullOrEmpty(LoadingManager.Instance.CurrentLoadingJson))
				{
					return;
				}
				
				// The label uses only the first two characters of the current JSON name. For
				// example, a name starting with "Qu" gives "Loading Qu" followed by the dot count.
				char firstChar = LoadingManager.Instance.CurrentLoadingJson[0];
				string loadingFileName = firstChar.ToString();
				
				char secondChar = LoadingManager.Instance.CurrentLoadingJson[1];
				loadingFileName = loadingFileName + secondChar.ToString();
				
				SetLoadingText("Loading " + loadingFileName + " " + LoadingManager.Instance.CurrentJsonProgressDotCount);
			}
			else if(SessionManager.Instance.State == SessionManager.States.WAITING_FOR_USERID)
			{
				SetLoadingText(string.Empty);
			}
			else 
			{
				SetLoadingText(origLoadingText);
			}
		}
		if (SessionManager.Instance.IsReady())
		{
			if(!mShowingErrorMessage)
			{
				int versionTmp = 0;

				// GetExperience returns false when the key was never stored. The popup opens if
				// the key is missing or holds a version other than MiscParams.ToSVersion.
				TosUpdated = PlayerInfoScript.Instance.SaveData.PlayerData.GetExperience(TOS_VERSION_TRACKER, out versionTmp);
				if(!TosUpdated || (TosUpdated && versionTmp != MiscParams.ToSVersion))
				{
					// The coroutine sets mShowingErrorMessage before its first yield, so the next
					// frame does not start a second one.
					StartCoroutine(OpenLegalPopupAfterCameraSpawn());
				}
			}

			if(mShowingErrorMessage)
				return;
			
			//Used to transition from AB downloading into FTUE
			if(LORNETIAResourceManager.Instance.IsUsingAssetBundles() && !assetBundlesDownloaded)
			{
				//when AB loading starts, we need to reload game with proper setting
				if(!startedAssetBundleDownload)
				{
					// The first ready frame starts the character bundle download and returns;
					// later frames show the loading-assets text until IsDone.
					startedAssetBundleDownload = true;

					WPAssetBundleDownloader.Instance.LoadCharacterAssetBundles();
					return;
				}
				else
				{
					if(!WPAssetBundleDownloader.Instance.IsDone())
					{
						SetLoadingText(LORNETIALocalization.Get("!!LOADING_ASSETS"));
						return;
					}
	
					//asset bundles downloaded, now proceed to regular initialitents
					assetBundlesDownloaded = true;
				}
			}

			// Even after the download step, the sequence waits here while character bundles are
			// still being fetched.
			if (LORNETIAResourceManager.Instance.IsUsingAssetBundles() && WPAssetBundleDownloader.Instance.IsBusyDownloadingCharacterAssetBundles())
			{
				return;
			}

			if (!SessionManager.Instance.IsReady())
				return;

			// The steps from here to the tutorialRestartProcessed check repeat on every ready
			// frame until that flag is set.
			ICWaitIndicator.Instance.defaultBGColor = savedColor;

			WPAssetBundleDownloaderBackground downloaderBackground = FindObjectOfType(typeof(WPAssetBundleDownloaderBackground)) as WPAssetBundleDownloaderBackground;
			if (downloaderBackground != null)
			{
				Destroy (downloaderBackground.gameObject);
			}

			if (assetBundleDownloaderUI != null)
			{
				assetBundleDownloaderUI.forceBusy = false;
				assetBundleDownloaderUI.EnableBusyIcon(false);
				// The progress message is finished on a coroutine started on the downloader UI
				// itself, not on this component.
				assetBundleDownloaderUI.StartCoroutine(SetGetProgressCallback(assetBundleDownloaderUI));
				
				if (ICWaitIndicator.HasInstance)
				{
					ICWaitIndicator.Instance.disabled = false;
				}
			}

			mConnectionWaitTime = 0f;

			// After the first full pass, this stops further work, so the tutorial launch and the
			// loading-end analytics event happen once.
			if (tutorialRestartProcessed)
				return;

			if (TutorialController.Instance != null)
			{
				// Called on the first ready frame only. tutorialRestartProcessed keeps later
				// frames from doing the same work again.
				LaunchTutorialV2();
			}
			
			// Seconds from Start to the first fully ready frame. For example, Start at 2.0 and
			// ready at 9.5 reports 7.5.
			float analyticElapse = ( Time.realtimeSinceStartup - startTime );
			WPAnalyticsManager.Instance.TrackLoadingEnds(analyticElapse, "ConnectScreen") ;
			tutorialRestartProcessed = true;
			return;
		}
	}


	/// <summary>
	/// Polls once per frame until a GameObject named "PopupCamera" exists, then opens the popup.
	/// mShowingErrorMessage stays set until LegalPopupConfirmedCallback clears it.
	/// </summary>
	IEnumerator OpenLegalPopupAfterCameraSpawn()
	{
		mShowingErrorMessage = true;
		GameObject cam = null;

		while(cam == null)
		{
			cam = GameObject.Find("PopupCamera");
			yield return null;
		}
		// ok, show the popup now
		LegalPopupViewController.OpenLegalPopup(TosUpdated , LegalPopupConfirmedCallback);
		yield break;
	}

	void LegalPopupConfirmedCallback()
	{
		mShowingErrorMessage = false;
	}

	/// <summary>
	/// Last steps of the skip-all route: set rank XP, record first play time, then run the server
	/// chain ResetUserFromTutorial, GetWrestlers and a currency refresh, ending in
	/// LoadFrontEndScene. Each server op is passed to BlockTillMessage with an id before it is
	/// executed.
	/// </summary>
	private void StartSkipAllTutorial_V2(bool success, Dictionary<string, object> dict)
	{
		// setting rank
		PlayerInfoScript.Instance.SaveData.PlayerData.SetPlayerRankXP(MiscParams.EndingAmountXP, WPAnalyticsTransaction.IGNORE);
		WPAnalyticsManager.Instance.StoreFirstPlayTime();

		TFServerOp op = Multiplayer.Multiplayer.ResetUserFromTutorial(SessionManager.Instance.theSession, ResetUser_Callback);
		ICMultiplayer.Instance.BlockTillMessage(3082, null, op);
		op.Execute();
	}

	private void ResetUser_Callback(bool success, Dictionary<string, object> dict)
	{
		TFServerOp op = Multiplayer.Multiplayer.GetWrestlers(SessionManager.Instance.theSession, CharacterUpdate_Callback_AfterResetUser);
		ICMultiplayer.Instance.BlockTillMessage(7004, null, op);
		op.Execute();
	}

	private void CharacterUpdate_Callback_AfterResetUser(bool success, Dictionary<string, object> dict)
	{
		CurrencyManager.Instance.RefreshCurrency(CurrencyUpdate_Callback_AfterResetUser);
	}

	private void CurrencyUpdate_Callback_AfterResetUser(bool success, Dictionary<string, object> dict)
	{
		LoadFrontEndScene();
	}

	private void SetOpponentWrestlerForTut(string qid)
	{
		// The main opponent comes from SetLoadout. Each non-null SetLoadouts entry replaces the
		// same index in OpponentWrestlers, and null entries leave that slot as it was. The loop
		// assumes OpponentWrestlers has at least SetLoadouts.Count slots.
		QuestData tempQd = DataManager<QuestDataManager, QuestData>.Instance.GetData(qid, true);
		WrestlerItem opp = new WrestlerItem(tempQd.SetLoadout);
		PlayerInfoScript.Instance.StateData.OpponentWrestler = opp;

		for(int i= 0; i < tempQd.SetLoadouts.Count; i++)
		{
			if(tempQd.SetLoadouts[i] != null)
			{
				WrestlerItem temp = new WrestlerItem(tempQd.SetLoadouts[i]);
				PlayerInfoScript.Instance.StateData.OpponentWrestlers[i] = temp;
			}
		}
	}

	void _Debug_Tutorial_DebugSetup()
	{
		// The first list of blocks is marked incomplete and then reset; the temp list is marked
		// incomplete and then force-completed.
		string[] qidsToUnlock = {"Fight1_v2", "Fight2_v2", "Fight3_v2", "Meta1_v2", "Meta2_v2", "Meta3_v2", "Meta4_v2", "Backstage4"};

		string[] tempQidList = {"Fight1", "Backstage1", "Backstage1_2"};

		PlayerInfoScript.Instance.SaveData.PlayerData.ClearExperience("TutorialEndMessage");

		TutorialDataManager.TutorialBlock block = null;
		for(int i = 0; i < tempQidList.Length; ++i)
		{
			block = DataManager<TutorialDataManager, TutorialState>.Instance.GetBlock(tempQidList[i]);
			block.Completed = false;

			DataManager<TutorialDataManager, TutorialState>.Instance.ForceCompleteBlock(tempQidList[i]);
		}

		for(int i = 0; i < qidsToUnlock.Length; ++i)
		{
			block = DataManager<TutorialDataManager, TutorialState>.Instance.GetBlock(qidsToUnlock[i]);
			block.Completed = false;

			DataManager<TutorialDataManager, TutorialState>.Instance.ResetBlockCompletion(block);
		}
	}

	/// <summary>
	/// The session counter grows on each call until tutorialRestartProcessed is set, either by a
	/// restart branch or by Update after the first call.
	/// </summary>
	void LaunchTutorialV2()
	{
		if (!tutorialRestartProcessed)
		{
			PlayerInfoScript.Instance.SaveData.PlayerData.SessionCountForTutorial += 1;

			// With FTUE done and asset bundles in use, the post-FTUE download is requested instead
			// of the slide show, then the front end loads.
			if (TutorialController.Instance.IsFTUEComplete())
			{
				if(LORNETIAResourceManager.Instance.IsUsingAssetBundles())
				{
					WPAssetBundleDownloader.Instance.ShouldTriggerAfterFTUEDownload = true;
					WPAssetBundleDownloader.Instance.ShouldTriggerSlideShow = false;
				}
				LoadFrontEndScene();
			}
			else 
			{
				// tutorialskip becomes true with UIManager's Dev_TutorialAutoSkip flag, or when no
				// Fight1_v2 block data exists.
				bool tutorialskip = UIManager.Instance.Dev_TutorialAutoSkip;
				if (!tutorialskip)
				{
					TutorialDataManager.TutorialBlock block = null;
					block = DataManager<TutorialDataManager, TutorialState>.Instance.GetBlock("Fight1_v2");
					if (block == null)
					{
						// no fights data... just skip
						tutorialskip = true;
					}
				}

				// The skip route completes the six v2 blocks locally, sets TutorialEndMessage,
				// then runs StartSkipAllTutorial_V2 through the stored callback.
				if (tutorialskip)
				{
					List<string> dt = new List<string>();
					dt.Add("Fight1_v2");
					dt.Add("Meta1_v2");
					dt.Add("Fight2_v2");
					dt.Add("Meta2_v2");
					dt.Add("Fight3_v2");
					dt.Add("Meta3_v2");
					DataManager<TutorialDataManager, TutorialState>.Instance.DebugCompleteAllBlocks(dt);

					PlayerInfoScript.Instance.SaveData.PlayerData.SetExperience("TutorialEndMessage");
					
					AddDefaultWrestlers_V2(StartSkipAllTutorial_V2);
				}
				else if(TutorialController.Instance.IsBlockComplete("Fight1_v2"))
				{
					// If Fight1_v2 is already done, the FTUE characters are granted and then
					// Start_Meta1 runs; otherwise the same happens with Start_Fight1.
					tutorialRestartProcessed = true;
					AddDefaulCharacter(Start_Meta1);
				}
				else 
				{
					tutorialRestartProcessed = true;
					AddDefaulCharacter(Start_Fight1);
				}
			}
		}

	}

	private static void TutorialEquipConsumable()
	{
		// player the other characters and inventory items for overall consistency
		ConsumableSelectionManager.CleanSelectedConsumables();
		ConsumableSelectionManager.AutoEquipConsumables();
	}	

	/// <summary>
	/// Sets soft and hard currency to 0. When Fight1_v2 is complete, it then grants the first FTUE
	/// quest's guaranteed drop and sets soft currency to 5000. It also sets rank XP, marks the
	/// first FTUE quest done at NORMAL with the value 3, adds the first post-FTUE quest and clears
	/// selected consumables. Called from Start_Fight1 before Fight1 is done, only the zeroing
	/// happens.
	/// </summary>
	public static void InitializePlayerDataWhile_FTUE_V2()
	{
		WPPVEProgressionData voData = PlayerInfoScript.Instance.SaveData.PVEProgressionData;
		WPResourceData resData = PlayerInfoScript.Instance.SaveData.ResourcesData;
		WPPlayerData plData = PlayerInfoScript.Instance.SaveData.PlayerData;

		WPAnalyticsTransaction analyticTransaction = WPAnalyticsTransaction.IGNORE;

		WrestlerData secondCharacterData = DataManager<WrestlerDataManager, WrestlerData>.Instance.GetData(MiscParams.FtueCharacter2, true);
		WrestlerData thirdCharacterData = DataManager<WrestlerDataManager, WrestlerData>.Instance.GetData(MiscParams.FtueCharacter3, true);

		resData.SetCurrencyToInventoryLocal("SoftCurrency", 0, analyticTransaction );
		resData.SetCurrencyToInventoryLocal("HardCurrency", 0, analyticTransaction);

		// C-5312 
		// When players tutorial is already finished
		// vodata and plData lv should be changed.
		if( TutorialController.Instance.IsBlockComplete("Fight1_v2") )
		{
			QuestData ftueQuest = DataManager<QuestDataManager, QuestData>.Instance.GetDataWithDifficulty(MiscParams.FirstFTUEQuest, (int)QuestData.DIFFICULTY.NORMAL );
			resData.AddCurrencyToInventoryLocal(ftueQuest.GuaranteedDrop.GetItemID(),ftueQuest.GuaranteedDrop.Amount, analyticTransaction);
			
			resData.SetCurrencyToInventoryLocal("SoftCurrency", 5000, analyticTransaction);

			plData.SetPlayerRankXP(MiscParams.EndingAmountXP, analyticTransaction);
			voData.LastActiveQuest = MiscParams.FirstFTUEQuest;
			voData.AddQuestToCompList((int)QuestData.DIFFICULTY.NORMAL, voData.LastActiveQuest, 3);
			
			ftueQuest = DataManager<QuestDataManager, QuestData>.Instance.GetDataWithDifficulty(MiscParams.FirstPostFTUEQuest, (int)QuestData.DIFFICULTY.NORMAL );
			voData.AddQuestToCompList((int)QuestData.DIFFICULTY.NORMAL, ftueQuest, -1, -1);

			ConsumableSelectionManager.CleanSelectedConsumables();
		}
	}

	/// <summary>
	/// Adds every reward in the rank's reward data; a missing entry for _level adds nothing.
	/// </summary>
	private static void AddPlayerRankRewards(int _level)
	{
		WPResourceData resData = PlayerInfoScript.Instance.SaveData.ResourcesData;

		PlayerRankRewardsData rankRew = DataManager<PlayerRankRewardsDataManager, PlayerRankRewardsData>.Instance.GetRewardData(_level);
		WPAnalyticsTransaction analyticTransaction = WPAnalyticsTransaction.IGNORE;
		
		if (rankRew != null)
		{
			foreach (RewardEntry rew in rankRew.Rewards)
			{
				resData.AddCurrencyToInventoryLocal(rew.GetItemID(), rew.Amount, analyticTransaction);
			}
		}		
	}

	private MisaFen.MessageCallback mCallback;
	/// <summary>
	/// Stores the callback and fires it at once with success true; no server call happens in
	/// between.
	/// </summary>
	void AddDefaultWrestlers_V2(MisaFen.MessageCallback _callback)
	{
		mCallback = _callback;

		StartTutorialCallback(true, null);
	}

	/// <summary>
	/// Refreshes the downloader message on two consecutive frames, then hides its label. Each step
	/// checks for null because the UI may be destroyed between frames.
	/// </summary>
	static IEnumerator SetGetProgressCallback(WPAssetBundleDownloaderUI assetBundleDownloaderUI)
	{
		if(assetBundleDownloaderUI != null)
		{
			assetBundleDownloaderUI.UpdateMessage();
		}
		
		yield return null;
		
		if(assetBundleDownloaderUI != null)
		{
			assetBundleDownloaderUI.UpdateMessage();
		}

		yield return null;

		if (assetBundleDownloaderUI != null)
		{
			assetBundleDownloaderUI.HideMessageLabel(true);
		}
	}

	/// <summary>
	/// Invokes the stored callback once and clears it. With success false, or with no callback,
	/// nothing happens and mCallback is kept.
	/// </summary>
	private void StartTutorialCallback(bool success, Dictionary<string, object> dict)
	{
		if (success && this.mCallback != null)
		{
			this.mCallback(success, dict);
			this.mCallback = null;
		}
	}

	public void OnClickRetry()
	{
		mConnectionWaitTime = 0f;
		mShowingErrorMessage = false;
		// Deactivating this object runs OnDisable, which unsubscribes from OnUserLoginFail before
		// the game reloads.
		gameObject.SetActive(false);
		InputLock.ForceUnlock();		
		SessionManager.Instance.theSession.ReloadGame();
	}

	private void OnConnectionError()
	{
		//Only show it once
		if(!mShowingErrorMessage)
		{
			// Setting the flag also halts the ready sequence in Update until OnClickRetry clears
			// it.
			mShowingErrorMessage = true;
			string message = LORNETIALocalization.Get("!!WARNING_CONNECTIONERROR");
			string desc = LORNETIALocalization.Get("!!WARNING_CONNECTIONERROR_DESC");
			WPAnalyticsManager.Instance.TrackErrorNotification("no_connection", null, message, desc);
			SimplePopupController.Instance.ShowMessage(message
			                                           , desc
			                                           , OnClickRetry
			                                           , LORNETIALocalization.Get("!!BUTTON_RETRY"), SimplePopupController.PopupPriority.Normal, false,false
			                                           );
			LORNETIADebug.LogCriticalError(message + " - " + desc);
		}
	}

	void LoadFrontEndScene()
	{
		// The scene loads only when BlockOnlyIfPermaBanned returns true; Start_Fight1 and
		// LoadBattleScene use the same gate.
		if (UserSuspensionManager.Instance.BlockOnlyIfPermaBanned())
		{
			WPAnalyticsManager.Instance.SendLeanPlumSegmentDataTrack();
			SceneFlowManager.Instance.LoadFrontEndScene();
		}
	}

	void LoadBattleScene()
	{
		if (UserSuspensionManager.Instance.BlockOnlyIfPermaBanned())
		{
			SceneFlowManager.Instance.LoadBattleScene(false, false);
		}
	}

	public void SetLoadingText(string txt)
	{
		if(LoadingText != null)
		{
			LoadingText.text = txt;
		}
	}

	/// <summary>
	/// Makes sure each of the three FTUE characters is in the owned wrestler list. A new
	/// WrestlerItem(character, 0) is added only when no wrestler with that Form.ID exists. All
	/// three are marked player-owned before the callback fires.
	/// </summary>
	void AddDefaulCharacter(MisaFen.MessageCallback _callback)
	{
		mCallback = _callback;

		WrestlerItem defaultWrestler = null;

		string[] characters = { MiscParams.FtueCharacter1, MiscParams.FtueCharacter2, MiscParams.FtueCharacter3 };
		foreach (string character in characters)
		{
			defaultWrestler = PlayerInfoScript.Instance.SaveData.ResourcesData.Wrestlers.Find(m => { return m.Form.ID == character; });
			if (defaultWrestler == null)
			{
				defaultWrestler = new WrestlerItem(character, 0);
				PlayerInfoScript.Instance.SaveData.ResourcesData.Wrestlers.Add(defaultWrestler);
			}
			defaultWrestler.IsPlayerOwned = true;
		}

		StartTutorialCallback(true, null);
	}

	private void Start_Fight1(bool success, Dictionary<string, object> dict)
	{
		if (UserSuspensionManager.Instance.BlockOnlyIfPermaBanned())
		{
			// stuff to init or reset to default FT's
			WPPVEProgressionData voData 			= PlayerInfoScript.Instance.SaveData.PVEProgressionData;
			WPResourceData resData 				= PlayerInfoScript.Instance.SaveData.ResourcesData;
			
			// FtueCharacter1 is present here because AddDefaulCharacter ran first.
			WrestlerItem w = resData.Wrestlers.Find(m => { return m.Form.ID == MiscParams.FtueCharacter1; });
			resData.SetCurrentWrestler(w, 0);
			
			// set up the pve progression
			string firstQid = MiscParams.FirstFTUEQuest;
			voData.AddQuestToCompList((int)QuestData.DIFFICULTY.NORMAL, firstQid, -1);
			
			// set the opponent info
			SetOpponentWrestlerForTut(firstQid);

			// set up the set wrestler for the battle (the setProfile in the questData)
			QuestData firstQuest			= DataManager<QuestDataManager, QuestData>.Instance.GetDataWithDifficulty(firstQid, (int)QuestData.DIFFICULTY.NORMAL);
			GameStateData gamestate 		= PlayerInfoScript.Instance.StateData;
			gamestate.SetActiveQuest(firstQuest, firstQuest.League);
			
			// C-5388, disable second quest until tutorial finish
			QuestData postFirstQuest			= DataManager<QuestDataManager, QuestData>.Instance.GetDataWithDifficulty(MiscParams.FirstPostFTUEQuest, (int)QuestData.DIFFICULTY.NORMAL);
			// NextQuests is replaced so it holds only the first post-FTUE quest.
			gamestate.NextQuests = new List<QuestData>(); 
			gamestate.NextQuests.Add(postFirstQuest);
			
			// initialize for FTUE premable
			ConnectScreenController.InitializePlayerDataWhile_FTUE_V2();		
			
			// The tutorial block starts only after the quest, opponent and player data are set.
			TutorialController.Instance.StartTutorialBlock("Fight1_v2");
		}
	}
	
	private void Start_Meta1(bool success, Dictionary<string, object> dict)
	{	
		// On this route Fight1_v2 is already complete, so InitializePlayerDataWhile_FTUE_V2 takes
		// its granting branch before the front end loads.
		WPPVEProgressionData voData 			= PlayerInfoScript.Instance.SaveData.PVEProgressionData;
		WPResourceData resData 				= PlayerInfoScript.Instance.SaveData.ResourcesData;
		
		// initialize for FTUE premable
		ConnectScreenController.InitializePlayerDataWhile_FTUE_V2();

		LoadFrontEndScene();
	}
}
