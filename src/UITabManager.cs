/*
 * Manages a set of tabs described by TabConfig entries and switches between them in one of two
 * modes: creating a UITabScreen from a prefab under tabScreenParent, or invoking each tab's show
 * and hide UnityEvents. Every selection change runs through the private onTab setter. In prefab
 * mode it plays the outgoing screen's outro and creates the new screen, either at once or after
 * the outro. In event mode it hands off to switchTabButtons, which plays button tweens and tracks
 * lastKnownSelectedTabIndex. An optional data provider is subscribed to the open, close and change
 * events and supplies screen info. Tab buttons can be spawned by a coroutine after Start, and
 * stack counts set before a button exists are stored and applied when it spawns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Battle.Hud;
using MisaFen;
using UnityEngine;
using UnityEngine.Events;

public class UITabManager : MonoBehaviour
{
	/// <summary>
	/// Index last selected through switchTabButtons, where -1 means none; a repeat of the same
	/// index either does nothing or, with allowNoTabOn, deselects.
	/// </summary>
	private int lastKnownSelectedTabIndex = -1;
	/// <summary>
	/// Per-tab settings; which fields matter depends on the switching method and on whether buttons
	/// are generated.
	/// </summary>
	[Serializable]
	public class TabConfig
	{
		[HeaderAttribute("Initial State")]
		public bool isOn;

		[HeaderAttribute("Skip State")]
		public bool isPreventSpawn;

		[HeaderAttribute("Static Tab Properties")]
		public UITweenController setActiveTween;

		/// <summary>
		/// Played when a tab without a generated button is deselected or reset.
		/// </summary>
		public UITweenController resetTween;

		public string tabInstanceName;

		[HeaderAttribute("Dynamic Tab Properties")]
		public string tabLocString;

		[HideInInspector]
		public GenericTabButtonScript genericTabButtonScript;

		[HeaderAttribute("Load Tab Screen Properties")]
		public string tabScreenPrefabName;

		[HeaderAttribute("Persistent Event Properties")]
		public UnityEvent showEvent;
		public UnityEvent hideEvent;

		[HeaderAttribute("Active State")]
		public bool isEnables = true;

		/// <summary>
		/// Written by InstantiateOnTab, which only creates a screen while this is null.
		/// </summary>
		public UITabScreen tabScreen
		{
			get;
			set;
		}
	}

	public enum TabSwitchingMethod
	{
		loadTabScreenPrefab,
		persistentEvent
	}

	[SerializeField]
	private TabSwitchingMethod tabSwitchingMethod;

	[HeaderAttribute("Dynamic Tab Generation")]
	[SerializeField]
	private bool dynamicallyGenerateTabButtons = false;
	[SerializeField]
	private UnityEngine.GameObject tabLayoutGroup;
	[SerializeField]
	private string tabPrefabName = "frontEnd_generic_tab_button";
	[SerializeField]
	private Vector2 StackPositionOffset;

	[HeaderAttribute("Shared Properties")]
	[SerializeField]
	private bool allowNoTabOn;
	[SerializeField]
	private bool overlapTapSwitchTween;
	[SerializeField]
	private bool dontFireEventsOnLoad;

	[HeaderAttribute("Load Tab Screen Properties")]
	[SerializeField]
	private Transform tabScreenParent;

	[HeaderAttribute("Stylize")]
	[SerializeField]
	private bool isDivHigh = false;
	[SerializeField]
	private bool isDivLow = false;
	[SerializeField]
	private bool isColorized = false;
	[SerializeField]
	private Color bgColor;
	[SerializeField]
	private Color glowColor;

	public event Action onDynamicTabsGenerated;

	[SerializeField]
	private TabConfig[] tabs;
	/// <summary>
	/// Stack counts requested before a button exists, keyed by tab index; the value is the count as
	/// text, or "!" for the bang marker.
	/// </summary>
	private Dictionary<int, string> InitialStacks = new Dictionary<int, string>();

	/// <summary>
	/// Set at Start when buttons are not generated, otherwise at the end of the generation
	/// coroutine just before onDynamicTabsGenerated fires.
	/// </summary>
	private bool _TabReady = false;
	public bool TabReady { get { return _TabReady; } }
	public int numTabs { get { return tabs.Length; } }

	[SerializeField]
	private int OverrideInitialFontSize = -1;



	/// <summary>
	/// Called with the tab index and prefab name; a false result blocks an open or switch unless it
	/// is forced.
	/// </summary>
	public event Func<int, string, bool> CanTabBeOpened;

	public event Func<int, string, bool> CanTabBeClosed;

	public event Action OnTabChangeStart;

	public event Action OnTabChanged;

	public int tabCount
	{
		get
		{
			return tabs.Length;
		}
	}


	public IUITabController dataProvider
	{
		get
		{
			return _DataProvider;
		}
		// Moves all four event subscriptions from the old provider to the new one; assigning the
		// current provider again returns early, so it is never subscribed twice.
		set
		{
			if (_DataProvider == value)
			{
				return;
			}
			if (_DataProvider != null)
			{
				CanTabBeOpened -= dataProvider.CanTabBeOpened;
				CanTabBeClosed -= dataProvider.CanTabBeClosed;
				OnTabChangeStart -= dataProvider.OnTabChangeStart;
				OnTabChanged -= dataProvider.OnTabChanged;
			}
			_DataProvider = value;
			if (_DataProvider != null)
			{
				CanTabBeOpened += dataProvider.CanTabBeOpened;
				CanTabBeClosed += dataProvider.CanTabBeClosed;
				OnTabChangeStart += dataProvider.OnTabChangeStart;
				OnTabChanged += dataProvider.OnTabChanged;
			}
		}
	}

	/// <summary>
	/// Screen playing its outro during a prefab-mode switch, cleared by the outro callback;
	/// AnyTweenPlaying checks it so input is ignored mid-transition.
	/// </summary>
	UITabScreen prevTabScreen;

	/// <summary>
	/// Info for the next created screen; OpenTab stores an override here, InstantiateOnTab falls
	/// back to the data provider and clears it after Populate, so it applies once.
	/// </summary>
	private UIScreen.ScreenInfo tabScreenInfo;
	/// <summary>
	/// False at start when dontFireEventsOnLoad is set, so the first change made in Start raises no
	/// OnTabChanged or show/hide events; every change then sets it true.
	/// </summary>
	private bool shouldFireEvents;
	private IUITabController _DataProvider;
	private TabConfig _OnTab;
	private TabConfig onTab
	{
		get
		{
			return _OnTab;
		}
		set
		{
			if (_OnTab == value)
			{
				return;
			}
			// The outgoing screen must be read before _OnTab changes, because activeTabScreen
			// reads _OnTab.
			if (tabSwitchingMethod == TabSwitchingMethod.loadTabScreenPrefab)
			{
				prevTabScreen = activeTabScreen;
			}
			_OnTab = value;
			if (tabSwitchingMethod == TabSwitchingMethod.loadTabScreenPrefab)
			{
				if (OnTabChangeStart != null)
				{
					OnTabChangeStart();
				}
				if (prevTabScreen != null)
				{
					// With overlap the new screen is created while the old outro plays; otherwise
					// creation waits for the outro callback.
					if (overlapTapSwitchTween)
					{
						prevTabScreen.Outro(delegate
						{
							prevTabScreen = null;
						});
						InstantiateOnTab();
					}
					else
					{
						prevTabScreen.Outro(delegate
						{
							prevTabScreen = null;
							InstantiateOnTab();
						});
					}
				}
				else
				{
					InstantiateOnTab();
				}
			}
			if (tabSwitchingMethod == TabSwitchingMethod.persistentEvent)
			{
				switchTabButtons(tabs.IndexOf(value), !shouldFireEvents, false);
				shouldFireEvents = true;
			}
		}
	}
	public string activeTabPrefabName
	{
		get
		{
			if (_OnTab == null)
			{
				return null;
			}
			return _OnTab.tabScreenPrefabName;
		}
	}
	public UITabScreen activeTabScreen
	{
		get
		{
			if (_OnTab == null)
			{
				return null;
			}
			return _OnTab.tabScreen;
		}
	}

	private bool needToInstantiateTab = false;

	/// <summary>
	/// Creates the selected tab's screen if it has none, then raises OnTabChanged. If the parent is
	/// inactive it sets needToInstantiateTab and returns before raising the event, and Update
	/// retries later.
	/// </summary>
	private void InstantiateOnTab()
	{
		if (_OnTab != null && _OnTab.tabScreen == null)
		{
			if (!tabScreenParent.gameObject.activeInHierarchy)
			{
				needToInstantiateTab = true;
				return;
			}
			GameObject gameObject = tabScreenParent.InstantiateAsChild(UIPrefabs.GetPrefab(_OnTab.tabScreenPrefabName));
			// A zero-scale instance would be invisible, so it is reset to unit scale.
			if (gameObject.transform.localScale == Vector3.zero)
			{
				gameObject.transform.localScale = Vector3.one;
			}
			UITabScreen component = gameObject.GetComponent<UITabScreen>();
			// Order is Setup, store on the tab, Populate, then Intro.
			component.Setup();
			_OnTab.tabScreen = component;
			if (tabScreenInfo == null && dataProvider != null)
			{
				tabScreenInfo = dataProvider.GetScreenInfo(_OnTab.tabScreenPrefabName);
			}
			component.Populate(tabScreenInfo);
			tabScreenInfo = null;
			component.Intro();
		}
		// The event is skipped only while dontFireEventsOnLoad is set and no change has fired yet.
		if (OnTabChanged != null && (!dontFireEventsOnLoad || shouldFireEvents))
		{
			OnTabChanged();
		}
		shouldFireEvents = true;
	}

	private void Update()
	{
		if (needToInstantiateTab)
		{
			needToInstantiateTab = false;
			InstantiateOnTab();
		}
	}

	public void OnLostFocus()
	{
		UITabScreen uITabScreen = activeTabScreen;
		if (uITabScreen != null)
		{
			uITabScreen.OnLostFocus();
		}
	}
	public void OnFocus()
	{
		UITabScreen uITabScreen = activeTabScreen;
		if (uITabScreen != null)
		{
			uITabScreen.OnFocus();
		}
	}

	/// <summary>
	/// In prefab mode, clicking the tab whose prefab is already active closes it, which only works
	/// with allowNoTabOn; any other tab is opened.
	/// </summary>
	public void OnClickTab(int index, bool suppressEvent = false)
	{
		if (index < 0 || tabs.Length <= index)
		{
			return;
		}

		if (tabs[index].isEnables == false)
		{
			BottomMenuController.Instance.HandleOnClickLockedMenu(
				LORNETIALocalization.Get("!!ROSTER_SEC_COMING_SOON"));
			return;
		}

		if (tabSwitchingMethod == TabSwitchingMethod.loadTabScreenPrefab)
		{
			string tabScreenPrefabName = tabs[index].tabScreenPrefabName;
			if (activeTabPrefabName != tabScreenPrefabName)
			{
				OpenTab(index);
			}
			else
			{
				CloseTab();
			}
		}
		if (tabSwitchingMethod == TabSwitchingMethod.persistentEvent)
		{
			switchTabButtons(index, suppressEvent, false);
		}
	}

	public void ForceCloseTab()
	{
		CloseTab(true);
	}

	/// <summary>
	/// Does nothing unless allowNoTabOn is set, no screen tween is playing and a tab is open;
	/// forceClose skips the CanTabBeClosed check. Setting onTab to null plays the outro and leaves
	/// no screen.
	/// </summary>
	public void CloseTab(bool forceClose = false)
	{
		if (!allowNoTabOn || AnyTweenPlaying())
		{
			return;
		}
		if (onTab == null)
		{
			return;
		}
		int arg = tabs.IndexOf(onTab);
		if (forceClose || CanTabBeClosed(arg, activeTabPrefabName))
		{
			onTab = null;
		}
	}

	/// <summary>
	/// Opens the first tab whose prefab name matches; with no match nothing happens.
	/// </summary>
	public void OpenTab(string tabScreenPrefabName, UIScreen.ScreenInfo overrideInfo = null, bool forceOpen = false)
	{
		for (int i = 0; i < tabs.Length; i++)
		{
			TabConfig tabConfig = tabs[i];
			if (tabConfig.tabScreenPrefabName == tabScreenPrefabName)
			{
				OpenTab(i, overrideInfo, forceOpen);
				break;
			}
		}
	}

	/// <summary>
	/// Rejected while any intro or outro tween plays, so rapid clicks cannot start overlapping
	/// transitions. overrideInfo is kept only when the tab actually changes.
	/// </summary>
	public void OpenTab(int index, UIScreen.ScreenInfo overrideInfo = null, bool forceOpen = false)
	{
		if (index < 0 || tabs.Length <= index || AnyTweenPlaying())
		{
			return;
		}
		if (!forceOpen && !CanTabBeOpened(index, tabs[index].tabScreenPrefabName))
		{
			return;
		}
		if (onTab != tabs[index])
		{
			tabScreenInfo = overrideInfo;
			onTab = tabs[index];
		}
	}
	
	/// <summary>
	/// Repopulates the current screen with fresh info from the data provider.
	/// </summary>
	public void RefreshActiveTab()
	{
		if (activeTabScreen == null)
		{
			return;
		}
		activeTabScreen.Populate(dataProvider.GetScreenInfo(activeTabPrefabName));
	}

	private bool AnyTweenPlaying()
	{
		return (prevTabScreen != null && prevTabScreen.AnyTweenPlaying()) || (activeTabScreen != null && activeTabScreen.AnyTweenPlaying());
	}
	
	/// <summary>
	/// The chosen tab plays its select tween, the previously known tab its deselect tween and every
	/// other tab resets; index -1 selects nothing. forceSwitch skips the open check and forgets the
	/// previous selection, so the same index is reselected rather than treated as a repeat.
	/// </summary>
	public void switchTabButtons(int index = -1, bool suppressEvent = false, bool forceSwitch = false)
	{
		if (forceSwitch == false && (index >= 0 && CanTabBeOpened != null && !CanTabBeOpened(index, tabs[index].tabScreenPrefabName)))
		{
			return;
		}

		if (forceSwitch == true)
		{
			lastKnownSelectedTabIndex = -1;
		}

		if (lastKnownSelectedTabIndex == index && !allowNoTabOn)
		{
			return;
		}

		bool closeTab = false;
		// Example: with allowNoTabOn, selecting 2 while 2 is selected sets closeTab, tab 2 takes
		// the deselect branch and fires hideEvent, and the index ends as -1.
		if (lastKnownSelectedTabIndex == index && allowNoTabOn)
		{
			closeTab = true;
		}

		for (int i = 0; i < tabs.Length; i++)
		{
			if (i == index && !closeTab)
			{
				if (tabs[i].genericTabButtonScript != null)
				{
					tabs[i].genericTabButtonScript.SelectTween.Play();
				}
				else if (tabs[i].setActiveTween != null)
				{
					tabs[i].setActiveTween.Play();
				}
				if (tabSwitchingMethod == TabSwitchingMethod.persistentEvent && !suppressEvent)
				{
					tabs[i].showEvent.Invoke();
				}
			}
			else if (i == lastKnownSelectedTabIndex)
			{
				if (tabs[i].genericTabButtonScript != null)
				{
					tabs[i].genericTabButtonScript.DeselectTween.Play();
				}
				else if (tabs[i].resetTween != null)
				{
					tabs[i].resetTween.Play();
				}
				if (tabSwitchingMethod == TabSwitchingMethod.persistentEvent && !suppressEvent)
				{
					tabs[i].hideEvent.Invoke();
				}
			}
			else
			{
				if (tabs[i].genericTabButtonScript != null)
				{
					tabs[i].genericTabButtonScript.ResetTween.Play();
				}
				else if (tabs[i].resetTween != null)
				{
					tabs[i].resetTween.Play();
				}
			}
		}

		lastKnownSelectedTabIndex = index;

		if (closeTab)
		{
			lastKnownSelectedTabIndex = -1;
		}

		UIToolTipController.Instance.CloseIfOpen();
	}

	/// <summary>
	/// Start sets onTab through the same setter as a click, so in prefab mode the first screen is
	/// created here; with no isOn tab and allowNoTabOn off, tab 0 opens.
	/// </summary>
	void Start()
	{
		shouldFireEvents = !dontFireEventsOnLoad;
		if (dynamicallyGenerateTabButtons)
		{
			StartCoroutine(DynamicallyGenerateButtonsCo());
		}
		else
		{
			_TabReady = true;
		}
		foreach (TabConfig current in tabs)
		{
			if (current.isOn)
			{
				if (onTab == null)
				{
					onTab = current;
				}
				else
				{
					current.isOn = false;
				}
			}
		}
		if (onTab == null && !allowNoTabOn && tabs.Length > 0)
		{
			onTab = tabs[0];
		}
	}

	/// <summary>
	/// Only rewrites the isOn flags, which Start and button generation read; it does not change the
	/// current selection.
	/// </summary>
	public void SetDefaultOnTab(int index)
	{
		if (index < 0 || tabs.Length <= index)
		{
			return;
		}

		for (int i = 0; i < tabs.Length; ++i)
		{
			tabs[i].isOn = (i == index);
		}
	}

	public void SetPreventSpawnFlag(int _index, bool _notSpawn)
	{
		if (_index < 0 || tabs.Length <= _index)
		{
			return;
		}

		tabs[_index].isPreventSpawn = _notSpawn;
	}

	/// <summary>
	/// Waiting until the end of the frame lets same-frame calls such as SetPreventSpawnFlag or
	/// SetStackCount land first. Each button gets its tab index, and stored stacks are applied now
	/// that the button exists.
	/// </summary>
	private IEnumerator DynamicallyGenerateButtonsCo()
	{
		yield return new WaitForEndOfFrame();
		for (int i = 0; i < tabs.Length; i++)
		{
			if (tabs[i].isPreventSpawn)
			{
				continue;
			}

			GameObject prefab = UIPrefabs.GetPrefab(tabPrefabName);
			if (prefab == null)
			{
				yield return null;
			}
			GameObject gameObject = tabLayoutGroup.InstantiateAsChild(prefab);
			tabs[i].genericTabButtonScript = gameObject.GetComponent<GenericTabButtonScript>();
			tabs[i].genericTabButtonScript.PopulateTabButton(MisaFen.LORNETIALocalization.Get(tabs[i].tabLocString), tabs[i].isOn, i, OverrideInitialFontSize, 0, "null", "null");
			tabs[i].genericTabButtonScript.AddClickListener(this);
			if (!string.IsNullOrEmpty(tabs[i].tabInstanceName))
			{
				gameObject.name = tabs[i].tabInstanceName;
			}

			if(isDivHigh == true || isDivLow == true)
			{
				tabs[i].genericTabButtonScript.SetDiv(isDivHigh, isDivLow);
			}
			if(isColorized == true)
			{
				tabs[i].genericTabButtonScript.Colorize(bgColor, glowColor);
			}
			if (InitialStacks.ContainsKey (i)) {
				if (InitialStacks [i] == "!") {
					SetStackCount (i, 0, true); 
				} else {
					SetStackCount (i, Int32.Parse(InitialStacks [i]), false);
				}
			}
		}

		// A second end-of-frame wait passes before the tabs are reported ready.
		yield return new WaitForEndOfFrame();
		_TabReady = true;

		// Firing callbacks
		if (onDynamicTabsGenerated != null)
			onDynamicTabsGenerated ();
	}

	/// <summary>
	/// The bound check accepts indices up to tabs.Length - 1, so three tabs accept 0 to 2. Without
	/// a button the value is stored for generation.
	/// </summary>
	public void SetStackCount(int tabIndex, int newCount, bool showBang = false)
	{
		if (tabs.Length >= tabIndex + 1)
		{
			if (tabs [tabIndex].genericTabButtonScript != null) {
				if(StackPositionOffset != Vector2.zero) {
					tabs [tabIndex].genericTabButtonScript.UpdateStackPositionOffset(StackPositionOffset);
				}
				tabs [tabIndex].genericTabButtonScript.UpdateStackCount(newCount, showBang);
			} else {
				RememberInitialStack(tabIndex, newCount, showBang );
			}

		}
	}

	/// <summary>
	/// Remove then Add replaces any earlier value; with showBang only "!" is stored and the count
	/// is dropped.
	/// </summary>
	private void RememberInitialStack(int tabIndex, int newCount, bool showBang = false)
	{
		string stack = newCount.ToString();
		if (showBang == true) {
			stack = "!";
		}
		InitialStacks.Remove (tabIndex);
		InitialStacks.Add (tabIndex, stack);
	}

	public void ChangeButtonText(int tabIndex, string newButtonText, string newPrependText = "null", string newAppendText = "null")
	{
		if (tabs[tabIndex].genericTabButtonScript != null)
		{
			tabs[tabIndex].genericTabButtonScript.ChangeButtonText(newButtonText, newPrependText, newAppendText);
		}
	}
	
	/// <summary>
	/// Finds screen S through UIManager and searches its children, including inactive ones, for a
	/// UITabManager; returns its active screen if it is a T, otherwise null.
	/// </summary>
	public static T GetActiveTab<T, S>()
		where T : UITabScreen
		where S : UIScreen
	{
		S screen = UIManager.Instance.TryGetScreen<S>();
		UIScreen uIScreen = screen;
		if (uIScreen != null)
		{
			UITabManager componentInChildren = uIScreen.gameObject.GetComponentInChildren<UITabManager>(true);
			if (componentInChildren != null)
			{
				UITabScreen activeTabScreen = componentInChildren.activeTabScreen;
				if (activeTabScreen is T)
				{
					return (T)((object)activeTabScreen);
				}
			}
		}
		return (T)((object)null);
	}

	/// <summary>
	/// Closes the top screen only when it is a T.
	/// </summary>
	public static void CloseParentScreen<T>()
	    where T : UIScreen  
    {
		UIScreen currentScreen = UIManager.Instance.TopScreen();
		if (currentScreen != null && currentScreen is T)
		{
			currentScreen.CloseScreen();
		}
    }

}
