using System.Collections;
using MisaFen;
using UnityEngine;

/// <summary>
/// Screen of a faction's details: its tile (name, level, power, members) and its member list, one
/// tile a member with name, role, level and power; the member tiles keep a link back to it.
/// </summary>
public class FactionRosterController : PopupContentScreen
{
	public const string PREFAB_NAME = "frontEnd_faction_roster";

	[SerializeField]
	private FactionTileController factionTile;

	[SerializeField]
	private Transform memberRoot;

	[SerializeField]
	private GameObject memberTilePrefab;

	/// <summary>
	/// Takes the faction under "faction" (FactionHomeController.OpenFactionDetails) and lists its
	/// members as the server answers them.
	/// </summary>
	public override IEnumerator PushRoutine(ScreenInfo info)
	{
		bool answered = false;
		Singleton<AllianceManager>.Instance.ForceNextUpdate(delegate
		{
			answered = true;
		});
		while (!answered)
		{
			yield return null;
		}
		AllianceData faction = info.TryGet<AllianceData>("faction");
		if (faction.ID == Singleton<AllianceManager>.Instance.PlayerAlliance.ID)
		{
			faction = Singleton<AllianceManager>.Instance.PlayerAlliance;
		}
		SetTitle(faction.Name);
		factionTile.Populate(new FactionTileData(faction));
		memberRoot.DestroyAllChildren();
		foreach (string memberId in faction.MemberIds)
		{
			AllianceUserData user = Singleton<AllianceManager>.Instance.GetAllianceUserData(memberId);
			if (user != null)
			{
				FactionMemberTileData data = new FactionMemberTileData();
				data.UserData = user;
				data.rosterController = this;
				data.myEntry = memberId == Singleton<SessionManager>.Instance.PlayerID;
				memberRoot.InstantiateAsChild(memberTilePrefab).GetComponent<FactionMemberTileController>().Populate(data);
			}
		}
		yield return base.PushRoutine(info);
	}

	public void OnClickEdit()
	{
		Singleton<UIManager>.Instance.QueuePush(FactionEditController.PREFAB_NAME, new ScreenInfo());
	}
}
