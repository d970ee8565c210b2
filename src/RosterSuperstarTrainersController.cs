using UnityEngine;
using TMPro;
using MisaFen;

/// <summary>
/// The trainers tab of the superstar hub: one slot per trainer a superstar can have, each showing
/// the trainer set in it, and the trainer sets to pick from. A slot with no trainer is unset.
/// </summary>
public class RosterSuperstarTrainersController : UITabScreen
{
	[SerializeField] private GameObject[] TrainerSlots = new GameObject[0];
	[SerializeField] private GameObject[] TrainerSets = new GameObject[0];

	WrestlerItem mWrestler;

	public override void Populate(UIScreen.ScreenInfo info)
	{
		mWrestler = info.TryGet<WrestlerItem>("wrestler");
		for (int i = 0; i < TrainerSlots.Length; i++)
		{
			LORNETIATextMeshProUGUI label = TrainerSlots[i].GetComponentInChildren<LORNETIATextMeshProUGUI>();
			if (label != null)
			{
				label.text = mWrestler != null && i < mWrestler.Trainers.Count ? mWrestler.Trainers[i].ID : string.Empty;
			}
		}
	}

	public bool AnyTrainerUnset()
	{
		return mWrestler != null && mWrestler.Trainers.Count < TrainerSlots.Length;
	}

	/// <summary>
	/// Null for a slot the tab does not have.
	/// </summary>
	public GameObject GetTrainerSlotGameObject(int _slot)
	{
		return _slot >= 0 && _slot < TrainerSlots.Length ? TrainerSlots[_slot] : null;
	}

	public GameObject GetTrainerSetGameObject(int _slot)
	{
		return _slot >= 0 && _slot < TrainerSets.Length ? TrainerSets[_slot] : null;
	}
}
