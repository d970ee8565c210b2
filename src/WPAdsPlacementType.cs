/// <summary>
/// Ad placement locations; Invalid is the zero default value.
/// </summary>
public enum WPAdsPlacementType
{
    Invalid,
    Home,
    Map,
    Carousel,
    Store,
    Bulletin,
    Interstitial
}
