using UnityEngine;

/// <summary>
/// Effect object that stands for a particle burst; it plays while its object is active.
/// </summary>
public class FauxParticleSystem : MonoBehaviour
{
}
