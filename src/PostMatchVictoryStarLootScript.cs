/*
 * Drives one loot box tied to a star slot. Populate sets the sprites by index, an optional reward
 * tile, the unlock price, the drop-rate button and the initial lock state. After the star reveal
 * the controller calls ShowWonLoot or ShowLostLoot, and later ShowUnlockButtonIfLocked. A locked
 * box re-plays its shake every 2 s until unlocked. Unlocking either pays at once or goes through a
 * currency purchase prompt whose confirm leads to the same payment. A successful payment adds the
 * first result reward tile, clears the lock and plays the opening tweens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PostMatchVictoryStarLootScript : MonoBehaviour
{
    [SerializeField] private Image val_UnopenedImage;
    [SerializeField] private Image val_OpenedImage;
    [SerializeField] private Sprite[] openedImageSprites;
    [SerializeField] private Sprite[] unopenedImageSprites;

    [SerializeField] private GameObject rewardAttachPoint;
    [SerializeField] private Button unlockButton;
    [SerializeField] private Button gachaInfoButton;
    [SerializeField] private Image val_UnlockCurrencyIcon;
    [SerializeField] private LORNETIATextMeshProUGUI val_UnlockCost;
    [SerializeField] private UIButtonArtSpawner unlockButtonArt;
    
    [Header("Tweens")]
    [SerializeField] private UITweenController ShowSetupTween;
    [SerializeField] private UITweenController ShowOpenBoxTween;
    [SerializeField] private UITweenController ShowLockedTween;
    [SerializeField] private UITweenController ShowUnlockButtonTween;
    [SerializeField] private UITweenController ShowUnlockForOpenTween;

    private bool isLocked = false;
    /// <summary>
    /// Selects the sprites, the weight table shown by OnClickDropRates and the loot slot that
    /// PayToOpenLoot buys.
    /// </summary>
    private int lootIndex;
    /// <summary>
    /// When null, no price is shown and UnlockAndShowReward plays no tweens.
    /// </summary>
    private ItemDataStrings unlockCurrency;
    public Coroutine LootShakingCo = null;
    private Coroutine unlockAndShowRewardCo = null;

    public void Populate(int _lootIndex, RewardEntry _re, ItemDataStrings _unlockCurrency, bool isLocked, bool showAsPercentBoost=false)
    {
        lootIndex = _lootIndex;
        unlockCurrency = _unlockCurrency;

        // _lootIndex must be a valid index into both sprite arrays.
        val_OpenedImage.sprite = openedImageSprites[_lootIndex];
        val_UnopenedImage.sprite = unopenedImageSprites[_lootIndex];

        if (_re != null)
        {
            ItemTileScript item = ItemTileScript.CreateItemTile(rewardAttachPoint.transform);
            // Replaces the count prefix and suffix so an amount of 10 reads as a percentage bonus,
            // for example "+10%".
            if(showAsPercentBoost)
                item.OverrideCountPrefixAndSuffix("+", "%");
            
            item.Populate(_re, ItemNumberOrientation.Overlapping, _re.Amount);
        }

        if (_unlockCurrency != null)
        {
            CurrencyData currData = DataManagerCore<CurrencyDataManager, CurrencyData>.Instance.GetData(unlockCurrency.CurrencyID, true);
            if (currData != null)
            {
                // The price text combines the unlock cost with the player's current balance of
                // that currency.
                string priceString = UnityUtils.FormatPriceFraction(unlockCurrency.CurrencyAmount, Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrencyAmount(currData.ID));

                if (unlockButtonArt != null)
                {
                    unlockButtonArt.UpdateButtonPriceIconByCurrencyData(currData);
                }
                if (unlockButtonArt != null)
                {
                    unlockButtonArt.UpdateButtonPriceText(priceString);
                }
            }
        }

        // The drop-rate button is only offered for locked boxes outside PVP, which matches
        // OnClickDropRates refusing PVP.
        bool showGachaInfo = isLocked && !Singleton<PlayerInfoScript>.Instance.StateData.IsPVP;
        if( gachaInfoButton != null )
        {
            gachaInfoButton.gameObject.SetActive( showGachaInfo );
        }

        this.isLocked = isLocked;
    }
    
    public void ShowWonLoot()
    {
        ShowOpenBoxTween.Play();
    }
    
    public void ShowLostLoot()
    {
        // Lock for deferred unlocking here
        if (!Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.IsFeatureUnlocked(MenuType.BattlePurchaseLockedRewards))
        {
            return;
        }

        // Only reached when the purchase-locked-rewards feature is unlocked. Otherwise a lost box
        // keeps its Populate lock state and never shakes.
        ShowLockedTween.Play();
        isLocked = true;
        StartLootShaking();
    }

    public void StartLootShaking()
    {
        if (LootShakingCo != null)
        {
            StopCoroutine(LootShakingCo);
        }
        LootShakingCo = StartCoroutine(LootShakingSequence());
    }

    /// <returns>
    /// Returns a Coroutine that can be used to tell when this completes.
    /// </returns>
    public IEnumerator LootShakingSequence()
    {
        // The first shake after the tween at 635 comes 2 s later. Once isLocked is cleared, the
        // loop ends at its next check, within 2 s.
        while (isLocked)
        {
            yield return new WaitForSeconds(2.0f);
            ShowLockedTween.Play();
        }
    }

    public void ShowUnlockButtonIfLocked()
    {
        // Lock for deferred unlocking here
        if (!Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.IsFeatureUnlocked(MenuType.BattlePurchaseLockedRewards))
        {
            return;
        }

        // Shows the unlock button only for boxes still locked, either from Populate or from
        // ShowLostLoot.
        if (isLocked)
        {
            ShowUnlockButtonTween.Play();
        }
    }

    public void OnClickDropRates()
    {
        if(Singleton<PlayerInfoScript>.Instance.StateData.IsPVP)
            return;

        // Uses the current quest's data. With no active quest, nothing is shown.
        QuestData qd = Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest;
        if (qd == null)
            return;

        GachaWeightTable gachaWeights = null;

        if(qd.League.IsFightCard)
        {
            // Fight card rewards use the leagues data.
            FightCard fc = Singleton<FightCardManager>.Instance.GetFightCardOfLeagueID( qd.League.ID );            
            // Each step yields null if the previous one is missing, so any gap in the fight card,
            // loot table or entry exits at the range check.
            FightCardLootData lootData = fc == null ? null : DataManagerCore<FightCardLootDataManager, FightCardLootData>.Instance.GetData( fc.Data.LootTableID, true );
            FightCardLootEntry lootEntry = lootData == null ? null : lootData.GetEntryForPower( fc.GetOpponentTalent( qd.ID ) );
            List<string> lootBoxes = lootEntry == null || lootEntry.LootBox == null ? null : lootEntry.LootBox;
            // lootIndex picks the loot box entry, so out-of-range indices show nothing rather than
            // throwing.
            if( lootBoxes == null || lootIndex < 0 || lootIndex >= lootBoxes.Count )
                return;

            string weightTableID = lootBoxes[ lootIndex ];
            gachaWeights = DataManagerCore<GachaWeightDataManager, GachaWeightTable>.Instance.GetData( weightTableID, true );
        }
        else
        {
            List<GachaWeightTable> gachaTables = qd.WeightsTables;
            if( gachaTables == null || lootIndex < 0 || lootIndex >= gachaTables.Count )
                return;
            // Non-fight-card quests keep one weight table per loot index directly on the quest.
            gachaWeights = gachaTables[ lootIndex ];
        }

        if (gachaWeights == null)
            return;

        GachaProbabilityListController.ShowGachaProbabilityListPopup(gachaWeights);
    }

    public void OnClickUnlockButton()
    {
        // Lock for deferred unlocking here
        if (!Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.IsFeatureUnlocked(MenuType.BattlePurchaseLockedRewards))
        {
            return;
        }
        // No op if there's nothing locked
        if (!isLocked)
        {
            return;
        }

        int currency = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrencyAmount(unlockCurrency.CurrencyID);
        
        // An equal balance is enough. For example, a cost of 50 with exactly 50 in hand pays
        // without any prompt.
        if (currency >= unlockCurrency.CurrencyAmount)
        {
            PayToOpenConfirmed();
        }else
        {
            CurrencyData currData = DataManagerCore<CurrencyDataManager, CurrencyData>.Instance.GetData(unlockCurrency.CurrencyID, true);
            if (currData != null)
            {
                var title = LORNETIALocalization.Get("!!OPEN_LOOTBOX_TITLE", "OPEN LOOT BOX");

                var msg1 = LORNETIALocalization.Get("!!OPEN_LOOTBOX_DESC", "Spend <amount> <currency> to Open Loot Box.");
                // Fills the placeholders, so a cost of 50 reads "Spend 50 <currency name> to Open
                // Loot Box."
                msg1 = msg1.Replace("<amount>", unlockCurrency.CurrencyAmount+ "");
                msg1 = msg1.Replace("<currency>", currData.CurrencyName);

                var msg2 = LORNETIALocalization.Get("!!ERR_NOT_ENOUGH_CURRENCY");
                msg2 = msg2.Replace("<currency>", currData.CurrencyName);
                msg2 = msg2.Replace("<purpose>", LORNETIALocalization.Get("!!OPEN_LOOTBOX_PURPOSE_DESC", "Open Loot Box"));

                // The confirm callback is the same PayToOpenConfirmed used when the balance
                // already covers the cost.
                Singleton<SimplePopupController>.Instance.ShowHardCurrencyPurchasePrompt(
                    msg1,
                    msg2,
                    unlockCurrency.CurrencyAmount, 
                    PayToOpenConfirmed, 
                    true,
                    title,
                    null,
                    unlockCurrency.CurrencyID,
                    LORNETIALocalization.Get("!!OPEN"),
                    LORNETIALocalization.Get("!!BUTTON_CANCEL"));
            }
        }
    }

    public void PayToOpenConfirmed()
    {
        // The purchase result arrives in UnlockPurchaseCallback. A failed purchase leaves the box
        // locked and shaking.
        PostMatchUtils.PayToOpenLoot(lootIndex, UnlockPurchaseCallback);
    }
    
    private void UnlockPurchaseCallback(bool success, Dictionary<string, object> dict)
    {
        if (success)
        {
            // Adds a tile only when result rewards have arrived and are non-empty, and shows only
            // the first reward.
            if(PostMatchUtils.resultRewardsReceived &&
                PostMatchUtils.resultRewards != null &&
                PostMatchUtils.resultRewards.Length > 0)
            {
                ItemTileScript item = ItemTileScript.CreateItemTile(rewardAttachPoint.transform);
                item.Populate(PostMatchUtils.resultRewards[0], ItemNumberOrientation.Overlapping, PostMatchUtils.resultRewards[0].Amount);
            }
            
            // Clearing the lock also ends the shaking loop at its next 2 s check.
            isLocked = false;
            UnlockAndShowReward();
        }
    }

    public void UnlockAndShowReward()
    {
        // Any earlier unlock animation is stopped first, so repeated callbacks restart the
        // sequence instead of overlapping.
        if (unlockAndShowRewardCo != null)
        {
            StopCoroutine(unlockAndShowRewardCo);
        }

        if (unlockCurrency != null)
        {
            unlockAndShowRewardCo = StartCoroutine(UnlockAndShowRewardSequence());
        }
    }

    /// <returns>
    /// Returns a Coroutine that can be used to tell when this completes.
    /// </returns>
    private IEnumerator UnlockAndShowRewardSequence()
    {
        // The unlock tween plays first, then the box opens 0.25 s later.
        ShowUnlockForOpenTween.Play();

        yield return new WaitForSeconds(0.25f);

        ShowOpenBoxTween.Play();
    }
}
