/*
 * Plays a scripted reveal for one of three feud events (opponent found, end of a brawl, end of a
 * feud), chosen from the ScreenInfo the screen is pushed with. PushRoutine reads the mode and IDs,
 * reports the display to FactionFeudManager, then plays a reset tween whose callback hides every
 * block and starts AnimSequence. AnimSequence holds the global InputLock while it waits up to 100
 * frames for the manager data the mode needs, and closes the screen if that data never arrives.
 * Otherwise it fills the faction tile and member grid and plays show and hide tweens on fixed
 * delays. For end of feud a tap then starts AnimSequenceRewards once, which finds the faction's
 * rank tier to fill the trophy and reward panels; isLocked records whether this screen currently
 * holds the lock so each path releases it once.
 */
using MisaFen;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FactionFeudWarAnimsScript : UIScreen
{
    public const string prefabName = "frontEnd_factionFeud_warAnims";

    /// <summary>
    /// Keys looked up in the ScreenInfo by PushRoutine; whoever pushes this screen stores the mode,
    /// brawl ID and feud ID under these names.
    /// </summary>
    public const string infoWarAnimMode = "warAnimMode";
    public const string infoBrawlID = "brawlID";
    public const string infoFeudID = "feudID";

    [Header("Roots")]

    public Image ODLBackground;

    public GameObject TopSpacerRoot;
    public GameObject TitleBlockRoot;
    public GameObject FactionBlockRoot;
    public GameObject MembersBlockRoot;
    public GameObject ScorePlateBlockRoot;
    public GameObject StatBlockRoot;

    public GameObject CongratsRoot;
    public GameObject WinnerBlockRoot;
    public GameObject RewardsBlockRoot;
    public GameObject TapToContinueRoot;

    public FauxParticleSystem FactionIconSmokeFX;

    [Header("")]

    public LORNETIATextMeshProUGUI val_Title;

    public FactionFeudFactionTileScript FactionTile;
    public FactionFeudMemberLineupTileScript FactionMemberTileTemplate;
    public GameObject memberGrid;
    public LORNETIATextMeshProUGUI val_BrawlPageTimerType;
    public LORNETIATextMeshProUGUI val_BrawlPageTimer;

    //member template
    public GameObject FactionTileTimerRoot;
    public GameObject FactionTileWarScoreRoot;
    public GameObject FactionTilePowerRoot;
    public LORNETIATextMeshProUGUI val_FactionTileWarScore;
    public LORNETIATextMeshProUGUI val_FactionTilePower;

    public LORNETIATextMeshProUGUI val_TotalWarScore;

    //trophy and rewards information
    public Image TrophyArt;
    public LORNETIATextMeshProUGUI val_TrophyPlace;
    public LORNETIATextMeshProUGUI val_TrophyDesc;
    public GameObject RewardScrollTile;

    /// <summary>
    /// True only while this screen holds InputLock; every unlock site checks and clears it, so one
    /// Lock is matched by exactly one Unlock.
    /// </summary>
    private bool isLocked = false;
    /// <summary>
    /// Makes the END_OF_FEUD rewards sequence start on the first tap only; StartAnimation clears it
    /// for each new run.
    /// </summary>
    private bool isTapped = false;
    private string thisBrawlID = string.Empty;
    private string thisFeudID = string.Empty;

    /// <summary>
    /// Handle to the running AnimSequence, set in ResetRoots and cleared when the sequence ends,
    /// times out or is stopped; StopAnimation relies on it being null when nothing runs.
    /// </summary>
    private Coroutine animCo = null;
    private bool requestedLeaderboardData = false;

    [Header("Tween Controllers")]

    public UITweenController ResetTween;

    public UITweenController ShowTitleBlockTween;

    public UITweenController ShowFactionTileTween;
    public UITweenController HideFactionTileTween;

    public UITweenController ShowMembersBlockTween;
    public UITweenController HideMembersBlockTween;

    public UITweenController ShowScorePlateBlockTween;

    public UITweenController ShowStatBlockTween;
    public UITweenController HideStatBlockTween;

    public UITweenController ShowCongratsTween;
    public UITweenController ShowWinnerBlockTween;

    public UITweenController ShowRewardsBlockTween;

    public UITweenController ShowTapToContinueTween;
    public UITweenController HideTapToContinueTween;
    public UITweenController OpponentFoundTween;

    private WarAnimModes animMode = WarAnimModes.OPPONENT_FOUND;

    public override void Setup()
    {
        // The template stays hidden so that only its clones show in the grid; PopulateMemberTiles
        // activates each clone it makes.
        FactionMemberTileTemplate.gameObject.SetActive(false);
    }

    /// <summary>
    /// Handle to UpdateTimerCo, kept so StartTimer can stop a previous timer before starting
    /// another.
    /// </summary>
    private Coroutine timerCo = null;

    public override IEnumerator PushRoutine(ScreenInfo info)
    {

        LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage("UI/Backgrounds/BG_FeudMap", ODLBackground);
        // animMode and both IDs must be set before LogShowAnim and StartAnimation, because both
        // branch on the mode and the IDs.
        animMode = info.TryGet<WarAnimModes>(infoWarAnimMode);
        thisBrawlID = info.TryGet<string>(infoBrawlID);
        thisFeudID = info.TryGet<string>(infoFeudID);
        // Both run before the base push routine yields, so the reset tween and the data wait begin
        // while the screen is still being shown.
        LogShowAnim();
        StartAnimation();
        yield return base.PushRoutine(info);
    }

    public override IEnumerator PopRoutine()
    {
        // Stopping first lets a sequence cut off mid-way release the input lock before the base
        // pop runs.
        StopAnimation();
        return base.PopRoutine();
    }

    private void LogShowAnim()
    {
        // Each mode reports its matching ID to FactionFeudManager; an empty ID only skips the
        // report, and the animation still plays.
        switch (animMode)
        {
            case WarAnimModes.END_OF_BRAWL:
                if (!string.IsNullOrEmpty(thisBrawlID))
                {
                    FactionFeudManager.Instance.ShowEndBrawlAnim(thisBrawlID);
                }
                break;
            case WarAnimModes.END_OF_FEUD:
                if (!string.IsNullOrEmpty(thisFeudID))
                {
                    FactionFeudManager.Instance.ShowFeudEndAnim(thisFeudID);
                }
                break;
            case WarAnimModes.OPPONENT_FOUND:
                if (!string.IsNullOrEmpty(thisBrawlID))
                {
                    FactionFeudManager.Instance.ShowBrawlMatchMakeAnim(thisBrawlID);
                }
                break;
        }

        //save current WP to local file
        PlayerInfoScript.Instance.SaveWP(null);
    }

    #region Animation

    /// <summary>
    /// Selects the branch AnimSequence takes and whether a tap opens the rewards view (END_OF_FEUD)
    /// or closes the screen.
    /// </summary>
    public enum WarAnimModes
    {
        OPPONENT_FOUND,
        END_OF_BRAWL,
        END_OF_FEUD
    }

    private void StartAnimation()
    {
        isTapped = false;
        // Nothing is populated until ResetTween finishes, because AnimSequence is started only
        // from the ResetRoots callback.
        ResetTween.PlayWithCallback(ResetRoots);
    }

    private void StopAnimation()
    {
        // Only the coroutine stored in animCo is stopped here; AnimSequenceRewards and the
        // reward-tile coroutine are started without a stored handle. The lock is released only
        // inside this branch.
        if (animCo != null)
        {
            StopCoroutine(animCo);
            animCo = null;

            if (isLocked)
            {
                InputLock.Unlock();
                isLocked = false;
            }
        }
    }

    private void ResetRoots()
    {
        // Every block starts hidden so each sequence reveals from a known state; TapToContinueRoot
        // is instead activated, and its appearance is left to the tap-to-continue tweens.
        TitleBlockRoot.SetActive(false);
        FactionBlockRoot.SetActive(false);
        MembersBlockRoot.SetActive(false);
        ScorePlateBlockRoot.SetActive(false);
        StatBlockRoot.SetActive(false);
        CongratsRoot.SetActive(false);
        WinnerBlockRoot.SetActive(false);
        RewardsBlockRoot.SetActive(false);
        TapToContinueRoot.SetActive(true);
        // Stopping any earlier run before starting keeps two sequences from driving the same
        // tweens, and releases a lock the earlier run may still hold.
        StopAnimation();
        animCo = StartCoroutine(AnimSequence());
    }

    /// <summary>
    /// Watched by Update; setting it true replays the sequence in test mode.
    /// </summary>
    public bool testWarAnim = false;
    /// <summary>
    /// Once set, AnimSequence skips the input lock and the data checks, and populates from whatever
    /// manager data exists; nothing in the shown code clears it.
    /// </summary>
    public bool inTestMode = false;

    IEnumerator AnimSequence()
    {
        if (!inTestMode)
        {
            if (!isLocked)
            {
                InputLock.Lock();
                isLocked = true;
            }

            // Each wait loop yields one frame per retry, so the budget is 100 frames, about 1.7
            // seconds at 60 fps, before the screen gives up.
            int validateRetryMax = 100;
            int validateRetry = 0;

            if (animMode == WarAnimModes.OPPONENT_FOUND)
            {
                // Opponent data counts as ready once the current matchup exists, has a non-empty
                // name and has at least one member.
                while (FactionFeudManager.Instance.curOpponentMatchup == null ||
                       string.IsNullOrEmpty(FactionFeudManager.Instance.curOpponentMatchup.name) ||
                       FactionFeudManager.Instance.curOpponentMatchup.members == null ||
                       FactionFeudManager.Instance.curOpponentMatchup.GetMemberCount() == 0)
                {
                    // On a timeout the post-increment leaves validateRetry at 101: after 100
                    // yields it reads 100, the test 100 < 100 fails and bumps it to 101. That
                    // meets the >= check below.
                    if (validateRetry++ < validateRetryMax)
                    {
                        yield return null;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else if (animMode == WarAnimModes.END_OF_BRAWL)
            {
                // Needs both the previous alliance matchup and the previous opponent matchup with
                // names; their member lists are not checked here.
                while (FactionFeudManager.Instance.prevAllianceMatchup == null ||
                       string.IsNullOrEmpty(FactionFeudManager.Instance.prevAllianceMatchup.name) ||
                       FactionFeudManager.Instance.prevOpponentMatchup == null ||
                       string.IsNullOrEmpty(FactionFeudManager.Instance.prevOpponentMatchup.name))
                {
                    if (validateRetry++ < validateRetryMax)
                    {
                        yield return null;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else if (animMode == WarAnimModes.END_OF_FEUD)
            {
                // End of feud waits only for the leaderboard to exist; the rank check follows.
                while (FactionFeudManager.Instance.curFactionFeudLeaderBoard == null)
                {
                    if (validateRetry++ < validateRetryMax)
                    {
                        yield return null;
                    }
                    else
                    {
                        break;
                    }
                }

                //additional check to make sure this own faction received is in the leaderboard
                int myRank = FactionFeudManager.Instance.GetMyFactionRank();
                // A rank of -1 or one past the leaderboard's length forces the timeout path,
                // closing the screen. For example, rank 12 with 10 entries closes it, while rank
                // 10 with 10 entries goes on.
                if (FactionFeudManager.Instance.curFactionFeudLeaderBoard == null || myRank < 0 || FactionFeudManager.Instance.curFactionFeudLeaderBoard.Count < myRank)
                {
                    validateRetry = validateRetryMax;
                }
            }

            //end coroutine and close the screen if there is valid info
            if (validateRetry >= validateRetryMax)
            {
                // The lock is released before closing so input is not left blocked after the
                // screen leaves.
                if (isLocked)
                {
                    InputLock.Unlock();
                    isLocked = false;
                }

                CloseScreen();
                animCo = null;
                yield break;
            }
        }

        // END_OF_FEUD sets this so its rewards view starts without waiting for a tap.
        bool autoTap = false;

        yield return new WaitForSeconds(0.15f);

        //populate with data
        if (animMode == WarAnimModes.OPPONENT_FOUND ||
            animMode == WarAnimModes.END_OF_BRAWL)
        {
            // OPPONENT_FOUND passes the matchup's factionCount as the size, while END_OF_BRAWL
            // below passes GetMemberCount(); the war score argument after it is fixed at 0.
            if (FactionFeudManager.Instance.curOpponentMatchup != null && animMode == WarAnimModes.OPPONENT_FOUND)
            {
                FactionFeudMatchup curFF = FactionFeudManager.Instance.curOpponentMatchup;
                FactionTile.PopulateValues(curFF.factionName, curFF.factionLogo, curFF.factionLevel, curFF.factionCount, curFF.factionWarScore, 0, curFF.GetTotalTalent());
            }
            if (animMode == WarAnimModes.END_OF_BRAWL && FactionFeudManager.Instance.prevOpponentMatchup != null)
            {
                FactionFeudMatchup prevFF = FactionFeudManager.Instance.prevOpponentMatchup;
                if (prevFF != null)
                {
                    int size = prevFF.GetMemberCount();
                    FactionTile.PopulateValues(prevFF.factionName, prevFF.factionLogo, prevFF.factionLevel, size, prevFF.factionWarScore, 0, prevFF.GetTotalTalent());
                }
            }

            //set title
            if (animMode == WarAnimModes.OPPONENT_FOUND)
            {
                // OPPONENT_FOUND hides the tile's war score. END_OF_BRAWL hides the timer and
                // shows the war score and score plate instead.
                val_Title.text = LORNETIALocalization.Get("!!FF_OPP_FOUND");
                FactionTileWarScoreRoot.SetActive(false);
            }
            else
            {
                val_Title.text = LORNETIALocalization.Get("!!FF_BRAWL_ENDED");
                FactionTileTimerRoot.SetActive(false);
                FactionTileWarScoreRoot.SetActive(true);
                ScorePlateBlockRoot.SetActive(true);
            }
        }
        else if (animMode == WarAnimModes.END_OF_FEUD)
        {
            val_Title.text = LORNETIALocalization.Get("!!FF_FEUD_OVER");

            // The rank is 1-based here: rank 1 reads leaderboard[0]. The guard skips populating
            // when the rank is -1 or larger than the entry count.
            int myFactionRank = FactionFeudManager.Instance.GetMyFactionRank();
            if (FactionFeudManager.Instance.curFactionFeudLeaderBoard.Count >= myFactionRank && myFactionRank != -1)
            {
                FactionFeudLeaderboardEntryData curFF = FactionFeudManager.Instance.curFactionFeudLeaderBoard[myFactionRank - 1];
                FactionTile.PopulateLeaderboard(curFF, 0);
            }
            FactionTileTimerRoot.SetActive(false);
            FactionTileWarScoreRoot.SetActive(true);
            FactionBlockRoot.SetActive(true);
            autoTap = true;
        }

        yield return new WaitForSeconds(0.3f);

        //wait for first animation
        if (animMode == WarAnimModes.OPPONENT_FOUND)
        {
            // In this mode OpponentFoundTween alone reveals the blocks; none of the roots are
            // activated one by one here.
            yield return new WaitForSeconds(0.3f);

            OpponentFoundTween.Play();
            //faction members
            if (FactionFeudManager.Instance.curOpponentMatchup != null)
            {
                PopulateMemberTiles(FactionFeudManager.Instance.curOpponentMatchup.members, false);
            }

            // The smoke effect starts about 1.2 seconds after the member tiles are built.
            yield return new WaitForSeconds(1.2f);
            //fx
            FactionIconSmokeFX.gameObject.SetActive(true);

            yield return new WaitForSeconds(0.2f);
        }
        else if (animMode == WarAnimModes.END_OF_BRAWL)
        {
            // Timeline of this branch: the opponent's tile and members show, hold for 5.5 seconds
            // and hide. The same tile and grid are then refilled with the player's alliance and
            // shown again, with the score plate last. With the earlier delays this is about 8.15
            // seconds before input unlocks.
            yield return new WaitForSeconds(0.3f);

            //activate
            TitleBlockRoot.SetActive(true);
            FactionBlockRoot.SetActive(true);
            MembersBlockRoot.SetActive(true);
            ScorePlateBlockRoot.SetActive(true);

            //animate
            ShowTitleBlockTween.Play();

            yield return new WaitForSeconds(0.1f);

            ShowFactionTileTween.Play();

            yield return new WaitForSeconds(0.1f);

            ShowMembersBlockTween.Play();

            if (FactionFeudManager.Instance.prevOpponentMatchup != null)
            {
                // Opponent members are shown with isAlly false and showWarScoreTotal true.
                PopulateMemberTiles(FactionFeudManager.Instance.prevOpponentMatchup.members, false, true);
            }

            yield return new WaitForSeconds(0.5f);

            yield return new WaitForSeconds(5f);

            HideFactionTileTween.Play();

            yield return new WaitForSeconds(0.3f);

            HideMembersBlockTween.Play();

            yield return new WaitForSeconds(0.3f);

            if (FactionFeudManager.Instance.prevAllianceMatchup != null)
            {
                // The tile is refilled while hidden, and the same show tween is reused to bring it
                // back with the alliance's values.
                FactionFeudMatchup prevFF = FactionFeudManager.Instance.prevAllianceMatchup;
                if (prevFF != null)
                {
                    int size = prevFF.GetMemberCount();
                    FactionTile.PopulateValues(prevFF.factionName, prevFF.factionLogo, prevFF.factionLevel, size, prevFF.factionWarScore, 0, prevFF.GetTotalTalent());
                }
            }
            ShowFactionTileTween.Play();

            yield return new WaitForSeconds(0.3f);

            // The total sums warScore over the non-null members; for example members scoring 120,
            // null and 80 give 200, which goes into val_TotalWarScore.
            int WarScoreTally = 0;
            if (FactionFeudManager.Instance.prevAllianceMatchup != null)
            {
                // PopulateMemberTiles clears the grid first, so the alliance tiles replace the
                // opponent's.
                PopulateMemberTiles(FactionFeudManager.Instance.prevAllianceMatchup.members, true, true);
                for (int i = 0; i < FactionFeudManager.Instance.prevAllianceMatchup.members.Length; i++)
                {
                    if (FactionFeudManager.Instance.prevAllianceMatchup.members[i] != null)
                    {
                        WarScoreTally = WarScoreTally + FactionFeudManager.Instance.prevAllianceMatchup.members[i].warScore;
                    }
                }
            }
            ShowMembersBlockTween.Play();
            val_TotalWarScore.text = WarScoreTally.ToString();
           
            yield return new WaitForSeconds(0.3f);

            ShowScorePlateBlockTween.Play();


            yield return new WaitForSeconds(0.5f);
        }

        // Unlocking before the tap prompt appears lets the player's tap reach OnClickTap.
        if (isLocked)
        {
            InputLock.Unlock();
            isLocked = false;
        }

        // The direct call works like a first tap: for END_OF_FEUD it starts AnimSequenceRewards
        // and sets isTapped, so the player's next tap closes the screen.
        if (autoTap)
        {
            OnClickTap();
        }
        else
        {
            yield return new WaitForSeconds(0.3f);
            ShowTapToContinueTween.Play();
        }

        animCo = null;
    }

    /// <summary>
    /// Takes its own lock, finds the leaderboard definition for the current feud (or the previous
    /// one when there is no current feud), picks the tier containing the faction's rank, and builds
    /// the trophy title, boost text and reward list before revealing the panels.
    /// </summary>
    IEnumerator AnimSequenceRewards()
    {
        if (!isLocked)
        {
            InputLock.Lock();
            isLocked = true;
        }

        int myRank = FactionFeudManager.Instance.GetMyFactionRank();
        int myRankPrizeIndex = -1;
        List<FactionFeudLeaderboardData> lbData = DataManagerCore<FactionFeudLeaderboardDataManager, FactionFeudLeaderboardData>.Instance.GetDatabase();
        Dictionary<string, string> myTrophy = new Dictionary<string, string>();
        string trophy1Art = string.Empty;
        string trophy2Art = string.Empty;
        string trophy3Art = string.Empty;
        List<FactionFeudLeaderboardTierData> tiers = new List<FactionFeudLeaderboardTierData>();
        RewardEntry[] rewards = null;
        
        //determine tier by id to prvfeud id
        int tierIndex = 0;
        // When a current feud exists only its leaderboard ID is compared; the previous feud is
        // used only when there is none. If no entry matches, tierIndex stays 0 and the first
        // leaderboard definition is used.
        for (int i = 0; i < lbData.Count; i++)
        {
            if (FactionFeudManager.Instance.curFactionFeud != null)
            {
                if (lbData[i].ID == FactionFeudManager.Instance.curFactionFeud.leaderboard.ID)
                {
                    tierIndex = i;
                }
            }
            else if (FactionFeudManager.Instance.prevFactionFeud != null && lbData[i].ID == FactionFeudManager.Instance.prevFactionFeud.leaderboard.ID)
            {
                tierIndex = i;
            }
        }
        myRank = FactionFeudManager.Instance.GetMyFactionRank();
        myRankPrizeIndex = -1;
        // Confirms tierIndex is a valid index. With an empty database this is skipped, leaving
        // rewards null and myTrophy empty.
        if (lbData.Count >= tierIndex + 1)
        {
            tiers = lbData[tierIndex].tiers;
            //based on tiers, find where rank falls
            for (int i = 0; i < tiers.Count; i++)
            {
                int rankMin = tiers[i].minimumRank;
                int rankMax = tiers[i].minimumRank;
                if (i != tiers.Count - 1)
                {
                    rankMax = tiers[i + 1].minimumRank;
                }
                else
                {
                    rankMax = int.MaxValue;
                }
                if (myRank >= rankMin && myRank < rankMax)
                {
                    myRankPrizeIndex = i;
                }
            }

            //make trophy card
            for (int i = 0; i < tiers.Count; i++)
            {
                // Only the matched tier is turned into a trophy card, so the body below runs at
                // most once.
                if (i != myRankPrizeIndex)
                {
                    continue;
                }

                Dictionary<string, string> newTrophy = new Dictionary<string, string>();

                //get place name
                if (i == 0)
                {
                    newTrophy.Add("title", LORNETIALocalization.Get("!!FF_FIRST_PLACE"));
                    FactionFeudTrophyData trophyData = DataManagerCore<FactionFeudTrophyDataManager, FactionFeudTrophyData>.Instance.GetData(tiers[i].trophyReward);
                    trophy1Art = trophyData.trophyArt;
                }
                else if (i == 1)
                {
                    newTrophy.Add("title", LORNETIALocalization.Get("!!FF_SECOND_PLACE"));
                    FactionFeudTrophyData trophyData = DataManagerCore<FactionFeudTrophyDataManager, FactionFeudTrophyData>.Instance.GetData(tiers[i].trophyReward);
                    trophy2Art = trophyData.trophyArt;
                }
                else if (i == 2)
                {
                    newTrophy.Add("title", LORNETIALocalization.Get("!!FF_THIRD_PLACE"));
                    FactionFeudTrophyData trophyData = DataManagerCore<FactionFeudTrophyDataManager, FactionFeudTrophyData>.Instance.GetData(tiers[i].trophyReward);
                    trophy3Art = trophyData.trophyArt;
                }
                else if (i > 2)
                {
                    // For later tiers the title is a rank span. For example, minimum 4 with a next
                    // minimum of 11 gives "4 - 10", and the last tier with minimum 11 gives "11+",
                    // each followed by the localized suffix.
                    string nthPlace = tiers[i].minimumRank.ToString();
                    if (i < tiers.Count - 1)
                    {
                        nthPlace = nthPlace + " - " + (tiers[i + 1].minimumRank - 1).ToString();
                    }
                    else
                    {
                        nthPlace = nthPlace + "+";
                    }
                    nthPlace = nthPlace + " " + LORNETIALocalization.Get("!!FF_NTH_PLACE");
                    newTrophy.Add("title", nthPlace);
                }

                //get place additional info
                if (i < 3)
                {
                    // The boost IDs are split on commas or semicolons and joined into readable
                    // text: IDs A, B, C give a new line, then "A, B & C!"; two IDs give "A & B!";
                    // one gives "A!".
                    string boostBase = DataManagerCore<FactionFeudTrophyDataManager, FactionFeudTrophyData>.Instance.GetData(tiers[i].trophyReward).trophyBoost.ToString();
                    string boostInfo = LORNETIALocalization.Get("!!FF_TROPHY_GIVES_BOOST");
                    if (!string.IsNullOrEmpty(boostBase))
                    {
                        string[] boostIDArray = boostBase.Split(new string[] { ",", ";" }, StringSplitOptions.None);
                        for (int j = 0; j < boostIDArray.Length; j++)
                        {
                            if (j == 0)
                            {
                                boostInfo += "\n";
                            }
                            else if (j == boostIDArray.Length - 1)
                            {
                                boostInfo += " & ";
                            }
                            else
                            {
                                boostInfo += ", ";
                            }
                            boostInfo += LORNETIALocalization.Get(BoostController.Instance.GetBoostNameByID(boostIDArray[j]));
                            if (j == boostIDArray.Length - 1)
                            {
                                boostInfo += "!";
                            }
                        }
                    }
                    newTrophy.Add("info", boostInfo);
                }
                // Rewards come from the matched tier; they stay null when no tier matched.
                rewards = tiers[i].seasonEndRewards;
                myTrophy = newTrophy;
            }
        }

        // Art loads only when the rank is 1, 2 or 3 and the tier at the same position set its art,
        // so rank and tier position must line up.
        if (TrophyArt != null && !string.IsNullOrEmpty(trophy1Art) && myRank == 1)
        {
            LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage(trophy1Art, TrophyArt);
        }
        if (TrophyArt != null && !string.IsNullOrEmpty(trophy2Art) && myRank == 2)
        {
            LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage(trophy2Art, TrophyArt);
        }
        if (TrophyArt != null && !string.IsNullOrEmpty(trophy3Art) && myRank == 3)
        {
            LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage(trophy3Art, TrophyArt);
        }

        //animation rewards view
        TitleBlockRoot.SetActive(true);
        RewardsBlockRoot.SetActive(true);
        CongratsRoot.SetActive(true);
        // A rank of -1 is excluded; ranks up to 3 also fill the place and boost text and show the
        // winner block.
        bool isTopRanked = myRank <= 3 && myRank != -1;
        if (isTopRanked)
        {
            if (myTrophy.ContainsKey("title")) 
            {
                val_TrophyPlace.text = myTrophy["title"];
            }
            else
            {
                val_TrophyPlace.text = string.Empty;
            }
            if (myTrophy.ContainsKey("info"))
            {
                val_TrophyDesc.text = myTrophy["info"];
            }
            else
            {
                val_TrophyDesc.text = string.Empty;
            }

            WinnerBlockRoot.SetActive(true);
        }
        
        // The winner and congrats tweens play only for top ranks, so the rewards block appears 0.1
        // seconds after the title, or 0.4 seconds after it for top ranks.
        ShowTitleBlockTween.Play();
        yield return new WaitForSeconds(0.1f);

        if (isTopRanked)
        {
            ShowWinnerBlockTween.Play();
            yield return new WaitForSeconds(0.2f);

            ShowCongratsTween.Play();
            yield return new WaitForSeconds(0.1f);
        }

        //show rewards
        ShowRewardsBlockTween.Play();
        RewardScrollTile.SetActive(true);
        // The tile is populated through a coroutine that waits until its trophy-tile component can
        // be found; rewards may be null here.
        StartCoroutine(PopulateRewardScrollTemplate(RewardScrollTile, string.Empty, rewards, true));

        if (isLocked)
        {
            // The lock is released before the tap prompt. isTapped is already true at this point,
            // so the next tap closes the screen.
            InputLock.Unlock();
            isLocked = false;
        }

        yield return new WaitForSeconds(0.3f);

        ShowTapToContinueTween.Play();
    }

    /// <summary>
    /// Clears the grid, copies the members into a list sorted by war score with the highest first,
    /// and clones one active tile per entry. Null members are kept and passed to Populate; the sort
    /// counts them as 0.
    /// </summary>
    private void PopulateMemberTiles(FactionFeudMember[] members, bool isAlly, bool showWarScoreTotal = false)
    {
        memberGrid.transform.DestroyAllChildren();

        List<FactionFeudMember> arrangedMembers = new List<FactionFeudMember>();
        for (int i = 0; i < members.Length; i++)
        {
            arrangedMembers.Add(members[i]);
        }
        arrangedMembers.Sort(this.CompareWarScore);

        List<FactionFeudMemberLineupTileScript> tiles = new List<FactionFeudMemberLineupTileScript>();
        for (int i = 0; i < arrangedMembers.Count; i++)
        {
            //create match-up tile for player
            FactionFeudMemberLineupTileScript mtIns = null;
            if (memberGrid != null)
            {
                mtIns = memberGrid.InstantiateAsChild(FactionMemberTileTemplate.gameObject).GetComponent<FactionFeudMemberLineupTileScript>();
                mtIns.gameObject.SetActive(true);
                mtIns.Populate(arrangedMembers[i], -1, isAlly, false, false, showWarScoreTotal);
                tiles.Add(mtIns);
            }
        }
    }

    /// <summary>
    /// Orders by warScore with the highest first, counting null members or members with an empty ID
    /// as 0. For example scores 50 and 120 return 1, which puts 120 ahead. List.Sort is not stable,
    /// so members with equal scores may appear in either order.
    /// </summary>
    public int CompareWarScore(FactionFeudMember a1, FactionFeudMember a2)
    {
        int a1_ws = 0;
        int a2_ws = 0;
        if (a1 != null && !string.IsNullOrEmpty(a1.ID))
        {
            a1_ws = a1.warScore;
        }
        if (a2 != null && !string.IsNullOrEmpty(a2.ID))
        {
            a2_ws = a2.warScore;
        }

        if (a1_ws > a2_ws)
        {
            return -1;
        }
        else if (a1_ws < a2_ws)
        {
            return 1;
        }

        return 0;
    }

    IEnumerator PopulateRewardScrollTemplate(GameObject tile, string trophyName, RewardEntry[] rewardArray, bool isMyRank = false)
    {
        // Yields one frame at a time until the component is present, then populates the tile once.
        while ((tile.GetComponent<FactionFeudLeaderboardTrophyTileScript>() == null))
        {
            yield return 0;
        }
        tile.GetComponent<FactionFeudLeaderboardTrophyTileScript>().Populate(trophyName, rewardArray, isMyRank);
    }

    /// <summary>
    /// The platform back action takes the same path as the close button.
    /// </summary>
    public override void Back()
    {
        OnClickClose();
    }

    public void OnClickClose()
    {
        CloseScreen();
    }

    public void OnClickTap()
    {
        // Only the first tap in END_OF_FEUD opens rewards; any other tap closes. isTapped is set
        // afterwards in both cases, so a second tap always closes.
        if (!isTapped && animMode == WarAnimModes.END_OF_FEUD)
        {
            StartCoroutine(AnimSequenceRewards());
        }
        else
        {
            OnClickClose();
        }
        isTapped = true;
    }

    private void HideCloseComplete()
    {

    }

    #region Timer

    void StartTimer()
    {
        // Stopping first keeps only one timer coroutine writing to the labels.
        StopTimer();
        timerCo = StartCoroutine(UpdateTimerCo());
    }

    void StopTimer()
    {
        if (timerCo != null)
        {
            StopCoroutine(timerCo);
            timerCo = null;
        }
    }

    IEnumerator UpdateTimerCo()
    {
        // Refreshes the labels once a second for as long as a current feud exists, and ends when
        // curFactionFeud becomes null. The remaining-time text is written only while the label is
        // active in the hierarchy. When no time is left, BuildSeasonDaysString(0) is shown.
        while (FactionFeudManager.Instance.curFactionFeud != null)
        {
            val_BrawlPageTimerType.text = LORNETIALocalization.Get("!!FF_ATTACK_TIMER");
            double secondsTillBrawlEnd = FactionFeudManager.Instance.warTimeLeftInFeud;
            if (secondsTillBrawlEnd > 0)
            {
                if (val_BrawlPageTimer.gameObject.activeInHierarchy) {
                        val_BrawlPageTimer.text = FactionFeudManager.Instance.warTimeLeftInFeudInString;
                }
            }
            else
            {
                val_BrawlPageTimer.text = PlayerInfoScript.BuildSeasonDaysString(0);
            }

            yield return new WaitForSeconds(1);
        }
    }

    #endregion
    #endregion

    /// <summary>
    /// test
    /// </summary>
    private void Update()
    {
        // The test trigger clears itself so it fires once per toggle, and turns on inTestMode so
        // the replay skips the input lock and the data checks.
        if (testWarAnim)
        {
            inTestMode = true;
            testWarAnim = false;
            int randMode = UnityEngine.Random.Range(0, 4);
            if (randMode > 2)
            {
                animMode = WarAnimModes.OPPONENT_FOUND;
            }
            else if (randMode > 1)
            {
                animMode = WarAnimModes.END_OF_BRAWL;
            }
            else
            {
                animMode = WarAnimModes.END_OF_FEUD;
            }
            animMode = WarAnimModes.END_OF_FEUD;
            IntroTween.Play();
            StartAnimation();
        }
    }
}
