using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The chat relay the channels talk through: it keeps each channel's messages in order with a
/// time token, hands a published message to every subscribed channel, and answers history requests.
/// The messages are kept in the save folder (ChatRelay.json), so they are there after a relaunch.
/// </summary>
public class PubNubManager_v2
{
	private class Message
	{
		public long TimeToken;
		public string Text;
	}

	private static PubNubManager_v2 instance;

	private Dictionary<string, List<Message>> messages = new Dictionary<string, List<Message>>();
	private Dictionary<string, List<ChatChannel>> listeners = new Dictionary<string, List<ChatChannel>>();
	private long lastToken;

	public static PubNubManager_v2 Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new PubNubManager_v2();
				instance.Load();
			}
			return instance;
		}
	}

	private static string FilePath
	{
		get { return System.IO.Path.Combine(Application.persistentDataPath, "ChatRelay.json"); }
	}

	private void Load()
	{
		if (!System.IO.File.Exists(FilePath))
			return;
		Dictionary<string, object> channels = (Dictionary<string, object>)MiniJSON.Json.Deserialize(System.IO.File.ReadAllText(FilePath));
		foreach (KeyValuePair<string, object> channel in channels)
		{
			foreach (Dictionary<string, object> message in (List<object>)channel.Value)
			{
				GetMessages(channel.Key).Add(new Message { TimeToken = Convert.ToInt64(message["token"]), Text = (string)message["text"] });
				lastToken = Math.Max(lastToken, Convert.ToInt64(message["token"]));
			}
		}
	}

	private void Save()
	{
		Dictionary<string, object> channels = new Dictionary<string, object>();
		foreach (KeyValuePair<string, List<Message>> channel in messages)
		{
			channels[channel.Key] = channel.Value.ConvertAll(m => (object)new Dictionary<string, object> { { "token", m.TimeToken }, { "text", m.Text } });
		}
		System.IO.File.WriteAllText(FilePath, MiniJSON.Json.Serialize(channels));
	}

	private List<Message> GetMessages(string channelName)
	{
		if (!messages.ContainsKey(channelName))
			messages.Add(channelName, new List<Message>());
		return messages[channelName];
	}

	/// <summary>
	/// Registers the channel for its name's messages and tells it it is connected.
	/// </summary>
	public void Subscribe(string channelName, ChatChannel channel)
	{
		if (!listeners.ContainsKey(channelName))
			listeners.Add(channelName, new List<ChatChannel>());
		if (!listeners[channelName].Contains(channel))
			listeners[channelName].Add(channel);
		channel.OnConnected(channelName);
	}

	public void Unsubscribe(string channelName, ChatChannel channel)
	{
		if (listeners.ContainsKey(channelName))
			listeners[channelName].Remove(channel);
	}

	/// <summary>
	/// Stores the message with a new time token and hands it to the channel's subscribers.
	/// </summary>
	public void Publish(string channelName, string text)
	{
		lastToken = Math.Max(lastToken + 1, DateTime.UtcNow.Ticks);
		Message message = new Message { TimeToken = lastToken, Text = text };
		GetMessages(channelName).Add(message);
		Save();
		if (!listeners.ContainsKey(channelName))
			return;
		foreach (ChatChannel channel in listeners[channelName].ToArray())
			channel.OnMessage(message.TimeToken, message.Text);
	}

	/// <summary>
	/// Hands the last count messages to the channel's subscribers, oldest first.
	/// </summary>
	public void History(string channelName, int count)
	{
		History(channelName, count, long.MaxValue);
	}

	/// <summary>
	/// Hands up to count messages older than the token to the channel's subscribers, oldest first,
	/// and returns how many there were.
	/// </summary>
	public int History(string channelName, int count, long beforeToken)
	{
		List<Message> older = GetMessages(channelName).FindAll(m => m.TimeToken < beforeToken);
		older = older.GetRange(Math.Max(0, older.Count - count), Math.Min(count, older.Count));
		if (listeners.ContainsKey(channelName))
		{
			foreach (ChatChannel channel in listeners[channelName].ToArray())
				channel.OnHistory(older.ConvertAll(m => new KeyValuePair<long, string>(m.TimeToken, m.Text)));
		}
		return older.Count;
	}

	public bool HasOlder(string channelName, long token)
	{
		return GetMessages(channelName).Exists(m => m.TimeToken < token);
	}
}
