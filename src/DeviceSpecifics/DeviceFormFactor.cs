namespace DeviceSpecifics
{
	/// <summary>
	/// The kind of screen the game runs on, for layouts that differ between phones and tablets.
	/// </summary>
	public enum DeviceFormFactor
	{
		Phone,
		Tablet
	}
}
