/*
 * Drives the in-battle resurrection offer. On push it fills the XP, cost and loot labels and wires
 * the frame's close button to declining. The Yes path either pays with hard currency and sends a
 * resurrect request to the server, or, when the player is short, opens a cash pack offer. While
 * that offer is open, the storePackOfferPopupShown flag blocks the Yes, No and Close handlers.
 * Declining, closing and a failed server response all end in WPGame.DontResurrect; a successful
 * response calls WPGame.Resurrect.
 */
using System.Collections;
using UI.Store;
using UnityEngine;
using UnityEngine.UI;
using MisaFen;
using TMPro;

public class ResurrectionPopup : PopupContentScreen
{
	public const string prefabName = "battle_resurrection_popup";

	public UITweenController showTween;
	public UITweenController hideTween;

	
	public LORNETIATextMeshProUGUI xpLabel;
	public LORNETIATextMeshProUGUI costLabel;
	public Image[] lootImages;

	public StoreMain currencyPurchaseScreenPrefab;
    public StoreConfirmModals confirmModalsPrefab;

	bool shown = false;
	public bool ResurrectionPopupOpen
	{
		get { return shown; }
	}

    bool storePackOfferPopupShown = false;

    public override void Setup()
	{
	}

	public override IEnumerator PushRoutine(ScreenInfo info)
	{
		SetupPopup();
		
		SetTitle("!!RESURRECT_TITLE", true, -1f, true);

		StartCoroutine(SetActions());

		return base.PushRoutine(info);
	}

	/// <summary>
	/// popupFrame may not exist yet when PushRoutine runs, so this waits one frame at a time until
	/// it does before hooking the close button.
	/// </summary>
	IEnumerator SetActions()
	{				
		while(popupFrame == null) yield return 0;
		popupFrame.onClickClose = NoClicked;
	}

	public override IEnumerator PopRoutine()
	{		
		return base.PopRoutine();
	}

	/// <summary>
	/// Acts only when the requested state differs from the current one; labels are refreshed on
	/// show only when a show tween is assigned.
	/// </summary>
	public void Show(bool show)
	{
		if(shown != show)
		{
			shown = show;
			if(show)
			{
				if(showTween != null)
				{
					SetupPopup();
					showTween.Play();
				}
			}
			else
			{
				if(hideTween != null)
				{
					hideTween.Play();
				}
			}
		}
	}



	void SetupPopup()
	{
        if (xpLabel != null)
        {
            xpLabel.text = GetXP().ToString();
        }

        if (costLabel != null)
        {
            costLabel.text = GetCost().ToString();
        }
		
		int earned = LootGemCounter.GetEarnedLootCount();
		// Shows the first earned images and hides the rest; for example, 2 earned with 4 images
		// activates slots 0 and 1.
		for(int i = 0; i < lootImages.Length; i++)
		{
			if(lootImages[i] != null)
			{
				lootImages[i].gameObject.SetActive(earned > i);
			}
		}
    }

	int GetCost()
	{
		var curTeam = Singleton<WPGame>.Instance.GetTeam(PlayerType.User);
		int rescuePrice = 0;
		int rescueCount = curTeam.resurrectCount;

		// The cost depends on the rarity of the user team's first player and on how many times the
		// team has already resurrected.
		int rescueRarity = curTeam.players[0].Wrestler.Form.Rarity;
		rescuePrice += DataManagerCore<MiscParams, DummyData>.Instance.GetResurrectionCost(rescueRarity, rescueCount);
		return rescuePrice;
	}

	/// <summary>
	/// Scales the active quest's XP reward by the ratio of challenger team talent to user team
	/// talent, each reduced by XPRatio; the ratio is clamped to 0.2 to 2 and the result is
	/// truncated. Example: with XPRatio 10, user 110 and challenger 160, the ratio is 150/100 =
	/// 1.5, so a 200 XP reward shows 300. A user total of exactly 0 is treated as 1 to avoid
	/// dividing by zero.
	/// </summary>
	int GetXP()
	{		
		int xpRatio = MiscParams.XPRatio;
		
		int userTeamTotalTalent = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetTotalTalentOfWrestlersOnTeam(true);
		int challengerTeamTotalTalent = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetTotalTalentOfWrestlersOnTeam(false);
		int challengerTotal = challengerTeamTotalTalent - xpRatio;
		int userTotal = userTeamTotalTalent - xpRatio;
		if(userTotal == 0) userTotal = 1;
		
		float ratio = (float)challengerTotal / (float)userTotal;
		ratio = Mathf.Min(2f, Mathf.Max(0.2f, ratio));

		return (int)(Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest.XPReward * ratio);
	}
	
	public void YesClicked()
	{
        if (storePackOfferPopupShown) return;

        int rescuePrice = GetCost();
		PlayerInfoScript pi = Singleton<PlayerInfoScript>.Instance;
		if(pi.SaveData.ResourcesData.HardCurrency >= rescuePrice)
		{
			Resurrect();
		}
		else if(currencyPurchaseScreenPrefab != null)
		{
            storePackOfferPopupShown = true;

            // The offer covers just the shortfall; for example, a price of 50 with 30 held asks
            // for 20.
            int diffAmount = (rescuePrice - pi.SaveData.ResourcesData.HardCurrency);
            // The first callback retries Resurrect, which checks the balance again; the second
            // clears the flag so the buttons respond again.
            StorePackOfferPopup.ShowCashPackOffer(diffAmount, LORNETIALocalization.Get("!!CURRENCY_CASH_CONTINUE_BATTLE"), delegate { 
                Resurrect();
            }, new WPAnalyticsManager.ProposalContext(WPAnalyticsManager.ProposalLocationType.battle, "revive"), delegate { 
                storePackOfferPopupShown = false;
            });
		}
	}
	
	public void NoClicked()
	{
        if (storePackOfferPopupShown) return;

        CloseScreen();
		Singleton<WPGame>.Instance.DontResurrect(WPGame.OutcomeTrigger.none);
	}
	
	public override void CloseScreen()
	{					
		base.CloseScreen();
	}
	
	public void CloseClicked()
	{
        if (storePackOfferPopupShown) return;

        CloseScreen();
		Singleton<WPGame>.Instance.DontResurrect(WPGame.OutcomeTrigger.none);
	}		
	
	private void CurrencyPurchaseDoneCallback()
	{
		Resurrect();
	}
	
	/// <summary>
	/// Returns false with no side effects when currency is short. Otherwise it closes the popup and
	/// sends the resurrect request with the first player's form ID, the resurrect count, the stored
	/// battle ID and, outside PVP, the active quest ID. It then waits for the ResurrectForBattle
	/// message.
	/// </summary>
	private bool Resurrect()
	{
		int rescuePrice = GetCost();
		PlayerInfoScript pi = Singleton<PlayerInfoScript>.Instance;
		if(pi.SaveData.ResourcesData.HardCurrency >= rescuePrice)
		{
			CloseScreen();

			string aWrestlerFormUID = Singleton<WPGame>.Instance.Teams[0].players[0].Wrestler.Form.ID;
			int rescueCount  = Singleton<WPGame>.Instance.Teams[0].resurrectCount;
			string battleID = WPAnalyticsManager.Instance.GetStoredBattleID();
			
			string activeQuestUid = null;
			GameStateData stateData = Singleton<PlayerInfoScript>.Instance.StateData;
			if(!stateData.IsPVP)
			{
				if(stateData.CurrentActiveQuest != null)
				{
					activeQuestUid = stateData.CurrentActiveQuest.ID;
				}
			}
			
			TFServerOp op = Multiplayer.Multiplayer.Resurrect(Singleton<SessionManager>.Instance.theSession, aWrestlerFormUID, rescueCount, battleID, activeQuestUid, null);
			// The wait for the response is registered before the operation is executed.
			Singleton<ICMultiplayer>.Instance.BlockTillMessage(ICMessageType.ResurrectForBattle, ResurrectCallback, op);		
			op.Execute();
			return true;
		}
		return false;
	}	

	private bool ResurrectCallback(int messageType)
	{
		ICMessageResponse msgResp = Singleton<ICMultiplayer>.Instance.GetMessageResponse(messageType);
		// Error codes below OK show an error popup whose confirm button declines the resurrection.
		if (msgResp.errorCode < ICErrorCode.OK)
		{
			Singleton<SimplePopupController>.Instance.ShowMessage("Could not rescue", "Error occurred rescuing Superstar", ResurrectServerErrorConfirm, SimplePopupController.PopupPriority.ServerError, false);
		}
		else
		{
			Singleton<WPGame>.Instance.Resurrect();
		}
		return true;
	}
	
	private void ResurrectServerErrorConfirm()
	{
		Singleton<WPGame>.Instance.DontResurrect(WPGame.OutcomeTrigger.none);
	}
}
