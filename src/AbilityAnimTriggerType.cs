/// <summary>
/// Which clips of an ability animation package play when the ability fires: the ability clips or
/// the submission sequence.
/// </summary>
public enum AbilityAnimTriggerType
{
	Ability,
	Submission
}
