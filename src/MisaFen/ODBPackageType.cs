namespace MisaFen
{
	/// <summary>
	/// The kinds of on-demand asset bundle, which name the bundle.
	/// </summary>
	public enum ODBPackageType
	{
		ALLINONE,
		CHARACTER,
		SKIN_VARIANT,
		WEAPON,
		WEAPON_MODEL,
		FONT_ASSET
	}
}
