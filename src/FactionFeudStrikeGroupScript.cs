/*
 * Shows one feud member's name and war score and a tile for each wrestler team, or a localized
 * empty label when the member is null. Populate creates one squad tile per entry in
 * member.wrestlerTeams under squadListParent and keeps them in teams. Refresh later passes a new
 * member to those same tiles without rebuilding them, so Populate must run first.
 */
using UnityEngine;
using System.Collections.Generic;

using TMPro;

using UnityEngine.UI;

using MisaFen;

public class FactionFeudStrikeGroupScript : MonoBehaviour
{
    public FactionFeudMember member { get; private set; }
    public List<FactionFeudBrawlJaegerListScript> teams { get; private set; }


    public LORNETIATextMeshProUGUI playerName;
    public LORNETIATextMeshProUGUI playerScore;
    public Transform squadListParent;
    public GameObject squadTilePrefab;

    public Image[] colorImages;

    public void Populate(FactionFeudMember member, bool isOpponent)
    {
        this.member = member;

        teams = new List<FactionFeudBrawlJaegerListScript>();

        if (member == null)
        {
            playerName.text = LORNETIALocalization.Get("!!FF_EMPTY");
            playerScore.text = string.Empty;
        }
        else
        {
            playerName.text = member.name;
            playerScore.text = member.warScore.ToString();

            for (int t = 0; t < member.wrestlerTeams.Length; t++)
            {
                FactionFeudBrawlJaegerListScript teamScript = squadListParent.InstantiateAsChild(this.squadTilePrefab).GetComponent<FactionFeudBrawlJaegerListScript>();
                teamScript.gameObject.SetActive(true);
                teamScript.Populate(member, t, isOpponent);
                teams.Add(teamScript);
            }
        }
    }

    public void Refresh(FactionFeudMember member)
    {
        this.member = member;

        // Only the team tiles are updated; the name and score labels keep the values from
        // Populate.
        foreach (var team in teams)
        {
            team.Refresh(member);
        }
    }

    /// <summary>
    /// Sums Talent over the team and skips null slots; an empty team gives 0.
    /// </summary>
    private int GetTeamTalent(WrestlerItem[] team)
    {
        int total = 0;
        foreach (var w in team)
        {
            if (w != null)
            {
                total += w.Talent;
            }
        }

        return total;
    }
}
