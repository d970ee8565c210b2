using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The touch input module that also remembers the name of the object last pressed, which the
/// analytics report as where the player came from.
/// </summary>
public class LORNETIATouchInputModule : TouchInputModule
{
	readonly List<RaycastResult> mHits = new List<RaycastResult>();

	// Null until something is pressed.
	public string LastPressedName { get; private set; }

	void Update()
	{
		Process();
	}

	public override void Process()
	{
		base.Process();
		if (!Input.GetMouseButtonDown(0) || eventSystem == null)
		{
			return;
		}
		PointerEventData data = new PointerEventData(eventSystem);
		data.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		eventSystem.RaycastAll(data, mHits);
		if (mHits.Count > 0)
		{
			LastPressedName = mHits[0].gameObject.name;
		}
	}
}
