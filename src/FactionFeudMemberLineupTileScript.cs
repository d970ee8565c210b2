/*
 * Drives one lineup tile on the faction feud screen. Populate first resets every optional child
 * object, then picks one visual state and stores a routing string. The states are an empty slot
 * (setup, join or waiting), or a member with talent, multiplier, wrestler counts and claim status.
 * OnClickTile reads that routing string later to choose a controller action or a fight card, so
 * Populate must run before clicks do anything useful. On the new brawl screen, the link, unlink
 * and pip methods share claim state through isClaimDisplayed and claimDisplayedOpponentId. Pip
 * results animate one pip at a time through tween callbacks, and pipTargetIndex holds the pip that
 * the particle methods decorate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using MisaFen;

public class FactionFeudMemberLineupTileScript : MonoBehaviour
{
    /// <summary>
    /// Most of these text and object references are null-checked before use, so a tile prefab may
    /// leave many of them unassigned.
    /// </summary>
    public TMPro.LORNETIATextMeshProUGUI val_SlotNum;
    public TMPro.LORNETIATextMeshProUGUI val_MemberName;
    public TMPro.LORNETIATextMeshProUGUI val_ClaimingMemberName;
    public TMPro.LORNETIATextMeshProUGUI val_TalentScore;
    public TMPro.LORNETIATextMeshProUGUI val_SuperStarCount;
    public TMPro.LORNETIATextMeshProUGUI val_WarScore;
    public TMPro.LORNETIATextMeshProUGUI val_WarScoreMultiplier;
    public TMPro.LORNETIATextMeshProUGUI val_PlateLine;
    public TMPro.LORNETIATextMeshProUGUI val_BottomLine;
    public GameObject lbl_Empty;
    public UnityEngine.UI.Image img_TicketBoostIcon;

    public GameObject ContentRoot;
    public GameObject WaitingRoot;
    public GameObject BattlePipRoot;
    public GameObject UnClaimedRoot;
    public GameObject ClaimedRoot;
    public GameObject Highlight;
    public GameObject HighlightClaimedTop;
    public GameObject HighlightClaimedBottom;
    public GameObject LinkRoot;
    public GameObject WarScoreTotalRoot;
    public GameObject WarScoreMultiplierRoot;
    public GameObject LinkFightingLabelObject;
    public GameObject LinkGoButtonObject;
    public GameObject LeaveButton;
    public GameObject BGPlate;
    public GameObject MyTileBadge;
    public GameObject MyTileClaimBadge;
    /// <summary>
    /// Only the join branch of Populate and OnSelectedTokeChanged touch this, and neither checks it
    /// for null.
    /// </summary>
    public UIButtonArtSpawner JoinButtonArt;
    public GameObject EmptyJoinButton;
    public GameObject EmptySetupButton;
    public UnityEngine.UI.Image Background;
    public UnityEngine.UI.Image[] TintImages;
    /// <summary>
    /// PipFills.Length drives every pip loop, and PipChecks and PipXs are read with the same index,
    /// so those two arrays need at least as many entries as PipFills.
    /// </summary>
    public UnityEngine.UI.Image[] PipFills;
    public UnityEngine.UI.Image[] PipChecks;
    public UnityEngine.UI.Image[] PipXs;


    [Header("Colors")]
    public Color BGColor_NotJoined;
    public Color BGColor_Joined;
    public Color BGColor_Empty;

    [Header("Tween Controllers")]
    public UITweenController ResetHideTween;
    public UITweenController ShowPopTween;
    public UITweenController RevealLineupTween;
    public UITweenController RevealWarScoreTween;
    public UITweenController TranslationTween;
    public UITweenController LinkAllyToOppTween;
    public UITweenController UnLinkAllyFromOppTween;
    public UITweenController LinkOppToAllyTween;
    public UITweenController UnOppFromAllyTween;
    public UITweenController BrawlOverAllyTween;
    public UITweenController BrawlOverOppTween;

    public UITweenController SetPositionLeftTween;
    public UITweenController SetPositionRightTween;
    public UITweenController PipWinTween;
    public UITweenController PipLossTween;
    public UITweenController ResetMultiplierTween;
    public UITweenController PopMultiplierTween;
    public UITweenController LoopMultiplierTween;

    [Header("Effects")]
    public GameObject WinParticlePrefab;
    public GameObject LoseParticlePrefab;

    /// <summary>
    /// Reassigned on every Populate and may be null for an empty slot; DisplayClaimBar,
    /// OnClickShowFightCard and the pip methods read member.isPlayer or member.ID directly, so they
    /// expect a member to be set.
    /// </summary>
    public FactionFeudMember member { get; private set; }
    /// <summary>
    /// Set true by PlayLinkTween or the first-populate restore, and false by PlayUnlinkTween; later
    /// Populate calls re-show the pip root while it is true.
    /// </summary>
    public bool isClaimDisplayed { get; private set; }
    /// <summary>
    /// Opponent ID captured when the link is shown; PlayPipWinLossTweens falls back to it when the
    /// live claim lookup no longer finds a match.
    /// </summary>
    private string claimDisplayedOpponentId;
    public bool useNewBrawlScreen { get; set; }
    /// <summary>
    /// One of "mine", "ally", "enemy", "enemyMine", "enemyAlly", "setupLineup" or "joinTeam"; when
    /// empty, OnClickTile triggers no action and only plays the click sound.
    /// </summary>
    private string routing;
    /// <summary>
    /// Index of the pip whose win or loss tween started last; FireWinLossParticle spawns its effect
    /// on that pip.
    /// </summary>
    private int pipTargetIndex;

    public AudioClip LinkupSound;
    public AudioClip UnlinkSound;
    public AudioClip clickSound;
    public AudioClip CheckmarkSound;
    public AudioClip clickSound2;

    private bool isShowingLineupInfo;
    /// <summary>
    /// Checked by ShowLoopMultiplierTween, so clearing it stops the loop that the pop tween's
    /// callback would otherwise start.
    /// </summary>
    private bool isLoopMultiplierTweenLooping;
    /// <summary>
    /// Cleared at the end of both Populate exit paths, so the claim-restore block for the new brawl
    /// screen runs at most once per tile instance.
    /// </summary>
    private bool isPopulateFirstTime = true;

    //Populate current content
    public void Populate(FactionFeudMember newMember, int slotNumber, bool isAlly, bool useAllyLayout = false, bool showNumbers = false, bool showTotalWarScore = false, bool isSetup = true, bool isJoined = true, bool hideSetupJoinButtons = false, CurrencyData costCurrency = null, int costAmount = 0, CurrencyData joinToken = null)
    {
        // The tile is repopulated in place, so every optional child is first put back to a default
        // state; otherwise leftovers from the previous member, such as a badge, a leave button or
        // the 0.5 alpha of a defeated member, would remain.
        if (img_TicketBoostIcon != null)
            img_TicketBoostIcon.gameObject.SetActive(false);
 
        if (ContentRoot != null)
            ContentRoot.SetActive(false);
        if (WaitingRoot != null)
            WaitingRoot.SetActive(false);
        if (BattlePipRoot != null)
            BattlePipRoot.SetActive(false);
        if (UnClaimedRoot != null)
            UnClaimedRoot.SetActive(true);
        if (ClaimedRoot != null)
            ClaimedRoot.SetActive(false);
        if (ContentRoot != null && ContentRoot.GetComponent<CanvasGroup>() != null)
            ContentRoot.GetComponent<CanvasGroup>().alpha = 1;
        if (MyTileBadge != null)
            MyTileBadge.SetActive(false);
        if (MyTileClaimBadge != null)
            MyTileClaimBadge.SetActive(false);
        if (Highlight != null)
            Highlight.SetActive(true);
        if (HighlightClaimedTop != null)
            HighlightClaimedTop.SetActive(true);
        if (HighlightClaimedBottom != null)
            HighlightClaimedBottom.SetActive(true);
        if (BGPlate != null)
            BGPlate.SetActive(true);
        if (Background != null)
            Background.gameObject.SetActive(true);
        if (lbl_Empty != null)
            lbl_Empty.SetActive(false);

        if (EmptyJoinButton != null)
            EmptyJoinButton.gameObject.SetActive(false);
        if (EmptySetupButton != null)
            EmptySetupButton.gameObject.SetActive(false);
        if (LeaveButton != null)
            LeaveButton.gameObject.SetActive(false);

        member = newMember;
        // Cleared so that any branch below that assigns no route leaves the tile with no click
        // action.
        routing = string.Empty;
        // check if we have a claimed opponent
        bool hasClaimedOpponent = false;
        // True when any opponent member has a claimed team ID for the local player's ID, meaning
        // the player already holds a claim; a missing matchup or member list leaves it false.
        if (Singleton<FactionFeudManager>.Instance.curOpponentMatchup != null && Singleton<FactionFeudManager>.Instance.curOpponentMatchup.members != null)
        {
            foreach (var opponent in Singleton<FactionFeudManager>.Instance.curOpponentMatchup.members)
            {
                if (!string.IsNullOrEmpty(opponent.GetClaimedTeamIdByMemberId(Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.ID)))
                {
                    hasClaimedOpponent = true;
                    break;
                }
            }
        }

        // Default colour by join status; the empty-slot, own-tile and join branches below override
        // it.
        if (Background != null)
            Background.color = (!isJoined) ? BGColor_NotJoined : BGColor_Joined;

        // Hide the tile if there is no member to show for this tile and we are Upcoming/Active 
        if (member == null)
        {
            if (ContentRoot != null)
                ContentRoot.SetActive(false);
            if (WaitingRoot != null)
                WaitingRoot.SetActive(true);
            if (Background != null)
                Background.color = BGColor_NotJoined;

            if (val_WarScore != null)
                val_WarScore.text = string.Empty;

            // Only these two feud states can offer the setup or join buttons; any other state
            // falls through to the waiting label.
            bool isUpcomingState = Singleton<FactionFeudManager>.Instance.curState == FactionFeudManager.State.Upcoming;
            bool isActiveState = Singleton<FactionFeudManager>.Instance.curState == FactionFeudManager.State.Active;

            // Setup
            if (!isSetup && !hideSetupJoinButtons && (isUpcomingState || isActiveState))
            {
                // Setup is tested before join, so isSetup=false and isJoined=false in the Active
                // state show the setup button, not the join button.
                if (EmptySetupButton != null)
                    EmptySetupButton.SetActive(true);
                gameObject.name = "Lineup_Tile_Setup_Button";
                routing = "setupLineup";
            }
            // Join
            else if (!isJoined && !hideSetupJoinButtons && isActiveState)
            {
                if (EmptyJoinButton != null)
                    EmptyJoinButton.SetActive(true);
                Background.color = BGColor_Empty;

                // The price icon changes only when a currency is given, but the price text is
                // always written, so costAmount 0 shows "0".
                if (costCurrency != null)
                    JoinButtonArt.UpdateButtonPriceIconByCurrencyData(costCurrency);
                JoinButtonArt.UpdateButtonPriceText(costAmount.ToString());

                routing = "joinTeam";
            }
            // Waiting
            else
            {
                // The waiting fallback also covers hideSetupJoinButtons being true and states
                // other than Upcoming or Active.
                lbl_Empty.SetActive(true);
                if (Background != null)
                    Background.color = BGColor_Empty;
            }
            // This early return still updates clickability and clears the first-populate flag, so
            // an empty first populate means the claim-restore block never runs for this tile.
            UpdateClickability();
            isPopulateFirstTime = false;
            return;
        }

        // Set member info on fields
        if (val_MemberName != null)
            val_MemberName.text = member.name;
        
        // The boost icon shows only when joinToken resolves to boost data that has a boost; its
        // logo texture is loaded on demand into the image.
        if (img_TicketBoostIcon != null)
        {
            if (joinToken != null)
            {
                FactionFeudTokenBoostsData boostData = FactionFeudTokenBoostsDataManager.Instance.GetData(joinToken.ID);

                if (boostData != null && boostData.boost != null)
                {
                    img_TicketBoostIcon.gameObject.SetActive(true);
                    LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage(boostData.boost.LogoTexture, img_TicketBoostIcon);
                }
                else
                {
                    img_TicketBoostIcon.gameObject.SetActive(false);
                }
            }
            else
            {
                img_TicketBoostIcon.gameObject.SetActive(false);
            }
        }

        if (ContentRoot != null)
            ContentRoot.SetActive(true);
        if (WaitingRoot != null)
            WaitingRoot.SetActive(false);

        // Set Talent and WarScore Multiplier
        int memberTalent = member.GetTotalTalent();

        if (val_TalentScore != null)
            val_TalentScore.text = memberTalent.ToString();

        // A member with zero talent gets no multiplier; when the total war score is requested, the
        // multiplier root stays hidden even for talented members.
        if (memberTalent > 0)
        {
            if(WarScoreMultiplierRoot != null)
                WarScoreMultiplierRoot.SetActive(!showTotalWarScore);
            
            if (val_WarScoreMultiplier != null)
            {
                // The base multiplier comes from the talent lookup, and a token boost attached to
                // this member in the current matchup may raise it.
                float multiplier = DataManagerCore<FactionFeudMultiplierDataManager, FactionFeudMultiplierData>.Instance.GetMultiplier(memberTalent);
                
                // The alliance matchup is preferred; the pending matchup is used only when there
                // is no alliance matchup.
                FactionFeudMatchup curMatchup = Singleton<FactionFeudManager>.Instance.curAllianceMatchup ?? Singleton<FactionFeudManager>.Instance.curPendingMatchup;
                string adjustmentTokenID;

                // The member's token is turned into a buff, and only a FactionFeudScoreMultiplier
                // effect adds its value; for example a base of 1.5 plus 0.25 displays "1.75X"
                // through the default float formatting.
                if (curMatchup != null && curMatchup.userIdsToTokenIds != null && curMatchup.userIdsToTokenIds.TryGetValue(member.ID, out adjustmentTokenID) && !string.IsNullOrEmpty(adjustmentTokenID))
                {
                    BoostData adjustmentBoostData = DataManagerCore<FactionFeudTokenBoostsDataManager, FactionFeudTokenBoostsData>.Instance.GetBoost(adjustmentTokenID);
                    if (adjustmentBoostData != null)
                    {
                        BoostItem adjustmentBoostItem = new BoostItem(adjustmentBoostData);
                        BuffData adjustmentBuffData = new BuffData(adjustmentBoostItem);

                        if (adjustmentBuffData.Effect == BuffData.BuffEffectType.FactionFeudScoreMultiplier)
                        {
                            multiplier += adjustmentBuffData.Value;
                        }
                    }
                }

                val_WarScoreMultiplier.text = string.Format("{0}X", multiplier);
            }
        }
        else
        {
            if (WarScoreMultiplierRoot != null)
                WarScoreMultiplierRoot.SetActive(false);
        }

        // Set Wrestler Count and WarScore
        if (val_SuperStarCount != null)
            val_SuperStarCount.text = member.GetUninjuredWrestlerCount() + "/" + member.GetTotalWrestlerCount();
        if (val_WarScore != null)
            val_WarScore.text = member.warScore.ToString();
        
        // New Brawl Screen
        if (isPopulateFirstTime && useNewBrawlScreen)
        {
            // If linked to opp player, pip off
            FactionFeudMember linkedPlayer;
            // First-populate restore for an ally that already claims an opponent: the link tween
            // jumps straight to its end state, the opponent ID is recorded, and the claim bar
            // shows zero battles fought with blank pips, matching what PlayLinkTween would leave
            // after animating.
            if (isAlly && (linkedPlayer = Singleton<FactionFeudManager>.Instance.curOpponentMatchup.GetClaimedMemberByMemberId(member.ID)) != null)
            {
                if (LinkAllyToOppTween != null)
                {
                    LinkRoot.SetActive(true);
                    LinkAllyToOppTween.ForceEnd();
                }
                isClaimDisplayed = true;
                claimDisplayedOpponentId = linkedPlayer.ID;
                DisplayClaimBar(true, false, 0);
                SetBattlesWon(null);
            }
            else if (!isAlly && member.IsClaimed())
            {
                // A claimed opponent tile only snaps its own link tween to its end; it shows no
                // claim bar and records no opponent ID.
                if (LinkOppToAllyTween != null)
                {
                    LinkOppToAllyTween.ForceEnd();
                }
                isClaimDisplayed = true;
            }
        }
        else if (useNewBrawlScreen && isClaimDisplayed)
        {
            // On later populates the pip root is re-shown while a claim is displayed, because the
            // reset block at the top hid it.
            BattlePipRoot.SetActive(true);
        }
      
        // If really weak (Claimed != player in next step)
        if (member.GetUninjuredWrestlerCount() < 1)
        {
            // A member with no uninjured wrestlers is handled before the ally and claim checks, so
            // only the local player's own tile gets a route; other defeated tiles stay
            // unclickable. The defeated text appears only on the opponent layout, and the content
            // is dimmed to half alpha.
            if (member.isPlayer)
            {
                routing = "mine";
            }

            if (!isAlly && !useAllyLayout)
            {
                if (val_PlateLine != null)
                    val_PlateLine.text = MisaFen.LORNETIALocalization.Get("!!FF_DEFEATED");
            }
            if (ContentRoot != null && ContentRoot.GetComponent<CanvasGroup>() != null)
                ContentRoot.GetComponent<CanvasGroup>().alpha = 0.5f;
        }
        // Active player on ally panel
        else if (isAlly)
        {
            // The local player's ally tile routes to their own team, shows the badge, and offers
            // Leave only in the Active state and when joined.
            if (member.isPlayer)
            {
                routing = "mine";
                if (MyTileBadge != null)
                    MyTileBadge.SetActive(true);
                if (Background != null)
                    Background.color = BGColor_NotJoined;

                if (Singleton<FactionFeudManager>.Instance.curState == FactionFeudManager.State.Active)
                {
                    if (isJoined && LeaveButton != null)
                        LeaveButton.SetActive(true);
                }
            }
            else
            {
                routing = "ally";
            }
        }
        // Not Claimed
        else if (!member.IsClaimed())
        {
            routing = "enemy";
            // Other things on right side
            if (!useAllyLayout && !hasClaimedOpponent)
            {
                if (val_PlateLine != null)
                    val_PlateLine.text = LORNETIALocalization.Get("!!FF_TAP_TO_VIEW");
            }
            // Ready Up            
            else
            {
                if (val_PlateLine != null)
                {
                    if (BGPlate != null)
                        BGPlate.SetActive(false);

                    val_PlateLine.text = String.Empty;
                }
            }
        }
        // Claimed
        else
        {
            // Primary right tile 
            if (!useAllyLayout && !useNewBrawlScreen)
            {
                // The classic screen swaps a claimed opponent tile to its claimed layout: the name
                // moves to the bottom line, the content is hidden, and the pip row shows with no
                // pips filled.
                if (ClaimedRoot != null)
                    ClaimedRoot.SetActive(true);
                if (UnClaimedRoot != null)
                    UnClaimedRoot.SetActive(false);

                if (val_ClaimingMemberName != null)
                    val_ClaimingMemberName.text = String.Empty;
                if (val_BottomLine != null)
                    val_BottomLine.text = member.name;

                if (ContentRoot != null)
                    ContentRoot.SetActive(false);
                if (BattlePipRoot != null)
                    BattlePipRoot.SetActive(true);

                int AmountSet = 0;
                SetBattlesCompleted(AmountSet);
            }
            
            // Other things on right side
            if (!string.IsNullOrEmpty(member.GetClaimedTeamIdByMemberId(Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.ID)))
            {
                routing = "enemyMine";
            }
            else
            {
                routing = "enemyAlly";
            }
        }

        // Show the total warscore instead of the multiplier
        if (showTotalWarScore)
        {    
            // The total war score replaces the multiplier regardless of the talent branch; neither
            // root is null-checked here.
            WarScoreTotalRoot.SetActive(true);
            WarScoreMultiplierRoot.SetActive(false);
        }

        UpdateClickability();
        isPopulateFirstTime = false;
    }

    /// <summary>
    /// Shows the first numBattlesCompleted fill pips and hides the rest; for example 2 with 3 pips
    /// fills pips 0 and 1. Zero or less hides all of them, and a value above the pip count fills
    /// all of them.
    /// </summary>
    public void SetBattlesCompleted(int numBattlesCompleted)
    {
        for (int i = 0; i < PipFills.Length; i++)
        {
            if (i < numBattlesCompleted)
            {
                PipFills[i].gameObject.SetActive(true);
            }
            else
            {
                PipFills[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Sets a check or an X on each pip that has a result and clears both marks on the rest; for
    /// example [true, false] on 3 pips gives check, X, blank. A null list clears every pip.
    /// </summary>
    public void SetBattlesWon(List<bool> battlesWon)
    {
        for (int i = 0; i < PipFills.Length; i++)
        {
            if (battlesWon != null && i < battlesWon.Count)
            {
                bool isWin = battlesWon[i];
                PipChecks[i].gameObject.SetActive(isWin);
                PipXs[i].gameObject.SetActive(!isWin);
            }
            else
            {
                PipChecks[i].gameObject.SetActive(false);
                PipXs[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The pip root stays visible while display or animating is true. The Go button (for the local
    /// player) and the fighting label (for others) appear only while fewer than 3 battles are
    /// fought, so PlayUnlinkTween passes (false, true, 3) to keep the pips visible and hide both.
    /// </summary>
    private void DisplayClaimBar(bool display, bool animating, int battlesFought)
    {
        if (BattlePipRoot != null)
            BattlePipRoot.SetActive(display ? true : animating);

        bool isPlayer = member.isPlayer;
        if (LinkGoButtonObject != null)
            LinkGoButtonObject.SetActive(display && isPlayer && battlesFought < 3);
        if (LinkFightingLabelObject != null)
            LinkFightingLabelObject.SetActive(display && !isPlayer && battlesFought < 3);
    }

    /// <summary>
    /// Turns the tile's button scale feedback on or off to match CheckClickAblility, if the tile
    /// has that component.
    /// </summary>
    public void UpdateClickability()
    {
        bool clickableMode = CheckClickAblility();

        if (gameObject.GetComponent<UIButtonScale>() != null)
            gameObject.GetComponent<UIButtonScale>().enabled = clickableMode;
    }

    public bool CheckClickAblility()
    {
        return true;
    }

    /// <summary>
    /// Dispatches on the routing string that Populate last set; the click sound plays after every
    /// branch, including an empty route.
    /// </summary>
    public void OnClickTile()
    {
        if (routing == "mine")
        {
            var controller = Singleton<UIManager>.Instance.GetScreen<FactionFeudController>();
            if (controller != null)
                controller.OnClickMyTeam();
        }
        else if (routing == "ally")
        {
            OnClickShowFightCard(true);
        }
        else if (routing == "dead")
        {
            // Do nothing
        }
        else if (routing == "enemy")
        {
            // Claims are rechecked at click time, because they may have changed since Populate.
            // With no claim held, the tile selects this opponent; otherwise it opens the
            // opponent's fight card.
            FactionFeudMatchup matchup = Singleton<FactionFeudManager>.Instance.curOpponentMatchup;
            bool hasClaimedOpponent = false;
            for (int i = 0; i < matchup.members.Length; i++)
            {
                if (!string.IsNullOrEmpty(matchup.members[i].GetClaimedTeamIdByMemberId(Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.ID))) 
                {
                    hasClaimedOpponent = true;
                }
            }
                
            if (!hasClaimedOpponent)
            {
                var controller = Singleton<UIManager>.Instance.GetScreen<FactionFeudController>();
                if (controller != null)
                    controller.OnClickSelectOpponent(member.ID);
            }
            else
            {
                OnClickShowFightCard(false);
            }
        }
        else if (routing == "enemyMine")
        {
            var controller = Singleton<UIManager>.Instance.GetScreen<FactionFeudController>();
            if (controller != null)
                controller.OnClickBattle();
        }
        else if (routing == "enemyAlly")
        {
            OnClickShowFightCard(false);
        }
        else if (routing == "setupLineup")
        {
            var controller = Singleton<UIManager>.Instance.GetScreen<FactionFeudController>();
            if (controller != null)
                controller.OnClickSetupTeam();
        }
        else if (routing == "joinTeam")
        {
            var controller = Singleton<UIManager>.Instance.GetScreen<FactionFeudController>();
            if (controller != null)
                controller.OnClickGo();
        }

        Singleton<LORNETIASoundPlayer>.Instance.PlayOneShot(clickSound);
    }

    public void OnClickLeaveButton()
    {
        var controller = Singleton<UIManager>.Instance.GetScreen<FactionFeudController>();
        if (controller != null)
            controller.OnClickLeave();
    }

    /// <summary>
    /// Does nothing without a current feud. The alliance name and war score are added for an ally
    /// in Active (from the pending matchup) or Brawling (from the alliance matchup), and for an
    /// opponent only in Brawling; in every other case the screen gets just the feud and the member.
    /// </summary>
    public void OnClickShowFightCard(bool isAlly)
    {
        if (Singleton<FactionFeudManager>.Instance.curFactionFeud != null)
        {
            UIScreen.ScreenInfo screenInfo = new UIScreen.ScreenInfo();
            screenInfo.Add("FactionFeud", Singleton<FactionFeudManager>.Instance.curFactionFeud);
            screenInfo.Add("FactionFeudMember", member);
            if (isAlly)
            {
                if (Singleton<FactionFeudManager>.Instance.curState == FactionFeudManager.State.Active)
                {
                    if (Singleton<FactionFeudManager>.Instance.curPendingMatchup != null)
                    {
                        screenInfo.Add("FactionFeudMemberAllianceName", Singleton<FactionFeudManager>.Instance.curPendingMatchup.name);
                        screenInfo.Add("FactionFeudMemberWarScore", Singleton<FactionFeudManager>.Instance.curPendingMatchup.GetMemberWarScore(member.ID));
                    }
                }
                else if (Singleton<FactionFeudManager>.Instance.curState == FactionFeudManager.State.Brawling && Singleton<FactionFeudManager>.Instance.curAllianceMatchup != null)
                {
                    screenInfo.Add("FactionFeudMemberAllianceName", Singleton<FactionFeudManager>.Instance.curAllianceMatchup.name);
                    screenInfo.Add("FactionFeudMemberWarScore", Singleton<FactionFeudManager>.Instance.curAllianceMatchup.GetMemberWarScore(member.ID));
                }
            }
            else
            {
                if (Singleton<FactionFeudManager>.Instance.curState == FactionFeudManager.State.Brawling && Singleton<FactionFeudManager>.Instance.curOpponentMatchup != null)
                {
                    screenInfo.Add("FactionFeudMemberAllianceName", Singleton<FactionFeudManager>.Instance.curOpponentMatchup.name);
                    screenInfo.Add("FactionFeudMemberWarScore", Singleton<FactionFeudManager>.Instance.curOpponentMatchup.GetMemberWarScore(member.ID));
                }
            }

            Singleton<UIManager>.Instance.QueuePush("frontEnd_factionfeud_fightcard", screenInfo);
        }
    }

    /// <summary>
    /// Self-chaining swap: each tween's completion callback calls this method again, and the flag
    /// flips after the tween starts, so the war score and lineup views alternate. The chain stops
    /// only when the tween it needs is missing.
    /// </summary>
    public void ContentSwapLoop()
    {
        if (isShowingLineupInfo)
        {
            if (RevealWarScoreTween != null)
                RevealWarScoreTween.PlayWithCallback(ContentSwapLoop);
        }
        else
        {
            if (RevealLineupTween != null)
                RevealLineupTween.PlayWithCallback(ContentSwapLoop);
        }

        isShowingLineupInfo = !isShowingLineupInfo;
    }

    /// <summary>
    /// A one-shot swap to either view, with no callback and no change to isShowingLineupInfo.
    /// </summary>
    public void ContentSwap(bool showScores, bool jumpToEnd = false)
    {
        if (showScores)
        {
            if (RevealWarScoreTween != null)
            {
                RevealWarScoreTween.Play();
            }
        }
        else
        {
            if (RevealLineupTween != null)
            {
                RevealLineupTween.Play();
            }
        }
    }

    private void TintAllImages(Color newColor) 
    {
        for (int i = 0; i < TintImages.Length; i++)
        {
            if (TintImages[i] != null)
            {
                TintImages[i].color = newColor;
            }
        }
    }

    /// <summary>
    /// The Go button on the claim bar starts the battle through the controller, the same action as
    /// the "enemyMine" route.
    /// </summary>
    public void OnClickLinkGo()
    {
        var controller = Singleton<UIManager>.Instance.GetScreen<FactionFeudController>();
        if (controller != null)
            controller.OnClickBattle();

        Singleton<LORNETIASoundPlayer>.Instance.PlayOneShot(clickSound2);
    }

    /// <summary>
    /// Returns false and does not move when the target is under one local unit away. Otherwise the
    /// tile moves to the last sibling slot so it draws above the other tiles while it tweens from
    /// its own transform to the target.
    /// </summary>
    public bool PlayTranslationTween(Transform to, EventDelegate.Callback doneCallback = null)
    {
        Transform from = this.transform;

        if (Vector3.Distance(to.localPosition, from.localPosition) < 1f)
        {
            return false;
        }

        this.transform.SetAsLastSibling();

        TweenTransform TranslationTransform = TranslationTween.GetComponent<TweenTransform>();
        TranslationTransform.from = from;
        TranslationTransform.to = to;

        TranslationTween.PlayWithCallback(doneCallback);

        return true;
    }

    public void PlayLinkTween(bool isAlly, EventDelegate.Callback doneCallback = null)
    {
        // The ally branch does the same as the first-populate restore in Populate, but animated
        // and with the link sound; the recorded opponent ID is null when no claim is found.
        isClaimDisplayed = true;

        if (isAlly)
        {
            FactionFeudMember claimedMember = Singleton<FactionFeudManager>.Instance.curOpponentMatchup == null ? null : Singleton<FactionFeudManager>.Instance.curOpponentMatchup.GetClaimedMemberByMemberId(member.ID);
            claimDisplayedOpponentId = claimedMember == null ? null : claimedMember.ID;
            DisplayClaimBar(true, false, 0);
            Singleton<LORNETIASoundPlayer>.Instance.PlayOneShot(LinkupSound);
            SetBattlesWon(null);

            LinkRoot.SetActive(true);
            LinkAllyToOppTween.PlayWithCallback(doneCallback);
        }
        else
        {
            LinkOppToAllyTween.PlayWithCallback(doneCallback);
        }
    }

    public void PlayUnlinkTween(bool isAlly, bool useClaimFinished, EventDelegate.Callback doneCallback = null)
    {
        // Claim state is cleared first, so a Populate call during the tween will not re-show the
        // pip root. useClaimFinished chooses the unlink tween over the brawl-over tween, and only
        // the ally side plays the unlink sound.
        isClaimDisplayed = false;
        claimDisplayedOpponentId = null;

        if (isAlly)
        {
            DisplayClaimBar(false, true, 3);

            if (useClaimFinished)
            {
                UnLinkAllyFromOppTween.PlayWithCallback(doneCallback);
            }
            else
            {
                BrawlOverAllyTween.PlayWithCallback(doneCallback);
            }

            Singleton<LORNETIASoundPlayer>.Instance.PlayOneShot(UnlinkSound);
        }
        else
        {
            if (useClaimFinished)
            {
                UnOppFromAllyTween.PlayWithCallback(doneCallback);
            }
            else
            {
                BrawlOverOppTween.PlayWithCallback(doneCallback);
            }
        }
    }

    public bool PlayPipWinLossTweens(EventDelegate.Callback doneCallback = null)
    {
        // Returns false with no opponent matchup, so the caller must invoke doneCallback itself in
        // that case.
        if (Singleton<FactionFeudManager>.Instance.curOpponentMatchup == null)
        {
            return false;
        }

        FactionFeudMember opp = Singleton<FactionFeudManager>.Instance.curOpponentMatchup.GetClaimedMemberByMemberId(member.ID);
        if (opp == null && claimDisplayedOpponentId != null)
        {
            opp = UnityExtensions.Find(Singleton<FactionFeudManager>.Instance.curOpponentMatchup.members, (FactionFeudMember m) => { return (m.ID == claimDisplayedOpponentId) && (!m.IsClaimed()); });
        }

        List<bool> battlesWon = new List<bool>();
        DisplayClaimBar(true, false, battlesWon.Count);

        return PlayPipWinLossTweensRecursive(battlesWon, true, doneCallback);
    }

    /// <summary>
    /// Each call walks every pip. Pips whose correct mark already shows are skipped. The first
    /// result whose mark is not yet shown gets that mark and starts a tween; later results wait for
    /// the next call, and pips past the results are cleared. The tween callback calls this method
    /// again, so the results play one by one.
    /// </summary>
    private bool PlayPipWinLossTweensRecursive(List<bool> battlesWon, bool firstRun, EventDelegate.Callback doneCallback)
    {
        bool winLossTweenStarted = false;
        for (int i = 0; i < PipFills.Length; i++)
        {
            if (battlesWon != null && i < battlesWon.Count)
            {
                if (winLossTweenStarted)
                {
                    continue;
                }

                bool isWin = battlesWon[i];
                if (isWin)
                {
                    UnityEngine.UI.Image PipCheck = PipChecks[i];
                    // Only the mark for this result is checked, so a pip showing an X whose result
                    // is now a win is switched to a check and animated.
                    if (PipCheck.gameObject.activeSelf)
                    {
                        continue;
                    }

                    PipCheck.gameObject.SetActive(true);
                    PipXs[i].gameObject.SetActive(false);

                    EventDelegate.Callback winFinishedCallback = () =>
                    {
                        Singleton<LORNETIASoundPlayer>.Instance.PlayOneShot(CheckmarkSound);
                        // The finished tween is forced to its end before recursion, because the
                        // next step retargets the same tween components onto another pip.
                        PipWinTween.ForceEnd();
                        PlayPipWinLossTweensRecursive(battlesWon, false, doneCallback);
                    };

                    // The shared win tween is retargeted onto this pip's check, and each component
                    // recaches its start and end values from the new target before playing.
                    foreach (UITweener tweener in PipWinTween.GetComponents<UITweener>())
                    {
                        tweener.target = PipCheck.rectTransform;
                        tweener.Cache();
                    }

                    pipTargetIndex = i;
                    PipWinTween.PlayWithCallback(winFinishedCallback);
                }
                else
                {
                    UnityEngine.UI.Image PipX = PipXs[i];
                    if (PipX.gameObject.activeSelf)
                    {
                        continue;
                    }

                    PipX.gameObject.SetActive(true);
                    PipChecks[i].gameObject.SetActive(false);
 
                    EventDelegate.Callback lossFinishedCallback = () =>
                    {
                        PipLossTween.ForceEnd();
                        PlayPipWinLossTweensRecursive(battlesWon, false, doneCallback);
                    };

                    foreach (UITweener tweener in PipLossTween.GetComponents<UITweener>())
                    {
                        tweener.target = PipX.rectTransform;
                        tweener.Cache();
                    }

                    pipTargetIndex = i;
                    PipLossTween.PlayWithCallback(lossFinishedCallback);
                }
                winLossTweenStarted = true;
            }
            else
            {
                PipChecks[i].gameObject.SetActive(false);
                PipXs[i].gameObject.SetActive(false);
            }
        }

        // doneCallback fires only on a follow-up call that finds nothing left to animate; a first
        // call with nothing to animate returns false without calling it. For example, [true,
        // false] on blank pips animates pip 0, then pip 1, and the third call fires doneCallback.
        if (!firstRun && !winLossTweenStarted && doneCallback != null)
        {
            doneCallback();
        }
        return winLossTweenStarted;
    }

    /// <summary>
    /// Spawns the effect under whichever pip started the last win or loss tween; a missing prefab
    /// of the requested kind spawns nothing.
    /// </summary>
    public void FireWinLossParticle(bool isWin)
    {
        if (isWin && WinParticlePrefab != null)
            PipChecks[pipTargetIndex].transform.InstantiateAsChild(WinParticlePrefab);
        if (!isWin && LoseParticlePrefab != null)
            PipXs[pipTargetIndex].transform.InstantiateAsChild(LoseParticlePrefab);

    }

    /// <summary>
    /// Needs both prefabs assigned, and picks the effect by the mark currently showing on that pip;
    /// a pip with neither mark gets no effect.
    /// </summary>
    public void FireEndBrawlParticle(int index)
    {
        if (WinParticlePrefab == null || LoseParticlePrefab == null)
            return;

        if (PipChecks[index].gameObject.activeSelf)
            PipChecks[index].transform.InstantiateAsChild(WinParticlePrefab);
        else if (PipXs[index].gameObject.activeSelf)
            PipXs[index].transform.InstantiateAsChild(LoseParticlePrefab);
    }

    public void ShowResetMultiplierTween()
    {
        // Clearing the loop flag first stops a pending pop callback from restarting the loop after
        // the reset.
        isLoopMultiplierTweenLooping = false;
        ResetMultiplierTween.Play();
    }

    public void ShowPopMultiplierTween()
    {
        // The pop tween's completion starts the loop, and ShowLoopMultiplierTween plays it only if
        // no reset has happened since.
        isLoopMultiplierTweenLooping = true;
        if (PopMultiplierTween != null)
            PopMultiplierTween.PlayWithCallback(ShowLoopMultiplierTween);
    }

    public void ShowLoopMultiplierTween()
    {
        if (isLoopMultiplierTweenLooping && LoopMultiplierTween != null)
            LoopMultiplierTween.Play();
    }

    public void OnSelectedTokeChanged(CurrencyData currency)
    {
        // Only a tile showing the join button follows token selection changes, by swapping its
        // price icon; a null currency leaves the icon unchanged.
        if (routing == "joinTeam" && currency != null)
        {
            JoinButtonArt.UpdateButtonPriceIconByCurrencyData(currency);
        }
    }
}
