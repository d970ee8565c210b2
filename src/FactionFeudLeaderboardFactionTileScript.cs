/*
 * Fills one faction row of the feud leaderboard from a tier-info object, writing its name, member
 * count, rank, level and war score into whichever text fields are assigned.
 */
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FactionFeudLeaderboardFactionTileScript: MonoBehaviour
{
    //Public declarations
    public LORNETIATextMeshProUGUI val_factionName;
    public LORNETIATextMeshProUGUI val_memberCount;
    public LORNETIATextMeshProUGUI val_rank;
    public LORNETIATextMeshProUGUI val_level;
    public LORNETIATextMeshProUGUI val_warScore;

    public Image val_image;

    public FactionFeudLeaderboardTierInfo trophyTierInfo;

    /// <summary>
    /// Populate the tile with the faction data of the given tier info.
    /// </summary>
    public void Populate(FactionFeudLeaderboardTierInfo tierInfo)
    {
        // A null tier info returns at once, and every field keeps whatever text it showed before.
        if (tierInfo == null)
        {
            return;
        }
        // Unity's bool conversion is false for an unassigned or destroyed component, so each text
        // field is optional and is skipped when missing.
        if (val_factionName)
        {
            val_factionName.text = tierInfo.factionName.ToString();
        }
        if (val_memberCount)
        {
            // Shows current over maximum members, e.g. 3 members of 5 reads "3/5".
            val_memberCount.text = tierInfo.memberCount + "/" + tierInfo.memberCountTotal;
        }
        if (val_rank)
        {
            val_rank.text = tierInfo.factionRank.ToString();
        }
        if (val_level)
        {
            val_level.text = tierInfo.factionLevel.ToString();
        }
        if (val_warScore)
        {
            val_warScore.text = tierInfo.factionWarScore.ToString();
        }
    }
}
