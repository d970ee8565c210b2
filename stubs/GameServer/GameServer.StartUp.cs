// Stand-in for the game server's moderation tool: marks a player banned in the record that the
// server sends at login (the client reads the fields in WPPlayerData.LoadFromDict_New).
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static partial class GameServer
	{
		/// <summary>
		/// Bans the player until the given time: banType is a WPPlayerData.BanType (what is blocked),
		/// banStatus a WPPlayerData.BanStatus (suspension or ban). False for an unknown player.
		/// </summary>
		public static bool Ban(string playerId, int banType, int banStatus, DateTime until, string reason)
		{
			object player;
			if (playerId == null || !Players.TryGetValue(playerId, out player))
			{
				return false;
			}
			Dictionary<string, object> data = PlayerData(player);
			data["UserBanned"] = 1;
			data["UserBanStatus"] = banType;
			data["UserBanType"] = banStatus;
			data["UserBannedUntil"] = new DateTimeOffset(until.ToUniversalTime()).ToUnixTimeSeconds();
			data["UserBanReason"] = reason;
			Save();
			return true;
		}
	}
}
