/*
 * Sends game analytics to Unity Analytics. Initialize enables Analytics and device stats and turns
 * off limited user tracking. Subscribe routes "sys.app_open" straight to TrackEvent as a custom
 * event. "sys.connect" goes to TrackConnect, which records the event and then sets the user's
 * gender and birth year. "sys.iap" goes to TrackPayement, which records a transaction and adds a
 * receipt when the IAP manager has a pending purchase.
 */
#region References

using MisaFen;
using System;
using System.Collections.Generic;
using UnityEngine.Analytics;

#endregion

public class LORNETIAUnityAnalyticsManager : LORNETIAAnalyticsService<LORNETIAUnityAnalyticsManager>
{
    #region Methods

    public override void ClearProperty(string name, Type type)
    {
        throw new NotImplementedException();
    }

    public override object GetProperty(string name, Type type)
    {
        throw new NotImplementedException();
    }

    public override void SetProperty(string name, object value)
    {
        throw new NotImplementedException();
    }

    public override void TrackEvent(string name, Dictionary<string, object> parameters)
    {
        // The event name and parameters are sent unchanged as a Unity custom event.
        AnalyticsResult res = Analytics.CustomEvent(name, parameters);

        switch (res)
        {
            case AnalyticsResult.Ok:
                break;
            case AnalyticsResult.TooManyItems:
                break;
        }
    }

    /// <summary>
    /// Setup the Unity Analytics tracker
    /// </summary>
    protected override void Initialize()
    {
        Analytics.deviceStatsEnabled = true;
        Analytics.enabled = true;
        Analytics.limitUserTracking = false;
    }

    protected override void Subscribe()
    {
        LORNETIAAnalyticsManager analyticsManager = Singleton<LORNETIAAnalyticsManager>.Instance;
        analyticsManager.SubscribeEvent("sys.app_open", TrackEvent);
        analyticsManager.SubscribeEvent("sys.connect", TrackConnect);
        analyticsManager.SubscribeEvent("sys.iap", TrackPayement);
    }

    private void TrackConnect(string name, Dictionary<string, object> parameters)
    {
        TrackEvent(name, parameters);

        // The gender string is parsed by member name, so "M" maps to Gender.M. A missing "gender"
        // key or a non-matching name throws here, after the event was already recorded above.
        LORNETIAAnalyticsManager.Gender gender = (LORNETIAAnalyticsManager.Gender)Enum.Parse(typeof(LORNETIAAnalyticsManager.Gender), (string)parameters["gender"]);

        switch (gender)
        {
            case LORNETIAAnalyticsManager.Gender.M:
                Analytics.SetUserGender(UnityEngine.Analytics.Gender.Male);
                break;
            case LORNETIAAnalyticsManager.Gender.F:
                Analytics.SetUserGender(UnityEngine.Analytics.Gender.Female);
                break;
            // Any other Gender member is reported as Unknown.
            default:
                Analytics.SetUserGender(UnityEngine.Analytics.Gender.Unknown);
                break;
        }

        if (parameters.ContainsKey("birthday"))
        {
            try
            {
                // Only the year is kept, so "1990-05-17" sets 1990. A value that fails to parse is
                // swallowed and leaves the birth year unset.
                Analytics.SetUserBirthYear(DateTime.Parse((string)parameters["birthday"]).Year);
            }
            catch (Exception)
            {
            }
        }
    }

    private void TrackPayement(string name, Dictionary<string, object> parameters)
    {
        string sku = (string)parameters["store_sku"];
        // The value must be a boxed int; any other boxed type throws on unboxing.
        int price = (int)parameters["amount_local"];
        string currency = (string)parameters["local_currency_type"];
        KFFIAPManager.PendingPurchase pendingPurchase = LORNETIASingleton<KFFIAPManager>.Instance.getCurrentPurchase();
        // When a purchase is pending, its receipt and signature are attached. Otherwise only the
        // SKU, price and currency are sent.
        if (pendingPurchase != null)
        {
            Analytics.Transaction(sku, price, currency, pendingPurchase.m_Receipt, pendingPurchase.m_Signature);
        }
        else
        {
            Analytics.Transaction(sku, price, currency);
        }
    }

    #endregion
}
