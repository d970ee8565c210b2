using UnityEngine;

/// <summary>
/// A superstar slot of a prep screen lineup; the slot mode tells the player's own slots from the
/// defending opponent's.
/// </summary>
public class PVEPrepScreenWrestlerSlot : MonoBehaviour
{
	public WrestlerSlotMode SlotMode = WrestlerSlotMode.Offensive;
}
