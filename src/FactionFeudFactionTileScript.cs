/*
 * Fills one faction row in the feud UI from one of three sources: an AllianceData, raw values, or
 * a leaderboard entry. Every path writes the same labels, but each handles missing labels and rank
 * text differently. Populate writes a position-based rank and clears the war score. PopulateValues
 * takes the rank as given. PopulateLeaderboard uses the entry's rank and shows the player's
 * faction flag only on a match. Each path hides the flag first.
 */
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
public class FactionFeudFactionTileScript : MonoBehaviour
{
    public LORNETIATextMeshProUGUI val_ListNum;
    public Image factionImage;
    public LORNETIATextMeshProUGUI val_FactionName;
    public LORNETIATextMeshProUGUI val_FactionLevel;
    public LORNETIATextMeshProUGUI val_FactionMembers;
    public LORNETIATextMeshProUGUI val_WarScore;
    public LORNETIATextMeshProUGUI val_Rank;
	public LORNETIATextMeshProUGUI val_Power;
    public int index;
    public int playerRank;
    public GameObject MyFactionFlag;
    /// <summary>
    /// When factionData is null, the faction fields are skipped and index is not updated, but the
    /// rank labels are still written from the previous index.
    /// </summary>
    public void Populate(AllianceData factionData, int newIndex = 0)
    {
        if (factionData != null)
        {
            DataManagerCore<AllianceLogoDataManager,AllianceLogoData>.Instance.LoadLogoIconFromODL(factionData.Symbol, factionImage);
            index = newIndex;

            val_FactionName.text = factionData.Name;
            val_FactionLevel.text = factionData.Level.ToString();
            // The members label shows current/max, unlike the other two paths, which show only the
            // count.
            val_FactionMembers.text = LORNETIALocalization.Get("!!ALLIANCE_MEMBERS").ToUpper() + ": " + factionData.MemberCount.ToString() + "/" + factionData.MaxMemberCount.ToString();
            val_WarScore.text = string.Empty;

        }

        if (val_Rank != null)
        {
            val_Rank.text = (index + 1).ToString();
        }
        if (val_ListNum != null)
        {
            val_ListNum.text = (index + 1).ToString();
        }
        if (MyFactionFlag != null)
        {
            MyFactionFlag.SetActive(false);
        }
    }
    /// <summary>
    /// Every label goes through SetText, so labels that are not assigned in the prefab are skipped.
    /// This fill does not touch val_ListNum.
    /// </summary>
    public void PopulateValues(string name, string logo, int level, int memberCount, int warscore, int rank, int memberPower)
    {
        SetText(val_FactionName, name);
        DataManagerCore<AllianceLogoDataManager,AllianceLogoData>.Instance.LoadLogoIconFromODL(logo, factionImage);
        SetText(val_FactionLevel, level.ToString());
        SetText(val_FactionMembers, LORNETIALocalization.Get("!!ALLIANCE_MEMBERS").ToUpper() + ": " + memberCount.ToString());
        SetText(val_WarScore, warscore.ToString());
        SetText(val_Rank, rank.ToString());
		SetText(val_Power, memberPower.ToString());
        if (MyFactionFlag != null)
        {
            MyFactionFlag.SetActive(false);
        }
    }

    /// <summary>
    /// val_Rank shows the server rank, while val_ListNum shows the 1-based list position. They can
    /// differ.
    /// </summary>
    public void PopulateLeaderboard(FactionFeudLeaderboardEntryData entry, int newIndex = 0)
    {
        index = newIndex;

        if (val_Rank != null)
        {
            val_Rank.text = entry.rank.ToString();
        }
        if (val_FactionName != null)
        {
            val_FactionName.text = entry.name;
        }
        DataManagerCore<AllianceLogoDataManager, AllianceLogoData>.Instance.LoadLogoIconFromODL(entry.logo, factionImage);
        if (val_FactionLevel != null)
        {
            val_FactionLevel.text = entry.level.ToString();
        }
        if (val_FactionMembers != null)
        {
            val_FactionMembers.text = LORNETIALocalization.Get("!!ALLIANCE_MEMBERS").ToUpper() + ": " + entry.membercount.ToString();
        }
        if (val_WarScore != null)
        {
            val_WarScore.text = entry.score.ToString();
        }
        if (val_ListNum != null)
        {
            val_ListNum.text = (index + 1).ToString();
        }
        if (MyFactionFlag != null)
        {
            MyFactionFlag.SetActive(false);
            // The flag is shown only when the player's rank equals this row's 1-based position.
            // For example, index 2 shows it when playerRank is 3.
            if (entry.playerRank == (index + 1))
            {
                MyFactionFlag.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Writes nothing when the label is missing. A null or empty value clears the text.
    /// </summary>
    private void SetText(LORNETIATextMeshProUGUI text, string value)
    {
        if (text != null)
        {
            if (string.IsNullOrEmpty(value))
            {
                text.text = string.Empty;
            }
            else
            {
                text.text = value;
            }
        }
    }
}
