using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using MisaFen;

public class WeaponLevelDataManager : LevelDataManagerBase<WeaponLevelDataManager, WeaponLevelData>
{
    // The list of params we would like to read into each xp pattern (assuming the pattern is in xpLookUp)
    // We need keys for each type of param the database can store, as we need keys to access xp params and xp mod params
    HashSet<string> xpCurveKeys = new HashSet<string>();
    HashSet<string> xpModifierCurveKeys = new HashSet<string>();
    public HashSet<string> XpCurveKeys { get { return xpCurveKeys; } }
    public HashSet<string> XpModifierCurveKeys { get { return xpModifierCurveKeys; } }

    public WeaponLevelDataManager()
    {
        AddDependency( WeaponDataManager.Instance );
    }

    protected override string BuildFilePath()
    {
        return Path.Combine( "Blueprints", "db_WeaponLevels.json" );
    }

    /// <summary>
    /// Adds per-key curves on top of the default pattern: each registered curve key gets its own
    /// list in level order, turned into running totals below.
    /// </summary>
    protected override void PostLoad()
    {
        // First just do everything the base class tells us to do.
        base.PostLoad();

        // Make sure every xp curve key has a list to fill
        foreach ( string xpKey in DataManagerCore<WeaponLevelDataManager, WeaponLevelData>.Instance.XpCurveKeys )
        {
            if ( !_XPToReachLevel.ContainsKey( xpKey ) )
            {
                _XPToReachLevel[ xpKey ] = new List<int>();
            }
        }

        // For each level data in the database
        foreach ( WeaponLevelData data in DatabaseArray )
        {
            // First, load the X params and push them into their respective lists
            foreach ( string key in DataManagerCore<WeaponLevelDataManager, WeaponLevelData>.Instance.XpCurveKeys )
            {
                if ( data.Params.ContainsKey( key ) && _XPToReachLevel.ContainsKey( key ) )
                {
                    _XPToReachLevel[ key ].Add( ( int ) data.Params[ key ] );
                }
            }

            // Then load the mod params
            foreach ( string key in DataManagerCore<WeaponLevelDataManager, WeaponLevelData>.Instance.XpModifierCurveKeys )
            {
                if ( data.Params.ContainsKey( key ) )
                {
                    if( !_XPModifier.ContainsKey( key ) )
                    {
                        _XPModifier[ key ] = new List<float>();
                    }
                    _XPModifier[ key ].Add( data.Params[ key ] );
                }
            }
        }

        // The data stored in the data assets are absolutes - i.e. level 3 in XP = total XP to get to level 3
        // This system expects incremental values - i.e. level 3 in XP = amount of additional XP to go from level 2 to level 3
        // So we need to iterate and add Xp Patterns to their previous Xp pattern value! :D
        foreach ( string key in DataManagerCore<WeaponLevelDataManager, WeaponLevelData>.Instance.XpCurveKeys )
        {
            if ( !_XPToReachLevel.ContainsKey( key ) )
            {
                continue;
            }
            // Turns per-level values into running totals in place, e.g. 100, 150, 200 become 100,
            // 250, 450.
            for( int i = 1; i < _XPToReachLevel[ key ].Count; ++i )
            {
                _XPToReachLevel[ key ][ i ] = _XPToReachLevel[ key ][ i ] + _XPToReachLevel[key][i-1];
            }
        }
    }

    /// <summary>
    /// Keys should be registered before the table loads; Populate and PostLoad read only keys
    /// present at that time.
    /// </summary>
    public void AddCurveKeys( string _xpKey, string _modKey )
    {
        if ( !xpCurveKeys.Contains( _xpKey ) ) xpCurveKeys.Add( _xpKey );
        if ( !xpModifierCurveKeys.Contains( _modKey ) ) xpModifierCurveKeys.Add( _modKey );
    }

    /// <summary>
    /// Gets the level cap for a weapon.
    /// </summary>
    /// <param name="_weapon"></param>
    /// <returns></returns>
    public int GetLevelCap( WeaponItem _weapon )
    {
        if ( _weapon == null || _weapon.Weapon == null )
        {
            return 1;
        }

        // Set the level cap to be dependent on player level
        int weaponMaxLvl = _weapon.Weapon.MaxLevel;
        return GetLevelCap( false, weaponMaxLvl );
    }

    /// <summary>
    /// Gets the current level for a weapon
    /// </summary>
    /// <param name="_weapon"></param>
    /// <returns></returns>
    public int GetCurrentLevel( WeaponItem _weapon )
    {
        if ( _weapon == null || _weapon.Weapon == null )
        {
            return 1;
        }
        return this.GetLevel( this.GetLevelCap( _weapon ), ( int ) _weapon.Xp, _weapon.Weapon.XpCurve );
    }

    /// <summary>
    /// Unlike the wrestler version, this never looks at inventory XP and always returns the cap.
    /// </summary>
    public int GetMaxLevelWithCurrentInventory( WeaponItem _weapon )
    {
        // Get the absolute max level and default at that level
        int absoluteMaxLvl = GetLevelCap( _weapon );
        int maxLevel = absoluteMaxLvl;

        // Get the max level, default at the plater's current level
        int currentLevel = ( int ) _weapon.Level + 1;

        // If the current level exceeds the max level, then just return the max level
        if ( currentLevel > maxLevel )
        {
            return maxLevel;
        }

        return absoluteMaxLvl;
    }

    public XPLevelData GetLevelData( WeaponItem _weapon )
    {
        return this.GetLevelData( GetLevelCap( _weapon ), ( int ) _weapon.Xp, this.GetCurrentLevel( _weapon ), _weapon.Weapon.XpCurve );
    }
}
