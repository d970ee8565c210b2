//Describes how a poster tile should be displayed
public enum PosterTileMode {
	/// <summary>
	/// Recruit is 0 and is the default of an unset poster tile mode.
	/// </summary>
	Recruit,
	DisplayOnly,
	Swap,
	PostMatch,
	MoveUpgrade,
	RecruitFromGachaList,
    PosterReveal,
    CompleteTierInfo
}
