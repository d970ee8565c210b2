using UnityEngine;
using MisaFen;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// A move card: the move's icon, name and level on its gem's colour. The card type says where it
/// shows; only cards that equip or manage moves show their buttons.
/// </summary>
public class MoveTileScript : MonoBehaviour
{
	[SerializeField] private LORNETIATextMeshProUGUI val_Name;
	[SerializeField] private LORNETIATextMeshProUGUI val_Level;
	[SerializeField] private Image MoveIcon;
	[SerializeField] private Image bgFill;
	[SerializeField] private GameObject ButtonRoot;

	public MoveCardType CardType = MoveCardType.DisplayOnly;

	public AbilityItem Ability { get; private set; }

	public void Populate(AbilityItem ability)
	{
		Ability = ability;
		val_Name.text = LORNETIALocalization.Get(ability.Form.Name);
		val_Level.text = LORNETIALocalization.Get("!!LV") + ability.AbilityLevel.ToString();
		bgFill.color = ability.Form.GetGemColor();
		if (!string.IsNullOrEmpty(ability.Form.MoveCardIconTexture))
		{
			MoveIcon.sprite = (Sprite)LORNETIAResourceManager.Instance.LoadResource(ability.Form.MoveCardIconTexture, typeof(Sprite));
		}
		if (ButtonRoot != null)
		{
			ButtonRoot.SetActive(CardType == MoveCardType.Equip || CardType == MoveCardType.Manage);
		}
	}
}
