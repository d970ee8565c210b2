/*
 * Fills a tooltip with the name and description of the StatusEffectInfo stored in the screen info
 * under the INFO_STATUSEFFECT key.
 */
using TMPro;
using UnityEngine;

public class StatusEffectTooltip : MonoBehaviour, UIToolTipScreen
{
	public const string INFO_STATUSEFFECT = "statusEffect";

	[Header("Status Tooltip")]
	[SerializeField]
	private LORNETIATextMeshProUGUI val_StatusEffectName;
	[SerializeField]
	private LORNETIATextMeshProUGUI val_StatusEffectDesc;

	public void Populate(UIScreen.ScreenInfo info)
	{
		StatusEffectInfo statusEffect = info.Get<StatusEffectInfo>(INFO_STATUSEFFECT);
		
		val_StatusEffectName.text = statusEffect.name;
		val_StatusEffectDesc.text = statusEffect.description;
	}
}
