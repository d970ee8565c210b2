/*
 * Forwards game analytics events to AWS Mobile Analytics. Initialize sets up SDK logging and clock
 * correction, then builds Cognito credentials and the analytics manager. It then starts a
 * coroutine that resolves the public IP and reports it through WPAnalyticsManager. Subscribe wires
 * named events from the shared LORNETIAAnalyticsManager dispatcher to the Track handlers, which
 * reshape parameters and pass them to TrackEvent or SendCustomEvent. There common properties are
 * merged in and each value becomes a numeric metric or a text attribute on a CustomEvent.
 * Successful payments also produce a MonetizationEvent and a Unity Analytics transaction, and send
 * paths that check for a null analyticsManager return early when initialization failed.
 */
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.MobileAnalytics.MobileAnalyticsManager;
using Amazon.Runtime;
using Amazon.Util;
using Fabric.Crashlytics;
using MisaFen;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Analytics;
public class KFFAWSAnalyticsManager : LORNETIAAnalyticsService<KFFAWSAnalyticsManager>
{
    /// <summary>
    /// Inspector-set Cognito identity pool and analytics app id, read only once by Initialize, so
    /// changing them after startup has no effect.
    /// </summary>
    public string IdentityPoolId = "YOUR_IDENTITY_POOL_ID";
    public string appId = "YOUR_APP_ID";
    /// <summary>
    /// Region fields hold SDK system names such as us-east-1 and are resolved to RegionEndpoint
    /// objects by the properties below on every access.
    /// </summary>
    public string CognitoIdentityRegion = RegionEndpoint.USEast1.SystemName;
    /// <summary>
    /// Queried for the public IP only when UIManager does not ask for the authenticated lookup; the
    /// reply is trimmed and parsed in GetPublicIpAddress.
    /// </summary>
    public string IPCheckURL = "http://checkip.amazonaws.com/";
    public string AnalyticsRegion = RegionEndpoint.USEast1.SystemName;
    /// <summary>
    /// Null until Initialize succeeds and set back to null if it throws; send paths that check it
    /// return before touching the SDK.
    /// </summary>
    private MobileAnalyticsManager analyticsManager;
    private CognitoAWSCredentials _credentials;
    private MobileAnalyticsManagerConfig _managerConfig;
    private string _externalIP;
    private const string DEFAULT_EXTERNAL_IP = "0.0.0.0";
    private RegionEndpoint _CognitoIdentityRegion
    {
        get
        {
            return RegionEndpoint.GetBySystemName(this.CognitoIdentityRegion);
        }
    }
    private RegionEndpoint _AnalyticsRegion
    {
        get
        {
            return RegionEndpoint.GetBySystemName(this.AnalyticsRegion);
        }
    }
    protected override void Initialize()
    {
        // Attached before the credentials and manager below are created, giving the Unity AWS SDK
        // a host GameObject for its work.
        UnityInitializer.AttachToGameObject(base.gameObject);
        // Global SDK logging: responses are always logged up to a size limit of 4096, and metrics
        // go to the Unity log as JSON.
        LoggingConfig loggingConfig = AWSConfigs.LoggingConfig;
        loggingConfig.LogTo = LoggingOptions.UnityLogger;
        loggingConfig.LogMetrics = true;
        loggingConfig.LogResponses = ResponseLoggingOption.Always;
        loggingConfig.LogResponsesSizeLimit = 4096;
        loggingConfig.LogMetricsFormat = LogMetricsFormatOption.JSON;
        // SDK HTTP goes through UnityWebRequest, and the SDK clock is offset by
        // TFUtils.serverTimeDiff, the same offset reapplied on resume in OnApplicationPause.
        AWSConfigs.HttpClient = AWSConfigs.HttpClientOption.UnityWebRequest;
        AWSConfigs.ManualClockCorrection = new TimeSpan?(TFUtils.serverTimeDiff);
        // A failure building the credentials or the manager is reported to Crashlytics and leaves
        // analyticsManager null instead of propagating, so the game keeps running without AWS
        // analytics.
        try
        {
            this._credentials = new CognitoAWSCredentials(this.IdentityPoolId, this._CognitoIdentityRegion);
            this._managerConfig = new MobileAnalyticsManagerConfig();
            this._managerConfig.AllowUseDataNetwork = true;
            this.analyticsManager = MobileAnalyticsManager.GetOrCreateInstance(this.appId, this._credentials, this._AnalyticsRegion, this._managerConfig);
        }
        catch (Exception ex)
        {
            this.analyticsManager = null;
            Crashlytics.RecordCustomException("AWS Analytics Initialize Failure", ex.Message, ex.StackTrace);
        }
        // Started even when initialization failed, because the result is reported through
        // WPAnalyticsManager rather than through this manager.
        base.StartCoroutine(this.GetPublicIpAddress());
    }
    /// <summary>
    /// Takes the IP either from the check URL or, when UIManager asks for the authenticated lookup,
    /// from ICMultiplayer.external_ip, then reports it with TrackReceiveExternalIP.
    /// </summary>
    private IEnumerator GetPublicIpAddress()
    {
        if (!Singleton<UIManager>.Instance.UseAuthForExternalIP())
        {
            using (UnityWebRequest wwwGetIPRequest = UnityWebRequest.Get(this.IPCheckURL))
            {
                // Suspends the coroutine until the request completes; the using block disposes the
                // request only after its result has been read.
                yield return wwwGetIPRequest.Send();
                if (!wwwGetIPRequest.isNetworkError && !wwwGetIPRequest.isHttpError)
                {
                    // Strips trailing \r and \n, then requires a parseable IPv4 or IPv6 address; a
                    // reply such as an HTML error page fails TryParse and falls back to 0.0.0.0.
                    this._externalIP = wwwGetIPRequest.downloadHandler.text.TrimEnd(new char[]
                    {
                        '\n',
                        '\r'
                    });
                    IPAddress ipaddress;
                    if (!IPAddress.TryParse(this._externalIP, out ipaddress))
                    {
                        this._externalIP = "0.0.0.0";
                    }
                }
                else
                {
                    this._externalIP = "0.0.0.0";
                }
            }
        }
        else
        {
            // Used as-is, without the parse check applied to the HTTP result.
            this._externalIP = ICMultiplayer.external_ip;
        }
        Dictionary<string, object> extras = new Dictionary<string, object>();
        WPAnalyticsManager.Instance.TrackReceiveExternalIP(this._externalIP, extras);
        yield break;
    }
    /// <summary>
    /// Registers handlers on the shared dispatcher; sys.connect is forwarded unchanged as
    /// player_info, while the other events go to handlers that rename or filter their parameters.
    /// </summary>
    protected override void Subscribe()
    {
        Singleton<LORNETIAAnalyticsManager>.Instance.SubscribeEvent("sys.app_open", new LORNETIAAnalyticsManager.TrackEventDelegate(this.TrackAppStart));
        Singleton<LORNETIAAnalyticsManager>.Instance.SubscribeEvent("sys.connect", delegate (string name, Dictionary<string, object> parameters)
        {
            this.TrackEvent("player_info", parameters);
        });
        Singleton<LORNETIAAnalyticsManager>.Instance.SubscribeEvent("sys.iap", new LORNETIAAnalyticsManager.TrackEventDelegate(this.TrackPayment));
        Singleton<LORNETIAAnalyticsManager>.Instance.SubscribeEvent("start_purchase", new LORNETIAAnalyticsManager.TrackEventDelegate(this.TrackStartPurchase));
        Singleton<LORNETIAAnalyticsManager>.Instance.SubscribeEvent("finish_purchase", new LORNETIAAnalyticsManager.TrackEventDelegate(this.TrackFinishPurchase));
        Singleton<LORNETIAAnalyticsManager>.Instance.SubscribeEvent("receive_attribution_data", new LORNETIAAnalyticsManager.TrackEventDelegate(this.TrackGotAttributionData));
        Singleton<LORNETIAAnalyticsManager>.Instance.SubscribeEvent("receive_external_ip", new LORNETIAAnalyticsManager.TrackEventDelegate(this.TrackGotExternalIP));
        Singleton<LORNETIAAnalyticsManager>.Instance.SubscribeEvent("age_gate", new LORNETIAAnalyticsManager.TrackEventDelegate(this.TrackAgeGate));
        Singleton<LORNETIAAnalyticsManager>.Instance.SubscribeEvent("ad_surfaced", new LORNETIAAnalyticsManager.TrackEventDelegate(this.TrackAdSurfaced));
        Singleton<LORNETIAAnalyticsManager>.Instance.SubscribeEvent("ad_request", new LORNETIAAnalyticsManager.TrackEventDelegate(this.TrackAdRequested));
        Singleton<LORNETIAAnalyticsManager>.Instance.SubscribeEvent("ad_arrived", new LORNETIAAnalyticsManager.TrackEventDelegate(this.TrackAdArrived));
    }
    /// <summary>
    /// Merges the common properties with the caller's parameters and sends them under the given
    /// name. No key in parameters may already appear in the common properties, because
    /// Dictionary.Add throws on a duplicate key.
    /// </summary>
    public override void TrackEvent(string name, Dictionary<string, object> parameters)
    {
        if (this.analyticsManager == null)
        {
            return;
        }
        // Copying leaves the dictionary returned by GetCommonProps unmodified by the additions
        // below.
        Dictionary<string, object> eventParams = new Dictionary<string, object>(this.GetCommonProps());
        using (Dictionary<string, object>.KeyCollection.Enumerator enumerator = parameters.Keys.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                string key = enumerator.Current;
                eventParams.Add(key, parameters[key]);
            }
        }
        this.SendCustomEvent(name, eventParams);
    }
    /// <summary>
    /// Common properties come from WPAWSAnalyticsManager when it exists; otherwise events carry
    /// only their own parameters. Subclasses may override this to supply a different set.
    /// </summary>
    protected virtual Dictionary<string, object> GetCommonProps()
    {
        if (WPAWSAnalyticsManager.Instance != null)
        {
            return WPAWSAnalyticsManager.Instance.CommonPropsCallback();
        }
        return new Dictionary<string, object>();
    }
    /// <summary>
    /// Maps Unity pause and resume onto the analytics session; before resuming, the clock
    /// correction is reapplied from TFUtils.serverTimeDiff so a value that changed while paused
    /// takes effect.
    /// </summary>
    public virtual void OnApplicationPause(bool paused)
    {
        if (this.analyticsManager == null)
        {
            return;
        }
        if (paused)
        {
            this.analyticsManager.PauseSession();
        }
        else
        {
            AWSConfigs.ManualClockCorrection = new TimeSpan?(TFUtils.serverTimeDiff);
            this.analyticsManager.ResumeSession();
        }
    }
    private void AddParametersToEvent(CustomEvent customEvent, Dictionary<string, object> parameters)
    {
        foreach (KeyValuePair<string, object> pair in parameters)
        {
            double metric = 0.0;
            bool isNumeric = true;
            try
            {
                metric = Convert.ToDouble(pair.Value);
                metric = Math.Round(metric, 4);
            }
            catch
            {
                isNumeric = false;
            }
            string textValue = Convert.ToString(pair.Value);
            if (isNumeric)
            {
                customEvent.AddMetric(pair.Key, metric);
            }
            else if (textValue != string.Empty)
            {
                // Clamping keeps Substring inside short strings; a 300-character value keeps its
                // first 255 characters.
                int length = Math.Min(textValue.Length, 255);
                string value = textValue.Substring(0, length);
                customEvent.AddAttribute(pair.Key, value);
            }
        }
    }
    /// <summary>
    /// Builds one log line listing attributes as &lt;key, value&gt; pairs and metrics with two
    /// decimals, each pair followed by a ", " separator.
    /// </summary>
    private string ConvertCustomEventToLogMessage(CustomEvent customEvent, string eventName)
    {
        string result = "AWS Sending Event \"" + eventName + "\" -- ";
        if (customEvent.AllAttributes.Count > 0)
        {
            result = string.Format("{0}Attributes: ", result);
            foreach (KeyValuePair<string, string> attributePair in customEvent.AllAttributes)
            {
                result = string.Format("{0}<{1}, {2}>, ", result, attributePair.Key, attributePair.Value);
            }
        }
        if (customEvent.AllMetrics.Count > 0)
        {
            result = string.Format("{0}Metrics: ", result);
            foreach (KeyValuePair<string, double> metricPair in customEvent.AllMetrics)
            {
                result = string.Format("{0}<{1}, {2:F2}>, ", result, metricPair.Key, metricPair.Value);
            }
        }
        return result;
    }
    private void LogCustomEventDetails(CustomEvent customEvent, string eventName)
    {
    }
    private void LogMonetizationEventDetails(MonetizationEvent monetizationEvent)
    {
        string message = this.ConvertCustomEventToLogMessage(monetizationEvent, "Monetization");
        message = string.Format("{0}Quantity: {1:F2}, ItemPrice: {2:F2}, ProductId: {3}, ItemPriceFormatted: {4}, Store: {5}, TransactionId: {6}, Currency: {7}", new object[]
        {
            message,
            monetizationEvent.Quantity,
            monetizationEvent.ItemPrice,
            monetizationEvent.ProductId,
            monetizationEvent.ItemPriceFormatted,
            monetizationEvent.Store,
            monetizationEvent.TransactionId,
            monetizationEvent.Currency
        });
    }
    /// <summary>
    /// Builds, fills and records the SDK event; TrackEvent and the purchase handlers merge the
    /// common properties before calling this.
    /// </summary>
    private void SendCustomEvent(string eventName, Dictionary<string, object> parameters)
    {
        if (this.analyticsManager == null)
        {
            return;
        }
        CustomEvent customEvent = new CustomEvent(eventName);
        this.AddParametersToEvent(customEvent, parameters);
        this.LogCustomEventDetails(customEvent, eventName);
        this.analyticsManager.RecordEvent(customEvent);
    }
    /// <summary>
    /// Records a successful purchase both as a Unity Analytics transaction and as an AWS
    /// MonetizationEvent. store_sku, amount_local and local_currency_type are required as string,
    /// int and string, because the direct casts throw otherwise. transactionId, quantity and type
    /// are optional and default to empty, 1 and empty.
    /// </summary>
    private void SendMonetizationEvent(Dictionary<string, object> parameters, Dictionary<string, object> commonParameters)
    {
        if (this.analyticsManager == null)
        {
            return;
        }
        string transactionId = string.Empty;
        try
        {
            transactionId = (string)parameters["transactionId"];
        }
        catch (Exception)
        {
        }
        string analyticsId = (string)parameters["store_sku"];
        // amount_local goes to Unity Analytics unchanged but is divided by 100 for ItemPrice, so
        // 499 becomes 4.99 there.
        int amountLocal = (int)parameters["amount_local"];
        string currency = (string)parameters["local_currency_type"];
        // When the IAP manager has a current purchase, its receipt and signature are attached to
        // the Unity Analytics transaction.
        KFFIAPManager.PendingPurchase currentPurchase = LORNETIASingleton<KFFIAPManager>.Instance.getCurrentPurchase();
        if (currentPurchase != null)
        {
            Analytics.Transaction(analyticsId, (decimal)amountLocal, currency, currentPurchase.m_Receipt, currentPurchase.m_Signature);
        }
        else
        {
            Analytics.Transaction(analyticsId, (decimal)amountLocal, currency);
        }
        MonetizationEvent monetizationEvent = new MonetizationEvent();
        // Quantity stays 1 unless quantity is present as a boxed int; a missing key or a value of
        // another type leaves the default.
        monetizationEvent.Quantity = new double?(1.0);
        try
        {
            monetizationEvent.Quantity = new double?((double)((int)parameters["quantity"]));
        }
        catch (Exception)
        {
        }
        monetizationEvent.ItemPrice = new double?((double)((float)amountLocal / 100f));
        monetizationEvent.ProductId = analyticsId;
        // Only USD is mapped to a symbol; any other currency code, such as EUR, is used as the
        // prefix of ItemPriceFormatted as it stands.
        string currencySymbol = currency;
        if (currency == "USD")
        {
            currencySymbol = "$";
        }
        monetizationEvent.ItemPriceFormatted = currencySymbol + monetizationEvent.ItemPrice.ToString();
        string store = string.Empty;
        try
        {
            store = (string)parameters["type"];
        }
        catch (Exception)
        {
        }
        // Falls back to the transaction_id key only when transactionId was missing, null, empty or
        // not a string.
        if (string.IsNullOrEmpty(transactionId))
        {
            string key = "transaction_id";
            if (parameters.ContainsKey(key))
            {
                try
                {
                    transactionId = (string)parameters[key];
                }
                catch
                {
                }
            }
        }
        monetizationEvent.Store = store;
        monetizationEvent.TransactionId = transactionId;
        monetizationEvent.Currency = currency;
        // Only the common properties become metrics and attributes here; the purchase fields
        // travel in the typed monetization properties set above.
        this.AddParametersToEvent(monetizationEvent, commonParameters);
        this.LogMonetizationEventDetails(monetizationEvent);
        this.analyticsManager.RecordEvent(monetizationEvent);
    }
    /// <summary>
    /// Forwards a copy as attribution_data, then unsubscribes itself with a new delegate for the
    /// same method. That delegate compares equal to the one registered in Subscribe, so later
    /// attribution events are ignored.
    /// </summary>
    protected void TrackGotAttributionData(string name, Dictionary<string, object> parameters)
    {
        Dictionary<string, object> eventParams = new Dictionary<string, object>(parameters);
        this.TrackEvent("attribution_data", eventParams);
        Singleton<LORNETIAAnalyticsManager>.Instance.UnsubscribeEvent("receive_attribution_data", new LORNETIAAnalyticsManager.TrackEventDelegate(this.TrackGotAttributionData));
    }
    /// <summary>
    /// Keeps only external_ip, which must be present because the dictionary indexer throws on a
    /// missing key; TrackAgeGate does the same with age.
    /// </summary>
    protected void TrackGotExternalIP(string name, Dictionary<string, object> parameters)
    {
        Dictionary<string, object> eventParams = new Dictionary<string, object>
        {
            {
                "external_ip",
                parameters["external_ip"]
            }
        };
        this.TrackEvent("external_ip", eventParams);
    }
    public void TrackAgeGate(string name, Dictionary<string, object> parameters)
    {
        Dictionary<string, object> eventParams = new Dictionary<string, object>
        {
            {
                "age",
                parameters["age"]
            }
        };
        this.TrackEvent("age_gate", eventParams);
    }
    /// <summary>
    /// The three ad handlers keep only type and context_of_offer, both required, and resend them
    /// under the name they were subscribed with.
    /// </summary>
    public void TrackAdSurfaced(string name, Dictionary<string, object> parameters)
    {
        Dictionary<string, object> eventParams = new Dictionary<string, object>
        {
            {
                "type",
                parameters["type"]
            },
            {
                "context_of_offer",
                parameters["context_of_offer"]
            }
        };
        this.TrackEvent("ad_surfaced", eventParams);
    }
    public void TrackAdRequested(string name, Dictionary<string, object> parameters)
    {
        Dictionary<string, object> eventParams = new Dictionary<string, object>
        {
            {
                "type",
                parameters["type"]
            },
            {
                "context_of_offer",
                parameters["context_of_offer"]
            }
        };
        this.TrackEvent("ad_request", eventParams);
    }
    public void TrackAdArrived(string name, Dictionary<string, object> parameters)
    {
        Dictionary<string, object> eventParams = new Dictionary<string, object>
        {
            {
                "type",
                parameters["type"]
            },
            {
                "context_of_offer",
                parameters["context_of_offer"]
            }
        };
        this.TrackEvent("ad_arrived", eventParams);
    }
    /// <summary>
    /// Builds session_starts from is_warm_start, renamed is_from_background, plus device and
    /// account details. Booleans and system_memory end up as metrics, for example true as 1. The
    /// platform id and alias stay empty when WPGameCenterManager is absent.
    /// </summary>
    protected void TrackAppStart(string name, Dictionary<string, object> parameters)
    {
        string gAlias = string.Empty;
        string googleId = string.Empty;
        if (WPGameCenterManager.Instance != null)
        {
            googleId = WPGameCenterManager.Instance.GetPlatformID();
            gAlias = WPGameCenterManager.Instance.GetAlias();
        }
        Dictionary<string, object> eventParams = new Dictionary<string, object>
        {
            {
                "is_from_background",
                parameters["is_warm_start"]
            },
            {
                "platform",
                "Android"
            },
            {
                "google_play_services_id",
                googleId
            },
            {
                "google_play_services_alias",
                gAlias
            },
            {
                "asset_bundle",
                KFFLODManager.GetHiLowResFolderName()
            },
            {
                "system_memory",
                SystemInfo.systemMemorySize
            },
            {
                "gpu_name",
                SystemInfo.graphicsDeviceName
            },
            {
                "device_id",
                LORNETIASingleton<LORNETIASegmentationManager>.Instance.GetDeviceToken()
            },
            {
                "user_id",
                LORNETIASingleton<LORNETIASegmentationManager>.Instance.GetUserId()
            },
            {
                "push_enabled",
                KFFCSUtils.IsPushNotificationsEnabled()
            }
        };
        this.TrackEvent("session_starts", eventParams);
    }
    /// <summary>
    /// Same merge as TrackEvent under the fixed name start_purchase; the null-manager check happens
    /// inside SendCustomEvent.
    /// </summary>
    protected void TrackStartPurchase(string eventName, Dictionary<string, object> eventObject)
    {
        Dictionary<string, object> purchaseParams = new Dictionary<string, object>(this.GetCommonProps());
        using (Dictionary<string, object>.KeyCollection.Enumerator enumerator = eventObject.Keys.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                string key = enumerator.Current;
                purchaseParams.Add(key, eventObject[key]);
            }
        }
        this.SendCustomEvent("start_purchase", purchaseParams);
    }
    /// <summary>
    /// Chooses the event name from resultCode, which must be present: Success gives
    /// purchase_success, ReceiptFail gives purchase_receipt_fail, and every other value gives
    /// purchase_fail.
    /// </summary>
    protected void TrackFinishPurchase(string eventName, Dictionary<string, object> eventObject)
    {
        if (this.analyticsManager == null)
        {
            return;
        }
        Dictionary<string, object> purchaseParams = new Dictionary<string, object>(this.GetCommonProps());
        using (Dictionary<string, object>.KeyCollection.Enumerator enumerator = eventObject.Keys.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                string key = enumerator.Current;
                purchaseParams.Add(key, eventObject[key]);
            }
        }
        LORNETIAAnalyticsManager.FinishPurchaseResult finishPurchaseResult = (LORNETIAAnalyticsManager.FinishPurchaseResult)purchaseParams["resultCode"];
        if (finishPurchaseResult == LORNETIAAnalyticsManager.FinishPurchaseResult.Success)
        {
            this.SendCustomEvent("purchase_success", purchaseParams);
            return;
        }
        if (finishPurchaseResult != LORNETIAAnalyticsManager.FinishPurchaseResult.ReceiptFail)
        {
            this.SendCustomEvent("purchase_fail", purchaseParams);
            return;
        }
        this.SendCustomEvent("purchase_receipt_fail", purchaseParams);
    }
    /// <summary>
    /// success must be present as a boxed bool. On success a monetization event is built from
    /// eventObject and the common properties, then payment_success is sent with everything merged;
    /// a failure sends only payment_failure.
    /// </summary>
    protected void TrackPayment(string eventName, Dictionary<string, object> eventObject)
    {
        if (this.analyticsManager == null)
        {
            return;
        }
        Dictionary<string, object> commonProps = new Dictionary<string, object>(this.GetCommonProps());
        // commonProps is kept apart because SendMonetizationEvent adds only common properties as
        // attributes and reads the purchase fields from eventObject itself.
        Dictionary<string, object> paymentParams = new Dictionary<string, object>(commonProps);
        using (Dictionary<string, object>.KeyCollection.Enumerator enumerator = eventObject.Keys.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                string key = enumerator.Current;
                paymentParams.Add(key, eventObject[key]);
            }
        }
        bool success = (bool)paymentParams["success"];
        if (success)
        {
            this.SendMonetizationEvent(eventObject, commonProps);
            this.SendCustomEvent("payment_success", paymentParams);
            return;
        }
        this.SendCustomEvent("payment_failure", paymentParams);
    }
    private const string MONETIZATION_EVENT_NAME = "Monetization";
}
