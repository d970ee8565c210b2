using UnityEngine;

/// <summary>
/// Marks a superstar model that the strike animations leave out; WrestlerModel looks for it on
/// its own object.
/// </summary>
public class StrikeExclusionScript : MonoBehaviour
{
}
