using System;
using MisaFen;

/// <summary>
/// Unity Analytics is used only to carry the player id as its user id; every other property and
/// event is ignored.
/// </summary>
public class WPUnityAnalyticsManager : LORNETIAUnityAnalyticsManager
{
    public WPUnityAnalyticsManager() : base()
    {
    }

    public static WPUnityAnalyticsManager Instance
    {
        get { return ( WPUnityAnalyticsManager )LORNETIAUnityAnalyticsManager.GetInstance( typeof( WPUnityAnalyticsManager ) ); }
    }

    /// <summary>
    /// Empty on purpose so that no events are forwarded to Unity Analytics.
    /// </summary>
    protected override void Subscribe()
    {
    }

    public override void ClearProperty(string name, Type type)
    {
        //Unity analytics does not support un-setting a property

        //Just listen for a player_id reset, and unset our unity analytics player_id only
        if (name == "player_id")
        {
            UnityEngine.Analytics.Analytics.SetUserId(null);
        }
    }

    public override object GetProperty(string name, Type type)
    {
        //Unity analytics does not support getting properties
        return null;
    }

    public override void SetProperty(string name, object value)
    {
        //Separately set our unity userid
        if (name == "player_id")
        {
            // The value must be a string or null, otherwise the cast throws InvalidCastException.
            UnityEngine.Analytics.Analytics.SetUserId((string)value);
        }
    }
}
