using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// What a faction role may do; ID is the role's name and FactionRank its rank (1 the leader).
/// </summary>
public class FactionPermissionData : LoadableData
{
	public int FactionRank { get; private set; }
	public bool EditFactionDetails { get; private set; }
	public bool AcceptMembers { get; private set; }
	public bool KickMembers { get; private set; }
	public bool PromoteMembers { get; private set; }

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "Role", TFUtils.LoadString(dict, "ID", string.Empty));
		FactionRank = TFUtils.LoadInt(dict, "FactionRank", AllianceUserData.RoleToRank(ID));
		EditFactionDetails = TFUtils.LoadBool(dict, "EditFactionDetails", false);
		AcceptMembers = TFUtils.LoadBool(dict, "AcceptMembers", false);
		KickMembers = TFUtils.LoadBool(dict, "KickMembers", false);
		PromoteMembers = TFUtils.LoadBool(dict, "PromoteMembers", false);
	}
}
