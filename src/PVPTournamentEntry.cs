/*
 * Reads one tournament from a blueprint row: its ID and name, start and end times, quest, art
 * paths, milestone and leaderboard rewards, season fields, and entry rules. Times are parsed as
 * text and, when conversion is requested, read as Pacific time and stored as UTC. Missing optional
 * values fall back to defaults or null. The two GetSecondsUntil methods compare the stored times
 * with the server's UTC clock and never return a negative count.
 */
using MisaFen;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class PVPTournamentEntry
{
    /// <summary>
    /// A missing or unrecognized "EntryType" value leaves an entry at Cooldown.
    /// </summary>
    public enum PVPEntryType
    {
        Free,
        Cooldown,
        Paid,
    }

    /// <summary>
    /// Set from the row in the constructor and overwritten when the entry is added to a
    /// PVPScheduleData.
    /// </summary>
    public string SeasonID;

    public PVPTournamentEntry(LoadableData parent, Dictionary<string, object> dict, bool convertTime = false)
    {
        _TournamentID = TFUtils.LoadString(dict, "TournamentID", string.Empty);
        _TournamentName = TFUtils.LoadString(dict, "TournamentDisplayName", string.Empty);

        TimeZoneInfo convertZone = null;
        // Zone names are tried in order, and the loop stops at the first one found; lookup
        // exceptions are swallowed. If none match, the zone comes from the PVPHubController
        // singleton, so that singleton must exist. Without conversion the zone stays null and
        // times are only labeled UTC.
        if (convertTime)
        {
            var zoneNames = new string[] { "America/Los_Angeles", "America_Pacific", @"Pacific Standard Time\Dynamic DST" }; // different platforms use different naming schemes
            for (var i = 0; convertZone is null && i < zoneNames.Length; ++i)
            {
                try
                {
                    convertZone = TimeZoneInfo.FindSystemTimeZoneById(zoneNames[i]);
                }
                catch (Exception)
                {
                    // Could not find our Time Zone so lets go with a fall back method
                }
            }

            if (convertZone is null)
            {
                convertZone = MisaFen.Singleton<PVPHubController>.Instance.GetPacificTimeZone();
            }
        }

        // An empty value stores default(DateTime), which equals DateTime.MinValue. The
        // GetSecondsUntil methods treat that as unset.
        string tempTime = TFUtils.LoadString(dict, "Start", string.Empty);
        if (tempTime == string.Empty)
        {
            _TournamentStartTime = default(DateTime);
        }
        else
        {
            _TournamentStartTime = StringToDateTime(tempTime, convertZone);
        }

        tempTime = TFUtils.LoadString(dict, "End", string.Empty);
        if (tempTime == string.Empty)
        {
            _TournamentEndTime = default(DateTime);
        }
        else
        {
            _TournamentEndTime = StringToDateTime(tempTime, convertZone);
        }

        string questID = TFUtils.LoadString(dict, "QuestID", string.Empty);
        // The quest is looked up at difficulty 0; if none is found, Quest stays null.
        var questObj = DataManagerCore<QuestDataManager, QuestData>.Instance.GetDataWithDifficulty(questID, 0);
        if (questObj != null)
        {
            _Quest = questObj;
        }

        // The prefix is always added, so an empty field still gives the bare "UI/Advertisements/"
        // path.
        _PVPTournamentAdvertisementPrefab = "UI/Advertisements/" + TFUtils.LoadString(dict, "AdvertisementPrefab", string.Empty);
        _EventCarouselID = TFUtils.LoadString(dict, "EventCarousel_ID", string.Empty);

        var artPath = TFUtils.LoadString( dict, "BackgroundArt", null );
        // Missing or empty background and banner names give null instead of a bare folder path.
        // LogoArt passes a default name to LoadString.
        BackgroundArt = string.IsNullOrEmpty( artPath ) ? null : "UI/PVPOTA/" + artPath;
        artPath = TFUtils.LoadString( dict, "BannerArt", null );
        BannerArt = string.IsNullOrEmpty( artPath ) ? null : "UI/PVPOTA/" + artPath;
        artPath = TFUtils.LoadString(dict, "LogoArt", "FrontEnd_EventLogo_Vs");
        LogoArt = string.IsNullOrEmpty( artPath ) ? null : "UI/EventLogos/" + artPath;

        var rewardId = TFUtils.LoadString(dict, "MilestoneRewardTable", String.Empty);
        // If no milestone table matches, MilestoneReward stays null.
        var milestoneReward = DataManagerCore<PVPMilestoneRewardDataManager, PVPMilestoneRewardData>.Instance.GetData(rewardId, true);
        if (milestoneReward != null)
        {
            _MilestoneReward = milestoneReward;
        }

        rewardId = TFUtils.LoadString(dict, "LeaderboardRewardTable", String.Empty);
        _LeaderboardReward = DataManagerCore<PVPLeaderboardRewardDataManager, PVPLeaderboardRewardData>.Instance.GetData(rewardId);

        SeasonID = TFUtils.LoadString(dict, "SeasonID", String.Empty);
        _SeasonName = TFUtils.LoadString(dict, "SeasonDisplayName", String.Empty);
        IsNewSeason = TFUtils.LoadBool(dict, "SeasonNew", false);

        tempTime = TFUtils.LoadString(dict, "SeasonStart", string.Empty);
        if (tempTime == string.Empty)
        {
            _SeasonStartTime = default(DateTime);
        }
        else
        {
            _SeasonStartTime = StringToDateTime(tempTime, convertZone);
        }

        tempTime = TFUtils.LoadString(dict, "SeasonEnd", string.Empty);
        if (tempTime == string.Empty)
        {
            _SeasonEndTime = default(DateTime);
        }
        else
        {
            _SeasonEndTime = StringToDateTime(tempTime, convertZone);
        }

        EntryType = PVPEntryType.Cooldown;
        string temp = TFUtils.LoadString(dict, "EntryType", string.Empty);
        // Enum.IsDefined with a string matches names exactly and case-sensitively, so "Paid"
        // parses while "paid" or "2" stays Cooldown.
        if (!string.IsNullOrEmpty(temp) && Enum.IsDefined(typeof(PVPEntryType), temp))
        {
            EntryType = (PVPEntryType)System.Enum.Parse(typeof(PVPEntryType), temp);
        }

        FreePlayCount = TFUtils.LoadInt(dict, "FreePlayCount", 1);
        // Without a value the cost is "HardCurrency:100". A cost whose currency parses as
        // "Invalid" becomes null, so callers must allow a null cost.
        EntryCurrencyCost = new ItemDataStrings(parent, TFUtils.LoadString(dict, "EntryCurrencyCost", "HardCurrency:100"));
        if (EntryCurrencyCost.CurrencyID == "Invalid")
        {
            EntryCurrencyCost = null;
        }

        // Defaults to 600 seconds, or 10 minutes.
        CooldownTimeInSeconds = TFUtils.LoadInt(dict, "CooldownTime", 600);
    }

    public string TournamentID
    {
        get
        {
            return _TournamentID;
        }
    }

    public string TournamentName
    {
        get
        {
            return _TournamentName;
        }
    }

    public DateTime TournamentStartTime
    {
        get
        {
            return _TournamentStartTime;
        }
    }

    public DateTime TournamentEndTime
    {
        get
        {
            return _TournamentEndTime;
        }
        set
        {
            _TournamentEndTime = value;
        }
    }

    public QuestData Quest
    {
        get
        {
            return _Quest;
        }
    }

    public PVPMilestoneRewardData MilestoneReward
    {
        get
        {
            return _MilestoneReward;
        }
    }

    public PVPLeaderboardRewardData LeaderboardReward
    {
        get
        {
            return _LeaderboardReward;
        }
    }

    public string PVPTournamentAdvertisementPrefab
    {
        get
        {
            return _PVPTournamentAdvertisementPrefab;
        }
    }

    public string EventCarouselID
    {
        get
        {
            return _EventCarouselID;
        }
    }

    public bool IsNewSeason
    {
        get;
        private set;
    }

    public string SeasonName
    {
        get
        {
            return _SeasonName;
        }
    }

    public DateTime SeasonStartTime
    {
        get
        {
            return _SeasonStartTime;
        }
    }

    public DateTime SeasonEndTime
    {
        get
        {
            return _SeasonEndTime;
        }
    }

    public string BackgroundArt
    {
        get; private set;
    }

    public string BannerArt
    {
        get; private set;
    }

    public string LogoArt
    {
        get; private set;
    }

    public PVPEntryType EntryType
    {
        get; private set;
    }

    public int FreePlayCount
    {
        get; private set;
    }

    public ItemDataStrings EntryCurrencyCost
    {
        get; private set;
    }

    public int CooldownTimeInSeconds
    {
        get; private set;
    }

    /// <summary>
    /// DateTime.Parse throws FormatException on unreadable text, and that exception escapes the
    /// constructor.
    /// </summary>
    private DateTime StringToDateTime(string s, TimeZoneInfo zone)
    {
        // With a zone, the text is read as local time in that zone and converted to UTC; for
        // example, 10:00 in Pacific standard time becomes 18:00 UTC. Without a zone, the parsed
        // value is only labeled UTC. Parsing uses the invariant culture.
        return (zone != null) ? TimeZoneInfo.ConvertTime( DateTime.Parse( s, CultureInfo.InvariantCulture ), zone, TimeZoneInfo.Utc ) : DateTime.SpecifyKind(DateTime.Parse(s, CultureInfo.InvariantCulture), DateTimeKind.Utc);
    }

    /// <summary>
    /// Returns the seconds left before the start, or 0 once it has started. For example, a start 90
    /// s ahead gives 90, and one 30 s past gives 0. When both start and end are MinValue, the
    /// result is 0.
    /// </summary>
    public double GetSecondsUntilTournamentStart()
    {
        DateTime now = MisaFen.TFUtils.ServerTimeUtc;
        if (TournamentStartTime == TournamentEndTime && TournamentStartTime == DateTime.MinValue)
        {
            // No start or end is set, always active for F2P
        }
        else
        {
            double secondsToStart = (TournamentStartTime - now).TotalSeconds;
            if (secondsToStart > 0) // It hasn't started
            {
                return secondsToStart;
            }
        }

        return 0.0;
    }

    /// <summary>
    /// Returns the seconds left before the end, or 0 once the end has passed or when the end is
    /// MinValue. For example, an end 120 s ahead gives 120.
    /// </summary>
    public double GetSecondsUntilTournamentEnd()
    {
        DateTime now = MisaFen.TFUtils.ServerTimeUtc;
        if (TournamentEndTime == TournamentEndTime && TournamentEndTime == DateTime.MinValue)
        {
            // No start or end is set, always active for F2P
        }
        else
        {
            double secondsToStart = (TournamentEndTime - now).TotalSeconds;
            if (secondsToStart > 0)
            {
                return secondsToStart;
            }
        }

        return 0.0;
    }

    /// <summary>
    /// The backing fields are set only in the constructor; TournamentEndTime is the only one with a
    /// public setter.
    /// </summary>
    private string _TournamentID;
    private string _TournamentName;
    private DateTime _TournamentStartTime;
    private DateTime _TournamentEndTime;
    private QuestData _Quest;
    private PVPMilestoneRewardData _MilestoneReward;
    private PVPLeaderboardRewardData _LeaderboardReward;
    private string _PVPTournamentAdvertisementPrefab;
    private string _EventCarouselID;

    private string _SeasonName;
    private DateTime _SeasonStartTime;
    private DateTime _SeasonEndTime;
};
