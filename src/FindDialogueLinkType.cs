    /// <summary>
    /// Destinations a find dialogue link can point to, Loot first.
    /// </summary>
    public enum FindDialogueLinkType {
    Loot,
    DailyReward,
    PVE,
    FightCard,
    PVP,
    RBE,
    Mission,
    Store,
    GrabBag
}
