using UnityEngine;
using TMPro;
using MisaFen;

/// <summary>
/// One gear slot of a superstar's gear tab: the gear it takes, and by its state whether the piece
/// is equipped, can be equipped, crafted or must be found, or is still locked. Tapping a slot that
/// is neither equipped nor locked opens the gear equip screen for it.
/// </summary>
public class RosterSuperstarGearSlotController : MonoBehaviour
{
	[SerializeField] private GameObject goEquipped;
	[SerializeField] private GameObject goEquip;
	[SerializeField] private GameObject goCraft;
	[SerializeField] private GameObject goFind;
	[SerializeField] private GameObject goLock;

	public GearSlotState State { get; private set; }
	public string currency_id { get; private set; }

	WrestlerItem mWrestler;
	GearSlot mSlot;
	int mSlotIndex;

	bool Locked
	{
		get { return State == GearSlotState.GEAR_LOCKED_EQUIP || State == GearSlotState.GEAR_LOCKED_CRAFT || State == GearSlotState.GEAR_LOCKED_FIND; }
	}

	public void Init(WrestlerItem _w, GearSlot _slot, int _index)
	{
		mWrestler = _w;
		mSlotIndex = _index;
		mSlot = _slot;
		currency_id = _slot == null ? string.Empty : _slot.GearCurrency.CurrencyID;
		State = JaegerGearDataDataManager.GetGearSlotState(_w, _index, _slot);
	}

	public void UpdateButton()
	{
		goEquipped.SetActive(State == GearSlotState.GEAR_EQUIPPED);
		goEquip.SetActive(State == GearSlotState.GEAR_EQUIP || State == GearSlotState.GEAR_LOCKED_EQUIP);
		goCraft.SetActive(State == GearSlotState.GEAR_CRAFT || State == GearSlotState.GEAR_LOCKED_CRAFT);
		goFind.SetActive(State == GearSlotState.GEAR_FIND || State == GearSlotState.GEAR_LOCKED_FIND);
		goLock.SetActive(Locked);
	}

	/// <summary>
	/// A locked slot refuses with what unlocks it.
	/// </summary>
	public void OnTapSlot()
	{
		if (Locked)
		{
			Singleton<BottomMenuController>.Instance.HandleOnClickLockedMenu(mSlot.Unlock.GetConditionText());
			return;
		}
		if (mWrestler != null && State != GearSlotState.GEAR_EQUIPPED && !string.IsNullOrEmpty(currency_id))
		{
			GearEquipController.OpenGearEquip(mWrestler, mSlotIndex);
		}
	}
}
