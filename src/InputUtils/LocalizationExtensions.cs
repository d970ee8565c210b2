namespace InputUtils
{
	/// <summary>
	/// Text helpers: a "!!KEY" string's Get() gives its text in the player's language.
	/// </summary>
	public static class LocalizationExtensions
	{
		public static string Get(this string key)
		{
			return LORNETIALocalization.Get(key);
		}
	}
}
