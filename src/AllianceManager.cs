using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// Holds the player's faction and its members as the server last reported them.
/// </summary>
public class AllianceManager : Singleton<AllianceManager>
{
	public AllianceData PlayerAlliance;

	/// <summary>
	/// The last PVE quest the player reached, shown on the faction home screen.
	/// </summary>
	public QuestData LastPVEQuest;

	private Dictionary<string, AllianceUserData> users = new Dictionary<string, AllianceUserData>();

	/// <summary>
	/// Takes in the server's faction data: the faction ("alliance") and its "members".
	/// </summary>
	public void ProcessAllianceData(Dictionary<string, object> dict)
	{
		Dictionary<string, object> alliance = TFUtils.LoadDict(dict, "alliance");
		PlayerAlliance = alliance == null ? null : new AllianceData(alliance);
		List<object> members = dict.ContainsKey("members") ? dict["members"] as List<object> : null;
		if (members != null)
		{
			users.Clear();
			foreach (object member in members)
			{
				AllianceUserData user = new AllianceUserData((Dictionary<string, object>)member);
				users[user.ID] = user;
			}
		}
	}

	public AllianceUserData GetAllianceUserData(string userId)
	{
		AllianceUserData user;
		return userId != null && users.TryGetValue(userId, out user) ? user : null;
	}

	public FactionPermissionData GetPermissionData(string userId)
	{
		AllianceUserData user = GetAllianceUserData(userId);
		return user == null ? null : FactionPermissionsDataManager.GetMemberPermissions(user);
	}

	/// <summary>
	/// Asks the server for the faction again, e.g. after a logo was bought or to list its members.
	/// </summary>
	public void ForceNextUpdate(MessageCallback callback = null)
	{
		UpdateAllianceData(callback);
	}

	/// <summary>
	/// Asks the server for the faction, whose help requests change as members answer them.
	/// </summary>
	public void UpdateHealRequestData(MessageCallback callback)
	{
		UpdateAllianceData(callback);
	}

	private void UpdateAllianceData(MessageCallback callback)
	{
		Multiplayer.Multiplayer.GetAllianceData(Singleton<SessionManager>.Instance.theSession, delegate(bool success, Dictionary<string, object> dict)
		{
			if (success && dict != null)
				ProcessAllianceData(dict);
			if (callback != null)
				callback(success, dict);
		}).Execute();
	}

	/// <summary>
	/// Forgets the members, e.g. when the faction menu opens, and asks the server for them anew.
	/// </summary>
	public void CleanupAllianceUserData()
	{
		users.Clear();
		UpdateAllianceData(null);
	}
}
