// Stand-in for the engine's event system: pointer events that the host sends to a named object,
// and a raycast that finds the active objects under a screen point (the screen is the world's x, y).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IDragHandler : IEventSystemHandler
	{
		void OnDrag(PointerEventData eventData);
	}

	public interface IEndDragHandler : IEventSystemHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public class BaseEventData
	{
		protected EventSystem eventSystem;

		public BaseEventData(EventSystem eventSystem)
		{
			this.eventSystem = eventSystem;
		}

		public GameObject selectedObject
		{
			get { return eventSystem != null ? eventSystem.currentSelectedGameObject : null; }
		}
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
		public float distance;
		public Vector3 worldPosition;
		public Vector2 screenPosition;

		public bool isValid
		{
			get { return gameObject != null; }
		}
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }

		public Vector2 position;
		public Vector2 delta;
		public Vector2 pressPosition;
		public int pointerId = -1;
		public int clickCount;
		public float clickTime;
		public InputButton button;
		public GameObject pointerPress;
		public GameObject pointerEnter;
		public GameObject pointerDrag;
		public RaycastResult pointerCurrentRaycast;
		public RaycastResult pointerPressRaycast;
		public bool dragging;

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}
	}

	public enum EventTriggerType { PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4 }

	/// <summary>
	/// Only down, up and click reach the trigger list here, so PointerEnter and PointerExit entries
	/// never run. Unity's EventTrigger also passes on enter, exit, drag and its other events.
	/// </summary>
	public class EventTrigger : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
	{
		[Serializable]
		public class TriggerEvent : Events.UnityEvent<BaseEventData>
		{
		}

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> triggers = new List<Entry>();

		void Run(EventTriggerType id, BaseEventData eventData)
		{
			foreach (Entry entry in triggers.ToList())
			{
				if (entry.eventID == id)
				{
					entry.callback.Invoke(eventData);
				}
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			Run(EventTriggerType.PointerClick, eventData);
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			Run(EventTriggerType.PointerDown, eventData);
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			Run(EventTriggerType.PointerUp, eventData);
		}
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T>(T handler, BaseEventData eventData);

		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			bool handled = false;
			foreach (Component c in target.GetComponents(typeof(T)))
			{
				Behaviour b = c as Behaviour;
				if (b == null || b.isActiveAndEnabled)
				{
					functor((T)(object)c, eventData);
					handled = true;
				}
			}
			return handled;
		}

		// The object itself or the nearest parent that handles T.
		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			for (Transform t = root.transform; t != null; t = t.parent)
			{
				if (Execute(t.gameObject, eventData, functor))
				{
					return t.gameObject;
				}
			}
			return null;
		}

		public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, e) => h.OnPointerDown((PointerEventData)e);
		public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, e) => h.OnPointerUp((PointerEventData)e);
		public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, e) => h.OnPointerClick((PointerEventData)e);
		public static readonly EventFunction<IDragHandler> dragHandler = (h, e) => h.OnDrag((PointerEventData)e);
		public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, e) => h.OnEndDrag((PointerEventData)e);
	}

	public class EventSystem : MonoBehaviour
	{
		static EventSystem currentSystem;
		GameObject selected;

		public static EventSystem current
		{
			get
			{
				// When none is set, this stub makes a new event system object and keeps it across
				// scene loads. In Unity, current is null until an EventSystem is enabled.
				if (currentSystem == null)
				{
					currentSystem = new GameObject("EventSystem").AddComponent<EventSystem>();
					DontDestroyOnLoad(currentSystem.gameObject);
				}
				return currentSystem;
			}
			set { currentSystem = value; }
		}

		public GameObject currentSelectedGameObject
		{
			get { return selected; }
		}

		// The enabled input module on the event system's object.
		public BaseInputModule currentInputModule
		{
			get
			{
				foreach (BaseInputModule module in GetComponents<BaseInputModule>())
				{
					if (module.isActiveAndEnabled)
					{
						return module;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Only stores the object here. Unity also sends deselect to the old selection and select
		/// to the new one.
		/// </summary>
		public void SetSelectedGameObject(GameObject selected)
		{
			this.selected = selected;
		}

		public bool IsPointerOverGameObject()
		{
			// Always false in this stub. In Unity it is true when the pointer is over an object
			// that its raycasters hit.
			return false;
		}

		// The active objects whose rectangle holds the point, the nearest to the front (deepest) first.
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			Vector3[] corners = new Vector3[4];
			foreach (GameObject go in EngineLoop.AllGameObjects().Reverse())
			{
				RectTransform rect = go.transform as RectTransform;
				if (rect == null || !go.activeInHierarchy)
				{
					continue;
				}
				rect.GetWorldCorners(corners);
				Vector2 p = eventData.position;
				if (p.x >= Mathf.Min(corners[0].x, corners[2].x) && p.x <= Mathf.Max(corners[0].x, corners[2].x)
					&& p.y >= Mathf.Min(corners[0].y, corners[2].y) && p.y <= Mathf.Max(corners[0].y, corners[2].y))
				{
					raycastResults.Add(new RaycastResult { gameObject = go, screenPosition = p, worldPosition = go.transform.position });
				}
			}
		}

		// The mouse (the host's drag): a press goes to the front object under it that takes presses,
		// each move while held is a drag of that object, and the release ends the drag there, lets
		// go and clicks when it is still over the same object.
		PointerEventData mouse;

		/// <summary>
		/// This stub handles the mouse itself, and any move while the button is held drags at once.
		/// There is no drag threshold and no initialize-drag or begin-drag event, unlike Unity's
		/// input module.
		/// </summary>
		void Update()
		{
			Vector2 position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			if (Input.GetMouseButtonDown(0))
			{
				mouse = new PointerEventData(this) { position = position, pressPosition = position };
				List<RaycastResult> hits = new List<RaycastResult>();
				RaycastAll(mouse, hits);
				foreach (RaycastResult hit in hits)
				{
					mouse.pointerCurrentRaycast = hit;
					mouse.pointerPress = ExecuteEvents.ExecuteHierarchy(hit.gameObject, mouse, ExecuteEvents.pointerDownHandler);
					if (mouse.pointerPress != null)
					{
						break;
					}
				}
				// The drag target is always the pressed object itself, whereas Unity looks
				// separately for the nearest drag handler under the press.
				mouse.pointerDrag = mouse.pointerPress;
			}
			else if (mouse != null && mouse.pointerPress != null && Input.GetMouseButton(0) && position != mouse.position)
			{
				mouse.delta = position - mouse.position;
				mouse.position = position;
				mouse.dragging = true;
				ExecuteEvents.ExecuteHierarchy(mouse.pointerDrag, mouse, ExecuteEvents.dragHandler);
			}
			else if (mouse != null && mouse.pointerPress != null && !Input.GetMouseButton(0))
			{
				mouse.position = position;
				if (mouse.dragging)
				{
					ExecuteEvents.ExecuteHierarchy(mouse.pointerDrag, mouse, ExecuteEvents.endDragHandler);
				}
				ExecuteEvents.ExecuteHierarchy(mouse.pointerPress, mouse, ExecuteEvents.pointerUpHandler);
				List<RaycastResult> hits = new List<RaycastResult>();
				RaycastAll(mouse, hits);
				if (hits.Exists(h => h.gameObject == mouse.pointerPress))
				{
					ExecuteEvents.ExecuteHierarchy(mouse.pointerPress, mouse, ExecuteEvents.pointerClickHandler);
				}
				mouse = null;
			}
		}

		/// <summary>The host's tap: pointer down, up and click on the object, or the nearest parent that takes each.</summary>
		public static void Tap(GameObject target)
		{
			PointerEventData data = new PointerEventData(current);
			Vector3 p = target.transform.position;
			data.position = data.pressPosition = new Vector2(p.x, p.y);
			data.pointerPress = target;
			data.pointerCurrentRaycast = new RaycastResult { gameObject = target, screenPosition = data.position };
			data.clickCount = 1;
			ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
			ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerUpHandler);
			ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerClickHandler);
		}
	}
}
