using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// A chat channel: the messages received so far, oldest first, and the events a chat list listens
/// to. Messages go through the PubNubManager_v2 relay under the channel's name.
/// </summary>
public abstract class ChatChannel : ChatChannelLoadMoreMessages
{
	public string channelName = string.Empty;
	public LinkedList<ChatEntryInfo> chatEntries = new LinkedList<ChatEntryInfo>();

	/// <summary>
	/// The direction of the last history load: 1 newer, -1 older.
	/// </summary>
	protected int loadMoreDirection = Common.APPEND_ON_HEAD;

	// Time tokens of the entries, in the same order.
	private LinkedList<long> timeTokens = new LinkedList<long>();

	public event Action OnMessagesClear;
	public event Action<ChatEntryInfo, int> OnMessageAdd;
	public event Action<int> OnMessageRemove;

	public abstract int initialMessageCount { get; }
	public abstract int loadMoreMessageCount { get; }

	public bool IsSubscribed { get; private set; }

	/// <summary>
	/// Counts an arriving message for the new-message badge.
	/// </summary>
	protected abstract void UpdateStackCount(UInt32 _time, bool isUser, ChatEntryInfo.EType etype, bool isBlocked);

	public virtual void Subscribe(string channelName)
	{
		SubscribeTo(channelName);
	}

	public void Subscribe(Multiplayer.ChatChannel channel)
	{
		SubscribeTo(Common.CHAT_PREFIX + channel);
	}

	private void SubscribeTo(string name)
	{
		if (IsSubscribed)
			Unsubscribe();
		channelName = name;
		IsSubscribed = true;
		PubNubManager_v2.Instance.Subscribe(channelName, this);
	}

	public virtual void Unsubscribe()
	{
		PubNubManager_v2.Instance.Unsubscribe(channelName, this);
		IsSubscribed = false;
		Clear();
	}

	public virtual void Publish(string message)
	{
		PubNubManager_v2.Instance.Publish(channelName, message);
	}

	/// <summary>
	/// A message posted through the game server came back as accepted: it goes to the relay like
	/// any other, so it shows in the list.
	/// </summary>
	protected void OnPostChatCallback(string message)
	{
		PubNubManager_v2.Instance.Publish(channelName, message);
	}

	public virtual void Clear()
	{
		chatEntries.Clear();
		timeTokens.Clear();
		InvokeOnMessagesClear();
	}

	protected void InvokeOnMessagesClear()
	{
		if (OnMessagesClear != null)
			OnMessagesClear();
	}

	public void OnConnected(string name)
	{
		ConnectHandler(name);
	}

	/// <summary>
	/// On connecting, the latest messages are loaded.
	/// </summary>
	protected virtual void ConnectHandler(string message)
	{
		PubNubManager_v2.Instance.History(channelName, initialMessageCount);
	}

	/// <summary>
	/// A new message: it goes at the tail.
	/// </summary>
	public void OnMessage(long timeToken, string text)
	{
		ChatEntryInfo entry = ChatEntryInfo.Deserialize(text);
		if (entry == null || timeTokens.Contains(timeToken))
			return;
		bool blocked = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.IsUserBlocked(entry.UDID);
		UpdateStackCount((UInt32)(entry.TimestampSubmissionMS / 1000), entry.isUser, entry.Type, blocked);
		timeTokens.AddLast(timeToken);
		AddEntry(entry, Common.APPEND_ON_TAIL);
	}

	/// <summary>
	/// Older messages, oldest first: into an empty list they go in order; otherwise each goes at
	/// the head, newest of them first. Messages already listed are skipped.
	/// </summary>
	public void OnHistory(List<KeyValuePair<long, string>> history)
	{
		bool toTail = chatEntries.Count == 0;
		if (!toTail)
			history.Reverse();
		foreach (KeyValuePair<long, string> message in history)
		{
			ChatEntryInfo entry = ChatEntryInfo.Deserialize(message.Value);
			if (entry == null || timeTokens.Contains(message.Key))
				continue;
			if (toTail)
				timeTokens.AddLast(message.Key);
			else if (message.Key < timeTokens.First.Value)
				timeTokens.AddFirst(message.Key);
			else
				continue;
			AddEntry(entry, toTail ? Common.APPEND_ON_TAIL : Common.APPEND_ON_HEAD);
		}
	}

	/// <summary>
	/// Adds a message at the tail (APPEND_ON_TAIL) or the head and tells the listeners.
	/// </summary>
	public void AddEntry(ChatEntryInfo entry, int where)
	{
		if (where >= 0)
			chatEntries.AddLast(entry);
		else
			chatEntries.AddFirst(entry);
		if (OnMessageAdd != null)
			OnMessageAdd(entry, where);
	}

	/// <summary>
	/// Removes the message at the tail (where >= 0) or the head.
	/// </summary>
	public void RemoveEntry(int where)
	{
		if (chatEntries.Count == 0)
			return;
		if (where >= 0)
			chatEntries.RemoveLast();
		else
			chatEntries.RemoveFirst();
		if (timeTokens.Count > chatEntries.Count)
		{
			if (where >= 0)
				timeTokens.RemoveLast();
			else
				timeTokens.RemoveFirst();
		}
		if (OnMessageRemove != null)
			OnMessageRemove(where);
	}

	public bool ShouldLoadMoreChatMessages(int direction)
	{
		return direction < 0 && timeTokens.Count > 0 && PubNubManager_v2.Instance.HasOlder(channelName, timeTokens.First.Value);
	}

	/// <summary>
	/// Loads up to count messages older than the token (direction -1); the callback gets whether
	/// any came, how many and the direction.
	/// </summary>
	public bool LoadMoreChatMessages(int direction, long timeToken, int count, Action<bool, int, int> callback)
	{
		if (!ShouldLoadMoreChatMessages(direction))
			return false;
		loadMoreDirection = direction;
		int loaded = PubNubManager_v2.Instance.History(channelName, count, timeToken);
		if (callback != null)
			callback(loaded > 0, loaded, direction);
		return true;
	}

	public void GetStartEndTimes(out long? startTimeToken, out long? endTimeToken)
	{
		startTimeToken = timeTokens.Count > 0 ? timeTokens.First.Value : (long?)null;
		endTimeToken = timeTokens.Count > 0 ? timeTokens.Last.Value : (long?)null;
	}
}
