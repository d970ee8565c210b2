using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// Holds the three chat channels: global, the player's faction and the faction's feud.
/// </summary>
public class ChatChannelManager : Singleton<ChatChannelManager>
{
	private Dictionary<ChatChannelType, ChatChannel> channels;

	public ChatChannel GetChannel(ChatChannelType type)
	{
		if (channels == null)
		{
			channels = new Dictionary<ChatChannelType, ChatChannel>();
			channels.Add(ChatChannelType.GLOBAL, new GlobalChatChannel());
			channels.Add(ChatChannelType.FACTION, new FactionChatChannel());
			channels.Add(ChatChannelType.FACTION_FEUD, new FactionFeudChatChannel());
		}
		return channels[type];
	}

	public bool IsSubscribedToFaction()
	{
		return GetChannel(ChatChannelType.FACTION).IsSubscribed;
	}

	public bool IsSubscribedToFactionFeud()
	{
		return GetChannel(ChatChannelType.FACTION_FEUD).IsSubscribed;
	}

	/// <summary>
	/// A help request from a faction member goes into the faction channel.
	/// </summary>
	public void AddAllianceHelp(AllianceHelpChat help)
	{
		GetChannel(ChatChannelType.FACTION).AddEntry(help, Common.APPEND_ON_TAIL);
	}
}
