/*
 * Drives the roster's weapon cache screen: a scrolling grid of the player's weapons with sort and
 * filter dropdowns, a focused-weapon panel, and four modes for browsing, improving, equipping and
 * comparing. The full list is built from the save data's weapon dictionary into tile cells,
 * sorted, and then filtered into a display list that the multi-view scroller shows. SetMenuMode
 * switches which layout blocks are shown, adjusts the filters for the new mode, and rebinds the
 * scroller. Equip, drop, upgrade and cache-expansion requests go through static helpers that send
 * a blocking server operation; their callbacks patch local state and refresh the view. Sort type,
 * reverse flag and filter flags are static, so they are shared by every instance of this screen.
 */
using MisaFen;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tab screen for the weapon cache. It holds the currently focused weapon and the current mode, and
/// keeps the master and display tile lists in step with the save data.
/// </summary>
public class WeaponCacheTabController : UITabScreen
{
    public const string prefabName = "frontEnd_roster_weaponTabScreen";

    public const string infoFocusedCharacter = "focusedCharacter";

    public const string infoEquippedWeapon = "equippedWeapon";

    public const string infoStartMode = "startMode";

    /// <summary>
    /// Sort key shared across instances of the screen; its value also picks which dropdown entry
    /// shows as selected.
    /// </summary>
    private static WeaponCacheTabController.SortType mSortType = WeaponCacheTabController.SortType.Talent;

    /// <summary>
    /// One flag per FilterType entry, indexed by that enum (0–4 colors, 5 New, 6 Unequipped); a set
    /// flag narrows the display list.
    /// </summary>
    private static bool[] mFilters = new bool[7];

    /// <summary>
    /// False gives descending order in every comparator. True flips the main sort key and every
    /// tie-break key.
    /// </summary>
    private static bool mReverseSort = false;

    /// <summary>
    /// Seconds the XP fill bar takes to ease from its shown value to the previewed one.
    /// </summary>
    public const float XpPresentationTime = 0.4f;

    /// <summary>
    /// Starts as UNKNOWN so that the first SetMenuMode call made from Populate never hits the
    /// same-mode early return.
    /// </summary>
    private WeaponCacheTabController.WeaponMenuMode menuMode = WeaponCacheTabController.WeaponMenuMode.UNKNOWN;

    /// <summary>
    /// After PopulateWeaponList this refers to the save data's own weapon dictionary, so its Count
    /// follows drops and additions made there.
    /// </summary>
    private Dictionary<string, WeaponItem> weapons = new Dictionary<string, WeaponItem>();

    [Header("Focused Weapon Info")]
    [SerializeField]
    private TMPro.LORNETIATextMeshProUGUI valName;

    [SerializeField]
    private TMPro.LORNETIATextMeshProUGUI val_EffectList;

    [SerializeField]
    private TMPro.LORNETIATextMeshProUGUI[] valEffects;

    [SerializeField]
    private TMPro.LORNETIATextMeshProUGUI valSlotCount;

    [SerializeField]
    private GameObject focusedBar;

    [SerializeField]
    private MultiViewScrollerController mMultiScroller;

    [SerializeField]
    private Image imgEquippedCharacter;

    [SerializeField]
    private GameObject weaponAttachPoint;

    [Header("Default Bar")]
    [SerializeField]
    private UIButtonArtSpawner equipButtonArt;

    [SerializeField]
    private UIButtonArtSpawner impButtonArt;

    [SerializeField]
    private UIButtonArtSpawner dropButtonArt;

    [SerializeField]
    private UIButtonArtSpawner compareButtonArt;

    [SerializeField]
    private GameObject favoriteButtonRoot;

    [SerializeField]
    private GameObject favoriteOn;

    [SerializeField]
    private GameObject favoriteOff;

    [Header("Sorting Bar")]
    [SerializeField]
    private GameObject goSortRoot;

    [Header("Weapon Equip")]
    [SerializeField]
    private GameObject goEquipRequirement;

    [SerializeField]
    private TMPro.LORNETIATextMeshProUGUI valEquipRequirement;

    [Header("Weapon Compare")]
    [SerializeField]
    private GameObject prefabCompare;

    [SerializeField]
    private GameObject goCompareRoot;

    [SerializeField]
    private GameObject goCompareBlank;

    /// <summary>
    /// Slot 0 shows the focused weapon and slot 1 the comparison target; PopulateCompareLayout
    /// fills both.
    /// </summary>
    private WeaponCacheCompareTileScript[] compareTiles;

    [Header("Weapon Improve")]
    [SerializeField]
    private TMPro.LORNETIATextMeshProUGUI valImproveLv;

    [SerializeField]
    private UIButtonArtSpawner improveButtonSpawner;

    [SerializeField]
    private TMPro.LORNETIATextMeshProUGUI valImproveCost;

    [SerializeField]
    private TMPro.LORNETIATextMeshProUGUI valImproveDescription;

    [SerializeField]
    private Image imgLevelFillbar;

    [SerializeField]
    private Button improveButton;

    /// <summary>
    /// Color passed to the effect preview for values that change at the previewed level.
    /// </summary>
    [SerializeField]
    private string colImprove = "#00FF00";

    [Header("Warning")]
    [SerializeField]
    private GameObject goWarning;

    [SerializeField]
    private GameObject[] goWarningBackgrounds;

    [SerializeField]
    private TMPro.LORNETIATextMeshProUGUI valWarning;

    [Header("GetWeapons")]
    [SerializeField]
    private GameObject weaponButton_Top;

    [SerializeField]
    private GameObject weaponButton_Corner;

    [SerializeField]
    private StackBubbleSpawner weaponButton_Top_StackSpawner;

    [SerializeField]
    private StackBubbleSpawner weaponButton_Corner_StackSpawner;

    [Header("DropDown")]
    [SerializeField]
    private DropDownControllerScript sortDropDown;

    [SerializeField]
    private DropDownFilterControllerScript filterDropDown;

    [SerializeField]
    private GameObject sortArrow;

    [Header("Favorite Tooltip")]
    [SerializeField]
    private UIToolTipController.Config tooltipFavoriteConfig;

    [SerializeField]
    private GameObject tooltipFavoriteTarget;

    [Header("Weapon Tooltip")]
    [SerializeField]
    private UIToolTipController.Config tooltipEquipConfig;

    [SerializeField]
    private GameObject tooltipEquipPrefab;

    /// <summary>
    /// Tooltip component shown over an armed character tile in EQUIP mode; null when no tile is
    /// armed.
    /// </summary>
    private WeaponEquipTooltip tooltipEquip;

    [Header("Flexible Blocks")]
    [SerializeField]
    private GameObject[] FlexBlocks;

    /// <summary>
    /// Expanded heights used by SpacingCo, looked up by the block's index in FlexBlocks.
    /// </summary>
    [SerializeField]
    private float[] FlexBlockHeights;

    [SerializeField]
    private GameObject SortBarBlock;

    [SerializeField]
    private GameObject SortBarInstructionBlock;

    [SerializeField]
    private GameObject ImproveBlock;

    [SerializeField]
    private GameObject EquipRequirementBlock;

    [SerializeField]
    private GameObject EquipBlock;

    [SerializeField]
    private GameObject WarningMessageBlock;

    [SerializeField]
    private GameObject ButtonBarBlock;

    [SerializeField]
    private GameObject CompareBlock;

    [SerializeField]
    private GameObject CurrentWeaponBlock;

    [Header("Tweens")]
    [SerializeField]
    private UITweenController hideScrollerContentTween;

    [SerializeField]
    private UITweenController showScrollerContentTween;

    /// <summary>
    /// Every owned weapon as a tile cell, in current sort order. Selection, favorite, new and
    /// equipped flags live on these cells.
    /// </summary>
    private List<WeaponTileCell> mMasterList;

    /// <summary>
    /// Subset of mMasterList that survives the filters and mode rules; this is what the scroller is
    /// given outside EQUIP mode.
    /// </summary>
    private List<WeaponTileCell> mDispList;

    private List<WeaponCharacterSelectTileCell> mCharacterList;

    /// <summary>
    /// Character cells whose class matches the focused weapon, built when entering EQUIP mode.
    /// </summary>
    private List<MultiViewScrollerData> mCharacterDispList;

    /// <summary>
    /// Character picked as the equip target; cleared by CancelEquipReadyState.
    /// </summary>
    private WrestlerItem targetCharacter;

    /// <summary>
    /// Weapon shown in the focused panel and acted on by equip, drop, favorite and improve. Null
    /// means nothing is focused.
    /// </summary>
    private WeaponItem currentWeapon;

    private WeaponItem compareWeapon;

    /// <summary>
    /// Weapon whose preview tile is currently built under weaponAttachPoint, so the tile is not
    /// rebuilt when the focus is unchanged.
    /// </summary>
    private WeaponItem displayedWeapon;

    /// <summary>
    /// Display cell of the focused weapon, set when RefreshList removes it from the display list in
    /// IMPROVE or COMPARE mode.
    /// </summary>
    private WeaponTileCell upgradeTargetCell;

    /// <summary>
    /// Until OnIntroFinished sets this, FlexBlock toggles blocks at once instead of animating them.
    /// </summary>
    private bool introComplete = false;

    /// <summary>
    /// True while preUnequippedFilterState holds the filters saved on entering IMPROVE or COMPARE,
    /// so that leaving the mode can restore them.
    /// </summary>
    private bool FilterStateStored;

    private bool[] preUnequippedFilterState;

    /// <summary>
    /// Set by UpdataWeaponUpgrade when the selected material already reaches the weapon's max
    /// level; it then blocks further selections.
    /// </summary>
    private bool maxLevel;

    /// <summary>
    /// Level the focused weapon would reach with the current selection, capped at its max level.
    /// </summary>
    private int newLevel;

    /// <summary>
    /// Soft-currency cost of the previewed upgrade. OnTapImproveProceed and OpenWeaponUpgradeModal
    /// use it as last computed.
    /// </summary>
    private int upgradeCost;

    private Coroutine coXpPresentation;

    /// <summary>
    /// Bar value last drawn, with the level in the integer part. The XP animation starts each frame
    /// from here.
    /// </summary>
    private float xpFillValue;

    public WeaponCacheTabController()
    {
    }

    public override void Setup()
    {
        base.Setup();
    }

    public override void OnIntroFinished()
    {
        this.introComplete = true;
    }

    /// <summary>
    /// Closes any open dropdown drawer. Returning false while in EQUIP, IMPROVE or COMPARE makes a
    /// close request step back to MAIN instead of closing the tab; MAIN and UNKNOWN return true.
    /// </summary>
    public override bool CloseScreen()
    {
        if (this.filterDropDown.isOpen)
        {
            this.filterDropDown.CloseDrawer();
        }
        if (this.sortDropDown.isOpen)
        {
            this.sortDropDown.CloseDrawer();
        }
        switch (this.menuMode)
        {
            case WeaponCacheTabController.WeaponMenuMode.EQUIP:
            {
                this.OnTapCancelEquip();
                return false;
            }
            case WeaponCacheTabController.WeaponMenuMode.IMPROVE:
            {
                this.OnTapCancelImprove();
                return false;
            }
            case WeaponCacheTabController.WeaponMenuMode.COMPARE:
            {
                this.OnTapCancelCompare();
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Order matters here. The compare tiles and dropdowns must exist before the lists are built.
    /// RefreshFocusedWeapon needs the weapon list. SetMenuMode runs last so it can filter and bind
    /// the finished display list.
    /// </summary>
    public override void Populate(UIScreen.ScreenInfo info)
    {
        this.targetCharacter = info.TryGet<WrestlerItem>(WeaponCacheTabController.infoFocusedCharacter, null);
        this.currentWeapon = info.TryGet<WeaponItem>(WeaponCacheTabController.infoEquippedWeapon, null);
        WeaponCacheTabController.WeaponMenuMode weaponMenuModeMain = WeaponCacheTabController.WeaponMenuMode.MAIN;
        if (info.KeyExists(WeaponCacheTabController.infoStartMode))
        {
            // The start mode is read only when the key is present, so a screen opened without it
            // lands in MAIN.
            weaponMenuModeMain = info.TryGet<WeaponCacheTabController.WeaponMenuMode>(WeaponCacheTabController.infoStartMode, WeaponCacheTabController.WeaponMenuMode.MAIN);
        }
        // A stock weapon is not treated as a focus. Clearing it lets PopulateWeaponTile focus the
        // first tile shown instead.
        if (this.currentWeapon != null && this.currentWeapon.IsStockWeapon)
        {
            this.currentWeapon = null;
        }
        this.PopulateCompareLayout();
        this.PopulateDropdownMenu();
        this.PopulateDropdownFilterMenu();
        this.PopulateWeaponList();
        this.PopulateCharacterList();
        this.RefreshList();
        this.RefreshFocusedWeapon(false);
        this.SetMenuMode(weaponMenuModeMain);
    }

    /// <summary>
    /// Rebuilds everything when a weapon was upgraded elsewhere or the owned count changed while
    /// the tab was out of focus. Otherwise it only refreshes the improve preview when that mode is
    /// open.
    /// </summary>
    public override void OnFocus()
    {
        base.OnFocus();
        // A count mismatch between the cached tiles and the save data means weapons were added or
        // removed elsewhere, so it is handled the same as an upgrade.
        if (this.mMasterList.Count != Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Weapons.Count)
        {
            this.weaponUpgraded = true;
        }
        this.UpdateCacheFullWarning();
        this.UpdateWeaponSlotCount();
        if (this.weaponUpgraded)
        {
            // The flag is consumed here, so one upgrade triggers only one rebuild.
            this.weaponUpgraded = false;
            if (this.currentWeapon != null)
            {
                if (Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Weapons.ContainsKey(this.currentWeapon.UniqueID))
                {
                    // Swaps in the save data's entry for the same UniqueID, so the panel shows
                    // that entry's current level and XP rather than the object held before.
                    this.currentWeapon = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Weapons[this.currentWeapon.UniqueID];
                }
                this.RefreshFocusedWeapon(false);
            }
            this.PopulateWeaponList();
            this.RefreshList();
            if (this.currentWeapon != null)
            {
                this.RefreshSelectedTileStatus(this.currentWeapon.UniqueID);
            }
            if (this.menuMode != WeaponCacheTabController.WeaponMenuMode.MAIN)
            {
                this.SetMenuMode(WeaponCacheTabController.WeaponMenuMode.MAIN);
            }
            else
            {
                // SetMenuMode would return early for MAIN, so the scroller is rebound directly to
                // show the rebuilt list.
                this.mMultiScroller.SetDataAndTween(this.mDispList.ToArray(), this.hideScrollerContentTween, this.showScrollerContentTween, true, new Action(this.ForceScrollerCellSizeSquare));
            }
        }
        else if (this.menuMode == WeaponCacheTabController.WeaponMenuMode.IMPROVE)
        {
            this.UpdataWeaponUpgrade(false);
        }
    }

    public override void OnLostFocus()
    {
        // Closes the equip tooltip and disarms the character tile, so nothing stays armed while
        // another screen is in front.
        this.CancelEquipReadyState();
        base.OnLostFocus();
    }

    /// <summary>
    /// Set through SetWeaponUpgradedFlag or by a count mismatch, and cleared in OnFocus once the
    /// rebuild has run.
    /// </summary>
    public bool weaponUpgraded
    {
        get;
        private set;
    }

    /// <summary>
    /// True when at least one filter flag is set.
    /// </summary>
    public bool IsFilterOn()
    {
        for (int i = 0; i < (int)mFilters.Length; i++)
        {
            if (mFilters[i])
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true when the cell should be hidden. Active flags combine as AND: the cell is hidden
    /// as soon as any active flag rejects it. For example, with Red and New both on, only new red
    /// weapons are kept. The Unequipped flag hides equipped weapons.
    /// </summary>
    public bool IsFiltered(WeaponTileCell _cell)
    {
        for (int i = 0; i < (int)mFilters.Length; i++)
        {
            if (mFilters[i])
            {
                switch (i)
                {
                    case 0:
                    {
                        if (_cell.weaponItem.Weapon.Color != GemType.Red)
                        {
                            return true;
                        }
                        continue;
                    }
                    case 2:
                    {
                        if (_cell.weaponItem.Weapon.Color != GemType.Blue)
                        {
                            return true;
                        }
                        continue;
                    }
                    case 1:
                    {
                        if (_cell.weaponItem.Weapon.Color != GemType.Green)
                        {
                            return true;
                        }
                        continue;
                    }
                    case 3:
                    {
                        if (_cell.weaponItem.Weapon.Color != GemType.Purple)
                        {
                            return true;
                        }
                        continue;
                    }
                    case 4:
                    {
                        if (_cell.weaponItem.Weapon.Color != GemType.Yellow)
                        {
                            return true;
                        }
                        continue;
                    }
                    case 5:
                    {
                        if (!_cell.newItem)
                        {
                            return true;
                        }
                        continue;
                    }
                    case 6:
                    {
                        if (_cell.Equipped)
                        {
                            return true;
                        }
                        continue;
                    }
                    default:
                    {
                        continue;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Rebuilds the master cells from the save data, wires each cell's populate and tap callbacks
    /// to this screen, then sorts. mDispList is only created here, not refilled; RefreshList fills
    /// it.
    /// </summary>
    public void PopulateWeaponList()
    {
        // The old cells are discarded, so a reference to one of them would be stale.
        this.upgradeTargetCell = null;
        if (this.mMasterList == null)
        {
            this.mMasterList = new List<WeaponTileCell>();
        }
        else
        {
            this.mMasterList.Clear();
        }
        if (this.mDispList == null)
        {
            this.mDispList = new List<WeaponTileCell>();
        }
        this.weapons = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Weapons;
        int num = 0;
        foreach (KeyValuePair<string, WeaponItem> weapon in this.weapons)
        {
            // The running index gives each cell its position in dictionary enumeration order; the
            // sort that follows reorders the list.
            WeaponTileCell weaponTileCell = new WeaponTileCell(weapon.Value, num++);
            if (weaponTileCell != null)
            {
                weaponTileCell.DataPopulateCallback = new ScrollerDataBase.DataPopulateDelegate(this.PopulateWeaponTile);
                weaponTileCell.OnTapCallback = new WeaponTileCell.CallbackDelegate(this.OnWeaponTileTapped);
            }
            this.mMasterList.Add(weaponTileCell);
        }
        this.SortMasterList();
        this.UpdateWeaponSlotCount();
    }

    /// <summary>
    /// Orders by class color using fixed weights: Blue 10, Red 9, Green 8, Purple 7, Yellow 6,
    /// anything else 0. By default the result is negated, so Blue comes first and unknown colors
    /// last. For example, Red (9) against Green (8) gives CompareTo 1, negated to -1, so Red sorts
    /// first.
    /// </summary>
    private int classSort(WeaponTileCell a, WeaponTileCell b)
    {
        int num = 0;
        int num1 = 0;
        GemType color = a.weaponItem.Weapon.Color;
        GemType gemType = color;
        switch (gemType)
        {
            case GemType.Red:
            {
                num = 9;
                break;
            }
            case GemType.Green:
            {
                num = 8;
                break;
            }
            case GemType.Blue:
            {
                num = 10;
                break;
            }
            case GemType.Purple:
            {
                num = 7;
                break;
            }
            case GemType.Yellow:
            {
                num = 6;
                break;
            }
            default:
            {
                num = 0;
                break;
            }
        }
        color = b.weaponItem.Weapon.Color;
        gemType = color;
        switch (gemType)
        {
            case GemType.Red:
            {
                num1 = 9;
                break;
            }
            case GemType.Green:
            {
                num1 = 8;
                break;
            }
            case GemType.Blue:
            {
                num1 = 10;
                break;
            }
            case GemType.Purple:
            {
                num1 = 7;
                break;
            }
            case GemType.Yellow:
            {
                num1 = 6;
                break;
            }
            default:
            {
                num1 = 0;
                break;
            }
        }
        int num2 = num.CompareTo(num1);
        return (!WeaponCacheTabController.mReverseSort ? num2 * -1 : num2);
    }

    /// <summary>
    /// Compares weapon levels; by default the higher level comes first.
    /// </summary>
    private int levelSort(WeaponTileCell a, WeaponTileCell b)
    {
        int level = (int)a.weaponItem.Level;
        int num = (int)b.weaponItem.Level;
        int num1 = level.CompareTo(num);
        return (!WeaponCacheTabController.mReverseSort ? num1 * -1 : num1);
    }

    /// <summary>
    /// Compares weapon rarity values; by default the higher rarity comes first.
    /// </summary>
    private int raritySort(WeaponTileCell a, WeaponTileCell b)
    {
        int rarity = a.weaponItem.Weapon.Rarity;
        int rarity1 = b.weaponItem.Weapon.Rarity;
        int num = rarity.CompareTo(rarity1);
        return (!WeaponCacheTabController.mReverseSort ? num * -1 : num);
    }

    /// <summary>
    /// Compares Talent(); by default the higher talent comes first.
    /// </summary>
    private int powerSort(WeaponTileCell a, WeaponTileCell b)
    {
        int num = a.weaponItem.Talent();
        int num1 = b.weaponItem.Talent();
        int num2 = num.CompareTo(num1);
        return (!WeaponCacheTabController.mReverseSort ? num2 * -1 : num2);
    }

    /// <summary>
    /// Two-key sort: talent first, then class color within each run of equal talent. List.Sort is
    /// not stable, so the tie-break is applied by cutting the list into runs and sorting each run
    /// separately.
    /// </summary>
    private void PowerSorting()
    {
        this.mMasterList.Sort(new Comparison<WeaponTileCell>(this.powerSort));
        List<List<WeaponTileCell>> weaponTileCells = new List<List<WeaponTileCell>>();
        List<WeaponTileCell> weaponTileCells1 = null;
        // The -1 sentinel makes the first cell open a new run. Each time the talent value changes,
        // a new run starts, so runs hold consecutive equal talents.
        int num = -1;
        foreach (WeaponTileCell mMasterList in this.mMasterList)
        {
            int num1 = mMasterList.weaponItem.Talent();
            if (num != num1)
            {
                num = num1;
                weaponTileCells1 = new List<WeaponTileCell>();
                weaponTileCells.Add(weaponTileCells1);
            }
            weaponTileCells1.Add(mMasterList);
        }
        this.mMasterList.Clear();
        foreach (List<WeaponTileCell> weaponTileCells2 in weaponTileCells)
        {
            weaponTileCells2.Sort(new Comparison<WeaponTileCell>(this.classSort));
            this.mMasterList.AddRange(weaponTileCells2);
        }
    }

    /// <summary>
    /// Three-key sort: level, then class color within a level, then rarity within a level-and-color
    /// run. Runs are split wherever the key changes; this relies on the earlier sort having placed
    /// equal keys next to each other.
    /// </summary>
    private void LevelSorting()
    {
        this.mMasterList.Sort(new Comparison<WeaponTileCell>(this.levelSort));
        List<List<WeaponTileCell>> weaponTileCells = new List<List<WeaponTileCell>>();
        List<WeaponTileCell> weaponTileCells1 = null;
        int num = -1;
        foreach (WeaponTileCell mMasterList in this.mMasterList)
        {
            int level = (int)mMasterList.weaponItem.Level;
            if (num != level)
            {
                num = level;
                weaponTileCells1 = new List<WeaponTileCell>();
                weaponTileCells.Add(weaponTileCells1);
            }
            weaponTileCells1.Add(mMasterList);
        }
        this.mMasterList.Clear();
        foreach (List<WeaponTileCell> weaponTileCells2 in weaponTileCells)
        {
            weaponTileCells2.Sort(new Comparison<WeaponTileCell>(this.classSort));
            List<List<WeaponTileCell>> weaponTileCells3 = new List<List<WeaponTileCell>>();
            List<WeaponTileCell> weaponTileCells4 = null;
            // GemType.None is the starting sentinel, so the first color met opens a new run.
            GemType none = GemType.None;
            foreach (WeaponTileCell weaponTileCell in weaponTileCells2)
            {
                GemType color = weaponTileCell.weaponItem.Weapon.Color;
                if (none != color)
                {
                    none = color;
                    weaponTileCells4 = new List<WeaponTileCell>();
                    weaponTileCells3.Add(weaponTileCells4);
                }
                weaponTileCells4.Add(weaponTileCell);
            }
            foreach (List<WeaponTileCell> weaponTileCells5 in weaponTileCells3)
            {
                weaponTileCells5.Sort(new Comparison<WeaponTileCell>(this.raritySort));
                this.mMasterList.AddRange(weaponTileCells5);
            }
        }
    }

    /// <summary>
    /// Three-key sort: rarity, then class color, then level, built with the same run-splitting
    /// steps as LevelSorting.
    /// </summary>
    private void RaritySorting()
    {
        this.mMasterList.Sort(new Comparison<WeaponTileCell>(this.raritySort));
        List<List<WeaponTileCell>> weaponTileCells = new List<List<WeaponTileCell>>();
        List<WeaponTileCell> weaponTileCells1 = null;
        int num = -1;
        foreach (WeaponTileCell mMasterList in this.mMasterList)
        {
            int rarity = mMasterList.weaponItem.Weapon.Rarity;
            if (num != rarity)
            {
                num = rarity;
                weaponTileCells1 = new List<WeaponTileCell>();
                weaponTileCells.Add(weaponTileCells1);
            }
            weaponTileCells1.Add(mMasterList);
        }
        this.mMasterList.Clear();
        foreach (List<WeaponTileCell> weaponTileCells2 in weaponTileCells)
        {
            weaponTileCells2.Sort(new Comparison<WeaponTileCell>(this.classSort));
            List<List<WeaponTileCell>> weaponTileCells3 = new List<List<WeaponTileCell>>();
            List<WeaponTileCell> weaponTileCells4 = null;
            GemType none = GemType.None;
            foreach (WeaponTileCell weaponTileCell in weaponTileCells2)
            {
                GemType color = weaponTileCell.weaponItem.Weapon.Color;
                if (none != color)
                {
                    none = color;
                    weaponTileCells4 = new List<WeaponTileCell>();
                    weaponTileCells3.Add(weaponTileCells4);
                }
                weaponTileCells4.Add(weaponTileCell);
            }
            foreach (List<WeaponTileCell> weaponTileCells5 in weaponTileCells3)
            {
                weaponTileCells5.Sort(new Comparison<WeaponTileCell>(this.levelSort));
                this.mMasterList.AddRange(weaponTileCells5);
            }
        }
    }

    /// <summary>
    /// Reorders mMasterList only. Callers must follow with RefreshList for the display list to
    /// reflect the new order. SortType.Count or any other value leaves the list untouched.
    /// </summary>
    public void SortMasterList()
    {
        switch (WeaponCacheTabController.mSortType)
        {
            case WeaponCacheTabController.SortType.Talent:
            {
                this.PowerSorting();
                break;
            }
            case WeaponCacheTabController.SortType.Level:
            {
                this.LevelSorting();
                break;
            }
            case WeaponCacheTabController.SortType.Rarity:
            {
                this.RaritySorting();
                break;
            }
        }
    }

    /// <summary>
    /// Wraps every owned wrestler in a character tile cell whose callbacks go to this screen. EQUIP
    /// mode later filters these by class.
    /// </summary>
    public void PopulateCharacterList()
    {
        if (this.mCharacterList == null)
        {
            this.mCharacterList = new List<WeaponCharacterSelectTileCell>();
        }
        else
        {
            this.mCharacterList.Clear();
        }
        int num = 0;
        foreach (WrestlerItem wrestler in Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Wrestlers)
        {
            WeaponCharacterSelectTileCell weaponCharacterSelectTileCell = new WeaponCharacterSelectTileCell(wrestler, num++);
            if (weaponCharacterSelectTileCell != null)
            {
                weaponCharacterSelectTileCell.DataPopulateCallback = new ScrollerDataBase.DataPopulateDelegate(this.PopulateCharacterTile);
                weaponCharacterSelectTileCell.OnTapCallback = new WeaponCharacterSelectTileCell.CallbackDelegate(this.OnCharacterTileTapped);
            }
            this.mCharacterList.Add(weaponCharacterSelectTileCell);
        }
    }

    /// <summary>
    /// Rebuilds mDispList from mMasterList in sort order. Each cell's equipped, favorite and new
    /// flags are refreshed from the save data first, because the filters read them.
    /// </summary>
    public void RefreshList()
    {
        this.mDispList.Clear();
        List<string> equippedWeaponUniqueIds = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetEquippedWeaponUniqueIds();
        foreach (WeaponTileCell mMasterList in this.mMasterList)
        {
            mMasterList.Equipped = equippedWeaponUniqueIds.Contains(mMasterList.weaponItem.UniqueID);
            mMasterList.Favorite = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.IsFavoriteWeapon(mMasterList.weaponItem.UniqueID);
            mMasterList.newItem = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.IsWeaponNew(mMasterList.weaponItem.UniqueID);
            if (this.IsFiltered(mMasterList))
            {
                continue;
            }
            this.mDispList.Add(mMasterList);
        }
        // IMPROVE hides the focused weapon and all favorites from the list of possible material.
        // COMPARE hides only the focused weapon, so it cannot be picked as its own comparison
        // target.
        WeaponCacheTabController.WeaponMenuMode weaponMenuMode = this.menuMode;
        if (weaponMenuMode != WeaponCacheTabController.WeaponMenuMode.IMPROVE)
        {
            if (weaponMenuMode == WeaponCacheTabController.WeaponMenuMode.COMPARE)
            {
                this.RemoveTargetWeaponFromDispList();
            }
        }
        else
        {
            this.RemoveTargetWeaponFromDispList();
            this.RemoveFavoriteWeaponFromDispList();
        }
    }

    /// <summary>
    /// Marks matching cells as selected without clearing any others; callers clear first when they
    /// need only one selection.
    /// </summary>
    public void RefreshSelectedTileStatus(string _focusedUid)
    {
        if (this.mMasterList == null)
        {
            return;
        }
        foreach (WeaponTileCell mMasterList in this.mMasterList)
        {
            if (!(mMasterList.weaponItem.UniqueID == _focusedUid))
            {
                continue;
            }
            mMasterList.Selected = true;
        }
    }

    /// <summary>
    /// Scroller callback run when a weapon cell is bound to a view. It doubles as the way focus is
    /// set: with no current weapon, the first bound tile becomes the focus. A tile holding the
    /// focused weapon gets its tapped handling re-applied, so its highlight shows on a reused view.
    /// </summary>
    public void PopulateWeaponTile(EnhancedUI.EnhancedScroller.EnhancedScrollerCellView _cellview, ScrollerDataBase _data, GameObject _go)
    {
        WeaponTileCell weaponTileCell = _data as WeaponTileCell;
        WeaponTileScript component = _go.GetComponent<WeaponTileScript>();
        if (component != null)
        {
            component.Populate(weaponTileCell, false);
            component.transform.SetLocalScaleX(1.2f);
            component.transform.SetLocalScaleY(1.2f);
            if (this.currentWeapon == null)
            {
                this.currentWeapon = weaponTileCell.weaponItem;
                // Going through the tap handler also clears the tile's new label and saves the
                // not-new status.
                this.OnWeaponTileTapped(component);
                return;
            }
            if (this.currentWeapon.UniqueID == component.Cell.weaponItem.UniqueID)
            {
                // In IMPROVE and COMPARE the focused weapon is normally removed from the display
                // list by RefreshList, so this re-tap mainly runs in MAIN, where it reselects the
                // tile.
                this.OnWeaponTileTapped(component);
            }
        }
    }

    /// <summary>
    /// Binds a character cell to its view. The focused weapon is passed only in EQUIP mode, and a
    /// null weapon is passed otherwise.
    /// </summary>
    public void PopulateCharacterTile(EnhancedUI.EnhancedScroller.EnhancedScrollerCellView _cellview, ScrollerDataBase _data, GameObject _go)
    {
        WeaponCharacterSelectTileCell weaponCharacterSelectTileCell = _data as WeaponCharacterSelectTileCell;
        WeaponCharacterSelectTileScript component = _go.GetComponent<WeaponCharacterSelectTileScript>();
        WeaponItem weaponItem = null;
        if (this.menuMode == WeaponCacheTabController.WeaponMenuMode.EQUIP)
        {
            weaponItem = this.currentWeapon;
        }
        if (component != null)
        {
            component.Populate(weaponCharacterSelectTileCell, weaponItem);
        }
    }

    /// <summary>
    /// Shows owned weapons against inventory space and turns the owned count red when it exceeds
    /// the space. In IMPROVE mode, selected material is subtracted to preview the count after
    /// consuming it. For example, 52 owned with space 50 and 3 selected shows "49 / 50" in normal
    /// color.
    /// </summary>
    public void UpdateWeaponSlotCount()
    {
        int count = this.weapons.Count;
        int weaponInventorySpace = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.WeaponInventorySpace;
        if (this.menuMode == WeaponCacheTabController.WeaponMenuMode.IMPROVE)
        {
            int num = 0;
            foreach (WeaponTileCell mMasterList in this.mMasterList)
            {
                if (!mMasterList.Selected)
                {
                    continue;
                }
                num++;
            }
            count -= num;
        }
        if (count <= weaponInventorySpace)
        {
            this.valSlotCount.text = string.Format("{0} / {1}", count.ToString(), weaponInventorySpace.ToString());
        }
        else
        {
            this.valSlotCount.text = string.Format("<color=#FF0000>{0}</color> / {1}", count.ToString(), weaponInventorySpace.ToString());
        }
        // Also refreshes the roster hub's tab badges, since they depend on weapon counts.
        RosterHubController.UpdateTabStacks();
    }

    public WeaponTileCell GetTileCellFromList(List<WeaponTileCell> _list, string _uid)
    {
        return _list.Find((WeaponTileCell o) => o.weaponItem.UniqueID == _uid);
    }

    /// <summary>
    /// Adjusts the filters whenever the mode changes. Entering IMPROVE saves the filters and forces
    /// Unequipped on. Entering COMPARE saves them, clears them, and locks the color filter to the
    /// focused weapon's color. MAIN, EQUIP and UNKNOWN restore whatever was saved. It then syncs
    /// the dropdown and rebuilds the display list.
    /// </summary>
    private void UpdateUnequippedFilterForImproveMenu()
    {
        this.filterDropDown.OverrideFilterText(string.Empty);
        // Starts as the index of the Unequipped filter. IMPROVE uses it as is, and COMPARE
        // replaces it with a color index.
        int num = 6;
        switch (this.menuMode)
        {
            case WeaponCacheTabController.WeaponMenuMode.MAIN:
            case WeaponCacheTabController.WeaponMenuMode.EQUIP:
            case WeaponCacheTabController.WeaponMenuMode.UNKNOWN:
            {
                for (int i = 0; i < this.filterDropDown.dropDownItemScripts.Count; i++)
                {
                    this.filterDropDown.SetHideState(i, false);
                }
                // The saved state is restored only once, because the flag is cleared right after.
                if (this.FilterStateStored)
                {
                    for (int j = 0; j < (int)this.preUnequippedFilterState.Length; j++)
                    {
                        WeaponCacheTabController.mFilters[j] = this.preUnequippedFilterState[j];
                    }
                }
                this.FilterStateStored = false;
                break;
            }
            case WeaponCacheTabController.WeaponMenuMode.IMPROVE:
            {
                this.preUnequippedFilterState = new bool[(int)WeaponCacheTabController.mFilters.Length];
                for (int k = 0; k < (int)WeaponCacheTabController.mFilters.Length; k++)
                {
                    this.preUnequippedFilterState[k] = WeaponCacheTabController.mFilters[k];
                }
                // Forcing Unequipped keeps equipped weapons out of the material list.
                WeaponCacheTabController.mFilters[num] = true;
                this.FilterStateStored = true;
                break;
            }
            case WeaponCacheTabController.WeaponMenuMode.COMPARE:
            {
                this.preUnequippedFilterState = new bool[(int)WeaponCacheTabController.mFilters.Length];
                int num1 = 0;
                while (num1 < (int)WeaponCacheTabController.mFilters.Length)
                {
                    this.preUnequippedFilterState[num1] = WeaponCacheTabController.mFilters[num1];
                    WeaponCacheTabController.mFilters[num1] = false;
                    num1++;
                }
                this.FilterStateStored = true;
                GemType color = this.currentWeapon.Weapon.Color;
                GemType gemType = color;
                // Maps the weapon color to its filter index, matching FilterType (Red 0, Green 1,
                // Blue 2, Purple 3, Yellow 4). A color outside these five leaves the index at 6,
                // which sets the Unequipped flag.
                switch (gemType)
                {
                    case GemType.Red:
                    {
                        num = 0;
                        break;
                    }
                    case GemType.Green:
                    {
                        num = 1;
                        break;
                    }
                    case GemType.Blue:
                    {
                        num = 2;
                        break;
                    }
                    case GemType.Purple:
                    {
                        num = 3;
                        break;
                    }
                    case GemType.Yellow:
                    {
                        num = 4;
                        break;
                    }
                }
                WeaponCacheTabController.mFilters[num] = true;
                this.filterDropDown.OverrideFilterText(this.GetFilterTypeName((WeaponCacheTabController.FilterType)num));
                // Hides the five color entries so the locked color cannot be changed in COMPARE
                // mode.
                for (int l = 0; l < 5; l++)
                {
                    this.filterDropDown.SetHideState(l, true);
                }
                break;
            }
        }
        // Pushes every flag to the dropdown so its checkmarks match mFilters after the changes
        // above.
        for (int m = 0; m < 7; m++)
        {
            this.filterDropDown.SetSelectedFlag(m, WeaponCacheTabController.mFilters[m]);
        }
        this.filterDropDown.UpdateButtonDisplay();
        this.filterDropDown.UpdateFilterText();
        this.RefreshList();
    }

    /// <summary>
    /// Switches layout and content for a mode; asking for the current mode does nothing. menuMode
    /// is assigned first, because the filter update and RefreshList read it. Each mode lists the
    /// flex blocks it wants, and every other block in FlexBlocks is collapsed at the end.
    /// </summary>
    public void SetMenuMode(WeaponCacheTabController.WeaponMenuMode _mode)
    {
        if (this.menuMode == _mode)
        {
            return;
        }
        this.menuMode = _mode;
        List<GameObject> gameObjects = new List<GameObject>();
        WeaponCacheTabController.WeaponMenuMode weaponMenuMode = this.menuMode;
        switch (weaponMenuMode)
        {
            case WeaponCacheTabController.WeaponMenuMode.MAIN:
            {
                gameObjects.Add(this.SortBarBlock);
                gameObjects.Add(this.ButtonBarBlock);
                gameObjects.Add(this.CurrentWeaponBlock);
                this.UpdateUnequippedFilterForImproveMenu();
                this.mMultiScroller.SetDataAndTween(this.mDispList.ToArray(), this.hideScrollerContentTween, this.showScrollerContentTween, true, new Action(this.ForceScrollerCellSizeSquare));
                break;
            }
            case WeaponCacheTabController.WeaponMenuMode.IMPROVE:
            {
                gameObjects.Add(this.SortBarBlock);
                gameObjects.Add(this.SortBarInstructionBlock);
                gameObjects.Add(this.ImproveBlock);
                gameObjects.Add(this.CurrentWeaponBlock);
                this.UpdateUnequippedFilterForImproveMenu();
                this.mMultiScroller.SetDataAndTween(this.mDispList.ToArray(), this.hideScrollerContentTween, this.showScrollerContentTween, true, new Action(this.ForceScrollerCellSizeSquare));
                this.UpdataWeaponUpgrade(false);
                break;
            }
            case WeaponCacheTabController.WeaponMenuMode.COMPARE:
            {
                gameObjects.Add(this.SortBarBlock);
                gameObjects.Add(this.CompareBlock);
                this.UpdateUnequippedFilterForImproveMenu();
                this.compareWeapon = null;
                this.UpdateComparePanel();
                this.mMultiScroller.SetDataAndTween(this.mDispList.ToArray(), this.hideScrollerContentTween, this.showScrollerContentTween, true, new Action(this.ForceScrollerCellSizeSquare));
                break;
            }
            case WeaponCacheTabController.WeaponMenuMode.EQUIP:
            {
                gameObjects.Add(this.SortBarBlock);
                gameObjects.Add(this.EquipBlock);
                gameObjects.Add(this.CurrentWeaponBlock);
                this.UpdateUnequippedFilterForImproveMenu();
                // The requirement text names the weapon's class. The level placeholder is replaced
                // only when a level gate applies.
                string item = LORNETIALocalization.Get("!!WEAPON_EQUIP_REQUIREMENT");
                item = item.Replace("<class>", WrestlerItem.GetClassName(this.currentWeapon.Weapon.Color));
                if (!DataManagerCore<WeaponDataManager, WeaponData>.Instance.NoLevelGateToEquip)
                {
                    item = item.Replace("<lv>", this.currentWeapon.Level.ToString());
                }
                this.valEquipRequirement.text = item;
                if (this.mCharacterDispList == null)
                {
                    this.mCharacterDispList = new List<MultiViewScrollerData>();
                }
                this.mCharacterDispList.Clear();
                WrestlerItem wrestlerWithWeapon = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestlerWithWeapon(this.currentWeapon);
                // Only characters whose class matches the weapon color are offered, and the
                // character already holding this weapon is skipped.
                foreach (WeaponCharacterSelectTileCell mCharacterList in this.mCharacterList)
                {
                    if (this.currentWeapon.Weapon.Color != mCharacterList.Character.Form.GetCharacterClass())
                    {
                        continue;
                    }
                    if (wrestlerWithWeapon != null && mCharacterList.Character.Form.ID == wrestlerWithWeapon.Form.ID)
                    {
                        continue;
                    }
                    this.mCharacterDispList.Add(mCharacterList);
                }
                this.mMultiScroller.SetDataAndTween(this.mCharacterDispList.ToArray(), this.hideScrollerContentTween, this.showScrollerContentTween, true, new Action(this.ForceScrollerCellSizeTall));
                // With no eligible characters, the top get-weapons button is shown.
                this.weaponButton_Top.SetActive(this.mCharacterDispList.Count <= 0);
                break;
            }
        }
        for (int i = 0; i < (int)this.FlexBlocks.Length; i++)
        {
            if (gameObjects.Contains(this.FlexBlocks[i]))
            {
                this.FlexBlock(this.FlexBlocks[i], true);
            }
            else
            {
                this.FlexBlock(this.FlexBlocks[i], false);
            }
        }
        this.UpdateCacheFullWarning();
    }

    /// <summary>
    /// Takes the focused weapon's cell out of the display list and unselects it, so it cannot be
    /// chosen as material or as a comparison target. If the filters already excluded it,
    /// upgradeTargetCell ends up null.
    /// </summary>
    private void RemoveTargetWeaponFromDispList()
    {
        this.upgradeTargetCell = this.GetTileCellFromList(this.mDispList, this.currentWeapon.UniqueID);
        if (this.upgradeTargetCell != null)
        {
            this.upgradeTargetCell.Selected = false;
            this.mDispList.Remove(this.upgradeTargetCell);
        }
    }

    /// <summary>
    /// Collects the favorites first and removes them afterwards, because removing from a list while
    /// enumerating it throws.
    /// </summary>
    private void RemoveFavoriteWeaponFromDispList()
    {
        List<WeaponTileCell> weaponTileCells = new List<WeaponTileCell>();
        foreach (WeaponTileCell mDispList in this.mDispList)
        {
            if (!mDispList.Favorite)
            {
                continue;
            }
            weaponTileCells.Add(mDispList);
        }
        foreach (WeaponTileCell weaponTileCell in weaponTileCells)
        {
            this.mDispList.Remove(weaponTileCell);
        }
    }

    /// <summary>
    /// Recomputes button states every frame. Equip needs a focused weapon. Improve also needs at
    /// least one other weapon and a weapon below max level. Compare needs two weapons. Drop is
    /// disabled for favorites.
    /// </summary>
    private void Update()
    {
        if (this.weapons != null)
        {
            this.equipButtonArt.UpdateButtonInteractivity(this.weapons.Count > 0 && this.currentWeapon != null);
            this.impButtonArt.UpdateButtonInteractivity(this.currentWeapon != null && this.weapons.Count > 1 && !this.currentWeapon.AtMaxLevel());
            this.compareButtonArt.UpdateButtonInteractivity(this.currentWeapon != null && this.weapons.Count > 1);
            if (this.currentWeapon != null)
            {
                // Looks the cell up by UniqueID, because the favorite flag lives on the tile cell
                // and not on the weapon item.
                WeaponTileCell weaponTileCell = this.mMasterList.Find((WeaponTileCell o) => o.weaponItem.UniqueID == this.currentWeapon.UniqueID);
                if (weaponTileCell != null)
                {
                    this.dropButtonArt.UpdateButtonInteractivity(!weaponTileCell.Favorite);
                }
            }
        }
        this.favoriteButtonRoot.gameObject.SetActive(!(this.currentWeapon == null));
        this.val_EffectList.gameObject.SetActive(!(this.currentWeapon == null));
        this.dropButtonArt.gameObject.SetActive(!(this.currentWeapon == null));
        // The equip tooltip has to follow its character tile while the scroller moves.
        if (this.menuMode == WeaponCacheTabController.WeaponMenuMode.EQUIP)
        {
            this.UpdateToolTipPosition();
        }
    }

    /// <summary>
    /// Clears selection on both the cell data and the visible views. Scroller views are reused, so
    /// clearing only one of them would leave a stale highlight.
    /// </summary>
    private void ClearSelectFlag()
    {
        foreach (WeaponTileCell mMasterList in this.mMasterList)
        {
            mMasterList.Selected = false;
        }
        GameObject[] activeCells = this.mMultiScroller.myScroller.GetActiveCells();
        for (int i = 0; i < (int)activeCells.Length; i++)
        {
            WeaponTileScript weaponTileScript = activeCells[i].GetComponent<WeaponTileScript>();
            if (weaponTileScript != null)
            {
                weaponTileScript.SetSelected(false);
            }
        }
    }

    /// <summary>
    /// In MAIN a tap moves the focus: only the tapped tile stays highlighted and the panel shows
    /// its weapon.
    /// </summary>
    private void HandleTapInMainMode(WeaponTileScript _tile)
    {
        this.ClearSelectFlag();
        _tile.SetSelected(true);
        this.currentWeapon = _tile.Cell.weaponItem;
        this.RefreshFocusedWeapon(false);
    }

    /// <summary>
    /// In IMPROVE a tap toggles a tile as material. Once the preview has reached max level, only
    /// deselecting is allowed; for example, at max level an unselected tile ignores the tap.
    /// </summary>
    private void HandleTapInImproveMode(WeaponTileScript _tile)
    {
        if (this.maxLevel && !_tile.Cell.Selected)
        {
            return;
        }
        _tile.ToggleSelect();
        this.UpdataWeaponUpgrade(true);
    }

    /// <summary>
    /// Adds up the XP that the selected material would give and turns it into a previewed level, a
    /// bar value and a soft-currency cost. Each selected weapon gives its base XpValue plus its own
    /// earned Xp. A copy of the same weapon definition has this multiplied by
    /// DuplicateWeaponXPMultiplier. The bar is then either animated or set directly.
    /// </summary>
    public void UpdataWeaponUpgrade(bool _presentation = true)
    {
        int num = 0;
        int num1 = 0;
        foreach (WeaponTileCell mMasterList in this.mMasterList)
        {
            if (!mMasterList.Selected)
            {
                continue;
            }
            num1++;
            int xp = mMasterList.weaponItem.Weapon.XpValue + (int)mMasterList.weaponItem.Xp;
            // Matching is on Weapon.ID (the definition), not UniqueID, so every owned copy of the
            // same weapon gets the multiplier.
            if (mMasterList.weaponItem.Weapon.ID == this.currentWeapon.Weapon.ID)
            {
                xp = (int)((float)xp * MiscParams.DuplicateWeaponXPMultiplier);
            }
            num += xp;
        }
        int num2 = num + (int)this.currentWeapon.Xp;
        int level = (int)this.currentWeapon.Level;
        this.newLevel = WeaponLevelDataManager.Instance.GetLevelAtXP(num2, this.currentWeapon.Weapon.XpCurve);
        // The bar value carries the level in its integer part and progress in the fraction. For
        // example, level 3 with a ratio of 0.4 gives 3.4, which UpdateImproveInfo shows as level 3
        // with a 40% bar.
        float fillRatio = WeaponLevelDataManager.Instance.GetFillRatio(num2, this.currentWeapon.Weapon.XpCurve) + (float)this.newLevel;
        this.maxLevel = false;
        if (this.newLevel >= this.currentWeapon.Weapon.MaxLevel)
        {
            this.newLevel = this.currentWeapon.Weapon.MaxLevel;
            this.maxLevel = true;
        }
        if (this.maxLevel)
        {
            // At max level the value is pulled just below the next integer. For example, max level
            // 10 gives 9.999, so the bar reads as full instead of wrapping to an empty bar.
            fillRatio = (float)this.newLevel - 0.001f;
        }
        // Forced, so the preview tile is rebuilt. This must run before the effect preview below,
        // because it resets the effect text to the current stats.
        this.RefreshFocusedWeapon(true);
        if (!_presentation)
        {
            this.UpdateImproveInfo(level, fillRatio);
        }
        else
        {
            this.StartXpPresentation(level, fillRatio);
        }
        string str = LORNETIALocalization.Get("!!WEAPON_IMPROVE_DESC");
        str = str.Replace("<val1>", num1.ToString());
        this.valImproveDescription.text = str;
        // The cost depends on the weapon's current XP and the XP to be added, read through the
        // weapon's XP and modifier curves.
        this.upgradeCost = WeaponLevelDataManager.Instance.CalcSCCostForXP((int)this.currentWeapon.Xp, num, this.currentWeapon.Weapon.XpCurve, this.currentWeapon.Weapon.ModifierCurve);
        string str1 = MisaFen.UnityUtils.FormatPriceFraction(this.upgradeCost, Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.SoftCurrency);
        this.improveButtonSpawner.UpdateButtonPriceText(str1);
        // Proceeding is possible only with at least one weapon selected as material.
        this.improveButton.interactable = num1 > 0;
        this.UpdateWeaponUpgradeEffectPreview(this.newLevel);
    }

    public void UpdateWeaponUpgradeEffectPreview(int newLevel)
    {
        this.val_EffectList.text = this.currentWeapon.GetAllEffectPreviewDescriptions(newLevel, this.colImprove);
    }

    /// <summary>
    /// Stops any running animation first, so only one coroutine ever writes the bar.
    /// </summary>
    public void StartXpPresentation(int _currentLevel, float _newRatio)
    {
        if (this.coXpPresentation != null)
        {
            base.StopCoroutine(this.coXpPresentation);
        }
        this.coXpPresentation = base.StartCoroutine(this.XpPresentationCo(_currentLevel, _newRatio));
    }

    /// <summary>
    /// Eases the bar toward the target over XpPresentationTime. The weight is sin(π/2·r) raised to
    /// the fourth power; at half time, sin(π/4)≈0.707 gives 0.25. Each frame lerps from
    /// xpFillValue, which UpdateImproveInfo has just overwritten, so every step starts from the
    /// value shown on the previous frame. The last step snaps to the exact target.
    /// </summary>
    private IEnumerator XpPresentationCo(int _currentLevel, float _newRatio)
    {
        float tpassed = 0f;
        while (tpassed < XpPresentationTime)
        {
            tpassed += Time.deltaTime;
            float ratio = tpassed / XpPresentationTime;
            ratio = Mathf.Sin(Mathf.PI / 2f * ratio);
            ratio = ratio * ratio;
            ratio = ratio * ratio;
            ratio = Mathf.Lerp(this.xpFillValue, _newRatio, ratio);
            this.UpdateImproveInfo(_currentLevel, ratio);
            yield return null;
        }
        this.UpdateImproveInfo(_currentLevel, _newRatio);
        this.coXpPresentation = null;
        yield break;
    }

    /// <summary>
    /// Saves the value as the next animation start, then uses its fraction as the bar fill and its
    /// integer part as the "to" level. At max level the "to" level is shown as the localized max
    /// text instead.
    /// </summary>
    private void UpdateImproveInfo(int _currentLevel, float _newRatio)
    {
        this.xpFillValue = _newRatio;
        this.imgLevelFillbar.fillAmount = _newRatio % 1f;
        string str = LORNETIALocalization.Get("!!WEAPON_IMPROVE_LV");
        int num = (int)_newRatio;
        str = str.Replace("<val1>", _currentLevel.ToString());
        if (!this.maxLevel)
        {
            str = str.Replace("<val2>", num.ToString());
        }
        else
        {
            str = str.Replace("<val2>", LORNETIALocalization.Get("!!MAX"));
        }
        this.valImproveLv.text = str;
    }

    /// <summary>
    /// Relies on PopulateCompareLayout having created both tiles.
    /// </summary>
    private void UpdateComparePanel()
    {
        this.compareTiles[0].Populate(this.currentWeapon, false);
        this.UpdateCompareTargetPanel(this.compareWeapon);
    }

    /// <summary>
    /// The blank placeholder covers the target slot while no comparison weapon has been picked.
    /// </summary>
    private void UpdateCompareTargetPanel(WeaponItem _weapon)
    {
        this.compareWeapon = _weapon;
        this.compareTiles[1].Populate(this.compareWeapon, true);
        this.goCompareBlank.SetActive(this.compareWeapon == null);
    }

    /// <summary>
    /// Routes a weapon tile tap by mode; EQUIP ignores weapon taps. In COMPARE the tapped tile
    /// becomes the only selected one and fills the target slot. In every mode the tile loses its
    /// new label, the save data records it as seen, and the hub badges update.
    /// </summary>
    public void OnWeaponTileTapped(WeaponTileScript _tile)
    {
        switch (this.menuMode)
        {
            case WeaponCacheTabController.WeaponMenuMode.MAIN:
            {
                this.HandleTapInMainMode(_tile);
                break;
            }
            case WeaponCacheTabController.WeaponMenuMode.IMPROVE:
            {
                this.HandleTapInImproveMode(_tile);
                break;
            }
            case WeaponCacheTabController.WeaponMenuMode.EQUIP:
            {
                break;
            }
            case WeaponCacheTabController.WeaponMenuMode.COMPARE:
            {
                this.ClearSelectFlag();
                _tile.ToggleSelect();
                this.compareWeapon = _tile.Cell.weaponItem;
                this.UpdateCompareTargetPanel(this.compareWeapon);
                break;
            }
        }
        _tile.SetNewLabel(false);
        Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.SetWeaponNotNewStatus(_tile.Cell.weaponItem.UniqueID);
        RosterHubController.UpdateTabStacks();
    }

    /// <summary>
    /// Shows a popup with fallback text for when the localization keys are missing.
    /// </summary>
    public static void ShowRequirementError()
    {
        string str = LORNETIALocalization.Get("!!WEAPON_EQUIP_REQUIREMENT_NOT_MET_TITLE", "REQUIREMENT NOT MET");
        string str1 = LORNETIALocalization.Get("!!WEAPON_EQUIP_REQUIREMENT_NOT_MET_DESC", "Equip Requirement not met");
        Singleton<SimplePopupController>.Instance.ShowMessage(str, str1);
    }

    /// <summary>
    /// Two-step equip. The first tap on a tile in WAIT shows the equip tooltip and arms the tile:
    /// DIFF_EQUIP when the character has no weapon set, DIFF_SWAP otherwise. A second tap on the
    /// armed tile sends the equip request. Tapping another tile puts every other tile back to WAIT,
    /// so only one is armed at a time.
    /// </summary>
    public void OnCharacterTileTapped(WeaponCharacterSelectTileScript _tile)
    {
        this.targetCharacter = _tile.Character;
        // When the level gate is on, a weapon above the character's level is refused. For example,
        // a level 5 weapon on a level 4 character shows the error. The target character has
        // already been recorded at this point.
        if (!DataManagerCore<WeaponDataManager, WeaponData>.Instance.NoLevelGateToEquip && (int)this.currentWeapon.Level > _tile.Character.Level)
        {
            WeaponCacheTabController.ShowRequirementError();
            return;
        }
        WeaponCharacterSelectTileScript[] componentsInChildren = base.gameObject.GetComponentsInChildren<WeaponCharacterSelectTileScript>();
        for (int i = 0; i < (int)componentsInChildren.Length; i++)
        {
            WeaponCharacterSelectTileScript weaponCharacterSelectTileScript = componentsInChildren[i];
            if (weaponCharacterSelectTileScript == _tile)
            {
                continue;
            }
            if (weaponCharacterSelectTileScript.Cell.State != WeaponCharacterSelectTileCell.CharacterSelectState.WAIT)
            {
                weaponCharacterSelectTileScript.SetState(WeaponCharacterSelectTileCell.CharacterSelectState.WAIT);
            }
        }
        WeaponCharacterSelectTileCell.CharacterSelectState state = _tile.Cell.State;
        WeaponCharacterSelectTileCell.CharacterSelectState characterSelectState = state;
        switch (characterSelectState)
        {
            case WeaponCharacterSelectTileCell.CharacterSelectState.WAIT:
            {
                UIScreen.ScreenInfo screenInfo = new UIScreen.ScreenInfo();
                // Any tooltip still open is cleaned up before this one is shown.
                Singleton<UIToolTipController>.Instance.Cleanup();
                Singleton<UIToolTipController>.Instance.Show(_tile.gameObject, this.tooltipEquipConfig, this.tooltipEquipPrefab, screenInfo, -1f, null);
                this.tooltipEquip = Singleton<UIToolTipController>.Instance.Screen.GetComponent<WeaponEquipTooltip>();
                if (this.targetCharacter.WeaponSet == null || (int)this.targetCharacter.WeaponSet.Length <= 0)
                {
                    _tile.SetState(WeaponCharacterSelectTileCell.CharacterSelectState.DIFF_EQUIP);
                }
                else
                {
                    _tile.SetState(WeaponCharacterSelectTileCell.CharacterSelectState.DIFF_SWAP);
                }
                this.tooltipEquip.PopulateForCharacter(this.currentWeapon, this.targetCharacter.GetEquippedWeapon(true), this.targetCharacter);
                break;
            }
            case WeaponCharacterSelectTileCell.CharacterSelectState.DIFF_SWAP:
            case WeaponCharacterSelectTileCell.CharacterSelectState.DIFF_EQUIP:
            {
                this.ProcessEquip();
                _tile.SetState(WeaponCharacterSelectTileCell.CharacterSelectState.WAIT);
                break;
            }
        }
    }

    /// <summary>
    /// Searches every character tile under this screen for the given form ID. Returns null when the
    /// character has no live tile.
    /// </summary>
    private WeaponCharacterSelectTileScript GetCharacterTile(string _cid)
    {
        WeaponCharacterSelectTileScript[] componentsInChildren = base.gameObject.GetComponentsInChildren<WeaponCharacterSelectTileScript>();
        for (int i = 0; i < (int)componentsInChildren.Length; i++)
        {
            WeaponCharacterSelectTileScript weaponCharacterSelectTileScript = componentsInChildren[i];
            if (weaponCharacterSelectTileScript.Cell.Character.Form.ID == _cid)
            {
                return weaponCharacterSelectTileScript;
            }
        }
        return null;
    }

    /// <summary>
    /// Keeps the equip tooltip on the target character's tile, at its tooltipRoot when it has one.
    /// If that tile no longer exists, the armed state is cancelled instead.
    /// </summary>
    private void UpdateToolTipPosition()
    {
        if (this.targetCharacter == null || this.tooltipEquip == null || !Singleton<UIToolTipController>.Instance.IsActive())
        {
            return;
        }
        WeaponCharacterSelectTileScript characterTile = this.GetCharacterTile(this.targetCharacter.Form.ID);
        if (characterTile != null)
        {
            Transform transforms = characterTile.transform;
            if (characterTile.tooltipRoot != null)
            {
                transforms = characterTile.tooltipRoot.transform;
            }
            Singleton<UIToolTipController>.Instance.SetTargetAndConfig(transforms.position, this.tooltipEquipConfig);
            return;
        }
        this.CancelEquipReadyState();
    }

    /// <summary>
    /// Shows the current effects; the -1 argument is passed as the level to describe.
    /// </summary>
    public void RefreshWeaponDescription()
    {
        if (this.currentWeapon != null)
        {
            this.val_EffectList.text = this.currentWeapon.GetAllEffectDescriptions(-1);
        }
    }

    /// <summary>
    /// Fills the focused panel from currentWeapon. The preview tile is rebuilt only when the weapon
    /// differs from the one displayed or when forceUpdate is set. With no focus, the name and
    /// preview are cleared. The effect text and slot count are refreshed in both cases.
    /// </summary>
    public void RefreshFocusedWeapon(bool forceUpdate = false)
    {
        if (this.currentWeapon != null)
        {
            this.valName.text = LORNETIALocalization.Get(this.currentWeapon.Weapon.Name);
            if (this.currentWeapon != this.displayedWeapon || forceUpdate)
            {
                this.displayedWeapon = this.currentWeapon;
                this.weaponAttachPoint.transform.DestroyAllChildren();
                WeaponTileScript weaponTileScript = WeaponTileScript.CreateWeaponTile(this.weaponAttachPoint.transform);
                weaponTileScript.Populate(new WeaponTileCell(this.currentWeapon, 0), false);
                weaponTileScript.SetNewLabel(false);
                weaponTileScript.SetStockLabel(this.currentWeapon.IsStockWeapon);
            }
            this.UpdateFavoriteState(this.currentWeapon.UniqueID);
        }
        else
        {
            this.valName.text = string.Empty;
            this.weaponAttachPoint.transform.DestroyAllChildren();
        }
        this.RefreshWeaponDescription();
        this.UpdateWeaponSlotCount();
    }

    private void UpdateFavoriteState(string _uid)
    {
        bool flag = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.IsFavoriteWeapon(_uid);
        this.favoriteOn.SetActive(flag);
        this.favoriteOff.SetActive(!flag);
    }

    public void OnTapEquip()
    {
        this.SetMenuMode(WeaponCacheTabController.WeaponMenuMode.EQUIP);
    }

    /// <summary>
    /// Sends the equip request for the armed character and the focused weapon; WeaponEquipCallback
    /// handles the reply.
    /// </summary>
    public void ProcessEquip()
    {
        WeaponCacheTabController.EquipWeapon(this.targetCharacter.Form.ID, this.currentWeapon.UniqueID, new MisaFen.MessageCallback(this.WeaponEquipCallback));
    }

    /// <summary>
    /// Does nothing on failure. On success it refreshes the hub banner and rebuilds the tiles, so
    /// the equipped flags are correct. It then returns to MAIN and force-rebuilds the preview.
    /// </summary>
    private void WeaponEquipCallback(bool success, Dictionary<string, object> dict)
    {
        if (!success)
        {
            return;
        }
        RosterSuperstarHubController.UpdateCharacterBanner();
        this.PopulateWeaponList();
        this.OnTapCancelEquip();
        this.RefreshFocusedWeapon(true);
    }

    /// <summary>
    /// Closes the tooltip and resets the armed character's cell to WAIT. Both the tooltip reference
    /// and the target character are cleared, so the next tap starts again from the first step.
    /// </summary>
    public void CancelEquipReadyState()
    {
        Singleton<UIToolTipController>.Instance.CloseIfOpen();
        if (this.targetCharacter != null)
        {
            WeaponCharacterSelectTileCell weaponCharacterSelectTileCell = this.mCharacterList.Find((WeaponCharacterSelectTileCell o) => o.Character.Form.ID == this.targetCharacter.Form.ID);
            if (weaponCharacterSelectTileCell != null)
            {
                weaponCharacterSelectTileCell.State = WeaponCharacterSelectTileCell.CharacterSelectState.WAIT;
            }
        }
        this.tooltipEquip = null;
        this.targetCharacter = null;
    }

    public void OnTapCancelEquip()
    {
        this.CancelEquipReadyState();
        this.SetMenuMode(WeaponCacheTabController.WeaponMenuMode.MAIN);
    }

    public void OnTapCompare()
    {
        this.SetMenuMode(WeaponCacheTabController.WeaponMenuMode.COMPARE);
    }

    /// <summary>
    /// Finds the bound view for a weapon among the scroller's active cells only. Returns null when
    /// that weapon is scrolled out of view.
    /// </summary>
    public WeaponTileScript GetSelectedTileInScroller(string _uid)
    {
        GameObject[] activeCells = this.mMultiScroller.myScroller.GetActiveCells();
        for (int i = 0; i < (int)activeCells.Length; i++)
        {
            WeaponTileScript weaponTileScript = activeCells[i].GetComponent<WeaponTileScript>();
            if (weaponTileScript != null && weaponTileScript.Cell.weaponItem.UniqueID == _uid)
            {
                return weaponTileScript;
            }
        }
        return null;
    }

    /// <summary>
    /// Toggles the focused weapon's favorite flag on its cell and in the save data, shows a lock or
    /// unlock tooltip, and updates both the panel button and the tile if it is visible. It does
    /// nothing when the focused weapon has no cell.
    /// </summary>
    public void OnTapFavorite()
    {
        WeaponTileCell weaponTileCell = this.mMasterList.Find((WeaponTileCell o) => o.weaponItem.UniqueID == this.currentWeapon.UniqueID);
        if (weaponTileCell == null)
        {
            return;
        }
        weaponTileCell.Favorite = !weaponTileCell.Favorite;
        string str = (!weaponTileCell.Favorite ? LORNETIALocalization.Get("!!WEAPON_CACHE_FAVORTIE_UNLOCKED") : LORNETIALocalization.Get("!!WEAPON_CACHE_FAVORTIE_LOCKED"));
        Singleton<UIToolTipController>.Instance.Show(this.tooltipFavoriteTarget, this.tooltipFavoriteConfig, str, -1f, null);
        Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.SetFavoriteWeapon(weaponTileCell.weaponItem.UniqueID, weaponTileCell.Favorite);
        this.UpdateFavoriteState(weaponTileCell.weaponItem.UniqueID);
        WeaponTileScript selectedTileInScroller = this.GetSelectedTileInScroller(weaponTileCell.weaponItem.UniqueID);
        if (selectedTileInScroller != null)
        {
            selectedTileInScroller.UpdateFavorite();
        }
    }

    /// <summary>
    /// Asks for confirmation before dropping. Only the confirm path sends a request.
    /// </summary>
    public void OnTapDrop()
    {
        string str = LORNETIALocalization.Get("!!WEAPON_DROP_TITLE");
        string str1 = LORNETIALocalization.Get("!!WEAPON_DROP_DESC");
        Singleton<SimplePopupController>.Instance.ShowPrompt(str, str1, new SimplePopupController.PopupButtonCallback(this.DropWeaponConfirmed), new SimplePopupController.PopupButtonCallback(this.DropWeaponCanceled), LORNETIALocalization.Get("!!WEAPON_BUTTON_DROP"), LORNETIALocalization.Get("!!BUTTON_CANCEL"), SimplePopupController.PopupPriority.Normal, false, null, false, string.Empty, 0);
    }

    public void OnTapGetMore()
    {
        StoreMain.Show(StoreMain.TabType.Offers, StoreMain.OfferSortType.WeaponFirst);
    }

    public void DropWeaponConfirmed()
    {
        WeaponCacheTabController.DropWeapon(this.currentWeapon.UniqueID, new MisaFen.MessageCallback(this.WeaponDropCallback));
    }

    public void DropWeaponCanceled()
    {
    }

    /// <summary>
    /// Runs after the server accepted the drop. It removes the weapon from the save data, its
    /// new-status record and both tile lists. The focus is then cleared, so the next tile the
    /// scroller binds becomes the focus through PopulateWeaponTile.
    /// </summary>
    private void WeaponDropCallback(bool success, Dictionary<string, object> dict)
    {
        if (!success)
        {
            return;
        }
        Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Weapons.Remove(this.currentWeapon.UniqueID);
        Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.ClearWeaponNotNewStatus(this.currentWeapon.UniqueID);
        WeaponTileCell tileCellFromList = this.GetTileCellFromList(this.mMasterList, this.currentWeapon.UniqueID);
        if (tileCellFromList != null)
        {
            this.mMasterList.Remove(tileCellFromList);
            this.mDispList.Remove(tileCellFromList);
        }
        this.currentWeapon = null;
        this.mMultiScroller.SetDataAndTween(this.mDispList.ToArray(), this.hideScrollerContentTween, this.showScrollerContentTween, true, new Action(this.ForceScrollerCellSizeSquare));
        this.UpdateWeaponSlotCount();
        this.UpdateCacheFullWarning();
        this.RefreshFocusedWeapon(true);
        RosterSuperstarHubController.UpdateCharacterBanner();
        WPAnalyticsManager.Instance.TrackUpgradeUpgradableEntity_Drop();
    }

    /// <summary>
    /// Entering IMPROVE applies the Unequipped filter and starts the upgrade preview from nothing
    /// selected.
    /// </summary>
    public void OnTapImprove()
    {
        this.SetMenuMode(WeaponCacheTabController.WeaponMenuMode.IMPROVE);
    }

    /// <summary>
    /// Deselects all material while leaving the focused weapon's cell alone, then restores the
    /// normal effect text and list before returning to MAIN.
    /// </summary>
    public void OnTapCancelImprove()
    {
        foreach (WeaponTileCell mMasterList in this.mMasterList)
        {
            if (mMasterList.weaponItem == this.currentWeapon)
            {
                continue;
            }
            mMasterList.Selected = false;
        }
        this.RefreshWeaponDescription();
        this.RefreshList();
        this.SetMenuMode(WeaponCacheTabController.WeaponMenuMode.MAIN);
    }

    /// <summary>
    /// Opens the upgrade modal when the last previewed cost is affordable, and shows the
    /// not-enough-soft-currency popup with that cost otherwise.
    /// </summary>
    public void OnTapImproveProceed()
    {
        if (this.upgradeCost <= Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.SoftCurrency)
        {
            this.OpenWeaponUpgradeModal();
            return;
        }
        CurrencyData data = DataManagerCore<CurrencyDataManager, CurrencyData>.Instance.GetData("SoftCurrency", true);
        string str = LORNETIALocalization.Get("!!Err_Not_Enough_Coin");
        string str1 = LORNETIALocalization.Get("!!ERR_NOT_ENOUGH_CURRENCY", "You do not have enough <currency> to <purpose>");
        str1 = str1.Replace("<currency>", data.CurrencyName);
        str1 = str1.Replace("<purpose>", LORNETIALocalization.Get("!!WEAPON_IMPROVE"));
        Singleton<SimplePopupController>.Instance.ShowNotEnoughSoftCurrency(str1, this.upgradeCost, true, str);
    }

    /// <summary>
    /// Clears the comparison selection, keeping the focused weapon's own flag, and returns to MAIN.
    /// </summary>
    public void OnTapCancelCompare()
    {
        foreach (WeaponTileCell mMasterList in this.mMasterList)
        {
            if (mMasterList.weaponItem == this.currentWeapon)
            {
                continue;
            }
            mMasterList.Selected = false;
        }
        this.RefreshWeaponDescription();
        this.RefreshList();
        this.SetMenuMode(WeaponCacheTabController.WeaponMenuMode.MAIN);
    }

    /// <summary>
    /// Makes the given weapon the focus before leaving compare mode.
    /// </summary>
    public void OnTapCancelCompare(WeaponItem _weapon)
    {
        this.currentWeapon = _weapon;
        this.OnTapCancelCompare();
    }

    /// <summary>
    /// Collects the UniqueIDs of the selected material, skipping the focused weapon, and opens the
    /// upgrade modal with the current level and the previewed level and cost. With no material
    /// selected, it does nothing.
    /// </summary>
    public void OpenWeaponUpgradeModal()
    {
        List<string> strs = new List<string>();
        foreach (WeaponTileCell mMasterList in this.mMasterList)
        {
            if (mMasterList.weaponItem.UniqueID == this.currentWeapon.UniqueID)
            {
                continue;
            }
            if (!mMasterList.Selected)
            {
                continue;
            }
            strs.Add(mMasterList.weaponItem.UniqueID);
        }
        if (strs.Count == 0)
        {
            return;
        }
        WeaponUpgradeModalController.OpenWeaponUpgradeModal(this.currentWeapon, strs.ToArray(), (int)this.currentWeapon.Level, this.newLevel, this.upgradeCost);
    }

    /// <summary>
    /// Offers the next cache size tier for its hard-currency cost. The prompt states the number of
    /// extra slots; for example, space 50 with a next limit of 60 reads "10 slots". Nothing is
    /// shown when there is no further tier or the currency data is missing.
    /// </summary>
    public void OnTapIncreaseCap()
    {
        int weaponInventorySpace = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.WeaponInventorySpace;
        WeaponCacheLimitData nextCap = WeaponCacheLimitDataManager.Instance.GetNextCap(weaponInventorySpace);
        if (nextCap != null)
        {
            CurrencyData data = DataManagerCore<CurrencyDataManager, CurrencyData>.Instance.GetData(MiscParams.WeaponCacheLimitExpandCurrency, true);
            if (data != null)
            {
                string str = LORNETIALocalization.Get("!!WEAPON_EXPAND_TITLE", "EXPAND CACHE");
                string str1 = LORNETIALocalization.Get("!!WEAPON_EXPAND_DESC", "Expand cache by <val1> slots for <amount> <currency>");
                str1 = str1.Replace("<val1>", (nextCap.Limit - weaponInventorySpace).ToString());
                str1 = str1.Replace("<amount>", nextCap.HCCost.ToString());
                str1 = str1.Replace("<currency>", data.CurrencyName);
                string str2 = LORNETIALocalization.Get("!!ERR_NOT_ENOUGH_CURRENCY", "You do not have enough <currency> to <purpose>");
                str2 = str2.Replace("<currency>", data.CurrencyName);
                str2 = str2.Replace("<purpose>", LORNETIALocalization.Get("!!WEAPON_BUTTON_EXPAND", "EXPAND"));
                Singleton<SimplePopupController>.Instance.ShowHardCurrencyPurchasePrompt(str1, str2, nextCap.HCCost, new SimplePopupController.PopupButtonCallback(this.IncreaseCapConfirmed), true, str, null, data.ID, LORNETIALocalization.Get("!!WEAPON_BUTTON_EXPAND", "EXPAND"), LORNETIALocalization.Get("!!BUTTON_CANCEL"));
            }
        }
    }

    public void IncreaseCapConfirmed()
    {
        WeaponCacheTabController.IncreaseCap(new MisaFen.MessageCallback(this.IncreseCapCallback));
    }

    /// <summary>
    /// On success, updates the warning and the slot count to the new space.
    /// </summary>
    private void IncreseCapCallback(bool success, Dictionary<string, object> dict)
    {
        if (success)
        {
            this.UpdateCacheFullWarning();
            this.UpdateWeaponSlotCount();
        }
    }

    /// <summary>
    /// Initializes the sort dropdown once, using an unset display as the not-yet-initialized
    /// marker. It then redefines the three sort entries each time, with the entry matching
    /// mSortType marked selected.
    /// </summary>
    private void PopulateDropdownMenu()
    {
        if (this.sortDropDown.dropDownDisplay == null)
        {
            this.sortDropDown.InitDropDown();
            this.sortDropDown.onClickReturnsIndex = true;
            this.sortDropDown.onSelectIndex = new Action<int>(this.OnClickSortType);
        }
        this.sortDropDown.ResetDropDownData();
        for (int i = 0; i < 3; i++)
        {
            this.sortDropDown.DefineDropDownDataItem(i, string.Empty, this.GetSortTypeName((WeaponCacheTabController.SortType)i), string.Empty, (int)WeaponCacheTabController.mSortType == i, -1, false, false);
        }
        this.sortDropDown.UpdateButtonDisplay();
    }

    /// <summary>
    /// Initializes the filter dropdown once and clears every filter at that point. After that, the
    /// filters carry over between openings through the static array. The seven entries are
    /// redefined each time from mFilters.
    /// </summary>
    private void PopulateDropdownFilterMenu()
    {
        if (this.filterDropDown.dropDownDisplay == null)
        {
            this.filterDropDown.InitDropDown();
            this.filterDropDown.onClickReturnsIndex = true;
            this.filterDropDown.onSelectIndex = new Action<int>(this.OnClickFilterType);
            for (int i = 0; i < 7; i++)
            {
                WeaponCacheTabController.mFilters[i] = false;
            }
        }
        this.filterDropDown.ResetDropDownData();
        for (int j = 0; j < 7; j++)
        {
            // True only for the New and Unequipped entries (index above 4), and passed in the same
            // argument position for all seven entries.
            bool flag = j > 4;
            this.filterDropDown.DefineDropDownDataItem(j, string.Empty, this.GetFilterTypeName((WeaponCacheTabController.FilterType)j), string.Empty, WeaponCacheTabController.mFilters[j], -1, flag, false);
        }
        this.filterDropDown.UpdateButtonDisplay();
        this.filterDropDown.UpdateFilterText();
        this.filterDropDown.SetArrow(false);
    }

    /// <summary>
    /// Applies a sort chosen from the dropdown. The reverse button also calls this to re-sort in
    /// place. The scroller is rebound with tall cells in EQUIP mode and square cells otherwise.
    /// </summary>
    public void OnClickSortType(int _index)
    {
        WeaponCacheTabController.mSortType = (WeaponCacheTabController.SortType)_index;
        this.UpdateSortDirectionArrow();
        this.SortMasterList();
        this.RefreshList();
        if (this.menuMode == WeaponCacheTabController.WeaponMenuMode.EQUIP)
        {
            this.mMultiScroller.SetDataAndTween(this.mDispList.ToArray(), this.hideScrollerContentTween, this.showScrollerContentTween, true, new Action(this.ForceScrollerCellSizeTall));
            return;
        }
        this.mMultiScroller.SetDataAndTween(this.mDispList.ToArray(), this.hideScrollerContentTween, this.showScrollerContentTween, true, new Action(this.ForceScrollerCellSizeSquare));
    }

    /// <summary>
    /// Color filters (indices 0–4) are mutually exclusive: choosing one clears the other colors
    /// before toggling. New and Unequipped toggle on their own. For example, with Red on, tapping
    /// Blue gives Blue only, and tapping Blue again leaves no color filter.
    /// </summary>
    public void OnClickFilterType(int _index)
    {
        if (_index <= 4)
        {
            for (int i = 0; i <= 4; i++)
            {
                if (i != _index)
                {
                    WeaponCacheTabController.mFilters[i] = false;
                }
            }
        }
        WeaponCacheTabController.mFilters[_index] = !WeaponCacheTabController.mFilters[_index];
        for (int j = 0; j < 7; j++)
        {
            this.filterDropDown.SetSelectedFlag(j, WeaponCacheTabController.mFilters[j]);
        }
        this.filterDropDown.UpdateButtonDisplay();
        // Reloads mFilters from the dropdown after syncing, so the dropdown's own state becomes
        // the filter array.
        WeaponCacheTabController.mFilters = this.filterDropDown.GetFilters();
        this.RefreshList();
        if (this.menuMode == WeaponCacheTabController.WeaponMenuMode.EQUIP)
        {
            this.mMultiScroller.SetDataAndTween(this.mDispList.ToArray(), this.hideScrollerContentTween, this.showScrollerContentTween, true, new Action(this.ForceScrollerCellSizeTall));
            return;
        }
        this.mMultiScroller.SetDataAndTween(this.mDispList.ToArray(), this.hideScrollerContentTween, this.showScrollerContentTween, true, new Action(this.ForceScrollerCellSizeSquare));
    }

    /// <summary>
    /// Flips the direction, updates the arrow, and re-sorts with the current sort type.
    /// </summary>
    public void OnClickSortReverseButton()
    {
        WeaponCacheTabController.mReverseSort = !WeaponCacheTabController.mReverseSort;
        this.UpdateSortDirectionArrow();
        this.OnClickSortType((int)WeaponCacheTabController.mSortType);
    }

    /// <summary>
    /// Takes the label from the shared SortEntry names. Any type not listed here gives an empty
    /// string.
    /// </summary>
    private string GetSortTypeName(WeaponCacheTabController.SortType _type)
    {
        SortEntry sortEntry = null;
        switch (_type)
        {
            case WeaponCacheTabController.SortType.Talent:
            {
                sortEntry = new SortEntry(SortTypeEnum.Talent, false);
                break;
            }
            case WeaponCacheTabController.SortType.Level:
            {
                sortEntry = new SortEntry(SortTypeEnum.Level, false);
                break;
            }
            case WeaponCacheTabController.SortType.Rarity:
            {
                sortEntry = new SortEntry(SortTypeEnum.Rarity, false);
                break;
            }
        }
        if (sortEntry != null)
        {
            return sortEntry.GetName();
        }
        return string.Empty;
    }

    /// <summary>
    /// Gives the localized label for each filter index. FilterType.Count or any other value gives
    /// an empty string.
    /// </summary>
    private string GetFilterTypeName(WeaponCacheTabController.FilterType _type)
    {
        switch (_type)
        {
            case WeaponCacheTabController.FilterType.Red:
            {
                return LORNETIALocalization.Get("!!SORT_RED");
            }
            case WeaponCacheTabController.FilterType.Green:
            {
                return LORNETIALocalization.Get("!!SORT_GREEN");
            }
            case WeaponCacheTabController.FilterType.Blue:
            {
                return LORNETIALocalization.Get("!!SORT_BLUE");
            }
            case WeaponCacheTabController.FilterType.Purple:
            {
                return LORNETIALocalization.Get("!!SORT_PURPLE");
            }
            case WeaponCacheTabController.FilterType.Yellow:
            {
                return LORNETIALocalization.Get("!!SORT_YELLOW");
            }
            case WeaponCacheTabController.FilterType.New:
            {
                return LORNETIALocalization.Get("!!NEW");
            }
            case WeaponCacheTabController.FilterType.Unequipped:
            {
                return LORNETIALocalization.Get("!!WEAPON_FILTER_UNEQUIPPED");
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// The arrow is scaled to 1 vertically when reversed and to -1 otherwise.
    /// </summary>
    private void UpdateSortDirectionArrow()
    {
        if (WeaponCacheTabController.mReverseSort)
        {
            this.sortArrow.transform.SetLocalScaleY(1f);
            return;
        }
        this.sortArrow.transform.SetLocalScaleY(-1f);
    }

    /// <summary>
    /// Shows or collapses the warning block and toggles every warning background, depending on
    /// whether the save data reports the cache as full.
    /// </summary>
    private void UpdateCacheFullWarning()
    {
        bool flag = false;
        if (Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.IsWeaponCacheFull())
        {
            flag = true;
            this.valWarning.text = LORNETIALocalization.Get("!!WEAPON_CACHE_FULL_WARNING", "CACHE FULL! EXPAND CACHE OR DROP OR CONSUME WEAPONS");
            this.FlexBlock(this.WarningMessageBlock, true);
        }
        else
        {
            this.FlexBlock(this.WarningMessageBlock, false);
        }
        GameObject[] gameObjectArray = this.goWarningBackgrounds;
        for (int i = 0; i < (int)gameObjectArray.Length; i++)
        {
            gameObjectArray[i].SetActive(flag);
        }
    }

    /// <summary>
    /// Leaving the roster is blocked while the cache is full; a popup explains how to make room
    /// instead.
    /// </summary>
    public void CloseClicked()
    {
        if (!Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.IsWeaponCacheFull())
        {
            UITabManager.CloseParentScreen<RosterHubController>();
            return;
        }
        string str = LORNETIALocalization.Get("!!WEAPON_CACHE_FULL_TITLE", "CACHE FULL!");
        string str1 = LORNETIALocalization.Get("!!WEAPON_CACHE_FULL_DESC", "We have more weapons than will fit in the Cache!\nMake room by expanding the cache, consuming weapons to improve others, or dropping unneeded weapons.");
        Singleton<SimplePopupController>.Instance.ShowMessage(str, str1);
    }

    /// <summary>
    /// Runs once. Slot 0 uses the component on prefabCompare itself, and slot 1 is a clone of it
    /// placed under goCompareRoot. The blank placeholder is then moved to the end of its siblings.
    /// </summary>
    public void PopulateCompareLayout()
    {
        if (this.compareTiles == null)
        {
            this.compareTiles = new WeaponCacheCompareTileScript[2];
            this.compareTiles[0] = this.prefabCompare.GetComponent<WeaponCacheCompareTileScript>();
            this.compareTiles[1] = UnityExtensions.InstantiateAsChild(this.goCompareRoot, this.prefabCompare).GetComponent<WeaponCacheCompareTileScript>();
            this.goCompareBlank.transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Passes the weapon with this UniqueID to the analytics manager, or null when the save data no
    /// longer holds it.
    /// </summary>
    public static void PresetWeaponEventParams(string _wid)
    {
        WPResourceData resourcesData = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData;
        WeaponItem item = null;
        if (resourcesData.Weapons.ContainsKey(_wid))
        {
            item = resourcesData.Weapons[_wid];
        }
        WPAnalyticsManager.Instance.PresetUpgradableEntityPrams(item);
    }

    /// <summary>
    /// Builds the equip operation, registers it with the multiplayer singleton to block until the
    /// given message, then executes it and records analytics. Drop, upgrade and cap increase below
    /// follow the same order.
    /// </summary>
    public static void EquipWeapon(string _cid, string _wid, MisaFen.MessageCallback callback = null)
    {
        TFServerOp tFServerOp = Multiplayer.Multiplayer.WeaponEquip(Singleton<SessionManager>.Instance.theSession, _cid, _wid, callback);
        Singleton<ICMultiplayer>.Instance.BlockTillMessage(12101, null, tFServerOp);
        tFServerOp.Execute();
        WeaponCacheTabController.PresetWeaponEventParams(_wid);
    }

    public static void DropWeapon(string _wid, MisaFen.MessageCallback callback = null)
    {
        TFServerOp tFServerOp = Multiplayer.Multiplayer.WeaponDrop(Singleton<SessionManager>.Instance.theSession, _wid, callback);
        Singleton<ICMultiplayer>.Instance.BlockTillMessage(12102, null, tFServerOp);
        tFServerOp.Execute();
        WeaponCacheTabController.PresetWeaponEventParams(_wid);
    }

    public static void UpgradeWeapon(string _wuid_upgrade, string[] _wuids_consume, MisaFen.MessageCallback callback = null)
    {
        TFServerOp tFServerOp = Multiplayer.Multiplayer.WeaponUpgrade(Singleton<SessionManager>.Instance.theSession, _wuid_upgrade, _wuids_consume, callback);
        Singleton<ICMultiplayer>.Instance.BlockTillMessage(12103, null, tFServerOp);
        tFServerOp.Execute();
        WeaponCacheTabController.PresetWeaponEventParams(_wuid_upgrade);
    }

    public static void IncreaseCap(MisaFen.MessageCallback callback = null)
    {
        TFServerOp tFServerOp = Multiplayer.Multiplayer.WeaponIncreaseLimit(Singleton<SessionManager>.Instance.theSession, callback);
        Singleton<ICMultiplayer>.Instance.BlockTillMessage(12104, null, tFServerOp);
        tFServerOp.Execute();
    }

    /// <summary>
    /// Marks the active weapon tab, if there is one, for a rebuild on its next OnFocus.
    /// </summary>
    public static void SetWeaponUpgradedFlag()
    {
        WeaponCacheTabController activeTab = UITabManager.GetActiveTab<WeaponCacheTabController, RosterHubController>();
        if (activeTab != null)
        {
            activeTab.weaponUpgraded = true;
        }
    }

    /// <summary>
    /// Counts weapons still marked new. When the cache is full it returns -1 instead, whatever that
    /// count is.
    /// </summary>
    public static int GetWeaponStackCount()
    {
        int num = 0;
        foreach (KeyValuePair<string, WeaponItem> weapon in Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Weapons)
        {
            WeaponItem value = weapon.Value;
            if (!Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.IsWeaponNew(value.UniqueID))
            {
                continue;
            }
            num++;
        }
        if (Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.IsWeaponCacheFull())
        {
            num = -1;
        }
        return num;
    }

    /// <summary>
    /// Square 120×120 cells for weapon tiles. The get-weapons buttons are also updated from the
    /// display list size.
    /// </summary>
    private void ForceScrollerCellSizeSquare()
    {
        this.ForceScrollerCellSize(120f, 120f);
        this.UpdateGetWeaponButton(true, this.mDispList.Count);
    }

    /// <summary>
    /// 120×130 cells, used while the scroller shows character tiles.
    /// </summary>
    private void ForceScrollerCellSizeTall()
    {
        this.ForceScrollerCellSize(120f, 130f);
        this.UpdateGetWeaponButton(true, this.mDispList.Count);
    }

    private void ForceScrollerCellSize(float width, float height)
    {
        base.StartCoroutine(this.ForceUpdateCellSizeSequence(width, height));
    }

    /// <summary>
    /// Waits frame by frame until the scroller has a child with a GridLayoutGroup, then sets its
    /// cell size once and stops.
    /// </summary>
    private IEnumerator ForceUpdateCellSizeSequence(float width, float height)
    {
        GridLayoutGroup grid = null;
        while (grid == null)
        {
            if (this.mMultiScroller.myScroller.transform.childCount > 0)
            {
                grid = this.mMultiScroller.myScroller.GetComponentInChildren<GridLayoutGroup>();
                if (grid != null)
                {
                    grid.cellSize = new Vector2(width, height);
                }
            }
            yield return null;
        }
        yield break;
    }

    /// <summary>
    /// The top button shows only when the list is empty. The corner button shows only when the list
    /// is not empty and the cache has room. Passing false hides both.
    /// </summary>
    private void UpdateGetWeaponButton(bool isShow, int count = 0)
    {
        if (isShow)
        {
            this.weaponButton_Top.SetActive(count == 0);
            this.weaponButton_Corner.SetActive(count > 0 && !Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.IsWeaponCacheFull());
            return;
        }
        this.weaponButton_Top.SetActive(false);
        this.weaponButton_Corner.SetActive(false);
    }

    public GameObject[] GetWeaponTiles()
    {
        return this.mMultiScroller.GetActiveCells();
    }

    /// <summary>
    /// Before the intro finishes, the block is toggled at once. After that, it is animated by
    /// SpacingCo, but only when its active state actually changes. The block must be in FlexBlocks,
    /// because SpacingCo looks up its height by index.
    /// </summary>
    public void FlexBlock(GameObject block, bool isShow)
    {
        if (!this.introComplete)
        {
            block.SetActive(isShow);
            return;
        }
        if (block.activeSelf != isShow)
        {
            base.StartCoroutine(this.SpacingCo(block, isShow));
        }
    }

    /// <summary>
    /// Animates a block open or shut over 0.2 s while input is locked. Height, alpha and vertical
    /// scale are eased together. The block is made active for the animation and set to its final
    /// active state at the end. The unlock at the end matches the lock at the start.
    /// </summary>
    public IEnumerator SpacingCo(GameObject block, bool isShow)
    {
        InputLock.Lock();
        int blockIndex = UnityExtensions.IndexOf<GameObject>(this.FlexBlocks, block);
        // The open height comes from FlexBlockHeights at the block's index, and the closed height
        // is 0.
        float targetHeight = (!isShow ? 0f : this.FlexBlockHeights[blockIndex]);
        float height = block.GetComponent<RectTransform>().GetHeight();
        LayoutElement layout = block.GetComponent<LayoutElement>();
        CanvasGroup canvasGroup = block.GetComponent<CanvasGroup>();
        block.SetActive(true);
        float elapsed = 0f;
        float duration = 0.2f;
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float progress = Mathf.Clamp01(elapsed / duration);
            float t = elapsed;
            // Quadratic ease-in-out over two halves of the duration. For example, at 0.05 s t is
            // 0.5 and progress 0.125; at 0.15 s t is 1.5, reduced to 0.5, and progress 0.875.
            t /= duration / 2f;
            if ((double)t < 1)
            {
                progress = 0.5f * t * t;
            }
            else
            {
                t--;
                progress = -0.5f * (t * (t - 2f) - 1f);
            }
            // Vertical scale goes from 0 to -1 when showing and from -1 to 0 when hiding.
            block.transform.localScale = new Vector3(1f, Mathf.Lerp((!isShow ? -1f : 0f), (!isShow ? 0f : -1f), progress), 1f);
            if (canvasGroup != null)
            {
                canvasGroup.alpha = Mathf.Lerp((!isShow ? 1f : 0f), (!isShow ? 0f : 1f), progress);
            }
            if (layout != null)
            {
                layout.minHeight = Mathf.Lerp(height, targetHeight, progress);
                layout.preferredHeight = Mathf.Lerp(height, targetHeight, progress);
            }
            yield return 0;
        }
        // Snaps every value to its exact target, because the last frame can overshoot the
        // duration.
        block.transform.localScale = new Vector3(1f, (!isShow ? 0f : -1f), 1f);
        if (canvasGroup != null)
        {
            canvasGroup.alpha = (!isShow ? 0f : 1f);
        }
        if (layout != null)
        {
            layout.minHeight = targetHeight;
            layout.preferredHeight = targetHeight;
        }
        block.SetActive(isShow);
        InputLock.Unlock();
    }

    /// <summary>
    /// Order matches the mFilters indices and the filter dropdown entries; Count equals the array
    /// length of 7.
    /// </summary>
    public enum FilterType
    {
        Red,
        Green,
        Blue,
        Purple,
        Yellow,
        New,
        Unequipped,
        Count
    }

    /// <summary>
    /// Order matches the sort dropdown indices, which OnClickSortType casts back to this enum.
    /// </summary>
    public enum SortType
    {
        Talent,
        Level,
        Rarity,
        Count
    }

    /// <summary>
    /// UNKNOWN is used only as the starting value, before the first mode is set.
    /// </summary>
    public enum WeaponMenuMode
    {
        MAIN,
        IMPROVE,
        EQUIP,
        COMPARE,
        UNKNOWN
    }
}
