using UnityEngine;
using UnityEngine.UI;
using MisaFen;

/// <summary>
/// The battle's pause menu: showing it stops the battle (time scale 0), closing it with the
/// resume button goes on; destroying it at the end of the match also lets time run again.
/// </summary>
public class BattlePauseController : Singleton<BattlePauseController>
{
	public GameObject PauseMenuRoot;
	public Button ResumeButton;

	public bool IsShowing { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		if (ResumeButton != null)
		{
			ResumeButton.onClick.AddListener(ClosePauseMenu);
		}
		if (PauseMenuRoot != null)
		{
			PauseMenuRoot.SetActive(false);
		}
	}

	public void ShowPauseMenu()
	{
		if (IsShowing)
		{
			return;
		}
		IsShowing = true;
		if (PauseMenuRoot != null)
		{
			PauseMenuRoot.SetActive(true);
		}
		SetGamePaused(true);
	}

	public void ClosePauseMenu()
	{
		if (!IsShowing)
		{
			return;
		}
		IsShowing = false;
		if (PauseMenuRoot != null)
		{
			PauseMenuRoot.SetActive(false);
		}
		SetGamePaused(false);
	}

	/// <summary>
	/// Closes the menu for good: the match is over and the menu is not shown again.
	/// </summary>
	public void DestroyPauseMenu()
	{
		ClosePauseMenu();
		Destroy(gameObject);
	}

	static void SetGamePaused(bool paused)
	{
		if (PZGame.HasInstance)
		{
			PZGame.Instance.PauseGame(paused);
		}
		else
		{
			Time.timeScale = paused ? 0f : 1f;
		}
	}
}
