using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using MisaFen;

/// <summary>
/// The screen stack. Screens are pushed and popped through a queue, one change at a time, each
/// running its push or pop routine before the next starts. Index 0 of the stack is the top screen.
/// Screens are made from the prefabs that UIPrefabs names; the feature gates come from MiscParams.
/// </summary>
public class UIManager : Singleton<UIManager>
{
	/// <summary>
	/// The list of screen prefabs: each row names a screen's short name, its prefab path and title.
	/// </summary>
	public const string PREFAB_LIST = "UIPrefabs.json";

	// Development switch: the tutorial steps skip themselves.
	public bool Dev_TutorialAutoSkip;

	public bool InitDone { get; private set; }

	// A push or pop is running.
	public bool isScreenBusy { get; private set; }

	// Called with the screen being popped, after its pop routine and while it is still on the stack.
	public event Action<UIScreen> onScreenPopped;
	// Called with the new top screen after each push or pop.
	public event Action<UIScreen> onScreenPostUpdate;

	List<UIScreen> mScreens = new List<UIScreen>();
	Queue<Func<IEnumerator>> mQueue = new Queue<Func<IEnumerator>>();
	UIScreen mScreenInTransition;

	protected override void Awake()
	{
		base.Awake();
		UIPrefabs.Initialize(PrefabLists());
		UIPrefabs.UpdatePathsByGates();
		InitDone = true;
	}

	// The screen lists: UIPrefabs.json, then those in the UIPrefabs folder beside it.
	static string[] PrefabLists()
	{
		List<string> lists = new List<string> { PREFAB_LIST };
		string folder = Path.Combine(Application.streamingAssetsPath, "UIPrefabs");
		if (Directory.Exists(folder))
		{
			lists.AddRange(Directory.GetFiles(folder, "*.json").OrderBy(f => f, StringComparer.Ordinal).Select(f => "UIPrefabs/" + Path.GetFileName(f)));
		}
		return lists.ToArray();
	}

	public bool FactionWars_r14_Active { get { return IsGateActive("FactionWars_r14"); } }
	public bool Chat_V2 { get { return IsGateActive("Chat_V2"); } }
	public bool InterstitialAds_Active { get { return IsGateActive("InterstitialAds"); } }
	public bool GateHealthOn { get { return IsGateActive("Health"); } }
	public bool FindEngagementCurrencies { get { return IsGateActive("FindEngagementCurrencies"); } }
	public bool R1_FirstPlayable { get { return IsGateActive("R1_FirstPlayable"); } }

	public bool UseAuthForExternalIP()
	{
		return IsGateActive("UseAuthForExternalIP");
	}

	/// <summary>
	/// A gate is active when the ActiveGates list of MiscParams names it.
	/// </summary>
	public bool IsGateActive(string gate)
	{
		return Array.IndexOf(MiscParams.ActiveGates, gate) >= 0;
	}

	public List<UIScreen> ScreenList
	{
		get
		{
			return mScreens;
		}
	}

	public int ScreenCount
	{
		get
		{
			return mScreens.Count;
		}
	}

	public int QueueCount
	{
		get
		{
			return mQueue.Count;
		}
	}

	public UIScreen TopScreen()
	{
		return mScreens.Count > 0 ? mScreens[0] : null;
	}

	/// <summary>
	/// The screen under the top one, which is on top once the top screen is popped.
	/// </summary>
	public UIScreen UnderTopScreen()
	{
		return mScreens.Count > 1 ? mScreens[1] : null;
	}

	public UIScreen PendingTopScreen()
	{
		return UnderTopScreen();
	}

	/// <summary>
	/// The screen now being pushed or popped.
	/// </summary>
	public UIScreen GetScreenToPush()
	{
		return mScreenInTransition;
	}

	/// <summary>
	/// The screen right under the one made from the named prefab; null when none.
	/// </summary>
	public UIScreen UnderTargetScreen(string prefabShortName)
	{
		int index = mScreens.FindIndex(s => s.m_PrefabShortName == prefabShortName);
		return index >= 0 && index + 1 < mScreens.Count ? mScreens[index + 1] : null;
	}

	public UIScreen GetNonOverlayPopupTopScreen()
	{
		return mScreens.Find(s => !s.OverlayPopup);
	}

	public UIScreen GetScreen(int index)
	{
		return index >= 0 && index < mScreens.Count ? mScreens[index] : null;
	}

	/// <summary>
	/// The topmost screen of type T on the stack; null when there is none.
	/// </summary>
	public T TryGetScreen<T>() where T : UIScreen
	{
		foreach (UIScreen screen in mScreens)
		{
			T found = screen as T;
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// As TryGetScreen, but a missing screen is logged.
	/// </summary>
	public T GetScreen<T>() where T : UIScreen
	{
		T found = TryGetScreen<T>();
		if (found == null)
		{
			Debug.LogWarning("UIManager: no " + typeof(T).Name + " on the screen stack");
		}
		return found;
	}

	public void QueuePush(string prefabShortName, UIScreen.ScreenInfo info)
	{
		mQueue.Enqueue(() => PushScreen(prefabShortName, info));
	}

	/// <summary>
	/// With showUnderlying false the screen that comes on top is not told that it shows again.
	/// </summary>
	public void QueuePop(bool showUnderlying = true)
	{
		mQueue.Enqueue(() => PopScreen(showUnderlying));
	}

	/// <summary>
	/// Pops until a screen of the type is on top; nothing is popped when none is on the stack.
	/// </summary>
	public void QueuePopToScreen(Type screenType)
	{
		mQueue.Enqueue(() => PopToScreen(screenType));
	}

	public void QueuePopToScreen<T>() where T : UIScreen
	{
		QueuePopToScreen(typeof(T));
	}

	public void ForceClearQueue()
	{
		mQueue.Clear();
	}

	public void DisplayCurrentScreen(bool show)
	{
		UIScreen top = TopScreen();
		if (top != null)
		{
			top.gameObject.SetActive(show);
		}
	}

	void Update()
	{
		// Screens of a scene that was unloaded are gone from the stack.
		mScreens.RemoveAll(s => s == null);
		if (!isScreenBusy && mQueue.Count > 0)
		{
			StartCoroutine(RunChange(mQueue.Dequeue()));
		}
		for (int i = mScreens.Count - 1; i >= 0; i--)
		{
			mScreens[i].ManagedUpdate();
		}
	}

	IEnumerator RunChange(Func<IEnumerator> change)
	{
		isScreenBusy = true;
		yield return StartCoroutine(change());
		mScreenInTransition = null;
		isScreenBusy = false;
		if (onScreenPostUpdate != null)
		{
			onScreenPostUpdate(TopScreen());
		}
		foreach (UIScreen screen in mScreens.ToArray())
		{
			screen.OnScreenUpdateDone();
		}
		// The back key closes the top screen while one stands over the bottom screen.
		if (mScreens.Count > 1)
		{
			Singleton<BackButtonManager>.Instance.AddBackCall(OnBackButton);
		}
		else
		{
			// Made here when missing, so the back key at the bottom screen asks to quit.
			Singleton<BackButtonManager>.Instance.RemoveBackCall(OnBackButton);
		}
	}

	void OnBackButton()
	{
		if (TopScreen() != null)
		{
			TopScreen().Back();
		}
	}

	protected override void OnDestroy()
	{
		if (Singleton<BackButtonManager>.HasInstance)
		{
			Singleton<BackButtonManager>.Instance.RemoveBackCall(OnBackButton);
		}
		base.OnDestroy();
	}

	IEnumerator PushScreen(string prefabShortName, UIScreen.ScreenInfo info)
	{
		GameObject prefab = string.IsNullOrEmpty(prefabShortName) ? null : UIPrefabs.GetPrefab(prefabShortName);
		UIScreen screenPrefab = prefab != null ? prefab.GetComponent<UIScreen>() : null;
		if (screenPrefab == null)
		{
			Debug.LogError("UIManager: no screen prefab named '" + prefabShortName + "'");
			yield break;
		}
		UIScreen screen = UIScreen.Create(screenPrefab);
		screen.m_PrefabShortName = prefabShortName;
		screen.name = prefabShortName;
		mScreenInTransition = screen;

		// A popup or overlay leaves the screen under it in view.
		UIScreen under = TopScreen();
		if (under != null && !screen.OverlayPopup && !(screen is PopupContentScreen))
		{
			under.OnHideByOtherScreen();
		}
		mScreens.Insert(0, screen);
		if (info != null)
		{
			info.PushStartTime = Time.realtimeSinceStartup;
		}
		yield return StartCoroutine(screen.PushRoutine(info));
		screen.PostPush();
	}

	IEnumerator PopScreen(bool showUnderlying)
	{
		UIScreen screen = TopScreen();
		if (screen == null)
		{
			yield break;
		}
		mScreenInTransition = screen;
		yield return StartCoroutine(screen.PopRoutine());
		if (onScreenPopped != null)
		{
			onScreenPopped(screen);
		}
		mScreens.Remove(screen);
		if (screen.destroyOnPop)
		{
			Destroy(screen.gameObject);
		}
		else
		{
			screen.gameObject.SetActive(false);
		}
		UIScreen top = TopScreen();
		if (top != null && showUnderlying)
		{
			top.OnShowByOtherScreen();
			top.OnFocus();
		}
	}

	IEnumerator PopToScreen(Type screenType)
	{
		if (!mScreens.Exists(s => screenType.IsInstanceOfType(s)))
		{
			yield break;
		}
		while (TopScreen() != null && !screenType.IsInstanceOfType(TopScreen()))
		{
			yield return StartCoroutine(PopScreen(true));
		}
	}
}
