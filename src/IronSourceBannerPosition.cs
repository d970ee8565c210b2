/// <summary>
/// Represents the ad banner position enumeration.
/// </summary>
public enum IronSourceBannerPosition
{
    /// <summary>
    /// Starts at 1; default(IronSourceBannerPosition) is 0, which names no member.
    /// </summary>
    TOP = 1,
    BOTTOM = 2
}
