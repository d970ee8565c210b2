namespace MisaFen.Audio
{
	/// <summary>
	/// The channels that the game's sounds are played on, each with its own volume.
	/// </summary>
	public enum SoundChannel
	{
		Music,
		Effects,
		Voice
	}
}
