/*
 * Loads the PVP schedule blueprint and folds its rows into seasons. Each row becomes one
 * PVPTournamentEntry with its times converted to UTC, and rows marked "^" attach to the season
 * opened by the row before them. Quest, milestone-reward and leaderboard-reward managers are
 * declared as dependencies because constructing seasons and entries looks data up in all three.
 */
using MisaFen;
using System.Collections.Generic;
using System.IO;

public class PVPScheduleDataManager : DataManager<PVPScheduleDataManager, PVPScheduleData>
{
    public PVPScheduleDataManager()
    {
        AddDependency(MisaFen.DataManagerCore<QuestDataManager, QuestData>.Instance);
        AddDependency(MisaFen.DataManagerCore<PVPMilestoneRewardDataManager, PVPMilestoneRewardData>.Instance);
        AddDependency(MisaFen.DataManagerCore<PVPLeaderboardRewardDataManager, PVPLeaderboardRewardData>.Instance);

        // Just read the time zone info, don't actually use it here.
        if (Singleton<PVPHubController>.HasInstance)
        {
            Singleton<PVPHubController>.Instance.GetPacificTimeZone();
        }
    }

    protected override string BuildFilePath()
    {
        return Path.Combine("Blueprints", "db_PVPSchedule.json");
    }

    /// <summary>
    /// Rows must be ordered season by season. For example, rows "S1", "^", "^", "S2" give season S1
    /// with three entries and season S2 with one.
    /// </summary>
    protected override void ParseRows(List<object> jlist)
    {
        PVPScheduleData schedule = null;
        foreach( var item in jlist )
        {
            var curDictMap = (Dictionary<string, object>)item;
            string seasonId = TFUtils.LoadString(curDictMap, "SeasonID", string.Empty);

            // Any value other than "^", including empty, opens a new season. The first row always
            // opens one, even if it is "^".
            if ( schedule == null || seasonId != "^" )
            {
                string rewardId = TFUtils.LoadString(curDictMap, "LeaderboardRewardTable", string.Empty);
                string seasonName = TFUtils.LoadString(curDictMap, "SeasonDisplayName", string.Empty);

                schedule = new PVPScheduleData( seasonId, seasonName, rewardId );
                AddToDatabase( schedule, curDictMap );
            }

            // The entry is built with time conversion turned on. The season is passed as its
            // parent, which is used for parsing the entry cost.
            var entry = new PVPTournamentEntry(schedule, curDictMap, true);
            schedule.AddTournamentEntry( entry );
        }
    }
}
