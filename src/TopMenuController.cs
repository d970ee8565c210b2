using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using MisaFen;

/// <summary>
/// The front end's top bar: the icon of the menu now open, the home button, and the targets that
/// reward animations fly to.
/// </summary>
public class TopMenuController : Singleton<TopMenuController>
{
	public Image TopIcon;
	// One icon per MenuType, by its number; a menu without one keeps the icon shown.
	public Sprite[] MenuIcons;
	public GameObject missionRoot;
	public GameObject HardCurrencyTarget;
	public GameObject MapExperience_RootNode;

	// Set while the screens above the main menu are popped after a tap on home.
	public bool isHeadingHome { get; private set; }

	public MenuType CurrentMenu { get; private set; }

	/// <summary>
	/// The bottom menu's OnEnable asks for the top menu before the scene has made it, which makes
	/// an empty one; the scene's top menu takes its place.
	/// </summary>
	protected override void Awake()
	{
		if (HasInstance && the_instance != this)
		{
			UnityEngine.Object.Destroy(the_instance.gameObject);
			the_instance = null;
		}
		base.Awake();
	}

	public void UpdateTopIconSprite(MenuType menu)
	{
		CurrentMenu = menu;
		int index = (int)menu;
		if (TopIcon != null && MenuIcons != null && index < MenuIcons.Length && MenuIcons[index] != null)
		{
			TopIcon.sprite = MenuIcons[index];
		}
	}

	/// <summary>
	/// The mission root's button: the missions screen, on the first tab with something to claim.
	/// </summary>
	public void OnClickMissions()
	{
		new RedirectToMissions().Go();
	}

	/// <summary>
	/// Back to the main menu: every screen above it is popped.
	/// </summary>
	public void OnClickHome()
	{
		if (isHeadingHome)
		{
			return;
		}
		StartCoroutine(HeadHome());
	}

	IEnumerator HeadHome()
	{
		isHeadingHome = true;
		Singleton<UIManager>.Instance.QueuePopToScreen<MainMenuStackRoot>();
		while (Singleton<UIManager>.Instance.QueueCount > 0 || Singleton<UIManager>.Instance.isScreenBusy)
		{
			yield return null;
		}
		UpdateTopIconSprite(MenuType.Main);
		isHeadingHome = false;
	}
}
