//This determines where to put the item number for a tile.
public enum ItemNumberOrientation
{
    /// <summary>
    /// None is 0 and is the default orientation of an unset tile.
    /// </summary>
    None,
    Below,
    Above,
    OnRight,
    OnLeft,
    InStack,
    Overlapping,
    XP
}
