using System;
using UnityEngine;
using MisaFen;

/// <summary>
/// The front end's cameras; the screens' canvases are drawn by its UI camera.
/// </summary>
public class FrontEndCameraController : Singleton<FrontEndCameraController>
{
	public Camera FrontEndUICam;

	protected override void Awake()
	{
		base.Awake();
		if (FrontEndUICam == null)
		{
			GameObject cam = new GameObject("FrontEndUICam");
			cam.transform.SetParent(transform, false);
			FrontEndUICam = cam.AddComponent<Camera>();
		}
	}
}
