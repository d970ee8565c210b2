// Part of the engine stand-in's event system: the base of the UI components, and the input modules
// that sit beside the EventSystem (the host sends its taps straight through EventSystem.Tap).
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}
	}

	public abstract class BaseInputModule : UIBehaviour
	{
		protected EventSystem eventSystem
		{
			get { return GetComponent<EventSystem>() ?? EventSystem.current; }
		}

		// Handles the frame's input; the stand-in's taps come through EventSystem.Tap instead.
		public abstract void Process();
	}

	public class TouchInputModule : BaseInputModule
	{
		public bool forceModuleActive;

		// There are no touches to poll: the host's taps are sent by EventSystem.Tap.
		public override void Process()
		{
		}
	}
}
