/// <summary>
/// A wrestler's stats, in the order of the seven stat slots (0 to 6) that the battle and the
/// roster fill by index; None is for a gem that raises no stat.
/// </summary>
public enum WrestlerStat
{
	HP,
	ATK,
	PWR,
	AGI,
	TEC,
	RES,
	CHT,
	None
}
