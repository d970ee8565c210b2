using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The chat window of a channel: its messages, each under its sender's name, with those of blocked
/// players replaced by a notice, and the input to send one. Instance is the window open, null when
/// none is.
/// </summary>
public class WLUIChatController : MonoBehaviour
{
	public static WLUIChatController Instance { get; private set; }

	public LORNETIATextMeshProUGUI MessagesText;
	public UnityEngine.UI.InputField ChatInput;

	ChatChannel mChannel;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
		SetChannel(null);
	}

	/// <summary>
	/// Shows the channel and follows its messages as they come.
	/// </summary>
	public void SetChannel(ChatChannel channel)
	{
		if (mChannel != null)
		{
			mChannel.OnMessageAdd -= OnMessageAdd;
		}
		mChannel = channel;
		if (mChannel != null)
		{
			mChannel.OnMessageAdd += OnMessageAdd;
		}
		Refresh();
	}

	void OnMessageAdd(ChatEntryInfo entry, int where)
	{
		Refresh();
	}

	/// <summary>
	/// Sends the typed text, filtered for profanity and trimmed, to the channel under the player's
	/// name; an empty text sends nothing.
	/// </summary>
	public void OnClickSend()
	{
		if (UserSuspensionManager.Instance.BlockChatAccessIfRequested() || ChatInput == null || mChannel == null)
		{
			return;
		}
		string text = ChatInput.text;
		if (MisaFen.DataManagerCore<ProfanityFilterDataManager, ProfanityFilterData>.Instance != null)
		{
			text = MisaFen.DataManagerCore<ProfanityFilterDataManager, ProfanityFilterData>.Instance.ReplaceProfanity(text);
		}
		text = text.Trim();
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		ChatInput.text = string.Empty;
		ChatEntryInfo msg = new ChatEntryInfo();
		msg.UDID = MisaFen.Singleton<SessionManager>.Instance.theSession.ThePlayer.playerId;
		msg.UserName = PlayerInfoScript.Instance.SaveData.PlayerData.MultiplayerPlayerName;
		msg.Message = text;
		msg.TimeOfSubmission = MisaFen.TFUtils.ServerTimeUtc;
		WPAnalyticsManager.Instance.TrackChat(mChannel.channelName, text);
		mChannel.Publish(msg.Serialize());
	}

	public void Refresh()
	{
		if (MessagesText == null || mChannel == null)
		{
			return;
		}
		List<string> lines = new List<string>();
		foreach (ChatEntryInfo entry in mChannel.chatEntries)
		{
			lines.Add(entry.UserName + ": " + entry.GetMessageWithPlayerBlocking());
		}
		MessagesText.text = string.Join("\n", lines.ToArray());
	}

	/// <summary>
	/// The player's messages show again in place of the blocked notice.
	/// </summary>
	public void OnUnblockedPlayer(string userId)
	{
		Refresh();
	}
}
