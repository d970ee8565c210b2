/*
 * Drives a single feud popup that is configured entirely from the ScreenInfo handed to
 * PushRoutine. The mode chooses localized title and body text, fills the price labels on the
 * button art, and turns on at most one action button. Values read there (join wrestlers, token ID,
 * confirm callback, tokens needed, slot, wrestler, current feud) are kept in fields for the click
 * handlers, so PushRoutine must run before any handler. The handlers then close the popup and
 * either run the caller's callback, join the feud through the server, heal the damaged roster,
 * open the loot menu, or hand off to a token purchase prompt. A once-per-second coroutine
 * refreshes the feud countdown in newFeudConfirm mode.
 */
using UnityEngine;
using MisaFen;
using System;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System.Collections;

public class FactionFeudModalsScript : PopupContentScreen
{
    public const string prefabName = "frontEnd_factionfeud_modals";
    /// <summary>
    /// The info* strings are the ScreenInfo keys PushRoutine reads, so every mode's inputs arrive
    /// only through these exact key texts.
    /// </summary>
    public const string infoModalMode = "modalMode";
    public const string infoReqString = "reqString";
    public const string infoCurrentSlot = "currentSlot";
    public const string infoCurrentWrestler = "currentWrestler";
    public const string infoPackCost = "packCost";
    public const string infoCashCost = "cashCost";
    public const string infoFightCard = "fightCard";
    public const string infoJoinWrestlers = "joinWrestlers";
    public const string infoConfirmCallback = "confirmCall";
    public const string infoTokenCost = "tokenCost";
    public const string infoNumMembers = "numMembers";
    public const string infoNumMembersMax = "numMembersMax";
    public const string infoTimerStartSec = "timerStartSec";
    public const string infoTimerMsg = "timerMsg";
    public const string infoImagePath = "feudImagePath";
    public const string infoMatchVictory = "isMatchVictory";
    public const string infoIsAutofillHeal = "isAutoFillFeal";
    public const string infoGoHome = "goHome";
    public const string infoTokenID = "tokenId";

    public AudioClip clickSound;
    /// <summary>
    /// Each mode selects one branch in PushRoutine; matchSummary and feudRules leave the button
    /// unset, so every action button is hidden for them.
    /// </summary>
    public enum modalModes
    {
		quitConfirm,
        leaveConfirm,
        lootConfirm,
        healConfirm,
		healAndBuyConfirm,
		joinConfirm,
		buyConfirm,
		autoFillFailed,
		newFeudConfirm,
		readyConfirm,
		moreMembersConfirm,
        noOpponentConfirm,
        matchSummary,
        feudRules
    };
    private modalModes modalMode;

    public GameObject FeudRulesRoot;
    public GameObject FeudRulesBG;
    public LORNETIATextMeshProUGUI titleText;
    public LORNETIATextMeshProUGUI bodyText;
    public LORNETIATextMeshProUGUI timerMsgText;
    public LORNETIATextMeshProUGUI timerText;
    public Image feudImage;
    public Image factionImage;
    public LORNETIATextMeshProUGUI body2Text;
    public Image[] TrophyODL;
	/// <summary>
	/// Countdown value, in seconds, that UpdateTimerCo writes on each tick and formats into
	/// timerText.
	/// </summary>
	private double timerSeconds;
    /// <summary>
    /// Handle of the running countdown coroutine; it is null when no countdown runs, which lets
    /// StopTimer be called at any time.
    /// </summary>
    private Coroutine timerCo;
    //BuyButton
    public LORNETIATextMeshProUGUI buyCostText;
    public UIButtonArtSpawner buyButtonArt;
    public LORNETIATextMeshProUGUI joinCostText;
    public UIButtonArtSpawner joinButtonArt;
    public LORNETIATextMeshProUGUI healCostText;
    public UIButtonArtSpawner healButtonArt;
    public LORNETIATextMeshProUGUI healAndBuyHealCostText;
    public UIButtonArtSpawner healAndBuyHealButtonArt;
    public LORNETIATextMeshProUGUI healAndBuyCashCostText;
    public LORNETIATextMeshProUGUI healOnlyBuyCashCostText;
    public UIButtonArtSpawner healOnlyBuyCashButtonArt;
    public Sprite healthPackSprite;
    public Sprite hardCurrencySprite;
    //Close button
    public GameObject buttoCloseObject;
    //Buy button
    public GameObject buttonBuyObject;
	public GameObject buttonQuitObject;
	public GameObject buttonLeaveObject;
    public GameObject buttonJoinObject;
    public GameObject buttonHealObject;
    public GameObject buttonHealAndBuyObject;
    public GameObject buttonHealOnlyBuyObject;
    public GameObject buttonLootObject;
    public GameObject buttonFeudObject;

    /// <summary>
    /// Set to true on every push; it gates OnClickClose and decides whether the frame's close
    /// button is visible.
    /// </summary>
    private bool canClose;
    private FightClubWrestlerSlot_1_2_Script currentSlot;
    private WrestlerItem currentWrestler;
    private bool isVictory;
    /// <summary>
    /// OnClickJoin compares this with 1: below 1 it joins at once, otherwise it shows the buy
    /// prompt first.
    /// </summary>
    private int numTokensNeeded;
    private FactionFeudData currentFeud;
    private List<string> joinWrestlers;
    private string joinTokenID;
    /// <summary>
    /// True while a join or currency conversion request is pending; the store offer's dismiss
    /// callback checks it before restoring tweens.
    /// </summary>
    private bool mIsJoining;
    /// <summary>
    /// Caller-supplied action that runs after a successful join or when the player confirms
    /// leaving.
    /// </summary>
    private Action mConfirmCallback;

    public override void Setup()
    {
        base.Setup();
    }

    public override IEnumerator PushRoutine(ScreenInfo info)
    {
        // Reset to true on each push, because several handlers switch it off before closing
        // without the automatic tween.
        TweenAutomatically = true;
        canClose = true;
        string titleString = string.Empty;
        string messageString = string.Empty;
        GameObject button = null;
        modalMode = info.TryGet<modalModes>(infoModalMode);
        string reqResource = info.TryGet<string>(infoReqString);
        currentSlot = info.TryGet<FightClubWrestlerSlot_1_2_Script>(infoCurrentSlot);
        currentWrestler = info.TryGet<WrestlerItem>(infoCurrentWrestler);
        int packCost = info.TryGet<int>(infoPackCost);
        int cashCost = info.TryGet<int>(infoCashCost);
        joinWrestlers = info.TryGet<List<string>>(infoJoinWrestlers);
        joinTokenID = info.TryGet<string>(infoTokenID);
 		mConfirmCallback = info.TryGet<Action>(infoConfirmCallback);
        int tokenCost = info.TryGet<int>(infoTokenCost);
        int numMembers = info.TryGet<int>(infoNumMembers);
        int numMembersMax = info.TryGet<int>(infoNumMembersMax);
        int  timerSec = 0;
        string timerMsg = info.TryGet<string>(infoTimerMsg);
        bool isAutoFillHeal = info.TryGet<bool>(infoIsAutofillHeal);
        isVictory = info.TryGet<bool>(infoMatchVictory);
        // compute how many tokens we need to join
        numTokensNeeded = tokenCost - timerSec;
        

        // Only feudRules turns the rules panel back on, so it is hidden first to keep it from a
        // previous mode when the instance is reused.
        FeudRulesRoot.SetActive(false);
        // The timer coroutine reads this snapshot and stops looping once it is null.
        currentFeud = FactionFeudManager.Instance.curFactionFeud;

        // Stops any countdown left over from an earlier push; only newFeudConfirm starts a new
        // one.
        StopTimer();
        if (modalMode == modalModes.quitConfirm)
        {
            titleString = LORNETIALocalization.Get("!!FC_QUIT_TITLE");
            messageString = LORNETIALocalization.Get("!!FC_QUIT_DESC");
            button = buttonQuitObject;
        }
        else  if (modalMode == modalModes.leaveConfirm)
        {
            titleString = LORNETIALocalization.Get("!!FF_LEAVING_TITLE");
            messageString = LORNETIALocalization.Get("!!FF_LEAVING_DESC");
            button = buttonLeaveObject;
        }
        else if (modalMode == modalModes.lootConfirm)
        {
            titleString = LORNETIALocalization.Get("!!FC_GET_SS_TITLE");
            // {0} in the localized description is replaced with the required resource string
            // passed by the caller.
            messageString = LORNETIALocalization.Get("!!FC_GET_SS_DESC").Replace("{0}", reqResource);
            button = buttonLootObject;
        }
        else if (modalMode == modalModes.healConfirm)
        {
            titleString = LORNETIALocalization.Get("!!FF_MODAL_HEAL");
            messageString = LORNETIALocalization.Get("!!FF_MODAL_HEAL_DESC").Replace ("{0}", packCost.ToString());
            button = buttonHealObject;
            // The price text is built from the pack cost together with the player's current health
            // pack count.
            string cost = UnityUtils.FormatPriceFraction(packCost, PlayerInfoScript.Instance.SaveData.ResourcesData.HealthPack);
            healButtonArt.UpdateButtonPriceText(cost);
        }
        else if (modalMode == modalModes.healAndBuyConfirm)
        {
            // With no packs needed, the heal is paid in hard currency alone and uses the
            // single-price button; otherwise the two-currency button shows both costs.
            if (packCost <= 0)
            { 
                titleString = LORNETIALocalization.Get("!!FF_MODAL_BUY_ONLY_HEAL");
                messageString = LORNETIALocalization.Get("!!FF_MODAL_BUY_ONLY_HEAL_DESC").Replace ("{0}", cashCost.ToString());
                button = buttonHealOnlyBuyObject;
                string cost = UnityUtils.FormatPriceFraction(cashCost, PlayerInfoScript.Instance.SaveData.ResourcesData.HardCurrency);
                healOnlyBuyCashButtonArt.UpdateButtonPriceText(cost);
            }
            else
            {
                titleString = LORNETIALocalization.Get("!!FF_MODAL_BUY_AND_HEAL");
                messageString = LORNETIALocalization.Get("!!FF_MODAL_BUY_AND_HEAL_DESC").Replace ("{0}", packCost.ToString()).Replace ("{1}", cashCost.ToString());
                button = buttonHealAndBuyObject;
                List<string> costStrings = new List<string>();
                string healCost = UnityUtils.FormatPriceFraction(packCost, PlayerInfoScript.Instance.SaveData.ResourcesData.HealthPack);
                string cashCostStr = UnityUtils.FormatPriceFraction(cashCost, PlayerInfoScript.Instance.SaveData.ResourcesData.HardCurrency);
                costStrings.Add (healCost);
                costStrings.Add (cashCostStr);
                List<Sprite> sprites = new List<Sprite>();
                sprites.Add (healthPackSprite);
                sprites.Add (hardCurrencySprite);
                // These three lists run in parallel by index: 0 is the health pack cost, 1 is the
                // hard currency cost, and the CurrencyData slots are left null.
                List<CurrencyData> data = new List<CurrencyData>();
                data.Add (null);
                data.Add (null);
                healAndBuyHealButtonArt.UpdateMultiPurchaseData (costStrings, sprites, data);
            }
        }
        else if (modalMode == modalModes.joinConfirm)
        {
            titleString = LORNETIALocalization.Get("!!FC_MODAL_BEGIN_SEARCH");
            messageString = LORNETIALocalization.Get("!!FC_MODAL_BEGIN_SEARCH_DESC").Replace ("{0}", numMembers.ToString());
            button = buttonJoinObject;
            // The join button shows the token cost, while the body text shows the member count.
            joinButtonArt.UpdateButtonPriceText(tokenCost.ToString());
        }
        else if (modalMode == modalModes.buyConfirm)
        {
            titleString = LORNETIALocalization.Get("!!FC_MODAL_NOT_ENOUGH_TOKENS");
            messageString = LORNETIALocalization.Get("!!FC_MODAL_NOT_ENOUGH_TOKENS_DESC").Replace ("{0}", numMembers.ToString());
            button = buttonBuyObject;

            // If a token upsell store entry exists, the price is CurrencyCountFrom times
            // numTokensNeeded in that entry's source currency, for example 50 × 3 = 150; otherwise
            // cashCost in hard currency is shown.
            StoreData data = GetTokenStoreData ();
            if (data != null)
            {
                string price = UnityUtils.FormatPriceFraction (data.CurrencyCountFrom * numTokensNeeded, PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount(data.CurrencyConvertFrom));
                buyButtonArt.UpdateButtonPriceText (price);
            }
            else
            {
                string cost = UnityUtils.FormatPriceFraction(cashCost, PlayerInfoScript.Instance.SaveData.ResourcesData.HardCurrency);
                buyButtonArt.UpdateButtonPriceText(cost);
            }
        }
        else if (modalMode == modalModes.autoFillFailed)
        {
            titleString = LORNETIALocalization.Get("!!FC_AUTOFILL_FAIL_TITLE");

            // A failed heal autofill offers the leave button, which runs the caller's callback;
            // any other autofill failure offers the loot button.
            if (isAutoFillHeal)
            {
                messageString = LORNETIALocalization.Get("!!FF_AUTOFILL_FAIL_HEAL_DESC");
                button = buttonLeaveObject;
            }
            else
            {
                messageString = LORNETIALocalization.Get("!!FC_AUTOFILL_FAIL_DESC");
                button = buttonLootObject;
            }
        } 
        else if (modalMode == modalModes.newFeudConfirm)
        {
            titleString = LORNETIALocalization.Get("!!FF_MODAL_NEW_FEUD");
            messageString = LORNETIALocalization.Get ("!!FF_MODAL_NEW_FEUD_DESC");
            button = buttonLeaveObject;

            // The caller's message is written first, but the coroutine's first tick runs at once
            // and overwrites it whenever the feud still has time before its start or end.
            timerMsgText.text = timerMsg;
            StartTimer ();
            body2Text.text = LORNETIALocalization.Get ("!!FF_NEW_FEUD_DESC_2");
        }
        else if (modalMode == modalModes.readyConfirm)
        {
            titleString = LORNETIALocalization.Get("!!FF_MODAL_READY");
            messageString = LORNETIALocalization.Get ("!!FF_MODAL_READY_DESC");
            button = buttonLeaveObject;
        }
        else if (modalMode == modalModes.moreMembersConfirm)
        {
            titleString = LORNETIALocalization.Get("!!FF_MODAL_BRING_MORE");
            messageString = LORNETIALocalization.Get ("!!FF_MODAL_BRING_MORE_DESC").Replace ("{0}", numMembersMax.ToString()).Replace ("{1}", numMembers.ToString());
            button = buttonLeaveObject;
        }
        else if (modalMode == modalModes.noOpponentConfirm)
        {
            // Uses the same keys as moreMembersConfirm but substitutes no counts into the
            // description.
            titleString = LORNETIALocalization.Get("!!FF_MODAL_BRING_MORE");
            messageString = LORNETIALocalization.Get ("!!FF_MODAL_BRING_MORE_DESC");
            button = buttonLeaveObject;
        }
        else if(modalMode == modalModes.matchSummary)
        {
            // Only a victory or defeat title is shown; the empty message hides the body text
            // below.
            titleString = isVictory ? LORNETIALocalization.Get("!!ENDMATCH_VICTORY") : LORNETIALocalization.Get("!!ENDMATCH_DEFEATED");
            messageString =  string.Empty;
        }
        else if(modalMode == modalModes.feudRules)
        {
            titleString = LORNETIALocalization.Get("!!FF_MODAL_RULES");
            messageString = string.Empty;
            FeudRulesRoot.SetActive (true);
            
            // Generic trophy art is the default path; the tier-0 trophy art of the matching
            // leaderboard replaces it when that art can be found.
            string odlPath = MisaFen.DataManagerCore<ODLMiscDataManager, ODLMiscData>.Instance.GetODLPath("GenericFactionFeudTrophy");
            List<FactionFeudLeaderboardData> threeLeaderBoardData = FactionFeudLeaderboardDataManager.Instance.GetDatabase ();
            if (threeLeaderBoardData.Count > 0)
            {
                // Stays 0 when no leaderboard ID matches the current feud's leaderboard or there
                // is no current feud; if several entries match, the last one wins.
                int leaderboardListIndex = 0;
                for (int j = 0; j < threeLeaderBoardData.Count; j++)
                {
                    if (FactionFeudManager.Instance.curFactionFeud != null && 
                        FactionFeudManager.Instance.curFactionFeud.leaderboard != null && 
                        FactionFeudManager.Instance.curFactionFeud.ID != null && 
                        threeLeaderBoardData[j].ID == FactionFeudManager.Instance.curFactionFeud.leaderboard.ID)
                    {
                        leaderboardListIndex = j;
                    }
                }
                
                List<FactionFeudLeaderboardTierData> tierData = threeLeaderBoardData[leaderboardListIndex].tiers;
                
                if (tierData.Count > 0)
                {
                    // The trophy of the first tier supplies the art.
                    FactionFeudTrophyData threeTrophyData = DataManagerCore<FactionFeudTrophyDataManager, FactionFeudTrophyData>.Instance.GetData(tierData[0].trophyReward, true);
                    if (threeTrophyData != null)
                    {
                        odlPath = threeTrophyData.trophyArt;       
                    }
                }
            }

            // The same texture is loaded into every non-null trophy image; nothing loads when the
            // path is empty.
            if (TrophyODL.Length > 0 && !string.IsNullOrEmpty(odlPath))
            {
                for (int i = 0; i < TrophyODL.Length; i++)
                {
                    if (TrophyODL[i] != null)
                    {
                        LORNETIAResourceManager.Instance.LoadOnDemandLooseTextureToImage(odlPath, TrophyODL[i], null, null, false, true, null, 0.25f, true); 
                    }
                }
            }
            // While the rules are shown, the fight club screen is told to stop updating its
            // buckets.
            if (UIManager.Instance.GetScreen<FightClubController>() != null)
            {
                UIManager.Instance.GetScreen<FightClubController>().preventUpdateBuckets();
            }
        }

        if (popupFrame != null)
        {
            // The frame's close button mirrors canClose, which every mode here leaves true.
            popupFrame.buttonClose.gameObject.SetActive (canClose);
        }
        // Each button is active only when it is the one the mode chose, so at most one shows and a
        // null choice hides them all.
        buttonBuyObject.SetActive (button == buttonBuyObject);
		buttonQuitObject.SetActive (button == buttonQuitObject);
		buttonLeaveObject.SetActive (button == buttonLeaveObject);
        buttonJoinObject.SetActive (button == buttonJoinObject);
        buttonHealObject.SetActive (button == buttonHealObject);
        buttonHealAndBuyObject.SetActive (button == buttonHealAndBuyObject);
        buttonHealOnlyBuyObject.SetActive (button == buttonHealOnlyBuyObject);
        buttonLootObject.SetActive (button == buttonLootObject);
        buttonFeudObject.SetActive (button == buttonFeudObject);
        SetTitle (titleString);
        // An empty message hides the body block rather than leaving it blank.
        if (string.IsNullOrEmpty (messageString))
        {
            bodyText.gameObject.SetActive (false);
        }
        else
        {
            bodyText.gameObject.SetActive (true);
            bodyText.text = messageString;
        }

        // Once the content is set, display is handed to the base push routine.
        return base.PushRoutine(info);
    }

    /// <summary>
    /// The back action follows the same close rules as the close button.
    /// </summary>
    public override void Back()
    {
        OnClickClose();
    }

    /// <summary>
    /// When closable, this clears the fight club screen's pending post-leave actions and re-enables
    /// its tweens before closing; the cached references are cleared in either case.
    /// </summary>
    public void OnClickClose()
    {
        if (canClose)
        {
            if (UIManager.Instance.GetScreen<FightClubController> () != null)
            {
                UIManager.Instance.GetScreen<FightClubController> ().ResetPostLeaveActions ();
                UIManager.Instance.GetScreen<FightClubController>().PreventTweens = false;
            }
            CloseScreen ();
            LORNETIASoundPlayer.Instance.PlayOneShot(clickSound);
        }
        currentFeud = null;
        currentSlot = null;
        currentWrestler = null;
    }

    /// <summary>
    /// When tokens are short, the outro tween plays first if there is one, so the buy prompt opens
    /// only after this popup has animated out.
    /// </summary>
    public void OnClickJoin()
    {
        if (numTokensNeeded < 1)
        {
            Join (true);
        }
        else
        {
            if (OutroTween != null)
            {
                OutroTween.PlayWithCallback(new EventDelegate.Callback(ShowBuyPrompt));
            }
            else
            {
                ShowBuyPrompt ();
            }
        }
    }

    int GetPlayerTicketCount()
    {
        // The player's held amount of the generic fight card currency, read from save data.
        return PlayerInfoScript.Instance.SaveData.ResourcesData.FightCardGenericCurrency;
    }

    CurrencyData GetTokenCurrencyData ()
    {
        // This ID must match the one GetTokenStoreData uses for the upsell lookup.
        string currencyID = "FightCardGenericTicket";
        CurrencyData data = DataManagerCore<CurrencyDataManager, CurrencyData>.Instance.GetData (currencyID);

        return data;
    }

    StoreData GetTokenStoreData ()
    {
        return DataManagerCore<MiscParams, DummyData>.Instance.GetUpsellForCurrency ("FightCardGenericTicket");
    }


    /// <summary>
    /// Closes this popup without a tween. If a token upsell exists, it queues the fight card modal
    /// in its buyConfirm mode; otherwise it shows a plain message with the missing token count and
    /// the localized currency name. Any exception during that lookup or formatting is discarded,
    /// which leaves the player with this popup closed and no message.
    /// </summary>
    public void ShowBuyPrompt ()
    {
        TweenAutomatically = false;
        CloseScreen ();

        if (numTokensNeeded > 0)
        {
            StoreData data = GetTokenStoreData ();
            if (data != null)
            {
                ScreenInfo info = new ScreenInfo ();
                info.Add (infoModalMode, FightClubModalsScript.modalModes.buyConfirm);
                info.Add (infoCurrentWrestler, currentWrestler);
                info.Add (infoJoinWrestlers, joinWrestlers);

                // The current wrestler and the join list are passed on under this class's key
                // strings.
                UIManager.Instance.QueuePush("frontEnd_fight_card_modals", info);

            }
            else
            {
                //manually show that they are not enough tokens
                try
                {
                    CurrencyData data2 = GetTokenCurrencyData();
                    if (data2 != null)
                    {
                        SimplePopupController.Instance.ShowMessage(LORNETIALocalization.Get("!!FF_NOT_ENOUGH_TOKENS"), string.Format(LORNETIALocalization.Get ("!!FF_POPUP_NOT_ENOUGH_TOKENS_BUY_WITH_HC"), numTokensNeeded, LORNETIALocalization.Get (data2.CurrencyName)));
                    }
                }
                catch
                {
                }
            }
        }
    }

    /// <summary>
    /// Does nothing when the mode supplied no join wrestlers. On success the popup closes and the
    /// confirm callback runs; on failure the flag is cleared and the popup stays open with no
    /// callback.
    /// </summary>
    private void Join (bool playOutro)
    {
        if (joinWrestlers == null)
        {
            return;
        }
        mIsJoining = true;
        // The server takes the token and answers the feud's state; the popup then closes and the
        // caller goes on.
        Multiplayer.Multiplayer.JoinFactionFeud(SessionManager.Instance.theSession, joinTokenID, joinWrestlers, delegate(bool success, Dictionary<string, object> dict)
        {
            mIsJoining = false;
            if (success)
            {
                TweenAutomatically = false;
                CloseScreen();
                if (mConfirmCallback != null)
                {
                    mConfirmCallback();
                }
            }
        }).Execute();
    }

    public void GoToSearch()
    {
    }

    /// <summary>
    /// The outro tween plays first when there is one, and the automatic close tween is turned off
    /// so the animation is not repeated.
    /// </summary>
    public void OnClickBuy()
    {
        if (OutroTween != null)
        {
            TweenAutomatically = false;
            OutroTween.PlayWithCallback(new EventDelegate.Callback(delegate ()
                {
                    BuyTokens (false);
                    }));
        }
        else
        {
            BuyTokens (false);
        }
    }

    public void OnClickQuit()
    {
		OnClickLeave();
    }

	public void OnClickLeave()
	{
		DoLeave ();
	}

	/// <summary>
	/// Closes first and then runs the caller's callback, which decides what leaving means; the quit
	/// and leave buttons and a failed conversion all end here.
	/// </summary>
	public void DoLeave ()
	{
        TweenAutomatically = false;
		CloseScreen();
        if (mConfirmCallback != null)
        {
            mConfirmCallback();
        }
	}

    /// <summary>
    /// A pure heal goes down the same route as buy-and-heal; HealingManager decides how packs and
    /// hard currency are combined.
    /// </summary>
    public void OnClickHeal()
    {
        OnClickBuyAndHeal();
    }

    public void OnClickBuyAndHeal()
    {
        // With no active feud state there is nothing to heal, so the popup just closes.
        if (FactionFeudManager.Instance.curState == FactionFeudManager.State.None)
        {
            CloseScreen();
            return;
        }
        // Every damaged wrestler on the feud roster is healed, not only currentWrestler.
        List<WrestlerItem> wrestlersToHeal = FactionFeudManager.Instance.curPlayerRoster.GetDamagedWrestlers();

        MisaFen.Singleton<HealingManager>.Instance.HealWrestlerListWithHealthPacksAndHardCurrency(wrestlersToHeal, delegate(bool success, Dictionary<string, object> dict)
            {
                // On failure an error is logged and the popup stays open.
                if (!success)
                {
                    LORNETIADebug.LogCriticalError("Heal Wrestler Fail");
                    return;
                }
                HealComplete(success);
            });
        return;
    }

    /// <summary>
    /// A successful heal sets the feud controller's routing to "join"; the popup closes whether or
    /// not the heal succeeded.
    /// </summary>
    public void HealComplete(bool success)
    {
        FactionFeudController ffController = UIManager.Instance.TryGetScreen<FactionFeudController>();
        if (ffController != null)
        {
            if (success)
            {
                ffController.routing = "join";
            }
        }

        CloseScreen ();
    }

    public void BuyTokens (bool playOutro)
    {
        // tokenDelta starts at 0, so the else branch runs and joins directly; the purchase path
        // below runs only when the delta is positive.
        int tokenDelta = 0; 
        if (tokenDelta > 0)
        {
            StoreData data = GetTokenStoreData ();
            if (data == null)
            {
                OnClickClose ();
                return;
            }

            int playerTokens = MisaFen.Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrencyAmount(data.CurrencyConvertFrom);
            // The shortfall passed to the cash offer is price minus held currency: at 100 per
            // token, 2 tokens cost 200, so a player holding 150 is offered 50.
            int price = data.CurrencyCountFrom * tokenDelta;
            if (playerTokens < price)
            {
                TweenAutomatically = false;
                PreventTweens = true;

                // When the offer's purchase completes, BuyTokens is retried. When the offer is
                // dismissed, tweens are restored only if no join is pending.
                StorePackOfferPopup.ShowCashPackOffer(price - playerTokens, LORNETIALocalization.Get("!!CURRENCY_CASH_ACCESS_LOOT"), 
                    delegate ()
                    {
                        TweenAutomatically = false;
                        PreventTweens = true;
                        BuyTokens (playOutro);
                    },
                    new WPAnalyticsManager.ProposalContext(WPAnalyticsManager.ProposalLocationType.battle, "continue"),
                    delegate ()
                    {
                        if (!mIsJoining)
                        {
                            TweenAutomatically = true;
                            PreventTweens = false;
                        }
                        
                    });

                LORNETIASoundPlayer.Instance.PlayErrorSound();
            }
            else
            {
                // The flag is set before the outro so that a dismiss callback firing during the
                // animation leaves tweens off.
                mIsJoining = true;
                if (playOutro && OutroTween)
                {
                    OutroTween.PlayWithCallback(new EventDelegate.Callback(delegate ()
                    {
                        TweenAutomatically = false;
                        BuyTicketsAndJoin(tokenDelta);
                    }));
                }
                else
                {
                    this.BuyTicketsAndJoin(tokenDelta);
                }
            }
        }
        else
        {
            Join (true);
        }
    }

    /// <summary>
    /// currentSlot must be set by the push. A slot's selection override takes priority over
    /// SetWrestler, and both references are cleared afterwards.
    /// </summary>
    public void OnWrestlerHealed()
    {
        if (currentSlot.wrestlerSelectOverride != null)
        {
            currentSlot.wrestlerSelectOverride (currentSlot, currentWrestler);
        }
        else
        {
            currentSlot.SetWrestler (currentWrestler);
        }
        currentSlot = null;
        currentWrestler = null;
    }
        
    public void OnClickLoot()
    {
        if (OutroTween != null)
        {
            OutroTween.PlayWithCallback(new EventDelegate.Callback(DoLoot));
        }
        else
        {
            DoLoot ();
        }
    }

    /// <summary>
    /// Sets the fight club controller to open the Gacha menu after leaving and subscribes the
    /// bottom menu's handler to its static post-leave event. It then closes this popup and triggers
    /// the controller's leave with navAway set.
    /// </summary>
    public void DoLoot()
    {
        FightClubController controller = UIManager.Instance.TryGetScreen<FightClubController>();
        if (controller != null)
        {
            controller.postLeaveActionType = MenuType.Gacha;
            controller.postLeaveActionScreenInfo = null;
            FightClubController.onPostLeaveActionWithType += MisaFen.Singleton<BottomMenuController>.Instance.DoChangeMenuRout;
        }
        TweenAutomatically = false;
        CloseScreen();

        if (controller != null)
        {
            controller.navAway = true;
            controller.OnClickLeave(false);
        }
    }


    /// <summary>
    /// Converts currency for numBuyTickets through the upsell store entry, which BuyTokens has
    /// already checked is non-null. Success goes on to Join(false); failure clears the joining flag
    /// and takes the leave path, running the confirm callback.
    /// </summary>
    void BuyTicketsAndJoin (int numBuyTickets)
    {
        mIsJoining = true;
        StoreData data = GetTokenStoreData();
        MisaFen.Singleton<CurrencyManager>.Instance.ConvertCurrency(data.ID, new MisaFen.MessageCallback(delegate(bool succes, Dictionary<string, object> mcdict)
            {
                if (succes)
                {
                    Join(false);
                }
                else
                {
                    mIsJoining = false;
                    OnClickLeave();
                }
            }), numBuyTickets);
    }


	// TIMER
	void StartTimer()
	{
		StopTimer();
        timerCo = StartCoroutine (UpdateTimerCo ());
	}

	void StopTimer()
	{
		if (timerCo != null) 
		{
			StopCoroutine(timerCo);
			timerCo = null;
		}
	}

    /// <summary>
    /// Ticks once per second for as long as currentFeud is set. Before the start it counts down to
    /// startTime, between start and end it counts down to endTime, and the result is shown as a
    /// timer string.
    /// </summary>
    IEnumerator UpdateTimerCo()
    {
        while (currentFeud != null)
        {
            DateTime currentTime = MisaFen.TFUtils.ServerTimeUtc;
            double secondsTillPrior = (currentFeud.priorTime - currentTime).TotalSeconds;
            double secondsTillStart = (currentFeud.startTime - currentTime).TotalSeconds;
            double secondsTillEnd = (currentFeud.endTime - currentTime).TotalSeconds;
            // This branch and the next one produce the same text and value, so the prior time does
            // not change what is shown.
            if (secondsTillPrior > 0 && secondsTillStart > 0)
            {
                timerMsgText.text = LORNETIALocalization.Get("!!STARTS_IN");
                timerSeconds = secondsTillStart;
            }
            else if (secondsTillStart > 0)
            {
                timerMsgText.text = LORNETIALocalization.Get("!!STARTS_IN");
                timerSeconds = secondsTillStart;
            }
            else if (secondsTillEnd > 0)
            {
                timerMsgText.text = LORNETIALocalization.Get("!!ENDS");
                timerSeconds = secondsTillEnd;
            }

            // The cast truncates, so 59.9 seconds shows as 59, and a count of zero or below shows
            // as 0.
            if (timerSeconds > 0)
            {
                timerText.text = PlayerInfoScript.BuildTimerString2((int)timerSeconds);
            }
            else
            {
                timerText.text = PlayerInfoScript.BuildTimerString2(0);
            
            }
            yield return new WaitForSeconds(1);
        }
    }
}
