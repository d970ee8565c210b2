using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A simple indicator: an arrow over a target of a tutorial module. Tapping the target tells the
/// TutorialModuleController, which removes the indicator.
/// </summary>
public class TutorialSimpleIndicatorObject : MonoBehaviour, IPointerClickHandler
{
	public GameObject arrow;
	private TutorialModuleData module;

	/// <summary>
	/// Puts an indicator with its arrow on the target.
	/// </summary>
	public static TutorialSimpleIndicatorObject Attach(GameObject target, TutorialModuleData mod)
	{
		if (target == null)
			return null;
		TutorialSimpleIndicatorObject indicator = target.AddComponent<TutorialSimpleIndicatorObject>();
		indicator.module = mod;
		indicator.arrow = new GameObject("SimpleIndicatorArrow");
		indicator.arrow.transform.SetParent(target.transform, false);
		return indicator;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (module != null)
			Singleton<TutorialModuleController>.Instance.TargetClicked(module);
	}
}
