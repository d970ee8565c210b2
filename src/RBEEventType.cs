/// <summary>
/// Event kinds for individuals, factions, achievements and missions.
/// </summary>
public enum RBEEventType {
    Individual,
    Faction,
    FTUE_Achievement,
    Achievement,
   
    Mission,
}
