// Stand-in for the engine's Input: the mouse, touches and keys as the host sets them for a frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Escape = 27, Space = 32, Return = 13, T = 116 }

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
		public int tapCount;
	}

	public static class Input
	{
		static readonly bool[] buttons = new bool[3];
		static readonly bool[] buttonsBefore = new bool[3];
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysBefore = new HashSet<KeyCode>();

		public static Vector3 mousePosition;
		public static bool multiTouchEnabled = true;

		/// <summary>The touches of this frame; the host sets them.</summary>
		public static readonly List<Touch> currentTouches = new List<Touch>();


		/// <summary>The host presses or lets go of a mouse button.</summary>
		public static void SetMouseButton(int button, bool down)
		{
			buttonsBefore[button] = buttons[button];
			buttons[button] = down;
		}

		/// <summary>The host presses or lets go of a key.</summary>
		public static void SetKey(KeyCode key, bool down)
		{
			keysBefore.Clear();
			keysBefore.UnionWith(keys);
			if (down)
			{
				keys.Add(key);
			}
			else
			{
				keys.Remove(key);
			}
		}

		/// <summary>Called by the host after a frame, so that a press counts as "down" only once.</summary>
		public static void EndFrame()
		{
			System.Array.Copy(buttons, buttonsBefore, buttons.Length);
			keysBefore.Clear();
			keysBefore.UnionWith(keys);
		}

		public static bool GetMouseButton(int button)
		{
			return button >= 0 && button < buttons.Length && buttons[button];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return GetMouseButton(button) && !buttonsBefore[button];
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button >= 0 && button < buttons.Length && !buttons[button] && buttonsBefore[button];
		}

		public static bool GetKey(KeyCode key)
		{
			return keys.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return keys.Contains(key) && !keysBefore.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return !keys.Contains(key) && keysBefore.Contains(key);
		}

		public static int touchCount
		{
			get { return currentTouches.Count; }
		}

		public static Touch GetTouch(int index)
		{
			return currentTouches[index];
		}

		public static Touch[] touches
		{
			get { return currentTouches.ToArray(); }
		}
	}
}
