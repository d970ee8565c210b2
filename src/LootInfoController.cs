/*
 * Drives a popup that lists the possible rewards for one quest or a whole fight-card event, and
 * lets the player run simulated battles for tickets. A static factory packs the quest or fight
 * card into screen info, and PushRoutine unpacks it, builds the title, fills the reward grids and
 * then configures the sim controls through UpdateSimState. Pressing sim charges the costs through
 * an upsell job, subscribes a completion callback on the multiplayer singleton and sends a server
 * operation. That callback switches Mode to a result state, rebuilds the sim controls and starts a
 * coroutine that reveals the reward tiles one by one. Mode, selectedLevel and the slider bounds
 * are shared state that every one of these steps reads or rewrites.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using MisaFen;
using Multiplayer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LootInfoController : PopupContentScreen {
    /// <summary>
    /// Real-time delay, in seconds, before the first reward tile is revealed after a sim completes.
    /// </summary>
    public float initialPresentationWait = 1f;
    public float presentationWait = 0.5f;
    
    /// <summary>
    /// UI prefab name pushed by both factory methods; the other constants are the keys used to pass
    /// data through ScreenInfo.
    /// </summary>
    public const string prefabName = "frontEnd_loot_info";
    public const string infoQuest = "quest";
    public const string infoMode = "mode";
    public const string infoDiff = "difficulty";
    public const string infoItemHighlight = "itemToHighlight";
    public const string infoFightCard = "fightCard";
    public const string infoJoinWrestlers = "joinWrestlers";

    [Header("Loot Info Screen")]
    public LORNETIATextMeshProUGUI battleNameText;
    public GameObject oneTimeCheckMark;
    public Transform oneTimeAttachNode;
    public GameObject rewardTilePrefab;
    public GridLayoutGroup rewardGrid;
    public GridLayoutGroup rewardGridLoot;
    public ScrollRect scroller;

    // Sim Related Stuff
    [Header("Sim Related Stuff")]
    
    public GameObject simGroup;
    public GameObject simNotAvailableGroup;
    public GameObject simRewardsGroup;
    public GameObject sliderGroup;
    public GameObject buttonUnlockObj;
    public GameObject buttonGetMoreObj;

    public LORNETIATextMeshProUGUI simGroupHeaderText;
    public LORNETIATextMeshProUGUI ticketsCountText;
    public LORNETIATextMeshProUGUI sliderMinText;
    public LORNETIATextMeshProUGUI sliderMaxText;
    public LORNETIATextMeshProUGUI sliderCurrentText;

    public UIButtonArtSpawner simMultiCurrencyButtonArt;
    public UIButtonArtSpawner unlockButtonArt;
    public Button sliderButtonMinus;
    public Button sliderButtonPlus;
    public Slider selectionSlider;
    public Button simAgainButton;

    public UnityEngine.Color simPipingReadyColor;
    public UnityEngine.Color simPipingNotReadyColor;
    public UnityEngine.UI.Image[] simColorPiping;

    // tooltip
    public UIToolTipController.Config infoTTipConfig;
    public GameObject toolTipRoot;

    [Header("Sim Event")]
    public GameObject HeaderGroup;
    public GameObject SimButton;
    public GameObject SimEventButton;
    public GameObject SimAnimation;

    public GameObject rewardGuaranteedHeader;
    public GridLayoutGroup rewardGridGuaranteed;

    public UnityEngine.UI.Image SimEventButtonFightCardCurrencyIcon;
    public LORNETIATextMeshProUGUI SimEventButtonFightCardCurrenyVal;
    public LORNETIATextMeshProUGUI SimEventButtonHealthPackCurrenyVal;
    public GameObject FightCardCurrencyGroup;
    public GameObject HealthPackCurrencyGroup;

    public Sprite SimTicketSprite;
    public Sprite HealthPackSprite;
    public Color SufficientFundColor;
    public Color InsufficientFundColor;

    [Header("Sim Reward Presentation")]
    public LORNETIATextMeshProUGUI rewardsTitleText;
    public Transform prizeLayoutGrid;
    public GameObject prizePrefab;
    public ScrollRect prizeLayoutScrollRect;

    // Sim Related

    protected int sliderMin;
    /// <summary>
    /// Inclusive slider range for the number of sims: both 0 when nothing can be simmed, otherwise
    /// sliderMin is 1 and sliderMax is the cap computed in UpdateSimState.
    /// </summary>
    protected int sliderMax;

    // Data
    protected QuestData Quest;
    /// <summary>
    /// Set in both paths: looked up by league ID for a quest, or passed in directly for an event
    /// sim.
    /// </summary>
    protected FightCard fightCard;
    /// <summary>
    /// Wrestler IDs sent to the server for an event sim; only filled by the fight-card factory.
    /// </summary>
    protected List<string> joinWrestlers;
    protected int Difficulty;
    /// <summary>
    /// Number of sims chosen on the slider; it multiplies every cost and is the count sent to the
    /// server.
    /// </summary>
    protected int selectedLevel;

    protected LootInfoMode Mode = LootInfoMode.LOOT;
    /// <summary>
    /// True when the quest belongs to a fight-card league; such a quest can be simmed once, so the
    /// slider is hidden and the cap is 1.
    /// </summary>
    protected bool bOneTime;

    protected bool bTriggerQuestUnlock;  // used to set the unlock or prompt unlock flag
    protected bool bTriggerFightCardResultScreen;  // used to set the flag to display fight card result
    /// <summary>
    /// All loot-box rewards built by PopulateGrid; kept so the analytics call at sim start can
    /// report them.
    /// </summary>
    List<RewardRangeEntry> rewardsLoot = new List<RewardRangeEntry>();
    protected string highlightedItemID;
    /// <summary>
    /// Handle for the refresh countdown, kept so a rebuild of the sim state can stop a running
    /// timer before a new one starts.
    /// </summary>
    Coroutine coReplayRefreshTimer;

    /// <summary>
    /// Set only when the popup was opened without a quest; chooses the whole-event sim path in
    /// OnSimByType.
    /// </summary>
    bool bSimEvent;
    /// <summary>
    /// Player rank level captured just before a sim, compared against the level after the reward
    /// reveal to detect a level-up.
    /// </summary>
    int preSimPlayerLevel;
    /// <summary>
    /// Rewards held while PVE progress is refreshed, then handed on and cleared by the refresh
    /// callback.
    /// </summary>
    private List<RewardEntry> simRewardResult;
    /// <summary>
    /// Handle for the reward reveal coroutine, so a new result stops an older reveal still running.
    /// </summary>
    private Coroutine RewardsSequence;

    /// <summary>
    /// Opens the popup for a single quest; the highlight key is only added when an item ID is
    /// given, so PushRoutine leaves highlightedItemID unset otherwise.
    /// </summary>
    public static void CreateLootInfoPopup(QuestData _quest, LootInfoMode _mode, int _difficulty, string highlightedItem = null) {
        UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
        info.Add(infoQuest, _quest);
        info.Add(infoMode, _mode);
        info.Add(infoDiff, _difficulty);
        if (highlightedItem != null) {
            info.Add(infoItemHighlight, highlightedItem);
        }
        Singleton<UIManager>.Instance.QueuePush(prefabName, info);
    }

    /// <summary>
    /// Opens the popup for a whole fight-card event with no quest, which later makes UpdateSimState
    /// choose the event sim path.
    /// </summary>
    public static void CreateLootInfoPopup(FightCard fightCard, List<string> joinWrestlers, LootInfoMode _mode) {
        UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
        info.Add(infoFightCard, fightCard);
        info.Add(infoMode, _mode);
        info.Add(infoJoinWrestlers, joinWrestlers);
        Singleton<UIManager>.Instance.QueuePush(prefabName, info);
    }

    /// <summary>
    /// Difficulty is reset first, so a quest with no difficulty key counts as normal. A quest takes
    /// priority over a fight card when both keys exist. Title text depends on the mode and on
    /// whether a quest is present, and the populate calls run before the base routine so the
    /// content exists when the screen appears.
    /// </summary>
    public override System.Collections.IEnumerator PushRoutine(UIScreen.ScreenInfo info) {
        Difficulty = 0;
        if (info.KeyExists(infoQuest)) {
            Quest = info.TryGet<QuestData>(infoQuest);
            // The fight card of the quest's league is looked up here, so a quest inside a
            // fight-card league later uses the tier rewards and fight-card loot tables instead of
            // the quest's own tables.
            fightCard = Singleton<FightCardManager>.Instance.GetFightCardOfLeagueID(this.Quest.League.ID); 
            if (info.KeyExists(infoDiff)) {
                Difficulty = info.TryGet<int>(infoDiff);
            }
        } else if (info.KeyExists(infoFightCard)) {
            fightCard = info.TryGet<FightCard>(infoFightCard);
            joinWrestlers = info.TryGet<List<string>>(infoJoinWrestlers);
            // For an event sim the difficulty comes from the fight card itself, not from screen
            // info.
            Difficulty = fightCard.difficulty;
        }

        if (info.KeyExists(infoMode)) {
            Mode = info.TryGet<LootInfoMode>(infoMode);
        }
        if (info.KeyExists(infoItemHighlight)) {
            highlightedItemID = info.TryGet<string>(infoItemHighlight);
        }
        
        if (Mode == LootInfoMode.LOOT) {
            SetTitle("!!LOOT_INFO", false, -1, true);
        } else {
            if (Quest != null) {
                SetTitle("!!SIM_POPUP_TITLE", false, -1, true);
            } else {
                // Event titles localize the template and then put the localized league name in
                // place of the event placeholder.
                SetTitle(LORNETIALocalization.Get("!!SIM_EVENT_POPUP_TITLE").Replace("<Event>", LORNETIALocalization.Get(this.fightCard.League.Name)), false, -1, true);
            }
        }
        
        // Builds the battle name as book name, a separator and a line break, then the battle name
        // and the difficulty in brackets, all in upper case. Any nonzero difficulty is shown as
        // hard.
        if (Quest != null) {
            string strBook = string.Empty;
            string strBattle = string.Empty;
            string strDifficulty = string.Empty;

            strBook = Quest.League.BookName;
            // Fight-card leagues name the battle by the quest's level name; other leagues use the
            // league name.
            if (Quest.League.IsFightCard) {
                strBattle = Quest.LevelName;
            } else {
                strBattle = Quest.League.Name;
            }

            StringBuilder strTitle = new StringBuilder();
            strTitle.Append(LORNETIALocalization.Get(strBook).ToUpper());
            strTitle.Append(" - ");
            strTitle.Append("\n");
            strTitle.Append(LORNETIALocalization.Get(strBattle).ToUpper());
            strTitle.Append(" ("); 
            string sDiff = Difficulty != 0 ? LORNETIALocalization.Get("!!MODE_HARD") : LORNETIALocalization.Get("!!MODE_NORMAL");
            strTitle.Append(sDiff.ToUpper());
            strTitle.Append(")");

            this.battleNameText.text = strTitle.ToString();
        }

        PopulateOneTimeReward();
        PopulateGrid();
        UpdateSimState();
        
        return base.PushRoutine(info);
    }

    /// <summary>
    /// Removes both completion handlers from the multiplayer singleton so a pending sim result
    /// cannot call into a destroyed screen. Removing a handler that was never added has no effect
    /// on a C# event.
    /// </summary>
    private void OnDestroy() {
        if (Singleton<MisaFen.ICMultiplayer>.HasInstance) {
            Singleton<MisaFen.ICMultiplayer>.Instance.onProcessSimBattleUpdate -= SimMatchWithReplayLimit_CompleteCallback;
            Singleton<MisaFen.ICMultiplayer>.Instance.onProcessSimBattleUpdate -= SimMatch_CompleteCallback;
        }
    }
    
    /// <summary>
    /// Rebuilds the whole sim section from scratch: it hides every group, computes the slider
    /// range, then turns on the groups for the current Mode. It runs on push, after each sim
    /// result, when the refresh timer ends, after an unlock and after buying tickets, so it must
    /// leave no state from a previous call.
    /// </summary>
    void UpdateSimState() {
        simGroup.SetActive(false);
        simNotAvailableGroup.SetActive(false);
        simRewardsGroup.SetActive(false);
        if (SimAnimation != null) {
            SimAnimation.SetActive(false);
        }
        sliderGroup.SetActive(false);
        buttonUnlockObj.SetActive(false);
        buttonGetMoreObj.SetActive(false);

        int currTickets = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrencyAmount("SimTicket");
        int playCount = 0;
        string completeTimeStr = string.Empty;

        // Recomputed on every call, so it stays in step with the quest.
        bOneTime = Quest != null && Quest.League.IsFightCard;

        if (Quest != null) {
            if (bOneTime) {
                sliderMax = 1;
            } else {
                // For a replay-limited quest the cap is the smaller of the remaining plays and the
                // tickets. For example 5 plays left and 30 tickets gives 5; without a limit, 30
                // tickets gives 30 before the cap of 20 below.
                if (Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.GetLimitedPlayInfo(Difficulty, Quest, out playCount, out completeTimeStr)) {
                    sliderMax = Mathf.Min(playCount, currTickets);
                } else {
                    sliderMax = currTickets;
                }
            }   
            // Hard cap of 20 sims per run for quests; 50 tickets become a maximum of 20.
            sliderMax = Mathf.Min(20, sliderMax);
        } else {
            bSimEvent = true;

            // Events cap the slider at a shared parameter rather than at the ticket count, since
            // several currencies are charged and any shortfall is handled by the upsell job.
            sliderMax = MiscParams.MaxSimFightCardCap;
        }

        // Any running countdown is stopped because the branch below may start a new one.
        if (this.coReplayRefreshTimer != null) {
            StopCoroutine(this.coReplayRefreshTimer);
        }

        // The slider starts at 1 when at least one sim is possible, or at 0 when sliderMax is 0,
        // and both the selection and the minimum take that value.
        selectedLevel = sliderMin = sliderMax > 0 ? 1 : 0;
        ticketsCountText.text = currTickets.ToString();

        if (bOneTime) {
            sliderButtonPlus.gameObject.SetActive(false);
            sliderButtonMinus.gameObject.SetActive(false);
            selectionSlider.gameObject.SetActive(false);
        } else {
            sliderButtonPlus.gameObject.SetActive(true);
            sliderButtonMinus.gameObject.SetActive(true);
            selectionSlider.gameObject.SetActive(true);
            sliderMinText.text = sliderMin.ToString();
            sliderMaxText.text = sliderMax.ToString();
            // The bounds are assigned in a different order for an empty range (both 0) than for
            // the normal 1 to sliderMax range.
            if (selectedLevel == 0) {
                selectionSlider.minValue = sliderMin;
                selectionSlider.maxValue = sliderMax;
            } else {
                selectionSlider.maxValue = sliderMax;
                selectionSlider.minValue = sliderMin;
            }
            selectionSlider.value = sliderMin;
        }

        bool bPiping = false;
        switch (Mode) {
            case LootInfoMode.LOOT:
                break;

            case LootInfoMode.SIM_AVAILABLE:
                simGroup.SetActive(true);

                // Stays 0 when the quest has no refresh time string, so the unlock branch below
                // needs both a parsed time and no plays left.
                double timeTillRefresh = 0;
                // The time string is parsed with DateTime.Parse under the current culture and
                // compared with server UTC time in GetSecondTillEnd.
                DateTime replayRefreshDate = new DateTime();
                if (!string.IsNullOrEmpty(completeTimeStr)) {
                    replayRefreshDate = DateTime.Parse(completeTimeStr);
                    timeTillRefresh = this.GetSecondTillEnd(replayRefreshDate);
                }

                // Branch priority: exhausted replay limit with a future refresh time shows the
                // unlock button, then no tickets shows the get-more button, then a positive cap
                // shows the slider. Event sims have no quest, so they can only reach the slider
                // branch.
                if (Quest != null && playCount <= 0 && timeTillRefresh > 0) {
                    string str = LORNETIALocalization.Get("!!SIM_LIMIT_UNLOCK_DESC");
                    // The price text is shown against the player's hard currency balance, next to
                    // the unlock button.
                    string replenishCost = UnityUtils.FormatPriceFraction(Quest.RefreshCost, MisaFen.Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.HardCurrency);
                    unlockButtonArt.UpdateButtonPriceText(replenishCost);
                    unlockButtonArt.UpdateButtonName("!!BUTTON_UNLOCK");

                    this.buttonUnlockObj.SetActive(true);
                    // The time placeholder is cleared at once; the countdown coroutine rewrites
                    // the header each second with the real time left.
                    str = str.Replace("<time>", string.Empty);
                    if (!string.IsNullOrEmpty(completeTimeStr)) {
                        this.coReplayRefreshTimer = base.StartCoroutine(this.UpdateRefreshTimerCo(replayRefreshDate));
                    }
                    this.simGroupHeaderText.text = str;
                } else if (Quest != null && currTickets <= 0) {
                    this.simGroupHeaderText.text = LORNETIALocalization.Get("!!SIM_GET_TICKETS_DESC");
                    this.buttonGetMoreObj.SetActive(true);
                } else if (sliderMax > 0) {
                    this.simGroupHeaderText.text = LORNETIALocalization.Get("!!SIM_SLIDER_DESC");
                    this.sliderGroup.SetActive(true);
                    // The piping turns to the ready color only when the slider is shown; every
                    // other outcome leaves the not-ready color.
                    bPiping = true;
                }

                // The cost button is refreshed here because selectedLevel was just reset.
                this.UpdateSimMultiCurrencyButton();

                WPAnalyticsManager.Instance.TriggerInterstitialForLeanPlum("trigger.interstitial_sim", string.Empty, string.Empty);
                break;

            case LootInfoMode.SIM_NOT_AVAILABLE:
                simNotAvailableGroup.SetActive(true);
                break;

            case LootInfoMode.SIM_COMPLETE:
                simRewardsGroup.SetActive(true);
                // A one-time sim cannot be repeated, so the sim-again button is hidden; a plain
                // result keeps it.
                this.simAgainButton.gameObject.SetActive(false);
                break;

            case LootInfoMode.SIM_RESULT:
                simRewardsGroup.SetActive(true);
                break;
        }

        foreach (var piping in simColorPiping) {
            piping.color = bPiping ? this.simPipingReadyColor : this.simPipingNotReadyColor;
        }
    }
    
    /// <summary>
    /// Fills the multi-currency button with three parallel lists, one slot per cost: the formatted
    /// price against the player's balance, an optional fixed sprite and optional currency data. A
    /// slot uses either the sprite or the currency data, never both, and the lists must stay the
    /// same length and order. It runs on every slider change, so all prices follow selectedLevel.
    /// </summary>
    void UpdateSimMultiCurrencyButton() {
        FightCardCurrencyGroup.SetActive(false);
        HealthPackCurrencyGroup.SetActive(false);
        
        var inventorySimTicket = MisaFen.Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrencyAmount("SimTicket");

        
        List<string> currencyCostStrings = new List<string>();
        List<Sprite> currencyTemporarySprites = new List<Sprite>();
        List<CurrencyData> currencyDataCosts = new List<CurrencyData>();
        simMultiCurrencyButtonArt.gameObject.SetActive(true);
        // Event path: sim tickets (one per quest per sim), event tickets after free plays, and
        // health packs only when health gating is on.
        if(Quest == null && fightCard != null) {
            var eventCurrency = fightCard.Data.TicketCurrency;
            var inventoryEventCurrency = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrencyAmount(eventCurrency.ID);
            var inventoryHealthPacks = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.HealthPack;
            
            currencyCostStrings.Add(UnityUtils.FormatPriceFraction(GetSimTicketCost(selectedLevel), inventorySimTicket));
            currencyTemporarySprites.Add(this.SimTicketSprite);
            currencyDataCosts.Add(null);

            currencyCostStrings.Add(UnityUtils.FormatPriceFraction(GetFightCardTicketCost(selectedLevel), inventoryEventCurrency));
            currencyTemporarySprites.Add(null);
            currencyDataCosts.Add(eventCurrency);

            if (Singleton<UIManager>.Instance.GateHealthOn) {
                currencyCostStrings.Add(UnityUtils.FormatPriceFraction(GetHealthPackCost(), inventoryHealthPacks));
                currencyTemporarySprites.Add(this.HealthPackSprite);
                currencyDataCosts.Add(null);
            }
        }

        if (Quest != null) {
            
            // Quest path charges one sim ticket per sim, so the ticket price is selectedLevel
            // itself.
            currencyCostStrings.Add(UnityUtils.FormatPriceFraction(selectedLevel, inventorySimTicket));
            currencyTemporarySprites.Add(this.SimTicketSprite);
            currencyDataCosts.Add(null);

            if(Quest.QuestCosts != null){
                foreach(var questCost in Quest.QuestCosts){
                    var currencyData = questCost.GetCurrencyData();
                    if (currencyData != null) {
                        var inventoryAmountOfQuestCost = MisaFen.Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrencyAmount(currencyData.ID);
                        // Each extra quest cost scales with the sim count; a cost of 2 of a
                        // currency with 3 sims shows 6.
                        var finalCostOfQuestCost = questCost.CurrencyAmount * selectedLevel;
                        currencyCostStrings.Add(UnityUtils.FormatPriceFraction(finalCostOfQuestCost, inventoryAmountOfQuestCost));
                        currencyTemporarySprites.Add(null);
                        currencyDataCosts.Add(currencyData);
                    }
                }
            }
        }
        simMultiCurrencyButtonArt.UpdateMultiPurchaseData(currencyCostStrings, currencyTemporarySprites, currencyDataCosts);
    }

    /// <summary>
    /// Wraps the cost in a rich-text color tag, using the insufficient color when the balance is
    /// below the cost; for example a balance of 2 and a cost of 5 gets the insufficient color.
    /// </summary>
    string FormatSimCostText(int inventory, int cost) {
        Color colorCost = (inventory < cost) ? InsufficientFundColor : SufficientFundColor;
        return string.Format("<color=#{0}>{1}</color>", colorCost.ToHexString(), cost);
    }

    public override System.Collections.IEnumerator PopRoutine() {
        return base.PopRoutine();
    }
    
    /// <summary>
    /// The quest path shows one one-time reward in the header, with a check mark when the quest
    /// already has at least one star at its own difficulty. The event path hides that header and
    /// instead lists one guaranteed reward tile per quest at the card's difficulty.
    /// </summary>
    void PopulateOneTimeReward(){
        if (Quest != null) {
            HeaderGroup.SetActive(true);
            SimButton.SetActive(true);
            SimEventButton.SetActive(false);
            rewardGuaranteedHeader.SetActive(false);
            rewardGridGuaranteed.gameObject.SetActive(false);

            // Without a fight card the quest's own guaranteed drop is used; inside a fight-card
            // league the reward comes from the card's current reward tier, by quest position.
            RewardEntry reward = fightCard == null ? Quest.GuaranteedDrop : GetFightCardOneTimeReward(fightCard, Quest);
            if (reward != null) {
                GameObject item = oneTimeAttachNode.InstantiateAsChild(UIPrefabs.GetPrefab("all_item_tile"));
                ItemTileScript ith = item.GetComponent<ItemTileScript>();
                if (ith != null) {
                    ith.SetNoRedirectFlag(true);
                    ith.Populate(reward, ItemNumberOrientation.Overlapping, -1, (Sprite)null, (Action<GameObject>)null, false, false, -1);
                }

                int difficulty = Quest.Difficulty;
                int starCount = 0;
                Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.GetQuestStarCount(difficulty, Quest, out starCount);
                bool showCheckmark = starCount > 0;
                oneTimeCheckMark.SetActive(showCheckmark);
            } else {
                oneTimeCheckMark.SetActive(false);
            }
        } else {
            HeaderGroup.SetActive(false);
            SimButton.SetActive(false);
            SimEventButton.SetActive(true);
            rewardGuaranteedHeader.SetActive(true);
            rewardGridGuaranteed.gameObject.SetActive(true);

            List<QuestData> quests = fightCard.League.QuestsWithDifficulty[fightCard.difficulty];
            // Walks the quests from last to first, so the guaranteed tiles appear in reverse quest
            // order.
            for (int i = quests.Count - 1; i >= 0; i--) {
                QuestData quest = quests[i];
                var reward = this.GetFightCardOneTimeReward(fightCard, quest);
                if (reward != null) {
                    // The tile shows a fixed amount, since min and max are both the reward's
                    // amount.
                    this.CreateRewardTile(rewardGridGuaranteed.gameObject, new RewardRangeEntry(reward, reward.Amount), rewardTilePrefab);
                }
            }
        }
    }

    /// <summary>
    /// Picks the reward for a quest from the card's current reward tier by the quest's position in
    /// the league. A null quest uses position 0, and if the quest appears more than once the last
    /// match wins. A position past the end of the tier's items gives null, and so does a reward ID
    /// that makes RewardEntry throw ArgumentException, so callers simply skip the tile.
    /// </summary>
    RewardEntry GetFightCardOneTimeReward(FightCard card, QuestData quest) {
        var rewardTier = card.GetRewardTier();
        var questIndex = 0;
        if (quest != null) {
            for (int i = 0; i < card.League.Quests.Count; i++) {
                if (card.League.Quests[i] == quest) {
                    questIndex = i;
                }
            }
        }
        if (rewardTier.Items.Length > questIndex) {
            try {
                var reward = new RewardEntry(rewardTier.Items[questIndex].stringID, null, null, -1, false);
                return reward;
            } catch (ArgumentException) {
                // This probably means there was an invalid reward...
            }
        }
        return null;
    }

    /// <summary>
    /// Fills two grids: basic rewards, and loot-box rewards that carry per-table indicators. Fight
    /// cards gather their weight tables from fight-card loot data, for every quest of an event or
    /// just the current quest, while plain quests use their own tables. rewardsLoot is rebuilt on
    /// every call so the list used by analytics matches the grid.
    /// </summary>
    void PopulateGrid(){

        List<RewardRangeEntry> rewards = new List<RewardRangeEntry>();
        rewardsLoot = new List<RewardRangeEntry>();
        var indicators = new Dictionary<string, bool[]>();

        List<GachaWeightTable> lootEntries;
        List<GachaWeightTable> rewEntries;
        if (fightCard != null) {

            List<QuestData> quests;
            if (Quest == null) {
                quests = fightCard.League.QuestsWithDifficulty[fightCard.difficulty];
            } else {
                var l1 = new List<QuestData>();
                l1.Add(Quest);
                quests = l1;
            }

            lootEntries = new List<GachaWeightTable>();
            rewEntries = new List<GachaWeightTable>();
            foreach (var quest in quests) {
                FightCard dummy;
                // The fight card returned through the out parameter is only checked for null; the
                // entry itself is chosen by the opponent talent of the screen's fight card for
                // that quest.
                var lootData = Singleton<FightCardManager>.Instance.GetFightCardLootData(quest, out dummy);
                FightCardLootEntry entry = null;
                if (dummy != null && lootData != null) {
                    entry = lootData.GetEntryForPower(fightCard.GetOpponentTalent(quest.ID, false));
                }
                if (entry != null) {
                    if (entry != null && entry.LootBox != null) {
                        foreach (var item in entry.LootBox) {
                            // Table IDs that resolve to nothing are skipped, so one bad ID leaves
                            // out only its own rewards.
                            var result = DataManagerCore<GachaWeightDataManager, GachaWeightTable>.Instance.GetData(item, true);
                            if (result != null) {
                                lootEntries.Add(result);
                            }
                        }
                    }
                    if (entry.BasicPull != null) {
                        foreach (var item in entry.BasicPull) {
                            var result = DataManagerCore<GachaWeightDataManager, GachaWeightTable>.Instance.GetData(item, true);
                            if (result != null) {
                                rewEntries.Add(result);
                            }
                        }
                    }
                }
            }
        } else {
            // A plain quest reads its tables directly; either list may be null, which the null
            // checks below allow.
            lootEntries = Quest.WeightsTables;
            rewEntries = Quest.BaseRewardWeightsTables;
        }

        if (lootEntries != null) {
            int weightTableIndex = 0;
            // Records, for each item ID, which loot tables can drop it. With 3 tables and an item
            // in tables 0 and 2, its array is [true, false, true]. The index also advances for
            // null tables, so the arrays stay aligned with lootEntries.
            foreach (var weightTable in lootEntries) {
                if (weightTable != null) {
                    foreach (var rewardEntry in weightTable.AllPossibleRewards) {
                        // Rewards are merged into the range list by the reward manager; the
                        // indicator array is keyed by item ID, so the lookup in the tile loop
                        // below finds an entry for each item listed here.
                        RewardManager.AddRewardToList(rewardsLoot, rewardEntry);
                        var rewardEntryID = rewardEntry.GetItemID();
                        if (!indicators.ContainsKey(rewardEntryID)) {
                            indicators.Add(rewardEntryID, new bool[lootEntries.Count]);
                        }
                        indicators[rewardEntryID][weightTableIndex] = true;
                    }
                }
                weightTableIndex++;
            }
        }

        if (rewEntries != null) {
            foreach (var weightTable in rewEntries) {
                if (weightTable != null) {
                    foreach (var rewardEntry in weightTable.AllPossibleRewards) {
                        RewardManager.AddRewardToList(rewards, rewardEntry);
                    }
                }   
            }
        }

        // Both lists are sorted by the reward manager before their tiles are created, so the
        // display order does not depend on table order.
        if (rewards.Count > 0) {
            RewardManager.SortRewardList(rewards);
            foreach (var entry in rewards) {
                CreateRewardTile(rewardGrid.gameObject, entry, rewardTilePrefab);
            }
        }

        if (rewardsLoot.Count > 0) {
            RewardManager.SortRewardList(rewardsLoot);
            foreach (var entry in rewardsLoot) {
                CreateRewardTile(rewardGridLoot.gameObject, entry, rewardTilePrefab, indicators[entry.Entry.GetItemID()]);
            }
        }
    }

    /// <summary>
    /// Builds one reward tile under the root and puts an item tile inside it. Prefabs with a
    /// SimRewardTileScript use its attach node and can show the find-item highlight; other prefabs
    /// attach to their first child and return null. A range with different min and max replaces the
    /// count with a text such as x1 - x3.
    /// </summary>
    protected SimRewardTileScript CreateRewardTile(GameObject _root, RewardRangeEntry _rre, GameObject _prefab, bool[] lootIndicators = null) {
        GameObject tile = _root.InstantiateAsChild(_prefab);
        tile.SetActive(true);
        Transform attachNode = null;

        SimRewardTileScript srt = tile.GetComponent<SimRewardTileScript>();
        if (srt == null) {
            attachNode = tile.transform.GetChild(0);
        } else {
            attachNode = srt.rewardAttachNode.transform;
            if (_rre.Entry.GetItemID() == highlightedItemID) {
                srt.findItemHighlight.SetActive(true);
            }
        }
        ItemTileScript item = ItemTileScript.CreateItemTile(attachNode);
        if (item != null) {
            item.SetNoRedirectFlag(true);
            item.Populate(_rre.Entry, ItemNumberOrientation.Overlapping, -1, (Sprite)null, (Action<GameObject>)null, false, false, -1);
            if (_rre.min != _rre.max) {
                item.OverrideCountDisplay(string.Format("<size=66%><voffset=.25em>x</voffset></size>{0} - <size=66%><voffset=.25em>x</voffset></size>{1}", _rre.min.ToString(), _rre.max.ToString()));
            }
        }
        return srt;
    }

    /// <summary>
    /// Rounds the slider to the nearest whole number before stepping; a value of 2.6 becomes 3,
    /// then 4, clamped to the maximum.
    /// </summary>
    public void OnPressSliderPlus() {
        int newVal = (int)(selectionSlider.value + 0.5f) + 1;
        selectionSlider.value = Mathf.Min(newVal, (int)selectionSlider.maxValue);
        this.selectedLevel = (int)selectionSlider.value;
    }

    /// <summary>
    /// Same rounding as the plus button, stepping down and clamping to the slider minimum.
    /// </summary>
    public void OnPressSliderMinus() {
        int newVal = (int)(selectionSlider.value + 0.5f) - 1;
        selectionSlider.value = Mathf.Max(newVal, (int)selectionSlider.minValue);
        this.selectedLevel = (int)selectionSlider.value;
    }

    /// <summary>
    /// Snaps the slider to whole numbers; 2.5 becomes 3. Writing the value back may raise the
    /// change event again, and the second pass finds the value already whole. The cost button is
    /// then refreshed for the new count.
    /// </summary>
    public void OnSliderValueChanged() {
        selectedLevel = (int)(this.selectionSlider.value + 0.5f);
        selectionSlider.value = selectedLevel;
        this.sliderCurrentText.text = selectedLevel.ToString();

        this.UpdateSimMultiCurrencyButton();
    }

    public void OnPointerDownSlider() {

    }

    public void OnPointerUpSlider() {
    }

    // result screen is displayed when the close button is hit
    public override void CloseScreen() {
        if (Quest != null) {
            if (bTriggerFightCardResultScreen && fightCard != null) {
                Singleton<MapCylinderController>.Instance.ReserveSimFightCardResult(fightCard);
            } else if (bTriggerQuestUnlock) {
                MapCylinderStackController mcSCtrl = MisaFen.Singleton<UIManager>.Instance.TryGetScreen<MapCylinderStackController>();
                PVEQuestInfoTileScript questInfoTileScript = (mcSCtrl) ? mcSCtrl.eventInfoScreen : null;
                if (questInfoTileScript != null) {
                    questInfoTileScript.SetSimButtonInteraction(false);
                }
                Singleton<MapCylinderController>.Instance.Repopulate();
            }
        }
        base.CloseScreen();
    }
    
    public void OnPressSim() {
        OnSimByType();
    }

    /// <summary>
    /// Event popups always take the whole-event path; quest popups take the single-quest path.
    /// </summary>
    private void OnSimByType()
    {
        if (bSimEvent)
        {
            OnEntireEventSim();
        }
        else
        {
            OnSingleQuestSim();
        }
    }
    
    /// <summary>
    /// Builds the cost table (one sim ticket per sim plus each quest cost times the count) and lets
    /// the upsell job cover or confirm it. Each currency ID may appear only once, since
    /// Dictionary.Add throws on a repeated key. Only on success does it subscribe the completion
    /// handler and send the simulate request.
    /// </summary>
    public void OnSingleQuestSim() {

        int simCount = this.selectedLevel;

        var costs = new Dictionary<string, int>();
        costs.Add("SimTicket", simCount);
        
        if (Quest != null && Quest.QuestCosts != null) {
            for (int i = 0; i < Quest.QuestCosts.Length; i++) {
                CurrencyData questCurrencyData = Quest.QuestCosts[i].GetCurrencyData();
                int amountOfCost = selectedLevel * Quest.QuestCosts[i].CurrencyAmount;
                costs.Add(questCurrencyData.ID, amountOfCost);
            }
        }
        
        var job = new UpsellUtils.UpsellJob(costs, false);
        job.Start((success) => {
            if (!success) return;

            // One-time and replay-limited quests use the handler that refreshes PVE progress
            // before showing results, so the remaining play count is current when the state is
            // rebuilt.
            if (bOneTime || Quest.ReplayLimit > 0) {
                MisaFen.Singleton<MisaFen.ICMultiplayer>.Instance.onProcessSimBattleUpdate += SimMatchWithReplayLimit_CompleteCallback;
            } else {
                MisaFen.Singleton<MisaFen.ICMultiplayer>.Instance.onProcessSimBattleUpdate += SimMatch_CompleteCallback;
            }

            var levelTalent = 1;
            if (fightCard != null) {
                // Opponent talent is at least 1 for fight-card quests; plain quests send 1.
                levelTalent = Math.Max(1, fightCard.GetOpponentTalent(Quest.ID, true));
            }

            // Rank level is recorded before the request so the reveal coroutine can detect a
            // level-up from this sim.
            preSimPlayerLevel = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.RankXpLevelData.mCurrentLevel;
            WPAnalyticsManager.Instance.StartSimBattle(this.selectedLevel, Quest, this.Difficulty, rewardsLoot);

            TFServerOp m = Multiplayer.Multiplayer.SimulateMatch(Singleton<SessionManager>.Instance.theSession, Quest.League.BookID,
                    Quest.League.ID,
                    Quest.ID, Difficulty, selectedLevel, levelTalent, null);

            // The UI is blocked until the server sends that message ID for this operation, then
            // the operation runs.
            Singleton<MisaFen.ICMultiplayer>.Instance.BlockTillMessage(8003, null, m);
            m.Execute();
        }, true);
    }

    /// <summary>
    /// Unsubscribes itself first so one result is handled once, stores the rewards, and defers the
    /// result screen until PVE progress has been refreshed.
    /// </summary>
    void SimMatchWithReplayLimit_CompleteCallback(List<RewardEntry> _rewards) {
        Singleton<MisaFen.ICMultiplayer>.Instance.onProcessSimBattleUpdate -= SimMatchWithReplayLimit_CompleteCallback;
        
        this.simRewardResult = _rewards;
        Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.RefreshPVEProgress(SimMatch_RefreshPVEProgress_CompleteCallback);
    }
    
    /// <summary>
    /// Runs after the progress refresh whatever its success flag, and only acts when rewards are
    /// pending. For an event sim the card's used free play count is copied from the manager's card
    /// so the next cost calculation sees the plays just used. The stored rewards are cleared after
    /// use so a second refresh shows nothing.
    /// </summary>
    void SimMatch_RefreshPVEProgress_CompleteCallback(bool success, Dictionary<string, object> dict) {
        if (this.simRewardResult != null) {
            if (Quest == null && fightCard != null) {
                fightCard.UsedFreePlayCount = Singleton<FightCardManager>.Instance.GetFightCardOfLeagueID(this.fightCard.League.ID).UsedFreePlayCount;
            }
            SimMatch_CompleteCallback(this.simRewardResult);
            this.simRewardResult = null;
        }
    }

    /// <summary>
    /// Shows the result: it fills the title with the sim count, disables sim-again until the reveal
    /// ends, and moves Mode to result, or to complete for one-time quests. It then rebuilds the sim
    /// state and starts the reveal. One-time and replay-limited quests also set the flags
    /// CloseScreen reads and process unlocks.
    /// </summary>
    void SimMatch_CompleteCallback(List<RewardEntry> _rewards) {
        Singleton<MisaFen.ICMultiplayer>.Instance.onProcessSimBattleUpdate -= SimMatch_CompleteCallback;

        string title = LORNETIALocalization.Get("!!SIM_REWARDS_TITLE");
        this.rewardsTitleText.text = title.Replace("<val1>", this.selectedLevel.ToString());

        this.simAgainButton.interactable = false;
        this.Mode = LootInfoMode.SIM_RESULT;
        if (bOneTime) {
            this.Mode = LootInfoMode.SIM_COMPLETE;
        }

        UpdateSimState();

        if (RewardsSequence != null) {
            StopCoroutine(RewardsSequence);
        }
        RewardsSequence = StartCoroutine(SimRewards_Presentation_Sequence(_rewards));

        if (bOneTime || (Quest != null && Quest.ReplayLimit > 0)) {
            this.bTriggerQuestUnlock = true;

            // The fight-card result screen is flagged only for a boss quest with no next quests
            // listed in state data.
            bool showFightCardResult = Quest.IsBoss;
            if (showFightCardResult) {
                if (Singleton<PlayerInfoScript>.Instance.StateData.NextQuests != null && Singleton<PlayerInfoScript>.Instance.StateData.NextQuests.Count > 0) {
                    showFightCardResult = false;
                }
            }
            if (showFightCardResult) {
                this.bTriggerFightCardResultScreen = true;
            }

            Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.ProcessUnlocks(this.Difficulty, this.Quest, MiscParams.QuestResultStarCount);
        }

        Singleton<MapCylinderController>.Instance.UpdateRequiredItemUI();
    }

    /// <summary>
    /// Seconds from server time to the given date; negative once the date has passed.
    /// </summary>
    double GetSecondTillEnd(DateTime refreshDate) {
        DateTime now = TFUtils.ServerTimeUtc;
        return (refreshDate - now).TotalSeconds;
    }

    /// <summary>
    /// Rewrites the header each second with the time left; once it reaches zero it shows zero and
    /// stops looping. After one more second it clears its own handle and rebuilds the sim state,
    /// which can now show the slider if plays were restored.
    /// </summary>
    IEnumerator UpdateRefreshTimerCo(DateTime refreshDate) {
        bool timeLeft = true;
        while (timeLeft) {
            double secondsTillEnd = GetSecondTillEnd(refreshDate);
            string s = LORNETIALocalization.Get("!!SIM_LIMIT_UNLOCK_DESC");
            double timerSeconds = 0;
            // Negative remaining time is shown as zero.
            if (secondsTillEnd > 0f) {
                timerSeconds = secondsTillEnd;
            }

            if (timerSeconds > 0f) {
                s = s.Replace("<time>", PlayerInfoScript.BuildSeasonDaysString((int)timerSeconds));
            } else {
                s = s.Replace("<time>", PlayerInfoScript.BuildSeasonDaysString(0));
                timeLeft = false;
            }
            this.simGroupHeaderText.text = s;
            yield return new WaitForSeconds(1f);
        }
        yield return new WaitForSeconds(1f);
        this.coReplayRefreshTimer = null;
        UpdateSimState();
    }

    /// <summary>
    /// Reveals sim rewards one tile at a time in real time, so the pace does not depend on time
    /// scale. Scrolling is disabled for the duration and turned back on at the end, together with
    /// the sim-again button. Duplicates are merged first, and rank XP is always placed last after
    /// the sort.
    /// </summary>
    IEnumerator SimRewards_Presentation_Sequence(List<RewardEntry> _list) {

        this.prizeLayoutScrollRect.enabled = false;
        
        var prizeLayout = this.prizeLayoutGrid;
        prizeLayout.DestroyAllChildren();
        HorizontalLayoutGroup hlayout = this.prizeLayoutScrollRect.gameObject.GetComponent<HorizontalLayoutGroup>();
        RectTransform scrollContent = this.prizeLayoutScrollRect.gameObject.GetComponent<RectTransform>();
        RectTransform scrollWindow = scrollContent.transform.parent.GetComponent<RectTransform>();

        Dictionary<string, RewardEntry> dict = new Dictionary<string, RewardEntry>();
        foreach (RewardEntry entry in _list) {
            var itemId = entry.GetItemID();
            if (dict.ContainsKey(itemId)) {
                // Amounts of repeated items are added onto the first entry for that ID; two gold
                // entries of 100 and 50 become one of 150. This changes that entry object in the
                // list passed in.
                dict[itemId].Amount += entry.Amount;
            } else {
                dict.Add(itemId, entry);
            }
        }

        RewardRangeEntry xp_reward = null;
        List<RewardRangeEntry> rewards = new List<RewardRangeEntry>();
        foreach (KeyValuePair<string, RewardEntry> pair in dict) {
            RewardRangeEntry rr = new RewardRangeEntry(pair.Value);
            // Rank XP is held back so it is appended after sorting and shown as the last tile.
            if (pair.Key == "PlayerRankXP") {
                xp_reward = rr;
                continue;
            }

            rewards.Add(rr);
        }

        RewardManager.SortRewardList(rewards);
        if (xp_reward != null) {
            rewards.Add(xp_reward);
        }
        yield return new WaitForSecondsRealtime(initialPresentationWait);
        foreach (RewardRangeEntry rre in rewards) {

            SimRewardTileScript simScript = this.CreateRewardTile(prizeLayout.gameObject, rre, prizePrefab);
            
            if (rre.Entry.GetItemID() == highlightedItemID) {
                simScript.findItemHighlight.SetActive(true);
            }

            if (simScript != null) {
                simScript.revealTween.Play();
            }
            yield return new WaitForSecondsRealtime(0.2f);

            // Once content is wider than the window it is centred; a window of 800 and content of
            // 1000 gives a local x of -100.
            if (scrollContent.GetWidth() > scrollWindow.GetWidth()) {
                scrollContent.SetLocalPositionX((scrollWindow.GetWidth() - scrollContent.GetWidth())/2f);
            }
        }
        // A short extra pause follows when the rank level rose during the sim.
        if (Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.CheckForLevelUp(this.preSimPlayerLevel, Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.RankXpLevelData.mCurrentLevel, true)) {
            yield return new WaitForSecondsRealtime(0.2f);
        }
        
        this.simAgainButton.interactable = true;

        this.RewardsSequence = null;
        this.prizeLayoutScrollRect.enabled = true;
    }
   
    /// <summary>
    /// Builds the confirmation text with the refresh cost and the hard currency name, and registers
    /// a callback that rebuilds the sim state once the replay refresh completes.
    /// </summary>
    public void OnPressUnlock() {
        CurrencyData hardCurrency = DataManagerCore<CurrencyDataManager, CurrencyData>.Instance.GetData("HardCurrency", true);
        string message = LORNETIALocalization.Get("!!PVE_UNLOCK_NODE_CONFIRM");
        message = message.Replace("<val1>", Quest.RefreshCost.ToString() + " " + hardCurrency.CurrencyName);

        Singleton<MisaFen.ICMultiplayer>.Instance.pveProgressCallbackAfterReplayRefresh = ReplayLimitUnlock_CompleteCallback;
        PVEQuestInfoTileScript.ProcessClickUnlockNode(message, this.Quest, OnPressUnlock, null);
    }

    /// <summary>
    /// On failure the popup stays as it was; on success the sim section is rebuilt with the
    /// refreshed plays.
    /// </summary>
    void ReplayLimitUnlock_CompleteCallback(bool success, Dictionary<string, object> dict) {
        if (!success) {
            
            return;
        }

        UpdateSimState();
    }

    /// <summary>
    /// Offers a purchase of one sim ticket; on success the popup goes back to the sim-available
    /// state with the new ticket count.
    /// </summary>
    public void OnPressGetMore() {
        var job = new UpsellUtils.UpsellJob("SimTicket", 1, false);
        job.Start((success) => {
            if(success){
                this.Mode = LootInfoMode.SIM_AVAILABLE;
                this.UpdateSimState();
            }
        }, true);
    }

    /// <summary>
    /// Returns to the sim setup view; UpdateSimState resets the slider to its minimum.
    /// </summary>
    public void OnPressSimAgain() {
        this.Mode = LootInfoMode.SIM_AVAILABLE;
        this.UpdateSimState();
    }

    public void OnPressInfo() {
        // The help text differs between event sims and single-quest sims.
        var text = LORNETIALocalization.Get(Quest == null ? "!!SIM_EVENT_HELP_TIP" : "!!SIM_HELP_TIP");
        Singleton<UIToolTipController>.Instance.Show(this.toolTipRoot, this.infoTTipConfig, text, -1f, null);
    }

    /// <summary>
    /// Charges event tickets, sim tickets and health packs through one upsell job. When health
    /// packs are needed it heals every injured wrestler first and then calls itself again,
    /// recomputing every cost, so the sim is sent only on a pass whose health pack cost comes back
    /// as zero. On that pass it sends each opponent group's summed talent with the request and
    /// swaps the sim controls for the animation.
    /// </summary>
    public void OnEntireEventSim()
    {
        var fightCardTicketCost = GetFightCardTicketCost(selectedLevel);
        var challengeTicketCost = GetSimTicketCost(selectedLevel);
        var healthPackCost = GetHealthPackCost();
        var cost = new Dictionary<string, int>();
        cost.Add(fightCard.Data.TicketCurrency.ID, fightCardTicketCost);
        cost.Add("SimTicket", challengeTicketCost);
        cost.Add("HealthPack" , healthPackCost);

        var job = new UpsellUtils.UpsellJob(cost, false);

        job.Start((success) =>
        {
            if(!success) { return; }

            if (healthPackCost > 0)
            {
                // Only wrestlers below full HP are healed; empty slots are skipped.
                var wrestlersToHeal = fightCard.Wrestlers.FindAll(w => w != null
            && w.CalculateCurrentHP() < w.HP);

                Singleton<HealingManager>.Instance.HealWrestlerListWithHealthPacks(wrestlersToHeal,
                    (bool t_success, Dictionary<string, object> dict) =>
                    {
                        if (t_success)
                        {
                            OnEntireEventSim();
                        }
                        else
                        {
                            LORNETIADebug.LogCriticalError("Heal Wrestler Fail");
                        }
                    });
            }
            else
            {
                MisaFen.Singleton<ICMultiplayer>.Instance.onProcessSimBattleUpdate += SimMatchWithReplayLimit_CompleteCallback;
                preSimPlayerLevel = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.RankXpLevelData.mCurrentLevel;

                var dictTalentLevel = new Dictionary<string, int>();
                // Talent per opponent key is the sum over all its lists; talents 3, 4 and 5 give
                // 12.
                foreach(KeyValuePair<string, List<List<WrestlerItem>>> kp in fightCard.Opponents)
                {
                    var val = 0;
                    foreach (var list in kp.Value)
                    {
                        foreach (var wItem in list)
                        {
                            val += wItem.Talent;
                        }
                    }
                    dictTalentLevel.Add(kp.Key, val);
                }


                SimAnimation.SetActive(true);
                simGroup.SetActive(false);
                // Analytics receives the sim ticket cost here, not the sim count used on the quest
                // path.
                WPAnalyticsManager.Instance.StartSimBattle(challengeTicketCost, fightCard.League, this.Difficulty, rewardsLoot);
                TFServerOp m = Multiplayer.Multiplayer.SimulateFightCard(Singleton<SessionManager>.Instance.theSession, fightCard.Data.ID, joinWrestlers.ToArray(),
                    selectedLevel, dictTalentLevel, (bool t_simSuccess, Dictionary<string, object> dict) =>
                    {
                        // Success only records analytics, taking tier, talent and autofill from
                        // the fight club screen when it is open; results arrive through the
                        // completion handler subscribed above. Failure returns to the
                        // sim-available state.
                        if (t_simSuccess)
                        {
                            var simGUID = Guid.NewGuid().ToString("N");
                            var wrestlerCount = fightCard.Wrestlers.FindAll(w => w != null).Count;

                            var tierIndex = 0;
                            var teamTalent = 0;
                            bool fromAutoFill = false;

                            var fightClub = MisaFen.Singleton<UIManager>.Instance.TryGetScreen<FightClubController>();
                            if (fightClub) {
                                tierIndex = fightClub.CurrentRewardTier;
                                teamTalent = fightClub.lastKnownTalent;
                                fromAutoFill = fightClub.IsAutofill();
                            }

                            WPAnalyticsManager.Instance.TrackFightCard(WPAnalyticsManager.FightCardProgress.sim, simGUID,
                                                                       fightCard.Data.ID, tierIndex, wrestlerCount, teamTalent, fromAutoFill, fightCard.Data.TicketCost);
                        }
                        else
                        {
                            this.Mode = LootInfoMode.SIM_AVAILABLE;
                            UpdateSimState();
                        }
                    });
                
                // The UI is blocked until the server sends that message ID for this operation,
                // then the operation runs.
                Singleton<MisaFen.ICMultiplayer>.Instance.BlockTillMessage(8004, null, m);
                m.Execute();
            }
    }, true);
    }

    /// <summary>
    /// Free plays left are used before any ticket is charged. With 3 free plays, 1 used, 5 sims and
    /// a ticket cost of 10: 2 free remain, 3 are charged, cost 30. Used plays above the allowance
    /// count as 0 free.
    /// </summary>
    int GetFightCardTicketCost(int simCount) {
        var freeRemaining = Math.Max(fightCard.Data.FreePlays - fightCard.UsedFreePlayCount, 0);
        var chargedCount = Math.Max(simCount - freeRemaining, 0);

        return fightCard.Data.TicketCost * chargedCount;
    }

    /// <summary>
    /// Total health packs needed to bring every wrestler on the card to full HP; empty slots add
    /// nothing.
    /// </summary>
    int GetHealthPackCost() {
        var healthPackCost = 0;
        foreach (var ws in fightCard.Wrestlers) {
            if (ws != null) {
                var wrestlerPackCost = Singleton<HealingManager>.Instance.GetTotalNumHealthPacksRequiredForFullHP(ws);
                healthPackCost += wrestlerPackCost;
            }
        }
        return healthPackCost;
    }

    /// <summary>
    /// One sim ticket per quest at the card's difficulty per sim; 4 quests and 3 sims cost 12.
    /// </summary>
    int GetSimTicketCost(int simCount) {
        return fightCard.League.QuestsWithDifficulty[fightCard.difficulty].Count * simCount;
    }
}
