using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// Marks a scene object as a target of a tutorial state and registers it with the
/// TutorialController when it starts.
/// </summary>
public class TutorialObject : MonoBehaviour
{
	public string TutorialState;

	/// <summary>
	/// Puts a TutorialObject for the state on the object (once) and registers it.
	/// </summary>
	public static TutorialObject Attach(GameObject target, string stateId)
	{
		TutorialObject tutObject = target.GetComponent<TutorialObject>();
		if (tutObject == null || tutObject.TutorialState != stateId)
		{
			tutObject = target.AddComponent<TutorialObject>();
			tutObject.TutorialState = stateId;
		}
		Singleton<TutorialController>.Instance.AddStateObject(tutObject);
		return tutObject;
	}

	protected virtual void Start()
	{
		if (!string.IsNullOrEmpty(TutorialState))
			Singleton<TutorialController>.Instance.AddStateObject(this);
	}
}
