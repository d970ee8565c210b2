// Stand-in for the engine's Canvas, CanvasGroup and CanvasRenderer: the settings that the game
// sets and reads back; nothing is drawn.
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		public Camera worldCamera;

		// The canvas covers the whole screen.
		public Rect pixelRect
		{
			get { return new Rect(0f, 0f, Screen.width, Screen.height); }
		}

		// Layout is done when it is asked for (LayoutRebuilder), so there is nothing left to update.
		public static void ForceUpdateCanvases()
		{
		}
	}

	// Its interactable and blocksRaycasts switch off the controls under it (see Selectable).
	public sealed class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
	}

	public sealed class CanvasRenderer : Component
	{
		public bool cull;
	}
}
