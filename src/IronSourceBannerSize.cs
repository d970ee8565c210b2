using System;

/// <summary>
/// Represents the ad banner size enumeration.
/// </summary>
public enum IronSourceBannerSize
{
	/// <summary>
	/// Starts at 1 and the obsolete member still takes 4, so SMART_BANNER is 5.
	/// </summary>
	BANNER = 1,
	LARGE_BANNER,
	RECTANGLE_BANNER,
	[Obsolete]
	TABLET_BANNER,
	SMART_BANNER,
}
