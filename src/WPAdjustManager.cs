/*
 * Fires Adjust milestone events from player progress. Start polls each frame until the session is
 * ready and only then runs the base startup. Initialize snapshots whether the tutorial block is
 * already complete and registers, for three milestone quests that still have no stars, the event
 * name each one should fire. Subscribe attaches handlers to game analytics events; each handler
 * checks progress and calls TrackEvent with a milestone name, which GetEventToken resolves to one
 * of the token fields. The tutorial flag and the quest map live in memory for this run. The
 * survivor-story and Facebook milestones use persisted save-data flags, so they fire once per
 * account.
 */
using MisaFen;
using System.Collections.Generic;

public class WPAdjustManager : LORNETIAAdjustManager
{
    #region Variables

    /// <summary>
    /// Set in Initialize and flipped to true once, so the tutorial milestone fires at most once per
    /// run and never if the tutorial was already done at startup.
    /// </summary>
    private bool wasTutorialCompleted;
    /// <summary>
    /// Written on "battle.start" and read on "battle.complete". It is null when the start event had
    /// no stage_id.
    /// </summary>
    private string lastQuestId;
    private int lastQuestDifficulty;

    public const string Adjust_FirstSurvivorStory = "Adjust_1stSurvivorStoryComplete";
    public const string Adjust_FirstFBConnect = "Adjust_1stFBConnect";

    /// <summary>
    /// Maps a quest id to its milestone event name, only for quests with zero stars at startup. An
    /// entry is removed once its milestone fires.
    /// </summary>
    private Dictionary<string, string> nodeComplete = new Dictionary<string, string>();

    #endregion

    #region App Tokens for triggers

    /// <summary>
    /// GetEventToken returns these fields: the first two for the event name without "_token", the
    /// rest for the event name equal to the field name. Each stays empty until assigned.
    /// </summary>
    public string lornetia_tutorial_completed_token = string.Empty;
    public string lornetia_node1_completed_token = string.Empty;
    public string lornetia_characters_4 = string.Empty;
    public string lornetia_player_level_5 = string.Empty;
    public string lornetia_player_level_10 = string.Empty;
    public string lornetia_player_level_15 = string.Empty;
    public string lornetia_facebook_login = string.Empty;
    public string lornetia_achievements_5 = string.Empty;
    public string lornetia_chapters_1_completed = string.Empty;
    public string lornetia_books_1_completed = string.Empty;
    public string lornetia_survivor_stories_1_completed = string.Empty;

    #endregion

    #region Properties

    public static WPAdjustManager Instance
    {
        get
        {
            return (WPAdjustManager)GetInstance(typeof(WPAdjustManager));
        }
    }
    #endregion

    #region Methods

    /// <summary>
    /// The milestones read the player's tutorial and quest progress, so the service starts once the
    /// session has loaded them.
    /// </summary>
    protected override void Start()
    {
        StartCoroutine(StartWhenSessionReady());
    }

    System.Collections.IEnumerator StartWhenSessionReady()
    {
        // Yielding null resumes on the next frame. If the session never becomes ready, base.Start
        // never runs.
        while (!Singleton<SessionManager>.Instance.IsReady())
        {
            yield return null;
        }
        base.Start();
    }

    protected override void Initialize()
    {
        base.Initialize();

        // This snapshot keeps players who finished the tutorial before this run from triggering
        // the milestone.
        this.wasTutorialCompleted = Singleton<TutorialController>.Instance.IsBlockComplete(MiscParams.AdjustTrigger_FTUECompleteTutorialBlockID);

        // record tutorial
        string[] quests = new string[]
        { 
            MiscParams.AdjustTrigger_Node1Complete, 
            MiscParams.AdjustTrigger_Chapter1Complete, 
            MiscParams.AdjustTrigger_Book11Complete
        };

        // This array runs parallel to quests: quests[i] fires quests_tokens[i], so both must keep
        // the same length and order.
        string[] quests_tokens = new string[]
        { 
            "lornetia_node1_completed", 
            "lornetia_chapters_1_completed", 
            "lornetia_books_1_completed"
        };

        for (int i = 0; i < quests.Length; i++)
        {
            string questId = quests[i];
            int count = 0;
            // Stars are read at difficulty 0. Example: the node-1 quest with 0 stars is registered
            // to fire "lornetia_node1_completed"; with 2 stars it is skipped and never fires.
            QuestData node1Data = DataManagerCore<QuestDataManager, QuestData>.Instance.GetDataWithDifficulty(questId, 0);
            Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.GetQuestStarCount(0, node1Data, out count);
            if (count <= 0)
                this.nodeComplete[questId] = quests_tokens[i];
        }
    }

    protected override void Subscribe()
    {
        // The base subscriptions are kept before the milestone handlers are added.
        base.Subscribe();

        WPAnalyticsManager analyticsManager = WPAnalyticsManager.Instance;

        analyticsManager.SubscribeEvent("funnel.ftue", TrackTutorialCompleted);
        analyticsManager.SubscribeEvent("battle.start", TrackNode1Attempted);
        analyticsManager.SubscribeEvent("battle.complete", TrackNode1Completed);
        analyticsManager.SubscribeEvent("level_up_player", TrackPlayerLevelUp);
        analyticsManager.SubscribeEvent("character_progression", TrackCharacterProgression);
        analyticsManager.SubscribeEvent("mission", TrackGameAchievementProgression);
        analyticsManager.SubscribeEvent("sys.connect", TrackFacebookConnect);
    }

    protected override string GetEventToken(string eventName)
    {
        // A null or empty name, or any name not listed, falls through to the base lookup.
        if (string.IsNullOrEmpty(eventName) == false)
        {
            switch (eventName)
            {
                case "lornetia_tutorial_completed":
                    return lornetia_tutorial_completed_token;
                case "lornetia_node1_completed":
                    return lornetia_node1_completed_token;
                case "lornetia_characters_4":
                    return lornetia_characters_4;
                case "lornetia_player_level_5":
                    return lornetia_player_level_5;
                case "lornetia_player_level_10":
                    return lornetia_player_level_10;
                case "lornetia_player_level_15":
                    return lornetia_player_level_15;
                case "lornetia_facebook_login":
                    return lornetia_facebook_login;
                case "lornetia_achievements_5":
                    return lornetia_achievements_5;
                case "lornetia_chapters_1_completed":
                    return lornetia_chapters_1_completed;
                case "lornetia_books_1_completed":
                    return lornetia_books_1_completed;
                case "lornetia_survivor_stories_1_completed":
                    return lornetia_survivor_stories_1_completed;
            }
        }

        return base.GetEventToken(eventName);
    }

    #region Triggers related

    void TrackTutorialCompleted(string name, Dictionary<string, object> parameters)
    {
        if (this.wasTutorialCompleted == false)
        {
            if (Singleton<TutorialController>.Instance.IsBlockComplete(MiscParams.AdjustTrigger_FTUECompleteTutorialBlockID))
            {
                this.wasTutorialCompleted = true;
                this.TrackEvent("lornetia_tutorial_completed", null);
            }
        }
    }

    void TrackNode1Attempted(string name, Dictionary<string, object> parameters)
    {
        object questObj;
        // A start event without stage_id clears lastQuestId, so the next completion is ignored.
        if (parameters.TryGetValue("stage_id", out questObj) == true)
        {
            this.lastQuestId = (string)questObj;
        }
        else
        {
            this.lastQuestId = null;
        }
    }

    void TrackNode1Completed(string name, Dictionary<string, object> parameters)
    {
        if (string.IsNullOrEmpty(this.lastQuestId) == true)
            return;

        // A missing outcome counts as "lose", and only the exact string "win" goes on.
        string outcome = "lose";
        if (parameters.ContainsKey("outcome") == true)
        {
            outcome = (string)parameters["outcome"];
        }

        if (outcome == "win")
        {
            if (this.nodeComplete.ContainsKey(this.lastQuestId) == true)
            {
                this.TrackEvent(this.nodeComplete[this.lastQuestId], null);
                // Removing the entry makes each quest milestone fire at most once per run.
                this.nodeComplete.Remove(this.lastQuestId);
            }

            // The save-data flag makes the survivor-story milestone fire once per account. It
            // fires on the first boss stage won in the Character quest line (a feud's quest has
            // no league).
            if (Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.IsExperienced(Adjust_FirstSurvivorStory) == false)
            {
                // The quest is looked up at difficulty 0, whatever difficulty was played.
                QuestData questData = DataManagerCore<QuestDataManager, QuestData>.Instance.GetDataWithDifficulty(lastQuestId, 0);
                if (questData.League != null && questData.League.QuestLine == QuestLineEnum.Character)
                {
                    if (questData.IsBoss == true)
                    {
                        this.TrackEvent("lornetia_survivor_stories_1_completed", null);
                        Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.SetExperience(Adjust_FirstSurvivorStory);
                    }
                }
            }
        }
    }

    void TrackPlayerLevelUp(string name, Dictionary<string, object> parameters)
    {
        if (parameters.ContainsKey("level") == true)
        {
            int level = (int)parameters["level"];
            // Tiers are matched by exact equality, so only an event that carries that very level
            // fires the milestone.
            if (level == MiscParams.AdjustTrigger_PlayerLevel_Tier1)
            {
                this.TrackEvent("lornetia_player_level_5", null);
            }
            else if (level == MiscParams.AdjustTrigger_PlayerLevel_Tier2)
            {
                this.TrackEvent("lornetia_player_level_10", null);
            }
            else if (level == MiscParams.AdjustTrigger_PlayerLevel_Tier3)
            {
                this.TrackEvent("lornetia_player_level_15", null);
            }
        }
    }

    void TrackCharacterProgression(string name, Dictionary<string, object> parameters)
    {
        if (parameters.ContainsKey("progression_type") == true)
        {
            string progressionType = (string)parameters["progression_type"];
            if (progressionType == "Activate Character")
            {
                // The milestone fires only if the roster holds exactly 4 when an activation event
                // arrives. A count of 5 at that moment fires nothing.
                if (Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Wrestlers.Count == 4)
                {
                    this.TrackEvent("lornetia_characters_4", null);
                }
            }
        }
    }

    void TrackGameAchievementProgression(string name, Dictionary<string, object> parameters)
    {
        // Every "mission" event adds 1 to a persisted counter, whatever its parameters. The
        // milestone fires on the call whose returned total is exactly 5.
        if (Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.AccumulateExperience("Adjust_AchievementClaimCount", 1) == 5)
        {
            this.TrackEvent("lornetia_achievements_5", null);
        }
    }

    void TrackFacebookConnect(string name, Dictionary<string, object> parameters)
    {
        // The persisted flag stops the milestone after the account's first Facebook connect.
        if (Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.IsExperienced(Adjust_FirstFBConnect) == true)
            return;

        string key = "connection";
        string connectionMethod = string.Empty;
        if (parameters.ContainsKey(key))
        {
            connectionMethod = (string)parameters[key];
        }

        if (string.IsNullOrEmpty(connectionMethod) == false)
        {
            // The method is compared with the name of ConnectionType.Facebook. Only a match sets
            // the flag, so other connection methods keep this check active.
            if (connectionMethod == LORNETIAAnalyticsManager.ConnectionType.Facebook.ToString())
            {
                this.TrackEvent("lornetia_facebook_login", null);
                Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.SetExperience(Adjust_FirstFBConnect);
            }
        }

    }

    #endregion

    #endregion
}
