/*
 * Fills the tooltip rows for a wrestler's moves. MoveInfoSectionScript labels a section, and
 * MovesTooltipItemScript shows one ability. Active abilities get a display-only move tile under
 * the attach point and a gem-coloured background. Passive abilities load the form's icon sprite
 * when one is named, clear the background, and show their description in half-opacity white. The
 * text begins with the ability name and level in bold, in the gem's text colour.
 */
using UnityEngine;
using MisaFen;

using UnityEngine.UI;
using TMPro;

public class MoveInfoSectionScript : MonoBehaviour {
	[SerializeField]
	private LORNETIATextMeshProUGUI sectionName;

	public void Populate(MoveTileSection data) {
		sectionName.text = data.sectionName;
	}
}


public class MovesTooltipItemScript : MonoBehaviour
{
	[SerializeField] private GameObject MoveTilePrefab;
	[SerializeField] private GameObject MoveAttachPoint;
	
	[SerializeField] private LORNETIATextMeshProUGUI val_Desc;

	[SerializeField] private Image PassiveIcon;
	[SerializeField] private Image bgFill;
	
	public void Populate(AbilityItem ability, bool isPassive = false)
	{
		string lowOpacity = string.Empty;
		
		if (!isPassive)
		{
			GameObject moveTile = MoveAttachPoint.InstantiateAsChild(MoveTilePrefab);
			MoveTileScript moveTileScript = moveTile.GetComponent<MoveTileScript>();
			
			moveTileScript.CardType = MoveCardType.DisplayOnly;
			
			moveTileScript.Populate(ability);
			
			// For active moves the passive icon is made fully transparent, not disabled.
			PassiveIcon.color = Color.clear;
			
			bgFill.color = ability.Form.GetGemColor();
		}
		else
		{
			if (!string.IsNullOrEmpty(ability.Form.MoveCardIconTexture))
			{
				PassiveIcon.sprite = (Sprite)LORNETIAResourceManager.Instance.LoadResource(ability.Form.MoveCardIconTexture, typeof(Sprite));
			}

			// Left empty for active moves, so only passive descriptions get this colour tag.
			lowOpacity = ("<color=#ffffff80>");

			bgFill.color = Color.clear;
		}
		
		val_Desc.text = string.Format("<color=#{0}><b>{1}</b></color>"+ lowOpacity  + "{2}",
		                                 ability.Form.GetGemColorForText().ToHexString(),
		                                 LORNETIALocalization.Get(ability.Form.Name) + " " + LORNETIALocalization.Get("!!LV") + ability.AbilityLevel.ToString() + "\\n",
		                                 ability.GetParsedDescription());
	}
}
