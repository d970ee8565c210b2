// Stand-in for the engine UI's ScrollRect, the Outline effect, CanvasScaler and GraphicRaycaster.
// A scroll position moves the content within the viewport (1 = top) and reports the change.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		public RectTransform content;
		public RectTransform viewport;
		public bool inertia = true;
		public Vector2 velocity;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();

		// How far the content can move up and down: its height beyond the view's.
		float Range()
		{
			RectTransform view = viewport != null ? viewport : transform as RectTransform;
			return content.rect.height - view.rect.height;
		}

		public float verticalNormalizedPosition
		{
			get { return content == null || Range() <= 0f ? 0f : Mathf.Clamp01(1f - content.anchoredPosition.y / Range()); }
			set
			{
				if (content == null)
				{
					return;
				}
				Vector2 p = new Vector2(content.anchoredPosition.x, (1f - Mathf.Clamp01(value)) * Mathf.Max(0f, Range()));
				if (p != content.anchoredPosition)
				{
					content.anchoredPosition = p;
					onValueChanged.Invoke(normalizedPosition);
				}
			}
		}

		// Only up-and-down scrolling is kept, so x stays 0.
		public Vector2 normalizedPosition
		{
			get { return new Vector2(0f, verticalNormalizedPosition); }
		}
	}

	public class Outline : UIBehaviour
	{
	}

	public class CanvasScaler : UIBehaviour
	{
	}

	// While it is switched off, the controls on its canvas take no taps (see Selectable).
	public class GraphicRaycaster : UIBehaviour
	{
	}
}
