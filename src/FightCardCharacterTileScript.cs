using System;
using System.Collections.Generic;
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// One place of a fight card's lineup on the fight club screen: the superstar in it, with name,
/// talent and health, or empty. A tap gives the place to the screen to fill.
/// </summary>
public class FightCardCharacterTileScript : MonoBehaviour, IPointerClickHandler
{
	public LORNETIATextMeshProUGUI NameText;
	public LORNETIATextMeshProUGUI TalentText;
	public LORNETIATextMeshProUGUI HealthText;
	public GameObject EmptyObj;
	public GameObject FilledObj;
	public GameObject InjuredObj;

	public int SlotIndex;
	public Action<FightCardCharacterTileScript> onClick;

	public WrestlerItem Wrestler { get; private set; }

	public bool Locked { get; private set; }

	/// <summary>
	/// Shows the superstar, or an empty place for null; a locked place (a joined card) takes no
	/// taps. With showHealth the superstar's current health shows.
	/// </summary>
	public void FightCardSetWrestler(WrestlerItem wrestler, bool locked, bool showHealth)
	{
		Wrestler = wrestler;
		Locked = locked;
		if (EmptyObj != null)
		{
			EmptyObj.SetActive(wrestler == null);
		}
		if (FilledObj != null)
		{
			FilledObj.SetActive(wrestler != null);
		}
		if (NameText != null)
		{
			NameText.text = wrestler == null ? string.Empty : wrestler.Form.Name;
		}
		if (TalentText != null)
		{
			TalentText.text = wrestler == null ? string.Empty : wrestler.Talent.ToString();
		}
		bool injured = wrestler != null && wrestler.CalculateCurrentHP() < wrestler.HP;
		if (HealthText != null)
		{
			HealthText.text = wrestler != null && showHealth ? wrestler.CalculateCurrentHP() + " / " + wrestler.HP : string.Empty;
		}
		if (InjuredObj != null)
		{
			InjuredObj.SetActive(injured);
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (!Locked && onClick != null)
		{
			onClick(this);
		}
	}
}
