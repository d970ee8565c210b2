/// <summary>
/// When in the battle a passive ability fires: at the start of the battle (or of a wave), at the
/// start of its side's turn or at its end. None means no passive phase is running.
/// </summary>
public enum AbilityBattlePhase
{
	None,
	BattleStart,
	TurnStart,
	TurnEnd,
}
