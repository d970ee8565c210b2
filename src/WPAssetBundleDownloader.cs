using System;
using UnityEngine;
using UnityEngine.Audio;
using MisaFen;

/// <summary>
/// The start-up's asset bundle downloader and its message box. This build ships every asset
/// loose, so there is never a bundle to fetch; the message box shows data errors with one button.
/// </summary>
public class WPAssetBundleDownloader : LORNETIASingleton<WPAssetBundleDownloader>
{
	public AudioMixer masterMixer;
	public bool ShouldTriggerSlideShow;
	public bool ShouldTriggerAfterFTUEDownload;

	// The message on show, read back by the screen and the tests; null when none.
	public string MessageTitle;
	public string MessageBody;
	public string MessageButton;
	Action mMessageCallback;

	public void ShowMessage(string title, string body, Action callback, string buttonText)
	{
		MessageTitle = title;
		MessageBody = body;
		MessageButton = buttonText;
		mMessageCallback = callback;
		Debug.LogError(title + ": " + body);
		// The player sees it in the popup, whose button runs OnClickMessageButton.
		Singleton<SimplePopupController>.Instance.ShowMessage(title, body, OnClickMessageButton, buttonText, SimplePopupController.PopupPriority.ServerError, false);
	}

	/// <summary>
	/// The player pressed the message's button: it closes and its callback runs.
	/// </summary>
	public void OnClickMessageButton()
	{
		Action callback = mMessageCallback;
		MessageTitle = MessageBody = MessageButton = null;
		mMessageCallback = null;
		if (callback != null)
		{
			callback();
		}
	}

	public void LoadCharacterAssetBundles()
	{
		// Nothing is downloaded: every character asset ships with the build.
	}

	public bool IsDone()
	{
		return true;
	}

	public bool IsBusyDownloadingCharacterAssetBundles()
	{
		return false;
	}

	public static string GetOnDemandLooseAssetBundleName(string assetPath, bool lowerCase, bool withExtension)
	{
		string name = System.IO.Path.GetFileNameWithoutExtension(assetPath);
		return lowerCase ? name.ToLowerInvariant() : name;
	}

	public static string GetBundleNameByPackageType(ODBPackageType type, string name, bool lowerCase)
	{
		string bundle = type + "_" + name;
		return lowerCase ? bundle.ToLowerInvariant() : bundle;
	}
}
