/*
 * Shows the player's blocked users as a scrollable list of entry prefabs and keeps that list in
 * step with block and unblock events from the save data. Pushing the screen subscribes to those
 * events and rebuilds the list, and closing the screen unsubscribes. Each row stores the user's
 * key and display name, and the handlers later match rows by that key.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MisaFen;

public class BlockedUserListController : PopupContentScreen
{
	// Blocked user entry prefab
	public Transform ScrollView;
	public GameObject PrefabBlockedUserEntry;

	public override void Setup()
	{

	}

	public override System.Collections.IEnumerator PushRoutine(ScreenInfo info)
	{
		InputLock.Unlock();

		SetTitle("!!BLOCKED_USERS");
		MenuShowFunc();
		
		return base.PushRoutine(info);
	}

	public override System.Collections.IEnumerator PopRoutine()
	{
		return base.PopRoutine();
	}

	public void MenuShowFunc()
	{
		// These subscriptions are removed in MenuHideFunc, which runs from CloseScreen, so the
		// handlers stop firing once the screen is closed. Calling this twice without hiding
		// subscribes twice, and each block would then add two rows.
		PlayerInfoScript.Instance.SaveData.PlayerData.onBlockUser += this.OnBlockUser;
		PlayerInfoScript.Instance.SaveData.PlayerData.onUnblockUser += this.OnUnBlockUser;

		this.Populate();
	}

	public void Populate()
	{
		// Clearing first means Populate can run again without duplicating rows.
		this.ScrollView.DestroyAllChildren();

		var iter = PlayerInfoScript.Instance.SaveData.PlayerData.GetBlockedUsersEnumerator();
		while (iter.MoveNext())
		{
			KeyValuePair<string, string> item = iter.Current;
			GameObject listAllItem = this.ScrollView.InstantiateAsChild(this.PrefabBlockedUserEntry);
			WLUIBlockedUserItem ListItem = listAllItem.GetComponent<WLUIBlockedUserItem>();
			// A prefab without the item component still adds a row, but that row is left blank.
			if (ListItem != null)
			{
				ListItem.UUID = item.Key;
				ListItem.Name.text = item.Value;
			}
		}
	}

	public void MenuHideFunc()
	{
		PlayerInfoScript.Instance.SaveData.PlayerData.onBlockUser -= this.OnBlockUser;
		PlayerInfoScript.Instance.SaveData.PlayerData.onUnblockUser -= this.OnUnBlockUser;
	}

	public override void CloseScreen()
	{
		MenuHideFunc();

		base.CloseScreen();
	}

	private void OnBlockUser(string udid)
	{
		string name;
		// A row is added only when the name lookup succeeds, so this event must fire after the
		// user is already recorded as blocked.
		bool success = PlayerInfoScript.Instance.SaveData.PlayerData.FindBlockedUserName(udid, out name);
		if (success)
		{
			// Add to list
			GameObject listAllItem = this.ScrollView.InstantiateAsChild(this.PrefabBlockedUserEntry);
			WLUIBlockedUserItem ListItem = listAllItem.GetComponent<WLUIBlockedUserItem>();
			if (ListItem != null)
			{
				ListItem.UUID = udid;
				ListItem.Name.text = name;
			}
		}
	}

	private void OnUnBlockUser(string udid)
	{
		// The loop stops at the first row with a matching UUID, so only one row is removed.
		WLUIBlockedUserItem[] blockedUserScores = this.ScrollView.GetComponentsInChildren<WLUIBlockedUserItem>();
		foreach (WLUIBlockedUserItem score in blockedUserScores)
		{
			if (score.UUID == udid)
			{
				GameObject.Destroy(score.gameObject);
				break;
			}
		}
	}
}
