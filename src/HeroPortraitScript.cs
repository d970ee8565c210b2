/*
 * Declares an empty component with no fields or methods of its own.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class HeroPortraitScript : MonoBehaviour {
}
