/*
 * Help popup that plays its show tween when shown. When closed, it plays its hide tween and then
 * destroys itself, or destroys itself at once if no hide tween is set.
 */
using MisaFen;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HUDPlayerAbilityHelpScript : MonoBehaviour
{
	public static string PREFAB_NAME = "battle_player_ability_help";

	public UITweenController showTween;

	public UITweenController hideTween;

	public HUDPlayerAbilityHelpScript()
	{
	}

	public void Show()
	{
		if (this.showTween != null)
		{
			this.showTween.Play();
		}
	}

	public void OnClickClose()
	{
		this.Hide();
	}

	public void Hide()
	{
		if (this.hideTween != null)
		{
			// Destruction waits for the tween's completion callback, so the hide animation can
			// finish first.
			this.hideTween.PlayWithCallback(new EventDelegate.Callback(this.HideDone), true);
			return;
		}
		this.HideDone();
	}

	private void HideDone()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
