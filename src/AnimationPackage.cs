using UnityEngine;

/// <summary>
/// Base of the animation packages: a component that a superstar's (or weapon's) bundle carries,
/// holding the clips and effects that the fight maps onto the wrestler's animator.
/// </summary>
public class AnimationPackage : MonoBehaviour
{
}
