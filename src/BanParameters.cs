/*
 * Groups a player's ban enums, ban end time and ban reason.
 */
using System;

public struct BanParameters
{
    public WPPlayerData.BanStatus UserBanType;
    public WPPlayerData.BanType UserBanStatus;
    public DateTime UserBannedUntil;
    public string UserBanReason;
}
