using System;
using TMPro;
using UnityEngine;
using MisaFen;

/// <summary>
/// The start-up's download panel: a message, a progress bar and a busy icon. Nothing is
/// downloaded in this build, so the progress is full once the downloader is done.
/// </summary>
public class WPAssetBundleDownloaderUI : Singleton<WPAssetBundleDownloaderUI>
{
	public LORNETIATextMeshProUGUI messageLabel;
	public GameObject progressBar;
	public GameObject busyIcon;

	// Keeps the busy icon up while the connect screen waits.
	public bool forceBusy;
	public bool ForceHideProgressBar;

	public float currentProgress
	{
		get
		{
			return LORNETIASingleton<WPAssetBundleDownloader>.Instance.IsDone() ? 1f : 0f;
		}
	}

	void Update()
	{
		if (progressBar != null)
		{
			progressBar.SetActive(!ForceHideProgressBar && currentProgress < 1f);
		}
		if (forceBusy)
		{
			EnableBusyIcon(true);
		}
	}

	public void EnableBusyIcon(bool enable)
	{
		if (busyIcon != null)
		{
			busyIcon.SetActive(enable);
		}
	}

	/// <summary>
	/// The label shows how far the download is.
	/// </summary>
	public void UpdateMessage()
	{
		if (messageLabel != null)
		{
			messageLabel.text = LORNETIALocalization.Get("!!LOADING") + " " + Mathf.RoundToInt(currentProgress * 100f) + "%";
		}
	}

	public void HideMessageLabel(bool hide)
	{
		if (messageLabel != null)
		{
			messageLabel.gameObject.SetActive(!hide);
		}
	}
}
