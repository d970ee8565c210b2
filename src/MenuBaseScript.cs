using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// One menu panel of the bottom menu. BottomMenuController finds every panel by its MenuType and
/// shows, hides and traces them through their parents.
/// </summary>
public class MenuBaseScript : MonoBehaviour
{
	public MenuType MenuType;

	// The menu one layer above; None for a root menu.
	public MenuType MenuParent;

	// How many parent layers are shown together with this menu when it opens as a top menu.
	public int InheritedCount;

	// A tab menu shows one of its sub menus (tabs) with it.
	public bool IsTabMenu;

	public List<UITweenController> ShowTweens = new List<UITweenController>();
	public List<UITweenController> HideTweens = new List<UITweenController>();

	List<MenuType> mSubMenus = new List<MenuType>();
	List<MenuType> mRenderDupes = new List<MenuType>();
	MenuType mCurrentTab = MenuType.Main;

	public bool IsActive
	{
		get { return gameObject.activeSelf; }
	}

	// The tab shown in this menu, Main when no tab is open.
	public MenuType GetCurrentTabMenu
	{
		get { return mCurrentTab; }
	}

	/// <summary>
	/// A sub menu gets this menu as its parent. With render_dupes it stays drawn while this menu
	/// shows one of its other sub menus.
	/// </summary>
	public void AddSubMenu(MenuType _type, bool render_dupes = false)
	{
		if (!mSubMenus.Contains(_type))
		{
			mSubMenus.Add(_type);
		}
		if (render_dupes && !mRenderDupes.Contains(_type))
		{
			mRenderDupes.Add(_type);
		}
		MenuBaseScript sub = BottomMenuController.Instance.GetMenuBase(_type);
		if (sub != null)
		{
			sub.MenuParent = MenuType;
		}
	}

	public void EnableRaycaster(bool _enable)
	{
		GraphicRaycaster raycaster = GetComponent<GraphicRaycaster>();
		if (raycaster != null)
		{
			raycaster.enabled = _enable;
		}
	}

	/// <summary>
	/// Shows this menu and _depth layers of its parents, plays the show tweens and records the
	/// menu chain in the history.
	/// </summary>
	public void ShowMenuWithLayerDepth(int _depth)
	{
		Show(_depth, false);
	}

	// Like ShowMenuWithLayerDepth, but plays the show tweens even when the menu is already open.
	public void ShowMenuWithLayerDepthForceTween(int _depth)
	{
		Show(_depth, true);
	}

	void Show(int _depth, bool _force_tween)
	{
		if (_depth > 0 && MenuParent != MenuType.None)
		{
			MenuBaseScript parent = BottomMenuController.Instance.GetMenuBase(MenuParent);
			if (parent != null && parent != this)
			{
				parent.Show(_depth - 1, false);
			}
		}
		bool wasActive = IsActive;
		gameObject.SetActive(true);
		if (!wasActive || _force_tween)
		{
			PlayShowTweens();
		}
		MenuBaseScript parentMenu = BottomMenuController.Instance.GetMenuBase(MenuParent);
		if (parentMenu != null && parentMenu.IsTabMenu && parentMenu.mSubMenus.Contains(MenuType))
		{
			parentMenu.mCurrentTab = MenuType;
		}
		BottomMenuController.Instance.SetMenuHistory(this);
	}

	// Opens this tab menu with its current tab, the first sub menu when none was chosen.
	public void ShowTabMenu()
	{
		ShowMenuWithLayerDepth(0);
		if (mCurrentTab == MenuType.Main && mSubMenus.Count > 0)
		{
			mCurrentTab = mSubMenus[0];
		}
		MenuBaseScript tab = BottomMenuController.Instance.GetMenuBase(mCurrentTab);
		if (tab != null)
		{
			tab.ShowMenuWithLayerDepth(0);
		}
	}

	// Shows the menu at once, over the others, without touching the history.
	public void ForceShow()
	{
		gameObject.SetActive(true);
		PlayShowTweens();
	}

	// Hides the menu and its shown sub menus, playing the hide tweens.
	public void Hide()
	{
		if (!IsActive)
		{
			return;
		}
		foreach (MenuType sub in mSubMenus)
		{
			MenuBaseScript subMenu = BottomMenuController.Instance.GetMenuBase(sub);
			if (subMenu != null && subMenu != this && !mRenderDupes.Contains(sub))
			{
				subMenu.Hide();
			}
		}
		foreach (UITweenController tween in ShowTweens)
		{
			if (tween != null && tween.AnyTweenPlaying())
			{
				tween.StopAndReset();
			}
		}
		bool tweened = false;
		foreach (UITweenController tween in HideTweens)
		{
			if (tween != null)
			{
				tween.PlayWithCallback(Deactivate, true);
				tweened = true;
			}
		}
		if (!tweened)
		{
			Deactivate();
		}
	}

	// Hides the menu at once, with no tween.
	public void ForceHide()
	{
		foreach (UITweenController tween in ShowTweens)
		{
			if (tween != null)
			{
				tween.StopAndReset();
			}
		}
		gameObject.SetActive(false);
	}

	void Deactivate()
	{
		gameObject.SetActive(false);
	}

	void PlayShowTweens()
	{
		// A hide still playing would close the menu when it ends.
		foreach (UITweenController tween in HideTweens)
		{
			if (tween != null)
			{
				tween.StopAndReset();
			}
		}
		bool tweened = false;
		foreach (UITweenController tween in ShowTweens)
		{
			if (tween != null)
			{
				tween.Play();
				tweened = true;
			}
		}
		// The bottom menu stays locked until the show tweens end; a menu with none needs no lock.
		if (tweened)
		{
			BottomMenuController.Instance.AddMenuToActiveMenuList(this);
		}
	}
}
