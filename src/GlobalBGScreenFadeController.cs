using UnityEngine;
using UnityEngine.UI;
using MisaFen;

/// <summary>
/// The front end's background: the picture of the open section (SetODLBackground) under a plane
/// that darkens it while a popup or the wrestler view is up.
/// </summary>
public class GlobalBGScreenFadeController : ScreenFadeBase<GlobalBGScreenFadeController>
{
	public Image Background;

	// Alpha of the plane over a darkened background.
	public float DarkAlpha = 0.6f;

	// The picture shown, empty for none.
	public string BackgroundPath { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		BackgroundPath = string.Empty;
		if (Background == null)
		{
			Background = new GameObject("Background").AddComponent<Image>();
			Background.transform.SetParent(transform, false);
			Background.gameObject.SetActive(false);
		}
	}

	// Loads the picture at _path into the background; an empty path hides it.
	public void SetODLBackground(string _path)
	{
		if (_path == BackgroundPath)
		{
			return;
		}
		BackgroundPath = _path ?? string.Empty;
		Background.gameObject.SetActive(!string.IsNullOrEmpty(BackgroundPath));
		if (!string.IsNullOrEmpty(BackgroundPath))
		{
			LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage(BackgroundPath, Background);
		}
	}

	public void DarkenPanel(EventDelegate.Callback _callback, float _duration)
	{
		FadeTo(DarkAlpha, _callback, _duration);
	}

	public void BrightenPanel(EventDelegate.Callback _callback, float delayToBright)
	{
		FadeTo(0f, _callback, delayToBright);
	}
}
