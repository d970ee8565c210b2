using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The chat window of a channel: its messages, each under its sender's name, with those of blocked
/// players replaced by a notice. Instance is the window open, null when none is.
/// </summary>
public class WLUIChatController : MonoBehaviour
{
	public static WLUIChatController Instance { get; private set; }

	public LORNETIATextMeshProUGUI MessagesText;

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
	}

	public void SetChannel(ChatChannel channel)
	{
		mChannel = channel;
		Refresh();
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
