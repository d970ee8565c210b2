using UnityEngine;

/// <summary>
/// Picks the detail level of a superstar's model by its distance from a camera: the main camera,
/// or the one the fight sets (the fight camera) with SetCustomCamera.
/// </summary>
public class LODSwitcher : MonoBehaviour
{
	public Camera customCamera;

	public void SetCustomCamera(Camera camera)
	{
		customCamera = camera;
	}
}
