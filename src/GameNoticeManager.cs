using System;
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// Makes notices, keeps them in the player's data, and shows a waiting notice of a kind when the
/// game reaches a point where it may show.
/// </summary>
public class GameNoticeManager : Singleton<GameNoticeManager>
{
	public static T CreateNoticeNode<T>(string id, Dictionary<string, object> dataDict) where T : GameNoticeNode, new()
	{
		T node = new T();
		node.Init(id, dataDict);
		return node;
	}

	/// <summary>
	/// Keeps the notice in the player's data, in place of one of the same kind and ID, and saves.
	/// </summary>
	public static void SaveNoticeNode(GameNoticeNode node)
	{
		List<GameNoticeNode> notices = PlayerInfoScript.Instance.SaveData.PlayerData.Notices;
		notices.RemoveAll(n => n.GetType() == node.GetType() && n.ID == node.ID);
		notices.Add(node);
		PlayerInfoScript.Instance.SaveWP(null);
	}

	/// <summary>
	/// Shows the oldest waiting notice of the type, after its WaitSec; false when there is none.
	/// </summary>
	public static bool ShowNoticeIfSameType(Type type)
	{
		GameNoticeNode node = PlayerInfoScript.Instance.SaveData.PlayerData.Notices.Find(n => n.GetType() == type && !n.IsActive());
		if (node == null)
		{
			return false;
		}
		Instance.StartCoroutine(ShowAfterWait(node));
		return true;
	}

	static IEnumerator ShowAfterWait(GameNoticeNode node)
	{
		if (node.WaitSec > 0f)
		{
			yield return new WaitForSeconds(node.WaitSec);
		}
		node.PopulateAndStart();
	}
}
