using System.Collections.Generic;
using UnityEngine;
using MisaFen;

/// <summary>
/// Weapon level specific XP table data
/// </summary>
public class WeaponLevelData : JaegerLevelData
{
    /// <summary>
    /// All the dynamic parameters that are read for this level
    /// Use the KEY strings defined in C# fields in WeaponLevelDataManager
    /// </summary>
    public Dictionary<string, float> Params { get; protected set; }

    public WeaponLevelData() { }

    /// <summary>
    /// Every registered curve key gets a value per row; a missing curve column falls back to this
    /// row's xp, and a missing modifier column to its r value.
    /// </summary>
    public override void Populate( Dictionary<string, object> dict )
    {
        base.Populate( dict );

        // Only created when null, so a repeated Populate overwrites keys but keeps keys that are
        // no longer registered.
        if( Params == null )
        {
            Params = new Dictionary<string, float>();
        }

        // Parse X key values
        foreach( string key in WeaponLevelDataManager.Instance.XpCurveKeys )
        {
            Params[ key ] = TFUtils.LoadFloat( dict, key, XPToNextLevel );
        }

        // Parse mod key values
        foreach( string key in WeaponLevelDataManager.Instance.XpModifierCurveKeys )
        {
            Params[ key ] = TFUtils.LoadFloat( dict, key, SCPerXPRatio );
        }
    }
}
