/*
 * Runs a loading panel that cycles through tips, each with an image, a localized title and
 * description, a number and a portrait texture. The object survives scene loads, and on each load
 * it reattaches its canvas to a camera found for one of three UI layers. TriggerSlideShow starts
 * the PlaySlideShow coroutine, which fetches the tip list from TipsDataManager and repeats
 * Populate between show and hide tweens. StopSlideShow ends it through StopAndDestroyPanel, which
 * plays the hide tweens and then runs the caller's callback. IsNowShowing and IsNextSceneReady let
 * other code follow how far the panel has got.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using UnityEngine.UI;

using TMPro;

using MisaFen;


public class SlideShowController : Singleton<SlideShowController>
{
	public Image TipsImage;
	public Image SuperstarTexture;
	public LORNETIATextMeshProUGUI title;
	public LORNETIATextMeshProUGUI description;
	public LORNETIATextMeshProUGUI tipNum;
	public UITweenController showPanelTween;
	public UITweenController showTipTween;
	public UITweenController hidePanelTween;
	public UITweenController hideTipTween;

	[HideInInspector] public bool SlideShowTriggered = false;
	/// <summary>
	/// Seconds each tip stays up before its hide tween starts.
	/// </summary>
	public float SlideShowInterval = 10f;
	/// <summary>
	/// Kept so StopAndDestroyPanel can stop the enumerator that TriggerSlideShow started.
	/// </summary>
	IEnumerator SlideShowCoroutine = null;

	Coroutine mPlayingRout = null;
	/// <summary>
	/// Camera and layer chosen by RemapPanelToCam. They persist between calls, so the fallback
	/// layers are searched only while no camera is held.
	/// </summary>
	Camera targetCam;
	int targetLayer;

	/// <summary>
	/// SSGroupData keys used when a tip has no portrait path of its own.
	/// SetRandomSuperstarTextureFromODL picks one of them at random.
	/// </summary>
	string[] texturePaths = new string[]
	{
		"SS_Jaeger_Horizon_Brave_OG",
		"SS_Jaeger_Saber_Athena_OG",
		"SS_Jaeger_Bracer_Phoenix_OG",
		"SS_Jaeger_Guardian_Bravo_OG"
	};

	/// <summary>
	/// Set true by StopAndDestroyPanel once the hide tweens have started, before they finish. It is
	/// cleared when a new show begins.
	/// </summary>
	public bool IsNextSceneReady = false;
	/// <summary>
	/// True from the start of PlaySlideShow until StopAndDestroyPanel has run its callback.
	/// StopSlideShow uses it to decide whether any hiding is needed.
	/// </summary>
	public bool IsNowShowing = false;

	protected override void Awake()
	{
		// The handler is removed again in OnDestroy. Each scene load then picks a camera again for
		// this persistent object.
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += RemapIconToCam;
		DontDestroyOnLoad(this.gameObject);
		base.Awake();
	}

	void Start()
	{
		// Covers the scene that is already loaded when this object starts.
		RemapPanelToCam();
	}

	public void SetRandomSuperstarTextureFromODL(TipsData tip)
	{
		if (tip != null && tip.SuperstarTexturePath != string.Empty)
		{
			// Any LoadingODLScript object left under the image from an earlier load is destroyed
			// before a new load starts.
			LoadingODLScript tempLoading = SuperstarTexture.gameObject.GetComponentInChildren<LoadingODLScript>();
			if (tempLoading != null)
			{
				GameObject.Destroy(tempLoading.gameObject);
			}	
			LORNETIAResourceManager.Instance.LoadOnDemandLooseTextureToImage(
				tip.SuperstarTexturePath,
				SuperstarTexture, null, null, false, true, null, 0.25f, true);
		}
		else
		{
			// With int bounds, Random.Range excludes the upper bound, so the index is 0 to 3 for
			// the four keys.
			int randomPathNum = UnityEngine.Random.Range(0, texturePaths.Length);
			SetSuperstarTextureFromODL(randomPathNum);
		}
	}

	/// <summary>
	/// n must be a valid index into texturePaths. If no SSGroupData entry exists for that key, or
	/// its PortraitTextureBig is empty, no load is requested.
	/// </summary>
	public void SetSuperstarTextureFromODL(int n)
	{
		string picPath = string.Empty;
		if (DataManagerCore<SSGroupDataManager, SSGroupData>.Instance.GetData(texturePaths[n], true) != null)
		{
			picPath = DataManagerCore<SSGroupDataManager, SSGroupData>.Instance.GetData(texturePaths[n], true).PortraitTextureBig;
		}
		if (!string.IsNullOrEmpty(picPath))
		{
			LoadingODLScript tempLoading = SuperstarTexture.gameObject.GetComponentInChildren<LoadingODLScript>();
			if (tempLoading != null)
			{
				GameObject.Destroy(tempLoading.gameObject);
			}	
			LORNETIAResourceManager.Instance.LoadOnDemandLooseTextureToImage(
				picPath,	
				SuperstarTexture, null, null, false, true, null, 0.25f, true);
		}
	}

	public void RemapIconToCam(UnityEngine.SceneManagement.Scene scenename, LoadSceneMode SceneMode)
	{
		RemapPanelToCam();
	}

	/// <summary>
	/// Tries the layers in the order "UI ServerLoadingCam", "UI Particle", "UI" and points the
	/// canvas at the camera it finds. A camera on the first layer always replaces the held one. The
	/// other two layers are tried only while targetCam is null, which in Unity also holds once the
	/// held camera was destroyed with its scene.
	/// </summary>
	public void RemapPanelToCam()
	{
		Canvas cv = GetComponent<Canvas>();
		int layer;

		layer = LayerMask.NameToLayer("UI ServerLoadingCam");
		Camera layerCam = LORNETIAUtils.FindCameraForLayer(layer);
		if (layerCam != null)
		{
			targetCam = layerCam;
			targetLayer = layer;
		}

		if (targetCam == null)
		{
			layer = LayerMask.NameToLayer("UI Particle");
			layerCam = LORNETIAUtils.FindCameraForLayer(layer);
			if (layerCam != null)
			{
				targetCam = layerCam;
				targetLayer = layer;
			}
		}

		if (targetCam == null)
		{
			layer = LayerMask.NameToLayer("UI");
			layerCam = LORNETIAUtils.FindCameraForLayer(layer);
			if (layerCam != null)
			{
				targetCam = layerCam;
				targetLayer = layer;
			}
		}

		// If no camera was found at all, worldCamera is set to null.
		cv.worldCamera = targetCam;
		// The layer applied is the one of the camera that was kept, or the last one looked up if
		// no camera was found.
		this.gameObject.ChangeLayer(targetCam != null ? targetLayer : layer);
	}

	public void Show()
	{
		showPanelTween.Play();
	}

	/// <summary>
	/// Each call builds a new enumerator and overwrites the stored reference, which is the one
	/// StopAndDestroyPanel stops.
	/// </summary>
	public void TriggerSlideShow(TipsType tipType = TipsType.Common)
	{
		SlideShowCoroutine = PlaySlideShow(tipType);
		StartCoroutine(SlideShowCoroutine);
	}

	List<TipsData> mCurrentTipList = new List<TipsData>();
	int mCurrentTipIdx = 0;
	bool mStop = false;

	/// <summary>
	/// mCurrentTipIdx is not reset here, so a new show resumes after the last tip shown. It is
	/// wrapped to 0 only when the fresh list is shorter.
	/// </summary>
	IEnumerator PlaySlideShow(TipsType tipType = TipsType.Common)
	{
		IsNowShowing = true;
		IsNextSceneReady = false;
		mStop = false;
		showPanelTween.Play();
		GetTips(tipType);

		// With no tips the coroutine ends here with the panel shown and IsNowShowing left true.
		// Only StopSlideShow hides it then.
		if (mCurrentTipList.Count == 0)
		{
			yield break;
		}

		if (mCurrentTipIdx >= mCurrentTipList.Count)
		{
			mCurrentTipIdx = 0;
		}

		// mStop is read only here, between tips. StopAndDestroyPanel ends the loop sooner by
		// stopping the coroutine.
		while (!mStop)
		{
			Populate(mCurrentTipList[mCurrentTipIdx]);
			showTipTween.Play();

			yield return new WaitForSeconds(SlideShowInterval);

			hideTipTween.Play();
			mCurrentTipIdx++;

			// Wraps the index: with 3 tips, index 2 advances to 3 and is reset to 0.
			if (mCurrentTipIdx == mCurrentTipList.Count)
			{
				mCurrentTipIdx = 0;
			}

			// The next tip is populated only after the hide tween has finished, so new content is
			// swapped in once the old tip is hidden.
			while (hideTipTween.AnyTweenPlaying())
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// If no show is running, the callback runs at once. Otherwise it runs after the hide tweens
	/// finish.
	/// </summary>
	public void StopSlideShow(System.Action doneCallback = null)
	{
		mStop = true;

		if (!IsNowShowing)
		{
			if (doneCallback != null)
			{
				doneCallback.Invoke();
			}
			return;
		}

		StartCoroutine(StopAndDestroyPanel(doneCallback));
	}

	public IEnumerator StopAndDestroyPanel(System.Action doneCallback = null)
	{
		if (SlideShowCoroutine != null)
		{
			StopCoroutine(SlideShowCoroutine);
		}
		SlideShowCoroutine = null;

		// Waits for a running show tween so the hide tween does not start on top of it.
		while (showPanelTween.AnyTweenPlaying())
		{
			yield return null;
		}

		// Skipped if a hide is already in progress, so a second stop does not restart the tweens.
		if (!hidePanelTween.AnyTweenPlaying())
		{
			hidePanelTween.Play();
			hideTipTween.Play();
		}

		// Set before the hide tween ends, so code waiting on it can go ahead while the panel is
		// still hiding.
		IsNextSceneReady = true;

		while (hidePanelTween.AnyTweenPlaying())
		{
			yield return null;
		}

		// The callback runs while IsNowShowing is still true; the flag turns false only after it
		// returns.
		if (doneCallback != null)
		{
			doneCallback.Invoke();
		}

		IsNowShowing = false;
	}

	public void GetTips(TipsType tipType = TipsType.Common)
	{
		mCurrentTipList = DataManagerCore<TipsDataManager, TipsData>.Instance.GetTipsList(tipType);
	}

	/// <summary>
	/// Passed to the loader by Populate, which forces the download progress bar hidden while the
	/// tip image loads. This callback lifts that again.
	/// </summary>
	void LoadTipTextureCallback(string textureName, Texture loadedTexture, object loadStreamedTextureCallbackParam)
	{
		if (WPAssetBundleDownloaderUI.HasInstance)
		{
			WPAssetBundleDownloaderUI.Instance.ForceHideProgressBar = false;
		}
	}

	void Populate(TipsData tip)
	{
		if (TipsImage != null)
		{
			// The image is disabled before its new texture is requested.
			TipsImage.enabled = false;
			if (WPAssetBundleDownloaderUI.HasInstance)
			{
				WPAssetBundleDownloaderUI.Instance.ForceHideProgressBar = true;
			}

			LoadingODLScript tempLoading = TipsImage.gameObject.GetComponentInChildren<LoadingODLScript>();
			if (tempLoading != null)
			{
				GameObject.Destroy(tempLoading.gameObject);
			}

			// The tip's TipImage name is looked up under UI/Tips/: for example "Tip01" becomes
			// "UI/Tips/Tip01".
			LORNETIAResourceManager.Instance.LoadOnDemandLooseTextureToImage(
				"UI/Tips/" + tip.TipImage,
				TipsImage,
				null, LoadTipTextureCallback, false, true, null, 0.25f, false);
		}

		SetRandomSuperstarTextureFromODL(tip);

		// Title and Description hold localization keys, which are turned into text through
		// LORNETIALocalization.Get.
		if (title != null) { title.text = LORNETIALocalization.Get(tip.Title); }
		if (description != null) { description.text = LORNETIALocalization.Get(tip.Description); }
		if (tipNum != null) { tipNum.text = tip.TipNum.ToString(); }
	}
	
	/// <summary>
	/// Removes the sceneLoaded handler added in Awake, so the static event no longer refers to this
	/// destroyed object.
	/// </summary>
	void OnDestroy()
	{
		UnityEngine.SceneManagement.SceneManager.sceneLoaded -= RemapIconToCam;
	}
}
