/*
 * Runs the victory results screen. StartPostMatch queues the prefab, and PushRoutine calls
 * Populate, which loads the background and titles and starts VictorySequence once. That coroutine
 * locks input and waits for PostMatchUtils.resultReceived. It then builds the stars, loot boxes,
 * XP bar and reward tiles, and reveals them in a timed order. Faction feud matches end with a war
 * score reveal instead of the reward grid, XP animation and rank-up popup. The buttons are shown
 * and input is unlocked last. A separate static entry point for the tutorial waits for a tutorial
 * block and for multiplayer to stop blocking, then ends the post-match.
 */
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PostMatchVictoryController : PostMatchUIScreen
{
    /// <summary>
    /// Used both as the UIManager queue key in StartPostMatch and as the tutorial trigger key
    /// passed to CheckTrigger.
    /// </summary>
    public const string prefabName = "battle_postmatch_victory";

    [Header("Background")]
    [SerializeField] private Image ODLBackground;

    [Header("Node Info")]
    [SerializeField] private LORNETIATextMeshProUGUI val_NodeTitle;
    [SerializeField] private LORNETIATextMeshProUGUI val_NodeSubTitle;

    [Header("Stars")]
    [SerializeField] private GameObject star_Prefab;
    [SerializeField] private GameObject[] star_AttachPoints;
    /// <summary>
    /// Filled by InitializeScreen with one entry per star attach point. The star-loot loop indexes
    /// starScripts with the loot index, so this list needs at least as many entries as
    /// starLootScripts.
    /// </summary>
    [SerializeField] private List<PostMatchVictoryStarScript> starScripts;

    [Header("Star Loot")]
    [SerializeField] private GameObject starLoot_Prefab;
    [SerializeField] private GameObject[] starLoot_AttachPoints;
    /// <summary>
    /// Passed by ref to PostMatchUtils.PopulateStarRewards, which fills it. Index i is the loot box
    /// for star i.
    /// </summary>
    [SerializeField] private PostMatchVictoryStarLootScript[] starLootScripts;

    [Header("Rewards")]
    [SerializeField] private GameObject standardRewards_Root;
    [SerializeField] private GameObject warscoreRewards_Root;
    [SerializeField] private GameObject reward_Prefab;
    [SerializeField] private GameObject reward_Grid;
    [SerializeField] private GameObject guaranteedAttachPoint;
    [SerializeField] private GameObject guaranteedMoveTarget;
    [SerializeField] private LORNETIATextMeshProUGUI val_XP;
    [SerializeField] private LORNETIATextMeshProUGUI val_Rank;
    /// <summary>
    /// Kept equal to val_Rank's text after every rank update, both at setup and on each animation
    /// frame.
    /// </summary>
    [SerializeField] private LORNETIATextMeshProUGUI val_Rank_duplicate;
    [SerializeField] private Image val_XPFill;

    [Header("Tweens")]
    [SerializeField] private UITweenController ResetTween;
    [SerializeField] private UITweenController ShowBackgroundTween;
    [SerializeField] private UITweenController ShowVictoryTween;
    [SerializeField] private UITweenController ShowLootBagsTween;
    [SerializeField] private UITweenController ShowGuaranteedTween;
    [SerializeField] private UITweenController MoveGuaranteedTween;
    [SerializeField] private UITweenController ShowRewardsTween;
    [SerializeField] private UITweenController ShowButtonsTween;
    [SerializeField] private UITweenController RevealXPTween;

    [Header("Sound Effect")]
    public AudioClip XPSound;
    public AudioClip XPLightSound;

    /// <summary>
    /// Set by InitializeScreen. Decides whether the guaranteed tweens play and whether grid child 0
    /// is treated as the guaranteed slot.
    /// </summary>
    private bool hasWonGuaranteedReward;
    /// <summary>
    /// Created only in faction feud matches, and at most once. If creation fails it stays null and
    /// the war score reveal is skipped.
    /// </summary>
    private PostMatchWarScoreRewardsScript warsScoreRewards;
    /// <summary>
    /// Stays non-null once the sequence starts. Populate checks it so a second push does not
    /// restart the sequence or instantiate the stars again.
    /// </summary>
    private Coroutine victorySequenceCo = null;

    public static void StartPostMatch()
    {
        // Pushes with an empty ScreenInfo. Everything the screen shows is read from
        // PostMatchUtils, RewardManager and player data.
        UIScreen.ScreenInfo si = new UIScreen.ScreenInfo();
        MisaFen.Singleton<UIManager>.Instance.QueuePush(PostMatchVictoryController.prefabName, si);

    }

    public override void Setup()
    {

    }

    public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
    {
        // PushRoutine contains no yield, so Populate runs as soon as PushRoutine is called, before
        // the base push enumerator is iterated.
        Populate();

        return base.PushRoutine(info);
    }

    public override IEnumerator PopRoutine()
    {
        return base.PopRoutine();
    }

    public override void OnFocus()
    {
        base.OnFocus();
    }

    public override void OnLostFocus()
    {
        base.OnLostFocus();
    }

    public void Populate()
    {
        LORNETIAResourceManager.Instance.LoadOnDemandLooseTextureToImage("UI/Backgrounds/BG_PostMatchVictory", ODLBackground, null, null, false, true, null, 0.25f, true);

        PostMatchUtils.GetTitles(val_NodeTitle, val_NodeSubTitle);

        if (victorySequenceCo == null)
        {
            StartVictorySequence();
        }
    }

    private void Start()
    {
    }

    public void OnClickExit()
    {
        PostMatchUtils.Exit(SceneFlowManager.ReturnLocation.NotSet);
    }

    public static void StartEndPostMatchSequenceInFTUE(string _bid)
    {
        // Does nothing if no victory screen is currently open.
        PostMatchVictoryController postmatch = UIManager.Instance.TryGetScreen<PostMatchVictoryController>();
        if (postmatch != null)
        {
            postmatch.StartFrontendSequenceInFTUE(_bid);
        }
    }

    public void StartFrontendSequenceInFTUE(string _key)
    {
        StartCoroutine(StartFrontendSequenceInFTUECo(_key));
    }

    private IEnumerator StartFrontendSequenceInFTUECo(string _ftue_block_id)
    {
        // Polls once per frame with no timeout. If the block never completes, the screen is never
        // ended from here.
        while (!TutorialController.Instance.IsBlockComplete(_ftue_block_id))
        {
            yield return null;
        }

        // Do not exit post match screen while waiting for the last match session to report.
        while ( Singleton<ICMultiplayer>.Instance.IsBlocked() )
        {
            yield return null;
        }

        PostMatchUtils.EndPostMatch();
    }


    private void StartVictorySequence()
    {
        // Stops any previous run first, so two sequences never drive the same tweens at once.
        if (victorySequenceCo != null)
        {
            StopCoroutine(victorySequenceCo);
        }
        victorySequenceCo = StartCoroutine(VictorySequence());
    }

    private void InitializeScreen()
    {
        //Create all of the stars as NOT EARNED by default
        for (int i = 0; i < star_AttachPoints.Length; i++)
        {
            // Stars are added to starScripts without clearing it first, so calling this twice
            // would double the stars. The victorySequenceCo guard in Populate is what prevents
            // that.
            GameObject starInstance = star_AttachPoints[i].InstantiateAsChild(star_Prefab);
            starInstance.SetActive(true);
            starScripts.Add(starInstance.GetComponent<PostMatchVictoryStarScript>());
        }

        //Populate star rewards
        PostMatchUtils.PopulateStarRewards(starLoot_Prefab, starLoot_AttachPoints, ref starLootScripts);

        //Populate XP bar with deferred animation (comes after everything else shows up)
        PopulateXPBar();

        //Populate guaranteed reward
        hasWonGuaranteedReward = PopulateGuaranteedReward();

        //Populate base rewards
        PopulateBaseRewards();
    }

    private bool PopulateGuaranteedReward()
    {
        // Creates the guaranteed tile in the reward grid and moves it to sibling index 0. A second
        // copy goes under guaranteedAttachPoint for the standalone reveal. The method returns true
        // only if the grid tile was created.
        GameObject guaranteedBox = PostMatchUtils.PopulateGuaranteedReward(reward_Prefab, reward_Grid, true);
        if (guaranteedBox != null)
        {
            guaranteedBox.transform.SetSiblingIndex(0);
        }

        if (guaranteedBox != null)
        {
            PostMatchUtils.PopulateGuaranteedReward(reward_Prefab, guaranteedAttachPoint, true);
        }

        return guaranteedBox != null;
    }

    private void PopulateBaseRewards()
    {
        PostMatchUtils.PopulateBaseRewards(reward_Prefab, reward_Grid);
    }

    private void PopulateXPBar()
    {
        int questXPGained = RewardManager.mQuestRewards.XP;
        int currentPlayerXP = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.RankXP;
        // The bar starts from the XP before this match. For example, a current XP of 1250 with 250
        // gained shows the level and fill at XP 1000.
        int prevPlayerXP = currentPlayerXP - questXPGained;
        XPLevelData levelData = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.RankXpLevelDataAt(Mathf.FloorToInt(prevPlayerXP));

        levelData.PopulateUI(true, val_Rank, val_XP, null, val_XPFill);

        // Overwrites whatever PopulateUI wrote into val_XP, so the label shows only the gain, for
        // example "+250".
        val_XP.text = "+" + RewardManager.mQuestRewards.XP.ToString();
        val_Rank_duplicate.text = val_Rank.text;
    }

    /// <returns>
    /// Returns a Coroutine that can be used to tell when this completes.
    /// </returns>
    private IEnumerator AnimateXPBar()
    {
        // Reads the same XP values as PopulateXPBar, so the animation starts from the fill that
        // PopulateXPBar drew.
        yield return new WaitForSeconds(0.2f);

        Singleton<LORNETIASoundPlayer>.Instance.PlayOneShot(XPLightSound);
        Singleton<LORNETIASoundPlayer>.Instance.PlaySound(XPSound);

        float duration = .5f;
        int deltaXP = RewardManager.mQuestRewards.XP;
        int currXP = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.RankXP;
        int prevXP = currXP - deltaXP;

        // Speed scales with the gain so the fill always takes about 0.5 s. For example, 250 XP
        // gives 500 XP per second, about 8.3 XP per frame at 60 fps. A gain of 0 skips the loop.
        float speed = deltaXP / duration;
        float animXP = prevXP;
        float animDeltaXP = deltaXP;

        while (animXP < currXP)
        {
            float step = Time.deltaTime * speed;
            animXP = Mathf.Min(animXP + step, currXP);
            animDeltaXP = Mathf.Max(animDeltaXP - step, 0);

            // The level is looked up again every frame, so the rank text and fill reset correctly
            // when the animated XP crosses a level boundary.
            XPLevelData animLevelData = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.RankXpLevelDataAt(Mathf.FloorToInt(animXP));
            animLevelData.PopulateUI(true, val_Rank, null, null, val_XPFill);
            val_Rank_duplicate.text = val_Rank.text;

            yield return null;
        }
    }

    /// <returns>
    /// Returns a Coroutine that can be used to tell when this completes.
    /// </returns>
    private IEnumerator VictorySequence()
    {
        // Input stays locked for the whole sequence. It is released only briefly around the
        // rank-up popup and finally at the end.
        InputLock.Lock();

        ResetTween.Play();
        while (ResetTween.AnyTweenPlaying())
        {
            yield return null;
        }

        ShowVictoryTween.Play();
        //wait for response from server
        float timeWaiting = 0.0f;
        float idealWaitTime = 1.0f;
        // Polls without a timeout. timeWaiting records how long the server took, so the later loop
        // can pad the total to idealWaitTime.
        while (!PostMatchUtils.resultReceived)
        {
            timeWaiting += Time.deltaTime;
            yield return null;
        }

        //Populate stuff after we get the result
        InitializeScreen();

        yield return null;

        //Background Show
        ShowBackgroundTween.Play();

        // Pads the wait to a 1 s minimum. For example, a result after 0.3 s waits 0.7 s more,
        // while a result after 1.5 s adds no extra wait.
        while (timeWaiting < idealWaitTime)
        {
            timeWaiting += Time.deltaTime;
            yield return null;
        }

        yield return new WaitForSeconds(0.2f);

        //stars shown
        int starsEarned = RewardManager.GetStarCount(true);
        for (int i = 0; i < starScripts.Count; i++)
        {
            // Star i counts as won when i < starsEarned. For example, with 2 earned out of 3,
            // stars 0 and 1 play the win tween and star 2 plays the lose tween.
            if (starsEarned > i)
            {
                starScripts[i].ShowWinStarTween.Play();
            }
            else
            {
                starScripts[i].ShowLoseStarTween.Play();
            }

            // Stars are spaced 0.15 s apart, with no delay after the last one.
            if(i < starScripts.Count - 1)
                yield return new WaitForSeconds(0.15f);
        }

        ShowLootBagsTween.Play();

        yield return new WaitForSeconds(0.25f);

        for (int i = 0; i < starLootScripts.Length; i++)
        {
            // Uses the same earned threshold as the stars, so each won box also flashes the star
            // with the same index.
            if (starsEarned > i)
            {
                starLootScripts[i].ShowWonLoot();
                starScripts[i].ShowRewardFlashTween.Play();
            }
            else
            {
                starLootScripts[i].ShowLostLoot();
            }

            yield return new WaitForSeconds(0.15f);
        }

        yield return new WaitForSeconds(0.15f);

        if (hasWonGuaranteedReward)
        {
            ShowGuaranteedTween.Play();
            yield return new WaitForSeconds(0.1f);
            // This is the copy placed under guaranteedAttachPoint. The grid copy is revealed later
            // with true in the standard branch.
            PostMatchRewardHolderScript guaranteedHolder = guaranteedAttachPoint.GetComponentInChildren<PostMatchRewardHolderScript>();

            if (guaranteedHolder != null)
            {
                guaranteedHolder.RevealReward(false);
            }
            yield return new WaitForSeconds(0.9f);
        }

        // Must run before ShowRewardsTween so that, in faction feud matches, the war score root
        // has already replaced the standard rewards root.
        PopulateWarScoreRewards();

        ShowRewardsTween.Play();
        yield return new WaitForSeconds(0.4f);

        // Faction feud has special treatment
        if (Singleton<PlayerInfoScript>.Instance.StateData.IsFactionFeud)
        {
            if (warsScoreRewards != null)
            {
                yield return warsScoreRewards.RevealSequence();
            }
        }
        else
        {

            if (hasWonGuaranteedReward)
            {
                // Grid child 0 is the guaranteed tile that PopulateGuaranteedReward moved to
                // sibling index 0. The standalone copy animates toward its position.
                guaranteedMoveTarget.transform.position = reward_Grid.transform.GetChild(0).transform.position;
                MoveGuaranteedTween.Play();

                yield return new WaitForSeconds(.2f);
            }

            PostMatchRewardHolderScript guaranteedRewardHolder = null;
            List<PostMatchRewardHolderScript> rewardHolders = new List<PostMatchRewardHolderScript>();
            for (int i = 0; i < reward_Grid.transform.childCount; i++)
            {
                PostMatchRewardHolderScript rewardHolder = reward_Grid.transform.GetChild(i).GetComponent<PostMatchRewardHolderScript>();
                if (rewardHolder != null)
                {
                    // Sibling index 0 is treated as the guaranteed slot only when a guaranteed
                    // reward was won; otherwise the first base reward there is revealed with the rest.
                    if (hasWonGuaranteedReward && rewardHolder.transform.GetSiblingIndex() == 0)
                    {
                        guaranteedRewardHolder = rewardHolder;
                    }
                    else
                    {
                        rewardHolders.Add(rewardHolder);
                    }
                }
            }

            if (guaranteedRewardHolder != null && hasWonGuaranteedReward)
            {
                guaranteedRewardHolder.RevealReward(true);
                yield return new WaitForSeconds(.1f);
            }

            // The remaining rewards are revealed one by one, with 0.1 s before each.
            RevealXPTween.Play();
            for (int i = 0; i < rewardHolders.Count; i++)
            {
                yield return new WaitForSeconds(0.1f);
                rewardHolders[i].RevealReward(false);
            }

            yield return new WaitForSeconds(.1f);

            // Not awaited, so the XP fill animates while the level-up check and the popup run.
            StartCoroutine(AnimateXPBar());

            //Check XP bar for level up popup trigger

            if (TryShowLevelUpPopup())
            {
                // Input is released so the rank-up popup can receive clicks, then locked again
                // once the popup has closed.
                InputLock.Unlock();
                yield return StartCoroutine(ShowRankUpPopup());
                InputLock.Lock();
            }

            TutorialModuleController.Instance.CheckTrigger(prefabName);
        }
        ShowButtons();
        InputLock.Unlock();
    }

    /// <returns>
    /// Returns a Coroutine that can be used to tell when this completes.
    /// </returns>
    private IEnumerator ShowRankUpPopup()
    {
        // Waits for the rank-up screen to appear and then to close. If it never appears, this
        // coroutine and the victory sequence wait indefinitely.
        GameNoticeManager.ShowNoticeIfSameType(typeof(RankupRewardNoticeNode));

        while (UIManager.Instance.TryGetScreen<PlayerRankupController>() == null)
        {
            yield return null;
        }
        //One extra frame to ensure that the PlayerRankupController Setup function is fully completed
        yield return null;

        while (UIManager.Instance.TryGetScreen<PlayerRankupController>() != null)
        {
            yield return null;
        }
    }

    public void ShowButtons()
    {
        //Tutorial Flags
        if (!TutorialController.Instance.IsFTUEComplete())
        {
            // Runs on every call while FTUE is incomplete, including faction feud matches.
            TutorialController.Instance.StartTutorial("Fight1_v2_Win");
        }

        ShowButtonsTween.Play();

        if (!Singleton<PlayerInfoScript>.Instance.StateData.IsFactionFeud)
        {
            // Unlock buttons are offered on locked boxes only outside faction feud matches,
            // matching the branch that skips the standard reward reveal.
            for (int i = 0; i < starLootScripts.Length; i++)
            {
                starLootScripts[i].ShowUnlockButtonIfLocked();
            }
        }
    }

    private bool TryShowLevelUpPopup()
    {
        // Returns false when no XP was gained or the saved pre-match XP equals the current XP.
        // Otherwise it compares the level at (current XP − gained) with the current level. For
        // example, 1000 against 1250 reports a level-up if the two fall in different levels.
        if (RewardManager.mQuestRewards.XP > 0)
        {
            if (Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.PreMatchRankXP == Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.RankXP)
            {
                return false;
            }

            int currentXP = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.RankXP - RewardManager.mQuestRewards.XP;
            XPLevelData levelData = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.RankXpLevelDataAt(currentXP);
            bool hasLeveledUp = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.CheckForLevelUp(levelData.mCurrentLevel, Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.RankXpLevelData.mCurrentLevel, false);
            return hasLeveledUp;
        }

        return false;
    }

    private void PopulateWarScoreRewards()
    {
        // The null check makes the standard-to-war-score root swap and the population happen only
        // once, even if this is called again.
        if (Singleton<PlayerInfoScript>.Instance.StateData.IsFactionFeud && warsScoreRewards == null)
        {
            standardRewards_Root.SetActive(false);
            warscoreRewards_Root.SetActive(true);

            warsScoreRewards = PostMatchWarScoreRewardsScript.CreatePostMatchWarScoreRewards(warscoreRewards_Root.transform);
            if (warsScoreRewards != null)
            {
                warsScoreRewards.Populate(PostMatchUtils.matchWarScore, PostMatchUtils.scoreBreakdown);
            }
        }
    }
}
