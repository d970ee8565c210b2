using UnityEngine;
using UnityEngine.UI;
using MisaFen;
using TMPro;

/// <summary>
/// A move or passive on the superstar's moves tab: its name, level and gem colour, and whether it
/// can be upgraded now. Tapping it selects it on the tab.
/// </summary>
public class RosterMovesTileScript : MonoBehaviour
{
	[SerializeField] private LORNETIATextMeshProUGUI val_Name;
	[SerializeField] private LORNETIATextMeshProUGUI val_Level;
	[SerializeField] private Image bgFill;
	[SerializeField] private GameObject UpgradeReadyRoot;

	public AbilityItem mAbility;

	RosterSuperstarMovesController mOwner;

	public void Populate(AbilityItem ability, bool upgradeReady, RosterSuperstarMovesController owner)
	{
		mAbility = ability;
		mOwner = owner;
		val_Name.text = LORNETIALocalization.Get(ability.Form.Name);
		val_Level.text = LORNETIALocalization.Get("!!LV") + ability.AbilityLevel.ToString();
		bgFill.color = ability.Form.GetGemColor();
		UpgradeReadyRoot.SetActive(upgradeReady);
	}

	public void OnClickTile()
	{
		mOwner.SelectTile(this);
	}
}
