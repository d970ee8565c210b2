/// <summary>
/// Where a resource's bundle comes from: None and Resources load from the built-in resources,
/// Local from the bundles shipped with the game, OD/ODB/OnDemandLoose from the bundles downloaded
/// on demand, WRESTLER and ALLINONE_EQUIPED from a superstar's own bundle (the latter with its
/// equipment in it).
/// </summary>
public enum AssetBundleType {
    None,
    Resources,
    Local,
    OD,
    ODB,
    OnDemandLoose,
    WRESTLER,
    ALLINONE_EQUIPED
}
