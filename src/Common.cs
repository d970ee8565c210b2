using System;

/// <summary>
/// Constants shared by the chat channels and their lists.
/// </summary>
public static class Common
{
	/// <summary>
	/// Starts every chat channel name; four characters long.
	/// </summary>
	public const string CHAT_PREFIX = "Chat";

	/// <summary>
	/// Where a message goes in a list: at the tail (newest) or the head (older, loaded later).
	/// </summary>
	public const int APPEND_ON_TAIL = 1;
	public const int APPEND_ON_HEAD = -1;
}
