using UnityEngine;

// Describes what the respective blit target value means.
public enum CameraBlitMode 
{ 

	/// <summary>
	/// Blit is 0, so a default-initialised mode performs the blit.
	/// </summary>
	Blit, // Do blit.
	Skip // Skip blit.
}
