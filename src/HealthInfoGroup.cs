/*
 * Shows one wrestler's health bar, health label and heal button, and switches that button among
 * heal, injured and alliance-help-request modes. Populate stores the wrestler and calls Refresh,
 * which Update repeats about once a second. Refresh works out current and max HP, shows or hides
 * the health UI, and on the player's side may start AnimateHealToggle to change mode before
 * RefreshCurrState writes the cost text. The currState setter applies every button visual for a
 * mode, so assigning currState to itself re-applies them. Both coroutines use isAnimating as a
 * shared lock: Refresh returns early while it is set, and OnDisable clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using MisaFen;
using ScriptableObjectCore;

using Multiplayer;

/**
 * \class       HealthInfoGroup
 * \brief       Class handles GO for maxheal and single heal functionality.
 */
public class HealthInfoGroup : MonoBehaviour
{

    [Space]
    [SerializeField] private RectTransform healthBarPrefabRoot = null;

    /// <summary>
    /// When non-null, Refresh and the fill animation drive this bar; otherwise they scale healthBar
    /// directly.
    /// </summary>
    [HideInInspector] private HealthBarScript healthBarScript = null;

    /// <summary>
    /// When true, Refresh applies the quest loadout factor and skips mode switching and cost text.
    /// Start passes the negated value to CreateHealthBar.
    /// </summary>
    public bool isOpponent = false;
    [SerializeField] private bool isShowHealthIcon = false;

    /// <summary>
    /// INJURED and MAX_HEAL show this group only when the player's alliance has a real name, and
    /// REQUEST_HELP always shows it; SINGLE_HEAL leaves it as it is.
    /// </summary>
    [SerializeField] private GameObject toggleButtonGroup = null;

    [SerializeField] private LORNETIATextMeshProUGUI characterName = null;
    [SerializeField] private LORNETIATextMeshProUGUI descriptionLabel = null;
    [SerializeField] private LORNETIATextMeshProUGUI val_HealthPackCost = null;

    [SerializeField] private GameObject healthRootObject = null;
    [SerializeField] private LORNETIATextMeshProUGUI healthLabel = null;
    /// <summary>
    /// Scaled on x to the fill fraction, 0 to 1, whenever healthBarScript is null.
    /// </summary>
    [SerializeField] private Image healthBar = null;

    [SerializeField] private GameObject counterRoot = null;
    /// <summary>
    /// Only whether this is assigned matters here: if it is, Update keeps refreshing once a second.
    /// </summary>
    [SerializeField] private LORNETIATextMeshProUGUI val_counter = null;

    [SerializeField] private GameObject HealButtonGroup = null;

    [SerializeField] public bool isInPlayerBlade = false;
    [Space]
    [SerializeField] private UIButtonArtSpawner HealButtonArt = default;
    /// <summary>
    /// HealModeSprite is the price icon in the three heal modes, and FactionModeSprite is the icon
    /// in REQUEST_HELP.
    /// </summary>
    [SerializeField] private Sprite HealModeSprite = null;
    [SerializeField] private Sprite FactionModeSprite = null;
    /// <summary>
    /// SetHealActive toggles these together with healthRootObject and reads the array's Length, so
    /// the array must be assigned even if it is empty.
    /// </summary>
    [SerializeField] private GameObject[] objsListToFollowRoot;

    [Space]
    [SerializeField] private bool isShortCostText = false;

    [Space]
    [SerializeField] private Transform healVFXRoot = null;
    [SerializeField] private GameObject healVFXPrefab = null;

    [Space]
    [SerializeField] private AudioSource healthBarFill = default;
    [SerializeField] private AudioSource healthBarFull = default;

    [Space]
    [SerializeField] private UITweenController hideDescriptionTween = default;
    [SerializeField] private UITweenController showDescriptionTween = default;

    /// <summary>
    /// Evaluated on normalized time, 0 to 1, to shape the fill interpolation in
    /// AnimateHealthChangeCo.
    /// </summary>
    [SerializeField] private AnimationCurve healFillAnimCurve = default;

    [HideInInspector] public bool isHealthPopupOpen = false;

    /// <summary>
    /// When set and its slot mode is DefensiveSS, Refresh hides the heal UI.
    /// </summary>
    private PVEPrepScreenWrestlerSlot mParentSlotScript = null;
    private CharacterBladeScript mParentBladeScript = null;

    /// <summary>
    /// Fill animation length in seconds, used when overrideTime is -1.
    /// </summary>
    private const float HEAL_FILL_ANIMATION_DURATION = 2f;

    private void OnDisable()
    {
        // Unity stops running coroutines when the object is disabled, so their lock is released here.
        isAnimating = false;
    }

    #region State/HealthInfoState
    
    /// <summary>
    /// SINGLE_HEAL is 0 and the rest follow implicitly, so MAX_HEAL is 1, INJURED is 2 and
    /// REQUEST_HELP is 3. Inserting a member would shift the numbers of every later one.
    /// </summary>
    public enum HealthInfoState 
    {
        // respects previous enum order before moving to new request help enum add
        SINGLE_HEAL = 0,
        MAX_HEAL,
        INJURED,

        REQUEST_HELP,
    }

    /// <summary>
    /// The setter does not run for this initial value, so button visuals are only applied on the
    /// first assignment.
    /// </summary>
    private HealthInfoState m_CurrState = HealthInfoState.SINGLE_HEAL;

    private WrestlerItem wrestler = null;
    private bool isAnimating = false;
    private bool isMaxHeal = false;
    /// <summary>
    /// Stored by OnClickHealWrestler and passed to the server heal ops. OnClickHeal and the heal
    /// modal get whatever value was last stored.
    /// </summary>
    private MisaFen.MessageCallback healCallback = null;
    /// <summary>
    /// Time of the last throttled Update refresh. Starting at 0 means the first one happens once
    /// Time.time passes 1 second.
    /// </summary>
    private float lastRefreshTime = 0f;

    /// <summary>
    /// Setting this needs wrestler to be non-null, because the setter reads wrestler.InFightCard
    /// before anything else.
    /// </summary>
    private HealthInfoState currState 
    {
        get
        {
            return m_CurrState;
        }

        set 
        {
            m_CurrState = value;

            // The button is interactive only when the wrestler is in neither a fight card nor a
            // faction feud. The REQUEST_HELP case below sets HealButtonArt interactivity again,
            // replacing this value, while HealButtonGroup keeps it.
            bool isInteractable = !wrestler.InFightCard && !wrestler.InFactionFeud;
            if (HealButtonArt != null)
            {
                HealButtonArt.UpdateButtonInteractivity(isInteractable);
            }
            if (HealButtonGroup != null)
            {
                HealButtonGroup.SetActive(isInteractable);
            }

            switch (currState)
            {
                case HealthInfoState.INJURED:
                    {
                        if (HealButtonArt != null)
                        {
                            HealButtonArt.UpdateButtonPriceIcon(HealModeSprite);
                            HealButtonArt.UpdateIconScale(0.8f);
                            HealButtonArt.UpdateButtonName("!!BUTTON_USE");
                        }
                        if (descriptionLabel != null)
                        {
                            // Only INJURED writes the description here; in the other modes the
                            // description comes from RefreshCurrState.
                            descriptionLabel.text = LORNETIALocalization.Get("!!HEAL");
                        }
                        // The toggle leads to REQUEST_HELP, which OnClickToggleHealButton also
                        // allows only when the alliance has a real name, so it is hidden
                        // otherwise.
                        if (toggleButtonGroup && Singleton<AllianceManager>.Instance.PlayerAlliance.hasRealAllianceName())
                        {
                            toggleButtonGroup.SetActive(true);
                        }
                        else if (toggleButtonGroup)
                        {
                            toggleButtonGroup.SetActive(false);
                        }
                    }
                    break;
                case HealthInfoState.MAX_HEAL:
                    {
                        if (HealButtonArt != null)
                        {
                            HealButtonArt.UpdateButtonPriceIcon(HealModeSprite);
                            HealButtonArt.UpdateIconScale(0.8f);
                            HealButtonArt.UpdateButtonName("!!BUTTON_USE");
                        }
                        if (toggleButtonGroup && Singleton<AllianceManager>.Instance.PlayerAlliance.hasRealAllianceName())
                        {
                            toggleButtonGroup.SetActive(true);
                        }
                        else if (toggleButtonGroup)
                        {
                            toggleButtonGroup.SetActive(false);
                        }
                    }
                    break;
                case HealthInfoState.SINGLE_HEAL:
                    {
                        if (HealButtonArt != null)
                        {
                            HealButtonArt.UpdateButtonPriceIcon(HealModeSprite);
                            HealButtonArt.UpdateIconScale(0.8f);
                            HealButtonArt.UpdateButtonName("!!BUTTON_USE");
                        }
                    }
                    break;
                case HealthInfoState.REQUEST_HELP:
                    {
                        int healRequestSlotUsed = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.HealRequestedSS.Count;
                        int healRequestedLimit = MiscParams.HealRequestSlotCount;
                        // Example: a limit of 3 with 3 requests already used gives 0 remaining,
                        // which selects the disabled requested label below.
                        int healRequestRemaining = healRequestedLimit - healRequestSlotUsed;

                        FactionChatChannel factionChatChannel = (FactionChatChannel)Singleton<ChatChannelManager>.Instance.GetChannel(ChatChannelType.FACTION);
                        // The help request counts as pending if the faction channel lists this
                        // wrestler's Form.ID, or if the channel-wide requestingHelp flag is set.
                        bool wrestlerIsInHelpRequest = factionChatChannel.HasPendingHelpRequest(wrestler.Form.ID) || factionChatChannel.requestingHelp;

                        // A pending request, or no slots left, shows the disabled requested label;
                        // otherwise the button offers a new request.
                        if (wrestlerIsInHelpRequest || healRequestRemaining <= 0 )
                        {                           
                            if (HealButtonArt != null)
                            {
                                HealButtonArt.UpdateButtonPriceIcon(FactionModeSprite);
                                HealButtonArt.UpdateIconScale(0.9f);
                                HealButtonArt.UpdateButtonInteractivity(false);
                                HealButtonArt.UpdateButtonName("!!ALLIANCE_REQUESTED_LABEL");
                            }
                        }
                        else
                        {
                            if (HealButtonArt != null)
                            {
                                HealButtonArt.UpdateButtonPriceIcon(FactionModeSprite);
                                HealButtonArt.UpdateIconScale(0.9f);
                                HealButtonArt.UpdateButtonInteractivity(true);
                                HealButtonArt.UpdateButtonName("!!FACTION_JOIN_REQUEST");
                            }
                        }

                        if (toggleButtonGroup)
                        {
                            toggleButtonGroup.SetActive(true);
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Unity calls Start once, but Populate also calls it directly. The healthBarScript null check
    /// keeps a second bar from being created, while healVFXPrefab goes through FixPrefab on every
    /// call.
    /// </summary>
    private void Start()
    {
        if (healVFXPrefab != null)
        {
            healVFXPrefab = LORNETIAPrefabManager.Instance.FixPrefab(healVFXPrefab) as GameObject;
        }
        if (healthBarScript == null && healthBarPrefabRoot != null)
        {
            healthBarScript = HealthBarScript.CreateHealthBar(healthBarPrefabRoot, !isOpponent, isShowHealthIcon);
        }
    }

    public void SetHealActive(bool active)
    {
        if (healthRootObject != null)
        {
            healthRootObject.SetActive(active);
        }

        for (int i = 0; i < objsListToFollowRoot.Length; i++)
        {
            objsListToFollowRoot[i].SetActive(active);
        }
    }

    /// <summary>
    /// Calls Start first so the health bar exists before Refresh, even when Populate runs before
    /// Unity's own Start.
    /// </summary>
    public void Populate(WrestlerItem wrestler)
    {
        Start();
        this.wrestler = wrestler;
        Refresh();
    }

    /// <summary>
    /// Sets the current HealthInfoState.
    /// </summary>
    public void SetState(HealthInfoState _state)
    {
        // Goes through the property, so the mode's visuals are applied at once; a wrestler must
        // already be populated.
        this.currState = _state;
    }
    #endregion

    public void Refresh(bool animate = false)
    {
        // With no wrestler, the health UI is hidden and the button is disabled with a "--" price.
        // This check must come before any read of wrestler.
        if (wrestler == null)
        {
            SetHealActive(false);
            if (HealButtonArt != null)
            {
                HealButtonArt.UpdateButtonInteractivity(false);
                HealButtonArt.UpdateButtonPriceText("--");
            }
            return;
        }

        // Skips while a tween holds the lock so the bar is not overwritten mid-animation.
        // AnimateHealthChangeCo calls Refresh itself after releasing the lock.
        if (IsAnimating() == true)
        {
            return;
        }

        float setupBoost = 1f;

        {
            QuestData quest = Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest;

            // For an opponent in an active quest, the factor comes from the first AIStatsFactors
            // entry of a loadout whose WrestlerID contains the wrestler's GroupID. When several
            // loadouts match, the last one wins.
            if (quest != null && this.isOpponent)
            {
                for (int i = 0; i < quest.SetLoadouts.Count; i++)
                {
                    if (quest.SetLoadouts[i].WrestlerID.Contains(this.wrestler.Form.GroupID))
                    {
                        setupBoost = quest.SetLoadouts[i].AIStatsFactors[0];
                    }
                }
            }
        }

        // Opponents in a faction feud always use a factor of 1, whatever the quest loadout says.
        if (isOpponent && wrestler.InFactionFeud)
        {
            setupBoost = 1f;
        }

        bool isInMatchPrepOrPVP = false;
        UIScreen topScreen = MisaFen.Singleton<UIManager>.Instance.TopScreen();
        if (topScreen != null && topScreen.m_PrefabShortName != null)
        {
            // Only these three top screens count as match prep or PvP, which selects the boosted
            // HP values.
            switch (topScreen.m_PrefabShortName)
            {
                case "frontEnd_preMatch":
                case "frontEnd_event":
                case "frontEnd_pvp_offensive":
                    isInMatchPrepOrPVP = true;
                    break;
            }
        }

        int healCurr;
        int healMax;
        healCurr = wrestler.HP;

        if (isInMatchPrepOrPVP)
        {
            // The boosted HP is multiplied by the factor and truncated by the int cast. Example:
            // 999 × 1.5 = 1498.5, shown as 1498.
            healCurr = (int)(Singleton<BoostController>.Instance.GetWrestlerHealthBoost(wrestler, false, isOpponent) * setupBoost);
            healMax = (int)(Singleton<BoostController>.Instance.GetWrestlerHealthBoost(wrestler, true, isOpponent) * setupBoost);
        }
        else
        {
            // Outside those screens, current and max HP come from the trainer-buff method through
            // out parameters.
            Singleton<BoostController>.Instance.GetWrestlerHealthWithTrainerBuffR15(wrestler, out healCurr, out healMax);
        }

        // In a DefensiveSS slot the health UI is hidden, but execution goes on and still updates
        // the label, the bar and the mode.
        if (mParentSlotScript != null && mParentSlotScript.SlotMode == WrestlerSlotMode.DefensiveSS)
        {
            SetHealActive(false);
        }
        else if (healCurr < healMax)
        {
            if (healthRootObject != null)
            {
                SetHealActive(true);

                // At 0 HP or below the mode goes straight to INJURED through the setter, unless it
                // is already INJURED or REQUEST_HELP. This happens only when healthRootObject is
                // assigned.
                if (healCurr <= 0 && currState != HealthInfoState.INJURED && currState != HealthInfoState.REQUEST_HELP)
                {
                    currState = HealthInfoState.INJURED;
                }
            }
        }
        else
        {
            // At full health the method returns here, so the labels, bar, mode and cost text stay
            // as they were.
            SetHealActive(false);
            return;
        }

        if (healthLabel != null)
        {
            healthLabel.gameObject.SetActive(true);
            healthLabel.text = string.Format("{0} / {1}", healCurr, healMax);
            if (healthLabel.fontSize < 10)
            {
                // The text is still written, but the label stays hidden when its font size is
                // below 10.
                healthLabel.gameObject.SetActive(false);
            }
        }

        if (healthBarScript == null)
        {
            if (healthBar != null)
            {
                // Example: 250 / 1000 gives an x scale of 0.25. Clamp01 keeps the scale from going
                // over 1 when current HP exceeds max.
                healthBar.transform.localScale = new Vector3(Mathf.Clamp01((float)healCurr / (float)healMax), 1, 1);
            }
        }
        else
        {
            healthBarScript.SetHealth(healCurr, healMax, string.Format("{0} / {1}", healCurr, healMax));
        }

        // StartCoroutine needs an active GameObject, so the toggle animation is only started on
        // the player side while active in the hierarchy.
        if (isOpponent == false && gameObject.activeInHierarchy == true)
        {
            // This branch only triggers at exactly 0 HP. When healthRootObject is assigned, the
            // check above has usually already set INJURED.
            if (healCurr == 0 && currState != HealthInfoState.INJURED && currState != HealthInfoState.REQUEST_HELP)
            {
                StartCoroutine(AnimateHealToggle(HealthInfoState.INJURED));
            }
            else if (healCurr > 0 && currState == HealthInfoState.INJURED)
            {
                // A wrestler who regains HP while INJURED is animated back to MAX_HEAL.
                StartCoroutine(AnimateHealToggle(HealthInfoState.MAX_HEAL));
            }
            else
            {
                // Self-assignment re-runs the setter so interactivity and button art follow
                // changes in fight card, feud and help-request status.
                currState = currState;
            }
        }

        if (isOpponent == false)
        {
            // This runs at once even if AnimateHealToggle has just started; the coroutine calls it
            // again after its hide tween.
            RefreshCurrState();
        }
    }

    private void RefreshCurrState()
    {
        bool canAffordButtonCheck = true;

        int healthPackCost = 0;
        int healthPackUserResource = 0;

        HealthInfoState tempCurrState = currState;
        // INJURED and SINGLE_HEAL are shown with max-heal pricing, so every heal mode displays the
        // cost of a full heal.
        if (currState == HealthInfoState.INJURED || currState == HealthInfoState.SINGLE_HEAL)
        {
            tempCurrState = HealthInfoState.MAX_HEAL;
        }

        switch (tempCurrState)
        {
            
            case HealthInfoState.SINGLE_HEAL:
            case HealthInfoState.MAX_HEAL:
            case HealthInfoState.INJURED:
                {
                    // The out flag returned by the wrestler's pack-count method decides between
                    // plain and red short cost text.
                    healthPackCost = GetMaxHealHealthPackCount(out canAffordButtonCheck);
                    healthPackUserResource = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.HealthPack;
                    if (canAffordButtonCheck)
                    {
                        string fractionLabel = UnityUtils.FormatPriceFraction(healthPackCost, healthPackUserResource);
                        if (HealButtonArt != null)
                        {
                            if (isShortCostText) // isShortCostText is true because due to possible long string in some languages that overflow the button.
                            {
                                HealButtonArt.UpdateButtonPriceText(string.Format("{0}", healthPackCost));
                            }
                            else
                            {
                                HealButtonArt.UpdateButtonPriceText(fractionLabel);
                            }
                        }
                        if (val_HealthPackCost)
                        {
                            if (isShortCostText)
                            {
                                val_HealthPackCost.text = string.Format("{0}", healthPackCost);
                            }
                            else
                            { 
                               val_HealthPackCost.text = fractionLabel;
                            }
                        }
                    }
                    else
                    {
                        // With the flag false, the short text is wrapped in a red color tag, while
                        // the fraction text is built the same way as in the branch above.
                        string fractionLabel = UnityUtils.FormatPriceFraction(healthPackCost, healthPackUserResource);
                        if (HealButtonArt != null)
                        {
                            if (isShortCostText) // isShortCostText is true because due to possible long string in some languages that overflow the button.
                            {
                                HealButtonArt.UpdateButtonPriceText(string.Format("<color=\"red\">{0}</color>", healthPackCost));
                            }
                            else
                            {
                                HealButtonArt.UpdateButtonPriceText(fractionLabel);
                            }
                        }
                        if (val_HealthPackCost)
                        {
                            if (isShortCostText)
                            {
                                val_HealthPackCost.text = string.Format("<color=\"red\">{0}</color>", healthPackCost);
                            }
                            else
                            {
                                val_HealthPackCost.text = fractionLabel;
                            }
                        }
                    }
                    if (descriptionLabel != null)
                    {
                        // Example: 3 packs × a heal amount of 500 gives "+1,500" followed by the
                        // localized HP text. The n0 format adds group separators from the current
                        // culture.
                        descriptionLabel.text = string.Format("+{0:n0} {1}", (healthPackCost * MiscParams.HealthPackHealAmount), LORNETIALocalization.Get("!!HP"));
                    }
                }
                break;

            case HealthInfoState.REQUEST_HELP:
                {
                    int healRequestSlotUsed = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.HealRequestedSS.Count;
                    int healRequestedLimit = MiscParams.HealRequestSlotCount;
                    int healRequestRemaining = healRequestedLimit - healRequestSlotUsed;

                    // The fraction sets a cost of one request against the remaining slots. This
                    // branch calls HealButtonArt without a null check, so it must be assigned.
                    string fractionLabel = MisaFen.UnityUtils.FormatPriceFraction(1, healRequestRemaining);
                    if (isShortCostText) // isShortCostText is true because due to possible long string in some languages that overflow the button.
                    {
                        HealButtonArt.UpdateButtonPriceText(string.Format("{0}", 1));
                    }
                    else
                    {
                        HealButtonArt.UpdateButtonPriceText(fractionLabel);
                    }
                }
                break;
        }
    }

    #region Heal
    /// <summary>
    /// Returns true while animation is playing.
    /// </summary>
    public bool IsAnimating()
    {
        return isAnimating;
    }

    /// <summary>
    /// A check-and-set on isAnimating. Coroutines run on Unity's main thread, so two waiters cannot
    /// both get it, and each polls once per frame until it does.
    /// </summary>
    private bool AcquireAnimationLock()
    {
        if (isAnimating == true)
        {
            return false;
        }
        else
        {
            isAnimating = true;
            return true;
        }
    }

    /// <summary>
    /// Stores the heal mode and callback for HealWrestler, then acts only while the wrestler still
    /// has time left until full health. HealWrestler runs only if the HealthPack upsell job reports
    /// success.
    /// </summary>
    private void OnClickHealWrestler(bool maxHeal, MisaFen.MessageCallback callback)
    {
        isMaxHeal = maxHeal;
        healCallback = callback;

        if (wrestler.GetTimeUntilFullHealth() > 0)
        {
            new UpsellUtils.UpsellJob("HealthPack", 1, false).Start((bool success) =>
            {
                if (success)
                {
                    HealWrestler();
                }
            }, true);
        }
    }

    public void OnClickHeal()
    {
        // In REQUEST_HELP the button sends an alliance heal request instead of spending packs.
        if (currState == HealthInfoState.REQUEST_HELP)
        {
            Multiplayer.Multiplayer.SendHealRequest(wrestler, OnSendHealRequestCallback);
            return;
        }

        int healthPacksNeeded = GetMaxHealHealthPackCount(out _);
        int healthPacksOwned = MisaFen.Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.HealthPack;

        // Example: needing 3 packs while owning 2 opens the heal modal for this one wrestler;
        // owning 3 or more sends a max heal at once.
        if (healthPacksOwned >= healthPacksNeeded)
        {
            MisaFen.TFServerOp op = Multiplayer.Multiplayer.HealWrestlerMax(MisaFen.Singleton<SessionManager>.Instance.theSession, wrestler.Form.ID, healCallback);
            // BlockTillMessage is set up before op.Execute() runs the operation.
            MisaFen.Singleton<MisaFen.ICMultiplayer>.Instance.BlockTillMessage(7006, null, op);
            op.Execute();
        }
        else
        {
            CharacterHealModalController.OpenHealModal(new WrestlerItem[1] { wrestler }, true, healCallback, CharacterHealModalController.ModalType.REGULAR);
        }
    }

    private void OnSendHealRequestCallback(bool success, Dictionary<string, object> dict)
    {
        // On success the alliance heal-request data is refreshed, and the mode visuals are
        // re-applied in its callback. On failure they are re-applied at once so the button
        // reflects the current request state.
        if (success == true)
        {
            Singleton<AllianceManager>.Instance.UpdateHealRequestData(UpdateHealRequestDataCallback);
        }
        else
        {
            currState = currState;
        }
    }

    private void UpdateHealRequestDataCallback(bool success, Dictionary<string, object> dict)
    {
        currState = currState;
    }

    private void HealWrestler()
    {
        // isMaxHeal, set in OnClickHealWrestler, picks the max heal or the single heal server op.
        MisaFen.TFServerOp op = isMaxHeal
            ? Multiplayer.Multiplayer.HealWrestlerMax(MisaFen.Singleton<SessionManager>.Instance.theSession, wrestler.Form.ID, healCallback)
            : Multiplayer.Multiplayer.HealWrestler(MisaFen.Singleton<SessionManager>.Instance.theSession, wrestler.Form.ID, healCallback);

        MisaFen.Singleton<MisaFen.ICMultiplayer>.Instance.BlockTillMessage(7006, null, op);
        op.Execute();
    }

    public void OnClickToggleHealButton()
    {
        // A heal mode switches to REQUEST_HELP with an animation, and only for players in an
        // alliance with a real name. REQUEST_HELP switches back to MAX_HEAL at once, and Refresh
        // may then move it on to INJURED at 0 HP.
        if (currState == HealthInfoState.SINGLE_HEAL
            || currState == HealthInfoState.MAX_HEAL
            || currState == HealthInfoState.INJURED)
        {
            if (Singleton<AllianceManager>.Instance.PlayerAlliance.hasRealAllianceName())
            { 
                StartCoroutine(AnimateHealToggle(HealthInfoState.REQUEST_HELP));
            }
        }
        else if (currState == HealthInfoState.REQUEST_HELP)
        {
            currState = HealthInfoState.MAX_HEAL;
            Refresh();
        }
    }

    private IEnumerator AnimateHealToggle(HealthInfoState newState)
    {
        // Waits for the lock held by a fill or toggle animation, so a toggle queued behind a fill
        // animation only starts when that animation ends.
        while (AcquireAnimationLock() == false)
        {
            yield return null;
        }

        // Waits frame by frame while the hide tweens play, so the mode and cost change while the
        // description is hidden.
        if (hideDescriptionTween != null)
        {
            hideDescriptionTween.Play();
            while (hideDescriptionTween.AnyTweenPlaying() == true
                && hideDescriptionTween.Tweens != null && hideDescriptionTween.AnyTweenPlaying() == true)
            {
                yield return null;
            }
        }

        currState = newState;
        RefreshCurrState();

        if (showDescriptionTween != null)
        {
            showDescriptionTween.Play();
            while (showDescriptionTween.AnyTweenPlaying() == true
                && showDescriptionTween.Tweens != null && showDescriptionTween.AnyTweenPlaying() == true)
            {
                yield return null;
            }
        }

        // The lock is released before the alliance data update, which is started with no callback.
        isAnimating = false;

        if (currState == HealthInfoState.REQUEST_HELP)
        {
            Singleton<AllianceManager>.Instance.UpdateHealRequestData(null);
        }
    }

    private int GetMaxHealHealthPackCount(out bool isFullHeal)
    {
        return wrestler.GetMaxHealHealthPackCount(out isFullHeal);
    }

    /// <summary>
    /// A value of -1 for startingHP, targetHP or overrideTime means not given: the HP label is left
    /// alone, or the default duration is used.
    /// </summary>
    public void AnimateHealthChange(float targetFill, int startingHP = -1, int targetHP = -1, float overrideTime = -1f, bool playAnimOnBlade = false)
    {
        StartCoroutine(AnimateHealthChangeCo(targetFill, startingHP, targetHP, overrideTime, playAnimOnBlade));
    }

    private IEnumerator AnimateHealthChangeCo(float targetFill, int startingHP = -1, int targetHP = -1, float overrideTime = -1f, bool playAnimOnBlade = false)
    {
        while (AcquireAnimationLock() == false)
        {
            yield return null;
        }

        float duration = (float)(overrideTime != -1 ? overrideTime : HEAL_FILL_ANIMATION_DURATION);
        float startFill = 0;
        // The start fill is read from whichever bar is in use, so healthBar must be assigned when
        // healthBarScript is null.
        if (healthBarScript == null)
        {
            startFill = healthBar.transform.localScale.x;
        }
        else
        {
            startFill = healthBarScript.FillBar.transform.localScale.x;
        }
        float totalTime = 0;
        float addedFill = 0;

        // The direction is used below to clamp an overshoot when the curve goes past its end
        // value.
        bool isUp = startFill < targetFill;

        if (healthBarFill != null)
        {
            healthBarFill.Play();
        }

        if (healVFXRoot != null && healVFXPrefab != null)
        {
            // A new VFX instance is created under healVFXRoot on every call.
            healVFXRoot.InstantiateAsChild(healVFXPrefab);
        }

        float currFillScale = 0.0f;
        if(healthBarScript == null)
        {
            currFillScale = healthBar.transform.localScale.x;
        }
        else
        { 
            currFillScale = healthBarScript.FillBar.transform.localScale.x;
        }
        // Animate the actual fill
        while (currFillScale != targetFill && totalTime <= duration)
        {
             totalTime += Time.deltaTime;
             // Mathf.Lerp clamps its factor to 0–1. Example: start 0.2, target 0.8 and a curve
             // value of 0.5 give 0.5.
             addedFill = Mathf.Lerp(startFill, targetFill, healFillAnimCurve.Evaluate(totalTime / duration));

             if (healthBar != null)
             {
                 if (healthLabel != null && startingHP != -1 && targetHP != -1)
                 {
                     // The fill value itself is the interpolation factor for the HP number.
                     // Example: a fill of 0.5 between 200 and 800 shows 500, over wrestler.HP.
                     healthLabel.text = Mathf.RoundToInt(Mathf.Lerp(startingHP * 1f, targetHP * 1f, addedFill)).ToString() + " / " + wrestler.HP.ToString();
                 }
                 healthBar.transform.localScale = new Vector3(addedFill, 1, 1);
                 // A rising fill that passes the target, or a falling fill that drops below it, is
                 // set back to the target.
                 if (healthBar.transform.localScale.x > targetFill && isUp != false)
                 {
                     healthBar.transform.localScale = new Vector3(targetFill, 1, 1);
                 }
                 else if (healthBar.transform.localScale.x < targetFill && isUp != true)
                 {
                     healthBar.transform.localScale = new Vector3(targetFill, 1, 1);
                 }
                 if (healthBar.transform.localScale.x == targetFill && healthLabel != null && startingHP != -1 && targetHP != -1)
                 {
                     healthLabel.text = targetHP.ToString() + " / " + wrestler.HP.ToString();
                 }
             }
             else if (healthBarScript != null && startingHP != -1 && targetHP != -1)
             {
                 // The scripted bar is only moved when both HP values are given. Otherwise its
                 // fill stays the same and the loop runs until the time limit.
                 healthBarScript.SetHealth(Mathf.Lerp(startingHP * 1f, targetHP * 1f, addedFill), wrestler.HP, string.Empty);
             }
             if (healthBarScript == null)
             {
                 currFillScale = healthBar.transform.localScale.x;
             }
             else
             { 
                  currFillScale = healthBarScript.FillBar.transform.localScale.x;
             }
             yield return null;
        }

        // The full-bar sound plays only when the final fill reaches 1 or more.
        if (currFillScale >= 1f)
        {
            if (healthBarFull != null)
            {
                healthBarFull.Play();
            }
        }

        // The lock is released first because Refresh returns early while isAnimating is set.
        isAnimating = false;
        Refresh();
    }

    private void Update()
    {
        bool needsRefresh = false;
        // Periodic refreshes run only when a counter label is assigned, or when a wrestler and a
        // scripted health bar are both present. They run at most once per second.
        if (val_counter != null) needsRefresh = true;
        else if (wrestler != null && healthBarScript != null) needsRefresh = true;

        if (needsRefresh &&
            lastRefreshTime < Time.time - 1)
        {
            Refresh();
            lastRefreshTime = Time.time;
        }
    }

    /// <summary>
    /// Returns the heal button's GameObject, or null when no button art is assigned.
    /// </summary>
    public GameObject GetHealButtonRoot()
    {
        if (HealButtonArt != null)
        {
            return HealButtonArt.gameObject;
        }

        return null;
    }
    #endregion

}
