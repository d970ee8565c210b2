// Stand-in for the engine UI's controls: Selectable, Button, Toggle with ToggleGroup, Slider,
// Scrollbar and InputField. A tap (the host's EventSystem.Tap) clicks a button or flips a toggle
// when it is active, interactable and under no canvas group or raycaster that blocks it; values
// are clamped and report their changes as the engine's do.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public Graphic targetGraphic;

		// Interactable, and not under a canvas group that turns interaction off.
		public bool IsInteractable()
		{
			return interactable && !Above<CanvasGroup>().Any(g => g.enabled && !g.interactable);
		}

		IEnumerable<T> Above<T>() where T : Component
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				foreach (T c in t.GetComponents<T>())
				{
					yield return c;
				}
			}
		}

		// Whether a tap reaches it: active and interactable, no canvas group above that blocks
		// raycasts, and its canvas's raycaster (if any) switched on.
		protected bool Clickable(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable())
			{
				return false;
			}
			if (Above<CanvasGroup>().Any(g => g.enabled && !g.blocksRaycasts))
			{
				return false;
			}
			GraphicRaycaster raycaster = Above<GraphicRaycaster>().FirstOrDefault();
			return raycaster == null || raycaster.enabled;
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public void OnPointerClick(PointerEventData eventData)
		{
			if (Clickable(eventData))
			{
				onClick.Invoke();
			}
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		[SerializeField] bool m_IsOn;
		[SerializeField] ToggleGroup m_Group;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				if (m_Group != null)
				{
					m_Group.toggles.Remove(this);
				}
				m_Group = value;
				if (m_Group != null)
				{
					Join();
				}
			}
		}

		// In a group that must keep one on, the one that is on can't be turned off; turning one on
		// turns the group's others off.
		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value || (!value && m_Group != null && !m_Group.allowSwitchOff && !m_Group.ActiveToggles().Any(t => t != this)))
				{
					return;
				}
				m_IsOn = value;
				if (value && m_Group != null)
				{
					m_Group.TurnOffAllBut(this);
				}
				onValueChanged.Invoke(value);
			}
		}

		void Awake()
		{
			if (m_Group != null)
			{
				Join();
			}
		}

		void Join()
		{
			if (!m_Group.toggles.Contains(this))
			{
				m_Group.toggles.Add(this);
			}
			if (m_IsOn)
			{
				m_Group.TurnOffAllBut(this);
			}
		}

		void OnDestroy()
		{
			if (m_Group != null)
			{
				m_Group.toggles.Remove(this);
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (Clickable(eventData))
			{
				isOn = !isOn;
			}
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff;
		internal readonly List<Toggle> toggles = new List<Toggle>();

		internal void TurnOffAllBut(Toggle on)
		{
			foreach (Toggle other in toggles.ToList())
			{
				if (other != on)
				{
					other.isOn = false;
				}
			}
		}

		public IEnumerable<Toggle> ActiveToggles()
		{
			return toggles.Where(t => t.isOn);
		}
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		float m_MinValue;
		float m_MaxValue = 1f;
		float m_Value;
		bool m_WholeNumbers;
		public SliderEvent onValueChanged = new SliderEvent();

		public float minValue
		{
			get { return m_MinValue; }
			set { m_MinValue = value; Set(m_Value); }
		}

		public float maxValue
		{
			get { return m_MaxValue; }
			set { m_MaxValue = value; Set(m_Value); }
		}

		public bool wholeNumbers
		{
			get { return m_WholeNumbers; }
			set { m_WholeNumbers = value; Set(m_Value); }
		}

		public float value
		{
			get { return m_Value; }
			set { Set(value); }
		}

		// Kept between min and max, rounded when whole numbers are asked for.
		void Set(float input)
		{
			float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
			if (m_WholeNumbers)
			{
				v = Mathf.Round(v);
			}
			if (v != m_Value)
			{
				m_Value = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class Scrollbar : Selectable
	{
		float m_Value;
		public RectTransform handleRect;

		public float value
		{
			get { return m_Value; }
			set { m_Value = Mathf.Clamp01(value); }
		}
	}

	public class InputField : Selectable
	{
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);

		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		[SerializeField] string m_Text = "";
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public OnValidateInput onValidateInput;
		bool canceled;

		public string text
		{
			get { return m_Text; }
			set
			{
				string v = value ?? "";
				if (v != m_Text)
				{
					m_Text = v;
					onValueChanged.Invoke(v);
				}
			}
		}

		// Whether the last edit was left with escape rather than ended.
		public bool wasCanceled
		{
			get { return canceled; }
		}

		// Typing: each character passes onValidateInput (a '\0' back drops it) and is added.
		public void Append(string input)
		{
			string t = m_Text;
			foreach (char c in input)
			{
				char added = onValidateInput != null ? onValidateInput(t, t.Length, c) : c;
				if (added != '\0')
				{
					t += added;
				}
			}
			text = t;
		}

		// Ends the edit: onEndEdit gets the text, and wasCanceled tells whether it was left with escape.
		public void DeactivateInputField(bool cancel = false)
		{
			canceled = cancel;
			onEndEdit.Invoke(m_Text);
		}
	}
}
