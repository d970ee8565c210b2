/// <summary>
/// A gacha event that is open now, as GachaEventDataManager lists it.
/// </summary>
public class GachaEventStatus
{
	public GachaEventData Event { get; private set; }

	// True for an event that is open only for a limited time, shown with its timer.
	public bool LimitedTimeGacha { get; private set; }

	public GachaEventStatus(GachaEventData _event, bool _limitedTime)
	{
		Event = _event;
		LimitedTimeGacha = _limitedTime;
	}
}
