// Describes how a gacha container will be displayed.
public enum GachaContainerTileMode {
	/// <summary>
	/// Gacha is 0; PostMatch is 1, as in GachaModeEnum.
	/// </summary>
	Gacha,
	PostMatch,
	NewGachaTray
}
