/*
 * Static hub for the post-match flow, shared by the victory and defeat screens. StartPostMatch
 * records the result and opens one of the two controllers. MatchResultReceived then grants
 * achievements, unlocks, rewards and analytics, saves, and raises onMatchResultReceived. The
 * Populate helpers build reward rows from RewardManager's quest rewards. Exit and EndPostMatch
 * pick the front-end destination and either jump there or fade out before loading it. The state is
 * held in static fields that persist across matches: resultWin, pvpReward, the Faction Feud score
 * data, returnLocation and the loot-opening results.
 */
using System.Collections.Generic;
using System.Reflection;
using MisaFen;
using Multiplayer;
using TMPro;
using UnityEngine;
using UnityTimer;

public class PostMatchUtils {
    /// <summary>
    /// Raised at the very end of MatchResultReceived, after the save, so subscribers see the saved
    /// state and the rewards already set up.
    /// </summary>
    public static event System.Action onMatchResultReceived;
    public static bool resultReceived = false;
    public static bool resultWin = false;
    
    public static int? matchWarScore { get; set; }
    public static Dictionary<string, object> scoreBreakdown { get; set; }
    public static WPBattleReward pvpReward { get; set; }

    /// <summary>
    /// Set by Exit on every call; EndPostMatch branches on it, with NotSet meaning the default
    /// destination for the current mode.
    /// </summary>
    public static SceneFlowManager.ReturnLocation returnLocation = SceneFlowManager.ReturnLocation.NotSet;

    /// <summary>
    /// The result must be stored before either controller starts, because MatchResultReceived and
    /// the screens read resultWin.
    /// </summary>
    public static void StartPostMatch(bool _win) {
        resultWin = _win;

        if (resultWin) {
            PostMatchVictoryController.StartPostMatch();
        } else {
            PostMatchDefeatController.StartPostMatch();
        }
    }

    /// <summary>
    /// Clears only the two flags; pvpReward, matchWarScore and scoreBreakdown keep their values
    /// from the last match.
    /// </summary>
    public static void ResetEndMatchResult() {
        resultWin = false;
        resultReceived = false;
    }

    public static void EndMatchResultReceived(WPBattleReward _pvpReward) {
        resultReceived = true;

        pvpReward = _pvpReward;
    }

    /// <summary>
    /// Unlike EndMatchResultReceived, this sets the win flag but leaves resultReceived untouched,
    /// and it overwrites pvpReward even when the reward is omitted and defaults to null.
    /// </summary>
    public static void SetMatchResult(bool _win, WPBattleReward _pvpReward = null) {
        resultWin = _win;

        pvpReward = _pvpReward;
    }

    public static void SetFFResult(int _matchWarScore, Dictionary<string, object> _scoreBreakdown) {
        matchWarScore = _matchWarScore;
        scoreBreakdown = _scoreBreakdown;

    }

    /// <summary>
    /// Checks the victory screen first, so if both screens are registered the victory one wins;
    /// returns null when neither is found.
    /// </summary>
    public static UIScreen GetScreen() {
        PostMatchVictoryController victoryController = UIManager.Instance.TryGetScreen<PostMatchVictoryController>();
        if (victoryController != null) {
            return victoryController;
        }

        PostMatchDefeatController defeatController = UIManager.Instance.TryGetScreen<PostMatchDefeatController>();
        if (defeatController != null) {
            return defeatController;
        }

        return null;
    }

    /// <summary>
    /// Returns the public fields of whichever controller type is active, victory first, via
    /// reflection on the type rather than the instance; returns null when neither screen exists.
    /// </summary>
    public static FieldInfo[] GetFields() {
        PostMatchVictoryController victoryController = UIManager.Instance.TryGetScreen<PostMatchVictoryController>();
        if (victoryController != null) {
            return typeof(PostMatchVictoryController).GetFields();
        }

        PostMatchDefeatController defeatController = UIManager.Instance.TryGetScreen<PostMatchDefeatController>();
        if (defeatController != null) {
            return typeof(PostMatchDefeatController).GetFields();
        }

        return null;
    }

    /// <summary>
    /// Sets the Quest Name and Book Name at the top of Post Match.
    /// </summary>
    public static void GetTitles(LORNETIATextMeshProUGUI _title, LORNETIATextMeshProUGUI _subtitle) {

        // Both strings start empty, so any branch that never assigns one shows a blank label.
        string titleText = string.Empty;
        string subtitleText = string.Empty;

        if (Singleton<PlayerInfoScript>.Instance.StateData.IsPVP || Singleton<PlayerInfoScript>.Instance.StateData.IsFactionFeud) {
            PlayerState[] opponents = Singleton<WPGame>.Instance.OpponentPlayers;
            // Joins opponent wrestler names, for example two opponents give "A / B"; the separator
            // is skipped after the last one.
            for (int i = 0; i < opponents.Length; ++i) {
                titleText += opponents[i].Wrestler.Form.Name;

                if (i < opponents.Length - 1) {
                    titleText += " / ";
                }
            }
            if (Singleton<PlayerInfoScript>.Instance.StateData.IsPVP) {
                /// PVP
                string divisionID = ICMultiplayer.lastTournamentPlayerData != null ? ICMultiplayer.lastTournamentPlayerData.leagueID : "Unranked";
                PVPLeaderboardData divisionData = PVPLeaderboardDataManager.Instance.GetData(divisionID);

                var opponent = Singleton<PVPHubController>.Instance.SelectedOpponent;
                if (opponent != null) {
                    titleText = opponent.playerName;
                }

                subtitleText = LORNETIALocalization.Get(divisionData.LeagueName).ToUpper();
            }
            else if (Singleton<PlayerInfoScript>.Instance.StateData.IsFactionFeud) {
                /// FF
                FactionFeudMatchup curMatchup = Singleton<FactionFeudManager>.Instance.curOpponentMatchup;
                // With a matchup, the title and subtitle come from the opponent member claimed by
                // this player. If no member is claimed, the joined wrestler names stay and the
                // subtitle stays empty. Without a matchup, both are cleared.
                if (curMatchup != null) {
                    string memberID = Singleton<FactionFeudManager>.Instance.curOpponentMatchup.GetMemberIDClaimedByMemberID( Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.ID );
                    if(string.IsNullOrEmpty(memberID) == false) {
                        FactionFeudMember member = Singleton<FactionFeudManager>.Instance.curOpponentMatchup.GetMemberByID(memberID);
                        titleText = member.name;
                        subtitleText = Singleton<FactionFeudManager>.Instance.curOpponentMatchup.factionName;

                    }
                }
                else {
                    titleText = string.Empty;
                    subtitleText = string.Empty;
                }
            }
        } else {
            QuestData questData = Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest;

            // A level number is prefixed with two spaces either side of the dash, for example "3
            // -  LEVEL NAME"; without one only the upper-cased name is shown.
            if (questData.LevelNo != null) {
                titleText =  questData.LevelNo + "  -  " + LORNETIALocalization.Get(questData.LevelName).ToUpper();
            } else {
                titleText =  LORNETIALocalization.Get(questData.LevelName).ToUpper();
            }
            
            if (Singleton<PlayerInfoScript>.Instance.StateData.IsFightCard) {
                FightCard fightCard = Singleton<FightCardManager>.Instance.GetFightCardOfLeagueID(questData.League.ID);
                subtitleText = LORNETIALocalization.Get("!!NAV_TITLE_FIGHT_CLUB").ToUpper();
            }
            else if (questData.League != null) {
                subtitleText = LORNETIALocalization.Get(questData.League.BookName).ToUpper();
            }

            // A quest with no league always ends with an empty subtitle, overriding either branch
            // above.
            if (questData.League == null) {
                subtitleText = string.Empty;
            }
        }

        if (_title != null) { _title.text = titleText; }
        // Either label may be null and is then skipped; a null subtitle is written as an empty
        // string.
        if (_subtitle != null) { _subtitle.text = subtitleText != null ? subtitleText : string.Empty; }
    }

    public static void PopulateStarRewards (GameObject _prefab, GameObject[] _rootNode, ref PostMatchVictoryStarLootScript[] _scripts) {

        int starCount = RewardManager.GetStarCount( true );
        List<RewardEntry> items = RewardManager.mQuestRewards.ItemLooted;
        items = RewardManager.mQuestRewards.GetLootBoxRewardsOnly();
        // The output array is sized to the root nodes. A null root node leaves its slot null, so
        // callers must null-check entries.
        _scripts = new PostMatchVictoryStarLootScript[_rootNode.Length];

        for( int i = 0; i < _rootNode.Length; i++ ) {

            if (_rootNode[i] != null) {
                GameObject root = _rootNode[i].InstantiateAsChild(_prefab);
                root.SetActive(true);

                _scripts[i] = root.GetComponent<PostMatchVictoryStarLootScript>();

                // Slot i takes the i-th loot-box reward, or null when there are fewer rewards than
                // slots, and the i-th open cost, so LootOpenCost needs at least as many entries as
                // root nodes. The fourth argument is true from index starCount up: with 2 stars
                // and 3 slots, only slot 2 gets true.
                _scripts[i].Populate(i, i >= items.Count ? null : items[i], MiscParams.LootOpenCost[i], (starCount <= i), Singleton<PlayerInfoScript>.Instance.StateData.IsFactionFeud);
            }
        }

    }
    
    /// <summary>
    /// Instantiates nothing and returns null when there is no first-time reward. A missing holder
    /// script still returns the instantiated object, just unpopulated.
    /// </summary>
    public static GameObject PopulateGuaranteedReward( GameObject _prefab, GameObject _rootNode, bool isGuaranteed = false ) {

        RewardEntry firstTimeReward = GetFirstTimeReward();
        if (firstTimeReward == null) {
            return null;
        }

        GameObject root = _rootNode.InstantiateAsChild(_prefab);

        PostMatchRewardHolderScript script = root.GetComponent<PostMatchRewardHolderScript>();

        if (script != null) {
            script.Populate(firstTimeReward, true, isGuaranteed);
    }

        return root;
    }

    public static void PopulateBaseRewards(GameObject _prefab, GameObject _rootNode) {

        List<RewardEntry> items = RewardManager.mQuestRewards.GetBaseRewardsOnly();

        // One prefab instance per base reward, in list order; an empty list adds nothing.
        foreach (RewardEntry entry in items) {
            GameObject root = _rootNode.InstantiateAsChild(_prefab);

            PostMatchRewardHolderScript script = root.GetComponent<PostMatchRewardHolderScript>();

            if (script != null) {
                script.Populate(entry, true, false);
            }
        }
    }

    /// <summary>
    /// Called when player wins and finishes the VFX.
    /// Exits to FrontEndScene.
    /// </summary>
    public static void Exit(SceneFlowManager.ReturnLocation _returnLocation = SceneFlowManager.ReturnLocation.NotSet) {
        // Progress is refreshed only after the tutorial is complete, and before EndPostMatch reads
        // the destination.
        returnLocation = _returnLocation;
        if (Singleton<TutorialController>.Instance.IsFTUEComplete())
        {
            Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.RefreshPVEProgress(null);
        }
        EndPostMatch();
    }

    public static void EndPostMatch() {

        if (returnLocation != SceneFlowManager.ReturnLocation.NotSet ) {

            if (returnLocation == SceneFlowManager.ReturnLocation.FactionFeudPrep) {
                // A missing alliance manager, no alliance, or an alliance ID that is empty or a
                // single space sends the player to the main menu instead of Faction Feud prep.
                SceneFlowManager.ReturnLocation returnFFLocation = (AllianceManager.Instance == null || AllianceManager.Instance.PlayerAlliance == null || string.IsNullOrEmpty(AllianceManager.Instance.PlayerAlliance.ID) || AllianceManager.Instance.PlayerAlliance.ID == " ")
                    ?
                        SceneFlowManager.ReturnLocation.MainMenu
                    :
                        SceneFlowManager.ReturnLocation.FactionFeudPrep;

                // These destinations clear SceneFlowManager's stored location and jump straight
                // there with GotoFrontEnd, without the black fade.
                SceneFlowManager.Instance.SetReturnLocation(SceneFlowManager.ReturnLocation.NotSet);
                GotoFrontEnd.To(returnFFLocation);
                return;
            }
            else if (returnLocation == SceneFlowManager.ReturnLocation.FightCardHub) {
                SceneFlowManager.Instance.SetReturnLocation(SceneFlowManager.ReturnLocation.NotSet);
                GotoFrontEnd.To(returnLocation);
                return;
            }else if(returnLocation == SceneFlowManager.ReturnLocation.FightMenu){
                SceneFlowManager.Instance.SetReturnLocation(SceneFlowManager.ReturnLocation.NotSet);
                GotoFrontEnd.To(returnLocation);
                return;
            }

            // Any other explicit destination is stored on SceneFlowManager, and the front end is
            // loaded only once the fade finishes.
            SceneFlowManager.Instance.SetReturnLocation(returnLocation);
            ScreenFadeController fadeCtrl = Singleton<ScreenFadeController>.Instance;
            fadeCtrl.ShowBlackFade(LoadFrontEndSceneAfterFade);
            return;

        } else {

            // Force Pvp to open if user came from Pvp
            if (Singleton<PlayerInfoScript>.Instance.StateData.IsPVP && DeepLinkManager.CachedTargetURI == null) {
                SceneFlowManager.Instance.SetReturnLocation(SceneFlowManager.ReturnLocation.Pvp);
            }

            // Force Ff to open if user came from Ff
            if (Singleton<PlayerInfoScript>.Instance.StateData.IsFactionFeud) {
                {
                    // The Faction Feud flag is cleared even when a cached deep link stops the
                    // redirect, so a later match does not keep routing back to Faction Feud.
                    Singleton<PlayerInfoScript>.Instance.StateData.IsFactionFeud = false;

                    // A cached deep link takes priority: the code falls through to the plain fade,
                    // and SceneFlowManager keeps whatever location it already had.
                    if (DeepLinkManager.CachedTargetURI == null) {
                        SceneFlowManager.ReturnLocation returnFFLocation = (AllianceManager.Instance == null || AllianceManager.Instance.PlayerAlliance == null || string.IsNullOrEmpty(AllianceManager.Instance.PlayerAlliance.ID) || AllianceManager.Instance.PlayerAlliance.ID == " ")
                            ?
                                SceneFlowManager.ReturnLocation.MainMenu
                            :
                                SceneFlowManager.ReturnLocation.FactionFeud;

                        SceneFlowManager.Instance.SetReturnLocation(SceneFlowManager.ReturnLocation.NotSet);
                        GotoFrontEnd.To(returnFFLocation);
                        return;
                    }
                }
            }

            ScreenFadeController fadeCtrl = Singleton<ScreenFadeController>.Instance;
            fadeCtrl.ShowBlackFade(LoadFrontEndSceneAfterFade);
        }
    }

    public static void LoadFrontEndSceneAfterFade() {

        // Only while the tutorial is unfinished, the downloader is flagged to run its
        // post-tutorial download and slideshow once the front end is up.
        if(Singleton<TutorialController>.HasInstance && !Singleton<TutorialController>.Instance.IsFTUEComplete()) {
            WPAssetBundleDownloader.Instance.ShouldTriggerAfterFTUEDownload = true;
            WPAssetBundleDownloader.Instance.ShouldTriggerSlideShow = true;
        }

        // Queued UI is cleared before the scene load so that no screens queued during the match
        // carry over.
        Singleton<UIManager>.Instance.ForceClearQueue();

        SceneFlowManager.Instance.LoadFrontEndScene();
    }

    /// <summary>
    /// Called from VFXController when Result animation is finished.
    /// </summary>
    public static void MatchResultReceived() {
        // The interstitial is preloaded only when interstitial ads are active in the UI manager
        // and the placement is enabled for this player's segment.
        if(Singleton<UIManager>.Instance.InterstitialAds_Active && GameSegmentationManager.Instance.IsAdvertPlacementActive(WPAdsPlacementType.Interstitial)) {
            WPAdsManager.Instance.LoadInterstitial(null);
        }

        // Analytics
        WPAnalyticsManager.Instance.SetWinForBattleDataTrack(resultWin);
        int[] remainingHealth = new int[Singleton<WPGame>.Instance.UserPlayers.Length];

        for (int i = 0; i < Singleton<WPGame>.Instance.UserPlayers.Length; ++i) {
            remainingHealth[i] = (int)Singleton<WPGame>.Instance.UserPlayers[i].HP;
        }

        // A win requests a rating prompt and a loss clears the request.
        Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.RatingRequestTrigger = resultWin;

        if (resultWin) {

            if (Singleton<PlayerInfoScript>.Instance.StateData.IsPVP) {
                DataManagerCore<GameAchievementDataDataManager, GameAchievementData>.Instance.SetAchievement(AchievementConditionType.Win_PVP, 1);
            }
            else {
                DataManagerCore<GameAchievementDataDataManager, GameAchievementData>.Instance.SetAchievement(AchievementConditionType.Win_PVE, 1);
                DataManagerCore<GameAchievementDataDataManager, GameAchievementData>.Instance.SetAchievement(AchievementConditionType.Daily_Win_PVE, 1);

                var questData = Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest;
                if (questData != null && questData.IsBoss && Singleton<PlayerInfoScript>.Instance.StateData.IsFightCard) {
                }
            }
        }

        // Unlocks and HandleAnalytics run only for non-PVP wins; Faction Feud wins skip unlock
        // processing but still reach HandleAnalytics.
        if (!Singleton<PlayerInfoScript>.Instance.StateData.IsPVP && resultWin) {
            QuestData questData = Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest;

            if (Singleton<PlayerInfoScript>.Instance.StateData.IsPVP == false && !Singleton<PlayerInfoScript>.Instance.StateData.IsFactionFeud) {
                var difficulty = Singleton<PlayerInfoScript>.Instance.StateData.GetCurrentQuestDifficulty();
                Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.ProcessUnlocks(difficulty, questData, RewardManager.GetStarCount(resultWin));

                if (!Singleton<PlayerInfoScript>.Instance.StateData.IsFightCard) {
                    // Fight card wins do not update WonQuestInLastPVEBattle.
                    Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.WonQuestInLastPVEBattle = questData.ID;
                }
            }
            HandleAnalytics(resultWin);
        }

        bool shopPackRewarded = false;
        // Equivalent to resultWin || IsPVP: entered for every PVP result and for non-PVP wins, but
        // not for PVE or Faction Feud losses.
        if ((resultWin && !Singleton<PlayerInfoScript>.Instance.StateData.IsPVP) || Singleton<PlayerInfoScript>.Instance.StateData.IsPVP) {

            if (resultWin)
            {
                RewardManager.DebugForceReward();
            }
            if (Singleton<PlayerInfoScript>.Instance.StateData.IsPVP)
            {
                RewardManager.GetClientQuestReward(Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest, resultWin);
            }

            if (Singleton<PlayerInfoScript>.Instance.StateData.IsFactionFeud) {
                // For Faction Feud, the shared quest rewards are replaced by a local set with no
                // base rewards and three health-pack loot entries, so PopulateStarRewards shows
                // these.
                RewardManager.QuestRewards localProgressionRewards = new RewardManager.QuestRewards();
                localProgressionRewards.BaseRewardsCount = 0;

                List<RewardEntry> lootBoxItems = new List<RewardEntry>();
                try{
                    RewardEntry item0 = new RewardEntry("HealthPack", MiscParams.LootBoxHealBonus[0]);
                    RewardEntry item1 = new RewardEntry("HealthPack", MiscParams.LootBoxHealBonus[1]);
                    RewardEntry item2 = new RewardEntry("HealthPack", MiscParams.LootBoxHealBonus[2]);
                    lootBoxItems.Add(item0);
                    lootBoxItems.Add(item1);
                    lootBoxItems.Add(item2);
                }catch(System.ArgumentException){}

                localProgressionRewards.ItemLooted = lootBoxItems;
                RewardManager.mQuestRewards = localProgressionRewards;
            }
        }

        string battleToken = string.Empty;
        // The battle token stays empty unless the game is in fight card mode and the state says
        // fight card, and the league's fight card exists.
        if (Singleton<WPGame>.Instance.fightCardMode && Singleton<PlayerInfoScript>.Instance.StateData.IsFightCard)
        {
            QuestData questData = Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest;
            if (questData != null)
            {
                FightCard fc = Singleton<FightCardManager>.Instance.GetFightCardOfLeagueID(questData.League.ID);
                if(fc != null)
                {
                    battleToken = fc.TransactionID;
                }
            }
        }

        // Do this before save, because the save
        // is where we deactivate match state
        // and we need IsPVP for analytics info

        if (!shopPackRewarded) {
            // A missing war score is reported as 0; the gem count comes from the first team.
            WPAnalyticsManager.Instance.TrackBattleComplete(resultWin, RewardManager.GetStarCount(resultWin), (int) Singleton<WPGame>.Instance.Teams[0].lootGemCount, matchWarScore == null ? 0 : (int) matchWarScore, scoreBreakdown, battleToken);
        }

        Singleton<PlayerInfoScript>.Instance.SaveWP(null);
        // The back button is registered only after saving, and pressing it runs Exit with no
        // explicit destination.
        BackButtonManager.Instance.AddBackCall(OnClickExit);

        if (onMatchResultReceived != null) {
            onMatchResultReceived();
        }
    }

    private static void HandleAnalytics(bool win) {
        WPAnalyticsManager.Instance.UpdateProperty("battles_completed", 1);
        WPAnalyticsManager.Instance.UpdateProperty(!Singleton<PlayerInfoScript>.Instance.StateData.IsPVP ? "num_pve_played" : "num_pvp_played", 1);

        if (!win) {
            // A repeat failure of the same quest increments the count, and a different quest
            // restarts it at 1: failing Q, Q, then R gives 2, then 1.
            if(Singleton<PlayerInfoScript>.Instance.StateData.PreviouslyFailedQuestID == Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest.ID) {
                Singleton<PlayerInfoScript>.Instance.StateData.FailedQuestCount++;
            } else {
                Singleton<PlayerInfoScript>.Instance.StateData.FailedQuestCount = 1;
            }

            WPAnalyticsManager.Instance.SetUserAttributeForLeanplum("lp.failed_same_quest_count", Singleton<PlayerInfoScript>.Instance.StateData.FailedQuestCount, true);
            Singleton<PlayerInfoScript>.Instance.StateData.PreviouslyFailedQuestID = Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest.ID;

            WPAnalyticsManager.Instance.UpdateProperty("battles_lost", 1);
        } else { // Win
            // Win bookkeeping runs only after the tutorial is complete; during the tutorial
            // nothing is reset or counted.
            if (Singleton<TutorialController>.Instance.IsFTUEComplete()) {
                Singleton<PlayerInfoScript>.Instance.StateData.FailedQuestCount = 0;
                Singleton<PlayerInfoScript>.Instance.StateData.PreviouslyFailedQuestID = string.Empty;

                WPAnalyticsManager.Instance.SetUserAttributeForLeanplum("lp.failed_same_quest_count", Singleton<PlayerInfoScript>.Instance.StateData.FailedQuestCount);
                WPAnalyticsManager.Instance.SetUserAttributeForLeanplum("lp.completed_quest", Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest.ID);

                WPPVEProgressionData pveProgressionData = Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData;
                string unlocksBook = pveProgressionData.GetUnlockFeature("unlock_book");
                string unlocksCircuit = pveProgressionData.GetUnlockFeature("unlock_league");

                string circuitCompleted = string.Empty;
                // The circuit and tour attributes are sent as empty strings unless the matching
                // unlock feature is non-empty, in which case they carry the current league ID or
                // book ID.
                if (!string.IsNullOrEmpty(unlocksCircuit)) {
                    circuitCompleted = Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuestLeague.ID;
                }

                WPAnalyticsManager.Instance.SetUserAttributeForLeanplum("lp.completed_circuit", circuitCompleted);

                string bookCompleted = string.Empty;
                if (!string.IsNullOrEmpty(unlocksBook)) {
                    bookCompleted = Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuestLeague.BookID;
                }

                WPAnalyticsManager.Instance.SetUserAttributeForLeanplum("lp.completed_tour", bookCompleted, true);

                WPAnalyticsManager.Instance.UpdateProperty("battles_won", 1);
                WPAnalyticsManager.Instance.UpdateProperty(!Singleton<PlayerInfoScript>.Instance.StateData.IsPVP ? "num_pve_won" : "num_pvp_won", 1);
            }
        }
    }

    /// <summary>
    /// Parameterless wrapper so Exit can be registered as a back-button callback with the NotSet
    /// destination.
    /// </summary>
    static void OnClickExit() {
        Exit();
    }

    #region Payment

    /// <summary>
    /// Returns the top unlocked star's reward.
    /// </summary>
    public static RewardEntry GetFirstTimeReward() {

        // For fight cards, the reward is the current fight card's reward-tier item at the quest's
        // position in its league's quest list. The quest must be in that list and the tier must
        // have an item at that index.
        if (Singleton<PlayerInfoScript>.Instance.StateData.IsFightCard) {
            QuestData quest = Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest;
            FightCard fightCard = Singleton<FightCardManager>.Instance.GetFightCardOfLeagueID(quest.League.ID);
            int index = quest.League.Quests.FindIndex(q => {
               return q.ID == quest.ID;
            });
            FightCardRewardsData.RewardItem rewardItem = fightCard.GetRewardTier().Items[index];
            return rewardItem.reward;
        }
        else if (!Singleton<PlayerInfoScript>.Instance.StateData.IsPVP && !Singleton<PlayerInfoScript>.Instance.StateData.IsFactionFeud) {

            // Outside fight cards, only plain PVE returns the guaranteed entry; PVP and Faction
            // Feud get null.
            RewardEntry rewardEntry = RewardManager.mQuestRewards.GuaranteedRewardEntry;

            return rewardEntry;
        }
        return null;
    }

    public static void PayToOpenLoot(int _lootIndex, MessageCallback callback = null) {
        string battleID = WPAnalyticsManager.Instance.GetStoredBattleID();
        // The shared result fields are cleared before each request so that results from an earlier
        // opening are not read as this one's.
        resultRewardsReceived = false;
        resultRewards = null;
        int totalTalent = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetTotalTalentOfWrestlersOnTeam(false);
        TFServerOp operation = Multiplayer.Multiplayer.OpenLockedLootBox(Singleton<SessionManager>.Instance.theSession, _lootIndex, totalTalent, callback);
        // Blocks on message 8005 for this operation; the block is registered before Execute, so a
        // fast reply cannot arrive before the wait is in place.
        Singleton<ICMultiplayer>.Instance.BlockTillMessage(8005, null, operation);
        operation.Execute();
    }

    /// <summary>
    /// Cleared by PayToOpenLoot at the start of each loot-opening request.
    /// </summary>
    public static bool resultRewardsReceived = false;
    public static RewardEntry[] resultRewards = null;

    #endregion
}
