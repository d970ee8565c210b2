/*
 * Hub screen for the roster tabs. It registers itself as the tab manager's data provider and opens
 * the tab index stored under DEFAULT_TAB in the ScreenInfo it was pushed with. It rewrites that
 * key as tabs change, and hands the same info to any tab screen that asks. Stack-count badges on
 * the roster and weapon tabs are set once the tab manager is ready and again on each focus. It
 * refuses the weapon tab while that menu is locked. It switches to fade-through-black tweens when
 * focus is lost to a manage flow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using TMPro;
using UnityEngine.UI;

//--------------------------------------------------
//               Customize Tab Menu
//--------------------------------------------------
public class RosterHubController : UIScreen, IUITabController
{
	public const string PREFAB_NAME = "frontEnd_roster_hub";
	/// <summary>
	/// These two prefab names are matched against the active tab in OnTabChangeStart and
	/// CanTabBeOpened.
	/// </summary>
	public const string ROSTER_INVENTORY_TAB_PREFAB_NAME = "frontEnd_roster_inventoryTabScreen";
	public const string WEAPON_INVENTORY_PREFAB_NAME = "frontEnd_roster_weaponTabScreen";

	/// <summary>
	/// ScreenInfo key holding an int tab index: 0 for the roster inventory, 1 for the weapon cache.
	/// </summary>
	public const string DEFAULT_TAB = "default_tab";

	#region Variables

	//********************************
	//********* Tab Manager **********
	//********************************
	[Header("Tab Manager")]
	[SerializeField]
	public UITabManager tabManager;
	
	//********************************
	//********* Tween Controls *******
	//********************************
	
	//MAIN IN/OUTROS
	//----------------
	[Header("Tween Controllers")]
	[SerializeField] private UITweenController normalIntroTween;
	[SerializeField] private UITweenController normalOutroTween;
	//----------------
	//TRANSITION TO COACH UI
	//----------------
	[SerializeField] private UITweenController introFromBlackTween;
	[SerializeField] private UITweenController outroToBlackTween;


	//********************************
	//****** BlackOut Scrim **********
	//********************************
	[Header("Black Out Scrim")]
	[SerializeField] private GameObject BlackOutScrim;

	//********************************
	//****** State Variables *********
	//********************************
	private bool isLostFocusToManage;
	
	#endregion

	#region Properties
	
	public UITabManager TabManager
	{
		get { return tabManager; }
	}

	#endregion

	#region UIScreen Implementation
	
	public static void PushRosterHub()
	{
		ScreenInfo info = new ScreenInfo();
		
		Singleton<UIManager>.Instance.QueuePush(PREFAB_NAME, info);
	}
	public static void PushRosterHub(ScreenInfo info)
	{
		Singleton<UIManager>.Instance.QueuePush(PREFAB_NAME, info);
	}

	/// <summary>
	/// Opens the hub on the weapon cache tab, index 1. The character, weapon and start mode travel
	/// in the ScreenInfo, and the character and weapon may be null.
	/// </summary>
	public static void OpenWeaponCachePopup(WrestlerItem _w = null, WeaponItem _wi = null, WeaponCacheTabController.WeaponMenuMode _mode = WeaponCacheTabController.WeaponMenuMode.MAIN)
	{

		ScreenInfo info = new ScreenInfo();
		info.Add("focusedCharacter", _w);
		info.Add("equippedWeapon", _wi);
		info.Add("startMode", _mode);
		info.Add(DEFAULT_TAB, WEAPON_CACHE_TAB);
		Singleton<UIManager>.Instance.QueuePush(PREFAB_NAME, info);
	}

	/// <summary>
	/// Set in PushRoutine, returned to tab screens by GetScreenInfo, and written by
	/// OnTabChangeStart. It must be set before a tab change starts.
	/// </summary>
	private ScreenInfo info;
	
	public override void Setup()
	{
		// Makes the tab manager ask this screen for ScreenInfo and for permission to open or close
		// tabs.
		tabManager.dataProvider = this;
	}
	
	public override IEnumerator PushRoutine(ScreenInfo _info)
	{
		Singleton<GlobalBGScreenFadeController>.Instance.SetODLBackground("UI/Backgrounds/BG_Roster");
		info = _info;
		
		int tabIndex = 0;
		tabIndex = info.TryGet<int>(DEFAULT_TAB);

		// Before the tabs are ready, only the default index is recorded. Once they are ready, the
		// tab opens directly with this push's info.
		if (!tabManager.TabReady)
		{
			tabManager.SetDefaultOnTab(tabIndex);
		}
		else
		{
			tabManager.OpenTab(tabIndex, _info);
		}
		
		return base.PushRoutine(info);
	}

	public override void CloseScreen()
	{
		// The active tab can veto closing. If its CloseScreen returns false, the hub stays open.
		UITabScreen tabScreen = tabManager.activeTabScreen;
		if (tabScreen != null)
		{
			if (!tabScreen.CloseScreen())
			{
				return;
			}
		}
		
		base.CloseScreen();
	}

	void Start() {
	}

	/// <summary>
	/// Set once the tabs are ready and stack badges are set. OnLostFocus resets it, so Update sets
	/// the badges again later.
	/// </summary>
	private bool Initialized = false;
	
	void Update()
	{
		if (!Initialized)
		{
			if (tabManager.TabReady)
			{
				CheckStack();
				Initialized = true;
			}
		}
	}

	public static void UpdateTabStacks()
    {
		var hub = Singleton<UIManager>.Instance.GetScreen<RosterHubController>();
		if (hub != null)
		{
			hub.CheckStack();
		}
		
		BottomMenuController.Instance.RefreshRosterStackCount();
    }

	/// <summary>
	/// The roster badge shows the raw count. The weapon badge gets 0 while that menu is locked, and
	/// any positive count is replaced with -1. For example, 3 weapons give -1 and 0 weapons give 0.
	/// </summary>
	private void CheckStack()
    {
		int rosterCount = 0;
		int weaponCount = 0;

		rosterCount = StackCountManager.Instance.Get(StackCountType.Stack_Roster);

		if(BottomMenuController.Instance.IsMenuUnlocked(MenuType.Roster_Weapons))
        {
			weaponCount = WeaponCacheTabController.GetWeaponStackCount();
			if (weaponCount > 0)
				weaponCount = -1;
        }

		tabManager.SetStackCount(ROSTER_INVENTORY_TAB, rosterCount, false);
		tabManager.SetStackCount(WEAPON_CACHE_TAB, weaponCount, true);
	}

	#endregion

	#region IUITabController Implementation

	public ScreenInfo GetScreenInfo(string tabScreenPrefabName)
	{
		return info;
	}

	/// <summary>
	/// Opening a locked weapon tab triggers the locked-menu handling and cancels the tab action.
	/// </summary>
	public bool CanTabBeOpened(int tabIndex, string tabScreenPrefabName)
	{
		// Handles the user trying to tab into the weapons tab while it is locked.
		if (tabScreenPrefabName == WEAPON_INVENTORY_PREFAB_NAME && !BottomMenuController.Instance.IsMenuUnlocked(MenuType.Roster_Weapons))
        {
			BottomMenuController.Instance.HandleOnClickLockedMenu(MenuType.Roster_Weapons);
			return false; //Returning false so that the tab action will be cancelled.
        }

		return true;
	}

	public bool CanTabBeClosed(int tabIndex, string tabScreenPrefabName)
	{
		return true;
	}

	/// <summary>
	/// Tab indexes used for DEFAULT_TAB and the stack badges.
	/// </summary>
	private const int ROSTER_INVENTORY_TAB = 0;
	private const int WEAPON_CACHE_TAB = 1;

	/// <summary>
	/// Maps the active tab prefab to its index, so any other name gives 0. It stores the index in
	/// info so later reads of DEFAULT_TAB match the open tab.
	/// </summary>
	public void OnTabChangeStart()
	{
		int defaultTab = 0;
		
		switch (tabManager.activeTabPrefabName)
		{
			case ROSTER_INVENTORY_TAB_PREFAB_NAME:
			{
				defaultTab = 0;
				break;
			}

			case WEAPON_INVENTORY_PREFAB_NAME:
			{
				defaultTab = 1;
				break;
			}
		}
		
		info.Set(DEFAULT_TAB, defaultTab);
		tabManager.switchTabButtons(defaultTab);
	}

	public void OnTabChanged()
	{
		
	}

	#endregion
	
	#region  TAB SCREEN TRANSITION HELPERS
	
	/// <summary>
	/// Sets the flag that OnFocus consumes to play the intro from black once, and makes the outro
	/// go to black.
	/// </summary>
	public void LosingFocusToManage()
	{
		isLostFocusToManage = true;

		OutroTween = outroToBlackTween;
	}
	
	public bool IsBlackOutScrimVisible()
	{
		return BlackOutScrim.activeInHierarchy;
	}

	public void ShowBlackOutScrim()
	{
		BlackOutScrim.SetActive(true);
	}
	
	public void HideBlackOutScrim()
	{
		BlackOutScrim.SetActive(false);
	}
	
	#endregion

	#region UIScreen Life-cycle Methods

	public override void PostTween()
	{
		base.PostTween();
		// The scrim is hidden only after the base tween handling has run.
		HideBlackOutScrim();
	}
	
	public override void OnFocus()
	{
		// A return from a manage flow uses the from-black intro once. Every other focus uses the
		// normal intro. The choice is made before base.OnFocus runs.
		if (isLostFocusToManage)
		{
			isLostFocusToManage = false;
			IntroTween = introFromBlackTween;
		}
		else
		{
			IntroTween = normalIntroTween;
		}
		
		Singleton<GlobalBGScreenFadeController>.Instance.SetODLBackground("UI/Backgrounds/BG_Roster");
		
		base.OnFocus();
		
		if (tabManager != null)
		{
			tabManager.OnFocus();
        }
        // Called before CheckStack reads the stack counts, so the badges follow this refresh.
        MisaFen.Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.UpdateHangerStackCount();
		CheckStack();
	}
	
	public override void OnLostFocus()
	{
		OutroTween = normalOutroTween;
		
		base.OnLostFocus();
		
		if (tabManager != null)
		{
			tabManager.OnLostFocus();
		}

		// Clearing this makes Update set the stack badges again once the tabs are ready.
		Initialized = false;
	}
	#endregion

	/// <summary>
	/// Gets the screen title. Used in the MMA Header Bar Titles.
	/// </summary>
	/// <returns>The screen title.</returns>
	public string GetScreenTitle()
	{
		// The header title follows whichever tab prefab is active.
		return UIPrefabs.GetTitle(tabManager.activeTabPrefabName);
	}


  }
