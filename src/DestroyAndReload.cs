/*
 * Tears down the running game in place and restarts it from "AssetLoaderScene". Start locks input
 * and unloads loading data, the session and asset bundles, turning asset bundle mode off while
 * remembering it. It then destroys active root objects except a keep list of SDK and manager
 * objects, resets networking state and collects garbage before scheduling Reload. Reload, or
 * Update when ProceedReload is set, restores the remembered mode and loads the scene.
 */
using System;
using UnityEngine;
using MisaFen;

public class DestroyAndReload : MonoBehaviour
{
	public float		reloadDelaySecs		= 0;
	public bool			DebugStopReload		= false;
	public bool 		ProceedReload		= false;
	
	/// <summary>
	/// Asset bundle mode from before teardown; it is restored before the scene loads.
	/// </summary>
	private bool		mIsRunningAssetBundle = false;
	
	void Start () 
	{
		InputLock.Lock();

		if (LoadingManager.Instance != null)
		{
			LoadingManager.Instance.UnloadAll();
		}
		
		// reset session if exists
		SessionManager s = SessionManager.Instance;
		if (s != null)
		{
			s.Destroy();
		}

		DetachedSingleton<GameSegmentationManager>.Instance.ResetIsReady();

		
		LORNETIAAssetBundleManager.Instance.UnloadAllAssetBundles();
		
		mIsRunningAssetBundle = LORNETIAResourceManager.Instance.IsUsingAssetBundles();
		LORNETIAResourceManager.Instance.SetUsingAssetBundles(false, true);
	
		// FindObjectsOfTypeAll also returns assets and inactive objects; the activeInHierarchy
		// check below leaves those alone.
		object[] objs = Resources.FindObjectsOfTypeAll(typeof(GameObject));
		GameObject lornetiaSceneCameraGO = Camera.current == null ? null : Camera.current.gameObject;
		foreach (object obj in objs)
		{
			GameObject go = obj as GameObject;
			if (go == null)
			{
				continue;
			}
			if (go == gameObject) // self
			{
				continue;
			}

			if (go == lornetiaSceneCameraGO)
			{
				continue;
			}
			// Only roots and direct children of a LORNETIASingletonParent are considered;
			// destroying a root also destroys its children.
			if (go.transform.parent != null &&
			    !go.transform.parent.name.Contains("LORNETIASingletonParent"))
			{
				continue;
			}

			if (go.name == "LeanplumUnityHelper" || 
			 	go.name == "MobileAppTracker" || 
			    go.name == "Chartboost" || go.name == "UpsightManager" ||
			    go.name == "prime[31]" || go.name == "UnityFacebookSDKPlugin" ||
			    go.name == "Main Camera" || go.name == "SceneCamera" || go.name == "SceneLight" ||
			    go.name.Contains ("LORNETIAResourceManager") ||
			    go.name.Contains ("LORNETIASceneManager") ||
			    go.name.Contains ("KFFWWWManager") ||
			    go.name.Contains ("LORNETIACoroutineManager") ||
			    go.name.Contains ("LORNETIAMemoryManager") ||
				go.name.Contains ("LORNETIASingletonParent") ||
				go.name.Contains ("LORNETIASegmentationManager") ||
				go.name.Contains ("LORNETIALeanplumVariableCache") ||
				(go.transform.parent != null && go.transform.parent.name == "prime[31]"))
			{
				continue;
			}
			
			if(go.activeInHierarchy)
			{
				Destroy (go);
			}
		}

		LORNETIAHttpHealthMonitor.Reset();


		ICMultiplayer.Reset();
		System.GC.Collect();
		
		// A negative delay is clamped to 0.
		Invoke("Reload", Mathf.Max(reloadDelaySecs, 0));
	}
	
	private void Reload()
	{
		InputLock.ForceUnlock();
		PlayerPrefs.SetString("SP.ExperimentService.UserId", null);
		LORNETIAResourceManager.Instance.SetUsingAssetBundles(mIsRunningAssetBundle, true);
		LORNETIASceneManager.Instance.LoadLevel("AssetLoaderScene");
	}

	void Update()
	{
		if(ProceedReload)
		{
			// Cleared first so the scene load happens once. Unlike Reload, this path does not
			// unlock input.
			ProceedReload = false;

			LORNETIAResourceManager.Instance.SetUsingAssetBundles(mIsRunningAssetBundle, true);
			LORNETIASceneManager.Instance.LoadLevel("AssetLoaderScene");
		}
	}

}
