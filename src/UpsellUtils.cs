/*
 * Works out how much of each currency the player lacks for a cost and covers the gap. A shortfall
 * is bought through an upsell conversion when one exists; otherwise the player is sent to the
 * find-item screen. An UpsellJob records both kinds in its constructor. Start then runs the
 * conversions one by one, optionally after a confirmation modal, and finally reports success or
 * failure through the callback.
 */
using MisaFen;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UpsellUtils
{
    public class UpsellJob
    {
        /// <summary>
        /// Upsell store entry mapped to the amount to convert; Add throws if two currencies use the
        /// same upsell entry.
        /// </summary>
        Dictionary<StoreData, int> conversions = new Dictionary<StoreData, int>();
        /// <summary>
        /// Shortfalls with no upsell; these make the job report failure and open the find-item
        /// screen.
        /// </summary>
        List<RewardEntry> noConversions = new List<RewardEntry>();
        bool convertExactAmount;
        Action<bool> onFinish;

        public UpsellJob(String currencyId, int amountCost, bool convertExactAmount)
        {
            this.convertExactAmount = convertExactAmount;
            AddConverstion(currencyId, amountCost);
        }
        public UpsellJob(Dictionary<string, int> costs, bool convertExactAmount)
        {
            this.convertExactAmount = convertExactAmount;
            foreach(KeyValuePair<string, int> entry in costs)
            {
                AddConverstion(entry.Key, entry.Value);
            }
        }

        /// <summary>
        /// Records only a positive shortfall. Example: a cost of 500 with 320 owned gives 180
        /// missing. Unless convertExactAmount is set, that amount is passed through the upsell's
        /// GetToAmountInSmallestMultiple before it is stored.
        /// </summary>
        void AddConverstion(string currencyId, int amountCost)
        {

            int amountCurrent = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrencyAmount(currencyId);
            int amountMissing = amountCost - amountCurrent;

            if (amountMissing > 0)
            {
                StoreData upsell = DataManagerCore<MiscParams, DummyData>.Instance.GetUpsellForCurrency(currencyId);
                if (upsell != null)
                {
                    if(!convertExactAmount) amountMissing = upsell.GetToAmountInSmallestMultiple(amountMissing);

                    conversions.Add(upsell, amountMissing);
                }
                else
                {
                    InventoryItem item = new InventoryItem(currencyId);
                    RewardEntry entry = new RewardEntry(item, amountMissing);
                    noConversions.Add(entry);
                }
            }
        }

        /// <summary>
        /// With no conversions the job finishes at once, though shortfalls with no upsell still
        /// make it fail.
        /// </summary>
        public void Start(Action<bool> onFinish, bool showConfirmation = false)
        {
            this.onFinish = onFinish;
            
            if (conversions.Count > 0)
            {
                if (showConfirmation)
                {
                    if (conversions.Count == 1)
                    {

                        // A single conversion uses the single-item modal, which receives its one
                        // store entry and amount.
                        StoreConfirmModals.ShowSingleConvertConfirmModal(ConfirmationCallback, conversions, conversions.Keys.ToList()[0], conversions.Values.ToList()[0], null, null);
                    }
                    else
                    {
                        StoreConfirmModals.ShowMultiConvertConfirmModal(ConfirmationCallback, conversions, conversions, null, null);
                    }
                }
                else
                {
                    ConfirmationCallback(true, conversions);
                }
            }
            else
            {
                OnFinishConversion(true);
            }
        }

        /// <summary>
        /// Clears the conversions, opens the find-item screen with one entry or a list depending on
        /// how many shortfalls had no upsell, forces failure in that case, and calls the callback
        /// once before clearing it.
        /// </summary>
        void OnFinishConversion(bool success)
        {
            conversions.Clear();
            if(noConversions.Count > 0 )
            {
                if(noConversions.Count == 1)
                {
                    UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
                    info.Add<RewardEntry>("target_currency", noConversions[0]);
                    Singleton<UIManager>.Instance.QueuePush("frontEnd_find_item", info);
                }
                else
                {
                    UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
                    info.Add<List<RewardEntry>>("target_currencyList", noConversions);
                    Singleton<UIManager>.Instance.QueuePush("frontEnd_find_item", info);
                }

                success = false;
            }

            onFinish?.Invoke(success);
            onFinish = null;
        }

        /// <summary>
        /// If the player declines, nothing is converted and onFinish is not called.
        /// </summary>
        void ConfirmationCallback(bool confirmed, object param)
        {
            if (confirmed)
            {
                Dictionary<StoreData, int> dict = param as Dictionary<StoreData, int>;
                ConvertCurrency(dict.GetEnumerator());
            }
        }
        
        /// <summary>
        /// Converts one entry per call and moves to the next only when the previous conversion
        /// succeeds. The first failure ends the job with false, and reaching the end ends it with
        /// true.
        /// </summary>
        void ConvertCurrency(Dictionary<StoreData, int>.Enumerator enumerator)
        {

            if (enumerator.MoveNext())
            {
                var entry = enumerator.Current;
                Singleton<CurrencyManager>.Instance.ConvertCurrency(entry.Key.ID, (success, dict) =>
                {
                    if (success)
                    {
                        ConvertCurrency(enumerator);
                    }
                    else
                    {
                        LORNETIADebug.LogCriticalError("convert currency Fail");
                        OnFinishConversion(false);
                    }
                },entry.Value);
            }
            else
            {
                OnFinishConversion(true);
            }

        }


    }
}
