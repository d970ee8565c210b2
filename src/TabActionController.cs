using UnityEngine;

/// <summary>
/// A tab screen that lists items to act on; the bottom menu keeps the roster tab as one.
/// Populate and OnFocus stay open for each list to fill and refresh itself.
/// </summary>
public abstract class TabActionController : UITabScreen
{
}
