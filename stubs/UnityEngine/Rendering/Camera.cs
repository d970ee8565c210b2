// Stand-in for the engine's Camera and Screen: the screen is the world's x, y (as the event system's
// raycast takes it), so the point mappings keep x and y and only move z; nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		static readonly List<Camera> cameras = new List<Camera>();

		public float nearClipPlane = 0.3f;
		public int cullingMask = -1;

		Camera()
		{
			cameras.Add(this);
		}

		void OnDestroy()
		{
			cameras.Remove(this);
		}

		// The enabled camera tagged MainCamera; with no scene file to hold one, a camera with that
		// tag is made the first time it is asked for and kept across scenes.
		public static Camera main
		{
			get
			{
				Camera found = cameras.Find(c => c != null && c.isActiveAndEnabled && c.gameObject.CompareTag("MainCamera"));
				if (found == null)
				{
					GameObject go = new GameObject("Main Camera");
					go.tag = "MainCamera";
					DontDestroyOnLoad(go);
					found = go.AddComponent<Camera>();
				}
				return found;
			}
		}

		// The camera that is drawing now; with no drawing, the first enabled one.
		public static Camera current
		{
			get { return cameras.Find(c => c != null && c.isActiveAndEnabled); }
		}

		public int pixelWidth
		{
			get { return Screen.width; }
		}

		public int pixelHeight
		{
			get { return Screen.height; }
		}

		// A world point's screen x, y are its own; z is its distance in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return new Vector3(position.x, position.y, position.z - transform.position.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return new Vector3(position.x, position.y, transform.position.z + position.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = WorldToScreenPoint(position);
			return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
		}

		// Drawing by hand; nothing is drawn.
		public void RenderDontRestore()
		{
		}
	}

	public static class Screen
	{
		public static int width = 1080;
		public static int height = 1920;
	}
}
