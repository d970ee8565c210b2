using System;
using System.Collections.Generic;

/// <summary>
/// Chat channel for the team battle chat. Message counts come from MiscParams, and new-message
/// counting uses its own last-received time and stack counter.
/// </summary>
public class FactionFeudChatChannel : ChatChannel
{
	private const string FACTION_FEUD_CHANNEL_SUFFIX = "_$FactionFeud";
	
	public override int initialMessageCount { get { return MiscParams.PubnubFactionFeudChannelInitialPull; } }
	public override int loadMoreMessageCount { get { return MiscParams.PubnubFactionFeudChannelSubsequentPull; } }
	
    public override void Unsubscribe()
    {
        base.Unsubscribe();
     
        PlayerInfoScript.Instance.SaveData.PlayerData.ResetFactionFeudChatStackCounter();
    }

    /// <summary>
    /// Counts a message only when its time is later than the saved last-received time, so history
    /// loaded again after a reconnect is not counted twice. Own and blocked messages still move the
    /// mark forward without adding to the counter.
    /// </summary>
    protected override void UpdateStackCount( UInt32 _time , bool isUser , ChatEntryInfo.EType etype , bool isBlocked )
    {
        if( PlayerInfoScript.Instance.SaveData.PlayerData.FactionFeudChatLastReceivedAt < _time )
        {
            if( !isUser && !isBlocked )
            {
                StackCountManager.Instance.Increment( StackCountType.stack_FactionFeudChat , 1 );
            }
            PlayerInfoScript.Instance.SaveData.PlayerData.FactionFeudChatLastReceivedAt = _time;
        }
    }

    /// <summary>
    /// Keeps only the entries whose TeamID differs from the previous matchup's team, then rebuilds
    /// the list in the same order. With no previous matchup or team ID, nothing is removed, but
    /// listeners still get the clear event.
    /// </summary>
    public override void Clear()
    {
        if(FactionFeudManager.Instance.prevAllianceMatchup != null && FactionFeudManager.Instance.prevAllianceMatchup.teamID != null)
        {
            List<ChatEntryInfo> removeList = new List<ChatEntryInfo>();
            foreach (ChatEntryInfo entry in chatEntries)
            {
                if (entry.TeamID != FactionFeudManager.Instance.prevAllianceMatchup.teamID)
                {
                    removeList.Add(entry);
                }
            }

            chatEntries.Clear();
            foreach (ChatEntryInfo entry in removeList)
            {
                chatEntries.AddLast(entry);
            }
        }
        InvokeOnMessagesClear();
    }

    /// <summary>
    /// With Chat_V2 the fixed FFeud channel is used and allianceId is ignored; otherwise the name
    /// is "Chat" + allianceId + the feud suffix.
    /// </summary>
    public override void Subscribe(string allianceId)
    {
        if (UIManager.Instance.Chat_V2)
        {
            base.Subscribe(Multiplayer.ChatChannel.FFeud);
        }
        else
        {
            base.Subscribe("Chat" + allianceId + FACTION_FEUD_CHANNEL_SUFFIX);
        }
    }
    
    public override void Publish(string message)
    {
        if (UIManager.Instance.Chat_V2)
        {
            // The post callback runs only on success, so a failed post gives no local echo and no
            // error.
            var op = Multiplayer.Multiplayer.PostChat(SessionManager.Instance.theSession, Multiplayer.ChatChannel.FFeud, message,
                delegate(bool success, Dictionary<string, object> dict)
                {
                    if (success)
                    {
                        OnPostChatCallback(message);
                    }
                });
            op.Execute();
        }
        else
        {
            base.Publish(message);
        }
    }}
