/// <summary>
/// The team sizes of a match: SINGLE for one against one, otherwise _XvY for X of the player's
/// superstars against Y opponents (QuestData.GetXvYMatchType builds the name).
/// </summary>
public enum XvYMatchType {
    None,
    SINGLE,
    _1v2,
    _1v3,
    _2v1,
    _2v2,
    _2v3,
    _3v1,
    _3v2,
    _3v3
}

/// <summary>
/// The team sizes that a match type names: _2v3 has a player team of 2 and 3 opponents; SINGLE
/// (and None) is one against one.
/// </summary>
public static class XvYMatchTypeExtensions
{
	extension(XvYMatchType matchType)
	{
		public int playerTeamSize
		{
			get { return TeamSize(matchType, 0); }
		}

		public int opponentTeamSize
		{
			get { return TeamSize(matchType, 1); }
		}
	}

	static int TeamSize(XvYMatchType matchType, int side)
	{
		string[] sizes = matchType.ToString().TrimStart('_').Split('v');
		int size;
		return sizes.Length == 2 && int.TryParse(sizes[side], out size) ? size : 1;
	}
}
