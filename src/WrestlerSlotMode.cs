/// <summary>
/// What a wrestler slot of the prep screens is for: a fighter of the user's team, or a superstar
/// set to defend in PVP (which cannot be healed there).
/// </summary>
public enum WrestlerSlotMode
{
	Offensive,
	DefensiveSS
}
