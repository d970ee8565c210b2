/*
 * Builds and drives one squad row in a faction feud brawl, showing a tile per wrestler slot, the
 * squad's summed Talent as power, and a claim overlay naming who is attacking or being attacked.
 * Populate must run before Refresh or OnClickSquad, because it sets the team index and the
 * opponent flag that those calls rely on. Attack and Release flip a shared displayed flag and play
 * their tweens at once, or queue them for Update while the tween controller is inactive.
 */
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 649 // Always Null, set in inspector
public class FactionFeudBrawlJaegerListScript : MonoBehaviour
{
    public FactionFeudMember member { get; private set; }
    public int                teamIndex { get; private set; }
    public bool isOpponent { get; private set; }

    public GameObject JTileDefaultObj;
    public GameObject JTileEmptyObj;
    public GameObject JTileDeadObj;
    public Transform JlistTransform;

    public UITweenController attackTween;
    public UITweenController releaseTween;

    public LORNETIATextMeshProUGUI powerText;

    public LORNETIATextMeshProUGUI attackLabelText;
    public LORNETIATextMeshProUGUI val_OpposingCharacterName;
    public Image[] colorImages;
    public Color[] playerColors;
    
    /// <summary>
    /// Does nothing for a squad that is already defeated, and shows a popup instead if the current
    /// player's own roster is knocked out; otherwise it opens the offensive screen aimed at this
    /// squad's team id.
    /// </summary>
    public void OnClickSquad()
    {
        if (MisaFen.Singleton<FactionFeudManager>.Instance.curPlayerRoster.IsDefeated())
        {
            MisaFen.Singleton<MisaFen.SimplePopupController>.Instance.ShowMessage(LORNETIALocalization.Get("!!FF_MODAL_KNOCKED_OUT"), LORNETIALocalization.Get("!!FF_MODAL_KNOCKED_OUT_DESC"));
            return;
        }

        if (member.IsDefeated(teamIndex))
        {
            return;
        }

        UIScreen.ScreenInfo screenInfo = new UIScreen.ScreenInfo();
        screenInfo.Add("isFactionFeud", true);
        screenInfo.Add("feudOppTeamId", member.teamIds[teamIndex]);
        MisaFen.Singleton<UIManager>.Instance.QueuePush("frontEnd_pvp_offensive", screenInfo);
    }
    
        
    public void Populate(FactionFeudMember member, int teamIndex, bool isOpponent)
    {
        this.member    = member;
        this.teamIndex = teamIndex;
        this.isOpponent  = isOpponent;
        RefreshWrestlerTiles(member.wrestlerTeams[teamIndex]);
    }

    /// <summary>
    /// Keeps the team index and opponent flag from the last Populate and rebuilds only the tiles,
    /// from the new member's data.
    /// </summary>
    public void Refresh(FactionFeudMember member)
    {
        this.member    = member;
        RefreshWrestlerTiles(member.wrestlerTeams[teamIndex]);
    }
    
    /// <summary>
    /// Old tiles are destroyed first, so each call leaves exactly one tile per slot.
    /// </summary>
    private void RefreshWrestlerTiles(WrestlerItem[] wrestlers)
    {
        JlistTransform.DestroyAllChildren();

        // Empty slots add nothing, but injured wrestlers still count; slots of null, an injured
        // Talent 100 and a healthy Talent 250 give a power of 350.
        int total = 0;
        foreach (WrestlerItem item in wrestlers)
        {
            GameObject tileObj;

            if (item == null)
            {
                tileObj = UnityExtensions.InstantiateAsChild(JlistTransform, JTileEmptyObj);
            }
            else
            {
                if (item.CalculateIsInjured())
                {
                    tileObj = UnityExtensions.InstantiateAsChild(JlistTransform, JTileDeadObj);
                }
                else
                {
                    tileObj = UnityExtensions.InstantiateAsChild(JlistTransform, JTileDefaultObj);
                    var tile = tileObj.GetComponent<FactionFeudBrawlJaegerTileScript>();
                    tile.Populate(item);
                }
                total += item.Talent;
            }
            
            // The new copy is switched on whatever the active state of the template it came from.
            tileObj.SetActive(true);
        }
        powerText.text = total.ToString();
    }

    /// <summary>
    /// Pending tween plays that could not start because their controller was inactive; setting one
    /// always clears the other, so only the latest transition waits.
    /// </summary>
    bool queueAttackTween;
    bool queueReleaseTween;
    
    void Update()
    {
        if (queueAttackTween && attackTween.isActiveAndEnabled)
        {
            queueAttackTween = false;
            attackTween.Play();
        }
        if (queueReleaseTween && releaseTween.isActiveAndEnabled)
        {
            queueReleaseTween = false;
            releaseTween.Play();
        }
    }

    /// <summary>
    /// Guards against replaying the tween while the claim is already shown; the labels and colors
    /// below still update on every call.
    /// </summary>
    bool IsClaimDisplayed;
    public void Attack(int colorIndex)
    {
        if (!IsClaimDisplayed)
        {
            IsClaimDisplayed = true;
            if (attackTween.isActiveAndEnabled)
            {
                attackTween.Play();
            }
            else
            {
                queueAttackTween = true;
                queueReleaseTween = false;
            }
        }

        if (isOpponent) // this is the list of opponent's wrestlers
        {
            // For an opponent squad, the claim on this team gives the id of the alliance member
            // attacking it.
            FactionFeudMember.ClaimData data = member.GetClaim(teamIndex);
            if (Singleton<FactionFeudManager>.Instance.curAllianceMatchup != null)
            {
                FactionFeudMember attackingMember = Singleton<FactionFeudManager>.Instance.curAllianceMatchup.GetMemberByID(data.memberId);
                attackLabelText.text = LORNETIALocalization.Get("!!FF_OPPONENT_ATTACK_LABEL");
                val_OpposingCharacterName.text = attackingMember.name;
            }
        }
        else // this is the list of alliance wrestlers
        {
            // For an alliance squad, the opponent member it has claimed is looked up by this
            // member's id; with no current matchup the labels keep their old text.
            if (Singleton<FactionFeudManager>.Instance.curOpponentMatchup != null)
            {
                FactionFeudMember defendingMember = Singleton<FactionFeudManager>.Instance.curOpponentMatchup.GetClaimedMemberByMemberId(member.ID);
                attackLabelText.text = LORNETIALocalization.Get("!!FF_ALLIANCE_ATTACK_LABEL");
                val_OpposingCharacterName.text = defendingMember.name;
            }
        }


        // colorIndex must be a valid index into playerColors.
        foreach (var colorImg in colorImages)
        {
            colorImg.color = playerColors[colorIndex];
        }
    }
    public void Release()
    {
        if (IsClaimDisplayed)
        {
            IsClaimDisplayed = false;
            if (releaseTween.isActiveAndEnabled)
            {
                releaseTween.Play();
            }
            else
            {
                queueAttackTween = false;
                queueReleaseTween = true;
            }
        }
    }
}
