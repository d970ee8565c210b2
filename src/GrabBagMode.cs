/// <summary>
/// Different modes that grab bag screen can be in. It can either be the store, showing offers,
/// mission rewards, or just showing info without the grab button. More to be added.
/// </summary>
public enum GrabBagMode {

	/// <summary>
	/// Store is 0 and is the default of an unset grab bag mode.
	/// </summary>
	Store,
	MissionReward,
    InfoView,
    CashContractBag
}
