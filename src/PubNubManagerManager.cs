using System;

/// <summary>
/// Which chat relay the game uses: version 2 (PubNubManager_v2), whose faction channel takes the
/// alliance help updates.
/// </summary>
public static class PubNubManagerManager
{
	public const int PUBNUBMANAGER_VERSION = 2;
}
