/*
 * Starts the DeltaDNA SDK from an XML configuration resource and forwards analytics events to it.
 * Initialize reads the player id from the session, deserializes the "ddna_configuration" text
 * asset into a Configuration, forces the live environment, installs a timestamp function and
 * starts the SDK under that id. Subscribe attaches two handlers to the central analytics manager:
 * "sys.iap" builds a DeltaDNA Transaction, and "receive_attribution_data" reshapes attribution
 * fields into an "adjustAttribution" event. Every handler records through the DDNA singleton, so
 * it relies on the SDK started in Initialize.
 */
#region References

using DeltaDNA;
using MisaFen;
using System;
using System.Xml;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

#endregion

public class LORNETIADeltaDNAManager : LORNETIAAnalyticsService<LORNETIADeltaDNAManager>
{
    #region Enums

    /// <summary>
    /// On which data center will the DeltaWhale events be sent
    /// </summary>
    public enum Environment
    {
        development,
        live
    }

    #endregion

    #region Methods

    /// <summary>
    /// Initializes the service
    /// </summary>
    protected override void Initialize()
    {
        // The player id is read before the configuration is loaded and becomes the SDK user id
        // passed to StartSDK.
        string userId = MisaFen.Singleton<SessionManager>.Instance.theSession.ThePlayer.playerId;

        // Load XML file instead of hard-coding it in our scripts
        TextAsset configurationDataset = Resources.Load<TextAsset>("ddna_configuration");

        // When the resource is missing, the method returns before StartSDK, so this service never
        // starts the SDK.
        if (configurationDataset == null)
        {
            return;
        }

        Configuration configuration = null;

        using (StringReader reader = new StringReader(configurationDataset.text))
        using (XmlReader xmlReader = XmlReader.Create(reader))
        {
            // The explicit root name lets XML whose root element is <configuration> map onto
            // Configuration, whatever root name the class itself declares.
            XmlSerializer serializer = new XmlSerializer(typeof(Configuration), new XmlRootAttribute("configuration"));
            configuration = serializer.Deserialize(xmlReader) as Configuration;
        }

        // Use this so we can track Live server only
        Environment targetEnvironment = Environment.live;

        // The enum values are development = 0 and live = 1, so this sets environmentKey to 1 and
        // overrides any value read from the XML.
        configuration.environmentKey = (int)targetEnvironment;

        // The timestamp function is installed before StartSDK. It is a lambda, so it reads the
        // time again for each event instead of capturing it once.
        DeltaDNA.Singleton<DDNA>.Instance.SetTimestampFunc(() => TFUtils.ServerTimeUtc);
        DeltaDNA.Singleton<DDNA>.Instance.StartSDK(configuration, userId);
    }

    protected override void Subscribe()
    {
        LORNETIAAnalyticsManager analyticsManager = MisaFen.Singleton<LORNETIAAnalyticsManager>.Instance;
        analyticsManager.SubscribeEvent("sys.iap", TrackPayment);
        analyticsManager.SubscribeEvent("receive_attribution_data", TrackAdjustAttributionData);
    }

    /// <summary>
    /// Received an event to log
    /// </summary>
    public override void TrackEvent(string name, Dictionary<string, object> parameters)
    {
        // Events are passed straight through to the SDK. TrackAdjustAttributionData also records
        // through this method.
        DeltaDNA.Singleton<DDNA>.Instance.RecordEvent(name, parameters);
    }

    public override void SetProperty(string name, object value)
    {
        throw new NotImplementedException();
    }

    public override object GetProperty(string name, Type type)
    {
        throw new NotImplementedException();
    }

    public override void ClearProperty(string name, Type type)
    {
        throw new NotImplementedException();
    }

    public void TrackPayment(string name, Dictionary<string, object> parameters)
    {
        bool success = TFUtils.LoadBool(parameters, "success", false);
        // A missing "success" key defaults to false, so the transaction is dropped.
        if (!success) return;  // only tracks successful transaction

        string special = TFUtils.LoadString(parameters, "special", string.Empty);
        string specialId = TFUtils.LoadString(parameters, "special_id", string.Empty);

        string gameSku = TFUtils.LoadString(parameters, "game_sku", string.Empty);
        string sku = TFUtils.LoadString(parameters, "store_sku", string.Empty);

        string paymentId = TFUtils.LoadString(parameters, "payment_id", string.Empty);


        string localCurrencyType = TFUtils.LoadString(parameters, "local_currency_type", string.Empty);
        // "amount_local" is read as an integer and defaults to 0 when absent.
        int amountLocal = TFUtils.LoadInt(parameters, "amount_local", 0);

        string receipt = TFUtils.LoadString(parameters, "receipt", string.Empty);
        string receiptSignature = TFUtils.LoadString(parameters, "signature", string.Empty);

        // The transaction name comes from "special". The first Product is empty and the second
        // carries the local currency and amount. The product id falls back from special_id to
        // game_sku to store_sku. Example: special_id "", game_sku "g1" and store_sku "s1" give
        // "g1".
        Transaction transaction = new Transaction(special, "PURCHASE", new Product(), new Product().SetRealCurrency(localCurrencyType, amountLocal))
                                                 .SetProductId(string.IsNullOrEmpty(specialId) ? (string.IsNullOrEmpty(gameSku) ? sku : gameSku) : specialId);

        // This build targets the Android store
        bool? isIphone = false;

        // iPhone
        if (isIphone == true)
        {
            transaction.SetServer("APPLE")
                       .SetTransactionId(paymentId)
                       .SetReceipt(receipt);
        }
        // Android
        else if (isIphone == false)
        {
            // The Google branch attaches the receipt and its signature. The Apple branch attaches
            // payment_id as the transaction id instead of a signature.
            transaction.SetServer("GOOGLE")
                       .SetReceiptSignature(receiptSignature)
                       .SetReceipt(receipt);
        }

        DeltaDNA.Singleton<DDNA>.Instance.RecordEvent(transaction);
    }

    protected void TrackAdjustAttributionData(string name, Dictionary<string, object> parameters)
    {
        // Trigger the current supported attributes the DNA dashboard used to track.
        var payload = new Dictionary<string, object>
        {
            { "acquisitionChannel", Utils.GetOrDefault(parameters, "network", string.Empty) },

            { "adjAttrActivityKind", "UNKNOWN"                                              },
            { "adjAttrAdgroup",      Utils.GetOrDefault(parameters, "adgroup", string.Empty) },
            { "adjAttrCampaign",     Utils.GetOrDefault(parameters, "campaign", string.Empty) },
            { "adjAttrCreative",     Utils.GetOrDefault(parameters, "creative", string.Empty) },
            { "adjAttrNetwork",      Utils.GetOrDefault(parameters, "network", string.Empty) },
            { "adjAttrTrackerName",  Utils.GetOrDefault(parameters, "trackerName", string.Empty) },
            { "adjAttrTrackerToken", Utils.GetOrDefault(parameters, "trackerToken", string.Empty) },
        };

        // The payload goes through TrackEvent, so it is recorded as a DeltaDNA event named
        // "adjustAttribution".
        TrackEvent("adjustAttribution", payload);
    }

    #endregion
}
