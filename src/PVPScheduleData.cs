/*
 * Groups the tournament entries of one PVP season under a season ID, a display name and a
 * leaderboard reward. The season's start and end are read from its first and last entries.
 */
using System;
using MisaFen;
using System.Collections.Generic;
using UnityEngine;

[Obsolete( "PVPScheduleData is no longer necessary because all the season data is in PVPTournamentEntry. Also, it shouldn't be reading the PVP schedule blueprints." )]
public class PVPScheduleData : MisaFen.LoadableData
{
    /// <summary>
    /// The reward is looked up by ID at construction time, so the reward data manager must already
    /// be loaded.
    /// </summary>
    public PVPScheduleData(string seasonId, string seasonName, string rewardId)
    {
        ID = seasonId;
        _SeasonName = seasonName;
        _LeaderboardReward = MisaFen.DataManagerCore<PVPLeaderboardRewardDataManager, PVPLeaderboardRewardData>.Instance.GetData(rewardId);
    }

    public string SeasonName
    {
        get
        {
            return _SeasonName;
        }
    }

    public List<PVPTournamentEntry> Tournaments
    {
        get
        {
            return _Entries;
        }
    }

    /// <summary>
    /// Uses the first entry in insertion order, not the earliest time. With no entries, the list
    /// indexer throws ArgumentOutOfRangeException.
    /// </summary>
    public DateTime SeasonStartTime
    {
        get
        {
            return Tournaments[0].TournamentStartTime;
        }
    }

    public DateTime SeasonEndTime
    {
        get
        {
            return Tournaments[Tournaments.Count - 1].TournamentEndTime;
        }
    }

    public override void Populate(Dictionary<string, object> dict)
    {
    }

    /// <summary>
    /// Overwrites the SeasonID that the entry read from its own row, so every entry carries this
    /// season's ID.
    /// </summary>
    public void AddTournamentEntry(PVPTournamentEntry entry)
    {
        _Entries.Add(entry);
        entry.SeasonID = ID;
    }

    private string _SeasonName;
    private PVPLeaderboardRewardData _LeaderboardReward;
    private List<PVPTournamentEntry> _Entries = new List<PVPTournamentEntry>();
}
