/*
 * Hub screen holding two tabs through a UITabManager, with the world tab at index 0 and events at
 * index 1, and acting as the manager's data provider. The first Update after the tabs are ready
 * computes badge counts, and losing focus resets this so they are recomputed on return. It also
 * stores pending unlock requests: when the events tab is not active, it switches to that tab and
 * leaves the request here for PlayEventsTabScreen.CheckUnlockSequence to pick up.
 */
using System.Collections;
using UnityEngine;

public class PlayHubController : UIScreen, IUITabController
{
	public const string PREFAB_NAME = "frontEnd_playHub";
	public const string WORLD_TAB_PREFAB_NAME = "frontEnd_playWorldTabScreen";
	public const string EVENTS_TAB_PREFAB_NAME = "frontEnd_playEventsTabScreen";

	public const string INFO_EVENTS_FIRST = "events_first";
	public const string DEFAULT_TAB = "default_tab";

	[Header("Tab Manager")]
	[SerializeField] private UITabManager tabManager;

	public bool TEST;

	UIScreen.ScreenInfo info;

	bool Initialized;

	/// <summary>
	/// These pending unlock fields are read and then cleared by the events tab.
	/// </summary>
	[HideInInspector]
	public string unlockBookId;
	[HideInInspector]
	public string unlockLeagueId;
	[HideInInspector]
	public string unlockDifficultyLeagueId;
	[HideInInspector]
	public int unlockDifficulty;

	public static void PushPlayHub()
	{
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		UIManager.Instance.QueuePush(PREFAB_NAME, info);
	}

	public override void Setup()
	{
		tabManager.dataProvider = this;
	}
	public override IEnumerator PushRoutine(UIScreen.ScreenInfo _info)
	{
		MisaFen.Singleton<GlobalBGScreenFadeController>.Instance.SetODLBackground("UI/Backgrounds/BG_Battle");

		info = _info;

		// The default tab index comes from the screen info. OnTabChangeStart writes the active
		// index back under the same key.
		int defaultTab = 0;
		defaultTab = info.TryGet<int>(DEFAULT_TAB);

		tabManager.SetDefaultOnTab(defaultTab);

		return base.PushRoutine(info);
	}

	void Start()
	{
	}

	void Update()
	{
		if (!Initialized && tabManager.TabReady)
		{
			CheckStack();
			Initialized = true;
		}
	}

	/// <summary>
	/// Events badge counts new current fight cards plus new active event leagues, the latter only
	/// when the missions menu is unlocked. For example, 2 new cards and 1 new league give 3. The
	/// world badge counts playable, never-played survivor-story leagues plus the PVP stack count.
	/// </summary>
	void CheckStack()
	{
		int pveStack = 0;
		int eventStack = 0;

		var fightCards = MisaFen.Singleton<FightCardManager>.Instance.GetCurrentFightCards(false);
		foreach (FightCard card in fightCards)
		{
			if (card.IsNew())
			{
				eventStack++;
			}
		}

		// PVE mission events
		if (MisaFen.Singleton<BottomMenuController>.Instance.IsMenuUnlocked(MenuType.PVECircuitSelect_Missions))
		{
			var events = MisaFen.DataManagerCore<LeagueDataManager, LeagueData>.Instance.GetActiveEvents(true, true, QuestLineEnum.Event);
			foreach (LeagueData x in events)
			{
				if (x.Active && x.IsNew())
				{
					eventStack++;
				}
			}
		}

		// PVE
		{
			var pveStuff = LeagueDataManager.GetSurvivorStoriesProgression();
			foreach (var p in pveStuff)
			{
				if (p.League.IsLeaguePlayable())
				{
					if (p.Progress.NeverPlayed)
						pveStack++;
				}
			}
		}

		pveStack += MisaFen.Singleton<StackCountManager>.Instance.Get(StackCountType.Stack_PVP);

		tabManager.SetStackCount(0, pveStack, true);
		tabManager.SetStackCount(1, eventStack, true);
	}

	/// <summary>
	/// If the events tab is not active, the request is left in the field and the tab is opened.
	/// Otherwise it is forwarded, and the tab clears the field.
	/// </summary>
	public void SetBookUnlockSequence(string bookId)
	{
		unlockBookId = bookId;

		if (tabManager.activeTabPrefabName != EVENTS_TAB_PREFAB_NAME)
		{
			tabManager.OnClickTab(1, false);
			return;
		}

		var eventTab = tabManager.activeTabScreen as PlayEventsTabScreen;
		if (eventTab != null)
		{
			eventTab.SetBookUnlockSequence(bookId);
		}
	}

	public void SetLeagueUnlockSequence(string leagueId)
	{
		unlockLeagueId = leagueId;

		if (tabManager.activeTabPrefabName != EVENTS_TAB_PREFAB_NAME)
		{
			tabManager.OnClickTab(1, false);
			return;
		}

		var eventTab = tabManager.activeTabScreen as PlayEventsTabScreen;
		if (eventTab != null)
		{
			eventTab.SetLeagueUnlockSequence(leagueId);
		}
	}

	public void SetDifficultyUnlockSequence(string leagueId, int difficulty)
	{
		unlockDifficultyLeagueId = leagueId;
		unlockDifficulty = difficulty;

		if (tabManager.activeTabPrefabName != EVENTS_TAB_PREFAB_NAME)
		{
			tabManager.OnClickTab(1, false);
			return;
		}

		var eventTab = tabManager.activeTabScreen as PlayEventsTabScreen;
		if (eventTab != null)
		{
			eventTab.SetDifficultyUnlockSequence(leagueId, difficulty);
		}
	}

	public UIScreen.ScreenInfo GetScreenInfo(string tabScreenPrefabName)
	{
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		return info;
	}

	/// <summary>
	/// The events tab opens only once the missions menu is unlocked. If it is still locked, the
	/// locked-menu handler runs and the tab switch is refused. Every other tab is allowed.
	/// </summary>
	public bool CanTabBeOpened(int tabIndex, string tabScreenPrefabName)
	{
		MenuType menuType = MenuType.PVECircuitSelect_Missions;
		if (tabScreenPrefabName == EVENTS_TAB_PREFAB_NAME)
		{
			if (MisaFen.Singleton<BottomMenuController>.Instance.IsMenuUnlocked(menuType))
			{
				return true;
			}
			else
			{
				MisaFen.Singleton<BottomMenuController>.Instance.HandleOnClickLockedMenu(menuType);
				return false;
			}
		}
		return true;
	}

	public bool CanTabBeClosed(int tabIndex, string tabScreenPrefabName)
	{
		return true;
	}

	public void OnTabChangeStart()
	{
		// Stays 0 when the active prefab matches neither tab name.
		int activeTabIndex = 0;

		string prefabName = tabManager.activeTabPrefabName;
		if (prefabName == WORLD_TAB_PREFAB_NAME)
		{
			activeTabIndex = 0;
		}
		else if (prefabName == EVENTS_TAB_PREFAB_NAME)
		{
			activeTabIndex = 1;
		}

		info.Set(DEFAULT_TAB, activeTabIndex);

		tabManager.switchTabButtons(activeTabIndex, false, false);
	}

	public void OnTabChanged()
	{
	}

	public override void OnFocus()
	{
		MisaFen.Singleton<GlobalBGScreenFadeController>.Instance.SetODLBackground("UI/Backgrounds/BG_Battle");

		if (tabManager != null)
		{
			tabManager.OnFocus();
		}

		base.OnFocus();
	}

	public override void OnLostFocus()
	{
		base.OnLostFocus();

		if (tabManager != null)
		{
			tabManager.OnLostFocus();
		}

		Initialized = false;
	}

	public string GetScreenTitle()
	{
		return UIPrefabs.GetTitle(tabManager.activeTabPrefabName);
	}
}
