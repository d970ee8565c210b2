/*
 * Shows or hides a health-bar notch by setting its image alpha to 1 or 0, keeping its colour.
 */
using UnityEngine;

public class HealthBarNotch : MonoBehaviour
{
	public UnityEngine.UI.Image notchImage;

	public void Init(bool notchInvisible, float fillAmount = 0f)
	{
		if (notchImage != null)
			notchImage.color = (notchInvisible == false) ? HSVColorUtility.adjustAlpha(notchImage.color, 1f) : HSVColorUtility.adjustAlpha(notchImage.color, 0f);
	}
}
