namespace LORNETIA.CooldownRateManagement
{
	/// <summary>
	/// How fast an ability's meter fills from matched gems: normally, or doubled (as in the
	/// first-time tutorial, which scales the fill amount by 2).
	/// </summary>
	public enum CooldownRate
	{
		Normal,
		Double
	}
}
