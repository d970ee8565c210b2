using UnityEngine;
using System.IO;
using MisaFen;


public class JaegerLevelDataManager : LevelDataManagerBase<JaegerLevelDataManager, JaegerLevelData>
{
    public JaegerLevelDataManager()
    {
    }

    protected override string BuildFilePath()
    {
        return Path.Combine( "Blueprints", "db_JaegerLevels.json" );
    }

    /// <summary>
    /// Gets the Current level of a wrestler
    /// </summary>
    public int GetCurrentLevel( WrestlerItem wrestler )
    {
        if ( wrestler == null )
        {
            return 1;
        }
        return this.GetLevel( this.GetLevelCap( wrestler ), ( int ) wrestler.Xp );
    }

    /// <summary>
    /// Gets the max level of a wrestler (dependent on player level)
    /// </summary>
    public int GetLevelCap( WrestlerItem wrestler )
    {
        if ( wrestler == null )
        {
            return 1;
        }
        return this.GetLevelCap( wrestler.IsBot, wrestler.MaxLevel );
    }

    public XPLevelData GetLevelData( WrestlerItem wrestler )
    {
        return this.GetLevelData( this.GetLevelCap( wrestler ), ( int ) wrestler.Xp, this.GetCurrentLevel( wrestler ) );
    }

    /// <summary>
    /// Uses the XP value of all XP currencies the player owns to find the highest level reachable
    /// from the wrestler's current XP, never above the cap.
    /// </summary>
    public int GetMaxLevelWithCurrentInventory( WrestlerItem wrestler )
    {
        // Get the absolute max level and default at that level
        int absoluteMaxLvl = GetLevelCap( wrestler );
        int maxLevel = absoluteMaxLvl;

        // Get the max level, default at the plater's current level
        int currentLevel = wrestler.Level + 1;

        // If the current level exceeds the max level, then just return the max level
        if ( currentLevel > maxLevel )
        {
            return maxLevel;
        }

        // Get the player's XP, convert it into an equivalent value for the hero
        int xp = PlayerInfoScript.Instance.SaveData.ResourcesData.GetXPValueOfAllXPCurrencies();

        // Controls the increase of the 'current level', tries to find the level the player can go up to
        while ( currentLevel <= maxLevel )
        {
            // Calculate the difference in xp
            int diff = this.GetXPToReachLevel( currentLevel ) - ( int ) wrestler.Xp;
            // Find the first level where the player's xp is not enough to increase the hero's xp beyond - given we're checking every level, the thing we find is the level the player's XP cant exceed
            if ( xp < diff )
            {
                return currentLevel - 1;
            }
            // Next level!
            ++currentLevel;
        }

        // If you get this far, the player can level the hero to max
        return absoluteMaxLvl;
    }
}
