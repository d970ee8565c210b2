/*
 * Runs the front end's bottom navigation bar. Awake indexes every MenuBaseScript in the scene by
 * its MenuType. Button clicks go through a coroutine that pops the UI stack back to the main menu
 * root and queues the chosen screen. The class keeps a bounded history of menu paths for back
 * navigation. mMenuChangeInProgress and mMenuLocked gate the click, show and back entry points;
 * Update recomputes the lock from menus still tweening in. Counts from StackCountManager feed
 * per-button stack bubbles, each UI stack update shows or hides the bar based on the top screen,
 * and the newest unblocked global chat message is mirrored into a one-line preview. Awake must
 * fill the menu table and history before Start subscribes handlers, which OnDestroy removes.
 */
using UnityEngine;
using MisaFen;
using TMPro;
using System.Collections;
using System.Collections.Generic;

public class BottomMenuController : Singleton<BottomMenuController>
{
    /// <summary>
    /// mStatus holds Show or Hide; SetMenuStatus acts only on Show and Hide and ignores any other
    /// value.
    /// </summary>
    public enum BottomMenuStatus
    {
        Show=0,
        Hide,
        HideAll,
    };

    /// <summary>
    /// Passed to the chat screen under the "tab" key by ShowChatMenu.
    /// </summary>
    public enum ChatTab
    {
        Global = 0,
        Alliance = 1
    }

    /// <summary>
    /// The values index nodeMapExperienceTargetRoot, showMapExperienceTweens and
    /// hideMapExperienceTweens, so those arrays need a slot for each value in this order.
    /// </summary>
    public enum MapExperienceType
    {
        FactionXP=0,
		Inventory,
    };

    /// <summary>
    /// Inspector entries that HandleButtonNavigation and GetPrefabID search to turn a MenuType into
    /// the screen prefab id pushed on the UI stack.
    /// </summary>
    [System.Serializable]
    public struct MenuTypePrefabs
    {
        public MenuType menuType;
        public string prefabID; //Resources/UISCreens/prefabID
    }

    /// <summary>
    /// Inspector pairs copied into stackSpawnerDict in Awake. Each menuType must appear once,
    /// because Dictionary.Add throws on a duplicate key.
    /// </summary>
    [System.Serializable]
    struct MenuTypeToStackSpawner
    {
        public MenuType menuType;
        public StackBubbleSpawner stackSpawner;
    }

    /// <summary>
    /// When MenuHistory already has this many entries, the oldest one (the last index) is removed
    /// before a new one is inserted, so at most 20 are kept.
    /// </summary>
    public const int MENU_HISTORY_RECORD_MAX = 20;

    /// <summary>
    /// While true, ShowBottomMenuButtons and the parameterless ShowChatMenu return early. Only
    /// LockExpandButton sets it.
    /// </summary>
    public bool isExpandLocked { get; private set; }

    /// <summary>
    /// Last visibility requested through ShowBottomMenuButtons or HideBottomMenuButtons;
    /// SetMenuStatus plays tweens without writing it.
    /// </summary>
    private BottomMenuStatus mStatus;
    /// <summary>
    /// Written only by MenuForceOpen, and only when the forced menu is a top-layer menu.
    /// </summary>
    private MenuType CurrentTopMenu = MenuType.Main;
    /// <summary>
    /// Leaf of the latest recorded history trace; Main means no sub-menu has focus.
    /// RevertCurrentFocusedToMain resets it.
    /// </summary>
    private MenuType  CurrentForcusedMenu = MenuType.Main;
    /// <summary>
    /// Stack of menus opened by ShowIndependentMenu, with the newest last. GetCurrentMenu reports
    /// that entry first, and both back methods pop one entry before doing anything else.
    /// </summary>
    private List<MenuType> OverlapMenus = new List<MenuType>();
    /// <summary>
    /// Destination for BackToHomeMenu and the back methods' fallbacks; IsMenuReady also falls back
    /// to it on an unparseable name.
    /// </summary>
    private MenuType mHOME_MENU = MenuType.Main;
    /// <summary>
    /// Menu last requested by ShowIndependentMenu, ShowSingleMenu, ShowTabMenu or
    /// HandleButtonNavigation.
    /// </summary>
    public MenuType ActivatedMenu = MenuType.Main;
    public UITweenController HideTween;
    public UITweenController ShowTween;
    public UITweenController HideAllTween;
    public UITweenController ChatMenuShowTween;
    public UITweenController ChatMenuHideTween;
    public GameObject ChatMenuRoot;
    public GameObject helpNotificationCountBadge;
    public TMPro.LORNETIATextMeshProUGUI helpNotificationCountBadgeLabel;
    public const string INITIALIZE_FUNC_NAME = "MenuInitializeFunc";
    public const string SHOW_FUNC_NAME = "MenuShowFunc";
    public const string HIDE_FUNC_NAME = "MenuHideFunc";

    /// <summary>
    /// Built from stackSpawners in InitStackSpawnerDict; lookups for a menu with no entry yield
    /// null, so its count updates are dropped.
    /// </summary>
    private Dictionary<MenuType, StackBubbleSpawner> stackSpawnerDict;
    [SerializeField] MenuTypeToStackSpawner[] stackSpawners;

    [SerializeField] GameObject ButtonStackVfxPrefab;
    [SerializeField] StackBubbleSpawner factionFeudStackSpawner;

    /// <summary>
    /// Slot (int)MenuType holds that menu's script, or null. Awake gives the array a fixed length;
    /// GetMenuBase checks the upper bound, but the other direct lookups do not.
    /// </summary>
    private MenuBaseScript[] mMenus;
    /// <summary>
    /// Menus registered through AddMenuToActiveMenuList whose show tweens keep mMenuLocked set
    /// until CheckActivatedMenuActivity drops them.
    /// </summary>
    private List<MenuBaseScript> mActivatedMenus = new List<MenuBaseScript>();
    /// <summary>
    /// One slot per AddTopLayerMenu call, so a top-layer type with no scene script leaves a null
    /// entry; readers skip nulls.
    /// </summary>
    private List<MenuBaseScript> TopLayerMenues;
    /// <summary>
    /// Index 0 is the newest entry. Each entry is a root-to-leaf chain of MenuTypes built by
    /// SetMenuHistory.
    /// </summary>
    private List<MenuType[]> MenuHistory;
    /// <summary>
    /// Incremented each time SetMenuHistory records a non-empty trace. BackToPreviousMenu compares
    /// it before and after replaying history to see whether a trace was already recorded.
    /// </summary>
    private int MenuHistoryID;

    /// <summary>
    /// Set when a show starts and recomputed every frame by CheckActivatedMenuActivity; while true,
    /// clicks and show/back requests are refused.
    /// </summary>
    private bool mMenuLocked = false;
    private bool[] mMenuUnlocked;
    private string[] mMenuUnlockLevel;
    /// <summary>
    /// True for the whole DoMenuChange coroutine. Unity stops coroutines when the object is
    /// deactivated, so OnDisable resets it to keep it from staying set.
    /// </summary>
    private bool mMenuChangeInProgress;

    public TMPro.LORNETIATextMeshProUGUI ChatStack;
    /// <summary>
    /// HandleBackButtonStack clears it after each stack pop.
    /// </summary>
    public bool OverrideCurrentFocusedMenuForTopIcon = false;
    
    [Header("Earned Items Presentation on Map")]
    [SerializeField] GameObject FactionXP_prefab;
	[SerializeField] GameObject FactionXP_RootNode;
    [SerializeField] private GameObject[] nodeMapExperienceTargetRoot;
    [SerializeField] UITweenController[] showMapExperienceTweens;
    [SerializeField] UITweenController[] hideMapExperienceTweens;

    [Header("UI Stack System References")]
    public BottomMenuController.MenuTypePrefabs[] DynamicPrefabs;

    private Coroutine mAllianceHelpRout;
    private float lastHelpNotificationCountUpdate = -1;

    [Header("Global Chat")]
    public TMPro.LORNETIATextMeshProUGUI MiniChatText;
    [SerializeField] ChatScrollerController chatScrollerController;
    [SerializeField] GameObject Spinner_Root;

    /// <summary>
    /// The two battle sources report separately; caching both lets each update alone while the
    /// FightModal bubble reflects their sum.
    /// </summary>
    int lastKnownLTEcount = 0;
    int lastKnownPVPcount = 0;
    bool app_quit;

    public bool SelectActivated = false;

    public MenuType temp_menu_type;

    /// <summary>
    /// Set in DoMenuChange when the main menu stack root is not on top. HandleButtonNavigation then
    /// pops the UI stack back to that root before pushing the new screen.
    /// </summary>
    private bool usingStackFlag = false;

    /// <summary>
    /// Countdown in seconds. It starts at 0, so the first Update after Gacha unlocks refreshes the
    /// loot count at once, then every 60 seconds.
    /// </summary>
    float timeTillUpdateLootStackCount;

    //chat menu
    ChatEntryInfo miniChatEntry;

    protected override void Awake()
    {
        base.Awake();

        int i;
        isExpandLocked = false;

        List<MenuBaseScript> Screens = new List<MenuBaseScript>();
        // FindObjectsOfType returns only active objects. The child search that follows passes
        // includeInactive true, so inactive menus nested under them are found as well; Contains
        // keeps each script once.
        MenuBaseScript[] screen_array = GameObject.FindObjectsOfType<MenuBaseScript>();

        for(i = 0; i < screen_array.Length; i++){
            if (!Screens.Contains(screen_array[i]))
            {
                Screens.Add(screen_array[i]);
            }
            MenuBaseScript[] tiny_array = screen_array[i].gameObject.GetComponentsInChildren<MenuBaseScript>(true);
            for (int j = 0; j < tiny_array.Length; j++)
            {
                if (!Screens.Contains(tiny_array[j]))
                {
                    Screens.Add(tiny_array[j]);
                }
            }
        }

        // Each script is then stored at its MenuType value.
        mMenus = new MenuBaseScript[111];

        foreach (MenuBaseScript script in Screens)
        {
            if (mMenus[(int) script.MenuType] != null)
            {
                string str = string.Format("You are overwriting existing menu. " +
                    "May be there is double somewhere.\n\tmenu name [{0}]\tobject name[{1}]\tother object name[{2}]",
                    script.MenuType.ToString(),
                    script.gameObject.name,
                    mMenus[(int) script.MenuType].gameObject.name);
            }
            // A later script with the same MenuType replaces the earlier one, so one script per
            // type survives.
            mMenus[(int) script.MenuType] = script;

            //disable raycaster for all menus
            if (script != null &&
                script.MenuType != MenuType.Main &&
                script.MenuType != MenuType.Home)
                script.EnableRaycaster(false);
        }

        // History is seeded with [Main] so GetMenuHistory(0) and the back logic always have a base
        // entry.
        MenuHistory = new List<MenuType[]>();
        MenuHistory.Insert(0, new MenuType[] { MenuType.Main });

        // Must follow the fill of mMenus, since AddTopLayerMenu reads it. Every call uses the
        // default inherited count of 0.
        TopLayerMenues = new List<MenuBaseScript>();
        AddTopLayerMenu(MenuType.FightModal);
        AddTopLayerMenu(MenuType.Main);
        AddTopLayerMenu(MenuType.Roster);
        AddTopLayerMenu(MenuType.Store);
        AddTopLayerMenu(MenuType.Gacha);
        AddTopLayerMenu(MenuType.Alliance);
        AddTopLayerMenu(MenuType.More);
        AddTopLayerMenu(MenuType.Mailbox);

        // Sub-menus are registered only if this fixed slot is filled. The second fixed slot is
        // then dereferenced with no null check, so it must also be filled.
        int alliance_idx = 18;
        if (mMenus[alliance_idx] != null)
        {
            mMenus[alliance_idx].AddSubMenu(MenuType.Alliance_Chat_InBottomMenu, render_dupes: true);

            int alliance_chat_idx = 65;
            mMenus[alliance_chat_idx].AddSubMenu(MenuType.Alliance_Chat_World_InBottomMenu, render_dupes: true);
            mMenus[alliance_chat_idx].AddSubMenu(MenuType.Alliance_Chat_Alliance_InBottomMenu, render_dupes: true);
            mMenus[alliance_chat_idx].AddSubMenu(MenuType.Alliance_Chat_Private_InBottomMenu, render_dupes: true);
            mMenus[alliance_chat_idx].AddSubMenu(MenuType.Alliance_Chat_Room_InBottomMenu, render_dupes: true);
        }

        // The bar starts shown and the chat preview starts empty until Start seeds it.
        mStatus = BottomMenuStatus.Show;
        MiniChatText.text = string.Empty;
        OverlapMenus.Clear();
        // Must run before Start subscribes the stack-count handlers, which all go through
        // stackSpawnerDict.
        InitStackSpawnerDict();

        WPAnalyticsManager.Instance.StoreFirstPlayTime();
    }

	// Use this for initialization
	void Start () 
    {
        // Each subscription here has a matching removal in OnDestroy.
        chatScrollerController.OnLoadStatusChanged += SetLoadingSpinnerActive;

        StackCountManager.Instance.SubscribeToChanged(StackCountType.Stack_AllianceChat, OnAllianceStackCountChanged);
        StackCountManager.Instance.SubscribeToChanged(StackCountType.stack_GlobalChat, OnGlobalChatStackCountChanged);
        StackCountManager.Instance.SubscribeToChanged(StackCountType.Stack_Roster, OnRosterStackCountChanged);
        StackCountManager.Instance.SubscribeToChanged(StackCountType.Stack_Loot, OnLootStackCountChanged);
        StackCountManager.Instance.SubscribeToChanged(StackCountType.Stack_PVP, OnPVPStackCountChanged);
        StackCountManager.Instance.SubscribeToChanged(StackCountType.Stack_StoreOffer, OnStoreOfferStackCountChanged);
        StackCountManager.Instance.SubscribeToChanged(StackCountType.Stack_Battle, OnBattleStackCountChanged);
        StackCountManager.Instance.SubscribeToChanged(StackCountType.Stack_Missions, OnEventsStackCountChanged);            
        
        //Subscribe to OnScreenPostUpdateProcess
        if (UIManager.HasInstance)
        {
            UIManager.Instance.onScreenPostUpdate += OnScreenPostUpdateProcess;
        }

		// New-skin changes reuse the roster handler, which rereads Stack_Roster itself, so the
		// count it receives does not matter.
		NewSkinsStackManager.Instance.SubscribeToNewSkinCountChanged(OnRosterStackCountChanged);

        ChatChannelManager.Instance.GetChannel(ChatChannelType.GLOBAL).OnMessagesClear += OnGlobalChatClear;
        ChatChannelManager.Instance.GetChannel(ChatChannelType.GLOBAL).OnMessageAdd += OnGlobalChatAdd;

		PlayerInfoScript.Instance.SaveData.PlayerData.onBlockUser += UpdateMiniChatOnBlockChange;
		PlayerInfoScript.Instance.SaveData.PlayerData.onUnblockUser += UpdateMiniChatOnBlockChange;

        // The feud handler is wired only if the flag is on at Start; OnDestroy checks the same
        // flag before removing it.
        if (UIManager.Instance.FactionWars_r14_Active)
        {
            FactionFeudManager.Instance.OnFactionFeudUnifiedUpdate += OnFactionFeudUpdate;
            // Called once now so the alliance bubble matches the current feud without waiting for
            // the next update.
            OnFactionFeudUpdate();
        }

		// Seeds the preview from the newest existing global entry, which is the list's Last node.
		var chatEntries = ChatChannelManager.Instance.GetChannel(ChatChannelType.GLOBAL).chatEntries;
		if(chatEntries.Count > 0)
		{
			SetMiniChat(ChatChannelManager.Instance.GetChannel(ChatChannelType.GLOBAL).chatEntries.Last.Value);
		}
    }

	// OnEnable
	void OnEnable()
	{
		// When re-enabling the game, we need to make sure that the top icon matches the actual top menu.
		TopMenuController.Instance.UpdateTopIconSprite(MenuType.Main);
	}

    /// <summary>
    /// Each unsubscribe is guarded by HasInstance or a null check, because other singletons may
    /// already be gone during teardown. Destroy() runs last, after all handlers are removed.
    /// </summary>
    protected override void OnDestroy()
    {
        chatScrollerController.OnLoadStatusChanged -= SetLoadingSpinnerActive;
        if (StackCountManager.HasInstance)
        {
            StackCountManager.Instance.UnsubscribeFromChanged(StackCountType.Stack_AllianceChat, OnAllianceStackCountChanged);
            StackCountManager.Instance.UnsubscribeFromChanged(StackCountType.stack_GlobalChat, OnGlobalChatStackCountChanged);
            StackCountManager.Instance.UnsubscribeFromChanged(StackCountType.Stack_Roster, OnRosterStackCountChanged);
            StackCountManager.Instance.UnsubscribeFromChanged(StackCountType.Stack_Loot, OnLootStackCountChanged);
            StackCountManager.Instance.UnsubscribeFromChanged(StackCountType.Stack_PVP, OnPVPStackCountChanged);
            StackCountManager.Instance.UnsubscribeFromChanged(StackCountType.Stack_StoreOffer, OnStoreOfferStackCountChanged);
            StackCountManager.Instance.UnsubscribeFromChanged(StackCountType.Stack_Battle, OnBattleStackCountChanged);
            StackCountManager.Instance.UnsubscribeFromChanged(StackCountType.Stack_Missions, OnEventsStackCountChanged);
			NewSkinsStackManager.Instance.UnsubscribeFromNewSkinCountChanged(OnRosterStackCountChanged);
        }
        
		if (PlayerInfoScript.HasInstance 
			&& PlayerInfoScript.Instance.SaveData != null 
			&& PlayerInfoScript.Instance.SaveData.PlayerData != null)
		{
			PlayerInfoScript.Instance.SaveData.PlayerData.onBlockUser -= UpdateMiniChatOnBlockChange;
			PlayerInfoScript.Instance.SaveData.PlayerData.onUnblockUser -= UpdateMiniChatOnBlockChange;
		}

		if (ChatChannelManager.HasInstance)
		{
			ChatChannelManager.Instance.GetChannel(ChatChannelType.GLOBAL).OnMessagesClear -= OnGlobalChatClear;
			ChatChannelManager.Instance.GetChannel(ChatChannelType.GLOBAL).OnMessageAdd -= OnGlobalChatAdd;
		}

		if(UIManager.HasInstance)
		{
			UIManager.Instance.onScreenPostUpdate -= OnScreenPostUpdateProcess;
            if (UIManager.Instance.FactionWars_r14_Active)
            {
                if (FactionFeudManager.HasInstance)
                {
                    FactionFeudManager.Instance.OnFactionFeudUnifiedUpdate -= OnFactionFeudUpdate;
                }
            }
		}

        Destroy();
    }

    /// <summary>
    /// Rebuilds the dictionary from scratch. A duplicate menuType in stackSpawners makes Add throw
    /// and stops the remaining entries from loading.
    /// </summary>
    void InitStackSpawnerDict()
    {
        stackSpawnerDict = new Dictionary<MenuType, StackBubbleSpawner>();
        foreach (var spawner in stackSpawners)
        {
            stackSpawnerDict.Add(spawner.menuType, spawner.stackSpawner);
        }
    }

    /// <summary>
    /// Besides setting the Alliance bubble, this shows the feud start notice each time it runs
    /// while the current feud's notice is unseen. Example: count 0 with an unseen feud becomes -1,
    /// the same value the store handler uses to show the icon without a number; count 0 with no
    /// unseen feud stays 0.
    /// </summary>
    void OnAllianceStackCountChanged(int count = 0)
    {
        bool allianceWarsNotif = false;
        if (FactionFeudManager.Instance != null && FactionFeudManager.Instance.curFactionFeud != null && !FactionFeudManager.Instance.HasSeenStartNotification(FactionFeudManager.Instance.curFactionFeud.ID))
        {
            FactionFeudManager.Instance.ShowFeudStartNotification(FactionFeudManager.Instance.curFactionFeud.ID);
            allianceWarsNotif = true;
        }
        
        if (count == 0)
        {
            if (allianceWarsNotif)
            {
                count = -1;
            }
        }

        UpdateStackCount(MenuType.Alliance, count);
    }

    /// <summary>
    /// The label is made visible and shows the count even when it is 0.
    /// </summary>
    void OnGlobalChatStackCountChanged(int count)
    {
        if (ChatStack != null)
        {
            ChatStack.gameObject.SetActive(true);
            ChatStack.text = count.ToString();
        }
    }

    public void RefreshRosterStackCount()
    {
        OnRosterStackCountChanged(StackCountManager.Instance.Get(StackCountType.Stack_Roster));
    }

    /// <summary>
    /// The count argument is ignored and Stack_Roster is reread. Only a weapon value of -1 counts,
    /// and positive weapon counts are dropped. Examples: roster 0 with weapon -1 gives -1; roster 3
    /// with weapon -1 gives 4; roster 3 with weapon 5 gives 3. Weapons are checked only once
    /// Roster_Weapons is unlocked.
    /// </summary>
    void OnRosterStackCountChanged(int count)
    {
        int RosterCount = StackCountManager.Instance.Get(StackCountType.Stack_Roster);
        int WeaponCount = 0;
        if (BottomMenuController.Instance.IsMenuUnlocked(MenuType.Roster_Weapons))
        {
            WeaponCount = WeaponCacheTabController.GetWeaponStackCount();
            if (WeaponCount > 0)
            {
                WeaponCount = 0;
            }
            if (RosterCount == 0 && WeaponCount == -1)
            {
                RosterCount = -1;
            }
            else if (WeaponCount == -1)
            {
                RosterCount++;
            }
        }

        UpdateStackCount(MenuType.Roster, RosterCount);
    }

    /// <summary>
    /// The -1 for PVP keeps the cached PVP count unchanged.
    /// </summary>
    void OnBattleStackCountChanged(int count)
    {
        UpdateBattleStackCount(count, -1);
    }

    void OnLootStackCountChanged(int count)
    {
        UpdateStackCount(MenuType.Gacha, count);
    }

    /// <summary>
    /// The -1 for LTE keeps the cached LTE count unchanged.
    /// </summary>
    void OnPVPStackCountChanged(int count)
    {
        UpdateBattleStackCount(-1, count);
    }

    void OnEventsStackCountChanged(int count)
    {
        // The bubble never shows a number here: any positive count becomes the -1 marker, and
        // everything else becomes 0.
        UpdateStackCount(MenuType.PVECircuitSelect_Missions, count <= 0 ? 0 : -1);
    }

    void OnStoreOfferStackCountChanged(int count)
    {
        if (count > 0)
        {
            //we need to show triangle icon regardless of the number of store offers, we just don't need to show the number
            UpdateStackCount(MenuType.Store, -1);
        }
        else
        {
            UpdateStackCount(MenuType.Store, count);
        }
    }

    /// <summary>
    /// -1 means "leave this source unchanged", so a real count of -1 cannot be cached. Example: LTE
    /// 2 then PVP 0 gives a sum of 2, which becomes -1 (icon shown); both at 0 give 0.
    /// </summary>
    void UpdateBattleStackCount(int LTEcount = -1, int PVPcount = -1)
    {
        if (LTEcount != -1)
        {
            lastKnownLTEcount = LTEcount;
        }
        if (PVPcount != -1)
        {
            lastKnownPVPcount = PVPcount;
        }

        UpdateStackCount(MenuType.FightModal, lastKnownLTEcount + lastKnownPVPcount <= 0 ? 0 : -1);
    }

    /// <summary>
    /// Does nothing when no spawner is configured for the menu.
    /// </summary>
    public void UpdateStackCount(MenuType menuType, int newCount)
    {
        var spawner = GetStackIndexFromMenuType(menuType);
        if (spawner != null)
        {
            spawner.SetCount(newCount, false);
        }
    }

    /// <summary>
    /// Runs on every unified feud update. It calls the alliance handler with the default count of
    /// 0, so the bubble becomes 0, or -1 while the start notice is unseen.
    /// </summary>
    void OnFactionFeudUpdate()
    {
        OnAllianceStackCountChanged();
        // A feud first loaded with the Alliance menu open (its feud hub button) is seen there, as
        // at OnClickAllianceMenu.
        if (UIManager.Instance.TryGetScreen<FactionHomeController>() != null && FactionFeudManager.Instance.curFactionFeud != null)
        {
            FactionFeudManager.Instance.SeenFeudStartNotification(FactionFeudManager.Instance.curFactionFeud.ID);
        }
    }

	void OnApplicationQuit()
	{
		app_quit = true;
	}

    /// <summary>
    /// Clears the help coroutine handle and the change flag, since coroutines do not survive the
    /// object being deactivated.
    /// </summary>
    void OnDisable()
    {
        this.mAllianceHelpRout = null;
        this.mMenuChangeInProgress = false;
    }

    public BottomMenuStatus CheckMenuStatus()
    {
        return mStatus;
    }

    /// <summary>
    /// True when none of the menu's show tweens is playing; null tween slots are skipped. An
    /// unparseable name falls back to mHOME_MENU. The menu slot is dereferenced without a null
    /// check, so it must hold a script.
    /// </summary>
    public bool IsMenuReady(string _menu)
    {
        MenuType menu_type = mHOME_MENU;
        try
        {
            menu_type = (MenuType)System.Enum.Parse(typeof(MenuType), _menu);
        }
        catch { }

        var menuBase = mMenus[(int)menu_type];
    
        foreach (UITweenController tween_controller in menuBase.ShowTweens)
        {
            if (tween_controller == null)
                continue;
            if (tween_controller.AnyTweenPlaying())
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Plays the bar tweens without updating mStatus. With a callback, the tween reports completion
    /// through PlayWithCallback and passes on the sound flag.
    /// </summary>
    public void SetMenuStatus(BottomMenuStatus _status, EventDelegate.Callback onFinished = null, bool _play_sound = true)
    {
        switch (_status)
        {
            case BottomMenuStatus.Show:
                if (onFinished == null)
                {
                    ShowTween.Play();
                }
                else
                {
                    ShowTween.PlayWithCallback(onFinished, _play_sound);
                }
                break;
            case BottomMenuStatus.Hide:
                if (onFinished == null)
                {
                    HideTween.Play();
                }
                else
                {
                    HideTween.PlayWithCallback(onFinished, _play_sound);
                }
                break;
        }
    }

    /// <summary>
    /// False for Main or an empty slot; otherwise true while any show or hide tween of the focused
    /// menu is playing.
    /// </summary>
    public bool IsAnimationActiveForCurrentFocusedMenu()
    {
        if (CurrentForcusedMenu == MenuType.Main)
            return false;

        MenuBaseScript currentMB = mMenus[(int)CurrentForcusedMenu];
        if (currentMB == null)
            return false;

        foreach (var tween in currentMB.ShowTweens)
        {
            if (tween.AnyTweenPlaying()) return true;
        }

        foreach (var tween in currentMB.HideTweens)
        {
            if (tween.AnyTweenPlaying()) return true;
        }

        return false;
    }

    /// <summary>
    /// The top overlap menu takes precedence over the focused menu.
    /// </summary>
    public MenuType GetCurrentMenu()
    {
        if (OverlapMenus.Count > 0)
            return OverlapMenus[OverlapMenus.Count - 1];

        return CurrentForcusedMenu;
    }
    public MenuType GetCurrentTopMenu()
    {
        return CurrentTopMenu;
    }


    public bool MenuLocked
    {
        get { return mMenuLocked; }
    }

    public bool IsMenuChanging
    {
        get { return mMenuChangeInProgress; }
    }

    public bool IsMenuUnlocked(MenuType type)
    {
        return PlayerInfoScript.Instance.SaveData.PlayerData.IsFeatureUnlocked(type);
    }

    public int GetMenuUnlockLevel(MenuType type)
    {
        return PlayerRankRewardsDataManager.Instance.GetModeUnlockedLevel(type);
    }

    /// <summary>
    /// Adds the slot even when it is null, then sets the inherited count on a script that exists.
    /// </summary>
    void AddTopLayerMenu(MenuType _menu, int _inherited_count = 0)
    {
        TopLayerMenues.Add(mMenus[(int)_menu]);
        if (mMenus[(int)_menu] != null)
        {
            mMenus[(int)_menu].InheritedCount = _inherited_count;
        }
    }

    /// <summary>
    /// Enum.Parse is case-sensitive and also accepts numeric strings, even for undefined values.
    /// Any failure, such as null or an unknown name, returns Main.
    /// </summary>
    MenuType GetMenuTypeFromString(string _str)
    {
        MenuType type = MenuType.Main;

        try
        {
		    type = (MenuType)System.Enum.Parse(typeof(MenuType), _str);
        }
        catch { }

		return type;
    }

    public void AddMenuToActiveMenuList(MenuBaseScript _mb)
    {
        if (!mActivatedMenus.Contains(_mb))
        {
            mActivatedMenus.Add(_mb);
        }
    }

    /// <summary>
    /// A menu is dropped as soon as any one of its show tweens is idle, not only when all of them
    /// are. A menu with an empty ShowTweens stays listed and keeps the lock set. A menu added to
    /// done_list twice is harmless, because Remove on an absent item does nothing.
    /// </summary>
    void CheckActivatedMenuActivity()
    {
        if (mActivatedMenus.Count <= 0)
        {
            mMenuLocked = false;
            return;
        }

        List<MenuBaseScript> done_list = new List<MenuBaseScript>();
        foreach (MenuBaseScript mb in mActivatedMenus)
        {
            foreach (UITweenController tween_controller in mb.ShowTweens)
            {
                if (!tween_controller.AnyTweenPlaying())
                {
                    done_list.Add(mb);
                }
            }
        }

        foreach (MenuBaseScript mb in done_list)
        {
            mActivatedMenus.Remove(mb);
        }

        if (mActivatedMenus.Count <= 0)
        {
            mMenuLocked = false;
        }
        else
        {
            mMenuLocked = true;
        }
    }

    /// <summary>
    /// Types with no scene script are ignored and no history is recorded for them.
    /// </summary>
    public void SetMenuHistory(MenuType _menu, bool _force_set = false)
    {
        MenuBaseScript menu = mMenus[(int)_menu];
        if (menu != null)
        {
            SetMenuHistory(menu, _force_set);
        }
    }

    /// <summary>
    /// Walks MenuParent links from the given menu up to the first empty slot, prepending each
    /// active menu (or every menu when _force_set is true). Example: active X whose parent P is
    /// active and whose grandparent slot is empty gives [P, X], and focus moves to X. If no menu
    /// qualifies, an empty trace is still stored, and focus and MenuHistoryID stay unchanged.
    /// </summary>
    public void SetMenuHistory(MenuBaseScript _menu, bool _force_set = false)
    {
        if (MenuHistory.Count >= MENU_HISTORY_RECORD_MAX)
        {
            MenuHistory.RemoveAt(MenuHistory.Count - 1);
        }

        List<MenuType> trace_list = new List<MenuType>();
        MenuBaseScript target_menu = _menu;
        while (target_menu != null)
        {
            if (target_menu.IsActive || _force_set)
                trace_list.Insert(0, target_menu.MenuType);
            target_menu = mMenus[(int)target_menu.MenuParent];
        }

        MenuHistory.Insert(0, trace_list.ToArray()); //store the chaing route history

        if (trace_list.Count > 0)
        {
            CurrentForcusedMenu = trace_list[trace_list.Count - 1];
            MenuHistoryID++;
        }
    }

    public int GetHistoryCount()
    {
        return MenuHistory.Count;
    }

    /// <summary>
    /// 0 is the newest trace. An index at or beyond the count returns null; a negative index makes
    /// the list throw.
    /// </summary>
    public MenuType[] GetMenuHistory(int _trace_count)
    {
        if (_trace_count >= MenuHistory.Count)
            return null;

        return MenuHistory[_trace_count];
    }

    /// <summary>
    /// Only the upper bound is checked; slots inside the array can still be null.
    /// </summary>
    public MenuBaseScript GetMenuBase(MenuType _type)
    {
        int i = (int)_type;
        if (i < mMenus.Length)
        {
            return mMenus[i];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// False for a type with no scene script, even though TopLayerMenues may hold a null slot for
    /// it.
    /// </summary>
    public bool IsTopLayerMenu(MenuType _mtype)
    {
        MenuBaseScript mb = mMenus[(int)_mtype];
        if (mb != null)
        {
            if (TopLayerMenues.Contains(mb))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The show tween plays only on a change from another status, after stopping a running hide
    /// tween. The status is recorded as Show even when nothing plays.
    /// </summary>
    public void ShowBottomMenuButtons()
    {
        if (isExpandLocked) return;

        if (mStatus != BottomMenuStatus.Show)
        {
            if (HideTween.AnyTweenPlaying())
            {
                HideTween.StopAndReset();
            }
            ShowTween.Play();
        }

        mStatus = BottomMenuStatus.Show;
    }

    /// <summary>
    /// Always plays the hide tween, even when the bar is already hidden.
    /// </summary>
    public void HideBottomMenuButtons()
    {
        if (ShowTween.AnyTweenPlaying())
        {
            ShowTween.StopAndReset();
        }

        HideTween.Play();
        mStatus = BottomMenuStatus.Hide;
    }

    /// <summary>
    /// Refuses while the UI manager is busy or has queued operations, while expand is locked, or
    /// when chat is already on top. A locked chat shows the unlock message. A player without a
    /// multiplayer name gets the name entry first, with this method as the callback so chat opens
    /// afterwards.
    /// </summary>
    public void ShowChatMenu()
    {
        if (UIManager.HasInstance)
        {
            if (UIManager.Instance.isScreenBusy || UIManager.Instance.QueueCount > 0){
                return;
            }
        }

        if (isExpandLocked) return;

        if (UIManager.Instance.TopScreen() is ChatStackController) return;

        if (IsMenuUnlocked(MenuType.Chat) == false)
        {
            HandleOnClickLockedMenu(MenuType.Chat);
            return;
        }

        if (string.IsNullOrEmpty(PlayerInfoScript.Instance.SaveData.PlayerData.MultiplayerPlayerName))
        {
            TutorialController.Instance.Func_ShowNameEntry(true, ShowChatMenu);
            return;
        }

        ShowChatMenu(false, ChatTab.Global);
    }

    /// <summary>
    /// Main's top-layer menu is hidden only when the main menu stack root is on top; the chat
    /// screen is then queued with the close behaviour and starting tab.
    /// </summary>
    public void ShowChatMenu(bool hideBottomOnClose, ChatTab tab)
    {
        if (MainMenuStackRoot.isTop)
        {
            if (TopLayerMenues != null)
            {
                if (TopLayerMenues.Count > 0)
                {
                    foreach (MenuBaseScript mb in TopLayerMenues)
                    {
                        if (mb == null)
                            continue;
                        if (mb.MenuType == MenuType.Main)
                        {
                            mb.Hide();
                        }
                    }
                }
            }
        }

        UIScreen.ScreenInfo screenInfo = new UIScreen.ScreenInfo();
        screenInfo.Add("hideBottomOnClose", hideBottomOnClose);
        screenInfo.Add("tab", tab);
        UIManager.Instance.QueuePush("frontEnd_chat", screenInfo);
    }

    public void HideChatWindow()
    {
        ChatStackController screen = UIManager.Instance.TryGetScreen<ChatStackController>();
        if(screen)
        {
            screen.CloseScreen();
        }
    }

    /// <summary>
    /// A player with alliances unlocked but no name goes through name entry first and retries
    /// afterwards. A player without a real alliance name is routed to No_Alliance. When an RBE
    /// event details screen is on the stack, the stack pops back to it instead. The feud start
    /// notice is marked seen only when the alliance change actually starts.
    /// </summary>
    public void OnClickAllianceMenu()
    {
		if (PlayerInfoScript.Instance.SaveData.PlayerData.IsFeatureUnlocked(MenuType.Alliance)
			&& string.IsNullOrEmpty(PlayerInfoScript.Instance.SaveData.PlayerData.MultiplayerPlayerName))
		{
			TutorialController.Instance.Func_ShowNameEntry(true, OnClickAllianceMenu);
			return;
		}

		if (AllianceManager.HasInstance)
		{
			AllianceManager.Instance.CleanupAllianceUserData();
		}

        if (IsMenuUnlocked(MenuType.Alliance) && !AllianceManager.Instance.PlayerAlliance.hasRealAllianceName())
        {
            OnClickButton(MenuType.No_Alliance);
        }
        else
        {
            RBEEventDetailsController rbecont = UIManager.Instance.TryGetScreen<RBEEventDetailsController>();
            if (rbecont != null)
            {
                UIManager.Instance.QueuePopToScreen(typeof(RBEEventDetailsController));
            }
            else
            { 
                if (OnClickButton(MenuType.Alliance))
                {
                    if (UIManager.Instance.FactionWars_r14_Active)
                    {
                        if (FactionFeudManager.Instance != null)
                        {
                            if (FactionFeudManager.Instance.curFactionFeud != null && !FactionFeudManager.Instance.HasSeenStartNotification(FactionFeudManager.Instance.curFactionFeud.ID))
                            {
                                FactionFeudManager.Instance.SeenFeudStartNotification(FactionFeudManager.Instance.curFactionFeud.ID);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns false when a gate refused the click or the fight club took over the change.
    /// </summary>
    public bool OnClickButton(MenuType _type)
    {
        return OnClickButtonScreenInfo(_type.ToString(), null);
    }

    public void OnClickButtonScreenInfo(MenuType _type, UIScreen.ScreenInfo inf, string _screen_name_to_wait = null)
    {
        OnClickButtonScreenInfo(_type.ToString(), inf, _screen_name_to_wait);
    }

    /// <summary>
    /// Builds the rank-required text by putting the unlock level in place of "&lt;val1&gt;".
    /// </summary>
    public void HandleLockedMenu(MenuType _menu)
    {
        string lockString = GetMenuUnlockLevel(_menu).ToString();
        lockString = LORNETIALocalization.Get("!!RANK_REQUIRED").Replace("<val1>", lockString);
        HandleOnClickLockedMenu(lockString);
    }

    /// <summary>
    /// The notice is placed at the last touch, 50 units higher. With no touches, such as mouse
    /// input, the position stays at the screen origin, so it appears at (0, 50).
    /// </summary>
    public void HandleOnClickLockedMenu(string _str)
    {
        string mes = _str;
        Vector3 pos = Vector3.zero;
		foreach (Touch touch in Input.touches)
		{
			pos = touch.position;
		}
		pos.z = 0f;
		pos.y += 50f;		
        SimplePopupController.Instance.ShowNotice(pos, mes, 0.5f);		
		LORNETIASoundPlayer.Instance.PlayErrorSound();
    }

    /// <summary>
    /// Levels of 1 or less show the generic locked text; higher levels use the formatted unlock-at
    /// text.
    /// </summary>
    public void HandleOnClickLockedMenu(MenuType _type)
    {
        int unlockedlvl = GetMenuUnlockLevel(_type);
        string mes = LORNETIALocalization.Get("!!LOCKED");
        if (unlockedlvl > 1)
        {
            mes = string.Format(LORNETIALocalization.Get("!!UNLOCK_AT"), unlockedlvl);
        }
        HandleOnClickLockedMenu(mes);
    }

    public bool IsChatMenuActive()
    {
        ChatStackController screen = UIManager.Instance.TryGetScreen<ChatStackController>();
        return screen != null;
    }

    /// <summary>
    /// Closes chat, then yields one frame at a time until TryGetScreen no longer finds the chat
    /// screen.
    /// </summary>
    public IEnumerator HideChatWindowAndWaitToFinish()
    {
        HideChatWindow();

        while(IsChatMenuActive())
        {
            yield return null;
        }
    }

	public void BackToHomeMenu()
	{
		OnClickButton(mHOME_MENU);
	}

    /// <summary>
    /// Every exit path clears mMenuChangeInProgress, and an early exit also hides the dark panel it
    /// showed. Steps: background and gacha camera cleanup, unlock check, store short-circuit, top
    /// icon update, waiting for the current top screen's change callback, then navigation, then the
    /// optional wait for the target screen.
    /// </summary>
    IEnumerator DoMenuChange(MenuType menu_type, UIScreen.ScreenInfo inf, string _screen_name_to_wait = null)
    {
        mMenuChangeInProgress = true;
        if (menu_type == MenuType.Main)
        {
            GlobalBGScreenFadeController.Instance.SetODLBackground(string.Empty);
        }

        // Any menu other than Gacha turns off the gacha preview when the gacha detail screen is on
        // top.
        if(menu_type != MenuType.Gacha)
        {
            DisableGachaActorCam(false);
        }

        if (IsMenuUnlocked(menu_type) == false)
        {
            HandleOnClickLockedMenu(menu_type);
            mMenuChangeInProgress = false;
            yield break;
        }

        // The dark panel is used only when the caller names a screen to wait for.
        bool shade = !string.IsNullOrEmpty(_screen_name_to_wait);
        if (shade)
        {
            ICWaitIndicator.Instance.ShowDarkPanelWithoutInputlock();
        }

        // The store is already open, so there is nothing to do except undo the shade.
        if(menu_type == MenuType.Store && StoreMain.IsStoreMenuActive())
        {
            mMenuChangeInProgress = false;

            if(shade)
            {
                ICWaitIndicator.Instance.HideDarkPanelWithoutInputlock();
            }

            yield break;
        }

        TopMenuController.Instance.UpdateTopIconSprite(menu_type);

        if (menu_type == MenuType.Main)
        {
            TopMenuTitleBarController.Instance.HideTitleBar(true, "frontEnd_main_menu_root");
        }

        // Both fields are read by HandleButtonNavigation later in this same coroutine.
        usingStackFlag = !MainMenuStackRoot.isTop;
        temp_menu_type = menu_type;

        if(usingStackFlag)
        {
            UIScreen screen = UIManager.Instance.TopScreen();
            if(screen != null)
            {
                bool isPlaying = true;
                // The top screen signals through the callback when it has finished handling the
                // change. The wait also ends if the screen is destroyed, because Unity's null
                // check then succeeds.
                screen.OnMenuChange(() => 
                {
                    isPlaying = false;
                });

                while(isPlaying && screen != null)
                {
                    yield return null;
                }
            }
        }

        HandleButtonNavigation(inf);

        if (shade)
        {
            bool done = false;
            UIScreen scr = null;
            // Polls once per frame with no timeout until the top screen's short prefab name
            // matches the requested one.
            while (!done)
            {
                scr = UIManager.Instance.TopScreen();

                if (scr != null)
                {
                    if(scr.m_PrefabShortName == _screen_name_to_wait)
                    {
                        done = true;
                    }
                }
                yield return null;
            }

            //wait for a bit, just in case
            yield return new WaitForSeconds(0.5f);

            // After the fixed delay, waits for the matched screen's intro tween to stop before
            // removing the dark panel.
            done = false;
            while(!done)
            {
                if(!scr.IntroTween.AnyTweenPlaying())
                {
                    done = true;
                }
                yield return null;
            }

            ICWaitIndicator.Instance.HideDarkPanelWithoutInputlock();
        }

        mMenuChangeInProgress = false;
    }

    public void OnClickButton(string _type)
    {
        OnClickButtonScreenInfo(_type,null);
    }

    /// <summary>
    /// Refuses while a change is running, while menus are locked or while input is locked. For an
    /// unlocked target, an open fight club can intercept: if leaving needs confirmation, the target
    /// and info are stored on it and DoChangeMenuRout is hooked to its post-leave event, so the
    /// change runs only after leaving. A true result means a change coroutine was started; it can
    /// still stop early, for example on the store short-circuit.
    /// </summary>
    public bool OnClickButtonScreenInfo(string _type, UIScreen.ScreenInfo inf, string _screen_name_to_wait = null)
    {
        bool retVal = false;
        if (mMenuChangeInProgress)
        {
            return false;
        }

        if (mMenuLocked)
        {
            return false;
        }

        if (InputLock.IsLocked(false))
        {
            return false;
        }

        MenuType requestedMenuType = GetMenuTypeFromString(_type);

        if (IsMenuUnlocked(requestedMenuType))
        {
            FightClubController fightClubRef = UIManager.Instance.TryGetScreen<FightClubController>();
            if (fightClubRef != null && fightClubRef.isLeaveAlreadyConfirmed == false)
            {
                bool goingHome = requestedMenuType == MenuType.Main;
                bool willLeaveMatch = fightClubRef.CheckAndShowWarning(goingHome);

                if (willLeaveMatch)
                {
                    fightClubRef.postLeaveActionType = requestedMenuType;
                    fightClubRef.postLeaveActionScreenInfo = inf;
                    FightClubController.onPostLeaveActionWithType += DoChangeMenuRout;
                    return false;
                }
            }
        }

        retVal = true;
        DoChangeMenuRout(requestedMenuType, inf, _screen_name_to_wait);

        return retVal;
    }

    /// <summary>
    /// Closes any tooltip, then starts the change. Callers that reach this directly, such as the
    /// fight club post-leave event, skip the gates in OnClickButtonScreenInfo.
    /// </summary>
    public void DoChangeMenuRout(MenuType menu_type, UIScreen.ScreenInfo inf, string _screen_name_to_wait = null)
    {
        UIToolTipController.Instance.CloseIfOpen();
        StartCoroutine(DoMenuChange(menu_type, inf, _screen_name_to_wait));
    }

    public void DeepLinkToPVPHub()
    {
        DeepLinkManager.Instance.JumpToPvPTournament();
        DeepLinkManager.Instance.StartDeepLinkJump(true);
    }

    /// <summary>
    /// Stays subscribed across pops until the pending top screen is the main menu stack root, then
    /// hides the indicator and removes itself.
    /// </summary>
    void RemoveWaitIndicatorOnPopComplete(UIScreen screen)
    {
        if (UIManager.Instance.PendingTopScreen() is MainMenuStackRoot)
        {
            ICWaitIndicator.Instance.HideWithoutInputlock();
            UIManager.Instance.onScreenPopped -= RemoveWaitIndicatorOnPopComplete;
        }
    }

    void HandleButtonNavigation(UIScreen.ScreenInfo inf)
    {
        if (usingStackFlag)
        {
            // On low-end devices a wait indicator covers the pop back to the root and is removed
            // by RemoveWaitIndicatorOnPopComplete.
            if(KFFLODManager.IsLowEndDevice())
            {
                ICWaitIndicator.Instance.ShowWithoutInputlock();
                UIManager.Instance.onScreenPopped += RemoveWaitIndicatorOnPopComplete;
            }

            UIManager.Instance.QueuePopToScreen<MainMenuStackRoot>();
        }

        // Released on a later Update by CheckActivatedMenuActivity, which turns it off once no
        // registered menu is still tweening in.
        mMenuLocked = true;
        ActivatedMenu = temp_menu_type;
        // Choosing the menu that already has focus pushes nothing.
        if (CurrentForcusedMenu != temp_menu_type)
        {
            // Input moves from the previously focused menu to the new one.
            MenuBaseScript mb = GetMenuBase(CurrentForcusedMenu);
            if (mb != null)
            {
                mb.EnableRaycaster(false);
            }

            mb = GetMenuBase(temp_menu_type);
            if (mb != null)
            {
                mb.EnableRaycaster(true);
            }

            int mt_idx = (int)(temp_menu_type);
            // Resets only the focused menu; OverlapMenus keeps its entries.
            if (this.GetCurrentMenu() != MenuType.Main)
            {
                this.RevertCurrentFocusedToMain();
            }

            string prefab_id = null;

            // The loop does not break, so with duplicate entries the last match wins, whereas
            // GetPrefabID returns the first.
            foreach (MenuTypePrefabs tp in DynamicPrefabs)
            {
                if (tp.menuType == temp_menu_type)
                {
                    prefab_id = tp.prefabID;
                }
            }
            // An unlisted menu's screen is named as MenuType says: the menu's name and "_Screen".
            prefab_id = prefab_id ?? (UIPrefabs.GetPrefab(temp_menu_type + "_Screen") != null ? temp_menu_type + "_Screen" : null);

            if (prefab_id != null)
            {
                // A missing info object is replaced with a new one so defaults can be added.
                UIScreen.ScreenInfo temp_inf = (inf == null) ? new UIScreen.ScreenInfo() : inf;

                // The store opens on the Offers tab unless the caller chose a tab.
                if(temp_menu_type == MenuType.Store)
                {
                    if(!temp_inf.KeyExists("tab"))
                    {
                        temp_inf.Add("tab", StoreMain.TabType.Offers);
                    }
                }

                // Reopening the roster clears the active roster tab's requirement filters and
                // flags it for a full rebuild.
                if(temp_menu_type == MenuType.Roster)
                {
                    TabActionController tabController = UITabManager.GetActiveTab<RosterInventoryController, RosterHubController>();
                    if(tabController != null)
                    {
                        RosterInventoryController rosterController = tabController as RosterInventoryController;
                        rosterController.mRequiredSSGroupIDs = null;
                        rosterController.mSSStableRequirements = null;
                        rosterController.FlagForFullRefresh();
                    }
                }

                UIManager.Instance.QueuePush(prefab_id, temp_inf);
            }
        }
        //switching to the current menu with stack flag on
        //this is an extra restoring logic for main menu stack restoration
        //it shouldn't realistically happen
        else if (usingStackFlag && CurrentForcusedMenu == temp_menu_type)
        {
            int mt_idx = (int)(temp_menu_type);
            MenuBaseScript mb = mMenus[mt_idx];
        }
    }

    /// <summary>
    /// Returns the first matching entry or null, without the "_Screen" naming fallback that
    /// HandleButtonNavigation uses.
    /// </summary>
    public string GetPrefabID(MenuType _menu)
    {
        foreach (MenuTypePrefabs tp in DynamicPrefabs)
        {
            if (tp.menuType == _menu)
            {
                return tp.prefabID;
            }
        }

        return null;
    }

    public void HandleBackButtonTransition()
    {
        int currScreenCnt = UIManager.Instance.ScreenCount;
    }

    /// <summary>
    /// Queues one pop of the UI stack and clears the top-icon override.
    /// </summary>
    public void HandleBackButtonStack()
    {
        int currScreenCnt = UIManager.Instance.ScreenCount;
        
        UIManager.Instance.QueuePop();

		if(OverrideCurrentFocusedMenuForTopIcon)
		{
			OverrideCurrentFocusedMenuForTopIcon = false;
		}
    }

    public void HideMenuIfShowing()
    {
        if (CheckMenuStatus() == BottomMenuStatus.Show)
        {
            HideBottomMenuButtons();
        }
    }

    /// <summary>
    /// This ignore the menu stack and actually open the actual menu
    /// Only for menus that are based on deeplinks
    /// </summary>
    /// <param name="_type"></param>
    public void MenuForceOpen(MenuType _type)
    {
        MenuForceOpen(_type.ToString()); //need toString() because MenuForceOpen(string _type) does a GetMenuTypeFromString(_type)
    }

    /// <summary>
    /// This ignore the menu stack and actually open the actual menu
    /// Only for menus that are based on deeplinks
    /// </summary>
    /// <param name="_type"></param>
    public void MenuForceOpen(string _type)
    {
        // Skips the lock, input and unlock checks that the other show paths use. A top-layer
        // target hides every top-layer menu, itself included, then shows with its inherited depth;
        // any other menu is shown at depth 0 without hiding anything.
        MenuType menu_type = GetMenuTypeFromString(_type);
        int mt_idx = (int)(menu_type);
        MenuBaseScript mb = mMenus[mt_idx];
        if (mb != null)
        {
            if (IsTopLayerMenu(menu_type))
            {
                CurrentTopMenu = menu_type;
            }

            if (IsTopLayerMenu(menu_type))
            {
                foreach (MenuBaseScript t_mb in TopLayerMenues)
                {
                    if (t_mb == null)
                        continue;
                    t_mb.Hide();
                }
                mb.ShowMenuWithLayerDepthForceTween(mb.InheritedCount);
            }
            else
            {
                mb.ShowMenuWithLayerDepthForceTween(0);
            }
        }
    }

    /// <summary>
    /// Hide other menus, but show the Hide Tween
    /// </summary>
    /// <param name="_type"></param>
    public void ShowSingleMenuAndHideCurrentMenu(string _type)
    {
        // Hides the current menu and keeps the input lock check, as the MenuType overload does.
        ShowSingleMenu(_type, true, false);
    }

    public void ShowSingleMenuAndHideCurrentMenu(MenuType _type)
    {
        ShowSingleMenu(_type, true);
    }

    /// <summary>
    /// Keep the current visible state, and push the new menu on top
    /// </summary>
    /// <param name="_type"></param>
    public void ShowSingleMenuOverlapOnExistingMenu(string _type)
    {
        ShowSingleMenu(_type, false, false);
    }

    /// <summary>
    /// Keep the current visible state, and push the new menu on top
    /// </summary>
    /// <param name="_type"></param>
    public void ShowSingleMenuOverlapOnExistingMenu(MenuType _type)
    {
        ShowSingleMenu(_type, false);
    }

    public bool ShowIndependentMenu(MenuType _menu)
    {
        return ShowIndependentMenu(_menu.ToString());
    }

    /// <summary>
    /// Refuses while menus or input are locked, or when the type is already the top overlap menu.
    /// The type is pushed even with no scene script, and repeats are allowed when not adjacent:
    /// opening A, B, then A gives [A, B, A].
    /// </summary>
    public bool ShowIndependentMenu(string _type)
    {
        if (mMenuLocked)
        {
            return false;
        }

        if (InputLock.IsLocked(false))
        {
            return false;
        }


        MenuType menutype = GetMenuTypeFromString(_type);
        MenuType current_type = MenuType.None;
        if (OverlapMenus != null)
        {
            if (OverlapMenus.Count > 0)
            {
                current_type = OverlapMenus[OverlapMenus.Count - 1];
            }
        }

        if (current_type == menutype)
        {
            return false;
        }


        if (IsMenuUnlocked(menutype) == false)
        {
            HandleOnClickLockedMenu(menutype);
            return false;
        }

        mMenuLocked = true;
        ActivatedMenu = menutype;
        MenuBaseScript mb = mMenus[(int)menutype];
        if (mb != null)
        {
            mb.ForceShow();
        }
        OverlapMenus.Add(menutype);

        return true;
    }

    public void RevertCurrentFocusedToMain()
    {
        this.CurrentForcusedMenu = MenuType.Main;
    }

    public void ShowSingleMenu(MenuType _type, bool _hide_current_menu = false)
    {
        ShowSingleMenu(_type.ToString(), _hide_current_menu, false);
    }

    /// <summary>
    /// Returns silently when the type is already focused. The lock is set even when the slot has no
    /// script; Update then clears it because nothing was registered. The current menu is hidden
    /// only when asked and when it is not Main.
    /// </summary>
    public void ShowSingleMenu(string _type, bool _hide_current_menu = false, bool _ignoreInputLock = false)
    {
        if (mMenuLocked)
        {
            return;
        }

        if (!_ignoreInputLock && InputLock.IsLocked(false))
        {
            return;
        }

        MenuType menutype = GetMenuTypeFromString(_type);
        if (CurrentForcusedMenu == menutype) //Under other Tab
        {
            return;
        }

        if (IsMenuUnlocked(menutype) == false)
        {
            HandleOnClickLockedMenu(menutype);
            return;
        }

        mMenuLocked = true;

        ActivatedMenu = menutype;
        MenuBaseScript mb = mMenus[(int)menutype];
        if (mb != null)
        {
            if (_hide_current_menu && CurrentForcusedMenu != MenuType.Main)
            {
                HideMenu(CurrentForcusedMenu);
            }

            mb.ShowMenuWithLayerDepth(0);
        }
    }

    public void ShowTabMenu(MenuType _type)
    {
        ShowTabMenu(_type.ToString());
    }

    /// <summary>
    /// Unlike ShowSingleMenu, this does not skip the already-focused menu. Tab menus use
    /// ShowTabMenu; others show at depth 0.
    /// </summary>
    public void ShowTabMenu(string _type)
    {
        if (mMenuLocked)
        {
            return;
        }

        if (InputLock.IsLocked(false))
        {
            return;
        }

        MenuType menutype = GetMenuTypeFromString(_type);
        if (IsMenuUnlocked(menutype) == false)
        {
            HandleOnClickLockedMenu(menutype);
            return;
        }

        MenuBaseScript mb = mMenus[(int)menutype];
        if (mb != null)
        {
            mMenuLocked = true;
            ActivatedMenu = menutype;

            if (false == mb.IsTabMenu)
            {
                mb.ShowMenuWithLayerDepth(0);
            }
            else
            {
                mb.ShowTabMenu();
            }
        }
    }

    /// <summary>
    /// Pops one overlap menu if there is any. Otherwise it hides the focused menu and replays the
    /// previous trace, MenuHistory[1], root to leaf, forcing an input unlock before each inactive
    /// menu is shown. History entries were built from scripts in mMenus, so those slots hold
    /// scripts. If none of the shows recorded history, the trace ending at the last replayed menu
    /// is recorded here.
    /// </summary>
    public void BackToPreviousMenu()
    {
        if (mMenuLocked)
        {
            return;
        }

        if (InputLock.IsLocked(false))
        {
            return;
        }

        { //Overwrap menus
            if (OverlapMenus.Count > 0)
            {
                int current_overwrap_menu_index = OverlapMenus.Count - 1;
                MenuBaseScript mb = GetMenuBase(OverlapMenus[current_overwrap_menu_index]);
                if (mb != null)
                {
                    mb.ForceHide();
                }

                OverlapMenus.RemoveAt(current_overwrap_menu_index);
                return;
            }
        }

        if (CurrentForcusedMenu != MenuType.Main)
        {
            HideMenu(CurrentForcusedMenu);
        }

        int hist_check = MenuHistoryID;
        //go back to last layer
        if (MenuHistory.Count > 1)
        {
            MenuType[] trace_hist = MenuHistory[1];
            MenuType lastMenu = mHOME_MENU;

            foreach (MenuType mt in trace_hist)
            {
                lastMenu = mt;
                if (!mMenus[(int)mt].IsActive)
                {
                    InputLock.ForceUnlock();
                    ShowSingleMenu(mt);
                }
            }

            if (hist_check == MenuHistoryID)
            {
                SetMenuHistory(lastMenu);
            }
        }

    }
    
    /// <summary>
    /// Pops one overlap menu if there is any. Otherwise it does nothing at Main, and goes home from
    /// a top-layer menu or when the parent has no script. A tab menu whose current tab is Main
    /// climbs one extra level: for tab menu T under P, the target becomes P's parent.
    /// </summary>
    public void BackToAboveLayerMenu()
    {
        if (mMenuLocked)
        {
            return;
        }

        if (InputLock.IsLocked(false))
        {
            return;
        }

        { //Overwrap menus
            if (OverlapMenus.Count > 0)
            {
                int current_overwrap_menu_index = OverlapMenus.Count - 1;
                MenuBaseScript mb = GetMenuBase(OverlapMenus[current_overwrap_menu_index]);
                if (mb != null)
                {
                    mb.ForceHide();
                }

                OverlapMenus.RemoveAt(current_overwrap_menu_index);
                return;
            }
        }

        MenuType current_type = CurrentForcusedMenu;
        if (current_type == MenuType.Main)
        {
            return;
        }

        if (IsTopLayerMenu(CurrentForcusedMenu))
        {
            OnClickButton(mHOME_MENU);
            return;
        }

        MenuBaseScript cm = GetMenuBase(CurrentForcusedMenu);
        MenuType target_type = cm.MenuParent;
        MenuBaseScript target_menu = GetMenuBase(target_type);

        //test for tab menu
        if (cm.IsTabMenu)
        {
            if (cm.GetCurrentTabMenu == MenuType.Main)
            {
                cm = GetMenuBase(target_type);
                target_type = cm.MenuParent;
                target_menu = GetMenuBase(target_type);
            }
        }

        if (IsTopLayerMenu(CurrentForcusedMenu))
        {
            OnClickButton(mHOME_MENU);
            return;
        }

        if (target_menu != null)
        {
            ShowSingleMenu(target_type, true);
        }
        else
        {
            OnClickButton(mHOME_MENU);
            return;
        }
    }

    /// <summary>
    /// Main is ignored here; the MenuType overload has no such guard.
    /// </summary>
    public void HideMenu(string _type)
    {
        MenuType menutype = GetMenuTypeFromString(_type);
        if (menutype == MenuType.Main)
        {
            return;
        }

        HideMenu(menutype);
    }

    public bool HideMenu(MenuType _type)
    {
        MenuBaseScript mb = GetMenuBase(_type);
        if (mb == null)
        {
            return false;
        }

        mb.Hide();
        return true;
    }

    /// <summary>
    /// Does nothing, and the countdown pauses, while Gacha is locked. Each frame subtracts
    /// deltaTime; at or below 0, the timer resets to 60 and the loot count is set to the active
    /// gacha token count.
    /// </summary>
    void UpdateLootStackCount()
    {
        if (IsMenuUnlocked(MenuType.Gacha) == false)
        {
            return;
        }

        timeTillUpdateLootStackCount -= Time.deltaTime;
        if (timeTillUpdateLootStackCount > 0)
            return;

        timeTillUpdateLootStackCount = 60;

        StackCountManager.Instance.Set(StackCountType.Stack_Loot, PlayerInfoScript.Instance.SaveData.ResourcesData.GetActiveGachaTokenCount());
    }

    #region Stack Spawner
    StackBubbleSpawner GetStackIndexFromMenuType(MenuType _menu)
    {
        StackBubbleSpawner spawner;
        if (stackSpawnerDict.TryGetValue(_menu, out spawner))
        {
            return spawner;
        }

        return null;
    }
    #endregion

    /// <summary>
    /// The lock is recomputed every frame before the loot countdown advances.
    /// </summary>
    void Update()
    {
        CheckActivatedMenuActivity();
        
        UpdateLootStackCount();
    }

    public MenuBaseScript Debug_GetCurrentScreenInfo()
    {
        return mMenus[(int)CurrentForcusedMenu];
    }    

    /// <summary>
    /// Decides from UIManager's top non-overlay screen, not from the screen passed in: the bar
    /// shows at the main menu root or chat and hides elsewhere. With no such screen, nothing
    /// changes.
    /// </summary>
    void OnScreenPostUpdateProcess(UIScreen screen)
    {
        if (UIManager.HasInstance)
        {
            UIScreen painted = UIManager.Instance.GetNonOverlayPopupTopScreen();
            if (painted != null)
            {
                bool atMenuRoot = (painted.m_PrefabShortName == "frontEnd_main_menu_root" || painted.m_PrefabShortName == "frontEnd_chat");
                if (atMenuRoot)
                {
                    ShowBottomMenuButtons();
                }
                else
                {
                    HideMenuIfShowing();
                }
            }
        }
    }

    /// <summary>
    /// The effect is spawned under the button, then moved onto the particle canvas and given that
    /// canvas's layer.
    /// </summary>
    void ButtonStackVFX(GameObject buttonStack)
    {
        GameObject buttonStackVfx = buttonStack.transform.InstantiateAsChild(ButtonStackVfxPrefab);
        buttonStackVfx.transform.SetParent(ParticleCanvasController.Instance.transform);
        buttonStackVfx.ChangeLayer(ParticleCanvasController.Instance.gameObject.layer);
    }

    void DelayBrightenGlobalBG()
    {
        GlobalBGScreenFadeController.Instance.BrightenPanel(null, delayToBright: 0.2f);
    }

    public void SetLoadingSpinnerActive(bool _tf)
    {
        if (Spinner_Root != null)
        {
            Spinner_Root.SetActive(_tf);
        }
    }

    /// <summary>
    /// Waits for the chat manager, then every second pushes the faction channel's active help count
    /// to Stack_AllianceHelp and toggles the badge. The badge label changes only while the count is
    /// above 0. The cast throws if the faction channel is not a FactionChatChannel.
    /// </summary>
    IEnumerator UpdateAllianceHelpRemaining()
    {
        WaitForSeconds wait = new WaitForSeconds(1f);

        while(ChatChannelManager.HasInstance == false)
        {
            yield return wait;
        }

        int activeCnt = 0;
        FactionChatChannel channel = (FactionChatChannel)ChatChannelManager.Instance.GetChannel(ChatChannelType.FACTION);
        while (true)
        {
            activeCnt = channel.GetActiveHelpEntryCount();

            StackCountManager.Instance.Set(StackCountType.Stack_AllianceHelp, activeCnt);

            if (helpNotificationCountBadge)
            {
                var bActive = activeCnt > 0;
                helpNotificationCountBadge.SetActive(bActive);
                if (bActive && helpNotificationCountBadgeLabel)
                    helpNotificationCountBadgeLabel.text = activeCnt.ToString();
            }

            yield return wait;
        }
    }

    /// <summary>
    /// Spawns one presentation under the root node and populates it with the amount when the prefab
    /// has a MapExperienceController.
    /// </summary>
    public void CreateMapExpPresentation(int _amount)
    {
        GameObject temp = FactionXP_RootNode.InstantiateAsChild(FactionXP_prefab);        
        MapExperienceController mec = temp.GetComponent<MapExperienceController>();
        if (mec != null)
        {
            mec.Populate(1f, _amount, MapExperienceController.RewardType.None, Vector3.zero);
        }

    }

    /// <summary>
    /// Returns the target's world position, or Vector3.zero when that slot is empty.
    /// </summary>
    public Vector3  GetMapExpMenuItemPosition(MapExperienceType _type)
    {
        int i = (int)_type;
        if (nodeMapExperienceTargetRoot[i] != null)
        {
            return nodeMapExperienceTargetRoot[i].transform.position;
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Plays only while the bar is not in Show status, so individual items animate only while the
    /// full bar is away.
    /// </summary>
    public void OpenMapExpMenuItem(MapExperienceType _type)
    {
        if (BottomMenuController.Instance.CheckMenuStatus() != BottomMenuStatus.Show)
        {
            int i = (int)_type;
            if (showMapExperienceTweens[i] != null)
            {
                showMapExperienceTweens[i].Play();
            }
        }
    }

    public void CloseMapExpMenuItem(MapExperienceType _type)
    {
        if (BottomMenuController.Instance.CheckMenuStatus() != BottomMenuStatus.Show)
        {
            int i = (int)_type;
            if (hideMapExperienceTweens[i] != null)
            {
                hideMapExperienceTweens[i].Play();
            }
        }
    }

    /// <summary>
    /// With closeIfGachaOnTop true, any gacha detail screen on the stack is affected; with false,
    /// only one that is on top. Either way, the preview's parent object is deactivated.
    /// </summary>
    public void DisableGachaActorCam(bool closeIfGachaOnTop)
    {
        GachaDetailController ctrl = null;
        if(closeIfGachaOnTop)
        {
            if(UIManager.Instance.TryGetScreen<GachaDetailController>() != null)
            {
                ctrl = UIManager.Instance.TryGetScreen<GachaDetailController>();
            }
        }
        else if(UIManager.Instance.TopScreen() as GachaDetailController)
        {
            ctrl = UIManager.Instance.TopScreen() as GachaDetailController; 
        }

        if(ctrl != null && ctrl.SSPreviewController != null)
        {
            ctrl.SSPreviewController.transform.parent.gameObject.SetActive(false);
        }
    }

	//chat menu
	void SetMiniChat(ChatEntryInfo entry)
	{
		miniChatEntry = entry;
		MiniChatText.text = miniChatEntry.UserName + ": " + miniChatEntry.GetMessageWithPlayerBlocking();
	}

    void OnGlobalChatClear()
    {
        MiniChatText.text = string.Empty;
    }

	/// <summary>
	/// Only additions reported at a position above 0 update the preview, and only when the sender
	/// is not blocked.
	/// </summary>
	void OnGlobalChatAdd(ChatEntryInfo chatInfo, int where)
	{
		if(where > 0)
		{
			//if blocked do nothing
			if(!PlayerInfoScript.Instance.SaveData.PlayerData.IsUserBlocked(chatInfo.UDID))
			{
				//update mini chat
				SetMiniChat(chatInfo);
			}
		}
	}

	/// <summary>
	/// Redraws the same entry so its text reflects the new block state, but only when the change
	/// concerns that entry's sender.
	/// </summary>
	void UpdateMiniChatOnBlockChange(string uuid)
	{
		//"reset" the mini chat
		if(miniChatEntry != null && miniChatEntry.UDID == uuid)
		{
			SetMiniChat(miniChatEntry);
		}
	}

    public void LockExpandButton(bool isLocked)
    {
        isExpandLocked = isLocked;
    }
}
