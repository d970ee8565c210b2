namespace MisaFen
{
	/// <summary>
	/// Message ids of the rules based events.
	/// </summary>
	public enum EMessageCode
	{
		RULES_BASED_EVENT_PROGRESS = 3401,
		RULES_BASED_EVENT_SINGLE_PROGRESS = 3402,
		RULES_BASED_EVENT_CLAIM_MILESTONE_REWARD = 3403
	}
}
