/*
 * Declares an empty component class with no members or behaviour.
 */
using UnityEngine;

using TMPro;

public class HUDAbilityFlyoutScript : MonoBehaviour
{
}
