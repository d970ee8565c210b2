/*
 * Contract for a chat channel that pages messages in either direction from a time token, with set
 * batch sizes, reporting completion through a callback.
 */
using JsonFx.Json;
using System;
using WhiteLabel.Messages;
using MessageFactory;
using UnityEngine;

public interface ChatChannelLoadMoreMessages
{
    int initialMessageCount { get; }
    int loadMoreMessageCount { get; }
    bool ShouldLoadMoreChatMessages(int direction);
    bool LoadMoreChatMessages(int direction, long timeToken, int count, System.Action<bool, int, int> callback);
    /// <summary>
    /// Gives the channel's time bounds as nullable out values, either possibly unset.
    /// </summary>
    void GetStartEndTimes(out long? startTimeToken, out long? endTimeToken);
}
