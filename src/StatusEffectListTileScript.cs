/*
 * Fills one row of a status effect list with the effect's icon, name and description, and picks
 * one of two background colours.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MisaFen;

public class StatusEffectListTileScript : MonoBehaviour
{
	[SerializeField]
	private Image			val_StatusEffectIcon;

	[SerializeField]
	private LORNETIATextMeshProUGUI val_StatusEffectName;

	[SerializeField]
	private LORNETIATextMeshProUGUI val_StatusEffectDesc;

    [SerializeField]
    private Image			background;

    [SerializeField]
    private Color			background_Color;

    [SerializeField]
    private Color			background_AltColor;

    StatusEffectInfo statusEffect;

	public void Populate(StatusEffectInfo _statusEffect, bool useAltColor = false)
	{		
		statusEffect = _statusEffect;
		val_StatusEffectIcon.sprite = LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadResource<Sprite>(statusEffect.iconPath);
		val_StatusEffectName.text = statusEffect.name;

		string desc = LORNETIALocalization.Get("!!BATTLE_STATUS_DESC_FORMAT");
		// A non-negative turnsLeft fills the localized format's <desc> and <turns> placeholders. A
		// negative value drops the format and shows the description after a dash.
		if (statusEffect.turnsLeft >= 0)
		{
			desc = desc.Replace("<desc>", statusEffect.description);
			desc = desc.Replace("<turns>", statusEffect.turnsLeft.ToString());
		}
		else
		{
			desc = "- " + statusEffect.description;
		}
		val_StatusEffectDesc.text = desc;

        background.color = (!useAltColor) ? background_Color : background_AltColor;
    }
}
