using System;
using UnityEngine;
using MisaFen;

/// <summary>
/// The spinning icon shown while a scene loads.
/// </summary>
public class BusyIcon3DController : Singleton<BusyIcon3DController>
{
	public GameObject busyIcon;

	public void EnableBusyIcon(bool enable)
	{
		if (busyIcon != null)
		{
			busyIcon.SetActive(enable);
		}
	}
}
