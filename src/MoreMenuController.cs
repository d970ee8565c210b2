using MisaFen;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The front end's More menu (MenuType.More, whose screen is "More_Screen"): the entries of the
/// game's settings, each opening its own screen over this one.
/// </summary>
public class MoreMenuController : PopupContentScreen
{
	public const string LANGUAGE_PREFAB_NAME = "frontEnd_switch_language";
	public const string POWER_OPTIONS_PREFAB_NAME = "frontEnd_power_options";

	public void OnClickLanguage()
	{
		Singleton<UIManager>.Instance.QueuePush(LANGUAGE_PREFAB_NAME, null);
	}

	public void OnClickPowerOptions()
	{
		Singleton<UIManager>.Instance.QueuePush(POWER_OPTIONS_PREFAB_NAME, null);
	}

	public void OnClickFacebookConnect()
	{
		WPFacebookManager.Instance.Link();
	}

	public void OnClickBlockedUsers()
	{
		Singleton<BottomMenuController>.Instance.OnClickButton(MenuType.Blocked_Users);
	}

	// The scene's debug menu hides itself at start; this shows it again.
	public void OnClickDebugMenu()
	{
		foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
		{
			if (root.GetComponent<DebugMenuController>() != null)
			{
				root.SetActive(true);
			}
		}
	}
}
