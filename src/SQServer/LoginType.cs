namespace SQServer
{
	/// <summary>
	/// How a player signs in to the game server: with this device's id or with a Facebook login.
	/// </summary>
	public enum LoginType
	{
		DEVICE,
		FACEBOOK
	}
}
