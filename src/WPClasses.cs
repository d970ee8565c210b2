/*
 * Plain data holders for server data about opponents, tournaments, leaderboards, battles and grab
 * bags, plus a notification hierarchy. The grab bag classes read their fields from a dictionary in
 * the constructor, with defaults for most missing keys. Notifications are built by
 * WPNotification.Create<T>, which constructs T and calls its Parse override. Each override calls
 * its parent's Parse, which sets the type, id and timestamp, and returns false if that fails;
 * Create returns null on false. Each NotifyType value also encodes its category in the thousands.
 */
using System;
using System.Collections.Generic;
using MisaFen;

/// <summary>
/// Minimal ID and level pair, used for an opponent wrestler's cards.
/// </summary>
public class WPOpponentItemInfo
{
    public string ID;
    public int level;
}

public class WPOpponentWrestlerData
{
	public string ID;
	public int level;

	public WPOpponentItemInfo[] cards;
    /**
     * True if gear slot is unlocked, false otherwise
     * gearSlots.length should equal to ItemDataConfig.MAX_GEAR_SLOTS
     */
    public bool[] gearSlots;
	public int gearLevel;
	
	public Trainer[] trainers;

	public string skinVisualID;
	public int skinBoostCount;

	public WeaponItem[] weapons;

	public WrestlerItem wrestlerItem;
}

/// <summary>
/// An opponent player and its wrestlers; numWrestlers is a separate field and is not derived from
/// wrestlerData.
/// </summary>
public class WPOpponentData
{
	public string ID;
	public string playerName;
	public int numWrestlers;
	public string currentLeagueName;
	public int talent;
	public int rankpointWinDelta;
	public int rankpointLoseDelta;
	public int elo;

	public WPOpponentWrestlerData[] wrestlerData;
}


public class WPTournament
{
	public string ID;
	public int rank;
	public DateTime startTime;
	public DateTime endTime;
}

public class WPLeaderboard
{
	public List<WPLeaderboardEntry> leaderboard;
	public int myrank;
}

public class WPLeaderboardEntry
{
	public string playername;
	public string alliancename;
	public int rankpoint;
	public int rankpointdelta;
	public int rank;
	public string currentleague;

    public string playerId;
    public string allianceId;
}

public class WPBattleLog
{
    public WPBattleLog()
    {
    }

    public void AddEntry(WPBattleLogEntry entry)
    {
        // Entries stays null until the first AddEntry, so readers of a log that never got an entry
        // see null rather than an empty list.
        if (Entries == null) Entries = new List<WPBattleLogEntry>();

        Entries.Add(entry);
    }


    public List<WPBattleLogEntry> Entries { get; private set; }
}

public class WPBattleLogEntry
{
    public string revengeId;
    public WPOpponentData opponent;
	public int opponentrankpoint;
	public bool defender;
	public bool win;
	public int rankpointdelta;
	public int pincount;
	public int pinnedcount;
	public DateTime battleTime;
	public int elosnapshot;
    public string currentLeagueName;
    public int totalplayertalent;
    public string[] wrestlers;
}

public class WPBattleResult
{
	public bool winorlose;
	public int starCount;
	public int pinCount;
	public int pinnedCount;
}

public class WPBattleReward
{
	public int winstreak;
	public int winstreakresettime;
	public int famepointdelta;
	public int famepoint;
	public int rankpointdelta;
	public int rankpoint;
	public int rankpointdeltaopponent;
	public int rankpointopponent;
	public int xp;
}

public class WPTournamentPlayerData
{
    public string playerName;

    public string leagueID;

    public int battles;
    public int attackWins;
    public int defenseWins;
    public int winStreak;
    public int winStreakResetTime;
    public int fame;
    public int fameLastMilestone;

    public int rankpoint;
    public int currentRank;

    public int pvpCooldownTime;
    public int usedFreePlays;
}

public class GrabBagOpenData
{
    public string bagID;
    public int remainingStock;
    public bool isToken;
    public string itemID;
    public int amount;
    public PosterUsageType posterUsage;
    public int balance;
    public string convertedToItemID;
    public int convertedToAmount;

    /// <summary>
    /// Each key is optional, and a missing key leaves a zero, false or empty default.
    /// </summary>
    public GrabBagOpenData(Dictionary<string, object> data)
    {
        object o;

        bagID = data.TryGetValue("bag_id", out o) ? Convert.ToString(o) : string.Empty;
        remainingStock = data.TryGetValue("remaining_stock", out o) ? Convert.ToInt32(o) : 0;
        isToken = data.TryGetValue("is_token", out o) ? Convert.ToBoolean(o) : false;
        itemID = data.TryGetValue("item_id", out o) ? Convert.ToString(o) : string.Empty;
        amount = data.TryGetValue("amount", out o) ? Convert.ToInt32(o) : 0;
        convertedToItemID = data.TryGetValue("converted_to", out o) ? Convert.ToString(o) : string.Empty;
        convertedToAmount = data.TryGetValue("converted_to_amount", out o) ? Convert.ToInt32(o) : 0;
        int type = data.TryGetValue("poster_usage", out o) ? Convert.ToInt32(o) : 0;

        // Only poster_usage 0 maps to PosterUsageType.New; any other number leaves posterUsage at
        // its default value.
        switch (type)
        {
            case 0:
                posterUsage = PosterUsageType.New;
                break;
        }
        balance = data.TryGetValue("balance", out o) ? Convert.ToInt32(o) : 0;
    }
}

public class GrabBagPurchasableData
{
    public string bagID;
    public int remainingStock;
    public int? stockLimit;
    public bool isToken;
    public DateTime? StartDate;
    public DateTime? EndDate;

    public GrabBagPurchasableData(Dictionary<string, object> data)
    {
        object o;

        bagID = data.TryGetValue("bag_id", out o) ? Convert.ToString(o) : string.Empty;
        remainingStock = data.TryGetValue("remaining_stock", out o) ? Convert.ToInt32(o) : 0;
        // stockLimit is null when the key is absent, unlike remainingStock, which falls back to 0.
        stockLimit = data.TryGetValue("stock_limit", out o) ? Convert.ToInt32(o) : (int?)null;
        isToken = data.TryGetValue("is_token", out o) ? Convert.ToBoolean(o) : false;
        // An empty or missing start leaves StartDate null; DateTime.Parse throws on a non-empty
        // string it cannot read.
        string val = TFUtils.LoadString(data, "start", string.Empty);
        if (!string.IsNullOrEmpty(val))
        {
            StartDate = DateTime.Parse(val);
        }
        // The end date follows the same rule into EndDate.
        val = TFUtils.LoadString(data, "end", string.Empty);
        if (!string.IsNullOrEmpty(val))
        {
            EndDate = DateTime.Parse(val);
        }
    }
}

public class WPNotification
{
    /// <summary>
    /// Width of each category band in NotifyType; the category is the value divided by this.
    /// </summary>
    const int NOTIFY_CATEGORY_RANGE = 1000;

    public enum NotifyType
    {
        NewTournament = 0,

        /// <summary>
        /// Each category's types start at 1000 times its WPNotifyCategory value, so
        /// LeaderboardReward is 1000 and the members after it count up to 1003; LeagueChange starts
        /// at 2000, and the members after it run up to FactionFeudReward at 2004.
        /// </summary>
        LeaderboardReward = 1000 * (int)WPNotifyCategory.UserNotificationManualAck,
        MilestoneReward,
        RBELeaderboardReward,
        RBEMilestoneReward,

        LeagueChange = 1000 * (int)WPNotifyCategory.UserNotificationAutoAck,
        GeneralReward,
        CsAdminReward,
        FactionGift,
        FactionFeudReward,
    }

    public enum WPNotifyCategory
    {
        Announcement = 0,
        UserNotificationManualAck,
        UserNotificationAutoAck,
    }

    public NotifyType notifyType;
    public string id;
    public ulong ts;

    /// <summary>
    /// Returns the parsed T, or null when its Parse returns false.
    /// </summary>
    public static WPNotification Create<T>(Dictionary<string, object> dataRaw) where T : WPNotification, new()
    {
        T notification = new T();
        if (notification.Parse(dataRaw))
        {
            return notification;
        }

        return null;
    }

    /// <summary>
    /// Integer division picks the band: FactionGift is 2003, and 2003 / 1000 = 2 gives
    /// UserNotificationAutoAck, while NewTournament at 0 gives Announcement.
    /// </summary>
    public WPNotifyCategory notifyCategory { get { return (WPNotifyCategory)((int)notifyType / NOTIFY_CATEGORY_RANGE); } }

    public virtual bool Parse(Dictionary<string, object> dataRaw)
    {
        try
        {
            // notify_id may be a member name or its number as text, so "2001" and "GeneralReward"
            // both give GeneralReward.
            notifyType = (NotifyType)Enum.Parse(typeof(NotifyType), Convert.ToString(dataRaw["notify_id"]));

            // id and ts are optional; when absent they are left as they were, which is null and 0
            // on an object fresh from Create.
            if (dataRaw.ContainsKey("id"))
            {
                id = Convert.ToString(dataRaw["id"]);
            }

            if (dataRaw.ContainsKey("ts"))
            {
                ts = Convert.ToUInt64(dataRaw["ts"]);
            }

            return true;
        }
        catch (OverflowException)
        {
            return false;
        }
    }
}

public class WPNotificationGeneralReward : WPNotification
{
    /// <summary>
    /// NOTIFY_TYPE names the type this subclass parses; Parse itself does not check it against
    /// notify_id.
    /// </summary>
    public static readonly NotifyType NOTIFY_TYPE = NotifyType.GeneralReward;

    public List<string> rewards;

    public override bool Parse(Dictionary<string, object> dataRaw)
    {
        if (!base.Parse(dataRaw)) return false;

        // rewards is optional here and stays null when missing; each element is converted with
        // Convert.ToString.
        if (dataRaw.ContainsKey("rewards"))
        {
            // The value must be a List<object>; any other type makes the cast throw
            // InvalidCastException.
            rewards = ((List<object>)dataRaw["rewards"]).ConvertAll<string>((object x) => { return Convert.ToString(x); });
        }
        return true;
    }
}

public class WPNotificationLeagueChange : WPNotification
{
    public static readonly NotifyType NOTIFY_TYPE = NotifyType.LeagueChange;

    public string tournamentId;
    public string prevLeagueId;
    public string leagueId;
    public bool isPromoted;

    public override bool Parse(Dictionary<string, object> dataRaw)
    {
        if (!base.Parse(dataRaw)) return false;

        // These keys are read with the dictionary indexer, so a missing one throws
        // KeyNotFoundException out of Parse instead of returning false.
        tournamentId = Convert.ToString(dataRaw["tourney"]);
        prevLeagueId = Convert.ToString(dataRaw["prev_league"]);
        leagueId = Convert.ToString(dataRaw["league"]);
        // Any nonzero promoted value counts as a promotion.
        isPromoted = Convert.ToInt32(dataRaw["promoted"]) != 0;

        return true;
    }
}

public class WPNotificationMilestoneReward : WPNotificationGeneralReward
{
    public static readonly NotifyType NOTIFY_TYPE = NotifyType.MilestoneReward;

    public string tournamentId;
    public int fameRequired;

    public override bool Parse(Dictionary<string, object> dataRaw)
    {
        // Runs the GeneralReward Parse first, so rewards is filled before the milestone fields.
        if (!base.Parse(dataRaw)) return false;

        tournamentId = Convert.ToString(dataRaw["tourney"]);
        fameRequired = Convert.ToInt32(dataRaw["fame_req"]);

        return true;
    }
}

public class WPNotificationLeaderboardReward : WPNotificationGeneralReward
{
    public static readonly NotifyType NOTIFY_TYPE = NotifyType.LeaderboardReward;

    public string tournamentId;
    public string leagueId;
    public int myRank;

    public override bool Parse(Dictionary<string, object> dataRaw)
    {
        if (!base.Parse(dataRaw)) return false;

        // tourney and league are required, while rank is optional and defaults to 0.
        tournamentId = Convert.ToString(dataRaw["tourney"]);
        leagueId = Convert.ToString(dataRaw["league"]);
        myRank = dataRaw.ContainsKey("rank") ? Convert.ToInt32(dataRaw["rank"]) : 0;

        return true;
    }
}

public class WPNotificationRBEMilestoneReward : WPNotificationGeneralReward
{
    public static readonly NotifyType NOTIFY_TYPE = NotifyType.RBEMilestoneReward;

    public string eventId;
    public int pointsRequired;

    public override bool Parse(Dictionary<string, object> dataRaw)
    {
        if (!base.Parse(dataRaw)) return false;

        eventId = Convert.ToString(dataRaw["event_id"]);
        // points_req defaults to 0 when absent, while event_id is required.
        pointsRequired = dataRaw.ContainsKey("points_req") ? Convert.ToInt32(dataRaw["points_req"]) : 0;

        return true;
    }
}

public class WPNotificationRBELeaderboardReward : WPNotificationGeneralReward
{
    public static readonly NotifyType NOTIFY_TYPE = NotifyType.RBELeaderboardReward;

    public string eventId;
    public int myRank;

    public override bool Parse(Dictionary<string, object> dataRaw)
    {
        if (!base.Parse(dataRaw)) return false;

        // event_id is required, and rank defaults to 0.
        eventId = Convert.ToString(dataRaw["event_id"]);
        myRank = dataRaw.ContainsKey("rank") ? Convert.ToInt32(dataRaw["rank"]) : 0;

        return true;
    }
}

public class WPAnnouncementNewTournament : WPNotification
{
    /// <summary>
    /// The exact format needs a four-digit year, a two-digit month and day, and an hour of one or
    /// two digits, parsed with the invariant culture.
    /// </summary>
    private const string DATETIME_FORMAT = "yyyy-MM-dd H:mm:ss";
    public static readonly NotifyType NOTIFY_TYPE = NotifyType.NewTournament;

    public string tournamentId;
    public string seasonId;
    public bool isNewSeason;
    public string questId;
    public DateTime start;
    public DateTime end;

    private static DateTime StringToDateTime(string dateStr)
    {
        // AssumeUniversal reads the text as UTC; without AdjustToUniversal, the result is
        // converted to local time.
        return DateTime.ParseExact(dateStr, DATETIME_FORMAT, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal);
    }

    public override bool Parse(Dictionary<string, object> dataRaw)
    {
        if (!base.Parse(dataRaw)) return false;

        tournamentId = Convert.ToString(dataRaw["tourney"]);
        seasonId = Convert.ToString(dataRaw["season"]);
        questId = Convert.ToString(dataRaw["quest"]);
        // new_season goes through TFUtils.LoadBool, while the other keys use the indexer and must
        // be present.
        isNewSeason = TFUtils.LoadBool(dataRaw, "new_season");
        start = StringToDateTime(Convert.ToString(dataRaw["start"]));
        end = StringToDateTime(Convert.ToString(dataRaw["end"]));

        return true;
    }
}

public class WPNotificationCsAdminReward : WPNotificationGeneralReward
{
    public static readonly NotifyType NOTIFY_TYPE = NotifyType.CsAdminReward;

    public override bool Parse(Dictionary<string, object> dataRaw)
    {
        // Adds no fields of its own; it differs from GeneralReward only in its NOTIFY_TYPE.
        if (!base.Parse(dataRaw)) return false;

        return true;
    }
}

public class WPNotificationFactionGift : WPNotificationGeneralReward
{
    public static readonly NotifyType NOTIFY_TYPE = NotifyType.FactionGift;
    public override bool Parse(Dictionary<string, object> dataRaw)
    {
        if (!base.Parse(dataRaw)) return false;
        return true;
    }
}

public class WPNotificationFactionFeudReward : WPNotificationGeneralReward
{
    public static readonly NotifyType NOTIFY_TYPE = NotifyType.FactionFeudReward;

    public override bool Parse(Dictionary<string, object> dataRaw)
    {
        // Rejects data without rewards, which GeneralReward's Parse would otherwise accept with
        // rewards left null.
        if (!dataRaw.ContainsKey("rewards"))
            return false;
        if (!base.Parse(dataRaw))
            return false;
        return true;
    }
}
