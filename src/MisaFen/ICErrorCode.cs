namespace MisaFen
{
	/// <summary>
	/// Error codes of a server answer. Anything below OK is a failure.
	/// </summary>
	public static class ICErrorCode
	{
		public const int OK = 0;
		public const int UNKNOWN_MESSAGE = -1;
		public const int NOT_LOGGED_IN = -2;
		public const int BAD_REQUEST = -3;
		public const int NAME_TAKEN = -4;
	}
}
