using System;
using TMPro;
using UnityEngine;
using MisaFen;

/// <summary>
/// The title bar over the front end's screens: it shows the title that UIPrefabs gives the top
/// screen, with a home button, and is hidden for a screen without a title.
/// </summary>
public class TopMenuTitleBarController : Singleton<TopMenuTitleBarController>
{
	const string MAIN_MENU_ROOT = "frontEnd_main_menu_root";

	public GameObject TitleBarRoot;
	public LORNETIATextMeshProUGUI TitleText;
	public GameObject HomeButton;

	string mScreenName;

	/// <summary>
	/// Shows the bar with the screen's title; onShown runs when it shows. A screen without a title
	/// hides the bar.
	/// </summary>
	public void ShowTitleBar(string prefabShortName, Action onShown)
	{
		string title = UIPrefabs.GetTitle(prefabShortName ?? string.Empty);
		if (string.IsNullOrEmpty(title))
		{
			HideTitleBar();
			return;
		}
		mScreenName = prefabShortName;
		if (TitleText != null)
		{
			TitleText.text = title.StartsWith("!!") ? LORNETIALocalization.Get(title) : title;
		}
		SetShown(true);
		if (HomeButton != null)
		{
			HomeButton.SetActive(prefabShortName != MAIN_MENU_ROOT);
		}
		if (onShown != null)
		{
			onShown();
		}
	}

	/// <summary>
	/// Hides the bar; with nextScreen given, that screen's title shows instead when it has one.
	/// The bar has no hide animation, so it goes at once either way.
	/// </summary>
	public void HideTitleBar(bool immediate = false, string nextScreen = null)
	{
		mScreenName = null;
		SetShown(false);
		if (!string.IsNullOrEmpty(nextScreen))
		{
			ShowTitleBar(nextScreen, null);
		}
	}

	public bool IsTitlebarEnabled()
	{
		return mScreenName != null;
	}

	public bool IsHomeButtonActive()
	{
		return IsTitlebarEnabled() && mScreenName != MAIN_MENU_ROOT;
	}

	void SetShown(bool shown)
	{
		if (TitleBarRoot != null)
		{
			TitleBarRoot.SetActive(shown);
		}
		if (!shown && HomeButton != null)
		{
			HomeButton.SetActive(false);
		}
	}
}
