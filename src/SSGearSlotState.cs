/// <summary>
/// A superstar's gear slot states under the names the tutorial uses: READY is a slot whose gear
/// the player holds and can equip.
/// </summary>
public static class SSGearSlotState
{
	public const GearSlotState READY = GearSlotState.GEAR_EQUIP;
}
