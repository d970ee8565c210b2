using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// The game's button: a Button that also takes pointer down and up (the fighters on the stage
/// forward theirs to their portrait's button), and that can turn away the second tap of a double
/// tap so that one quick double tap clicks only once.
/// </summary>
public class LORNETIAButton : Button, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
	// Two taps closer together than this many seconds make a double tap.
	public float doubleTapTime = 0.3f;
	// When false, the second tap of a double tap does not click again.
	public bool allowDoubleTap = true;

	float mLastClickTime = float.MinValue;

	public bool isPressed { get; private set; }

	public void OnPointerDown(PointerEventData eventData)
	{
		isPressed = IsActive() && IsInteractable();
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		isPressed = false;
	}

	public new void OnPointerClick(PointerEventData eventData)
	{
		float now = Time.unscaledTime;
		bool secondTap = now - mLastClickTime < doubleTapTime;
		mLastClickTime = now;
		if (secondTap && !allowDoubleTap)
		{
			return;
		}
		base.OnPointerClick(eventData ?? new PointerEventData(EventSystem.current));
	}
}
