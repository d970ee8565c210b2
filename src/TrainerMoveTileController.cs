using System;
using UnityEngine;
using MisaFen;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// A superstar's move in the roster's moves list: name, level and gem colour. Given the
/// superstar as it was before a change, it tells whether the move is new or upgraded and shows
/// the matching badge.
/// </summary>
public class TrainerMoveTileController : MonoBehaviour
{
	[SerializeField] private LORNETIATextMeshProUGUI val_Name;
	[SerializeField] private LORNETIATextMeshProUGUI val_Level;
	[SerializeField] private Image bgFill;
	[SerializeField] private GameObject NewBadge;
	[SerializeField] private GameObject UpgradedBadge;

	public AbilityItem Ability { get; private set; }

	Action<TrainerMoveTileController> mOnTap;

	/// <summary>
	/// previous: the superstar before the change, null for no comparison (NO_CHANGE). onTap is
	/// called when the tile is tapped; it may be null.
	/// </summary>
	public void Populate(AbilityItem ability, WrestlerItem previous, Action<TrainerMoveTileController> onTap, out AbilityItem.AbilityPreviewState state)
	{
		Ability = ability;
		mOnTap = onTap;
		state = AbilityItem.AbilityPreviewState.NO_CHANGE;
		if (previous != null)
		{
			AbilityItem before = Array.Find(previous.InnateCards, a => a != null && a.Form.ID == ability.Form.ID);
			if (before == null)
			{
				state = AbilityItem.AbilityPreviewState.NEW;
			}
			else if (ability.AbilityLevel > before.AbilityLevel)
			{
				state = AbilityItem.AbilityPreviewState.UPGRADED;
			}
		}

		val_Name.text = LORNETIALocalization.Get(ability.Form.Name);
		val_Level.text = LORNETIALocalization.Get("!!LV") + ability.AbilityLevel.ToString();
		bgFill.color = ability.Form.GetGemColor();
		NewBadge.SetActive(state == AbilityItem.AbilityPreviewState.NEW);
		UpgradedBadge.SetActive(state == AbilityItem.AbilityPreviewState.UPGRADED);
	}

	public void OnClickTile()
	{
		if (mOnTap != null)
		{
			mOnTap(this);
		}
	}
}
