/// <summary>
/// The rules by which the AI picks its target among the other team's superstars, in the order
/// that its AI level lists them.
/// </summary>
public enum AITargetingPriority
{
	LowestHP,
	HighestHP,
	HighestDamageDealt,
	Lead
}
