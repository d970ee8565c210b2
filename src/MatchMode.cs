/// <summary>
/// Match modes; ALL is a separate member, not a flag union.
/// </summary>
public enum MatchMode {
    PVE,
	PVP,
    FC,
    FF,
    ALL

}
