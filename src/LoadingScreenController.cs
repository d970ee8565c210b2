/*
 * Runs the loading screen that sits between scenes. Start begins LoadLevelCo, which shows tips and
 * then runs DisplayLoadingScreen. That coroutine starts bundle preloads, counted through
 * AddToLoadList and PreloadDoneCallback, and additively loads the scene SceneFlowManager reports
 * as current. For FrontEnd or Battle it waits until SetLock releases and every preload has
 * reported back. The screen then stops its slide show and destroys itself and its camera: right
 * away for FrontEnd, and for Battle once HideWaitIndicator brings the static wait count back to
 * zero.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using TMPro;
using UnityEngine.SceneManagement;

public class LoadingScreenController : Singleton<LoadingScreenController>
{
    ////////////////////////////////////////////////////////
    ////////////////////////////////////////////////////////
    // variables
    ////////////////////////////////////////////////////////
	public Camera LoadingCamera;
	
	[SerializeField]
	private LORNETIATextMeshProUGUI mBuildVersion;
	private bool mInitializedVersionInfo;
	
	/// <summary>
	/// Keys of every bundle requested during this load; AddToLoadList uses the list to skip
	/// duplicates.
	/// </summary>
	List<string> shouldLoadList = new List<string>();
	/// <summary>
	/// Names reported back by PreloadDoneCallback; GetUndone checks them against shouldLoadList.
	/// </summary>
	List<string> doneLoadList = new List<string>();
    public bool LoadNextSceneManually = false;
    public bool LoadBattleDirectly = false;
	/// <summary>
	/// Set through SetLock, for example by GotoFrontEnd, to hold DisplayLoadingScreen before it
	/// finishes a FrontEnd or Battle load.
	/// </summary>
	private bool mIsLocked = false;
	float startTime;
	public UITweenController HideLoadingScreenTween;
	
	public bool ReadyToMoveForward;
	/// <summary>
	/// Static, so the count outlives each loading screen instance. It is raised once per Battle
	/// load and lowered only by HideWaitIndicator.
	/// </summary>
	static int waitShowCount = 0;

	/// <summary>
	/// Preloading counts as done when doneLoadingCount catches up with shouldLoadCount; both counts
	/// only ever increase.
	/// </summary>
	int shouldLoadCount = 0;
	int doneLoadingCount = 0;

	#region debug
	float debugClickCount = 0;
	#endregion

    ////////////////////////////////////////////////////////
    ////////////////////////////////////////////////////////
    // unity
    ////////////////////////////////////////////////////////
    ////////////////////////////////////////////////////////
    
    ///////////////////////////////////////
    // Use this for initialization
    void Start(){
		Singleton<ICWaitIndicator>.Instance.ShowNative();

		StartCoroutine( LoadLevelCo() );
		
		if (Singleton<BusyIcon3DController>.HasInstance == false) {
			string gameLogoPath = "DORTEDEX_LogoPanel";
			GameObject logoObj = LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadResource(gameLogoPath) as GameObject;
			Instantiate(logoObj);
		}
	}
	
	///////////////////////////////////////
	// load new scene in coroutine
	public IEnumerator LoadLevelCo(){		
		startTime = Time.realtimeSinceStartup;

		StartSlideShow(TipsType.Common);

        yield return null;

        StartCoroutine(DisplayLoadingScreen());
    }
	
	public void SetLock( bool aLock ){
		mIsLocked = aLock;
	}
	
	/// <summary>
	/// Starts unloading unused assets, then loads the current target scene by name through
	/// LoadLevel, not the additive call DisplayLoadingScreen uses. Update triggers this through
	/// LoadNextSceneManually.
	/// </summary>
	public void LoadLevelForLowEnd()
    {
		LORNETIASingleton<LORNETIAMemoryManager>.Instance.UnloadUnusedAssetsAsync();
        MisaFen.SceneFlowManager.Scene nextScene = MisaFen.LORNETIASingleton<MisaFen.SceneFlowManager>.Instance.GetCurrentScene();
        LORNETIASingleton<LORNETIASceneManager>.Instance.LoadLevel(MisaFen.LORNETIASingleton<MisaFen.SceneFlowManager>.Instance.GetNameFromScene(nextScene));
    }

    public void LoadBattleSceneDirectly()
    {
		MisaFen.LORNETIASingleton<MisaFen.LORNETIAMemoryManager>.Instance.UnloadUnusedAssetsAsync( null );
		MisaFen.LORNETIASingleton<MisaFen.SceneFlowManager>.Instance.LoadBattleScene();
    }

    ////////////////////////////////////////////////////////
    ////////////////////////////////////////////////////////
    private IEnumerator DisplayLoadingScreen()
    {
        //This is so that we do not leave the hide wait indicator before level is loaded
		while (waitShowCount > 0)
		{
			// Each call lowers the static count by one, so the loop ends after exactly
			// waitShowCount calls. A count of 2 takes two calls and hides the indicator on the
			// second.
			HideWaitIndicator();
		}
        yield return new WaitForSeconds(0.5f);
		
        // The current scene is the one being loaded; the previous scene decides whether an
        // interstitial ad is shown.
        MisaFen.SceneFlowManager.Scene nextScene = MisaFen.LORNETIASingleton<MisaFen.SceneFlowManager>.Instance.GetCurrentScene();
		MisaFen.SceneFlowManager.Scene previousScene = MisaFen.LORNETIASingleton<MisaFen.SceneFlowManager>.Instance.GetPreviousScene();
		LORNETIASingleton<LORNETIAResourceManager>.Instance.ForceStopAllResourceCoroutine(true);
		
		// This must run before the wait loops below, because it sets the shouldLoadCount they
		// compare against.
		PreloadAssetBundles();
		
		// An interstitial is shown only when going from Battle to FrontEnd with ads active and the
		// interstitial placement reported active.
		if(Singleton<UIManager>.Instance.InterstitialAds_Active == true && previousScene == MisaFen.SceneFlowManager.Scene.Battle 
		   && nextScene == MisaFen.SceneFlowManager.Scene.FrontEnd 
		   && DetachedSingleton<GameSegmentationManager>.Instance.IsAdvertPlacementActive(WPAdsPlacementType.Interstitial))
		    LORNETIASingleton<WPAdsManager>.Instance.ShowInterstitial (WPAdsPlacementType.Interstitial);
		
		// The scene is added on top of the loading scene, so this object and its coroutine keep
		// running while the scene loads.
		AsyncOperation Async = LORNETIASingleton<LORNETIASceneManager>.Instance.LoadLevelAdditiveAsync(MisaFen.LORNETIASingleton<MisaFen.SceneFlowManager>.Instance.GetNameFromScene(nextScene));
        while (Async.isDone == false)
        {
            yield return null;
        }

		if( MisaFen.KFFLODManager.IsLowEndDevice() == false )
		{
			if( nextScene == MisaFen.SceneFlowManager.Scene.FrontEnd && IsFTUEComplete() == false){
				QuestData currentActiveQuest = PlayerInfoScript.Instance.StateData.CurrentActiveQuest;
				const string FTUE_QUEST_PREFIX = "Q_FTUE_";
				const string BACKSTAGE_PREFIX = "Backstage";

				string tutorialToStartName = null;
				if( PlayerInfoScript.Instance.StateData.currentTutorialBlock != null && PlayerInfoScript.Instance.StateData.currentTutorialBlock.ID.StartsWith(BACKSTAGE_PREFIX) ){
					tutorialToStartName = PlayerInfoScript.Instance.StateData.currentTutorialBlock.ID;
				}else if( currentActiveQuest != null && currentActiveQuest.ID.StartsWith(FTUE_QUEST_PREFIX) ){
					// The number after the quest prefix picks the next backstage block: quest ID
					// Q_FTUE_3 parses to 3 and gives Backstage4. A suffix that is not numeric
					// makes int.Parse throw.
					int currentQuestIndex = int.Parse(currentActiveQuest.ID.Substring(FTUE_QUEST_PREFIX.Length));
					int tutorialIndex =  currentQuestIndex;
					tutorialToStartName = BACKSTAGE_PREFIX + (tutorialIndex + 1);
				}
			}
		}
		
		// For any other target scene this block is skipped, so there is no lock wait, no preload
		// wait and no self-destruction.
		if( nextScene == MisaFen.SceneFlowManager.Scene.Battle || nextScene == MisaFen.SceneFlowManager.Scene.FrontEnd ){
			while( mIsLocked == true )	{
				yield return null;
			}
			// If we are not done loading our assets, lets wait here...
			while (doneLoadingCount < shouldLoadCount)
			{
				yield return null;
			}

			// For Battle the count becomes at least 1 here. Only the HideWaitIndicator call that
			// brings it back to zero hides the indicator and tears the screen down.
			if( nextScene == MisaFen.SceneFlowManager.Scene.Battle ){
				//showWaitIndicator
				waitShowCount++;
				Singleton<ICWaitIndicator>.Instance.Show();
			}
			
			ReadyToMoveForward = true;
			
			if( nextScene == MisaFen.SceneFlowManager.Scene.FrontEnd ){
				// The parameterless overload passes DestroySelf, so for FrontEnd the screen
				// removes itself once the slide show stops.
				StopSlideShow();
			}
			
			if( Singleton<LoadingAnimPanelController>.HasInstance == true )	{
				Singleton<LoadingAnimPanelController>.Instance.DestroyAnimPanel();
			}
		}
		
		//Log performance results of load
		float elapsed = Time.realtimeSinceStartup - startTime;
		// The time runs from LoadLevelCo, so it includes the 0.5 second delay and every wait
		// above.
		WPAnalyticsManager.Instance.TrackLoadingEnds(elapsed, "LoadingScreen_" + nextScene);
    }
	
	/// <summary>
	/// Calls made at zero do nothing. When the count reaches zero, this hides the indicator and
	/// calls the parameterless StopSlideShow, which passes on DestroySelf.
	/// </summary>
	public static void HideWaitIndicator()
	{
		if( waitShowCount > 0 )
		{
			--waitShowCount;
			if( waitShowCount <= 0 )
			{
				waitShowCount = 0;
				Singleton<ICWaitIndicator>.Instance.Hide();
				Singleton<LoadingScreenController>.Instance.StopSlideShow();
			}
		}
	}
	
	/// <summary>
	/// Collects one WrestlerItem for each non-null loadout across all waves of the active quest, so
	/// an active quest is required.
	/// </summary>
	private List<WrestlerItem> GetAllOpponentWrestlerItem(){
		List<WrestlerItem> AllOpponentWrestlerItemList = new List<WrestlerItem>();

		QuestData questData = MisaFen.Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest;

		foreach( WaveData _waveData in questData.Waves ){
			foreach( QuestLoadoutData _opponentData in _waveData.Loadouts ){
				if(_opponentData!=null){
					AllOpponentWrestlerItemList.Add( new WrestlerItem(_opponentData) );
				}
			}
		}

		return AllOpponentWrestlerItemList;
	}
	
	private void PreloadAssetBundles(){
		// Nothing is preloaded unless LoadSSFromODB is true, which leaves both counts at zero so
		// the waits pass at once.
		if (MisaFen.LORNETIASingleton<MisaFen.LORNETIAResourceManager>.Instance.LoadSSFromODB () == false)
			return;

		MisaFen.SceneFlowManager.Scene currentScene = MisaFen.LORNETIASingleton<MisaFen.SceneFlowManager>.Instance.GetCurrentScene( );
		if( currentScene == MisaFen.SceneFlowManager.Scene.Battle ){
			List<WrestlerItem[]> wrestlerItemLists = new List<WrestlerItem[]>();
			wrestlerItemLists.Add(MisaFen.Singleton<PlayerInfoScript>.Instance.StateData.PlayerWrestlers);
			wrestlerItemLists.Add(GetAllOpponentWrestlerItem().ToArray());

			List<WeaponData> weaponToLoadList = new List<WeaponData>();

			// Index 0 is the player's team and index 1 the opponents, matching the two Add calls
			// above.
			for( int wrestlerListIndex = 0; wrestlerListIndex < 2; wrestlerListIndex++ ){
				foreach( WrestlerItem _wItem in wrestlerItemLists[wrestlerListIndex] ){
					if( _wItem == null ){
						continue;
					}

					if( AddToLoadList(_wItem.EquipedSkinVisual.ID) ){
						//For new single spine
						_wItem.EquipedSkinVisual.LoadCharacterAssetBundleAsync( PreloadDoneCallback, _wItem.EquipedSkinVisual.ID, string.Empty, LoadTestCharType.Spine );
					}

					// A Zombie form gets one all-in-one package. Every other form adds its
					// equipped weapon instead, collected once per WeaponData so a shared weapon is
					// loaded once.
					if( _wItem.Form.SSGroup.CharacterType == CharacterType.Zombie ){
						if( AddToLoadList(_wItem.EquipedSkinVisual.ID+"_AllInOne") ){
							_wItem.EquipedSkinVisual.LoadODBAssetBundleAsync( MisaFen.ODBPackageType.ALLINONE, PreloadDoneCallback, _wItem.EquipedSkinVisual.ID+"_AllInOne" );
						}
					}else{
						WeaponItem weaponItem = _wItem.GetEquippedWeapon( true );
						if( !weaponToLoadList.Contains(weaponItem.Weapon) ){
							weaponToLoadList.Add(weaponItem.Weapon);
						}
					}
				}
			}

			foreach( WeaponData weaponToLoadData in weaponToLoadList ){
				// Each weapon needs two bundles, its package and its model package, and each is
				// counted under its own key.
				if( AddToLoadList(weaponToLoadData.ID+"_WeaponPackage_"+weaponToLoadData.WeaponPackageName) ){
					weaponToLoadData.LoadWeaponAssetBundleAsync( MisaFen.ODBPackageType.WEAPON, PreloadDoneCallback, weaponToLoadData.ID+"_"+weaponToLoadData.WeaponPackageName );
				}
				if( AddToLoadList(weaponToLoadData.ID+"_WeaponModelPackage_"+weaponToLoadData.WeaponModelPackageName) ){
					weaponToLoadData.LoadWeaponAssetBundleAsync( MisaFen.ODBPackageType.WEAPON_MODEL, PreloadDoneCallback, weaponToLoadData.ID+"_"+weaponToLoadData.WeaponModelPackageName );
				}
			}

			if( AddToLoadList(MisaFen.Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest.ID+"_BattleBG") ){
				MisaFen.Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest.LoadBattleBGAssetBundleAsync( PreloadDoneCallback, MisaFen.Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest.ID+"_BattleBG" );
			}
		}else if( currentScene == MisaFen.SceneFlowManager.Scene.FrontEnd ){
			// the reason why (0) is because frontend launches itself with the first quest in the first league.
			// therefore, if the end user does not allow for FTUE to complete, then it will break down
			// but the existing FTUE is broken and if it is repaired, this has to go in. 
			LeagueData furthestLeagueData = Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.FindFurthestLeague(0);
			// Only the first map template of the furthest league is preloaded, and only when its
			// bundle is not already loaded.
			MapNodeTemplateData theMapTemplateData = Singleton<LeagueManager>.Instance.GetLeagueMapTemplateData( furthestLeagueData.ID, 0 );
			if(theMapTemplateData.mapAssetBundle == null && AddToLoadList(theMapTemplateData.ID) )
				theMapTemplateData.LoadMapAssetBundleAsync( PreloadDoneCallback, theMapTemplateData.ID );
		}
	}
	
	/// <summary>
	/// Returns true only the first time a key is seen. Adding "A" twice counts 1 and returns true,
	/// then false, so each load starts at most once.
	/// </summary>
	private bool AddToLoadList( string _name )
	{
		if( !shouldLoadList.Contains(_name) )
		{
			shouldLoadList.Add(_name);
			shouldLoadCount++;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Counts every completion, whatever name it carries. Only the count, not the list, decides
	/// IsPreloadDone and the waits.
	/// </summary>
	public void PreloadDoneCallback( AssetBundle bundle, object param )
	{
		//Generally we do not care about the bundle... but we use the param to send in the string name of the bundle to check... 
		string bundleName = param as string;
		doneLoadList.Add(bundleName);
		doneLoadingCount++;
	}
	
	/// <summary>
	/// Lists each requested key with no matching completion name, each on its own line; the result
	/// is empty when every key has reported.
	/// </summary>
	private string GetUndone()
	{
		string bundleToStr = string.Empty;
		foreach( string bundleName in shouldLoadList )
		{
			string foundAsset = doneLoadList.Find(delegate(string m ) { return m == bundleName; }	);
			
			if( foundAsset == null ){
				bundleToStr += "\n" + bundleName;
			}
		}
		return bundleToStr;
	}
	
	public bool IsPreloadDone()
	{
		return shouldLoadCount == doneLoadingCount;
	}
	
	private void StopSlideShow()
	{
		StopSlideShow( DestroySelf );
	}

	/// <summary>
	/// Teardown after the slide show: reports the scene as fully loaded, hides the native indicator
	/// shown in Start, and destroys both the loading camera and this object.
	/// </summary>
	private void DestroySelf()
	{
		
		WPAnalyticsManager.Instance.OnSceneFullyLoaded();
		
		Singleton<ICWaitIndicator>.Instance.HideNative();
		Destroy(LoadingCamera.gameObject);
		Destroy(this.gameObject);
	}

	///////////////////////////////////////
	// Update is called once per frame
	void Update ()
	{
		// Get the version info at the first frame possible to guarantee version has been initialized first. 
		if( mInitializedVersionInfo == false ){
			// Retried every frame until SessionManager is ready. Only then is the flag set and the
			// build-version text cleared.
			SetupVersionInfo();
		}
		
        // Each flag fires once and is reset right after the load it triggers.
        if (LoadNextSceneManually == true)
        {
            LoadLevelForLowEnd();
            LoadNextSceneManually = false;
        }

        if (LoadBattleDirectly == true)
        {
            LoadBattleSceneDirectly();
            LoadBattleDirectly = false;
        }
	}
	
	IEnumerator StepLoadYieldingCo( float _clickCount, string _startStr ){
		yield return null;
	}
	///////////////////////////////////////
	// 
	private void SetupVersionInfo(){
		string manifestVersionName = LORNETIAAndroidPlugin.GetManifestVersionName();
		string manifestVersionCode = LORNETIAAndroidPlugin.GetManifestVersionCode( ).ToString();
		
		if( !Singleton<SessionManager>.Instance.IsReady() ) {
			return;
		}
		
		mInitializedVersionInfo = true;
		if( mBuildVersion != null ){
			mBuildVersion.text = string.Empty;
		}
	}
	
	/// <summary>
	/// True as soon as any non-empty block ID in MiscParams.FtueLastBlocks names a completed
	/// tutorial block. False when none does or the list is empty.
	/// </summary>
	public bool IsFTUEComplete(){
		TutorialDataManager.TutorialBlock lastTutorialBlock = null;
		for( int i = 0; i < MiscParams.FtueLastBlocks.Length; i++ ){
			if( !string.IsNullOrEmpty(MiscParams.FtueLastBlocks[i]) ){
				lastTutorialBlock = MisaFen.DataManagerCore<TutorialDataManager, TutorialState>.Instance.GetBlock(MiscParams.FtueLastBlocks[i]);
				if( lastTutorialBlock != null && lastTutorialBlock.Completed == true ){
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Reuses an existing SlideShowController, or instantiates the slide-show prefab first. It then
	/// shows tips of the given type and turns the busy icon on.
	/// </summary>
	public void StartSlideShow( TipsType tipType )
	{
		string resourP = "UI/All/UI_All_Slide_Show";

		if( Singleton<SlideShowController>.HasInstance == false ){
			GameObject obj = LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadResource(resourP) as GameObject;
			Instantiate(obj);
		}

		Singleton<SlideShowController>.Instance.TriggerSlideShow( tipType );

		if( Singleton<BusyIcon3DController>.HasInstance )
		{
			Singleton<BusyIcon3DController>.Instance.EnableBusyIcon( true );
		}
	}
	
	/// <summary>
	/// The callback is handed to the slide show, or run at once when there is none. The busy icon
	/// is switched off in both cases.
	/// </summary>
	public void StopSlideShow( Action callback = null )
	{
		if( Singleton<SlideShowController>.HasInstance ){
			Singleton<SlideShowController>.Instance.StopSlideShow( callback );
		}else if( callback != null ){
			callback();
		}

		if( Singleton<BusyIcon3DController>.HasInstance )
		{
			Singleton<BusyIcon3DController>.Instance.EnableBusyIcon( false );
		}
	}

	public void PrintLoadingScreenState(){
	}
}
