/*
 * Forms the base class for UI screens driven by UIManager. Create instantiates a screen prefab,
 * attaches its canvas to a UI camera and runs Setup unless the screen starts deactivated. During
 * its life the manager calls PushRoutine and PostPush to show it, OnFocus/OnLostFocus and
 * OnShowByOtherScreen/OnHideByOtherScreen as other screens cover it, and PopRoutine when it
 * leaves. CloseScreen plays the outro tween and then Close asks the bottom menu or UIManager to
 * pop it. The tween helpers choose between the intro/focus and outro/lost-focus tweens based on
 * the visibility of hideFocusRoot, and ScreenInfo carries keyed push parameters and tween timings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using MisaFen;


public abstract class UIScreen : MonoBehaviour
{
	[Serializable]
	public enum UIHudSetting
	{
		DefaultHUD = 0,     ///< Expand the HUD element while this screen is up
		CollapsedHUD = 1,   ///< Collapse the HUD element while this screen is up
		HiddenHUD = 2,      ///< Hide the HUD element while this screen is up
		NoHUD = 3,          ///< Don't display a HUD element during this screen - will usually not tween TO this setting, it will just disappear.
		IsHUD = 4,		    ///< This screen is the HUD element and always stays up.
		NoEffect = 5,       ///< This screen shouldn't be tweened to any particular setting
		
	};
	
	[Serializable]
	public enum UISortingGroup
	{
		DefaultGroup		= 0,
		AlwaysTopGroup		= 1,
		PriorityGroup		= 2,
		HudGroup			= 3,
		
	};
	
	/// <summary>
	/// When true, SetFocusRootState reads hideFocusRootArray.Length without a null check, so the
	/// array must be assigned.
	/// </summary>
	public bool hideOnFocusLost = false;
	public GameObject hideFocusRoot = null;
	public GameObject[] hideFocusRootArray = null;
	public bool OverlayPopup = false;
	public bool overlapTransition;
	
	/// <summary>
	/// Set true by Create (when not deactivated) or by RunSetup; a screen created deactivated stays
	/// false until RunSetup is called.
	/// </summary>
	[HideInInspector]
	public bool HasBeenSetup = false;
	// For items in the scene hierarchy that have already been added to prefab collections, they don't need to be deactivated to start.
	[HideInInspector]
	public bool deactivateOnAwake = false;
	public bool PreventTweens = false;
	public bool KeepUnderlyingScreen = false;
	
	public UITweenController IntroTween;
	public UITweenController OutroTween;
	public UITweenController FocusTween;
	public UITweenController LostFocusTween;
	public ScreenInfo InfoParam;
	
	/// <summary>
	/// Set together by SetOverlayPop: previousState saves PreventTweens so RestoreTweenState can
	/// put it back on the next focus or show.
	/// </summary>
	protected bool flagFromOverlay;
	protected bool previousState;
	/// <summary>
	/// closeScreenActive blocks repeat CloseScreen calls while the outro runs; screenClosed blocks
	/// them after Close until the next PushRoutine.
	/// </summary>
	protected bool closeScreenActive;
	protected bool screenClosed;

	public void SetOverlayPop()
	{
		flagFromOverlay = true;
		previousState = PreventTweens;
		PreventTweens = true;
	}
	
	protected void RestoreTweenState()
	{
		flagFromOverlay = false;
		PreventTweens = previousState;
		previousState = false;
	}

	[HideInInspector]
	public string m_PrefabShortName;
	
	[Header("UI Screen Generic")]
	public bool destroyOnPop = true;
	public bool TweenAutomatically = true;
	[SerializeField]
	private bool NoTitleBarTrigger = false;
	/// <summary>
	/// Becomes true only through the title-bar callback and is never cleared here.
	/// </summary>
	public bool usesTitleBar { get; private set; }
	
	// The setup method for a UIScreen object and its descendants takes the place of the
	// normal Awake() function, but the implementation is left to the screen.
	// It is guaranteed to be called before the Push() methods.
	public abstract void Setup();

	protected virtual void Awake()
	{
		if (deactivateOnAwake)
		{
			gameObject.SetActive(false);
		}
	}
	
	public static UIScreen Create(UIScreen screenPrefab, bool deactivate = false)
	{
		// The flag is written on the source prefab before Instantiate so the clone carries it into
		// its own Awake and deactivates itself there.
		screenPrefab.deactivateOnAwake = deactivate;
		GameObject gameObject = UnityEngine.Object.Instantiate(screenPrefab.gameObject);
		MisaFen.LORNETIAResourceManager.ApplyFastUIShaderToChildren(gameObject);
		UIScreen newScreen = gameObject.GetComponent<UIScreen>();

		var screenCanvas = newScreen.gameObject.GetComponent<Canvas>();
		if (screenCanvas != null)
		{
			UIScreen.AttachCamera(screenCanvas);
		}
		
		if (deactivate == false)
		{
			newScreen.Setup();
			newScreen.HasBeenSetup = true;
		}
		else
		{
			newScreen.HasBeenSetup = false;
		}
		
		return newScreen;
	}
	
	/// <summary>
	/// The front-end UI camera is tried first, then an object named "PopupCamera", and the canvas
	/// is moved to the chosen camera's layer. The result is false only for a non-null canvas when
	/// neither camera source exists; a null canvas returns true.
	/// </summary>
	public static bool AttachCamera(Canvas sceenCanvas)
	{
		if (sceenCanvas != null)
		{
			if (Singleton<FrontEndCameraController>.Instance != null)
			{
				sceenCanvas.worldCamera = Singleton<FrontEndCameraController>.Instance.FrontEndUICam;
				if (sceenCanvas.worldCamera && sceenCanvas.gameObject.layer != sceenCanvas.worldCamera.gameObject.layer)
				{
					sceenCanvas.gameObject.ChangeLayer(sceenCanvas.worldCamera.gameObject.layer);
				}
				return true;
			}
			
			GameObject popupCamObj = GameObject.Find("PopupCamera");
			if (popupCamObj != null)
			{
				var camera = popupCamObj.GetComponent<Camera>();
				if (camera != null)
				{
					sceenCanvas.worldCamera = camera;
					if (sceenCanvas.worldCamera && sceenCanvas.gameObject.layer != sceenCanvas.worldCamera.gameObject.layer)
					{
						sceenCanvas.gameObject.ChangeLayer(sceenCanvas.worldCamera.gameObject.layer);
					}
					return true;
				}
			}
			return false;
		}
		return true;
	}
	
	public static void RunSetup(UIScreen screen)
	{
		screen.Setup();
		screen.HasBeenSetup = true;
	}


	//push
	public virtual IEnumerator PushRoutine(ScreenInfo info)
	{
		screenClosed = false;
		InfoParam = info;

		yield return null;
	}

	//pop
	public virtual IEnumerator PopRoutine()
	{
		// The screen that will be on top after this pop gets its tweens suppressed unless it is
		// itself an overlay popup; its next OnFocus or OnShowByOtherScreen restores them.
		if (KeepUnderlyingScreen)
		{
			UIScreen screenUnderlying = Singleton<UIManager>.Instance.PendingTopScreen();
			if (screenUnderlying != null && screenUnderlying.OverlayPopup == false)
			{
				screenUnderlying.SetOverlayPop();
			}
		}
		yield return null;
	}
	
	//push callback
	public virtual void PostPush()
	{
		if (TweenAutomatically && IntroTween != null)
		{
			ActivateIntroFocusTween(PostTween);
		}

		// NoTitleBarTrigger stops the title bar here and in OnShowByOtherScreen, but OnFocus shows
		// it regardless.
		if (!NoTitleBarTrigger && Singleton<TopMenuTitleBarController>.HasInstance)
		{
			Singleton<TopMenuTitleBarController>.Instance.ShowTitleBar(m_PrefabShortName, OnTitleBarShown);
		}
	}

	public void OnTitleBarShown()
	{
		usesTitleBar = true;
	}
	
	// Intended to be overridden for a Screen that doesn't want the PostPush call to open it immediately
	public virtual void PostTween()
	{
		// Records when the intro finished, pairing with PushStartTime set by TweenOutStart.
		if (InfoParam != null)
			InfoParam.TweenInFinished();
	}
	
	public virtual void OnMenuChange(EventDelegate.Callback completionCallback)
	{
		// Always just use a tween for changing menus
		ActivateOutroLostTween(completionCallback, true);
	}
	

	public virtual void CloseScreen()
	{
		// A second call during the outro, or after Close, does nothing.
		if (closeScreenActive || screenClosed)
		{
			return;
		}
		closeScreenActive = true;

		UIScreen screenUnderlying = Singleton<UIManager>.Instance.PendingTopScreen();
		if (screenUnderlying != null)
		{
			// Returning to the menu stack root clears the background; returning to no screen
			// resets the top icon to the main menu.
			if(screenUnderlying is MainMenuStackRoot)
			{
				Singleton<GlobalBGScreenFadeController>.Instance.SetODLBackground(string.Empty);
			}
		}
		else
		{
			if (Singleton<TopMenuController>.HasInstance)
			{
				Singleton<TopMenuController>.Instance.UpdateTopIconSprite(MenuType.Main);
			}
		}
		
		if (Singleton<TopMenuTitleBarController>.HasInstance)
		{
			Singleton<TopMenuTitleBarController>.Instance.HideTitleBar();
		}

		// Close runs as the outro's completion callback, and a popup content screen beneath is
		// given its focus tween at the same time.
		if (TweenAutomatically && OutroTween != null)
		{
			ActivateOutroLostTween(Close);

			if ( MisaFen.Singleton<UIManager>.Instance.UnderTopScreen() is PopupContentScreen)
			{
				var popupContentScreen = (MisaFen.Singleton<UIManager>.Instance.UnderTopScreen() as PopupContentScreen);
				popupContentScreen.PlayOnFocusTween();
			}
		}
		else
		{
			Close();
		}
	}
	
	public virtual void Back()
	{
		if (Singleton<UIManager>.HasInstance)
		{
			// Back presses are ignored while the manager is busy or has queued operations, so a
			// close cannot interleave with a pending push or pop.
			if (Singleton<UIManager>.Instance.isScreenBusy || Singleton<UIManager>.Instance.QueueCount > 0 )
			{
				return;
			}
		}
		CloseScreen();
	}
	
	protected void Close()
	{
		// With a bottom menu present, the pop goes through it instead of the direct queue pop.
		if (Singleton<BottomMenuController>.HasInstance)
		{
			Singleton<BottomMenuController>.Instance.HandleBackButtonTransition();
			Singleton<BottomMenuController>.Instance.HandleBackButtonStack();
		}
		else
		{
			Singleton<UIManager>.Instance.QueuePop(false);
		}
		
		closeScreenActive = false;
		screenClosed = true;
	}
	
	public virtual void Home()
	{
		Singleton<TopMenuController>.Instance.OnClickHome();
	}
	
	public virtual void OnFocus()
	{
		// Run focus tween
		if (!PreventTweens)
		{
			ActivateIntroFocusTween(OnFocusCallback, true);
		}
		else if (flagFromOverlay)
		{
			RestoreTweenState();
		}

		if (Singleton<TopMenuTitleBarController>.HasInstance)
		{
			Singleton<TopMenuTitleBarController>.Instance.ShowTitleBar(m_PrefabShortName, OnTitleBarShown);
		}
	}
	
	public virtual void OnScreenUpdateDone()
	{ }

	public virtual void FocusTweens()
	{
		if (!PreventTweens)
		{
			ActivateIntroFocusTween(OnFocusCallback, true);
		}
	}
	
	/// <summary>
	/// The focus roots are re-shown before PostTween, which runs only when an intro tween exists.
	/// </summary>
	protected void OnFocusCallback()
	{
		SetFocusRootState(true);
		if (IntroTween != null)
		{
			// Too complicated to know what exactly should happen here - keep it simple...
			PostTween();
		}
	}

	protected void SetFocusRootState(bool _tf)
	{
		if (hideOnFocusLost)
		{
			if (hideFocusRoot != null)
			{
				hideFocusRoot.SetActive(_tf);
			}
		}

		if (hideOnFocusLost)
		{
			int count = hideFocusRootArray.Length;
			for (int i = 0; i < count; ++i)
			{
				if (hideFocusRootArray[i] != null)
				{
					hideFocusRootArray[i].SetActive(_tf);
				}
			}
		}
	}

	//lost focus
	public virtual void OnLostFocus()
	{
		// With PreventTweens set, losing focus leaves the focus roots visible.
		if (!PreventTweens)
		{
			OnLostFocusCallback();
		}
	}
	
	protected void OnLostFocusCallback()
	{
		SetFocusRootState(false);
	}
	
	//pop callback
	public virtual void OnShowByOtherScreen()
	{
		SetFocusRootState(true);

		if (!NoTitleBarTrigger && Singleton<TopMenuTitleBarController>.HasInstance)
		{
			Singleton<TopMenuTitleBarController>.Instance.ShowTitleBar(m_PrefabShortName, OnTitleBarShown);
		}
		
		if (!PreventTweens)
		{
			// The focus tween plays only when not heading home and not returning from an overlay,
			// and then only when none of the cases below apply: the main menu root with a
			// different screen beneath, a popup content screen beneath, or this screen being a
			// popup content screen.
			if ( Singleton<TopMenuController>.HasInstance && !Singleton<TopMenuController>.Instance.isHeadingHome && !flagFromOverlay)
			{
				UIScreen screenUnderlying = Singleton<UIManager>.Instance.GetScreenToPush();

				// The underlying screen is read only when this is the main menu root, so it must
				// be non-null in that case.
				if (m_PrefabShortName == "frontEnd_main_menu_root" && screenUnderlying.m_PrefabShortName != "frontEnd_main_menu_root")
				{ }
				else if (screenUnderlying as PopupContentScreen)
				{
				}
				else if(this as PopupContentScreen)
				{

				}
				else
				{
					ActivateIntroFocusTween(null, true);
				}
				
			}
		}
		else
		{
			if (flagFromOverlay)
			{
				RestoreTweenState();
			}
		}
	}
	
	public virtual void OnHideByOtherScreen()
	{
		SetFocusRootState(false);
	}
	
	public virtual void ManagedUpdate()
	{
		// This function gets called once per frame
		// Use it as a chance to update UI elements, flush queue, etc.
	}
	
	public virtual void SetupFromCallback(ScreenInfo info)
	{
		// NOTE: If the element has a previous state and gets reset/received the screenstate as a callback, do this here
	}

	public virtual bool CustomClose()
	{
		return false;
	}

	public virtual string GetAnalyticsProdID()
	{
		return string.Empty;
	}

	public virtual string GetTitle()
	{
		return UIPrefabs.GetTitle(m_PrefabShortName);
	}

	/// <summary>
	/// Every array entry must be non-null here, because each one is read directly.
	/// </summary>
	public bool IsShowing()
	{
		if (hideFocusRoot != null && hideFocusRoot.activeInHierarchy == false)
			return false;

		if (hideFocusRootArray != null)
		{
			foreach (var root in hideFocusRootArray)
			{
				if (root.activeInHierarchy == false)
					return false;
			}
		}
		
		return true;
	}
	//delegate or EventDelegate.Callback
	public void ActivateIntroFocusTween(EventDelegate.Callback callback = null, bool useFocusTween = false)
	{
		bool runTween = true;
		
		// A tween already playing suppresses a new one. Otherwise the tween runs when there is no
		// focus root, when the root is inactive, or when its CanvasGroup alpha is below 1. For
		// example, alpha 0.5 tweens, while alpha 1 or a missing CanvasGroup on an active root
		// skips straight to the callback.
		if (AnyIntroFocusTweensPlaying())
		{
			runTween = false;
		}
		else if (hideFocusRoot == null)
		{
			runTween = true;
		}
		else if (hideFocusRoot != null && !hideFocusRoot.activeInHierarchy)
		{
			runTween = true;
		}
		else if (hideFocusRoot != null && hideFocusRoot.gameObject.GetComponent<CanvasGroup>() != null && hideFocusRoot.gameObject.GetComponent<CanvasGroup>().alpha < 1.0f)
		{
			runTween = true;
		}
		else
		{
			runTween = false;
		}
		
		if (runTween)
		{
			// The focus tween is used only when it is both requested and assigned; otherwise the
			// intro tween is used.
			if (useFocusTween && FocusTween != null)
			{
				if (callback != null)
				{
					FocusTween.PlayWithCallback(callback);
				}
				else
				{
					FocusTween.Play();
				}
			}
			else if (IntroTween != null)
			{
				if (callback != null)
				{
					IntroTween.PlayWithCallback(callback);
				}
				else
				{
					IntroTween.Play();
				}
			}
			else
			{
				// No tweens, but we still need to call the callback...
				if (callback != null)
				{
					if (hideFocusRoot != null)
					{
						hideFocusRoot.gameObject.SetActive(true);
					}
					callback();
				}
			}
		}
		else
		{
			// No tweens, but we still need to call the callback...
			if (callback != null)
			{
				if (hideFocusRoot != null)
				{
					hideFocusRoot.gameObject.SetActive(true);
				}
				callback();
			}
		}
	}
	
	//delegate or EventDelegate.Callback
	public void ActivateOutroLostTween(EventDelegate.Callback callback, bool useLostFocusTween = false)
	{
		bool runTween = true;
		
		// This mirrors the intro check with the visibility reversed: an inactive root skips the
		// tween, and an active root tweens only when its CanvasGroup alpha is above 0. For
		// example, alpha 0 or no CanvasGroup hides the root at once and calls back.
		if (AnyOutroLostFocusTweensPlaying())
		{
			runTween = false;
		}
		else if (hideFocusRoot == null)
		{
			runTween = true;
		}
		else if (hideFocusRoot != null && !hideFocusRoot.activeInHierarchy)
		{
			runTween = false;
		}
		else if (hideFocusRoot != null && hideFocusRoot.gameObject.GetComponent<CanvasGroup>() != null && hideFocusRoot.gameObject.GetComponent<CanvasGroup>().alpha > 0.0f)
		{
			runTween = true;
		}
		else
		{
			runTween = false;
		}
		
		if (runTween)
		{
			if (useLostFocusTween && LostFocusTween != null)
			{
				if (callback != null)
				{
					LostFocusTween.PlayWithCallback(callback);
				}
				else
				{
					LostFocusTween.Play();
				}
			}
			else if (OutroTween != null)
			{
				if (callback != null)
				{
					OutroTween.PlayWithCallback(callback);
				}
				else
				{
					OutroTween.Play();
				}
			}
			else
			{
				// No tweens, but we still need to call the callback...
				if (callback != null)
				{
					if (hideFocusRoot != null)
					{
						hideFocusRoot.gameObject.SetActive(false);
					}
					callback();
				}
			}
		}
		else
		{
			// No tweens, but we still need to call the callback...
			if (callback != null)
			{
				if (hideFocusRoot != null)
				{
					hideFocusRoot.gameObject.SetActive(false);
				}
				callback();
			}
		}
	}
	
	public bool AnyIntroFocusTweensPlaying()
	{
		// Both helpers report a tween as playing when either of its pair has any tween running;
		// unassigned controllers count as idle.
		if (IntroTween != null && IntroTween.AnyTweenPlaying())
		{
			return true;
		}
		
		if (FocusTween != null && FocusTween.AnyTweenPlaying())
		{
			return true;
		}
		
		return false;
	}
	
	public bool AnyOutroLostFocusTweensPlaying()
	{
		if (OutroTween != null && OutroTween.AnyTweenPlaying())
		{
			return true;
		}
		
		if (LostFocusTween != null && LostFocusTween.AnyTweenPlaying())
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Acts as a string-keyed bag of push parameters, plus realtime stamps for tween start and end.
	/// </summary>
	public class ScreenInfo
	{
		private Dictionary<string, object> dict;
		
		public float PushStartTime;
		public float PushEndTime;
		
		public ScreenInfo()
		{
			dict = new Dictionary<string, object>();
		}
		
		public ScreenInfo(int capacity)
		{
			dict = new Dictionary<string, object>(capacity);
		}

		public ScreenInfo(Dictionary<string, object> d)
		{
			// Copies the entries into a new dictionary, so later changes to the caller's
			// dictionary do not show up here.
			dict = new Dictionary<string, object>(d);
		}

		public void TweenInFinished()
		{
			PushEndTime = Time.realtimeSinceStartup;
		}

		public void TweenOutStart()
		{
			PushStartTime = Time.realtimeSinceStartup;
		}

		// Add key-value pair
		public void Add(string key, object obj)
		{
			// Add throws on a duplicate key and Replace on a missing one; Set picks whichever
			// applies, so it never throws for either reason.
			if (!dict.ContainsKey(key))
			{
				dict.Add(key, obj);
			}
			else
			{
				throw new System.Exception("ScreenInfo already contains an entry with the key: " + key);
			}
		}

		public void Add<T>(string key, T obj)
		{
			Add(key, (object)obj);
		}

		public void Replace(string key, object obj)
		{
			if (dict.ContainsKey(key))
			{
				dict[key] = obj;
			}
			else
			{
				throw new System.Exception("ScreenInfo does not contain an entry with the key: " + key);
			}
		}

		public void Set(string key, object obj)
		{
			if ( dict.ContainsKey(key) )
			{
				Replace(key, obj);
			}
			else
			{
				Add(key, obj);
			}
		}

		public bool KeyExists(string key)
		{
			return dict.ContainsKey(key);
		}
	
		public T TryGet<T>(string key, T defaultValue = default(T))
		{
			// A missing key gives defaultValue. A present value is cast to T directly, so a boxed
			// int read as long throws InvalidCastException.
			return dict.ContainsKey(key) ? Get<T>(key, false) : defaultValue;
		}
		
		public T Get<T>(string key)
		{
			return Get<T>(key, true);
		}
		
		private T Get<T>(string key, bool assert)
		{
			if (dict.ContainsKey(key))
			{
				return (T) dict [key];
			}
			else
			{
				// Get<T>(key) passes assert true and throws on a missing key, while TryGet never
				// reaches this branch.
				if (assert == true)
				{
					throw new System.Exception("ScreenInfo does not contain an entry for key: " + key);
				}
				
				return default(T);
			}
		}

		public void PrintContent()
		{
			foreach(var kvp in dict)
			{
				var o = kvp.Value;
				if(o is string)
				{
				}
				else if(o is IEnumerable)
				{
					var e = o as IEnumerable;
					foreach(var val in e) 
					{ 
					}
				}
			}
		}
	}
}
