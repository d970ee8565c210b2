using TMPro;
using UnityEngine;

/// <summary>
/// Tile of one kind of opponent before a match: name, how many of them and the highest power.
/// </summary>
public class PreMatchOpponentTileScript : MonoBehaviour
{
	public LORNETIATextMeshProUGUI val_Name;

	public LORNETIATextMeshProUGUI val_Count;

	public LORNETIATextMeshProUGUI val_Power;

	public GameObject[] RarityStars;

	public PreMatchController.EnemyListItem Enemy
	{
		get;
		private set;
	}

	public void Populate(PreMatchController.EnemyListItem enemy)
	{
		Enemy = enemy;
		val_Name.text = enemy.Wrestler.Form.Name;
		// The count shows only when the same opponent comes more than once, e.g. "x2".
		val_Count.text = enemy.Count > 1 ? "x" + enemy.Count : string.Empty;
		val_Power.text = enemy.MaxPower.ToString();
		WrestlerTileScript.SetRarityStars(enemy.Wrestler, RarityStars);
	}
}
