/// <summary>
/// Holds the eum for the gacha mode. More gacha modes can be added to this later.
/// </summary>
public enum GachaModeEnum
{

    Gacha,
    PostMatch,
    /// <summary>
    /// None is 2, not 0; a default-initialised mode is Gacha.
    /// </summary>
    None
}
