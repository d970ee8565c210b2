using UnityEngine;
using UnityEngine.UI;
using MisaFen;
using TMPro;

/// <summary>
/// One row of a superstar's boost list: the boost's icon, its benefit text and, for a trainer's
/// boost, one star per rarity.
/// </summary>
public class BattleSuperstarInfoBoostTileController : MonoBehaviour
{
	public Image BoostIcon;
	public LORNETIATextMeshProUGUI BoostText;
	// Star i shows when the rarity is above i.
	public GameObject[] RarityStars;

	/// <summary>
	/// benefit is a text key ("!!...") or a text as it is shown.
	/// </summary>
	public void Populate(string iconName, string benefit, int rarity = 0)
	{
		if (BoostIcon != null && !string.IsNullOrEmpty(iconName))
		{
			LORNETIAResourceManager.Instance.LoadOnDemandLooseTextureToImage(iconName, BoostIcon);
		}
		if (BoostText != null)
		{
			BoostText.text = LORNETIALocalization.Get(benefit ?? string.Empty);
		}
		if (RarityStars != null)
		{
			for (int i = 0; i < RarityStars.Length; i++)
			{
				if (RarityStars[i] != null)
				{
					RarityStars[i].SetActive(i < rarity);
				}
			}
		}
	}
}
