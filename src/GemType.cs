/// <summary>
/// Gem colors as bit flags; Rainbow combines all seven, value 127.
/// </summary>
public enum GemType {
    None = 0,
    Black = 1,
    Red = 1 << 1,
    Blue = 1 << 2,
    Green = 1 << 3,
    Yellow = 1 << 4,
    Purple = 1 << 5,
    Loot = 1 << 6,
    Rainbow = Black | Red | Blue | Green | Yellow | Purple | Loot
}
