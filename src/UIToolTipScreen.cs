/*
 * Contract for a tooltip screen filled from a screen info value.
 */
using UnityEngine;

public interface UIToolTipScreen {

    void Populate(UIScreen.ScreenInfo info);
}
