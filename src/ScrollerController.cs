/// <summary>
/// Scroller of data rows as the screens use it: SetData, Reset, GetActiveCells, each row shown in
/// the tile prefab it names.
/// </summary>
public class ScrollerController : MultiViewScrollerController
{
}
