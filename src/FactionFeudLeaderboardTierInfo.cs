using UnityEngine;
using System;

public class FactionFeudLeaderboardTierInfo
{
    //Public declarations
    /// <summary>
    /// The faction name from the API call.
    /// </summary>
    public string factionName { get; private set; }

    /// <summary>
    /// The number of people who are in your faction from the API call.
    /// </summary>
    public int memberCount { get; private set; }

    /// <summary>
    /// The maximum number of members you can have in your faction from the API call.
    /// </summary>
    public int memberCountTotal { get; private set; }

    /// <summary>
    /// The rank placement your faction achieved during this battle. Used for trophy data.
    /// </summary>
    public int factionRank { get; private set; }

    /// <summary>
    /// The level of your faction from the API call.
    /// </summary>
    public int factionLevel { get; private set; }

    /// <summary>
    /// The faction's current war score from the API call. Used for trophy data.
    /// </summary>
    public int factionWarScore { get; private set; }

    /// <summary>
    /// The name of the faction image from the API call.
    /// </summary>
    public string factionImageName { get; private set; }

    /// <summary>
    /// Sets every field except factionImageName, which stays null.
    /// </summary>
    public void DebugPopulate(string newName, int newCount, int newTotal, int newRank, int newLevel, int newScore)
    {
        factionName = newName;
        memberCount = newCount;
        memberCountTotal = newTotal;
        factionRank = newRank;
        factionLevel = newLevel;
        factionWarScore = newScore;
    }

    /// <summary>
    /// Fills only the name and a member count from 1 to 5; the int overload of Random.Range
    /// excludes the upper bound 6. Every other field keeps its default of 0 or null.
    /// </summary>
    public void Populate()
    {
        factionName = "FACTION NAME";
        memberCount = UnityEngine.Random.Range(1, 6);
    }
}
