namespace MisaFen
{
	/// <summary>
	/// Ids of the server messages that are named in code.
	/// </summary>
	public static class ICMessageType
	{
		public const int Login = 1;
		public const int CheckAndSetUniquePlayerName = 17;
		public const int SavePlayerData = 20;
		public const int ResurrectForBattle = 8002;
	}
}
