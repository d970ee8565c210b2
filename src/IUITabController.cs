using UnityEngine;

public interface IUITabController
{

    /// <summary>
    /// Looks up screen info by tab prefab name.
    /// </summary>
    UIScreen.ScreenInfo GetScreenInfo(string tabScreenPrefabName);

    /// <summary>
    /// Determie if the currently displayed tab can be switched to that of the passed in tab index.
    /// </summary>
    /// <param name="tabIndex"></param>
    /// <param name="tabScreenPrefabName"></param>
    /// <returns></returns>
    bool CanTabBeOpened(int tabIndex, string tabScreenPrefabName);

    /// <summary>
    /// Counterpart of CanTabBeOpened for leaving a tab; takes the same index and prefab name.
    /// </summary>
    bool CanTabBeClosed(int tabIndex, string tabScreenPrefabName);

    /// <summary>
    /// Call this before the tab change happens. Either after user input is selected, or when
    /// the tab opens automatically from natural workflow. Use to set up any variables that are needed for the tab screen.
    /// Called before the screens are swapped.
    /// </summary>
    void OnTabChangeStart();

    /// <summary>
    /// Paired with OnTabChangeStart, which the note above says runs before the screens swap.
    /// </summary>
    void OnTabChanged();
}
