using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Locks the controls on its object: while Lock is set, its buttons and sliders take no input.
/// The tutorial uses it to let only the step's target be used.
/// </summary>
public class IgnoreButtonInput : MonoBehaviour
{
	private bool mLock;

	public bool Lock
	{
		get
		{
			return mLock;
		}
		set
		{
			mLock = value;
			foreach (Selectable selectable in GetComponents<Selectable>())
			{
				selectable.interactable = !value;
			}
		}
	}
}
