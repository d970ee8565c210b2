using System;
using System.Collections.Generic;
using MisaFen;

/// <summary>
/// Worldwide chat channel. Its name is made from the current language's data ID and a sub-channel
/// number.
/// </summary>
public class GlobalChatChannel : ChatChannel
{
    public const string CHANNEL_PREFIX = Common.CHAT_PREFIX + "Global";

    public override int initialMessageCount { get { return MiscParams.PubnubGlobalChannelInitialPull; } }
    public override int loadMoreMessageCount { get { return MiscParams.PubnubGlobalChannelSubsequentPull; } }
    public static string PickChannelName( int channelIndex = -1 )
    {
        string new_channelName = CHANNEL_PREFIX;

        LanguageCode code = Language.CurrentLanguage();
        string language = code.ToString();

        ChatChannelData data = DataManagerCore<ChatChannelDataManager, ChatChannelData>.Instance.GetDataByLanguageCode( language );

        if ( data != null )
        {
            // set language part
            new_channelName += ( "_" + data.ID );

            // set sub-channel part
            new_channelName += (( 1 > channelIndex || channelIndex > data.SubChannelCount ) ? LORNETIARandom.GetRandomIndex( data.SubChannelCount ) + 1 : channelIndex ).ToString();
        }
        return new_channelName;
    }
    public void Subscribe(int channelIndex = -1)
    {
        Subscribe(PickChannelName(channelIndex));
    }
    protected override void UpdateStackCount( UInt32 _time , bool isUser , ChatEntryInfo.EType etype , bool isBlocked )
    {
        // While chat is locked, neither the counter nor the last-received time changes, so earlier
        // messages can be counted after unlock.
        if ( !PlayerInfoScript.Instance.SaveData.PlayerData.IsFeatureUnlocked( MenuType.Chat ) )
        {
            return;
        }

        if( PlayerInfoScript.Instance.SaveData.PlayerData.ChatLastReceivedAt < _time )
        {
            if( !isUser && !isBlocked )
            {
                StackCountManager.Instance.Increment( StackCountType.stack_GlobalChat , 1 );
            }
            PlayerInfoScript.Instance.SaveData.PlayerData.ChatLastReceivedAt = _time;
        }
    }

    protected override void ConnectHandler(string message)
    {
        base.ConnectHandler(message);
        // Set after the base handler so the value applies to later history loads.
        loadMoreDirection = 1;
        PubNubManager_v2.Instance.History(channelName, 1);  // retrieve 1 msg from the history, just to get the last timetoken value
    }


    #region V2

    public override void Subscribe(string channelName)
    {
        // With Chat_V2 the picked name is ignored and the fixed Global channel is used.
        if (UIManager.Instance.Chat_V2)
        {
            base.Subscribe(Multiplayer.ChatChannel.Global);
        }
        else
        {
            base.Subscribe(channelName);
        }
    }

    public override void Publish(string message)
    {
        if (UIManager.Instance.Chat_V2)
        {
            var op = Multiplayer.Multiplayer.PostChat(SessionManager.Instance.theSession, Multiplayer.ChatChannel.Global, message,
                delegate(bool success, Dictionary<String,object> dict)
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
    }
    #endregion
}
