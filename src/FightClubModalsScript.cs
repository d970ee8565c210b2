/*
 * Runs one confirmation popup for fight-card actions: quitting, leaving, looting, healing, buying
 * tickets and joining. PushRoutine reads a ScreenInfo, picks a mode and fills the title, body and
 * price text from localization keys. It then leaves at most one of the listed action buttons
 * active. The card, the wrestlers, the join list, the callback and the flags it stores are shared
 * by the click handlers, so PushRoutine must run before any of them. Most handlers play OutroTween
 * when one exists, close the popup, and then call HealingManager, CurrencyManager, the join server
 * op or FightClubController.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using MisaFen;
using TMPro;
using UnityEngine.UI;

public class FightClubModalsScript : PopupContentScreen
{
    public const string prefabName = "frontEnd_fight_card_modals";

    //parameters
    public const string infoModalMode = "modalMode";
    /// <summary>
    /// Text put into the {0} slot of the loot-mode body.
    /// </summary>
    public const string infoReqString = "reqString";

    /// <summary>
    /// ScreenInfo keys that callers fill and PushRoutine reads back with TryGet.
    /// </summary>
    public const string infoCurrentCharBlade = "currentCharBlade";
    public const string infoCurrentSlot = "currentSlot";
    public const string infoCurrentWrestler = "currentWrestler";
    public const string infoCurrentWrestlers = "currentWrestlers";
    public const string infoPackCost = "packCost";
    public const string infoCashCost = "cashCost";
    public const string infoFightCard = "fightCard";
    public const string infoJoinWrestlers = "joinWrestlers";
    public const string infoConfirmCallback = "confirmCall";
    public const string infoIsAutofill = "isAutofill";
    public const string infoIsAutofillHeal = "isAutofillHeal";
    public const string infoGoHome = "goHome";
    public const string infoDoJoin = "doJoin";

    /// <summary>
    /// Picks the title, body and single visible button in PushRoutine; buyConfirm also drives the
    /// analytics events in CloseScreen.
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
    }

    /// <summary>
    /// Kept after the push so CloseScreen can tell whether to record the buy-mode decline event.
    /// </summary>
    private modalModes modalMode;

    public LORNETIATextMeshProUGUI titleText;
    public LORNETIATextMeshProUGUI bodyText;

    public UIButtonArtSpawner buyButtonArt;
    public UIButtonArtSpawner joinButtonArt;
    public UIButtonArtSpawner healButtonArt;

    public LORNETIATextMeshProUGUI buyCostText;
    public LORNETIATextMeshProUGUI joinCostText;
    public LORNETIATextMeshProUGUI freeJoinCostText;
    public LORNETIATextMeshProUGUI healCostText;

    public UIButtonArtSpawner healAndBuyButtonArt;
    public LORNETIATextMeshProUGUI healAndBuyHealCostText;
    public LORNETIATextMeshProUGUI healAndBuyCashCostText;

    public LORNETIATextMeshProUGUI adsButtonText;

    public GameObject buttoCloseObject;
    public GameObject buttonBuyObject;
    public GameObject buttonQuitObject;
    public GameObject buttonLeaveObject;
    public GameObject buttonJoinObject;
    public UIButtonArtSpawner freeJoinArtSpawner;
    public GameObject buttonFreeJoinObject;
    public GameObject buttonHealObject;
    public GameObject buttonHealAndBuyObject;
    public GameObject buttonLootObject;
    public GameObject buttonAdsObject;

    public GameObject buttonFindObject;

    /// <summary>
    /// Optional; in join mode, when it is set, it is loaded with the ticket currency's texture.
    /// </summary>
    public UnityEngine.UI.Image currencyImgTicket;

    /// <summary>
    /// Icons for the two-entry cost list on the heal-and-buy button: health packs first, hard
    /// currency second.
    /// </summary>
    public Sprite healthPackSprite;
    public Sprite hardCurrencySprite;

    /// <summary>
    /// Set to true on every push; it controls the popup frame's close button and whether
    /// OnClickClose actually closes.
    /// </summary>
    private bool canClose;

    private FightCardCharacterTileScript currentCharBlade;
    private FightClubWrestlerSlot_1_2_Script currentSlot;
    private WrestlerItem currentWrestler;
    private List<WrestlerItem> currentWrestlers;
    private FightCard currentFightCard;
    private List<string> joinWrestlers;
    /// <summary>
    /// True while a join or a ticket purchase is in flight; the cash-offer dismissal callback
    /// checks it so it does not turn tweens back on in the middle of a join.
    /// </summary>
    private bool mIsJoining;
    private bool mightGoHome;
    /// <summary>
    /// When true, OnWrestlerHealed asks FightClubController to join once healing succeeds.
    /// </summary>
    private bool doJoin;
    /// <summary>
    /// Invoked by DoLeave, so the quit and leave buttons both end in this caller-supplied action.
    /// </summary>
    private Action mConfirmCallback;
    /// <summary>
    /// Single context shared by the open, accept and decline gold-proposal events and by the cash
    /// pack offer in BuyTickets.
    /// </summary>
    WPAnalyticsManager.ProposalContext analyticsProposalContext =
        new WPAnalyticsManager.ProposalContext(WPAnalyticsManager.ProposalLocationType.battle, "continue");

    /// <summary>
    /// With no fight card this returns int.MaxValue, so no ticket count can reach it;
    /// numTicketsNeeded then comes out as int.MaxValue instead of 0.
    /// </summary>
    public int currentTicketCost
    {
        get
        {
            if (currentFightCard == null)
            {
                return int.MaxValue;
            }
            return currentFightCard.Data.TicketCost;
        }
    }

    /// <summary>
    /// Shortfall clamped at zero: a cost of 5 with 2 owned gives 3, and a cost of 5 with 8 owned
    /// gives 0.
    /// </summary>
    public int numTicketsNeeded
    {
        get
        {
            return Mathf.Max(0, currentTicketCost - GetPlayerTicketCount());
        }
    }

    public override void Setup()
    {
        base.Setup();
    }

    public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
    {
        // Handlers set TweenAutomatically to false before closing after their own outro, so each
        // push turns it back on.
        TweenAutomatically = true;
        canClose = true;

        string titleString = string.Empty;
        string bodyString = string.Empty;
        GameObject modalButton = null;

        // Every field below is overwritten on each push, so values from an earlier use of the
        // popup are replaced by whatever this ScreenInfo holds.
        modalMode = info.TryGet<modalModes>(infoModalMode);
        string reqString = info.TryGet<string>(infoReqString);
        currentSlot = info.TryGet<FightClubWrestlerSlot_1_2_Script>(infoCurrentSlot);
        currentCharBlade = info.TryGet<FightCardCharacterTileScript>(infoCurrentCharBlade);
        currentWrestler = info.TryGet<WrestlerItem>(infoCurrentWrestler);
        currentWrestlers = info.TryGet<List<WrestlerItem>>(infoCurrentWrestlers);
        int packCost = info.TryGet<int>(infoPackCost);
        int cashCost = info.TryGet<int>(infoCashCost);
        currentFightCard = info.TryGet<FightCard>(infoFightCard);
        joinWrestlers = info.TryGet<List<string>>(infoJoinWrestlers);
        mConfirmCallback = info.TryGet<Action>(infoConfirmCallback);
        bool isAutofillHeal = info.TryGet<bool>(infoIsAutofillHeal);
        mightGoHome = info.TryGet<bool>(infoGoHome);
        doJoin = info.TryGet<bool>(infoDoJoin);

        if (modalMode == modalModes.quitConfirm)
        {
            titleString = LORNETIALocalization.Get("!!FC_QUIT_TITLE");
            bodyString = LORNETIALocalization.Get("!!FC_QUIT_DESC");

            modalButton = buttonQuitObject;
        }
        else if (modalMode == modalModes.leaveConfirm)
        {
            titleString = LORNETIALocalization.Get("!!FC_LEAVING_TITLE");
            bodyString = LORNETIALocalization.Get("!!FC_LEAVING_DESC");

            modalButton = buttonLeaveObject;
        }
        else if (modalMode == modalModes.lootConfirm)
        {
            titleString = LORNETIALocalization.Get("!!FC_GET_SS_TITLE");
            bodyString = LORNETIALocalization.Get("!!FC_GET_SS_DESC").Replace("{0}", reqString);

            modalButton = buttonLootObject;
        }
        else if (modalMode == modalModes.healConfirm)
        {
            titleString = LORNETIALocalization.Get("!!FC_HEAL_TITLE");            

            // The single-wrestler text is used only when a wrestler is given and no list is.
            // Whenever a list is present the group text wins, which matches the branch order in
            // OnClickHeal.
            if(currentWrestler != null && currentWrestlers == null)
            {
                bodyString = LORNETIALocalization.Get("!!FC_HEAL_DESC_HEALTH_PACKS").
                    Replace("{0}", currentWrestler.Form.Name).
                    Replace("{1}", packCost.ToString());
            }
            else
            {
                bodyString = LORNETIALocalization.Get("!!FF_MODAL_HEAL_DESC").Replace("{0}", packCost.ToString());
            }

            modalButton = buttonHealObject;
            // Shows the pack count on the button, for example "x3" for a packCost of 3.
            healButtonArt.UpdateButtonPriceText("x" + packCost.ToString());
        }
        else if (modalMode == modalModes.healAndBuyConfirm)
        {
            titleString = LORNETIALocalization.Get("!!FC_HEAL_TITLE");

            if (currentWrestler != null && currentWrestlers == null)
            {
                bodyString = LORNETIALocalization.Get("!!FC_HEAL_DESC_HC").
                    Replace("{0}", currentWrestler.Form.Name).
                    Replace("{1}", packCost.ToString()).
                    Replace("{2}", cashCost.ToString());
            }
            else
            {
                bodyString = LORNETIALocalization.Get("!!FF_MODAL_BUY_AND_HEAL_DESC").Replace("{0}", packCost.ToString()).Replace("{1}", cashCost.ToString());
            }

            modalButton = buttonHealAndBuyObject;

            // The three lists are parallel: index 0 holds the health pack entry and index 1 the
            // hard currency entry.
            List<string> costText = new List<string>();
            List<Sprite> costSpriteList = new List<Sprite>();
            List<CurrencyData> currencyDataList = new List<CurrencyData>();

            string fractionHealthPacks = UnityUtils.FormatPriceFraction(packCost, PlayerInfoScript.Instance.SaveData.ResourcesData.HealthPack);
            string fractionHardCurrency = UnityUtils.FormatPriceFraction(cashCost, PlayerInfoScript.Instance.SaveData.ResourcesData.HardCurrency);

            costText.Add(packCost.ToString());
            costText.Add(cashCost.ToString());
            costSpriteList.Add(healthPackSprite);
            costSpriteList.Add(hardCurrencySprite);
            currencyDataList.Add(null);
            currencyDataList.Add(null);

            healAndBuyButtonArt.UpdateMultiPurchaseData(costText, costSpriteList, currencyDataList);
        }
        else if (modalMode == modalModes.joinConfirm)
        {
            titleString = LORNETIALocalization.Get("!!FC_JOIN_FC");
            bodyString = LORNETIALocalization.Get("!!FC_JOIN_CONFIRM");

            // Free plays take priority over tickets. The free-join button gets no icon and a price
            // of "x1 " followed by the upper-cased free plays label.
            if (currentFightCard.FreePlaysAvailable)
            {
                modalButton = buttonFreeJoinObject;

                freeJoinArtSpawner.UpdateButtonPriceIcon(null);
                freeJoinArtSpawner.UpdateButtonPriceText("x1 " + LORNETIALocalization.Get("!!FC_FREEPLAYS").ToUpper());
            }
            else
            {
                modalButton = buttonJoinObject;

                joinButtonArt.UpdateButtonPriceIconByCurrencyData(currentFightCard.Data.TicketCurrency);

                // The price reads as the ticket cost over the player's amount of the ticket
                // currency.
                string fraction = UnityUtils.FormatPriceFraction(currentTicketCost,
                    PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount(currentFightCard.Data.TicketCurrency.ID));

                joinButtonArt.UpdateButtonPriceText(fraction);

                if (currencyImgTicket != null)
                {
                    currentFightCard.Data.TicketCurrency.LoadTextureToImage(currencyImgTicket);
                }
            }

        }
        else if (modalMode == modalModes.buyConfirm)
        {
            StoreData currencyConvertData = GetTicketStoreData();

            // Example with store data: 7 tickets missing and CurrencyCountTo of 5 gives packAmt =
            // ceil(7 / 5) = 2 and buyAmt = 10. Whole packs are bought, so the player can receive
            // more tickets than the shortfall.
            int packAmt = currencyConvertData != null ? Mathf.CeilToInt(((float)numTicketsNeeded) / currencyConvertData.CurrencyCountTo) : numTicketsNeeded;
            int buyAmt = currencyConvertData != null ? currencyConvertData.CurrencyCountTo * packAmt : packAmt;
            // Without store data each missing ticket counts as one pack, and the null check below
            // chooses the price source.
            string currencyName = LORNETIALocalization.Get(currentFightCard.Data.TicketCurrency.CurrencyName).ToUpper();

            // The title swaps the "<currency>" token for the upper-cased currency name. The body
            // uses string.Format with {0} as that name and {1} as buyAmt.
            titleString = LORNETIALocalization.Get("!!FC_NOT_ENOUGH_TICKETS").Replace("<currency>", currencyName);
            bodyString = string.Format(LORNETIALocalization.Get("!!FC_BUY_TICKETS_PROMPT"), currencyName, buyAmt.ToString());

            modalButton = buttonBuyObject;

            string fraction = string.Empty;

            if (currencyConvertData != null)
            {
                int playerItemAmt = PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount(currencyConvertData.CurrencyConvertFrom);
                // Continuing the example, a CurrencyCountFrom of 20 with 2 packs shows a price of
                // 40 against what the player holds of the convert-from currency.
                fraction = UnityUtils.FormatPriceFraction(currencyConvertData.CurrencyCountFrom * packAmt, playerItemAmt);
            }
            else
            {
                fraction = UnityUtils.FormatPriceFraction(cashCost * packAmt, PlayerInfoScript.Instance.SaveData.ResourcesData.HardCurrency);
            }

            buyButtonArt.UpdateButtonPriceText(fraction);

            if (currencyConvertData != null)
            {
                // The open event is sent only when store data exists; OnClickBuy sends the
                // matching accept event and CloseScreen the decline event.
                WPAnalyticsManager.Instance.TrackProposal_Gold(currencyConvertData, analyticsProposalContext,
                    WPAnalyticsManager.ProposalActionType.open, -1, null);
            }
        }
        else if (modalMode == modalModes.autoFillFailed)
        {
            titleString = LORNETIALocalization.Get("!!FC_AUTOFILL_FAIL_TITLE");

            // A failed heal autofill offers the leave button; any other autofill failure offers
            // the loot button.
            if (isAutofillHeal)
            {
                bodyString = LORNETIALocalization.Get("!!FC_AUTOFILL_FAIL_HEAL_DESC");

                modalButton = buttonLeaveObject;
            }
            else
            {
                bodyString = LORNETIALocalization.Get("!!FC_AUTOFILL_FAIL_DESC");

                modalButton = buttonLootObject;
            }
            
        }

        // popupFrame may be absent, so its close button is only toggled when the frame exists.
        if (popupFrame != null)
        {
            popupFrame.buttonClose.gameObject.SetActive(canClose);
        }

        // Each button is active only if it is the one the chosen mode picked; when modalButton
        // stays null, all eight are hidden.
        buttonBuyObject.SetActive(modalButton == buttonBuyObject);
        buttonQuitObject.SetActive(modalButton == buttonQuitObject);
        buttonLeaveObject.SetActive(modalButton == buttonLeaveObject);
        buttonJoinObject.SetActive(modalButton == buttonJoinObject);
        buttonFreeJoinObject.SetActive(modalButton == buttonFreeJoinObject);
        buttonHealObject.SetActive(modalButton == buttonHealObject);
        buttonHealAndBuyObject.SetActive(modalButton == buttonHealAndBuyObject);
        buttonLootObject.SetActive(modalButton == buttonLootObject);

        // When engagement currencies are enabled, the find button mirrors the buy button's state;
        // otherwise it is left as it is.
        if (UIManager.Instance.FindEngagementCurrencies && buttonBuyObject != null)
        {
            buttonFindObject.SetActive(buttonBuyObject.activeSelf);
        }


        SetTitle(titleString);
        bodyText.text = bodyString;

        // All content is filled in before control passes to the base push routine.
        yield return base.PushRoutine(info);
    }

    /// <summary>
    /// Sends the back action down the close-button path so it follows canClose and clears the same
    /// state.
    /// </summary>
    public override void Back()
    {
        OnClickClose();
    }

    /// <summary>
    /// Before closing, this clears FightClubController's pending post-leave actions and lets it
    /// tween again. The stored card and wrestlers are cleared even when canClose is false.
    /// </summary>
    public void OnClickClose()
    {
        if (canClose)
        {
            if (UIManager.Instance.GetScreen<FightClubController>() != null)
            {
                UIManager.Instance.GetScreen<FightClubController>().ResetPostLeaveActions();
                UIManager.Instance.GetScreen<FightClubController>().PreventTweens = false;
            }
            CloseScreen();
        }

        currentFightCard = null;
        currentSlot = null;
        currentWrestler = null;
        currentWrestlers = null;
        mightGoHome = false;
        doJoin = false;
    }

    /// <summary>
    /// Every close path goes through here, including joins, heals and loot. In buy mode a decline
    /// proposal event is recorded whenever ticket store data exists.
    /// </summary>
    public override void CloseScreen()
    {
        if (modalMode == modalModes.buyConfirm)
        {
            StoreData currencyConvertData = GetTicketStoreData();

            if (currencyConvertData != null)
            {
                WPAnalyticsManager.Instance.TrackProposal_Gold(currencyConvertData, analyticsProposalContext,
                    WPAnalyticsManager.ProposalActionType.decline, -1, null);
            }
        }

        base.CloseScreen();
    }

    /// <summary>
    /// Joins at once when free plays are available or the player holds enough tickets. For example,
    /// a cost of 3 with only 2 owned goes to the buy prompt after the outro.
    /// </summary>
    public void OnClickJoin()
    {
        int ticketAmount = GetPlayerTicketCount();

        if(currentFightCard.FreePlaysAvailable)
        {
            Join(true);
        }
        else if (ticketAmount >= currentTicketCost)
        {
            Join(true);
        }
        else
        {
            if (OutroTween != null)
            {
                OutroTween.PlayWithCallback(ShowBuyPrompt);
            }
            else
            {
                ShowBuyPrompt();
            }
        }
    }

    /// <summary>
    /// Reads the balance under the card's TicketID and returns 0 when no card is set.
    /// </summary>
    private int GetPlayerTicketCount()
    {
        if (currentFightCard == null)
        {
            return 0;
        }

        return PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount(currentFightCard.Data.TicketID);
    }

    CurrencyData GetTicketCurrencyData()
    {
        if (currentFightCard == null)
        {
            return null;
        }

        return currentFightCard.Data.TicketCurrency;
    }

    /// <summary>
    /// Looks up the upsell store entry for the card's ticket ID. It is null when no card is set,
    /// and the callers treat null as "no conversion available".
    /// </summary>
    StoreData GetTicketStoreData()
    {
        if (currentFightCard == null)
        {
            return null;
        }

        return DataManagerCore<MiscParams, DummyData>.Instance.GetUpsellForCurrency(currentFightCard.Data.TicketID);
    }

    /// <summary>
    /// The outro has already played, so the popup closes without tweening. It then starts an upsell
    /// job with the card's full TicketCost and joins only if the job reports success.
    /// </summary>
    public void ShowBuyPrompt()
    {
        TweenAutomatically = false;
        CloseScreen();

        if (numTicketsNeeded > 0 && currentFightCard != null)
        {
            UpsellUtils.UpsellJob upsellJob = new UpsellUtils.UpsellJob(currentFightCard.Data.TicketCurrency.ID,
                currentFightCard.Data.TicketCost, false);
            upsellJob.Start((success) =>
            {
                if (success)
                {
                    Join(true);
                }
            });
        }
    }
     
    /// <summary>
    /// Needs both a fight card and a join list. A missing list returns without closing, while a
    /// missing card closes the popup. playOutro is true from every caller except BuyTicketsAndJoin.
    /// </summary>
    void Join(bool playOutro)
    {
        if (currentFightCard != null)
        {
            if (joinWrestlers == null) { return; }

            mIsJoining = true;

            // Don't let the player switch to another card until the join is confirmed.
            FightCardManager.Instance.FlagFightCardForJoinPending(currentFightCard);

            string[] charactersArr = joinWrestlers.ToArray();
            TFServerOp joinOp = Multiplayer.Multiplayer.JoinFightCard(SessionManager.Instance.theSession, currentFightCard.Data.ID, charactersArr, null);
            // The response handler is registered with BlockTillMessage before joinOp.Execute runs.
            // It clears mIsJoining first and returns true on both the error and success paths.
            ICMultiplayer.Instance.BlockTillMessage(3155, (int messType) =>
            {
                mIsJoining = false;

                ICMessageResponse response = ICMultiplayer.Instance.GetMessageResponse(messType);
                // A missing response or a negative errorCode counts as failure. The error popup
                // shows the code when there is one, and OnClickClose then resets the controller
                // and this popup's state.
                if (response == null || response.errorCode < 0)
                {
                    //pop up some error message or something
                    string serverMessage = string.Empty;

                    if(response != null)
                    {
                        serverMessage = string.Format(LORNETIALocalization.Get("!!SERVER_RESPONSE"), response.errorCode);
                    }
                    else
                    {
                        serverMessage = LORNETIALocalization.Get("!!SERVER_RESPONSE_COMMON");
                    }

                    SimplePopupController.Instance.ShowServerErrorMessage(
                        LORNETIALocalization.Get("!!ERROR_MATCH_START"),
                        serverMessage,
                        response != null ? response.errorCode.ToString() : string.Empty);

                    OnClickClose();

                    return true;
                }

                // Counts the card's non-null wrestlers before the local card is updated with the
                // joined characters.
                int rosterSize = currentFightCard.Wrestlers.FindAll(wrestler => wrestler != null).Count;

                // These defaults are what analytics receives when no FightClubController screen is
                // present.
                int rewardTier = 0;
                int lastKnownTalent = 0;
                bool isAutofill = false;

                FightClubController fightClubController = UIManager.Instance.TryGetScreen<FightClubController>();
                if (fightClubController)
                {
                    rewardTier = fightClubController.CurrentRewardTier;
                    lastKnownTalent = fightClubController.lastKnownTalent;
                    isAutofill = fightClubController.IsAutofill();
                }

                // The local card is changed only after the server reports success. The joined list
                // is then saved under the card's difficulty and league.
                currentFightCard.Join(charactersArr);
                currentFightCard.JoinTotalTalent(lastKnownTalent);

                PlayerInfoScript.Instance.SaveData.PVEProgressionData.SetFightCardWrestlerList(currentFightCard.difficulty, currentFightCard.League, joinWrestlers);

                WPAnalyticsManager.Instance.TrackFightCard(WPAnalyticsManager.FightCardProgress.start, 
                    currentFightCard.TransactionID, currentFightCard.Data.ID, rewardTier, rosterSize, lastKnownTalent, isAutofill, currentTicketCost);

                // After a join this always closes without tweening and moves on to the map, either
                // in the outro's callback or right away.
                if (playOutro && OutroTween)
                {
                    OutroTween.PlayWithCallback(() =>
                    {
                        TweenAutomatically = false;
                        CloseScreen();                        
                        GoToFightCardMap();
                    });
                }
                else
                {
                    CloseScreen();
                    GoToFightCardMap();
                }

                return true;
            }, joinOp);
            joinOp.Execute();
        }
        else
        {
            OnClickClose();
        }
    }

    /// <summary>
    /// Prefers the fight club controller's join callback. Without that controller it goes straight
    /// to the cylinder map for the card's league and difficulty, and with neither it does nothing.
    /// </summary>
    public void GoToFightCardMap()
    {
        FightClubController fightClubController = UIManager.Instance.TryGetScreen<FightClubController>();
        if (fightClubController)
        {
            fightClubController.OnJoinCallback();
        }
        else if (currentFightCard != null)
        {
            ModeSelectPVEController.ProceedToCylinderMap(currentFightCard.League, MenuType.PVECylinderMap, currentFightCard.difficulty, false);
        }
    }

    /// <summary>
    /// The accept event is recorded before the outro. BuyTickets then gets false because the outro
    /// has already played.
    /// </summary>
    public void OnClickBuy()
    {
        StoreData currencyConvertData = GetTicketStoreData();

        if (currencyConvertData != null)
        {
            WPAnalyticsManager.Instance.TrackProposal_Gold(currencyConvertData, analyticsProposalContext,
                WPAnalyticsManager.ProposalActionType.accept, -1, null);
        }

        if (OutroTween != null)
        {
            TweenAutomatically = false;
            OutroTween.PlayWithCallback(() => { BuyTickets(false); });
        }
        else
        {
            BuyTickets(false);
        }
    }

    public void OnClickQuit()
    {
        OnClickLeave();
    }

    /// <summary>
    /// Quit and leave share this path; with no confirm callback, DoLeave only closes.
    /// </summary>
    public void OnClickLeave()
    {
        if (OutroTween != null)
        {
            OutroTween.PlayWithCallback(DoLeave);
        }
        else
        {
            DoLeave();
        }
    }

    public void DoLeave()
    {
        TweenAutomatically = false;
        CloseScreen();

        if (mConfirmCallback != null)
        {
            mConfirmCallback();
        }
    }

    /// <summary>
    /// Closes at once without an outro. The list case heals only non-null wrestlers below full HP.
    /// On failure the error is only logged, because the popup is already closed.
    /// </summary>
    public void OnClickHeal()
    {
        CloseScreen();

        if (currentWrestlers != null)
        {
            List<WrestlerItem> wrestlersInNeedOfHealing = currentWrestlers.FindAll(w => w != null && w.CalculateCurrentHP() < w.HP);

            HealingManager.Instance.HealWrestlerListWithHealthPacks(wrestlersInNeedOfHealing, (success, dict) =>
            {
                if (! success)
                {
                    LORNETIADebug.LogCriticalError("Heal Wrestler Fail");
                    return;
                }

                OnWrestlerHealed();
            });
        }
        else
        {
            HealingManager.Instance.HealWrestlerWithHealthPacks(currentWrestler, (success, dict) =>
            {
                if (!success)
                {
                    LORNETIADebug.LogCriticalError("Heal Wrestler Fail");
                    return;
                }

                OnWrestlerHealed();
            });
        }
    }

    public void OnClickBuyAndHeal()
    {
        if (OutroTween != null)
        {
            OutroTween.PlayWithCallback(BuyAndHeal);
        }
        else
        {
            BuyAndHeal();
        }
    }

    /// <summary>
    /// Same wrestler selection as OnClickHeal, but it goes through the HealingManager methods that
    /// take hard currency along with health packs.
    /// </summary>
    private void BuyAndHeal()
    {
        TweenAutomatically = false;
        CloseScreen();

        if (currentWrestlers != null)
        {
            List<WrestlerItem> wrestlersInNeedOfHealing = currentWrestlers.FindAll(w => w != null && w.CalculateCurrentHP() < w.HP);

            HealingManager.Instance.HealWrestlerListWithHealthPacksAndHardCurrency(wrestlersInNeedOfHealing, (success, dict) =>
            {
                if (!success)
                {
                    LORNETIADebug.LogCriticalError("Heal Wrestler Fail");
                    return;
                }

                OnWrestlerHealed();
            });
        }
        else
        {
            HealingManager.Instance.HealWrestlerWithHealthPacksAndHardCurrency(currentWrestler, (success, dict) =>
            {
                if (!success)
                {
                    LORNETIADebug.LogCriticalError("Heal Wrestler Fail");
                    return;
                }

                OnWrestlerHealed();
            });
        }
    }

    /// <summary>
    /// Example: a cost of 5 with 2 owned leaves 3 needed; with CurrencyCountTo of 5 that is 1 pack,
    /// and cashNeeded = CurrencyCountFrom × 1. No shortfall joins directly. A shortfall without
    /// store data closes the popup.
    /// </summary>
    public void BuyTickets(bool playOutro)
    {
        if (currentFightCard == null)
        {
            return;
        }

        int playerHasTickets = GetPlayerTicketCount();
        int ticketNeeded = currentFightCard.Data.TicketCost - playerHasTickets;

        if (ticketNeeded > 0)
        {
            StoreData currencyConvertData = GetTicketStoreData();
            if (currencyConvertData == null)
            {
                OnClickClose();
                return;
            }

            int packAmt = Mathf.CeilToInt(((float)ticketNeeded) / currencyConvertData.CurrencyCountTo);

            int ticketHas = PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount(currencyConvertData.CurrencyConvertFrom);
            int cashNeeded = currencyConvertData.CurrencyCountFrom * packAmt;

            // When the convert-from currency is short, this offers a cash pack for the difference.
            // Its purchase callback calls BuyTickets again with the same playOutro, and its
            // dismissal callback restores the tween flags only when no join has started.
            if (ticketHas < cashNeeded)
            {
                TweenAutomatically = false;
                PreventTweens = true;

                StorePackOfferPopup.ShowCashPackOffer(cashNeeded - ticketHas, LORNETIALocalization.Get("!!CURRENCY_CASH_ACCESS_LOOT"),
                    delegate ()
                    {
                        TweenAutomatically = false;
                        PreventTweens = true;
                        BuyTickets(playOutro);
                    }, analyticsProposalContext,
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
                // The flag is set before any outro so that a dismissal callback firing in the
                // meantime leaves the tween flags alone.
                mIsJoining = true;
                
                int ticketsPurchasing = currencyConvertData.CurrencyCountTo * packAmt;

                if (playOutro && OutroTween)
                {
                    OutroTween.PlayWithCallback(() =>
                    {
                        TweenAutomatically = false;
                        BuyTicketsAndJoin(ticketsPurchasing);
                    });
                }
                else
                {
                    BuyTicketsAndJoin(ticketsPurchasing);
                }
            }
        }
        else
        {
            Join(true);
        }
    }

    /// <summary>
    /// Refreshes the wrestler tile, rebuilds and refocuses the fight club screen, and joins if
    /// doJoin was requested. The wrestler references are cleared afterwards, so a second call has
    /// nothing to show on the tile.
    /// </summary>
    public void OnWrestlerHealed()
    {
        if (currentCharBlade != null)
        {
            currentCharBlade.FightCardSetWrestler(currentWrestler, false, true);
        }

        FightClubController fightClubController = UIManager.Instance.GetScreen<FightClubController>();
        if (fightClubController != null)
        {
            fightClubController.PopulateBlades();

            fightClubController.OnFocus();

            if (doJoin)
            {
                fightClubController.OnClickJoin();
            }
        }

        currentSlot = null;
        currentWrestler = null;
        currentWrestlers = null;
        currentCharBlade = null;
    }

    public void OnClickLoot()
    {
        if (OutroTween != null)
        {
            OutroTween.PlayWithCallback(DoLoot);
        }
        else
        {
            DoLoot();
        }
    }

    public void OnClickAds()
    {
    }

    public void OnClickFind()
    {
        if (UIManager.Instance.FindEngagementCurrencies)
        {
            UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();

            StoreData currencyConvertData = GetTicketStoreData();
            info.Add("target_currency", currencyConvertData.CurrencyConvertToReward);

            UIManager.Instance.QueuePush("frontEnd_find_item", info);
        }
    }

    /// <summary>
    /// Points FightClubController's post-leave action at the Gacha menu and adds
    /// BottomMenuController's handler to the static event. It closes with CloseScreen rather than
    /// OnClickClose, because OnClickClose would reset those post-leave actions. It then leaves with
    /// navAway set.
    /// </summary>
    public void DoLoot()
    {
        FightClubController fightClubController = UIManager.Instance.TryGetScreen<FightClubController>();
        if (fightClubController != null)
        {
            fightClubController.postLeaveActionType = MenuType.Gacha;
            fightClubController.postLeaveActionScreenInfo = null;
            FightClubController.onPostLeaveActionWithType += BottomMenuController.Instance.DoChangeMenuRout;
        }

        TweenAutomatically = false;
        CloseScreen();

        if (fightClubController != null)
        {
            fightClubController.navAway = true;
            fightClubController.OnClickLeave(false);
        }
    }

    /// <summary>
    /// Converts through the ticket store entry for numBuyTickets tickets. Success joins without
    /// another outro. Failure clears the joining flag and goes down the leave path, which runs the
    /// confirm callback if one was given.
    /// </summary>
    void BuyTicketsAndJoin(int numBuyTickets)
    {
        mIsJoining = true;

        StoreData currencyConvertData = GetTicketStoreData();

        CurrencyManager.Instance.ConvertCurrency(currencyConvertData.ID, (success, dict) =>
        {
            if (success)
            {
                Join(false);
            }
            else
            {
                mIsJoining = false;
                OnClickLeave();
            }

        }, numBuyTickets);
    }
}
