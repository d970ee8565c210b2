using System.Collections.Generic;
using UnityEngine;
using TMPro;
using MisaFen;

/// <summary>
/// The battle popup with a wrestler's info: name, level, health in the battle and the names of
/// the abilities. It comes in with its intro tween and, when closed, goes out with its outro
/// tween and is destroyed. The pointer shows which portrait it belongs to.
/// </summary>
public class BattleCharInfoPopupController : MonoBehaviour
{
	public LORNETIATextMeshProUGUI NameText;
	public LORNETIATextMeshProUGUI LevelText;
	public LORNETIATextMeshProUGUI HealthText;
	// One a slot of the ability set; slots past the abilities are hidden.
	public LORNETIATextMeshProUGUI[] AbilityNameTexts = new LORNETIATextMeshProUGUI[0];
	public GameObject CloseButtonObject;
	public UITweenController introTween;
	public UITweenController outroTween;
	public UITweenController pointerShowTween;
	public UITweenController pointerHideTween;

	// The battle wrestler shown, null when the popup shows a roster wrestler.
	public PlayerState player;

	/// <summary>
	/// Shows a wrestler of the battle with its current health and abilities.
	/// </summary>
	public void Populate(PlayerState playerState)
	{
		player = playerState;
		PopulateContent(playerState.Wrestler, playerState.Type == PlayerType.Opponent);
		SetText(HealthText, playerState.HP + "/" + playerState.MaxHP);
		List<string> abilityNames = new List<string>();
		foreach (AbilityState ability in playerState.AbilitySet)
		{
			if (ability != null)
			{
				abilityNames.Add(ability.Item.Form.Name);
			}
		}
		for (int i = 0; i < AbilityNameTexts.Length; i++)
		{
			if (AbilityNameTexts[i] != null)
			{
				AbilityNameTexts[i].gameObject.SetActive(i < abilityNames.Count);
				AbilityNameTexts[i].text = i < abilityNames.Count ? LORNETIALocalization.Get(abilityNames[i]) : string.Empty;
			}
		}
	}

	/// <summary>
	/// Shows a wrestler's name and level; the opponent's popup has no close button.
	/// </summary>
	public void PopulateContent(WrestlerItem wrestler, bool isOpponent)
	{
		if (wrestler == null || wrestler.Form == null)
		{
			return;
		}
		SetText(NameText, LORNETIALocalization.Get(wrestler.Form.Name));
		SetText(LevelText, LORNETIALocalization.Get("!!LV") + wrestler.Level);
		if (CloseButtonObject != null)
		{
			CloseButtonObject.SetActive(!isOpponent);
		}
	}

	public void Show()
	{
		gameObject.SetActive(true);
		if (introTween != null)
		{
			introTween.Play();
		}
		TriggerPointerTween(true);
	}

	public void TriggerPointerTween(bool show)
	{
		UITweenController tween = show ? pointerShowTween : pointerHideTween;
		if (tween != null)
		{
			tween.Play();
		}
	}

	public void HideAndDestroy()
	{
		TriggerPointerTween(false);
		if (outroTween != null)
		{
			outroTween.PlayWithCallback(() => Destroy(gameObject));
		}
		else
		{
			Destroy(gameObject);
		}
	}

	static void SetText(LORNETIATextMeshProUGUI label, string text)
	{
		if (label != null)
		{
			label.text = text;
		}
	}
}
