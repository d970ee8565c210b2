/*
 * Connects the game's segmentation layer to the Leanplum SDK. Each variable added through the
 * manager is wrapped in a Leanplum Var and kept in a shared singleton cache, so later requests for
 * the same name return the first wrapper. Initialize must run before Start. It picks the native
 * SDK in the editor and the Android SDK on devices, and registers a Started listener. That
 * listener either passes the success flag to the caller's start handler or, if the cache has not
 * initialized, gives the handler to the cache and refetches. Start then sets the app keys and
 * change listeners and opens the session.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MisaFen;
using LeanplumSDK;

/// <summary>
/// Segmentation variable whose value is read on each request from a Leanplum Var defined under the
/// same name and default.
/// </summary>
public class LORNETIALeanplumVariable : LORNETIASegmentationVariable
{
    public Var<string> var;

    public LORNETIALeanplumVariable(string name, string defaultValue)
        : base(name, defaultValue)
    {
        // Each wrapper defines its own Var, and AddVariable's cache check keeps this to one
        // definition per name through the manager.
        var = Var.Define(name, defaultValue);
    }

    protected override string GetValueFromProvider()
    {
        return var.Value;
    }
}

public class LORNETIALeanplumManager : LORNETIASegmentationProvider
{
    /// <summary>
    /// Resolved through the singleton on every access, so every manager instance reads and writes
    /// the same cache.
    /// </summary>
    private LORNETIALeanplumVariableCache variableCache { get { return LORNETIASingleton<LORNETIALeanplumVariableCache>.Instance; } }

    private const string AppID = "YOUR_LEANPLUM_APP_ID";
    private const string ProductionKey = "YOUR_LEANPLUM_PRODUCTION_KEY";
    private const string DevelopmentKey = "YOUR_LEANPLUM_DEVELOPMENT_KEY";

    // SET THIS TO TRUE FOR V2
    public const bool Version2 = true;

    private System.Action<bool> _passedInStartHandler;
    private const string GCMSenderID = "";

    public override Dictionary<string, LORNETIASegmentationVariable> GetAllVariables()
    {
        return variableCache.GetAll();
    }

    /// <summary>
    /// When the name is already cached, varValue is ignored. For example, adding "x" with "a" and
    /// then "x" with "b" returns the first wrapper, whose default stays "a".
    /// </summary>
    public override LORNETIASegmentationVariable AddVariable(string varName, string varValue)
    {
        if (variableCache.Exists(varName))
        {
            return variableCache.GetValue(varName);
        } else
        {
            LORNETIASegmentationVariable newVar = new LORNETIALeanplumVariable(varName, varValue);
            variableCache.Add(varName, newVar);
            return newVar;
        }
    }
    
    /// <summary>
    /// Returns false without touching the SDK when AppID is empty. Otherwise it selects the SDK
    /// implementation, turns off realtime updates in development mode, subscribes the start
    /// listener and returns true.
    /// </summary>
    public override bool Initialize(System.Action<bool> startHandler)
    {
        if (String.IsNullOrEmpty(AppID))
            return false;
        
        if (UnityEngine.Application.isEditor)
        {
            LeanplumFactory.SDK = new LeanplumNative();
        } else
        {
            LeanplumFactory.SDK = new LeanplumAndroid();
            // LORNETIA Note: May need attention since Google recommended to convert to Android Tokens instead of GCM.
            Leanplum.SetGcmSenderId("");
        }

        Leanplum.SetRealtimeUpdatesInDevelopmentModeEnabled(false);

        _passedInStartHandler = startHandler;
        Leanplum.Started += (success) =>
        {
            if (variableCache.Initialized)
            {
                if (_passedInStartHandler != null)
                {
                    // The stored handler is cleared before it is invoked, so the caller's handler
                    // runs at most once even if Started fires again.
                    System.Action<bool> handler = _passedInStartHandler;
                    _passedInStartHandler = null;
                    handler(success);
                }
            } else
            {
                // Refetch the variables if we didn't initialize properly
                variableCache.SetDeferredStartHandler(_passedInStartHandler);
                // On this path the stored handler is handed to the cache and left set here, so it
                // is not consumed by this listener.
                variableCache.Fetch();
            }
        };

        return true;
    }

    /// <summary>
    /// Starts Leanplum with the given user and device ids and sets up the variable change callbacks.
    /// </summary>
    public override void Start(bool isProduction, string userId, string deviceToken, IDictionary<string, object> userAttributes, System.Action changedHandler, System.Action contentDownloadedHandler)
    {

        // The cache is initialized only once per run and receives the same ids and keys that the
        // SDK is given below.
        if (!variableCache.Initialized)
        {
            variableCache.Init(isProduction, userId, deviceToken, AppID, ProductionKey, DevelopmentKey);
        }

        SocketUtilsFactory.Utils = new SocketUtils();
        Leanplum.SetAppVersion(UnityEngine.Application.version);
        // isProduction selects which key pair the session uses; the same AppID is sent in both
        // modes.
        if (isProduction)
        {
            Leanplum.SetAppIdForProductionMode(AppID, ProductionKey);
        } else
        {
            Leanplum.SetAppIdForDevelopmentMode(AppID, DevelopmentKey);
        }
        // Keeps the SDK's helper object alive across scene loads.
        UnityEngine.Object.DontDestroyOnLoad(LeanplumUnityHelper.Instance.gameObject);

        // Null handlers are accepted, because each lambda checks its handler when the event fires.
        // Both listeners are attached before Leanplum.Start is called.
        Leanplum.VariablesChanged += () =>
        {
            if (changedHandler != null)
                changedHandler();
        };
        Leanplum.VariablesChangedAndNoDownloadsPending += () =>
        {
            if (contentDownloadedHandler != null)
                contentDownloadedHandler();
        };

        // The device token doubles as the Leanplum device id and is set before the session starts.
        Leanplum.SetDeviceId(deviceToken);
        Leanplum.Start(userId, userAttributes);
    }

    /// <summary>
    /// The cache refresh runs first with the same callback, then the SDK content fetch. When no
    /// callback is given, the SDK overload without one is used.
    /// </summary>
    public override void ForceContentUpdate(Action callback)
    {
        variableCache.RefreshVariableCache(callback);
        if(callback != null)
            Leanplum.ForceContentUpdate(callback);
        else
            Leanplum.ForceContentUpdate();
    }

    /// <summary>
    /// Thin pass-throughs to the SDK. The Track overloads reorder their arguments, placing value
    /// and info before extras in the SDK call.
    /// </summary>
    public override void SetUserId(string userId) { Leanplum.SetUserId(userId); }
    public override void SetDeviceId(string deviceId) { Leanplum.SetDeviceId(deviceId); }
    public override void SetUserAttributes(Dictionary<string, object> atts) { Leanplum.SetUserAttributes(atts); }
    public override void Track(string property, Dictionary<string, object> extras) { Leanplum.Track(property, extras); }
    public override void Track(string property, Dictionary<string, object> extras, double value) { Leanplum.Track(property, value, extras); }
    public override void Track(string property, Dictionary<string, object> extras, double value, string info) { Leanplum.Track(property, value, info, extras); }
    /// <summary>
    /// Recorded as a "Purchase" event, with the dollar amount as the value and the SKU as the info
    /// string.
    /// </summary>
    public override void TrackPayment(double usDollars, string sku) {
        Leanplum.Track("Purchase", usDollars, sku);
    }
}
