// Stand-in for the standard assets' image effects on a camera: Grayscale and ScreenOverlay, switched
// on and off through enabled, the overlay keeping its intensity; there is no rendering.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class Grayscale : MonoBehaviour
	{
	}

	public class ScreenOverlay : MonoBehaviour
	{
		public float intensity = 1f;
	}
}
