using System;
using TMPro;
using UnityEngine;

/// <summary>
/// A superstar slot of a fight card or feud lineup. The select modal puts the chosen superstar in
/// it, or hands it to wrestlerSelectOverride when that is set.
/// </summary>
public class FightClubWrestlerSlot_1_2_Script : MonoBehaviour
{
	public LORNETIATextMeshProUGUI val_Name;

	public GameObject[] RarityStars;

	// Shown while the slot is empty.
	public GameObject emptyRoot;

	public Action<FightClubWrestlerSlot_1_2_Script, WrestlerItem> wrestlerSelectOverride;

	public WrestlerItem Wrestler
	{
		get;
		private set;
	}

	// A null superstar empties the slot.
	public void SetWrestler(WrestlerItem wrestler)
	{
		Wrestler = wrestler;
		if (emptyRoot != null)
		{
			emptyRoot.SetActive(wrestler == null);
		}
		if (val_Name != null)
		{
			val_Name.text = wrestler != null ? wrestler.Form.Name : string.Empty;
		}
		WrestlerTileScript.SetRarityStars(wrestler != null ? wrestler.Form.Rarity : 0, RarityStars);
	}
}
