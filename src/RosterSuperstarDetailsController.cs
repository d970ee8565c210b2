/*
 * Displays one wrestler's stats and lets the player spend XP currency items to level it up, using
 * a level slider, one spinner per currency and a level-up button. Assigning the wrestler property
 * snapshots the previous and current stats and trainer buffs, and when the same superstar group is
 * shown again, as after a level-up, AnimateStats tweens the tiles from one snapshot to the other.
 * The slider and spinners drive each other: slider moves call RefreshXPSpinners, which applies a
 * per-level spending table built by CalculateSpinnersAtEachLevel with CalcChange, and spinner
 * changes move the slider through SetNonNativeSliderValue, whose nonNativeSetting flag separates
 * script writes from drags. RefreshLevelUpState chooses a LevelUpState and RefreshLevelUpUI shows
 * the matching controls. Setup must run before Populate, since it builds the stat tiles, titles,
 * icons and spinners that every later step indexes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MisaFen;
using Commands;
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;
using UnityEngine.UI;

public class RosterSuperstarDetailsController : UITabScreen
{
    /// <summary>
    /// Each value is an index into statTiles, statTitles, statIcons and the array from GetStats, so
    /// a new member needs matching entries in Setup and GetStats, which fill those indices by hand;
    /// Talent at 0 is the only stat placed in the power tile group.
    /// </summary>
    private enum StatType
    {
        Talent = 0,
        MaxHealth,
        GemRed,
        GemBlue,
        GemGreen,
        GemYellow,
        GemPurple
    };
    /// <summary>
    /// Chosen by RefreshLevelUpState in priority order, and each value has its own case in
    /// RefreshLevelUpUI; HideSlider is used only while isAnimating is true.
    /// </summary>
    private enum LevelUpState
    {
        Available,
        NotEnoughXPCurrency,
        LevelCapReached,
        MaxLevelReached,
        HideSlider
    };

    [Header("Roster Superstar Details")]
    [SerializeField]
    private Transform statPowerTileGroup;
    [SerializeField]
    private Transform statTileGroup;
    [SerializeField]
    private GameObject StatTilePrefab;
    [SerializeField]
    private UIToolTipController.Config statToolTipConfig;
    [SerializeField]
    private GameObject movesToolTipPrefab;

    [Header("XP Spinners")]
    [SerializeField]
    private RosterSuperstarXPNode[] XPNodes;
    [SerializeField]
    private GameObject XPSpinnerPrefab;

    [Header("XP Slider")]
    [SerializeField]
    private Button ButtonMinus;
    [SerializeField]
    private Button ButtonPlus;
    [SerializeField]
    private Slider XPSlider;
    [SerializeField]
    private LORNETIATextMeshProUGUI val_XPSlider_MinLevel = null;
    [SerializeField]
    private LORNETIATextMeshProUGUI val_XPSlider_UpgradeLevel = null;
    [SerializeField]
    private LORNETIATextMeshProUGUI val_XPSlider_UpgradeLevel_Ghost = null;
    [SerializeField]
    private LORNETIATextMeshProUGUI val_XPSlider_MaxLevel = null;

    [Header("Level Up Button")]
    [SerializeField]
    private Button LevelUpButton;
    [SerializeField]
    private UIButtonArtSpawner LevelUpButtonArt;

    [Header("Can't Level Displays")]
    [SerializeField]
    private GameObject cantLevelMessage;
    [SerializeField]
    private GameObject levelMaxObj;
    [SerializeField]
    private LORNETIATextMeshProUGUI cantLevelText;
    [SerializeField]
    private Button GetMoreButton;
    [SerializeField]
    private Image GetMoreBagImage;

    [Header("Level Up VFX")]
    [SerializeField]
    private float levelUpDuration = 0.6f;
    /// <summary>
    /// Pause AnimateStats waits after starting each tile's tween, so tiles start one after another
    /// rather than together.
    /// </summary>
    [SerializeField]
    private float delayBetweenStatAnimation = 0.2f;
    /// <summary>
    /// Stagger per spinner index for the use tweens: with 0.2, spinner 0 starts at once and spinner
    /// 3 starts after 0.6 seconds.
    /// </summary>
    [SerializeField]
    private float XpSpinnerInbetweenDelay = 0.2f;

    [Header("Sound")]
    [SerializeField]
    private AudioClip arrowSound;
    [SerializeField]
    private AudioClip clickSound;

    /// <summary>
    /// Key under which the ScreenInfo carries the WrestlerItem, read by Populate and written again
    /// for the moves tooltip.
    /// </summary>
    public const string INFO_WRESTLER = "wrestler";

    WrestlerItem _Wrestler;
    /// <summary>
    /// The setter shifts the current snapshot into the prev fields before recomputing, so prevStats
    /// and prevBuffs always describe what was shown before this assignment; AnimateStats tweens
    /// from them. Reversing the two blocks would make prev and curr identical and the animation
    /// would show no change.
    /// </summary>
    WrestlerItem wrestler
    {
        get { return _Wrestler; }
        set
        {
            _Wrestler = value;

            prevRarity = currRarity;
            prevStats = currStats;
            prevBuffs = currBuffs;

            currRarity = _Wrestler.Form.Rarity;
            currStats = GetStats(_Wrestler);
            // Trainer buffs are looked up by group ID and the talent value truncated to int, then
            // narrowed to the User trainer type, so the buff list can change when talent rises.
            currBuffs = TrainerDataManager.Instance.GetActiveBuffsAsTrainer(wrestler.Form.GroupID, (int)currStats[0]);
            currBuffs = TrainerDataManager.Instance.GetFilteredBuff(currBuffs, TrainerData.TrainerType.User);
        }
    }

    /// <summary>
    /// Stays null until SetupXPSpinners runs; spinner i always sits on XPNodes[i], which other
    /// methods rely on when they index XPNodes by spinner position.
    /// </summary>
    private List<RosterSuperstarXPSpinner> xpSpinners = null;
    private List<EnhanceInfo> UnlockFeatureList;
    /// <summary>
    /// Grown on demand by GetTrainerStatTileAt and never shrunk; tiles beyond the current buff
    /// count are hidden instead of destroyed.
    /// </summary>
    private List<RosterSuperstarDetailStatTileController> trainerStatTiles = new List<RosterSuperstarDetailStatTileController>();
    private RosterSuperstarDetailStatTileController[] statTiles;
    private string[] statTitles;
    private Sprite[] statIcons;

    /// <summary>
    /// Counts the StatType names on each read; with seven members it is 7, the length of every
    /// per-stat array here.
    /// </summary>
    private int StatTypeCount => System.Enum.GetNames(typeof(StatType)).Length;
    /// <summary>
    /// Returns the trainer tile for a buff index, instantiating tiles until the list is long
    /// enough; asking for index 2 when none exist creates three tiles.
    /// </summary>
    private RosterSuperstarDetailStatTileController GetTrainerStatTileAt(int index)
    {
        // Returns null when the base tile array does not have one tile per StatType.
        if (statTiles.Length != System.Enum.GetNames(typeof(StatType)).Length)
            return null;

        while (trainerStatTiles.Count <= index)
        {
            // As in Setup, index 0 goes to the power group, so the first trainer tile is parented
            // beside the Talent tile.
            Transform parent = index == 0 ? statPowerTileGroup : statTileGroup;
            trainerStatTiles.Add(parent.InstantiateAsChild(StatTilePrefab).GetComponent<RosterSuperstarDetailStatTileController>());
        }

        return trainerStatTiles[index];
    }

    /// <summary>
    /// Soft-currency price of the current spinner selection, set by RefreshLevelUpButton and read
    /// by OnClickLevelUp, LevelUp and TutorialLevelUp.
    /// </summary>
    int levelUpSCCost;
    int prevRarity;
    float[] prevStats;
    float[] currStats;
    int currRarity;
    List<BuffData> prevBuffs;
    List<BuffData> currBuffs;

    /// <summary>
    /// While true, RefreshLevelUpState forces HideSlider, so the slider cannot be used during
    /// AnimateStats.
    /// </summary>
    public bool isAnimating = false;

    LevelUpState levelUpState = LevelUpState.LevelCapReached;
    Coroutine _animateStatsRoutine;
    /// <summary>
    /// Assigning here stops any running routine first, so writing null cancels the animation and
    /// starting a new one never leaves two running.
    /// </summary>
    Coroutine animateStatsRoutine
    {
        get { return _animateStatsRoutine; }
        set { if (_animateStatsRoutine != null) StopCoroutine(_animateStatsRoutine); _animateStatsRoutine = value; }
    }

    private int _minTargetLevel = 0; //minimum level displayed by UI controls
    /// <summary>
    /// The setter also writes the minimum label, so the label always matches the value.
    /// </summary>
    private int minTargetLevel
    {
        get { return _minTargetLevel; }
        set
        {
            _minTargetLevel = value;
            val_XPSlider_MinLevel.text = _minTargetLevel.ToString();
        }
    }
    private int _maxTargetLevel = 0; //maximum level displayed by UI controls
    /// <summary>
    /// Same as minTargetLevel: assigning also updates the maximum label.
    /// </summary>
    private int maxTargetLevel
    {
        get { return _maxTargetLevel; }
        set
        {
            _maxTargetLevel = value;
            val_XPSlider_MaxLevel.text = _maxTargetLevel.ToString();
        }
    }

    /// <summary>
    /// +1 after a drag toward the maximum, -1 toward the minimum, 0 after release or a script
    /// write; RefreshXPSpinners reads it to decide whether a drag may change the spinners.
    /// </summary>
    private int sliderDirection = 0;
    /// <summary>
    /// Level RefreshXPSpinners falls back to when a drag would need the spinners changed against
    /// the drag's direction.
    /// </summary>
    private int lastKnownSliderValue = 0; //slider value last time it was visually correct

    private int nativeSliderValue = 0; //current slider position
    /// <summary>
    /// Updated only by native changes and on pointer release, so comparing it with
    /// nativeSliderValue gives the drag direction.
    /// </summary>
    private int lastKnownNativeSliderValue = 0; // last known position - should be the same
    private bool xpSliderIsPointerDown = false;

    private bool isFirstRefresh = true;
    /// <summary>
    /// Raised only around code writes to XPSlider.value, letting OnXPSliderValueChanged and
    /// RefreshXPSpinners treat those writes differently from the player's drags.
    /// </summary>
    private bool nonNativeSetting = false; //are we calling OnXPSliderValueChanged via code

    /// <summary>
    /// Level to (currency ID to count to spend), filled for every level from minTargetLevel to
    /// maxTargetLevel by CalculateSpinnersAtEachLevel.
    /// </summary>
    private Dictionary<int, Dictionary<string, int>> spinnerValuesAtEachLevel = new Dictionary<int, Dictionary<string, int>>();

    /// <summary>
    /// Builds everything later steps index by StatType: one tile per stat, localized titles and
    /// icons in the same order, then the spinners.
    /// </summary>
    public override void Setup()
    {
        StatTilePrefab = LORNETIAPrefabManager.Instance.FixPrefab(StatTilePrefab, false) as GameObject;
        movesToolTipPrefab = LORNETIAPrefabManager.Instance.FixPrefab(movesToolTipPrefab, false) as GameObject;

        int statTypeCount = StatTypeCount;
        // Only statTileGroup is cleared; the power group keeps its existing children.
        statTileGroup.DestroyAllChildren();

        statTiles = new RosterSuperstarDetailStatTileController[statTypeCount];
        for (int i = 0; i < statTypeCount; ++i)
        {
            Transform parent = i == 0 ? statPowerTileGroup : statTileGroup;
            statTiles[i] = parent.InstantiateAsChild(StatTilePrefab).GetComponent<RosterSuperstarDetailStatTileController>();
        }

        // Title and icon order must follow StatType and GetStats, since PopulateStats pairs them
        // by index.
        statTitles = new string[statTypeCount];
        statTitles[0] = LORNETIALocalization.Get("!!TALENT_TITLE");
        statTitles[1] = LORNETIALocalization.Get("!!MAX_HEALTH");
        statTitles[2] = LORNETIALocalization.Get("!!GEM_RED_NAME");
        statTitles[3] = LORNETIALocalization.Get("!!GEM_BLUE_NAME");
        statTitles[4] = LORNETIALocalization.Get("!!GEM_GREEN_NAME");
        statTitles[5] = LORNETIALocalization.Get("!!GEM_YELLOW_NAME");
        statTitles[6] = LORNETIALocalization.Get("!!GEM_PURPLE_NAME");

        statIcons = new Sprite[statTypeCount];
        statIcons[0] = Singleton<SharedSpritesHolder>.Instance.GetSSEnhanceTypeIcon(EnhanceInfo.InfoType.UpTalent);
        statIcons[1] = Singleton<SharedSpritesHolder>.Instance.GetSSEnhanceTypeIcon(EnhanceInfo.InfoType.UpHealth);
        statIcons[2] = Singleton<SharedSpritesHolder>.Instance.GetIconGemSprite(GemType.Red);
        statIcons[3] = Singleton<SharedSpritesHolder>.Instance.GetIconGemSprite(GemType.Blue);
        statIcons[4] = Singleton<SharedSpritesHolder>.Instance.GetIconGemSprite(GemType.Green);
        statIcons[5] = Singleton<SharedSpritesHolder>.Instance.GetIconGemSprite(GemType.Yellow);
        statIcons[6] = Singleton<SharedSpritesHolder>.Instance.GetIconGemSprite(GemType.Purple);

        SetupXPSpinners();
    }

    /// <summary>
    /// The hub's level text is refreshed on leaving, since a level-up here may have changed it.
    /// </summary>
    public override void Cleanup()
    {
        var screen = Singleton<UIManager>.Instance.GetScreen<RosterSuperstarHubController>();
        if (screen != null)
        {
            screen.UpdateSimpleLevelText();
        }
        CloseToolTip();
        base.Cleanup();
    }

    public void CloseToolTip()
    {
        // HasInstance is checked first, so Instance is read only when a tooltip controller already
        // exists.
        if (Singleton<UIToolTipController>.HasInstance && Singleton<UIToolTipController>.Instance.IsActive())
        {
            Singleton<UIToolTipController>.Instance.OnClickClose();
        }
    }

    public override void OnIntroFinished()
    {
        // TryGetScreen may return null, so the 3D model visibility is handled only when the hub
        // screen exists.
        var rosterSuperstarHubCont = Singleton<UIManager>.Instance.TryGetScreen<RosterSuperstarHubController>();
        if (rosterSuperstarHubCont != null)
        {
            rosterSuperstarHubCont.Handle3DModelVisibility();
        }
    }

    /// <summary>
    /// Receiving the wrestler already shown returns at once and keeps the slider and spinners as
    /// they are.
    /// </summary>
    public override void Populate(UIScreen.ScreenInfo info)
    {
        WrestlerItem fromList = info.Get<WrestlerItem>(INFO_WRESTLER);

        if (wrestler == fromList)
        {
            //Already showing this info
            return;
        }

        var groupId = fromList.Form.GroupID;
        // When a previous form is stored for this group, it is shown first and its record removed,
        // so the following Populate sees the same superstar group and animates from the earlier
        // form's stats to the new ones.
        if (Singleton<EvoSequenceController>.Instance.TryGetPrevWrestler(groupId, out var prevWrestler))
        {
            Populate(prevWrestler);
            Singleton<EvoSequenceController>.Instance.RemovePromote(groupId);
        }

        Populate(fromList);
    }

    /// <summary>
    /// Cancels the animation through the property and clears isAnimating, so the next
    /// RefreshLevelUpState does not stay in HideSlider.
    /// </summary>
    public void OnDisable()
    {
        CloseToolTip();
        animateStatsRoutine = null;
        isAnimating = false;
    }

    /// <summary>
    /// Shows a wrestler, animating when it belongs to the same superstar group as the one already
    /// shown and otherwise resetting spinners and slider and redrawing the stats directly.
    /// LevelUpCallback passes the same object back after a level-up: the setter still moves the old
    /// stats into prev, so the tiles count up to the new values.
    /// </summary>
    void Populate(WrestlerItem wrestler)
    {
        var wrestlerHasChanged = this.wrestler != wrestler;
        if (wrestlerHasChanged)
        {
            // The slider is reset only when a wrestler was already shown, and isFirstRefresh makes
            // the next RefreshLevelUpState place the slider at the highest reachable level.
            if (this.wrestler != null)
            {
                XPSlider.value = 0; //reset slider to zero if switching wrestlers
            }
            isFirstRefresh = true;
        }

        // Must be computed before the assignment below, which replaces this.wrestler.
        var animateStats = this.wrestler != null && this.wrestler.Form.SSGroup.ID == wrestler.Form.SSGroup.ID;

        this.wrestler = wrestler;

        var screen = Singleton<UIManager>.Instance.GetScreen<RosterSuperstarHubController>();
        if (screen != null)
        {
            screen.UpdateSimpleLevelText();
        }
        // Any running animation is stopped before the new one starts or the stats are drawn
        // directly.
        animateStatsRoutine = null;
        isAnimating = false;
        if (animateStats)
        {
            animateStatsRoutine = StartCoroutine(AnimateStats());
        }
        else
        {
            animateStatsRoutine = null;
            // Spinners are cleared and the slider moved by script before RefreshLevelUpState, so
            // the state refresh rebuilds the slider range and spinners from a clean selection
            // before PopulateStats reads them.
            ResetXPSpinners();
            SetNonNativeSliderValue(0);
            RefreshLevelUpState();
            PopulateStats();
        }
    }

    /// <summary>
    /// Owned amounts are read again and the state recomputed each time the screen regains focus,
    /// because the inventory can change while it is not in front.
    /// </summary>
    public override void OnFocus()
    {
        base.OnFocus();
        RefreshXPSpinnersOwnedAmount();
        RefreshLevelUpState();
    }

    /// <summary>
    /// Returns stats in StatType index order: talent, health, then the five gem stats, red to
    /// purple.
    /// </summary>
    float[] GetStats(WrestlerItem wrestler)
    {
        var stats = new float[StatTypeCount];
        stats[0] = wrestler.Talent;
        stats[1] = wrestler.HP;
        stats[2] = wrestler.PWR;
        stats[3] = wrestler.AGI;
        stats[4] = wrestler.TEC;
        stats[5] = wrestler.RES;
        stats[6] = wrestler.CHT;

        return stats;
    }

    /// <summary>
    /// Draws every tile with its current value and the change the selected spinners would bring.
    /// Base stats fill indices 0 to 6 and buff values are appended after them. Percent buffs are
    /// scaled by 100, so 0.15 shows as 15. A buff missing at the next talent keeps its current
    /// value as next, giving a difference of 0. Differences are truncated to int.
    /// </summary>
    void PopulateStats()
    {
        var currStatsCopy = new List<float>(currStats);
        var nextStatsCopy = new List<float>(GetNextStats());

        // Buffs at the next level are looked up with the talent from the spinner-boosted stats, so
        // a buff rising with talent shows its coming increase.
        var buffs = TrainerDataManager.Instance.GetActiveBuffsAsTrainer(wrestler.Form.GroupID, (int)nextStatsCopy[0]);
        foreach (var buff in currBuffs)
        {
            currStatsCopy.Add(buff.ParamType == BuffData.BuffParamType.Percent ? buff.Value * 100f : buff.Value); // add current buffs to the statsLists 
            var nextStats = buffs.Find(m => m.BuffID == buff.BuffID); // get the same buff of the next level to compare
            nextStatsCopy.Add(nextStats != null ? (nextStats.ParamType == BuffData.BuffParamType.Percent ? nextStats.Value * 100f : nextStats.Value) : currStatsCopy[currStatsCopy.Count - 1]);
        }

        //Basic stats
        for (int i = 0; i < StatTypeCount; ++i)
        {
            var statTile = statTiles[i];
            var stat = (int)currStatsCopy[i];
            var diff = (int)(nextStatsCopy[i] - currStatsCopy[i]);
            statTiles[i].Populate(statIcons[i], statTitles[i], stat, diff, false, null, i);
        }

        //BuffSkills
        for(int j = 0; j < currBuffs.Count; ++j)
        {
            // Buff j lives at StatTypeCount + j in both lists; with seven base stats the first
            // buff is entry 7.
            int index = StatTypeCount + j;
            var buff = currBuffs[j];
            var statTile = GetTrainerStatTileAt(j);
            var stat = (int)currStatsCopy[index];
            var diff = (int)(nextStatsCopy[index] - currStatsCopy[index]);
            {
                statTile.gameObject.SetActive(true);
                // The percent flag and a click handler showing the buff's description are passed
                // along; statTile and buff are declared inside the loop, so each handler captures
                // its own tile and buff.
                statTile.Populate(Singleton<SharedSpritesHolder>.Instance.GetSSEnhanceTypeIcon(EnhanceInfo.InfoType.NewTrainerSkill), LORNETIALocalization.Get("!!TRAINER_SKILL"), stat, diff, buff.ParamType == BuffData.BuffParamType.Percent, () => OnClickTrainerSkillInfo(statTile, buff), index);
            }
        }

        // Tiles left over from a wrestler with more buffs are hidden.
        for(int j = currBuffs.Count; j < trainerStatTiles.Count; ++j)
        {
            trainerStatTiles[j].gameObject.SetActive(false);
        }

        var hubCtrl = Singleton<UIManager>.Instance.GetScreen<RosterSuperstarHubController>();
        if (hubCtrl != null)
        {
            hubCtrl.UpdateLevelUpStatus();
        }
    }

    /// <summary>
    /// Runs in phases: spinner use tweens, then count-ups from prev to current values for each base
    /// tile and then each buff tile, a wait until every count-up has reported completion, arrow
    /// tweens showing the change the spinners would bring, and finally a spinner reset and state
    /// refresh that re-enables the slider.
    /// </summary>
    IEnumerator AnimateStats()
    {
        // Set before RefreshLevelUpState so the slider is hidden for the whole animation.
        isAnimating = true;
        RefreshLevelUpState();

        int index = 0;
        int buffIndex = 0;
        var commands = new List<Command>();

        // collect the tweens for the xp spinners
        for (index = 0; index < xpSpinners.Count; ++index)
        {
            var xpSpinner = xpSpinners[index];
            // Only spinners that spent something and have a use tween play one; on completion each
            // clears its used amount and rereads what is owned.
            if (xpSpinner.usedAmount > 0 && xpSpinner.OnUseTween != null)
            {
                var tweenCommand = new UITweenCommand(index * XpSpinnerInbetweenDelay, xpSpinner.OnUseTween);
                tweenCommand.onComplete += delegate
                {
                    if (xpSpinner != null)
                    {
                        xpSpinner.usedAmount = 0;
                        xpSpinner.RefreshOwnedAmount();
                    }
                };
                commands.Add(tweenCommand);
            }
        }

        var xpSpinnerTweens = new ParallelCommand(commands.ToArray());
        bool xpSpinnerTweensComplete = false;
        xpSpinnerTweens.onComplete += delegate
        {
            xpSpinnerTweensComplete = true;
        };

        xpSpinnerTweens.Start();
        // Each frame is yielded until every spinner tween has completed.
        while (!xpSpinnerTweensComplete)
        {
            yield return null;
        }

        RefreshLevelUpState();

        var fromStats = new List<float>(prevStats);
        var toStats = new List<float>(currStats);
        var nextStats = new List<float>(GetNextStats());

        var nextbuffs = TrainerDataManager.Instance.GetActiveBuffsAsTrainer(wrestler.Form.GroupID, (int)nextStats[0]); // with +1 level stat
        foreach (var buff in currBuffs)
        {
            var prevStats = prevBuffs.Find(m => m.BuffID == buff.BuffID);
            // A buff absent before this change counts up from 0, so a newly gained buff appears to
            // grow from nothing.
            fromStats.Add(prevStats != null ? (prevStats.ParamType == BuffData.BuffParamType.Percent ? prevStats.Value * 100f : prevStats.Value) : 0);
            toStats.Add(buff.ParamType == BuffData.BuffParamType.Percent ? buff.Value * 100f : buff.Value);
            var nextStat = nextbuffs.Find(m => m.BuffID == buff.BuffID);
            nextStats.Add(nextStat != null ? (nextStat.ParamType == BuffData.BuffParamType.Percent ? nextStat.Value * 100f : nextStat.Value) : toStats[toStats.Count - 1]);
        }

        float duration = levelUpDuration;
        // Each completion callback adds one, and the wait below needs StatTypeCount plus the buff
        // count, for example 7 + 2 = 9.
        int isDone = 0; //using int instead of bool since if duration is 0, bool would get set to true before it got set to false.
        for (index = 0; index < StatTypeCount; ++index)
        {
            int fromStat = (int)fromStats[index];
            int toStat = (int)toStats[index];

            // Each base tile's tween starts only once the tile is active; a tile that stays
            // inactive holds the routine here.
            while (!statTiles[index].gameObject.activeInHierarchy)
            {
                yield return null;
            }

            statTiles[index].AnimateOriginalValue(statIcons[index], statTitles[index], fromStat, toStat, false, null, duration, () => isDone++);

            yield return new WaitForSeconds(delayBetweenStatAnimation);
        }
        for(buffIndex = 0; buffIndex < currBuffs.Count; ++buffIndex)
        {
            // After the base loop index equals StatTypeCount, so statIndex reaches the buff
            // entries appended after the seven base stats.
            var statIndex = index + buffIndex;
            var buff = currBuffs[buffIndex];
            var statTile = GetTrainerStatTileAt(buffIndex);
            int fromStat = (int)fromStats[statIndex];
            int toStat = (int)toStats[statIndex];

            statTile.gameObject.SetActive(true);
            statTile.AnimateOriginalValue(Singleton<SharedSpritesHolder>.Instance.GetSSEnhanceTypeIcon(EnhanceInfo.InfoType.NewTrainerSkill), LORNETIALocalization.Get("!!TRAINER_SKILL"), fromStat, toStat, buff.ParamType == BuffData.BuffParamType.Percent, () => OnClickTrainerSkillInfo(statTile, buff), duration, () => isDone += 1);

            yield return new WaitForSeconds(delayBetweenStatAnimation);
        }

        // buffIndex equals the buff count after the loop, so only surplus trainer tiles are
        // hidden.
        for (int j = buffIndex; j < trainerStatTiles.Count; ++j)
        {
            trainerStatTiles[j].gameObject.SetActive(false);
        }

        while (isDone < StatTypeCount + currBuffs.Count) //wait for all stat animations to finish
        {
            yield return null;
        }

        // Arrows show the difference between current and next values for each tile, with the buff
        // tiles using the offset entries as before.
        for (index = 0; index < StatTypeCount; ++index)
        {
            statTiles[index].PlayArrowTween((int)toStats[index], (int)(nextStats[index] - toStats[index]));
        }
        for (buffIndex = 0; buffIndex < currBuffs.Count; buffIndex++)
        {
            // index still equals StatTypeCount here, left by the arrow loop above.
            GetTrainerStatTileAt(buffIndex).PlayArrowTween((int)toStats[index + buffIndex], (int)(nextStats[index + buffIndex] - toStats[index + buffIndex]));
        }

        Singleton<LORNETIASoundPlayer>.Instance.Play(arrowSound);

        //Handle Hub Controller
        var hubCtrl = Singleton<UIManager>.Instance.GetScreen<RosterSuperstarHubController>();
        if (hubCtrl != null)
        {
            hubCtrl.UpdateLevelUpStatus();
        }

        // The backing field is cleared directly: going through the setter would call StopCoroutine
        // on the routine that is running this code.
        _animateStatsRoutine = null;
        isAnimating = false;

        // isAnimating is already false, so this refresh leaves HideSlider and rebuilds the slider
        // and spinners.
        ResetXPSpinners();
        RefreshLevelUpState();
    }

    /// <summary>
    /// Returns the stats the wrestler would have with the selected spinner XP added, by raising
    /// wrestler.Xp, reading the stats and restoring the original XP. A wrestler at its level cap
    /// gets its current stats, since extra XP could not raise them.
    /// </summary>
    float[] GetNextStats()
    {
        float[] floatArray;
        if (wrestler.IsLevelCapped())
        {
            floatArray = GetStats(wrestler);
        }
        else
        {
            int originalXp = (int)wrestler.Xp;
            wrestler.Xp = (int)wrestler.Xp + GetXPSpinnersValue();
            floatArray = GetStats(wrestler);
            wrestler.Xp = originalXp;
        }
        return floatArray;
    }

    /// <summary>
    /// Opens the moves tooltip at the tile's info button, passing the wrestler and an onRoster
    /// flag.
    /// </summary>
    private void OnClickMovesInfo(RosterSuperstarDetailStatTileController tile)
    {
        UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
        info.Add(INFO_WRESTLER, wrestler);
        info.Add("onRoster", true);
        Singleton<UIToolTipController>.Instance.Show(tile.InfoButton, statToolTipConfig, movesToolTipPrefab, info);
        Singleton<LORNETIASoundPlayer>.Instance.PlayOneShot(clickSound);
    }

    private void OnClickTrainerSkillInfo(RosterSuperstarDetailStatTileController tile, BuffData buff)
    {
        Singleton<UIToolTipController>.Instance.Show(tile.InfoButton, statToolTipConfig, buff.Desc);
        Singleton<LORNETIASoundPlayer>.Instance.PlayOneShot(clickSound);
    }

    public void OnClickLevelUp()
    {
        // Levelling up needs the soft-currency cost computed by RefreshLevelUpButton; when the
        // player has less, a shortfall popup with that cost is shown instead.
        if (levelUpSCCost > Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.SoftCurrency)
        {
            Singleton<SimplePopupController>.Instance.ShowNotEnoughSoftCurrency(LORNETIALocalization.Get("!!Err_Not_Enough_Coin_Levelup"), levelUpSCCost, true, LORNETIALocalization.Get("!!Err_Not_Enough_Coin"));
        }
        else
        {
            LevelUp();
        }
    }

    /// <summary>
    /// Picks the level-up state in priority order: animating, max level, level cap, then whether
    /// the inventory can reach at least one more level. Only the Available case rebuilds the
    /// spending table, sets the slider range and sets the spinners. Example: at level 10 with items
    /// reaching level 13, the slider spans 10 to 13, and on a first refresh it jumps to 13 with the
    /// spinners set to the level-13 entry.
    /// </summary>
    void RefreshLevelUpState()
    {
        int currentLevel = wrestler.Level;
        if (isAnimating) //wait until current animation is done
        {
            levelUpState = LevelUpState.HideSlider;
        }
        else if (wrestler.IsMaxLevel()) // if at MAX superstar level, nothing else can be done
        {
            levelUpState = LevelUpState.MaxLevelReached;
        }
        else if (wrestler.IsLevelCapped())  //superstar is max level for evolved tier
        {
            levelUpState = LevelUpState.LevelCapReached;
        }
        else
        {
            minTargetLevel = wrestler.Level;
            // The highest level reachable with everything currently owned; when it is not above
            // the current level, nothing can be gained.
            maxTargetLevel = JaegerLevelDataManager.Instance.GetMaxLevelWithCurrentInventory(wrestler); //wrestler can get more than one level higher
            if (currentLevel < maxTargetLevel) //we can level up with the current inventory
            {
                levelUpState = LevelUpState.Available;

                CalculateSpinnersAtEachLevel();

                XPSlider.maxValue = maxTargetLevel;
                XPSlider.minValue = minTargetLevel;
                XPSlider.wholeNumbers = true;

                int targetLevel = (int)XPSlider.value;

                if (isFirstRefresh)
                {
                    targetLevel = maxTargetLevel;
                    XPSlider.value = targetLevel;
                    isFirstRefresh = false;
                }

                // The flag is raised so RefreshXPSpinners applies the table entry for the target
                // level whatever the last drag direction was.
                nonNativeSetting = true;

                RefreshXPSpinners(targetLevel);

                nonNativeSetting = false;
            }
            else //can't level up with current inventory
            {
                levelUpState = LevelUpState.NotEnoughXPCurrency;
            }
        }

        RefreshLevelUpUI();
    }

    /// <summary>
    /// Sets every control's visibility for the current state; the Get More button is hidden first,
    /// and only the not-enough-XP case can show it again.
    /// </summary>
    void RefreshLevelUpUI()
    {
        GetMoreButton.gameObject.SetActive(false);

        switch (levelUpState)
        {
            case LevelUpState.Available:
                cantLevelMessage.SetActive(false);
                levelMaxObj.SetActive(false);
                SetLevelSliderActive(true);
                LevelUpButton.gameObject.SetActive(true);
                LevelUpButtonArt.UpdateButtonInteractivity(true);
                break;

            case LevelUpState.NotEnoughXPCurrency:
                // Level data is looked up by the current level as a string; when it names an
                // upsell bag that resolves, Get More replaces the level-up button and the bag's
                // image is loaded unless it is already loading.
                JaegerLevelData data = JaegerLevelDataManager.Instance.GetData(minTargetLevel + string.Empty, true);
                string bag = data == null ? null : data.ContextualUpsellBag;
                GrabBagData grabbag = string.IsNullOrEmpty(bag) ? null : GrabBagDataManager.Instance.GetData(bag, false);
                bool canGetMore = grabbag != null;
                cantLevelMessage.SetActive(true);
                levelMaxObj.SetActive(false);
                cantLevelText.text = "<sprite=\"firmware\" index=0> " + LORNETIALocalization.Get("!!LEVELUP_MORE_FIRMWARE_NEEDED");
                SetLevelSliderActive(false);
                LevelUpButton.gameObject.SetActive(canGetMore ? false : true);
                LevelUpButtonArt.UpdateButtonInteractivity(false);
                LevelUpButtonArt.UpdateButtonPriceText("--");
                GetMoreButton.gameObject.SetActive(canGetMore);
                if (GetMoreButton.gameObject.activeSelf && GetMoreBagImage != null)
                { 
                    if (!LORNETIAResourceManager.Instance.IsODLLoading(grabbag.BagTextureStore, GetMoreBagImage))
                    {
                        LORNETIAResourceManager.Instance.LoadOnDemandLooseTextureToImage(grabbag.BagTextureStore, GetMoreBagImage, null, null, false, true);
                    }
                }
                // Spinners are cleared because nothing can be spent in this state.
                ResetXPSpinners();
                break;

            case LevelUpState.LevelCapReached:
                cantLevelMessage.SetActive(true);
                levelMaxObj.SetActive(false);
                cantLevelText.text = LORNETIALocalization.Get("!!LEVEL_CAP_REACHED");
                SetLevelSliderActive(false);
                LevelUpButton.gameObject.SetActive(true);
                LevelUpButtonArt.UpdateButtonInteractivity(false);
                LevelUpButtonArt.UpdateButtonPriceText("--");
                break;
            case LevelUpState.MaxLevelReached:
                cantLevelMessage.SetActive(false);
                levelMaxObj.SetActive(true);
                SetLevelSliderActive(false);
                LevelUpButton.gameObject.SetActive(false);
                break;
            case LevelUpState.HideSlider:
                cantLevelMessage.SetActive(false);
                levelMaxObj.SetActive(false);
                cantLevelText.text = string.Empty;
                SetLevelSliderActive(false);
                LevelUpButton.gameObject.SetActive(true);
                LevelUpButtonArt.UpdateButtonInteractivity(false);
                LevelUpButtonArt.UpdateButtonPriceText("--");
                break;
        }
    }

    /// <summary>
    /// Only in the Available state: the button becomes interactive once current XP plus spinner XP
    /// reaches the XP needed for the next level, and the price is recalculated and formatted
    /// against the soft currency owned.
    /// </summary>
    public void RefreshLevelUpButton()
    {
        if (levelUpState != LevelUpState.Available)
            return;

        var usedAmount = GetXPSpinnersValue();
        LevelUpButtonArt.UpdateButtonInteractivity((int)wrestler.Xp + usedAmount >= JaegerLevelDataManager.Instance.GetXPToReachLevel(wrestler.Level + 1));

        //the level data manager calculates the level up cost so we have one source of truth for the formula
        levelUpSCCost = JaegerLevelDataManager.Instance.CalcSCCostForXP((int)wrestler.Xp, usedAmount);
        var label = UnityUtils.FormatPriceFraction(levelUpSCCost, Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.SoftCurrency);
        LevelUpButtonArt.UpdateButtonPriceText(label);
    }

    /// <summary>
    /// After the first-time tutorial, sends the spend to the server as a map of currency ID to
    /// count for every spinner in use and waits for LevelUpCallback; during the tutorial it levels
    /// up locally instead.
    /// </summary>
    void LevelUp()
    {
        if (Singleton<TutorialController>.Instance.IsFTUEComplete())
        {
            RosterSuperstarHubController ctrl = Singleton<UIManager>.Instance.GetScreen<RosterSuperstarHubController>();
            ctrl.ShowBanner(EvoSequenceMode.LevelUp);

            WPAnalyticsManager.Instance.TakeCharacterStatsSnapshot(wrestler);
            WPAnalyticsManager.Instance.SetCharacterUpgradeCost(levelUpSCCost);

            Dictionary<string, int> xpKeyToCountMap = new Dictionary<string, int>();
            foreach (var xpSpinner in xpSpinners)
            {
                if (xpSpinner.usedAmount > 0)
                {
                    // Only spinners with a positive used amount are sent.
                    xpKeyToCountMap[xpSpinner.currency.ID] = xpSpinner.usedAmount;
                }
            }

            var msg = Multiplayer.Multiplayer.LevelUpWrestler(Singleton<SessionManager>.Instance.theSession, wrestler.Form.ID, xpKeyToCountMap, LevelUpCallback);
            Singleton<ICMultiplayer>.Instance.BlockTillMessage(7000, null, msg);
            msg.Execute();
        }
        else
        {
            TutorialLevelUp();
        }
    }

    /// <summary>
    /// Consumes the soft currency and each spent item from the local inventory under one analytics
    /// transaction, adds the spinner XP to the wrestler, restores full health and reports success,
    /// just as the server reply would.
    /// </summary>
    void TutorialLevelUp()
    {
        Dictionary<string, object> extraInfo = new Dictionary<string, object>();
        extraInfo["context"] = wrestler.Form.ID;
        WPAnalyticsTransaction analyticsTransaction = new WPAnalyticsTransaction("progression", "Superstar Level Up", extraInfo);

        //Consume the Soft Currency
        Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.ConsumeCurrencyFromInventoryLocal("SoftCurrency", levelUpSCCost, analyticsTransaction);

        foreach (var xpSpinner in xpSpinners)
        {
            if (xpSpinner.usedAmount > 0)
            {
                Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.ConsumeCurrencyFromInventoryLocal(xpSpinner.currency.ID, xpSpinner.usedAmount, analyticsTransaction);
            }
        }

        wrestler.Xp = (int)wrestler.Xp + GetXPSpinnersValue();
        SetBonusHealthRecovery(1.0f);
        LevelUpCallback(true, null);
    }

    /// <summary>
    /// For a wrestler that is not injured, current HP becomes rate times max HP, truncated: 0.5 of
    /// 205 gives 102; an injured wrestler is left unchanged.
    /// </summary>
    void SetBonusHealthRecovery(float rate)
    {
        if (!wrestler.CalculateIsInjured())
        {
            int maxHP = wrestler.HP;
            int targetHP = (int)(rate * maxHP);
            wrestler.SetCurrentHP(targetHP);
        }
    }

    /// <summary>
    /// Resets the slider and sets isFirstRefresh so the next state refresh starts at the highest
    /// reachable level again; only on success is the wrestler repopulated, after the banner hides,
    /// which plays the stat animation.
    /// </summary>
    void LevelUpCallback(bool success, Dictionary<string, object> dict)
    {
        if (wrestler != null)
        {
            XPSlider.value = 0;
        }
        isFirstRefresh = true;
        
        var ctrl = Singleton<UIManager>.Instance.GetScreen<RosterSuperstarHubController>();
        ctrl.HideBanner(delegate
        {
            if (success)
            {
                Populate(wrestler);
                WPAnalyticsManager.Instance.TrackLeanPlumTotalTalent(true);
            }
        });
    }

    public void OnClickGetMore()
    {
        // Repeats the upsell lookup RefreshLevelUpUI uses for the current level, returning when no
        // level data or bag name is found.
        JaegerLevelData data = JaegerLevelDataManager.Instance.GetData(minTargetLevel + string.Empty, true);
        if (data == null)
        {
            return;
        }

        string bag = data.ContextualUpsellBag;
        if (string.IsNullOrEmpty(bag))
        {
            return;
        }

        GrabBagData bagData = GrabBagDataManager.Instance.GetData(bag, false);
        // Builds a single-quantity grab bag from the bag data and generates its pool so the grab
        // bag screen can show its contents.
        var revealRewards = new GrabBag(null, false);
        revealRewards.Populate(bagData.ID, bagData, 1);

        GrabBagInfo info = new GrabBagInfo();
        info.SetAvailableGrabBag(revealRewards);
        info.GeneratePool();

        UIScreen.ScreenInfo screenInfo = new UIScreen.ScreenInfo();
        screenInfo.Add("grabbag", info);
        Singleton<UIManager>.Instance.QueuePush("frontEnd_grabBag", screenInfo);
    }

    #region XP Spinner
    /// <summary>
    /// Creates one spinner per XP currency entry that has a Currency, on XPNodes in order, so
    /// XPNodes needs at least as many entries as such currencies. The prefab is activated only
    /// while cloning so the copies start active, and the null check keeps a second Setup from
    /// adding duplicates.
    /// </summary>
    private void SetupXPSpinners()
    {
        if (xpSpinners == null) //Don't generate nodes if there are already some
        {
            xpSpinners = new List<RosterSuperstarXPSpinner>();

            int xpNodeIndex = 0;
            XPSpinnerPrefab.SetActive(true);

            foreach (var xpData in JaegerXPCurrencyValuesDataManager.Instance.GetDatabase())
            {
                if (xpData.Currency == null)
                {
                    continue;
                }

                RosterSuperstarXPNode nextNode = XPNodes[xpNodeIndex++];
                RosterSuperstarXPSpinner spinner = nextNode.spinnerAttachNode.InstantiateAsChild(XPSpinnerPrefab).GetComponent<RosterSuperstarXPSpinner>();
                spinner.transform.localPosition = Vector3.zero;
                spinner.Populate(xpData.Currency, OnXPSpinnerChanged);

                xpSpinners.Add(spinner);
                nextNode.isInUse = false;
            }

            XPSpinnerPrefab.SetActive(false);
        }
    }

    private void RefreshXPSpinnersOwnedAmount()
    {
        if (xpSpinners != null)
        {
            for (int xpSpinnerIndex = 0; xpSpinnerIndex < xpSpinners.Count; ++xpSpinnerIndex)
            {
                xpSpinners[xpSpinnerIndex].RefreshOwnedAmount();
            }
        }
    }

    /// <summary>
    /// Clears every spinner's used amount and node flag and rereads owned amounts; unlike
    /// RefreshXPSpinnersOwnedAmount it has no null check and expects SetupXPSpinners to have run.
    /// </summary>
    private void ResetXPSpinners()
    {
        {
            for (int xpSpinnerIndex = 0; xpSpinnerIndex < xpSpinners.Count; ++xpSpinnerIndex)
            {
                RosterSuperstarXPSpinner spinner = xpSpinners[xpSpinnerIndex];
                spinner.RefreshOwnedAmount();
                spinner.usedAmount = 0;
                XPNodes[xpSpinnerIndex].isInUse = false;
            }
        }
    }

    /// <summary>
    /// Called by a spinner when the player changes it: the level reached with the new total XP is
    /// written to the slider by script, which also clears sliderDirection, and the button and price
    /// are refreshed. Example: if the added XP brings the wrestler to level 12, the slider moves to
    /// 12, held within its range by the slider.
    /// </summary>
    public void OnXPSpinnerChanged(RosterSuperstarXPSpinner xpSpinner)
    {
        var calculatedXPAmount = GetXPSpinnersValue();
        var next = JaegerLevelDataManager.Instance.GetLevelAtXP((int)wrestler.Xp + calculatedXPAmount);

        // The node is found by the spinner's position in xpSpinners, which matches its XPNodes
        // index.
        RosterSuperstarXPNode xpNode = XPNodes[xpSpinners.IndexOf(xpSpinner)];
        xpNode.isInUse = xpSpinner.usedAmount > 0;

        SetNonNativeSliderValue(next);
        RefreshLevelUpButton();
    }

    /// <summary>
    /// Total XP of the current selection, summed over every spinner.
    /// </summary>
    private int GetXPSpinnersValue()
    {
        int xp = 0;
        foreach (RosterSuperstarXPSpinner spinner in xpSpinners)
            xp += spinner.XPValue;
        return xp;
    }
    #endregion

    #region Level Slider
    /// <summary>
    /// The minus and plus buttons are shown and hidden together with the slider.
    /// </summary>
    private void SetLevelSliderActive(bool isActive)
    {
        ButtonMinus.gameObject.SetActive(isActive);
        ButtonPlus.gameObject.SetActive(isActive);
        XPSlider.gameObject.SetActive(isActive);
    }

    //MARK: Events

    public void XPSliderOnPointerDown()
    {
        xpSliderIsPointerDown = true;
    }

    /// <summary>
    /// Releasing clears the drag direction and syncs the native value, so the next drag's direction
    /// is measured from where the slider was let go.
    /// </summary>
    public void XPSliderOnPointerUp()
    {
        xpSliderIsPointerDown = false;
        sliderDirection = 0;
        nativeSliderValue = (int)XPSlider.value;
        lastKnownNativeSliderValue = nativeSliderValue;
    }

    /// <summary>
    /// Keeps slider and spinners consistent. A player drag records its direction; a script write
    /// clears it. When the slider shows a level other than what the spinners give,
    /// RefreshXPSpinners tries to match it and returns the level actually reached, clamped to the
    /// slider's range, and the slider is moved there by script. Example: spinners give level 10 and
    /// the player drags to 12, so RefreshXPSpinners(12) runs.
    /// </summary>
    public void OnXPSliderValueChanged()
    {
        if (!nonNativeSetting)
        {
            nativeSliderValue = (int)XPSlider.value;

            if (lastKnownNativeSliderValue != nativeSliderValue)
            {
                bool sliderMovedTowardsMax = lastKnownNativeSliderValue < nativeSliderValue;

                //update our remembered slider consistency
                sliderDirection = sliderMovedTowardsMax ? 1 : -1;
                lastKnownNativeSliderValue = nativeSliderValue;
            }
        }
        else
        {
            sliderDirection = 0; //if setting slider via script, clear the slider direction 
        }

        int valueFromSlider = (int)XPSlider.value;

        var xpSpinnerValue = GetXPSpinnersValue();

        int visuallyCorrectLevel = JaegerLevelDataManager.Instance.GetLevelAtXP((int)wrestler.Xp + xpSpinnerValue);

        // The level the spinners give is clamped to the slider range before comparing, so a
        // spinner total beyond the range does not trigger a refresh.
        if (valueFromSlider != Mathf.Clamp(visuallyCorrectLevel, (int)XPSlider.minValue, (int)XPSlider.maxValue))   //if displaying a value other than what the current inventory should render, refresh
        {
            bool levelWasConstrained = false;

            int constrainedLevel = RefreshXPSpinners(valueFromSlider);
            if (constrainedLevel != valueFromSlider)
            {
                levelWasConstrained = true;
            }

            constrainedLevel = Mathf.Clamp(constrainedLevel, (int)XPSlider.minValue, (int)XPSlider.maxValue);
            if (constrainedLevel != valueFromSlider)
            {
                levelWasConstrained = true;
            }

            if (constrainedLevel != valueFromSlider || levelWasConstrained)
            {
                // Written through SetNonNativeSliderValue, so any handler that runs because of the
                // write sees it as a script change.
                SetNonNativeSliderValue(constrainedLevel);
            }
        }

        if (val_XPSlider_UpgradeLevel != null)
        {
            val_XPSlider_UpgradeLevel.text = XPSlider.value.ToString();
        }
        if (val_XPSlider_UpgradeLevel_Ghost != null)
        {
            val_XPSlider_UpgradeLevel_Ghost.text = XPSlider.value.ToString();
        }

        //update our last known value so we know how to refresh later on
        lastKnownSliderValue = (int)XPSlider.value;
        // Stats are redrawn only when no animation is running, so AnimateStats keeps control of
        // the tiles.
        if (animateStatsRoutine == null)
        {
            PopulateStats();
        }
    }

    /// <summary>
    /// Written by script and clamped by the slider: at the maximum of 13, asking for 14 leaves it
    /// at 13.
    /// </summary>
    public void OnClickXPSliderPlus()
    {
        SetNonNativeSliderValue((int)(XPSlider.value) + 1);
    }

    public void OnClickXPSliderMinus()
    {
        SetNonNativeSliderValue((int)(XPSlider.value) - 1);
    }

    /// <summary>
    /// The flag is raised only for this one write, so later player drags are seen as native again.
    /// </summary>
    public void SetNonNativeSliderValue(int newValue)
    {
        nonNativeSetting = true;
        XPSlider.value = newValue;
        nonNativeSetting = false;
    }

    //   enforces the UI 100% stretching - normally this is bad practice, but all previous attempts at performing the same resize using the routines recommended by Unity failed for silly reasons
    private void ForceBiDirectionalStretch()
    {
        // Anchors spanning 0 to 1 with zero sizeDelta and position make the rect cover its parent
        // exactly.
        var rect = gameObject.GetComponent<RectTransform>();
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.localPosition = Vector3.zero;
        rect.sizeDelta = Vector2.zero;
    }

    /// <summary>
    /// Runs every frame, so the stretch is reapplied even if the rect is changed elsewhere.
    /// </summary>
    private void Update()
    {
        ForceBiDirectionalStretch();
        return;
    }

    // precalculates the spinner setting at each possible level between the current level and the max level
    private void CalculateSpinnersAtEachLevel()
    {
        // Rebuilt from scratch each call, since the current level and inventory may have changed.
        spinnerValuesAtEachLevel.Clear();

        // A copy of owned amounts that CalcChange takes items from; what has been spent at a level
        // is the owned amount minus what remains.
        var inventory = new Dictionary<string, int>();
        foreach (var xpSpinner in xpSpinners)
        {
            inventory[xpSpinner.currency.ID] = xpSpinner.ownedAmount; //copy inventory
        }

        int xpSpinnerValue = 0;
        // The copied inventory is carried across levels, so each level's entry includes everything
        // spent for lower levels. Example: level 11 needs 150 XP and none is selected, so
        // CalcChange takes one 200-XP item; level 12 needs 180, which 200 already covers, so its
        // entry repeats level 11's.
        for (int level = minTargetLevel; level <= maxTargetLevel; ++level)
        {
            int xpNeededForALevel = JaegerLevelDataManager.Instance.CalcLevelUpXPCost((int)wrestler.Xp, level);
            // When CalcChange finds nothing to take, the inventory is unchanged and the level's
            // entry equals the previous one.
            if (xpSpinnerValue < xpNeededForALevel)           // if we don't have enough XP from spinners to reach level, calculate how to get there
            {
                CalcChange(xpNeededForALevel - xpSpinnerValue, ref inventory);     //note, inventory is modified by this function
            }

            Dictionary<string, int> currencyToSpendAtEachLevelMap = new Dictionary<string, int>();

            //after calc, get state of spinners and store it
            xpSpinnerValue = 0;
            foreach (var xpSpinner in xpSpinners)
            {
                // Inventory holds an entry for every spinner's currency, so this lookup always
                // finds its key.
                var limitedSpinnerValue = xpSpinner.ownedAmount - inventory[xpSpinner.currency.ID];
                currencyToSpendAtEachLevelMap.Add(xpSpinner.currency.ID, limitedSpinnerValue);
                xpSpinnerValue += limitedSpinnerValue * xpSpinner.currencyXPValue;
            }

            spinnerValuesAtEachLevel.Add(level, currencyToSpendAtEachLevelMap);
        }
    }

    //updates the xp spinners - returns the level actually acheived, which may be constrained by inventory
    private int RefreshXPSpinners(int targetLevel)   
    {
        // Entries exist only for levels from minTargetLevel to maxTargetLevel, the same range the
        // slider has in the Available state.
        Dictionary<string, int> targetSpinnerValues = null;
        spinnerValuesAtEachLevel.TryGetValue(targetLevel, out targetSpinnerValues);

        var xpSpinnerValue = GetXPSpinnersValue();
        var xpNeededForSelectedLevel = JaegerLevelDataManager.Instance.CalcLevelUpXPCost((int)wrestler.Xp, targetLevel);

        int visuallyCorrectLevel = targetLevel;
        // Spinners hold less XP than the target level needs: they are filled from the table when
        // the change came from script, from a drag toward the maximum or from the first refresh;
        // otherwise the slider is held at the last known level.
        if (xpSpinnerValue < xpNeededForSelectedLevel)   // if we don't have enough in spinners, set them using already generated set
        {
            // Don't let it go lower than the last level the player reached - only moves up and down
            if (!nonNativeSetting && sliderDirection != 1 && !isFirstRefresh)
            {
                visuallyCorrectLevel = lastKnownSliderValue;
            }
            else
            {
                var spinnerXPValue = 0;
                for (int index = 0; index < xpSpinners.Count; ++index)
                {
                    RosterSuperstarXPSpinner xpSpinner = xpSpinners[index];
                    xpSpinner.usedAmount = targetSpinnerValues[xpSpinner.currency.ID];
                    XPNodes[index].isInUse = xpSpinner.usedAmount > 0;
                    spinnerXPValue += targetSpinnerValues[xpSpinner.currency.ID] * xpSpinner.currencyXPValue;
                }
                // The level returned is the one the table entry actually reaches, which can differ
                // from the target when the items do not add up to it exactly.
                visuallyCorrectLevel = JaegerLevelDataManager.Instance.GetLevelAtXP((int)wrestler.Xp + spinnerXPValue);
            }
        }
        else if (xpSpinnerValue > xpNeededForSelectedLevel)     //if we have too much based on level (knock down spinners)
        {
            if (!nonNativeSetting && sliderDirection != -1)
            {
                visuallyCorrectLevel = lastKnownSliderValue;
            }
            else        // if set via script...  normally this only occurs when the code is reseting the slider, we need to alter the spinners accordingly
            {
                var spinnerXPValue = 0;
                for (int index = 0; index < xpSpinners.Count; ++index)
                {
                    RosterSuperstarXPSpinner xpSpinner = xpSpinners[index];
                    xpSpinner.usedAmount = targetSpinnerValues[xpSpinner.currency.ID];
                    XPNodes[index].isInUse = xpSpinner.usedAmount > 0;
                    spinnerXPValue += targetSpinnerValues[xpSpinner.currency.ID] * xpSpinner.currencyXPValue;
                }
                visuallyCorrectLevel = JaegerLevelDataManager.Instance.GetLevelAtXP((int)wrestler.Xp + spinnerXPValue);
            }
        }

        // The level-up price and interactivity follow whatever spinner values are now set.
        RefreshLevelUpButton();

        return visuallyCorrectLevel;
    }

    /**
     Calculates how much the player should be charged taking into account changing currencies to reach a target level.
     the goal is to choose the smallest change possible.  
     Process for this implementation is:
     1) identify the two breakpoints in XP value the player could ever reach (the two options for the change)
     2) construct the scenario for each option, recursively calling the function if a complex change is required
     3) return the number we lose to make the change
     @param targetXPValue - xp value the player needs to reach
     @param inventory - player inventory, which this function will modify - breaks recursion on zero value
     @return how much the player lost from currency conversions
         
     Example:
     An example for this function - how much does a player lose when going from 1$ to 
     2 dimes, 2 pennies and using a 100 bill to buy another 100 bill.
    
     1) identify the breakpoints in XP value:
     pennies are the ones farthest away - the top option for change is 102
     dimes are the ones closest to the target - the bottom option for change is 20
         
     2) option one is to try converting to dimes:
     we can increase by 20 by dropping a dime and 2 pennies, which leaves a 
     leftover 80 we have to account for.  Call the function recursively to do this.
    
     The leftover equals the size of the currency used, minus the size of the target.
     In this case the leftover is 20.  If we spawned 100 bills, we could go from Level 25 to 
     Level 45 with 20 value left over.  This means we need to move 80 from our existing dimes 
     (cost 2) and pennies (cost 82) to reach level 45.  
     Call this function recursively with 80.
         
     3) option two is to try converting to pennies:
     we can increase by 102 by dropping a penny, but this comes at a cost of 80 for 
     conversion - we then have 20 we need to convert back to the level.
     Call the function recursively with 20.
     Adding 20 to 100 bills also reaches Level 45, but requires 82 in change from dimes or pennies.
     Call this function recursively with 82.
                
     4) cost is compared and the scenario with the less cost is used
    */
    public int CalcChange(int targetXPValue, ref Dictionary<string, int> inventory)    
    {
        /* 
        how this work:
        1) identify the two breakpoints in XP value the player could ever reach (the two options for the change)
        2) construct the scenario for each option, recursively calling the function if a complex change is required
        3) return the number we lose to make the change
        */

        var xpCurrencyValuesDB = JaegerXPCurrencyValuesDataManager.Instance.GetDatabase();

        //find breakpoint down
        Dictionary<string, int> inventoryBreakpointDown = null;
        // The loops below stop at the first entry past the target, so they expect the database
        // ordered by rising XPValue.
        int costBreakpointDown = 0;
        string inventoryBreakpointDownCurrencyID = null;
        // Walking down from the largest value, this records each owned item worth more than the
        // target until it reaches one that is not; it ends on the smallest owned item that alone
        // covers the target, and the cost is the overshoot. Example: target 150 with 200 and 500
        // owned records 500, then 200, for a cost of 50.
        for (int x = xpCurrencyValuesDB.Count - 1; x >= 0; --x)   //work in reverse order, and find the last data point value less than the target
        {
            var Xp = xpCurrencyValuesDB[x];
            if (Xp.XPValue <= targetXPValue)
            {
                break;
            }
            else if (inventory[Xp.CurrencyID] > 0)
            {
                inventoryBreakpointDownCurrencyID = Xp.CurrencyID;
                costBreakpointDown = Xp.XPValue - targetXPValue;
            }
        }
        // The down option takes one of that item out of a copy, so the caller's inventory stays
        // untouched until an option is chosen.
        if (inventoryBreakpointDownCurrencyID != null)
        {
            inventoryBreakpointDown = new Dictionary<string, int>(inventory);
            inventoryBreakpointDown[inventoryBreakpointDownCurrencyID] -= 1;
        }

        //find breakpoint up
        Dictionary<string, int> inventoryBreakpointUp = null;
        int costBreakpointUp = 0;
        int costBreakpointUpLeftoverXP = 0;
        string inventoryBreakpointUpCurrencyID = null;
        // Walking up from the smallest value, this records the largest owned item worth no more
        // than the target.
        for (int p = 0; p < xpCurrencyValuesDB.Count; ++p)
        {
            var xpValue = xpCurrencyValuesDB[p];
            if (xpValue.XPValue > targetXPValue)
            {
                break;
            }
            else if (inventory[xpValue.CurrencyID] > 0)
            {
                inventoryBreakpointUpCurrencyID = xpValue.CurrencyID;
                costBreakpointUpLeftoverXP = xpValue.XPValue;
            }
        }
        if (inventoryBreakpointUpCurrencyID != null)
        {
            inventoryBreakpointUp = new Dictionary<string, int>(inventory);
            inventoryBreakpointUp[inventoryBreakpointUpCurrencyID] -= 1;

            // The rest of the target is covered by a recursive call on the copy that already lacks
            // the item taken; a leftover of 0 costs nothing. Example: target 150 taking a 100 item
            // leaves 50 for the recursive call. Each call removes an item, so the recursion ends.
            var leftoverXP = targetXPValue - costBreakpointUpLeftoverXP; // calculate leftover
            costBreakpointUp = leftoverXP <= 0 ? 0 : CalcChange(leftoverXP, ref inventoryBreakpointUp);  // another recursive call if more change is needed
        }

        // With neither option the result is the negative target and the inventory is unchanged;
        // with one, that option is used; with both, the cheaper wins, and a tie goes to the down
        // option. A negative cost returned from the recursion also compares below any down cost.
        int changeCost;
        if (inventoryBreakpointDown == null && inventoryBreakpointUp == null)
        {
            changeCost = -targetXPValue;
        }
        else if (inventoryBreakpointDown != null && inventoryBreakpointUp == null)
        {
            changeCost = costBreakpointDown;
            // The caller's reference is replaced by the chosen copy, which is how the items taken
            // reach CalculateSpinnersAtEachLevel.
            inventory = inventoryBreakpointDown;
        }
        else if (inventoryBreakpointDown == null && inventoryBreakpointUp != null)
        {
            changeCost = costBreakpointUp;
            inventory = inventoryBreakpointUp;
        }
        else if (costBreakpointDown <= costBreakpointUp)
        {
            changeCost = costBreakpointDown;
            inventory = inventoryBreakpointDown;
        }
        else
        {
            changeCost = costBreakpointUp;
            inventory = inventoryBreakpointUp;
        }
        return changeCost;
    }
    #endregion
}
