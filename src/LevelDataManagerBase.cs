using System;
using System.Collections.Generic;
using UnityEngine;
using MisaFen;

/// <summary>
/// Base class for level data that works with XP and Credits. 
/// Requires derived classes to be singleton database handlers
/// </summary>
/// <typeparam name="T">Class Type</typeparam>
/// <typeparam name="U">Database Entry Type</typeparam>
public abstract class LevelDataManagerBase<T, U> : DataManager<T, U> where T : DataManager<T, U> where U : JaegerLevelData
{
    /// <summary>
    /// Key to look up the the default xp/xpmod pattern.
    /// Same as DataManagerCore.DATABASE_KEY, but to make it clear what this is for and since it will never change, saving us a function call on DataManagerCore.
    /// </summary>
    public const string DEFAULT_PATTERN_KEY = "default";

    /// <summary>
    /// Look up a pattern by key to get a list of all xp values required to reach the indexed level.
    /// </summary>
    protected Dictionary<string, List<int>> _XPToReachLevel = new Dictionary<string, List<int>>();

    /// <summary>
    /// Look up a pattern by key to get a list of all xp modifiers for the indexed level.
    /// </summary>
    protected Dictionary<string, List<float>> _XPModifier = new Dictionary<string, List<float>>();

    protected LevelDataManagerBase()
    {
    }

    private int CompareLevel( JaegerLevelData a, JaegerLevelData b )
    {
        return a.Level.CompareTo( b.Level );
    }

    /// <summary>
    /// Builds the default pattern: after sorting by level, entry i of _XPToReachLevel is the
    /// running XP total up to row i, e.g. rows of 100, 150, 200 give 100, 250, 450.
    /// </summary>
    protected override void PostLoad()
    {
        // Clear dictionary with cached data if there was any
        _XPToReachLevel.Clear();

        // Ensure the list is sorted properly by level to build the result pattern
        _XPModifier.Clear();
        _XPModifier[ DEFAULT_PATTERN_KEY ] = new List<float>();
        // Sorting must come before the sums, otherwise the running totals would follow file order.
        DatabaseArray.Sort( CompareLevel );

        // Concurrently build arrays representing how much xp is needed to reach an index/level, as well as the xp/currency modifier per level
        List<int> xpToNxtLvl = new List<int>();
        int sumXp = 0;
        foreach( U dbEntry in DatabaseArray )
        {
            sumXp += dbEntry.XPToNextLevel;
            xpToNxtLvl.Add( sumXp );
            _XPModifier[ DEFAULT_PATTERN_KEY ].Add( dbEntry.SCPerXPRatio );
        }

        // Add the arrays to their respecive dictionaries with their keys
        _XPToReachLevel.Add( DEFAULT_PATTERN_KEY, xpToNxtLvl );
    }

    public override void Unload()
    {
        base.Unload();
        _XPToReachLevel.Clear();
    }

    /// <summary>
    /// Level 2 reads index 0, so with 100, 250, 450 level 3 needs 250 and any level past the table
    /// returns 450.
    /// </summary>
    public int GetXPToReachLevel( int level, string pattern = DEFAULT_PATTERN_KEY )
    {
        // Levels 0 and 1 don't need XP to reach (default 0)
        if( level < 2 )
        {
            return 0;
        }

        // Ensure a valid pattern is provided - default to default if there is an error
        if ( !_XPToReachLevel.ContainsKey( pattern ) )
        {
            pattern = DEFAULT_PATTERN_KEY;
        }

        // Clamp the index of the dictionary (there is no 1 index, starts from 2)
        int index = Mathf.Clamp( level - 2, 0, _XPToReachLevel[ pattern ].Count - 1 );
        int xp = _XPToReachLevel[ pattern ][ index ];

        return xp;
    }

    /// <summary>
    /// Gets the level from an xp amount given the pattern that was loaded from the database.
    /// </summary>
    /// <param name="xp"></param>
    /// <param name="pattern"></param>
    /// <returns></returns>
    public int GetLevelAtXP( int xp, string pattern = DEFAULT_PATTERN_KEY )
    {
        // Ensure a valid pattern is provided - default to default if there is an error
        if ( !_XPToReachLevel.ContainsKey( pattern ) )
        {
            pattern = DEFAULT_PATTERN_KEY;
        }

        for ( int i = 0; i < _XPToReachLevel[ pattern ].Count; i++ )
        {
            if ( xp < _XPToReachLevel[ pattern ][ i ] )
            {
                return ( i + 1 );
            }
        }
        return _XPToReachLevel[ pattern ].Count + 1;
    }

    /// <summary>
    /// Get the current level given the max level cap as well as the pattern
    /// </summary>
    /// <param name="_levelCap"></param>
    /// <param name="_xp"></param>
    /// <param name="pattern"></param>
    /// <returns></returns>
    protected int GetLevel( int _levelCap, int _xp, string pattern = DEFAULT_PATTERN_KEY )
    {
        // Xp values below 0 are automatically level 1
        if ( _xp < 0 )
        {
            return 1;
        }

        // Ensure a valid pattern is provided - default to default if there is an error
        if ( !_XPToReachLevel.ContainsKey( pattern ) )
        {
            pattern = DEFAULT_PATTERN_KEY;
        }

        // Calculate the level for the given level cap
        for ( int i = 2; i <= _levelCap; i++ )
        {
            if ( _xp < GetXPToReachLevel( i, pattern ) )
            {
                return ( i - 1 );
            }
        }

        return _levelCap;
    }

    /// <summary>
    /// Get the max level of a character/weapon given their bot status and max level cap
    /// </summary>
    /// <param name="_isBot"></param>
    /// <param name="_maxLevel"></param>
    /// <returns></returns>
    protected int GetLevelCap( bool _isBot, int _maxLevel )
    {
        // First find the hard cap (default = 150, otherwise whatever we can find from the XP Table assuming the table has entries, no point if there are no entries)
        int hardCap = 150;
        List<XPTableData> xpTable = XPTableDataManager.Instance.GetDatabase();
        if ( xpTable.Count > 0 )
        {
            hardCap = xpTable[ 0 ].GetMaxLevel();
        }

        // BOTS level align with the player's player level (not bot's player level), and not the levels in the rank progression!
        // At top-most brackets, bot's XPs are candped at 150 rather than going on forever - for limiting how crazy the bots can get
        int playerLevel = hardCap;
        if ( !_isBot && PlayerInfoScript.Instance.SaveData.PlayerData.RankXpLevelData != null )
        {
            playerLevel = PlayerInfoScript.Instance.SaveData.PlayerData.RankXpLevelData.mCurrentLevel;
        }

        // Cap the level on the grace progression cap - this is the level cap before we start weaning off the player from the grace progression XP
        int gracePrgoressionMaxLevel = MiscParams.JaegerLevelGraceProgressionCap;
        int maxLevelInTable = Mathf.Min( _maxLevel, DatabaseArray.Count ); // Table could have less levels than level max

        return Mathf.Clamp( playerLevel, gracePrgoressionMaxLevel, Mathf.Min(hardCap, maxLevelInTable) );
    }

    /// <summary>
    /// Calculate in XP needed to increase level
    /// </summary>
    /// <param name="currentXP"></param>
    /// <param name="toLevel"></param>
    /// <param name="pattern"></param>
    /// <returns></returns>
    public int CalcLevelUpXPCost( int currentXP, int toLevel, string pattern = DEFAULT_PATTERN_KEY )
    {
        int diff = GetXPToReachLevel( toLevel, pattern ) - currentXP;
        return Mathf.Max( 0, diff );
    }

    /// <summary>
    /// Calculate the amount of soft currency needed to buy X xp, given the current XP
    /// </summary>
    /// <param name="currentXP"></param>
    /// <param name="xpInCurrency"></param>
    /// <param name="xp_pattern"></param>
    /// <param name="mod_pattern"></param>
    /// <returns></returns>
    public int CalcSCCostForXP( int currentXP, int xpInCurrency, string xp_pattern = DEFAULT_PATTERN_KEY, string mod_pattern = DEFAULT_PATTERN_KEY )
    {
        if ( xpInCurrency <= 0 )
        {
            return 0;
        }

        // Set up what we need for the simulation loop
        int targetXP = currentXP + xpInCurrency;
        int level = GetLevelAtXP( currentXP, xp_pattern );
        int simXP = currentXP;
        float cost = 0f;

        // Ensure a valid pattern is provided - default to default if there is an error
        if ( !_XPModifier.ContainsKey( mod_pattern ) )
        {
            mod_pattern = DEFAULT_PATTERN_KEY;
        }

        // Get the modifier map
        List<float> modMap = _XPModifier[ mod_pattern ];

        // Simulate XP Gain
        if ( modMap != null )
        {
            // The simulation stops once the level passes the modifier count, so XP bought beyond
            // the table adds no cost.
            while ( simXP < targetXP && level <= modMap.Count )
            {
                // The end delta (how much XP this loop iteration will up to)
                // Cant overflow with targetXP
                int prevXp = simXP;
                simXP = Mathf.Min( targetXP, GetXPToReachLevel( level + 1, xp_pattern ) );

                // How much XP will be gained in this level
                int dXp = simXP - prevXp;

                // The multiplier gotten from the level
                float mod = modMap[ level - 1 ];

                // Accumulate cost
                cost += ( dXp * mod );

                // Move up a level
                ++level;
            }
        }

        return Mathf.FloorToInt( cost );
    }

    /// <summary>
    /// Gets the ratio of how full the xp bar should be
    /// </summary>
    public float GetFillRatio( int _currentXp, string pattern = DEFAULT_PATTERN_KEY )
    {
        int currentLevel = GetLevelAtXP( _currentXp, pattern );
        int prvLvl = GetXPToReachLevel( currentLevel, pattern );
        int fullForLevel = GetXPToReachLevel( currentLevel + 1, pattern ) - prvLvl;
        int xpInLevel = _currentXp - prvLvl;
        if ( fullForLevel <= 0 )
        {
            return 1f;
        }
        return ( float ) xpInLevel / ( float ) fullForLevel;
    }

    protected XPLevelData GetLevelData( int _levelCap, int _xp, int _currentLevel, string pattern = DEFAULT_PATTERN_KEY )
    {
        XPLevelData currLevelData = new XPLevelData();

        currLevelData.mCurrentXP = _xp;
        currLevelData.mCurrentLevel = _currentLevel;
        currLevelData.mXPToReachCurrentLevel = GetXPToReachLevel( currLevelData.mCurrentLevel, pattern );
        currLevelData.mMaxLevel = _levelCap;
        currLevelData.mIsAtMaxLevel = ( currLevelData.mCurrentLevel >= _levelCap );

        // At max level the remaining and pass XP are set to Int32.MaxValue as sentinels, and the
        // bar is shown full.
        if ( currLevelData.mIsAtMaxLevel )
        {
            currLevelData.mXPToPassCurrentLevel = Int32.MaxValue;
            currLevelData.mRemainingXPToLevelUp = Int32.MaxValue;
            currLevelData.mTotalXPInCurrentLevel = currLevelData.mXPToReachCurrentLevel - GetXPToReachLevel( currLevelData.mCurrentLevel - 1, pattern );
            currLevelData.mXPEarnedWithinCurrentLevel = currLevelData.mTotalXPInCurrentLevel;
            currLevelData.mPercentThroughCurrentLevel = 1f;
        }
        else
        {
            currLevelData.mXPToPassCurrentLevel = GetXPToReachLevel( currLevelData.mCurrentLevel + 1, pattern );
            currLevelData.mTotalXPInCurrentLevel = currLevelData.mXPToPassCurrentLevel - currLevelData.mXPToReachCurrentLevel;
            currLevelData.mRemainingXPToLevelUp = currLevelData.mXPToPassCurrentLevel - currLevelData.mCurrentXP;
            currLevelData.mXPEarnedWithinCurrentLevel = currLevelData.mCurrentXP - currLevelData.mXPToReachCurrentLevel;
            currLevelData.mPercentThroughCurrentLevel = Mathf.Clamp01( ( float ) ( currLevelData.mCurrentXP - currLevelData.mXPToReachCurrentLevel ) / ( float ) currLevelData.mTotalXPInCurrentLevel );
            // Only filled below max level, so it keeps its default at max level.
            currLevelData.mXPToReachMaxLevel = GetXPToReachLevel( currLevelData.mMaxLevel, pattern ) - currLevelData.mCurrentXP;
        }

        return currLevelData;
    }
}
