using System;
using MisaFen;
using TMPro;
using UnityEngine;

/// <summary>
/// A short message shown over the screens for a few seconds; tapping it follows its link. A new
/// message takes the place of the one on show.
/// </summary>
public class ToastController : Singleton<ToastController>
{
	public const float SHOW_SECONDS = 3f;

	public LORNETIATextMeshProUGUI MessageText;

	string mLink;
	float mHideTime;

	public string CurrentText { get; private set; }

	public static void ShowSimpleText(string text, string link)
	{
		ToastController toast = Instance;
		toast.CurrentText = text;
		toast.mLink = link;
		toast.mHideTime = Time.realtimeSinceStartup + SHOW_SECONDS;
		if (toast.MessageText != null)
		{
			toast.MessageText.text = text;
			toast.MessageText.gameObject.SetActive(true);
		}
		Debug.Log("Toast: " + text);
	}

	void Update()
	{
		if (CurrentText != null && Time.realtimeSinceStartup >= mHideTime)
		{
			Hide();
		}
	}

	void Hide()
	{
		CurrentText = null;
		mLink = null;
		if (MessageText != null)
		{
			MessageText.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Goes where the toast's link leads, e.g. "whiplash://dat.action.rbe/event", and hides it.
	/// </summary>
	public void OnClickToast()
	{
		Redirect redirect = string.IsNullOrEmpty(mLink) ? null : Redirect.CreateFromUri(new Uri(mLink));
		Hide();
		if (redirect != null)
		{
			redirect.Go();
		}
	}
}
