/*
 * Subclass that uses the iOS store base unchanged.
 */
using UnityEngine;

public class WPIAPManagerIOS : KFFIAPManagerIOS {
}
