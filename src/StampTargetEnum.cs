/// <summary>
/// Targets a stamp can apply to; Ability is the default.
/// </summary>
public enum StampTargetEnum
{
    Ability, PinMeter, PinCount
}
