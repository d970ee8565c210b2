using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// The first chat manager, kept for its callers: ForceResubscribe subscribes every subscribed
/// chat channel anew under its name, so that it reloads its messages from the relay.
/// </summary>
public class PubNubManager
{
	private static PubNubManager instance;

	public static PubNubManager Instance
	{
		get
		{
			if (instance == null)
				instance = new PubNubManager();
			return instance;
		}
	}

	public void ForceResubscribe()
	{
		foreach (ChatChannelType type in new ChatChannelType[] { ChatChannelType.GLOBAL, ChatChannelType.FACTION, ChatChannelType.FACTION_FEUD })
		{
			ChatChannel channel = Singleton<ChatChannelManager>.Instance.GetChannel(type);
			if (channel.IsSubscribed)
				channel.Subscribe(channel.channelName);
		}
	}
}
