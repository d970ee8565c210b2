using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// Which skins show the "new" mark: a skin one of the player's superstars holds is New until it is
/// seen, then None; a skin no superstar holds is Locked. Seen skins are kept in PlayerPrefs.
/// Listeners hear of a skin's change and of the count of new skins.
/// </summary>
public class NewSkinsStackManager : Singleton<NewSkinsStackManager>
{
	const string SEEN_PREFS_KEY = "SeenSkins";

	Dictionary<string, Action<SkinStackType>> mSkinListeners = new Dictionary<string, Action<SkinStackType>>();
	Action<int> mCountListeners;

	HashSet<string> Seen
	{
		get { return new HashSet<string>(PlayerPrefs.GetString(SEEN_PREFS_KEY, string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)); }
	}

	bool IsAcquired(string skinID)
	{
		return Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Wrestlers.Exists(w => Array.IndexOf(w.acquiredSkinIDs, skinID) >= 0);
	}

	public SkinStackType GetStackType(string skinID)
	{
		if (string.IsNullOrEmpty(skinID) || !IsAcquired(skinID))
		{
			return SkinStackType.Locked;
		}
		return Seen.Contains(skinID) ? SkinStackType.None : SkinStackType.New;
	}

	/// <summary>
	/// The number of held skins not yet seen.
	/// </summary>
	public int GetNewSkinCount()
	{
		HashSet<string> seen = Seen;
		HashSet<string> held = new HashSet<string>();
		foreach (WrestlerItem w in Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Wrestlers)
		{
			held.UnionWith(w.acquiredSkinIDs);
		}
		held.ExceptWith(seen);
		return held.Count;
	}

	/// <summary>
	/// Marks the skin seen and tells its listeners and the count listeners.
	/// </summary>
	public void MarkSeen(string skinID)
	{
		HashSet<string> seen = Seen;
		if (string.IsNullOrEmpty(skinID) || !seen.Add(skinID))
		{
			return;
		}
		PlayerPrefs.SetString(SEEN_PREFS_KEY, string.Join(",", new List<string>(seen).ToArray()));
		Action<SkinStackType> listeners;
		if (mSkinListeners.TryGetValue(skinID, out listeners) && listeners != null)
		{
			listeners(GetStackType(skinID));
		}
		if (mCountListeners != null)
		{
			mCountListeners(GetNewSkinCount());
		}
	}

	public void SubscribeToChanged(string skinID, Action<SkinStackType> listener)
	{
		Action<SkinStackType> listeners;
		mSkinListeners.TryGetValue(skinID, out listeners);
		mSkinListeners[skinID] = listeners + listener;
	}

	public void UnsubscribeFromChanged(string skinID, Action<SkinStackType> listener)
	{
		Action<SkinStackType> listeners;
		if (mSkinListeners.TryGetValue(skinID, out listeners))
		{
			mSkinListeners[skinID] = listeners - listener;
		}
	}

	public void SubscribeToNewSkinCountChanged(Action<int> listener)
	{
		mCountListeners += listener;
	}

	public void UnsubscribeFromNewSkinCountChanged(Action<int> listener)
	{
		mCountListeners -= listener;
	}
}
