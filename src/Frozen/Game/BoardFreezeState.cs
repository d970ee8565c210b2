namespace Frozen.Game
{
	/// <summary>
	/// Whether the board takes the user's input: it is frozen while the opponent plays.
	/// </summary>
	public enum BoardFreezeState
	{
		Active,
		Frozen
	}
}
