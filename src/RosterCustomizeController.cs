/*
 * Shows the player's current wrestler on the roster screen. On a low-end device with
 * enable_low_res_sprites set, it shows a 2D portrait. Otherwise it spawns a 3D model into slot 0
 * through FrontEndWrestlerController. If that controller has not finished loading models, a
 * coroutine polls every 0.05 seconds and spawns once it is ready. Each call to
 * LoadWrestlerModelAndStats first stops any pending wait. A coroutine here also sends an alliance
 * heal request for a given wrestler.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using BestHTTP.JSON;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using JsonFx.Json;
using System.Xml;
using TFTournaments;
using BoostList = System.Collections.Generic.List<BoostData>;
using BoostApplication = System.Collections.Generic.List<FactionItem>;
using BoostMatrix = System.Collections.Generic.Dictionary<BoostEnum, BestHTTP.JSON.Json>;
using TMPro;
using MisaFen;


public class RosterCustomizeController : MisaFen.Singleton<RosterCustomizeController> {
	public GameObject IncreaseXPButtonObject;
	public GameObject MaxXPButtonObject;

    public GameObject EvoButtonObject;
    public GameObject EvoButtonLockedObject;
    public GameObject EvoButtonReadyObject;
    public UITweenController EvoButtonReadyTween;

    public LORNETIATextMeshProUGUI WrestlerName;
	
	public Image Roster_2d_Character_Texture;
	public Image Roster_2d_Background_Texture;
	
	
	/// <summary>
	/// The 2D portrait path is taken only when this is set and the device is low-end.
	/// </summary>
	public bool enable_low_res_sprites = false;
	
	/// <summary>
	/// Wrestler waiting for model loading. It is set at the start of WrestlerToLoadWait and cleared
	/// after its spawn starts.
	/// </summary>
	WrestlerItem mWrestlerToLoading;
	Coroutine mWrestlerToLoadCoRoutine;

    public void UpdateWrestlerAfterEvo()
    {
    }

	void Update() {
		if (!MisaFen.Singleton<SessionManager>.Instance.IsReady()) {
			return;
		}
	}
	
	public void RefreshWrestlerTile (WrestlerItem _w)
	{
	}

	public void RefreshWrestlerList() {
	}
	
	public void OnClickSortButton(bool _tf) {
	}

    public void PopulateStatsTabPane() {
	}
	
	/// <summary>
	/// Builds the heal request from the session, the wrestler's ids, the current server Unix time
	/// and its recovery time. The wait for message 4003 and the PubNub resubscribe are set up
	/// before Execute sends it.
	/// </summary>
	IEnumerator RequestAllianceHelp(WrestlerItem wrestler) {
		
		TFServerOp mOp = Multiplayer.Multiplayer.SendHealRequest(
			MisaFen.Singleton<SessionManager>.Instance.theSession,
			wrestler.UniqueId,
			wrestler.Form.ID,
			UnityExtensions.UnixTimestamp(TFUtils.ServerTimeUtc),
			wrestler.GetTimeOfRecovery(),
			null);
		
		MisaFen.Singleton<ICMultiplayer>.Instance.BlockTillMessage(4003, null, mOp);
		PubNubManager.Instance.ForceResubscribe();
		
		mOp.Execute ();
		yield return null;
	}
	
	/// <summary>
	/// Destroys any spawned environment object, then shows the background and portrait images. The
	/// old sprite is nulled before the big portrait loads, so the previous wrestler's image is not
	/// left up during the load.
	/// </summary>
	public void SpawnWrestler2dSprite(WrestlerItem wrestler)
	{
		if (MisaFen.Singleton<FrontEndWrestlerController>.Instance.EnvironmentSpawn != null) {
			
			Object.DestroyObject (MisaFen.Singleton<FrontEndWrestlerController>.Instance.EnvironmentSpawn);
			MisaFen.Singleton<FrontEndWrestlerController>.Instance.EnvironmentSpawn = null;
		}

		if (Roster_2d_Background_Texture != null) {
			Roster_2d_Background_Texture.gameObject.SetActive (true);
		}
		
		if (Roster_2d_Character_Texture != null) {
			Roster_2d_Character_Texture.gameObject.SetActive (true);
			if (Roster_2d_Character_Texture.sprite != null) {
				Roster_2d_Character_Texture.sprite = null;
			}
			LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage (
				wrestler.PortraitTextureBig,
				Roster_2d_Character_Texture,
				null,
				null,
				false,
				true,
				null,
				0.25f,
				loadOnSmallerScale: true);
		}
	}
	
	public void LoadWrestlerModelAndStats()
	{
		// Stops a wait from an earlier call, so an older wrestler cannot be spawned after this
		// newer request.
		if(mWrestlerToLoadCoRoutine != null)
			StopCoroutine(mWrestlerToLoadCoRoutine);
		
		WrestlerItem currentWrestler = MisaFen.Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrentWrestler();
		
		if (KFFLODManager.IsLowEndDevice() && enable_low_res_sprites) {
			SpawnWrestler2dSprite (currentWrestler);
			return;
		}
		//slot 0 is always current wrestler
		if (MisaFen.Singleton<FrontEndWrestlerController>.Instance.ModelLoadingDone) {
			// The slot entry is written before the spawn coroutine starts, so slot 0 already names
			// the wrestler being spawned.
			MisaFen.Singleton<PlayerInfoScript>.Instance.StateData.PlayerWrestlers[0] = currentWrestler;
			StartCoroutine(MisaFen.Singleton<FrontEndWrestlerController>.Instance.SpawnWrestlerModel(currentWrestler, 0, false, false, false));
		}
		else {
			mWrestlerToLoadCoRoutine = StartCoroutine(WrestlerToLoadWait(currentWrestler, 0));
		}
	}
	
	/// <summary>
	/// After spawning, it clears both fields, so a later call's null check on the handle skips
	/// StopCoroutine.
	/// </summary>
	IEnumerator WrestlerToLoadWait(WrestlerItem _witem, int _slot) {
		
		mWrestlerToLoading = _witem;
		
		while (!MisaFen.Singleton<FrontEndWrestlerController>.Instance.ModelLoadingDone) {
			yield return new WaitForSeconds(0.05f);
		}
		
		MisaFen.Singleton<PlayerInfoScript>.Instance.StateData.PlayerWrestlers[_slot] = mWrestlerToLoading;
		StartCoroutine(MisaFen.Singleton<FrontEndWrestlerController>.Instance.SpawnWrestlerModel (mWrestlerToLoading, _slot, false, false, false));
		mWrestlerToLoading = null;
		mWrestlerToLoadCoRoutine = null;
		
	}
	
}
