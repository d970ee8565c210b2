/*
 * Reshapes game analytics events into flat dictionaries and passes them to the inherited
 * TrackEvent. Subscribe maps each event name published by WPAnalyticsManager to a handler: many
 * forward the payload unchanged, while the specialised handlers rename keys, add fields from
 * player, quest and tournament state, and emit one or two events under new names. Unity error logs
 * and app pause or resume are also turned into events. CommonPropsCallback builds a separate set
 * of player, device and network properties and returns an empty dictionary until the player and
 * tutorial singletons exist. The static gaid is filled asynchronously by Adjust and is read later
 * by that callback.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using MisaFen;

using NetworkInterface = System.Net.NetworkInformation.NetworkInterface;

public class WPAWSAnalyticsManager : KFFAWSAnalyticsManager
{
    /// <summary>
    /// Public and mutable; its current value is copied into every common-properties dictionary as
    /// schema_version.
    /// </summary>
    public static string SCHEMA_VERSION = "1.0";
    /// <summary>
    /// Starts empty and is overwritten by OnDeviceIdsRead whenever Adjust answers the
    /// advertising-ID request made in Subscribe and on each pause. Until then CommonPropsCallback
    /// reports an empty string.
    /// </summary>
    public static string gaid = string.Empty;

    /// <summary>
    /// Null until the first OnApplicationPause call. After that it holds the server time of the
    /// latest pause or resume, so the next call can measure how long the state that just ended
    /// lasted.
    /// </summary>
    private DateTime? lastSkewRefreshTime;

    public WPAWSAnalyticsManager() : base()
    {
    }

    public static WPAWSAnalyticsManager Instance
    {
        // Fetches the shared instance from the base class's GetInstance, keyed by this type, and
        // casts it.
        get { return (WPAWSAnalyticsManager)KFFAWSAnalyticsManager.GetInstance(typeof(WPAWSAnalyticsManager)); }
    }

    protected override void Subscribe()
    {
        // Base subscriptions are kept; the handlers registered below are added on top of them.
        base.Subscribe();

        // These names are forwarded as they are: TrackEvent receives the subscribed name and the
        // caller's dictionary unchanged.
        WPAnalyticsManager.Instance.SubscribeEvent("default", TrackEvent);
        WPAnalyticsManager.Instance.SubscribeEvent("sys.chat", TrackEvent);
        WPAnalyticsManager.Instance.SubscribeEvent("character_progression", TrackEvent);
        WPAnalyticsManager.Instance.SubscribeEvent("upgrade_character_ability", TrackEvent);
        WPAnalyticsManager.Instance.SubscribeEvent("mission", TrackEvent);
        WPAnalyticsManager.Instance.SubscribeEvent("offer", TrackEvent);
        WPAnalyticsManager.Instance.SubscribeEvent("initial_load_time", TrackEvent);
        WPAnalyticsManager.Instance.SubscribeEvent("framerate", TrackEvent);
        WPAnalyticsManager.Instance.SubscribeEvent("startup_timing", TrackEvent);
        WPAnalyticsManager.Instance.SubscribeEvent("bp_processing", TrackEvent);
        WPAnalyticsManager.Instance.SubscribeEvent("ad_start", TrackEvent);
        WPAnalyticsManager.Instance.SubscribeEvent("ad_end", TrackEvent);
        WPAnalyticsManager.Instance.SubscribeEvent("loading_ends", TrackEvent);
        // From here on, each name gets a handler that reshapes the payload and tracks it under its
        // own event name.
        WPAnalyticsManager.Instance.SubscribeEvent("level_up_player", TrackPlayerLevelup);
        WPAnalyticsManager.Instance.SubscribeEvent("sys.transaction", TrackGameTransaction);
        WPAnalyticsManager.Instance.SubscribeEvent("battle.complete", TrackBattleComplete);
        WPAnalyticsManager.Instance.SubscribeEvent("battle.start", TrackBattleStart);
        WPAnalyticsManager.Instance.SubscribeEvent("gacha_open", TrackGacha);
        WPAnalyticsManager.Instance.SubscribeEvent("alliance", TrackAlliance);

        // The incoming name is ignored, so every funnel.ftue event is re-emitted as
        // tutorial_step_ends with the same parameters.
        WPAnalyticsManager.Instance.SubscribeEvent("funnel.ftue", delegate( string name, Dictionary<string, object> parameters ) { TrackEvent("tutorial_step_ends", parameters); });
        WPAnalyticsManager.Instance.SubscribeEvent("tutorial_skip", TrackEvent);

        WPAnalyticsManager.Instance.SubscribeEvent("client_crash", TrackEvent);
        WPAnalyticsManager.Instance.SubscribeEvent("battle_sim", TrackEvent);
        WPAnalyticsManager.Instance.SubscribeEvent("nav_actions", TrackEvent);
        WPAnalyticsManager.Instance.SubscribeEvent("upgradable_entity", TrackEvent);
        WPAnalyticsManager.Instance.SubscribeEvent("rbe", TrackEvent);
        WPAnalyticsManager.Instance.SubscribeEvent("fight_card", TrackEvent);
        WPAnalyticsManager.Instance.SubscribeEvent("ftue_battle_actions", TrackEvent);

        WPAnalyticsManager.Instance.SubscribeEvent("narrative_step_ends", TrackEvent);
        WPAnalyticsManager.Instance.SubscribeEvent("terms_of_service", TrackEvent);

        WPAnalyticsManager.Instance.SubscribeEvent("ff_lineups", TrackEvent);
        WPAnalyticsManager.Instance.SubscribeEvent("ff_skirmishes", TrackEvent);
        WPAnalyticsManager.Instance.SubscribeEvent("ff_teams", TrackEvent);

        // Every Unity log message reaches HandleErrorLog, which does its own filtering by log
        // type.
        UnityEngine.Application.logMessageReceived += HandleErrorLog;

        // Asynchronous request. The result arrives later in OnDeviceIdsRead.
        com.adjust.sdk.Adjust.getGoogleAdId(OnDeviceIdsRead);
    }

    /// <summary>
    /// Only Error, Exception and Assert messages become app_error events; warnings and plain logs
    /// are dropped. The full condition text and stack trace are sent.
    /// </summary>
    private void HandleErrorLog(string _condition, string _stackTrace, UnityEngine.LogType _type)
    {
        if (_type == UnityEngine.LogType.Error ||
            _type == UnityEngine.LogType.Exception ||
            _type == UnityEngine.LogType.Assert)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters["condition"] = _condition;
            parameters["source"] = "client";
            parameters["type"] = _type.ToString();
            parameters["stacktrace"] = _stackTrace;

            TrackEvent("app_error", parameters);
        }
    }

    /// <summary>
    /// Emits background_visits on pause and foreground_visits on resume, each carrying the time
    /// since the previous call. Example: a resume at server time 10:00:00 followed by a pause at
    /// 10:05:30 sends background_visits with foreground_time 330.
    /// </summary>
    public override void OnApplicationPause(bool paused)
    {
        base.OnApplicationPause(paused);

        // The first call after launch has no earlier timestamp, so it reports a duration of 0.
        double foregroundTimeSec = 0;
        if (lastSkewRefreshTime != null)
        {
            // The int casts below truncate this value, so 12.9 seconds is reported as 12.
            foregroundTimeSec = (TFUtils.ServerTimeUtc - lastSkewRefreshTime.Value).TotalSeconds;
        }
        // Updated before the payload is built. As a result, last_skew_refresh_time reports this
        // call's time, and .Value below is never null.
        lastSkewRefreshTime = TFUtils.ServerTimeUtc;
        string dformat = "yyyy-MM-dd HH:mm:ss.ffffff";

        Dictionary<string, object> parameters = null;

        if (paused)
        {
            // The advertising ID is requested again on each pause, so gaid can pick up a changed
            // value.
            com.adjust.sdk.Adjust.getGoogleAdId(OnDeviceIdsRead);
            parameters = new Dictionary<string, object>()
            {
                {"foreground_time", (int)foregroundTimeSec},
                {"last_skew_refresh_time", lastSkewRefreshTime.Value.ToString(dformat) }
            };
        }
        else
        {
            // On resume, the elapsed time covers the period spent paused, so it is labelled
            // background_time.
            parameters = new Dictionary<string, object>()
            {
                {"background_time", (int)foregroundTimeSec},
                {"last_skew_refresh_time", lastSkewRefreshTime.Value.ToString(dformat)}
            };
        }

        TrackEvent( paused ? "background_visits" : "foreground_visits", parameters);
    }

    /// <summary>
    /// Renames level to new_level. All three keys are read with the indexer, so a payload missing
    /// any of them throws KeyNotFoundException.
    /// </summary>
    public void TrackPlayerLevelup(string name, Dictionary<string, object> parameters)
    {
        Dictionary<string, object> levelUpEvent = new Dictionary<string, object>()
        {
            {"new_level", parameters["level"]},
            {"previous_level", parameters["previous_level"]},
            {"timebetweenlevelup", parameters["timebetweenlevelup"]},
        };

        TrackEvent("player_level_ups", levelUpEvent);
    }

    /// <summary>
    /// Copies the key only when it is present, so optional fields are left out of the output rather
    /// than sent as null. An existing key in _dst is overwritten.
    /// </summary>
    protected void CopyParameter( Dictionary<string, object> _src, Dictionary<string, object> _dst, string _key )
    {
        if( _src.ContainsKey(_key) )
        {
            _dst[_key] = _src[_key];
        }
    }

    /// <summary>
    /// Builds economy_transactions. transaction_id, trans_type, trans_desc and time are required.
    /// tournament_id comes from the last active tournament entry, or is null when there is none.
    /// </summary>
    private void TrackGameTransaction(string name, Dictionary<string, object> parameters)
    {
        PVPTournamentEntry tournament = ICMultiplayer.lastActiveTournamentEntry;

        // These four keys are always present, and always null in this event.
        Dictionary<string, object> rsrcChangeEvent = new Dictionary<string, object>()
        {
            {"transaction_id", parameters["transaction_id"]},
            {"type", parameters["trans_type"]},
            {"subtype", parameters["trans_desc"]},
            {"time", parameters["time"]},
            {"tournament_id", tournament  != null ? tournament.TournamentID : null },

            {"resources_change",null},
            {"battle_id",null},
            {"mission_id",null}, 
            {"achievement_id",null},
        };

        if( parameters.ContainsKey("subtype_id") )
        {
            rsrcChangeEvent["subtype_id"] = parameters["subtype_id"];
        }

        CopyParameter(parameters, rsrcChangeEvent, "hard_currency_change");
        CopyParameter(parameters, rsrcChangeEvent, "soft_currency_change");
        CopyParameter(parameters, rsrcChangeEvent, "item_id");
        CopyParameter(parameters, rsrcChangeEvent, "item_name");
        CopyParameter(parameters, rsrcChangeEvent, "quantity");

        // Example: quantity 5 and item_id "gem" give "5 gem". This line needs both keys present
        // and non-null, even though they are copied optionally above.
        rsrcChangeEvent["resources_summary"] = parameters["quantity"].ToString() + " " + parameters["item_id"].ToString();

        TrackEvent("economy_transactions", rsrcChangeEvent);
    }

    /// <summary>
    /// Flattens the list of per-character dictionaries stored under teamName into eventObject by
    /// prefixing each key. Example: teamName "team_1" and key "hp" give "team_1_hp".
    /// </summary>
    private void ExtractTeamLoadout( string teamName, Dictionary<string,object> eventObject, Dictionary<string,object> parameters )
    {
        List<Dictionary<string, object>> teamData = parameters[teamName] as List<Dictionary<string, object>>;

        foreach( Dictionary<string, object> charData in teamData )
        {
            foreach( KeyValuePair<string, object> charPair in charData )
            {
                string newKey = teamName + "_" + charPair.Key;
                eventObject.Add( newKey, charPair.Value );
            }
        }
    }

    /// <summary>
    /// Produces play_id plus team_1_char_1 through team_1_char_N and team_2_char_1 through
    /// team_2_char_M, where N and M are the team sizes. Any numbered character key missing from
    /// parameters is skipped.
    /// </summary>
    private void CreateLoadoutDictionary( Dictionary<string, object> parameters, Dictionary<string, object> loadoutEventObject )
    {
        // Uses Add, so the target dictionary must not already hold play_id; both callers pass a
        // fresh one.
        loadoutEventObject.Add("play_id", parameters["battle_id"] );

        int mIndex;
        string charPrefix = "char_";
        string teamPrefix = "team_1_";
        // The size is converted on every iteration. A size of 0 copies nothing. Example:
        // team_1_size 3 copies team_1_char_1, team_1_char_2 and team_1_char_3.
        for( mIndex = 0; mIndex < Convert.ToInt32(parameters["team_1_size"]); ++mIndex )
        {
            // Character numbering in the keys starts at 1, not 0.
            int charID = mIndex + 1;
            CopyParameter(parameters, loadoutEventObject, teamPrefix + charPrefix + charID.ToString() );
        }

        teamPrefix = "team_2_";
        for (mIndex = 0; mIndex < Convert.ToInt32(parameters["team_2_size"]); ++mIndex)
        {
            int charID = mIndex + 1;
            CopyParameter(parameters, loadoutEventObject, teamPrefix + charPrefix + charID.ToString());
        }
    }

    /// <summary>
    /// Sends play_ends with the battle summary, then play_ends_loadouts with the per-character
    /// keys. Mode flags come from the player's current state data: defender_id needs PVPOpponent
    /// whenever IsPVP is true, and is_revenge is true only in PVP with a revenge entry.
    /// </summary>
    private void TrackBattleComplete(string name, Dictionary<string, object> parameters)
    {
        PlayerInfoScript pData = PlayerInfoScript.Instance;

        // May be null outside a quest, in which case map_name is sent as null.
        QuestData curQuest = pData.StateData.CurrentActiveQuest;

        Dictionary<string, object> battleCompleteEvent = new Dictionary<string, object>()
        {
            {"play_id", parameters["battle_id"]},
            {"mode", parameters["battle_type"]},
            {"defender_id", pData.StateData.IsPVP ? pData.StateData.PVPOpponent.ID : null},
            {"map_name", curQuest != null ? curQuest.ID : null},
            {"mastery_number", pData.StateData.GetCurrentQuestDifficulty()},
            {"is_revenge", pData.StateData.IsPVP && pData.StateData.RevengeEntry != null},
            {"is_pvp", pData.StateData.IsPVP},
            {"length_ms", parameters["length_ms"]},
            {"pause_time_ms", parameters["pause_time_ms"]},
            {"stars", parameters["stars"]},
            {"end_type", parameters["outcome"]},
            {"team_1_size", parameters["team_1_size"]},
            {"team_1_power", parameters["team_1_power"]},
            {"team_1_health_start", parameters["team_1_health_start"]},
            {"team_1_health_end", parameters["team_1_health_end"]},
            {"team_1_loadout", parameters["team_1_loadout"]},
            {"team_2_size", parameters["team_2_size"]},
            {"team_2_power", parameters["team_2_power"]},
            {"team_2_health_start", parameters["team_2_health_start"]},
            {"team_2_health_end", parameters["team_2_health_end"]},
            {"team_2_loadout", parameters["team_2_loadout"]},
            {"num_turns", parameters["num_turns"]},
            {"transaction_id", parameters["transaction_id"]},
            {"num_abilities_used", parameters["num_abilities_used"]},
        };

        // Optional fields; autofill, elo, resource and frame-rate data are sent only when the
        // caller supplied them (the tutorial's battle has no autofill).
        CopyParameter(parameters, battleCompleteEvent, "autofill");
        CopyParameter(parameters, battleCompleteEvent, "team_1_elo_start" );
        CopyParameter(parameters, battleCompleteEvent, "team_1_elo_end");
        CopyParameter(parameters, battleCompleteEvent, "resources_change" );
        CopyParameter(parameters, battleCompleteEvent, "min_frame_rate" );
        CopyParameter(parameters, battleCompleteEvent, "avg_frame_rate" );
        CopyParameter(parameters, battleCompleteEvent, "loot_gems_broken");
        // The summary event is tracked before the loadout event.
        TrackEvent("play_ends", battleCompleteEvent);

        // Create the loadout dictionary
        Dictionary<string, object> loadoutEventObject = new Dictionary<string, object>();
        CreateLoadoutDictionary(parameters, loadoutEventObject);
        TrackEvent("play_ends_loadouts", loadoutEventObject);
    }

    /// <summary>
    /// Mirrors TrackBattleComplete for the start of a battle. It adds season_id and tournament_id
    /// from the last active tournament, plus position "attacker" in PVP. Unlike play_ends, autofill
    /// is read with the indexer here and is therefore required.
    /// </summary>
    private void TrackBattleStart(string name, Dictionary<string, object> parameters)
    {
        PVPTournamentEntry tournament = ICMultiplayer.lastActiveTournamentEntry;
        PlayerInfoScript pData = PlayerInfoScript.Instance;

        QuestData curQuest = PlayerInfoScript.Instance.StateData.CurrentActiveQuest;

        Dictionary<string, object> battleStartEvent = new Dictionary<string, object>()
        {
            {"play_id", parameters["battle_id"]},
            {"mode", parameters["battle_type"]},
            {"defender_id", pData.StateData.IsPVP ? pData.StateData.PVPOpponent.ID : null},
            {"map_name", curQuest != null ? curQuest.ID : null},
            {"mastery_number", PlayerInfoScript.Instance.StateData.GetCurrentQuestDifficulty()},
            {"is_revenge", pData.StateData.IsPVP && pData.StateData.RevengeEntry != null},
            {"season_id", tournament != null ? tournament.SeasonID : null },
            {"tournament_id", tournament  != null ? tournament.TournamentID : null },
            {"position", pData.StateData.IsPVP ? "attacker" : null},
            {"team_1_size", parameters["team_1_size"]},
            {"team_1_power", parameters["team_1_power"]},
            {"team_1_health_start", parameters["team_1_health_start"]},
            {"team_2_size", parameters["team_2_size"]},
            {"team_2_power", parameters["team_2_power"]},
            {"team_2_health_start", parameters["team_2_health_start"]},
            {"autofill", parameters["autofill"]}
        };

        // Team 2's starting elo is copied here, but not in play_ends.
        CopyParameter(parameters, battleStartEvent, "team_1_elo_start" );
        CopyParameter(parameters, battleStartEvent, "team_2_elo_start");
        TrackEvent("play_starts", battleStartEvent);

        Dictionary<string, object> loadoutEventObject = new Dictionary<string, object>();
        CreateLoadoutDictionary(parameters,loadoutEventObject);

        TrackEvent("play_starts_loadouts", loadoutEventObject);
    }

    /// <summary>
    /// Re-tracks the payload unchanged under the same event name.
    /// </summary>
    private void TrackGacha(string name, Dictionary<string, object> parameters )
    {
        TrackEvent("gacha_open", parameters);
    }

    /// <summary>
    /// Works on a copy, so the renames do not alter the caller's dictionary. Keys that are not
    /// listed pass through under their original names.
    /// </summary>
    private void TrackAlliance(string name, Dictionary<string, object> parameters )
    {
        Dictionary<string, object> analyticParams = 
            new Dictionary<string, object>(parameters);

        ReplaceKey( analyticParams, "id", "guild_id" );
        ReplaceKey( analyticParams, "alliance_level", "guild_level" );
        ReplaceKey( analyticParams, "members", "guild_members" );
        ReplaceKey( analyticParams, "alliance_role", "guild_role" );
        ReplaceKey( analyticParams, "ss_id", "character_id" );
        ReplaceKey( analyticParams, "ss_name", "character_name" );
        TrackEvent("guild", analyticParams );
    }
    
    /// <summary>
    /// Moves the value to the new key and deletes the old one. A missing old key leaves the
    /// dictionary unchanged. If the new key already exists, Add throws ArgumentException.
    /// </summary>
    protected void ReplaceKey( Dictionary<string,object> _dict, string _key_old, string _key_new )
    {
        if( _dict.ContainsKey(_key_old) )
        {
            _dict.Add( _key_new, _dict[_key_old] );
            _dict.Remove( _key_old );
        }
    }

    /// <summary>
    /// Adjust callback. The ID is stored exactly as received.
    /// </summary>
    private void OnDeviceIdsRead( string _id )
    {
        gaid = _id;
    }

    /// <summary>
    /// Each call builds a new dictionary with a fresh GUID in device_event_id. It returns an empty
    /// dictionary while PlayerInfoScript or TutorialController has no instance.
    /// </summary>
    public Dictionary<string, object> CommonPropsCallback()
    {
        PlayerInfoScript pData = PlayerInfoScript.HasInstance ? PlayerInfoScript.Instance : null;

        if (pData == null)
        {
            return new Dictionary<string, object>();
        }

        TutorialController tutorial = TutorialController.HasInstance ? TutorialController.Instance : null;
        if ( tutorial == null )
        {
            return new Dictionary<string, object>();
        }

        AllianceManager alliance = AllianceManager.HasInstance ? AllianceManager.Instance : null;
        AllianceUserData alliantUserData = alliance != null ? alliance.GetAllianceUserData(SessionManager.Instance.PlayerID) : null;
        List<string> allianceMemberIds = alliance != null && alliance.PlayerAlliance != null ? alliance.PlayerAlliance.MemberIds : null;

        // filter_type becomes "Test" only when the internal_device property is true; otherwise it
        // is null.
        object filterProperty = WPAnalyticsManager.Instance.GetProperty( "internal_device", typeof(bool) );
        string filter = filterProperty != null && (bool)filterProperty ? "Test" : null;

        string socialId = string.Empty;
        string socialName = string.Empty;

        if( WPGameCenterManager.Instance != null )
        {
            socialId = WPGameCenterManager.Instance.GetPlatformID();
            socialName = WPGameCenterManager.Instance.GetAlias();
        }

        string allianceName = string.Empty;
        if ( alliance != null && alliance.PlayerAlliance != null )
        {
            allianceName = alliance.PlayerAlliance.Name;
        }

        string abGroup = null;
        // A missing property stays null and is sent as a null ab_test.
        abGroup = (string)WPAnalyticsManager.Instance.GetProperty("ab_group", typeof(System.String));

        // connection type
        string connectionType = "unknown";
        // Any other reachability, including NotReachable, leaves the value "unknown".
        switch( UnityEngine.Application.internetReachability )
        {
        case UnityEngine.NetworkReachability.ReachableViaCarrierDataNetwork:
            connectionType = "carrier";
            break;
        case UnityEngine.NetworkReachability.ReachableViaLocalAreaNetwork:
            connectionType = "wifi";
            break;
        }

        string first_play_time = PlayerInfoScript.Instance.SaveData.PlayerData.FirstPlayTime;

        // Get IP address info
        string wwAddress = null;
        string llAddress = null;
        string internalIpAddress = "0.0.0.0";
        foreach ( NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces() )
        {
            if ( networkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ||
                 networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet )
            {
                // Across all matching interfaces, the last IPv4 address and the last IPv6 address
                // seen are the ones kept.
                foreach ( System.Net.NetworkInformation.UnicastIPAddressInformation address in networkInterface.GetIPProperties().UnicastAddresses )
                {
                    if ( address.Address.AddressFamily == AddressFamily.InterNetwork )
                    {
                        wwAddress = address.Address.ToString();
                    }
                    else if ( address.Address.AddressFamily == AddressFamily.InterNetworkV6 )
                    {
                        llAddress = address.Address.ToString();
                    }
                }
            }
        }

        // Favor IPv6
        if ( llAddress != null )
        {
            internalIpAddress = llAddress;
        }
        else if ( wwAddress != null )
        {
            internalIpAddress = wwAddress;
        }

        // update leaderboard score information
        int leaderboardScore = -1;
        // -1 marks that no tournament player data is available.
        int leaderboardRank = -1;
        if ( ICMultiplayer.lastTournamentPlayerData != null )
        {
            leaderboardScore = ICMultiplayer.lastTournamentPlayerData.fame;
            leaderboardRank = ICMultiplayer.lastTournamentPlayerData.currentRank;
        }

        // Falls back to 0 when there is no rank level data.
        int rankLevel = pData.SaveData.PlayerData.RankXpLevelData != null ? pData.SaveData.PlayerData.RankXpLevelData.mCurrentLevel : 0;

        // time_skew uses TimeSpan.Seconds, which is only the seconds component: a skew of 125
        // seconds is reported as 5. first_play_time is read from the analytics property as an int.
        Dictionary<string, object> parameters = new Dictionary<string, object>()
        {
            {"device_event_id", Guid.NewGuid().ToString()},
            {"schema_version", SCHEMA_VERSION},
            {"ab_test", abGroup},
            {"player_level", rankLevel},
            {"tutorial_completed", tutorial.IsFTUEComplete()},
            {"guild_name", allianceName},
            {"player_id", PlayerInfoScript.Instance.SaveData.PlayerData.ID},
            {"filter_type", filter},
            {"game_username", PlayerInfoScript.Instance.SaveData.PlayerData.Name},

            {"gaid", gaid},
            {"bundle_id", SQSettings.BundleIdentifier},
            {"time_skew", TFUtils.serverTimeDiff.Seconds},
            {"graphics_memory", UnityEngine.SystemInfo.graphicsMemorySize},
            {"roster_count", PlayerInfoScript.Instance.SaveData.ResourcesData.Wrestlers.Count},
            {"first_play_time", WPAnalyticsManager.Instance.GetProperty( "first_play_time", typeof(int) )},

            {"data_connection_type", connectionType},
            {"external_ip_address", internalIpAddress},

            {"leaderboard_score", leaderboardScore},
            {"leaderboard_rank", leaderboardRank},
        };

        return parameters;
    }
}
