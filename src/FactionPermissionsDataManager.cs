using System;
using System.Collections.Generic;
using System.IO;
using MisaFen;
using UnityEngine;

public class FactionPermissionsDataManager : DataManager<FactionPermissionsDataManager, FactionPermissionData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_FactionPermissions.json");
	}

	/// <summary>
	/// The permissions of the member's role, or null for a role not in the table.
	/// </summary>
	public static FactionPermissionData GetMemberPermissions(AllianceUserData member)
	{
		return member == null ? null : Instance.GetData(member.Role, true);
	}
}
