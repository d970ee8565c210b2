using System;
using System.Collections;
using TMPro;
using UnityEngine;
using MisaFen;

/// <summary>
/// A screen shown as a popup over the screen under it, which stays in view. It has a title and a
/// close button; the close button and the back key close it.
/// </summary>
public class PopupContentScreen : UIScreen
{
	public LORNETIATextMeshProUGUI TitleText;
	public GameObject CloseButtonRoot;
	// The frame around the content (title and close button), made from frameRoot when the popup
	// is pushed; its close button closes the popup unless the screen sets its own handler.
	public PopupFrameController popupFrame;
	public GameObject frameRoot;
	public GameObject contentRoot;

	public override void Setup()
	{
	}

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		if (popupFrame == null && frameRoot != null)
		{
			popupFrame = PopupFrameController.CreatePopupFrame(frameRoot, contentRoot, TitleText != null ? TitleText.text : string.Empty);
			popupFrame.onClickClose = CloseScreen;
		}
		return base.PushRoutine(info);
	}

	/// <summary>
	/// Shows the title: a text key ("!!...") in the current language, any other text as it is.
	/// A fontSize below zero keeps the size that the title has.
	/// </summary>
	public void SetTitle(string title, bool showCloseButton = true, float fontSize = -1f, bool upperCase = false)
	{
		string text = title ?? string.Empty;
		if (text.StartsWith("!!"))
		{
			text = LORNETIALocalization.Get(text);
		}
		if (upperCase)
		{
			text = text.ToUpperInvariant();
		}
		if (TitleText != null)
		{
			TitleText.text = text;
			if (fontSize >= 0f)
			{
				TitleText.fontSize = fontSize;
			}
		}
		if (CloseButtonRoot != null)
		{
			CloseButtonRoot.SetActive(showCloseButton);
		}
		if (popupFrame != null)
		{
			popupFrame.ChangeTitleText(text);
		}
	}

	/// <summary>
	/// The popup comes back in focus when the screen over it closes.
	/// </summary>
	public void PlayOnFocusTween()
	{
		if (FocusTween != null)
		{
			FocusTween.Play();
		}
		else
		{
			SetFocusRootState(true);
		}
	}
}
