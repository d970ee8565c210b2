using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Roster tile of one superstar: name, level and rarity stars. A tap is passed to onClick.
/// </summary>
public class WrestlerTileScript : MonoBehaviour, IPointerClickHandler
{
	public LORNETIATextMeshProUGUI val_Name;

	public LORNETIATextMeshProUGUI val_Level;

	public GameObject[] RarityStars;

	public Action<WrestlerTileScript> onClick;

	public WrestlerItem Wrestler
	{
		get;
		private set;
	}

	public void Populate(WrestlerItem wrestler)
	{
		Wrestler = wrestler;
		if (val_Name != null)
		{
			val_Name.text = wrestler.Form.Name;
		}
		if (val_Level != null)
		{
			val_Level.text = LORNETIALocalization.Get("!!LV") + " " + wrestler.Level;
		}
		SetRarityStars(wrestler, RarityStars);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (onClick != null)
		{
			onClick(this);
		}
	}

	/// <summary>
	/// Lights the first rarity stars, e.g. three of five for rarity 3, and hides the rest.
	/// </summary>
	public static void SetRarityStars(int rarity, GameObject[] stars)
	{
		if (stars == null)
		{
			return;
		}
		for (int i = 0; i < stars.Length; i++)
		{
			if (stars[i] != null)
			{
				stars[i].SetActive(i < rarity);
			}
		}
	}

	public static void SetRarityStars(WrestlerItem wrestler, GameObject[] stars)
	{
		SetRarityStars(wrestler != null ? wrestler.Form.Rarity : 0, stars);
	}

	public static void SetRarityStars(WrestlerItem wrestler, Image[] stars)
	{
		if (stars == null)
		{
			return;
		}
		int rarity = wrestler != null ? wrestler.Form.Rarity : 0;
		for (int i = 0; i < stars.Length; i++)
		{
			if (stars[i] != null)
			{
				stars[i].gameObject.SetActive(i < rarity);
			}
		}
	}
}
