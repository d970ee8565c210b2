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
			HealthText.text = wrestler == null ? string.Empty : HealthShown(wrestler, isOpponent);
		}
		if (healthInfoGroup != null)
		{
			healthInfoGroup.isOpponent = isOpponent;
			healthInfoGroup.Populate(wrestler);
		}
	}

	// The health with the match's boosts (the pre-match's preview boosts); a quest's opponent fights
	// with the health factor of the quest's first loadout (the fight card's scales its current health
	// only, a feud's none), as PlayerState sets it up when the battle starts.
	static string HealthShown(WrestlerItem wrestler, bool isOpponent)
	{
		GameStateData state = Singleton<PlayerInfoScript>.Instance.StateData;
		QuestData quest = state.CurrentActiveQuest;
		int hp = Singleton<BoostController>.Instance.GetWrestlerHealthBoost(wrestler, false, isOpponent);
		int maxHp = Singleton<BoostController>.Instance.GetWrestlerHealthBoost(wrestler, true, isOpponent);
		if (isOpponent && !state.IsPVP && !state.IsFactionFeud && quest != null && quest.SetLoadout != null)
		{
			float factor = quest.SetLoadout.AIStatsFactors[0];
			hp = Mathf.CeilToInt(hp * factor);
			maxHp = state.IsFightCard ? maxHp : Mathf.CeilToInt(maxHp * factor);
		}
		return hp + " / " + maxHp;
	}
}
