using System.Collections;
using MisaFen;
using TMPro;
using UnityEngine;

/// <summary>
/// The fight card of one feud member ("frontEnd_factionfeud_fightcard"): the member's name, the
/// faction name and war score when the caller gives them, and one brawl list a squad, each tile
/// naming its superstar. Pushed from the hub's lineup tiles; its close button goes back to the hub.
/// </summary>
public class FactionFeudFightCardController : UIScreen
{
	public const string prefabName = "frontEnd_factionfeud_fightcard";

	public LORNETIATextMeshProUGUI val_MemberName;
	public LORNETIATextMeshProUGUI val_FactionName;
	public LORNETIATextMeshProUGUI val_WarScore;
	public GameObject SquadPrefab;
	public Transform SquadParent;

	public override void Setup()
	{
	}

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		FactionFeudMember member = info.Get<FactionFeudMember>("FactionFeudMember");
		val_MemberName.text = member.name;
		val_FactionName.text = info.TryGet<string>("FactionFeudMemberAllianceName", string.Empty);
		val_WarScore.text = info.KeyExists("FactionFeudMemberWarScore") ? info.Get<int>("FactionFeudMemberWarScore").ToString() : string.Empty;

		SquadParent.DestroyAllChildren();
		for (int i = 0; i < member.teamIds.Length; i++)
		{
			FactionFeudBrawlJaegerListScript squad = SquadParent.InstantiateAsChild(SquadPrefab).GetComponent<FactionFeudBrawlJaegerListScript>();
			squad.Populate(member, i, false);
			squad.gameObject.SetActive(true);
			// The list's tiles stand in the squad's order, an empty slot's tile left without a name.
			WrestlerItem[] team = member.wrestlerTeams[i];
			for (int j = 0; j < team.Length; j++)
			{
				if (team[j] != null)
				{
					squad.JlistTransform.GetChild(j).GetComponent<WrestlerTileScript>().Populate(team[j]);
				}
			}
		}
		return base.PushRoutine(info);
	}
}
