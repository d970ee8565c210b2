using System;
using System.Collections.Generic;
using MisaFen;
using TMPro;
using UnityEngine;

/// <summary>
/// A superstar's blade on the pre-match screens: name, talent and health of the superstar it
/// holds, or empty.
/// </summary>
public class CharacterBladeScript : MonoBehaviour
{
	public LORNETIATextMeshProUGUI NameText;
	public LORNETIATextMeshProUGUI TalentText;
	public LORNETIATextMeshProUGUI HealthText;
	// Health bar and heal button of the superstar; the tutorial points at its heal button.
	public HealthInfoGroup healthInfoGroup;

	public WrestlerItem Wrestler { get; private set; }

	public bool IsOpponent { get; private set; }

	public int Index { get; private set; }

	public void Populate(WrestlerItem wrestler, bool isOpponent, int index)
	{
		Wrestler = wrestler;
		IsOpponent = isOpponent;
		Index = index;
		if (NameText != null)
		{
			NameText.text = wrestler == null ? string.Empty : wrestler.Form.Name;
		}
		if (TalentText != null)
		{
			TalentText.text = wrestler == null ? string.Empty : wrestler.Talent.ToString();
		}
		if (HealthText != null)
		{
			HealthText.text = wrestler == null ? string.Empty : wrestler.CalculateCurrentHP() + " / " + wrestler.HP;
		}
		if (healthInfoGroup != null)
		{
			healthInfoGroup.isOpponent = isOpponent;
			healthInfoGroup.Populate(wrestler);
		}
	}
}
