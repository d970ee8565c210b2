/*
 * Reports purchases and attribution through the Adjust SDK. Initialize does nothing unless
 * appToken is set; otherwise it configures and starts the SDK, sets the device token and starts
 * polling for attribution. Attribution is forwarded to WPAnalyticsManager once polling finds it
 * and again on each attribution change the SDK reports. Subscribe listens only for sys.iap, and
 * GetEventToken maps only that name to purchaseEventToken, so TrackEvent and TrackPayment send
 * nothing for other names or while that token is empty.
 */
using com.adjust.sdk;
using MisaFen;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class LORNETIAAdjustManager : LORNETIAAnalyticsService<LORNETIAAdjustManager>
{
    public string appToken = string.Empty;
    public long[] appSecret;
    public string purchaseEventToken = string.Empty;
    /// <summary>
    /// Set once polling has forwarded attribution, which ends the polling loop.
    /// </summary>
    private bool gotAdjustAttribution = false;
    /// <summary>
    /// Delay between attribution polls, in seconds.
    /// </summary>
    public float adjustAttributionPollWaitSecs = 120f;
    protected override void Initialize()
    {
        if (string.IsNullOrEmpty(this.appToken))
        {
            return;
        }
        AdjustLogLevel adjustLogLevel = AdjustLogLevel.Info;
        AdjustEnvironment adjustEnvironment = AdjustEnvironment.Production;
        // The third argument is true only for the Suppress level, which Info is not.
        AdjustConfig adjustConfig = new AdjustConfig(this.appToken, adjustEnvironment, adjustLogLevel == AdjustLogLevel.Suppress);
        adjustConfig.setLogLevel(adjustLogLevel);
        // Events are neither sent from the background nor buffered.
        adjustConfig.setSendInBackground(false);
        adjustConfig.setEventBufferingEnabled(false);
        adjustConfig.setLaunchDeferredDeeplink(true);
        adjustConfig.setEventFailureDelegate(new Action<AdjustEventFailure>(this.EventFailureCallback), "Adjust");
        adjustConfig.setSessionFailureDelegate(new Action<AdjustSessionFailure>(this.SessionFailureCallback), "Adjust");
        adjustConfig.setAttributionChangedDelegate(new Action<AdjustAttribution>(this.AttributionChangedCallback), "Adjust");
        // The secret is applied only when exactly five values are configured; a null array or any
        // other length starts the SDK without one.
        if (this.appSecret != null && this.appSecret.Length == 5)
        {
            adjustConfig.setAppSecret(this.appSecret[0], this.appSecret[1], this.appSecret[2], this.appSecret[3], this.appSecret[4]);
        }
        Adjust.start(adjustConfig);
        string deviceToken = SystemInfo.deviceUniqueIdentifier;
        Adjust.setDeviceToken(deviceToken);
        base.StartCoroutine(this.MonitorAdjustAttribution());
    }
    private void SessionFailureCallback(AdjustSessionFailure sessionFailureData)
    {
    }
    private void EventFailureCallback(AdjustEventFailure eventFailureData)
    {
    }
    /// <summary>
    /// Ignores its argument and rereads attribution from the SDK, forwarding it only when the SDK
    /// returns some.
    /// </summary>
    public void AttributionChangedCallback(AdjustAttribution attributionData)
    {
        Dictionary<string, object> currentAttribution = this.GetAttributionData();
        if (currentAttribution != null)
        {
            WPAnalyticsManager.Instance.TrackReceiveAttributionData(currentAttribution);
        }
    }
    /// <summary>
    /// Checks before each wait, so with the default 120 seconds attribution that appears later is
    /// picked up at 120, 240 and so on seconds, and the loop exits one interval after forwarding.
    /// </summary>
    private IEnumerator MonitorAdjustAttribution()
    {
        while (!this.gotAdjustAttribution)
        {
            Dictionary<string, object> attributionData = this.GetAttributionData();
            if (attributionData != null)
            {
                WPAnalyticsManager.Instance.TrackReceiveAttributionData(attributionData);
                this.gotAdjustAttribution = true;
            }
            yield return new WaitForSeconds(this.adjustAttributionPollWaitSecs);
        }
        yield break;
    }
    protected override void Subscribe()
    {
        Singleton<LORNETIAAnalyticsManager>.Instance.SubscribeEvent("sys.iap", new LORNETIAAnalyticsManager.TrackEventDelegate(this.TrackPayment));
    }
    public override void TrackEvent(string name, Dictionary<string, object> parameters)
    {
        string eventToken = this.GetEventToken(name);
        if (string.IsNullOrEmpty(eventToken))
        {
            return;
        }
        AdjustEvent eventObject = new AdjustEvent(eventToken);
        Adjust.trackEvent(eventObject);
    }
    /// <summary>
    /// Flattens the SDK attribution into named fields, or returns null when the SDK has none yet;
    /// callers treat null as not ready.
    /// </summary>
    public Dictionary<string, object> GetAttributionData()
    {
        AdjustAttribution attribution = Adjust.getAttribution();
        if (attribution != null)
        {
            return new Dictionary<string, object>
            {
                {
                    "adid",
                    attribution.adid
                },
                {
                    "network",
                    attribution.network
                },
                {
                    "adgroup",
                    attribution.adgroup
                },
                {
                    "campaign",
                    attribution.campaign
                },
                {
                    "creative",
                    attribution.creative
                },
                {
                    "clickLabel",
                    attribution.clickLabel
                },
                {
                    "trackerName",
                    attribution.trackerName
                },
                {
                    "trackerToken",
                    attribution.trackerToken
                }
            };
        }
        return null;
    }
    protected virtual string GetEventToken(string eventName)
    {
        string key = eventName;
        if (key != null && key == "sys.iap")
        {
            return this.purchaseEventToken;
        }
        return null;
    }
    /// <summary>
    /// Pause and resume reach the Android bridge only on devices; in the editor both are skipped.
    /// </summary>
    public virtual void OnApplicationPause(bool paused)
    {
        if (Application.isEditor)
        {
            return;
        }
        if (paused)
        {
            AdjustAndroid.OnPause();
        }
        else
        {
            AdjustAndroid.OnResume();
        }
    }
    /// <summary>
    /// Sends revenue only for successful payments, with missing fields defaulting to empty strings
    /// and 0. amount_local is divided by 100, so 1299 is reported as 12.99, and a non-empty
    /// payment_id becomes the transaction id.
    /// </summary>
    protected void TrackPayment(string eventName, Dictionary<string, object> parameters)
    {
        string eventToken = this.GetEventToken(eventName);
        if (string.IsNullOrEmpty(eventToken))
        {
            return;
        }
        bool success = TFUtils.LoadBool(parameters, "success", false);
        if (success)
        {
            string paymentId = TFUtils.TryLoadString(parameters, "payment_id") ?? string.Empty;
            int amount = TFUtils.LoadInt(parameters, "amount_local", 0);
            string currency = TFUtils.TryLoadString(parameters, "local_currency_type") ?? string.Empty;
            AdjustEvent eventObject = new AdjustEvent(eventToken);
            eventObject.setRevenue((double)((float)amount / 100f), currency);
            if (!string.IsNullOrEmpty(paymentId))
            {
                eventObject.setTransactionId(paymentId);
            }
            Adjust.trackEvent(eventObject);
        }
    }
}
