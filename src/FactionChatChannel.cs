using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// The chat of the player's faction, which also carries the members' help requests and the join
/// requests with their answers.
/// </summary>
public class FactionChatChannel : ChatChannel
{
	private const string FACTION_CHANNEL_SUFFIX = "_$Faction";

	/// <summary>
	/// Set while the player's own help request is on its way to the server.
	/// </summary>
	public bool requestingHelp;

	/// <summary>
	/// Raised with a help request whose progress changed.
	/// </summary>
	public event Action<AllianceHelpChat> OnAllianceHelpUpdate;

	// The time of the newest message counted, so history loaded again is not counted twice.
	private UInt32 lastReceivedAt;

	public override int initialMessageCount { get { return MiscParams.PubnubGlobalChannelInitialPull; } }
	public override int loadMoreMessageCount { get { return MiscParams.PubnubGlobalChannelSubsequentPull; } }

	protected override void UpdateStackCount(UInt32 _time, bool isUser, ChatEntryInfo.EType etype, bool isBlocked)
	{
		if (lastReceivedAt < _time)
		{
			if (!isUser && !isBlocked)
			{
				StackCountManager.Instance.Increment(StackCountType.Stack_AllianceChat, 1);
			}
			lastReceivedAt = _time;
		}
	}

	/// <summary>
	/// With Chat_V2 the fixed Alliance channel is used; otherwise "Chat" + allianceId + suffix.
	/// </summary>
	public override void Subscribe(string allianceId)
	{
		if (UIManager.Instance.Chat_V2)
			base.Subscribe(Multiplayer.ChatChannel.Alliance);
		else
			base.Subscribe(Common.CHAT_PREFIX + allianceId + FACTION_CHANNEL_SUFFIX);
	}

	/// <summary>
	/// Applies a heal to the request it belongs to and tells the listeners.
	/// </summary>
	public void AddAllianceUpdate(AllianceHelpUpdate update)
	{
		foreach (ChatEntryInfo entry in chatEntries)
		{
			AllianceHelpChat help = entry as AllianceHelpChat;
			if (help != null && update.Matches(help))
			{
				help.Apply(update);
				if (OnAllianceHelpUpdate != null)
					OnAllianceHelpUpdate(help);
				return;
			}
		}
	}

	/// <summary>
	/// The help requests still open (neither complete nor expired) that others made.
	/// </summary>
	public int GetActiveHelpEntryCount()
	{
		int count = 0;
		foreach (ChatEntryInfo entry in chatEntries)
		{
			AllianceHelpChat help = entry as AllianceHelpChat;
			if (help != null && !help.isUser && !help.IsComplete && !help.IsExpired)
				count++;
		}
		return count;
	}

	/// <summary>
	/// True when the player has an open help request for the superstar.
	/// </summary>
	public bool HasPendingHelpRequest(string wrestlerId)
	{
		foreach (ChatEntryInfo entry in chatEntries)
		{
			AllianceHelpChat help = entry as AllianceHelpChat;
			if (help != null && help.isUser && help.WrestlerId == wrestlerId && !help.IsComplete && !help.IsExpired)
				return true;
		}
		return false;
	}

	/// <summary>
	/// True when the join request has since been accepted, rejected or revoked.
	/// </summary>
	public bool ContainsRequestAcceptedOrRejectedOrRevoked(ChatEntryInfo request)
	{
		foreach (ChatEntryInfo entry in chatEntries)
		{
			if (entry.UDID == request.UDID && entry.TimeOfSubmission >= request.TimeOfSubmission
				&& (entry.Type == ChatEntryInfo.EType.RequestAccepted || entry.Type == ChatEntryInfo.EType.RequestRejected || entry.Type == ChatEntryInfo.EType.RequestRevoked))
				return true;
		}
		return false;
	}
}
